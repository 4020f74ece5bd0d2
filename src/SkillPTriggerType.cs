/// <summary>
/// The trigger column of _skill_lv for passive skills, parsed by name.
/// </summary>
public enum SkillPTriggerType
{
    a,
    ba,
    hp,
    rage,
    r,
    s,
}
