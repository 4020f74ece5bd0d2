/*
 * Defines a serializable tool item whose constructor fixes its type to Tool and loads its icon
 * sprite from the given icon id when it is built.
 */
namespace InventorySys
{
    [System.Serializable] public class ToolItem : Item
    {
        public ToolItem(){}
        public ToolItem(string id, string name, int equip, string iconId, string info)
        {
            this.id = id;
            this.name = name;
            type = ItemType.Tool;
            this.equip = equip;
            this.iconId = iconId;
            iconSprite = SpriteManager.ins().LoadToolIcon(iconId);
            this.info = info;
        }
    }

}
