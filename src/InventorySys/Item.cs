using UnityEngine;

namespace InventorySys
{
    /// <summary>
    /// What every inventory entry has: skills, avatars and tools. equip is 1 while worn or in use.
    /// maxStack and indexItemInList serve the old drag-and-drop inventory only.
    /// </summary>
    [System.Serializable]
    public class Item
    {
        public string id;
        public string name;
        public string iconId;
        public string info;
        public ItemType type;
        public Sprite iconSprite;
        public int equip;
        public int lv;
        public long exp;
        public int rarity;
        public int sortingIndex;
        public int maxStack;
        public int indexItemInList;
        public bool isNew;

        public Item()
        {
        }
    }
}
