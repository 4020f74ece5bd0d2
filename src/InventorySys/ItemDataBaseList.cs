using System.Collections.Generic;
using UnityEngine;

namespace InventorySys
{
    /// <summary>
    /// Data asset listing the items the old inventory can make.
    /// </summary>
    public class ItemDataBaseList : ScriptableObject
    {
        [SerializeField]
        public List<Item> itemList = new List<Item>();

        /// <summary>
        /// Null when no item has the id.
        /// </summary>
        public Item getItemByID(string id)
        {
            for (int i = 0; i < itemList.Count; i++)
            {
                if (itemList[i].id == id)
                    return itemList[i];
            }
            return null;
        }
    }
}
