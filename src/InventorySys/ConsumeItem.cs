using UnityEngine;

namespace InventorySys
{
    /// <summary>
    /// The item an inventory object holds, and its copy shown elsewhere (an equipped slot), which
    /// follows its count.
    /// </summary>
    public class ConsumeItem : MonoBehaviour
    {
        public Item item;
        public GameObject duplication;
    }
}
