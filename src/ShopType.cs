/// <summary>
/// What a purchase buys, sent as the item-type byte of the buy request. Energy has no member: the
/// energy shop sends 6.
/// </summary>
public enum ShopType
{
    Skill = 1,
    Avatar = 2,
    Gold = 3,
    Chest = 4,
    Gem = 5,
}
