using UnityEngine;
using UnityEngine.UI;

namespace InventorySys
{
    public class ItemOnObject : MonoBehaviour
    {
        public Item item;
        public Image bgImage, iconImage;
        public Text text;
        public bool inSlot;

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            // Runs every frame so the label and ConsumeItem follow a swapped item; needs a
            // ConsumeItem on this object.
            text.text = string.Empty + item.exp;
            GetComponent<ConsumeItem>().item = item;
        }
    }
}
