/*
 * Shows one skill item in the UI: its experience as text, an icon tint chosen by item type, and an
 * equip frame. OnEquip and NotEquip switch the frame and the item's equip flag together, so the
 * two stay in step.
 */
using UnityEngine;
using UnityEngine.UI;

namespace InventorySys
{
    public class SkillItemObject : MonoBehaviour
    {
        public SkillItem skillItem;
        public Image bgImage, iconImage,frame;
        public Text text;
        public bool inSlot;

        // Use this for initialization
        void Start()
        {
            UpdateItem();
        }

        public void UpdateItem()
        {
            text.text = string.Empty + skillItem.exp;
            // Types other than a, b and p leave the icon's current color as it is.
            if (skillItem.type == ItemType.a)
            {
                iconImage.color = new Color(0.2f, 1, 0.2f);
            }
            else if (skillItem.type == ItemType.b)
            {
                iconImage.color = new Color(1, 0f, 0f);
            }
            else if (skillItem.type == ItemType.p)
            {
                iconImage.color = new Color(1, 0.5f, 0.2f);
            }
        }

        /// <summary>
        /// 装备
        /// </summary>
        public void OnEquip()
        {
            frame.gameObject.SetActive(true);
            skillItem.equip = 1;
        }

        /// <summary>
        /// 不装备
        /// </summary>
        public void NotEquip()
        {
            frame.gameObject.SetActive(false);
            skillItem.equip = 0;
        }
    }
}
