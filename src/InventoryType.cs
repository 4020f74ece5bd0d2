/// <summary>
/// Separates inventory contents into skills, equipment and tools.
/// </summary>
public enum InventoryType
{
    Skill,
    Equipment,
    Tool
}
