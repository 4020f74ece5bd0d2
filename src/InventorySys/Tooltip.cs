/*
 * Drives the item detail panel of the equip menu. A slot click calls SetSlot, which tracks the one
 * selected slot, highlights it and asks SlotFocus to scroll it into view. ActivateTooltip then
 * copies that slot's item into an embedded preview slot and fills in the title and details, skill
 * attributes, the trigger diagram or buff icon, the experience reward, and the equip, remove and
 * level-up buttons. ButtonClick turns those buttons into server requests through the protocol
 * singletons. Each action ends in DeactivateTooltip, which clears the selection, hides the panel
 * and resets the shared AttributeManager pool.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace InventorySys
{
    public class Tooltip : MonoBehaviour
    {
        [Header("上層")]
        public Text txt_Title;
        public Text txt_Details;
        /// <summary>
        /// Preview slot inside the panel. ActivateTooltip resets it and refills it from the
        /// selected slot, so everything the panel shows is read from this copy rather than from
        /// slot.
        /// </summary>
        [SerializeField]private Slot obj_Slot;
        public Button btn_Close;
        public Button btn_Doubts;
        [Header("中層")]
        public GameObject Obj_Mid;
        public Transform panel_Attribute;
        public GameObject prefab_Attribute;
        public GameObject Obj_TriggerPicture;
        [Header("下層")]
        public Image img_GiveExp;
        public Text txt_GiveExp;
        public Button btn_Equip;
        public Button btn_Remove;
        public Button btn_LevelUp;
        public Text txt_LevelUpCost;
        public Text txt_LevelUp;
        [Header("示意圖")]
        //總合容器
        public GameObject panel_PictureSign;
        public Text txt_SignTitle;
        public GameObject panel_SkillTriggerSchematic;
        //三個範圍示意圖
        [Space(10)]
        //浮動方向
        public GameObject panel_FloatDirection;
        //範圍Image
        public GameObject obj_FloatTriggerPosition;
        [Space(10)]
        public GameObject panel_FixedDirection;
        public GameObject obj_FixedTriggerPosition;
        public GameObject obj_FixedPointer;
        [Space(10)]
        public GameObject panel_SubProject;
        public Image img_SubProject;
        [Space(10)]
        public Image img_BuffIcon;
        [Header("額外")]
        public GameObject panel_Doubts;
        /// <summary>
        /// Selected slot, or null. SetSlot only stores a slot whose item has a non-null id. The
        /// action buttons and SlotFocus.SlotSelect both read it.
        /// </summary>
        [HideInInspector]public Slot slot;
        #region 數值
        /// <summary>格</summary>
        public enum ButtonType{ LevelUp, Use, Remove }
        #endregion


        /// <summary>
        /// Toggles the selection. Clicking the already selected slot clears it, and clicking
        /// another moves the highlight. It does nothing when there is no MenuUI, so it has no
        /// effect under NoviceUI.
        /// </summary>
        public void SetSlot(Slot slot, int CloseIndex = 0)
        {
            if (MenuUI.ins() == null) return;

            // A slot counts as empty when the slot, its item or the item id is null. Empty slots
            // are never highlighted or stored.
            bool eNull = slot == null || slot.item == null || slot.item.id == null;

            // This branch also runs when both are null, which is how DeactivateTooltip clears an
            // empty selection without calling Select.
            if (slot == this.slot)
            {
                if (!eNull) slot.Select(false);
                this.slot = null;
            }
            else
            {
                if (this.slot != null) this.slot.Select(false);            
                // An empty slot clicked while another is selected leaves nothing selected.
                this.slot = eNull == false ? slot : null;
                if (this.slot != null)
                {
                    this.slot.Select(true);
                    // Scrolls the main inventory so the newly selected slot is visible. SlotSelect
                    // reads this.slot, so the assignment above must come first.
                    MenuUI.ins().panel_Equip.mainInv.SlotContainer.GetComponent<SlotFocus>().SlotSelect();
                }
            }
            // Runs on every call, including the deselect path.
            MenuUI.ins().panel_Equip.CloseEquipUIMenu(CloseIndex);
        }
        /// <summary>
        /// Common exit for every button action. When MenuUI exists, CloseEquipUIMenu runs twice:
        /// once with index 0 inside SetSlot, then again with CloseIndex.
        /// </summary>
        public void DeactivateTooltip(int CloseIndex = 0)
        {
            SetSlot(null);
            gameObject.SetActive(false);
            AttributeManager equipFrame = GameCore.GetSystem<AttributeManager>();
            // Clears the attribute rows that LoadAttribute created, so the next activation starts
            // from an empty list.
            equipFrame.ResetAttrPool();
            if (MenuUI.ins() != null) MenuUI.ins().panel_Equip.CloseEquipUIMenu(CloseIndex);
        }
        public void ActivateTooltip()
        {
            bool eNull = slot == null || slot.item == null || slot.item.id == null;
            // With no valid selection the panel's content is left untouched and only the doubts
            // panel is hidden.
            if (!eNull)
            {
                gameObject.SetActive(true);
                // Reset clears all three typed item fields first, so only the one matching the
                // current item type is set below.
                obj_Slot.Reset();
                switch (slot.itemType)
                {
                    case ItemType.Avatar:           obj_Slot.avatarItem = slot.avatarItem;      break;
                    case ItemType.Skill:            obj_Slot.skillItem = slot.skillItem;        break;
                    case ItemType.Tool:             obj_Slot.toolItem = slot.toolItem;          break;
                }
                // Init sets obj_Slot.item from the typed field and computes IsCanLevelUp and
                // LevelUpCost, which the title and button code below depend on.
                obj_Slot.Init(slot.itemType);
                obj_Slot.Equip(slot.IsEquip);

                // Title and details are looked up in Localization under the keys "name_" and
                // "info_" followed by the item id.
                txt_Title.text = Localization.ins().Get_Text("name_" + obj_Slot.item.id);
                txt_Details.text = Localization.ins().Get_Text("info_" + obj_Slot.item.id);
                btn_Doubts.gameObject.SetActive(obj_Slot.itemType == ItemType.Skill);
                bool IsSkill = obj_Slot.itemType == ItemType.Skill;
                Obj_Mid.SetActive(IsSkill);
                // The diagram is hidden by default. Only skills re-enable it below, so avatars and
                // tools never show a stale diagram.
                panel_PictureSign.SetActive(false);
                if (IsSkill == true)
                {
                    LoadAttribute();
                    // Skills of type a get attributes but no diagram. Type b shows a trigger
                    // range, and type p shows a buff icon.
                    panel_PictureSign.SetActive(obj_Slot.skillItem.type != ItemType.a);
                    if (obj_Slot.skillItem.type == ItemType.b)
                    {
                        //PictureSign
                        txt_SignTitle.text = Localization.ins().Get_Text("skilltriggersign");
                        img_BuffIcon.gameObject.SetActive(false);
                        // A subproject of 0 draws a full-size range diagram. Any other value draws
                        // a half-scale range in the top-left corner next to the subproject image.
                        if (obj_Slot.skillItem.subproject == 0)
                        {
                            panel_FloatDirection.SetActive(obj_Slot.skillItem.fixed_direction == 0);
                            panel_FixedDirection.SetActive(obj_Slot.skillItem.fixed_direction == 1);
                            panel_SubProject.SetActive(false);
                            float angle = obj_Slot.skillItem.angle;
                            // The radial fill covers angle/360 of the circle and is rotated so its
                            // middle sits at -direction. For example, angle 90 and direction 30
                            // give fillAmount 0.25 and rotate -30 + 45 = 15.
                            float rotate = -obj_Slot.skillItem.direction + angle / 2f;
                            switch (obj_Slot.skillItem.fixed_direction)
                            {
                                // Floating direction: the panel is stretched back to fill its
                                // parent, undoing the corner layout the subproject branch may have
                                // applied on an earlier activation.
                                case 0:
                                    panel_FloatDirection.GetComponent<RectTransform>().anchorMin = Vector2.zero;
                                    panel_FloatDirection.GetComponent<RectTransform>().anchorMax = Vector2.one;
                                    panel_FloatDirection.GetComponent<RectTransform>().localScale = Vector3.one;
                                    panel_FloatDirection.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                                    panel_FloatDirection.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
                                    obj_FloatTriggerPosition.GetComponent<Image>().fillAmount = angle / 360;
                                    obj_FloatTriggerPosition.GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, rotate);
                                    break;
                                // Fixed direction: the fill is turned a further -180 degrees, and
                                // the pointer is set to rotate - angle/2, which equals -direction.
                                // With the example above, the fill sits at -165 and the pointer at
                                // -30.
                                case 1:
                                    obj_FixedTriggerPosition.GetComponent<Image>().fillAmount = angle / 360;
                                    obj_FixedTriggerPosition.GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, rotate - 180);
                                    obj_FixedPointer.GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, rotate - angle / 2);
                                    break;
                            }
                        }
                        else
                        {
                            // The floating panel is anchored to the top-left corner at half scale,
                            // offset by (30, -65) and sized like the whole schematic. The range is
                            // computed as in the subproject 0 case.
                            panel_FloatDirection.SetActive(true);
                            panel_FixedDirection.SetActive(false);
                            panel_FloatDirection.GetComponent<RectTransform>().anchorMin = Vector2.up;
                            panel_FloatDirection.GetComponent<RectTransform>().anchorMax = Vector2.up;
                            panel_FloatDirection.GetComponent<RectTransform>().localScale = Vector3.one / 2;
                            panel_FloatDirection.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(30, -65, 0);
                            panel_FloatDirection.GetComponent<RectTransform>().sizeDelta = panel_SkillTriggerSchematic.GetComponent<RectTransform>().sizeDelta;
                            float angle = obj_Slot.skillItem.angle;
                            float rotate = -obj_Slot.skillItem.direction + angle / 2f;
                            obj_FloatTriggerPosition.GetComponent<Image>().fillAmount = angle / 360;
                            obj_FloatTriggerPosition.GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, rotate);
                            panel_SubProject.SetActive(true);
                            img_SubProject.sprite = SpriteManager.ins().LoadSkillSubProject(obj_Slot.skillItem.subproject);
                        }
                    }
                    else if (obj_Slot.skillItem.type == ItemType.p)
                    {   //BUFF顯示
                        //PictureSign
                        txt_SignTitle.text = Localization.ins().Get_Text("skillstatuseffect");
                        panel_FloatDirection.SetActive(false);
                        panel_FixedDirection.SetActive(false);
                        panel_SubProject.SetActive(false);
                        img_BuffIcon.gameObject.SetActive(true);
                        // The buff icon name comes from the status-effect table row for buff_id_1,
                        // under its icon column.
                        string iconName = TableManager.ins().get_Status_Effect(obj_Slot.skillItem.buff_id_1)["icon"];
                        img_BuffIcon.sprite = SpriteManager.ins().LoadBuffIcon(iconName);
                    }
                }
                //給予經驗
                img_GiveExp.gameObject.SetActive(IsSkill);
                // Cleared first so that non-skill items do not keep the previous skill's text.
                txt_GiveExp.text = string.Empty;
                if (IsSkill)
                {
                    // The experience given is read from the user_exp column of the skill-level
                    // table row for this skill's id and current level.
                    txt_GiveExp.text = Localization.ins().Get_Text("lvupgive") + "\n"
                        + TableManager.ins().get_SkillLv_Data(obj_Slot.skillItem.id, obj_Slot.skillItem.lv.ToString())["user_exp"]
                        + " " + Localization.ins().Get_Text("exp");
                }
                //操作按鈕
                btn_Equip.gameObject.SetActive(!obj_Slot.IsEquip);
                // Remove is never offered for avatars. Remove() only logs a warning for them.
                btn_Remove.gameObject.SetActive(obj_Slot.IsEquip && obj_Slot.itemType != ItemType.Avatar);
                // Level-up is offered only for skills whose experience has reached the current
                // level's threshold, as computed in Slot.ShowLvExp.
                btn_LevelUp.gameObject.SetActive(IsSkill && obj_Slot.IsCanLevelUp);
                if (IsSkill && obj_Slot.IsCanLevelUp)
                {
                    txt_LevelUpCost.text = obj_Slot.LevelUpCost.ToString();
                    // Gold equal to the cost still gets the reddish colour, because the test is
                    // <=. Otherwise the cost and label are yellow.
                    Color color = PlayerManager.ins().UserGold <= obj_Slot.LevelUpCost ? new Color(1, 0.3f, 0.3f) : Color.yellow;
                    txt_LevelUpCost.color = color;
                    txt_LevelUp.color = color;
                }
            }
            // The doubts panel is hidden on every activation, even when there is no valid
            // selection.
            panel_Doubts.SetActive(false);
        }
        /// <summary>
        /// Fills the attribute list for the preview skill. Next-level differences are shown only
        /// when the skill is below its level cap and its experience reaches the current level's
        /// threshold, which are the same conditions that make level-up possible.
        /// </summary>
        private void LoadAttribute()
        {
            AttributeManager equipFrame = GameCore.GetSystem<AttributeManager>();
            // The manager is a shared system. Init gives it the row prefab and the parent for the
            // rows, and DeactivateTooltip resets its pool.
            equipFrame.Init(prefab_Attribute, panel_Attribute);
            SkillItem NowSkill = obj_Slot.skillItem;
            if (NowSkill.lv < TableManager.ins().get_Skill_LvUpper(NowSkill.id))
            {
                long exp = long.Parse(TableManager.ins().get_SkillLv_Data(NowSkill.id, NowSkill.lv.ToString())["exp"]);
                // The threshold is parsed from the exp column of the current level's row and
                // compared with the skill's accumulated experience.
                if (NowSkill.exp >= exp)
                {
                    Dictionary<string, string> NextSkill =
                            TableManager.ins().get_SkillLv_Data(NowSkill.id, (NowSkill.lv + 1).ToString());
                    equipFrame.DisplayAttribute(AttributeType.TYPE, NowSkill.type.ToString(), null, 1);
                    // Each difference is the next level's table value minus the current value. For
                    // example, atk 10 now and "14" in the next row shows a difference of 4.
                    equipFrame.DisplayAttribute(AttributeType.ATK, NowSkill.atk, float.Parse(NextSkill["atk"]) - NowSkill.atk, 2);
                    equipFrame.DisplayAttribute(AttributeType.FORCE, NowSkill.force, float.Parse(NextSkill["force"]) - NowSkill.force, 3);
                    // SELF_RC is compared by magnitude. A current value of -3 and a next value of
                    // -5 show 3 with a difference of 2.
                    equipFrame.DisplayAttribute(AttributeType.SELF_RC, Mathf.Abs(NowSkill.self_rc), Mathf.Abs(float.Parse(NextSkill["self_rc"])) - Mathf.Abs(NowSkill.self_rc), 4);
                    equipFrame.DisplayAttribute(AttributeType.TARGET_RA, NowSkill.target_ra, float.Parse(NextSkill["target_ra"]) - NowSkill.target_ra, 5);
                    equipFrame.DisplayAttribute(AttributeType.CD, NowSkill.cd, float.Parse(NextSkill["cd"]) - NowSkill.cd, 6);
                    // The PERCENT row exists only for type p skills, in both the level-up and the
                    // plain listing.
                    if (NowSkill.type == ItemType.p)
                        equipFrame.DisplayAttribute(AttributeType.PERCENT, NowSkill.percent, float.Parse(NextSkill["percent"]) - NowSkill.percent, 7);

                    equipFrame.DisplayAttribute(AttributeType.FORCE_DEFENSE, NowSkill.force_defense, float.Parse(NextSkill["force_defense"]) - NowSkill.force_defense, 8);
                    equipFrame.DisplayAttribute(AttributeType.ATK_DEFENSE, NowSkill.atk_defense, float.Parse(NextSkill["atk_defense"]) - NowSkill.atk_defense, 9);
                    // Returning here skips the plain listing below, so each attribute is added
                    // once.
                    return;
                }
            }
            // Plain listing: the same rows as above but with a null difference.
            equipFrame.DisplayAttribute(AttributeType.TYPE, NowSkill.type.ToString(), null, 1);
            equipFrame.DisplayAttribute(AttributeType.ATK, NowSkill.atk, null, 2);
            equipFrame.DisplayAttribute(AttributeType.FORCE, NowSkill.force, null, 3);
            equipFrame.DisplayAttribute(AttributeType.SELF_RC, Mathf.Abs(NowSkill.self_rc), null, 4);
            equipFrame.DisplayAttribute(AttributeType.TARGET_RA, NowSkill.target_ra, null, 5);
            equipFrame.DisplayAttribute(AttributeType.CD, NowSkill.cd, null, 6);
            if (NowSkill.type == ItemType.p)
                equipFrame.DisplayAttribute(AttributeType.PERCENT, NowSkill.percent, null, 7);
            equipFrame.DisplayAttribute(AttributeType.FORCE_DEFENSE, NowSkill.force_defense, null, 8);
            equipFrame.DisplayAttribute(AttributeType.ATK_DEFENSE, NowSkill.atk_defense, null, 9);
        }

        /// <summary>
        /// The attribute lets the editor pick a ButtonType name for the int parameter. Index 0 is
        /// LevelUp, 1 is Use and 2 is Remove.
        /// </summary>
        [EnumAction(typeof(ButtonType))]
        public void ButtonClick(int Index)
        {
            switch (Index)
            {
                case (int)ButtonType.LevelUp:
                    // The experience effect starts from the selected slot's position. The level-up
                    // request is then sent and the tooltip closes, without waiting for a reply.
                    MenuUI.ins().panel_Equip.expStarEffect.SetInitPosition(slot.transform);
                    UserProtocol.GetIns().skillLevelUp(slot.skillItem.id);
                    DeactivateTooltip();
                    break;
                case (int)ButtonType.Use:
                    Equip();
                    break;
                case (int)ButtonType.Remove:
                    Remove();
                    break;
            }
        }
        /// <summary>
        /// Sends the equip request for the selected item, then always closes the tooltip.
        /// </summary>
        private void Equip()
        {
            switch (slot.itemType)
            {
                case ItemType.Skill:
                    bool emptySkill = false;
                    byte pos = 0;
                    List<SkillItem> skills = PlayerManager.ins().GetCurrentEquipSkills();
                    //loop get empty position
                    for (int i = 0; i < skills.Count; i++)
                    {
                        pos = (byte)i;
                        // Stops at the first equipped-skill entry with a null id, so pos is the
                        // first free position. If the list is empty or full, emptySkill stays
                        // false.
                        if ((emptySkill |= (skills[i].id == null)) == true) break;
                    }
                    //發送請求
                    if (emptySkill)
                    {
                        // Sends the skill id for the free position within the player's current
                        // skill group.
                        SkillProtocol.GetIns().changeUsingSkill(PlayerManager.ins().SkillGroupIndex, pos, slot.skillItem.id);
                    }
                    else
                    {
                        // When every position is taken, a warning is shown for 2.5 seconds and no
                        // request is sent.
                        WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_SkillFull, 2.5f);
                    }
                    break;
                case ItemType.Avatar:
                    if (slot.IsEquip == false)
                    {
                        // The avatar is identified to the server by its lid and its type cast to
                        // short. Already equipped avatars send nothing.
                        ItemProtocol.GetIns().changeUsingEquip(slot.avatarItem.lid, (short)slot.avatarItem.type);
                    }
                    break;
                case ItemType.Tool:
                    break;
            }
            // Tools send nothing, but the tooltip still closes.
            DeactivateTooltip();
        }
        private void Remove()
        {
            switch (slot.itemType)
            {
                case ItemType.Skill:
                    //find have slot
                    bool haveSlot = false;
                    byte pos = 0;
                    List<SkillItem> skills = PlayerManager.ins().GetCurrentEquipSkills();
                    for (int i = 0; i < skills.Count; i++)
                    {
                        pos = (byte)i;
                        // Finds the position holding the same skill id as the selected slot. On a
                        // match, pos is that index.
                        if ((haveSlot |= (slot.skillItem.id == skills[i].id)) == true) break;
                    }
                    //發送請求
                    if (haveSlot)
                    {
                        // The position is cleared by sending "0" as the skill id.
                        SkillProtocol.GetIns().changeUsingSkill(PlayerManager.ins().SkillGroupIndex, pos, "0");
                        // A slot in the equip bar switches to the empty skill placeholder at once,
                        // before any server reply.
                        if (slot.Field == Slot.FieldType.Equip) slot.SetIcon(slot.img_Icon_Skill);
                    }
                    else
                    {
                        Debug.LogWarning("EquipUI --> Tooltip --> Button Remove --> 找不到欲卸下招式");
                    }
                    break;
                case ItemType.Avatar:
                    // Only a warning is logged, because ActivateTooltip never shows Remove for
                    // avatars.
                    Debug.LogWarning("EquipUI --> Tooltip --> Button Remove --> 玩家欲使用卸下裝備按鈕");
                    break;
                case ItemType.Tool:
                    break;
            }
            DeactivateTooltip();
        }

        /// <summary>
        /// Toggles the doubts panel. The skill is handed over only when the panel is being opened,
        /// so it always describes the current selection.
        /// </summary>
        public void ShowDoubts()
        {
            if (!panel_Doubts.activeSelf)
            {
                panel_Doubts.GetComponent<TooltipDoubts>().Skill = slot.skillItem;
            }
            panel_Doubts.SetActive(!panel_Doubts.activeSelf);
        }
    }
}
