/// <summary>
/// The display_area column of the mall and chest tables: the shop container a row is shown in.
/// </summary>
public enum ShopDisplay
{
    SkillItem = 1,
    Product = 2,
    AvatarItem = 3,
    ToolItem = 4,
    Chest = 5,
    Gem = 6,
    Gold = 7,
    FreeChest = 8,
    ProfileItem = 9,
}
