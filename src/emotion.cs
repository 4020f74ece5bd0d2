/// <summary>
/// Emote ids; emote n plays the effect fx_emot_1000n.
/// </summary>
public enum emotion
{
    emot_1 = 1,
    emot_2 = 2,
    emot_3 = 3,
    emot_4 = 4,
}
