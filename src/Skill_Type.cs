/// <summary>
/// The kind of skill a fighter casts: A (attack), B (triggered by the field), P (passive).
/// </summary>
public enum Skill_Type
{
    ASkill = 0,
    BSkill = 1,
    PSkill = 2,
}
