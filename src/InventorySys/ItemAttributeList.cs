/*
 * Asset holding an editable list of item attributes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace InventorySys
{
    public class ItemAttributeList : ScriptableObject
    {
        [SerializeField]
        public List<ItemAttribute> itemAttributeList = new List<ItemAttribute>();
    }
}
