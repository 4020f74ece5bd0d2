/// <summary>
/// Index into ActorAI.RingTerritory: the inner ring the AI dodges in, and the outer edge it must
/// not cross.
/// </summary>
public enum FightRing
{
    Dodge = 0,
    RangeOut = 2,
}
