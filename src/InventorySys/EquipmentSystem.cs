/*
 * Mirrors what one inventory panel's slot container holds into typed lists (general, skill, avatar
 * and tool), and places items into or clears them from the Slot components under SlotContainer.
 * Init copies the slot type and container from a sibling Inventory, and it must run before any
 * method that walks SlotContainer. The skill and avatar lists are reloaded from PlayerManager
 * after setting or adding items, while removals edit the local list. Slots count as empty when
 * slot.item is null, and some methods also treat an id of "0" as empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace InventorySys
{
    public class EquipmentSystem : MonoBehaviour
    {
        [SerializeField]
        public Transform SlotContainer;

        [SerializeField]
        public int slotsInTotal;
        [SerializeField]
        public ItemType slotType;

        Inventory inv;

        /// <summary>
        /// This array is indexed by child position; AddAvatarItem only places an avatar in a slot
        /// whose entry matches the avatar's type.
        /// </summary>
        [SerializeField]
        public ItemType[] itemTypeOfSlots = new ItemType[999];

        [SerializeField]
        private List<Item> itemInSlots = new List<Item>();

        [SerializeField]
        private List<SkillItem> skillItemInSlots = new List<SkillItem>();

        [SerializeField]
        private List<AvatarItem> avatarItemInSlots = new List<AvatarItem>();

        [SerializeField]
        private List<ToolItem> toolItemInSlots = new List<ToolItem>();

        public void Init()
        {
            inv = GetComponent<Inventory>();
            slotType = inv.slotType;
            SlotContainer = inv.SlotContainer;
        }

        public void InitNew(ItemType type)
        {
            slotType = type;
        }

        public List<Item> GetSlotsContent()
        {
            return itemInSlots;
        }

        public void SetSlotsContent()
        {
            Debug.Log("Set slots content!");

            List<Item> items = new List<Item>();
            // An occupied slot holds the item object as its first child, and that child's
            // ItemOnObject supplies the item.
            for (int i = 0; i < SlotContainer.childCount; i++)
            {
                if (SlotContainer.GetChild(i).childCount != 0)
                {
                    items.Add(SlotContainer.GetChild(i).GetChild(0).GetComponent<ItemOnObject>().item);
                }
            }
            itemInSlots = items;
        }
        public List<SkillItem> GetSkillSlotsContent()
        {
            return skillItemInSlots;
        }

        public void SetSkillSlotsContent()
        {
            // PlayerManager's list holds skills in groups of five, and SkillGroupIndex picks which
            // group fills the first five slots. For example, index 2 reads entries 10 to 14. The
            // list needs at least (index+1)*5 entries and the container at least five children.
            skillItemInSlots = PlayerManager.ins().GetAllEquipSkills();

            for (int i = 0; i < 5; i++)
            {
                var skillItem = skillItemInSlots[PlayerManager.ins().SkillGroupIndex * 5 + i];
                var slot = SlotContainer.GetChild(i).GetComponent<Slot>();
                // An empty entry resets the slot and shows the skill placeholder icon.
                if (skillItem != null && skillItem.id != null)
                {
                    slot.skillItem = skillItem;
                    slot.Init(ItemType.Skill);
                }
                else
                {
                    slot.Reset();
                    slot.SetIcon(ItemType.Skill);
                }
            }
        }

        public void UpdateSkill(SkillItem skill)
        {
            for (int i = 0; i < SlotContainer.childCount; i++)
            {
                var slot = SlotContainer.GetChild(i).GetComponent<Slot>();
                // Matching is by id, and the loop has no break, so every slot holding that skill
                // is refreshed.
                if (slot.skillItem != null && slot.skillItem.id == skill.id)
                {
                    slot.skillItem = skill;
                    slot.Init(ItemType.Skill);
                }
            }
        }


        /// <summary>
        /// Returns the index of the first slot whose item is null, or -1 when every slot is filled.
        /// </summary>
        public int GetEmptySkillSlot(SkillItem skillItem)
        {
            for (int i = 0; i < SlotContainer.childCount; i++)
            {
                var slot = SlotContainer.GetChild(i).GetComponent<Slot>();
                if (slot.item == null)
                {
                    return i;
                }
            }
            return -1;
        }

        public void AddSkillItem(SkillItem skillItem)
        {
            // An item already in the list is ignored, judged by the list's equality check.
            if (skillItemInSlots.Contains(skillItem))
            {
                return;
            }

            for (int i = 0; i < SlotContainer.childCount; i++)
            {
                var slot = SlotContainer.GetChild(i).GetComponent<Slot>();
                // A slot holding an item with id "0" also counts as free.
                if (slot.item == null || slot.item.id == "0")
                {
                    slot.skillItem = skillItem;
                    slot.Init(ItemType.Skill);
                    break;
                }
            }
            // The list is reloaded from PlayerManager rather than appended to.
            skillItemInSlots = PlayerManager.ins().GetAllEquipSkills();
        }
        
        public void RemoveSkillItem(SkillItem skillItem)
        {
            for (int i = 0; i < SlotContainer.childCount; i++)
            {
                var slot = SlotContainer.GetChild(i).GetComponent<Slot>();
                // Only the first matching slot is cleared.
                if (slot.item != null && slot.item.id == skillItem.id)
                {
                    skillItemInSlots.Remove(skillItem);
                    slot.Reset();
                    slot.SetIcon(ItemType.Skill);
                    break;
                }
            }
        }
        
        public List<AvatarItem> GetAvatarSlotsContent()
        {
            return avatarItemInSlots;
        }

        public void SetAvatarSlotsContent()
        {
            avatarItemInSlots = PlayerManager.ins().GetAllEquipAvatars();

            // Entry i of the avatar list is aligned with child i, so the list needs at least as
            // many entries as there are slots. Only empty slots are filled, and occupied ones keep
            // their item.
            for (int i = 0; i < SlotContainer.childCount; i++)
            {
                var slot = SlotContainer.GetChild(i).GetComponent<Slot>();
                if (slot.item == null || slot.item.id == "0")
                {
                    if (avatarItemInSlots[i].id != "0")
                    {
                        slot.avatarItem = avatarItemInSlots[i];
                        slot.Init(ItemType.Avatar);
                    }
                    else
                    {
                        slot.SetIcon(ItemType.Avatar);
                    }
                }
            }
        }

        public void AddAvatarItem(AvatarItem avatarItem)
        {
            if (avatarItemInSlots.Contains(avatarItem))
            {
                return;
            }

            for (int i = 0; i < SlotContainer.childCount; i++)
            {
                var slot = SlotContainer.GetChild(i).GetComponent<Slot>();
                if (itemTypeOfSlots[i] == avatarItem.type)
                {
                    if (slot.item == null || slot.item.id == "0")
                    {
                        slot.avatarItem = avatarItem;
                        slot.Init(ItemType.Avatar);
                        break;
                    }
                }
            }

            avatarItemInSlots = PlayerManager.ins().GetAllEquipAvatars();
        }

        public void RemoveAvatarItem(AvatarItem avatarItem)
        {
            for (int i = 0; i < SlotContainer.childCount; i++)
            {
                var slot = SlotContainer.GetChild(i).GetComponent<Slot>();
                // Avatars are matched by lid, not by id.
                if (slot.avatarItem != null && slot.avatarItem.lid == avatarItem.lid)
                {
                    avatarItemInSlots.Remove(avatarItem);
                    slot.Reset();
                    slot.SetIcon(ItemType.Avatar);
                    break;
                }
            }
        }

        public List<ToolItem> GetToolSlotsContent()
        {
            return toolItemInSlots;
        }

        public void SetToolSlotsContent()
        {
            List<ToolItem> items = new List<ToolItem>();
            for (int i = 0; i < SlotContainer.childCount; i++)
            {
                var slot = SlotContainer.GetChild(i).GetComponent<Slot>();
                // Collects slot.toolItem from every slot whose item is non-null.
                if (slot.item != null)
                {
                    items.Add(slot.toolItem);
                }
            }
            toolItemInSlots = items;
        }

        public void AddToolItem(ToolItem toolItem)
        {
            if (toolItemInSlots.Contains(toolItem))
            {
                return;
            }

            for (int i = 0; i < SlotContainer.childCount; i++)
            {
                var slot = SlotContainer.GetChild(i).GetComponent<Slot>();
                // Only a null item counts as empty here. toolItemInSlots is not updated, so a
                // later duplicate check sees the new item only after SetToolSlotsContent runs.
                if (slot.item == null)
                {
                    slot.toolItem = toolItem;
                    slot.Init(ItemType.Tool);
                    break;
                }
            }
        }

        public void RemoveToolItem(ToolItem toolItem)
        {
            for (int i = 0; i < SlotContainer.childCount; i++)
            {
                var slot = SlotContainer.GetChild(i).GetComponent<Slot>();
                if (slot.item != null && slot.item.id == toolItem.id)
                {
                    toolItemInSlots.Remove(toolItem);
                    slot.Reset();
                    slot.SetIcon(ItemType.Tool);
                    break;
                }
            }
        }

        public int CountEmptySlot()
        {
            // Counting starts from slotsInTotal rather than the child count. For example, 20 slots
            // with 7 occupied gives 13.
            int count = slotsInTotal;
            for (int i = 0; i < SlotContainer.childCount; i++)
            {
                var slot = SlotContainer.GetChild(i).GetComponent<Slot>();
                if (slot.item != null)
                {
                    count--;
                }
            }
            return count;
        }
    }
}
