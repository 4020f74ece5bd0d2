using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Prefabs
    {
        /// <summary>The inventory's slots (Resources "Prefabs/Game/Inventory/Slot" for the equipped ones, "Slot_Props" for the
        /// owned items): the icon and marks, the level and exp bar, and the info/use/remove buttons.</summary>
        static void RegisterInventory()
        {
            AssetRegistry.RegisterPrefab("Prefabs/Game/Inventory/Slot", path => InventorySlot("Slot", Slot.FieldType.Equip));
            AssetRegistry.RegisterPrefab("Prefabs/Game/Inventory/Slot_Props", path => InventorySlot("Slot_Props", Slot.FieldType.Props));
            AssetRegistry.RegisterPrefab(LevelAttributeLabel, path => LevelUpRow());
        }

        /// <summary>A stat row of the skill and character level-up pop-ups: the stat's icon, name and old value, and its animator, whose
        /// "Play" clip appends the gain (AttributeLabel.ShowUpdateValue) as it ends.</summary>
        internal const string LevelAttributeLabel = "host/prefab/LvAttributeLabel";

        static GameObject LevelUpRow()
        {
            var go = new GameObject("LvAttributeLabel");
            go.AddComponent<AttributeLabel>();
            Animator animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController { name = "LvAttributeLabel" };
            animator.runtimeAnimatorController.events.Add(new AnimationEvent { stateName = "Play", time = 0.5f, functionName = "ShowUpdateValue" });
            return go;
        }

        static GameObject InventorySlot(string name, Slot.FieldType field)
        {
            var go = new GameObject(name);
            go.AddComponent<Image>();
            Slot slot = go.AddComponent<Slot>();
            slot.Field = field;
            slot.img_Icon = Child<Image>(go, "img_Icon");
            slot.img_Select = Child<Image>(go, "img_Select");
            slot.img_Equip = Child<Image>(go, "img_Equip");
            slot.img_NewItem = Child<Image>(go, "img_NewItem");
            if (field == Slot.FieldType.Props)
            {
                slot.slider_LvExp = Child<Slider>(go, "slider_LvExp");
                slot.img_ExpBar = Child<Image>(slot.slider_LvExp.gameObject, "img_ExpBar");
                slot.img_LevelUp = Child<Image>(go, "img_LevelUp");
                // The level is written on the exp bar, and hides with it when the slot holds no skill.
                slot.txt_Level = Child<TextMeshProUGUI>(slot.slider_LvExp.gameObject, "txt_Level");
                slot.txt_Exp = Child<TextMeshProUGUI>(slot.slider_LvExp.gameObject, "txt_Exp");
            }
            else
            {
                // An equipped slot shows no level or exp (its skill may be an empty place).
                slot.slider_LvExp = None<Slider>();
                slot.img_ExpBar = slot.img_LevelUp = None<Image>();
                slot.txt_Level = slot.txt_Exp = None<TextMeshProUGUI>();
            }
            slot.BtnContainer = new GameObject("BtnContainer");
            slot.BtnContainer.transform.SetParent(go.transform, false);
            slot.BtnContainer.SetActive(false);
            slot.btn_Info = SlotButton(slot, "btn_Info", Slot.ButtonType.Info);
            slot.btn_Equip = SlotButton(slot, "btn_Equip", Slot.ButtonType.Use);
            slot.btn_Remove = SlotButton(slot, "btn_Remove", Slot.ButtonType.Remove);
            return go;
        }

        static Button SlotButton(Slot slot, string name, Slot.ButtonType type)
        {
            Button b = Child<Button>(slot.BtnContainer, name);
            b.gameObject.AddComponent<Image>();
            b.onClick.AddPersistentListener(slot, "UseButton", (int)type);
            return b;
        }

        /// <summary>A reference the editor left empty. The wiring fills only null fields, and a destroyed object is null to the
        /// game, as a missing reference is in the engine.</summary>
        internal static T None<T>() where T : Component
        {
            var go = new GameObject("None");
            T c = go.AddComponent<T>();
            Object.DestroyImmediate(c);
            Object.DestroyImmediate(go);
            return c;
        }

        static T Child<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }
    }
}
