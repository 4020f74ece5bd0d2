/*
 * Displays one inventory, equipment or tooltip-preview cell. It holds one typed item plus the
 * generic item reference, chooses the icon, and computes level, experience, level-up availability
 * and cost for skills. A click passes the slot to the shared Tooltip found at Start. The slot's
 * own Info, Use and Remove buttons either open that tooltip or forward to Tooltip.ButtonClick.
 * Select shows or hides the slot's own buttons, and in the equipment bar it also grows the cell to
 * fit them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using InventorySys;

public class Slot : MonoBehaviour, IPointerClickHandler
{
    /// <summary>格</summary>
    public enum ButtonType{Info,Use,Remove}
    /// <summary>欄位</summary>
    public enum FieldType{Props,Equip,Tooltip}
    /// <summary>
    /// Props and Equip slots react to Select. Tooltip slots never change selection and show
    /// experience as "current / needed" instead of a percentage.
    /// </summary>
    public FieldType Field = FieldType.Props;
    [Header("圖片")]
    public Image img_Icon;
    public Sprite img_Icon_Avatar;
    public Sprite img_Icon_Skill;
    public Sprite img_Icon_Tool;
    public Sprite img_Icon_Emoticon;
    public Image img_Select;
    public Image img_Equip;
    public Image img_NewItem;
    [Header("等級經驗")]
    public Slider slider_LvExp;
    public Image img_LevelUp;
    public Image img_ExpBar;
    public TMP_Text txt_Level;
    public TMP_Text txt_Exp;
    [Header("按鈕")]
    public GameObject BtnContainer;
    public Button btn_Info;
    public Button btn_Equip;
    public Button btn_Remove;
    [Header("其他")]
    public Item item;
    public AvatarItem avatarItem;
    public SkillItem skillItem;
    public ToolItem toolItem;
    [HideInInspector] public bool IsSelect;
    [HideInInspector] public bool IsEquip;
    [HideInInspector] public bool IsNewItem;
    
    Tooltip toolTip;//Inventory在Start先取得較穩
    private ItemType _itemType;
    public ItemType itemType{get{return _itemType;} }
    private bool _IsCanLevelUp;     public bool IsCanLevelUp{get{return _IsCanLevelUp;}}
    private long _LevelUpCost;      public long LevelUpCost{get{return _LevelUpCost;}}

    /// <summary>
    /// The tooltip comes from MenuUI, or from NoviceUI when there is no MenuUI. With neither,
    /// toolTip stays null.
    /// </summary>
    void Start()
    {
        //Equip Slot可能沒有＿MenuUI
        if (MenuUI.ins() != null){toolTip = MenuUI.ins().panel_Equip.toolTip;}
        //Equip Slot可能沒有＿NoviceUI
        else if (NoviceUI.ins() != null){toolTip = NoviceUI.ins().panel_Equip.toolTip;}
        
    }
    /// <summary>
    /// Must run after the typed item field has been set, because SetIcon and ShowLvExp read it.
    /// </summary>
    public void Init(ItemType Type)
    {
        _itemType = Type;
        SetIcon(_itemType);
        ShowLvExp();
        if (img_NewItem != null){img_NewItem.gameObject.SetActive(IsNewItem);}
        
    }
    public void SetIcon(ItemType Type)
    {
        switch (Type)
        {
            case ItemType.Avatar:
                // item is assigned only when the typed item has an id. Otherwise the placeholder
                // sprite is used and item is left as it was.
                if (avatarItem != null && avatarItem.id != null){item = avatarItem;   SetIcon(avatarItem.iconSprite);}
                else{SetIcon(img_Icon_Avatar);}
                break;
            case ItemType.Skill:
                if (skillItem != null && skillItem.id != null){item = skillItem;    SetIcon(skillItem.iconSprite);}
                else{SetIcon(img_Icon_Skill);}
                break;
            case ItemType.Tool:
                if (toolItem != null && toolItem.id != null){item = toolItem;       SetIcon(toolItem.iconSprite);}
                else {SetIcon(img_Icon_Tool);}
                break;
        }
    }
    public void SetIcon(Sprite sprite)
    {
        img_Icon.sprite = sprite;
        // A null sprite makes the image fully transparent, so an empty cell shows no blank white
        // square.
        img_Icon.color = sprite != null ? Color.white : new Color(0f, 0f, 0f, 0f);
    }
    public void ShowLvExp()
    {
        if (slider_LvExp != null)
        {
            slider_LvExp.gameObject.SetActive(_itemType == ItemType.Skill);
            if(_itemType == ItemType.Skill)
            {
                var skill = TableManager.ins().get_SkillLv_Data(skillItem.id,skillItem.lv.ToString());
                var lvMax = TableManager.ins().get_Skill_LvUpper(skillItem.id);
                // The cost and the threshold come from the money and exp columns of the
                // skill-level table row for the skill's current level.
                _LevelUpCost = int.Parse(skill["money"]);
                _IsCanLevelUp = skillItem.exp >= long.Parse(skill["exp"]);
                // At the level cap the bar is empty. Otherwise it holds the ratio, so 150
                // experience out of 200 gives 0.75.
                slider_LvExp.value = skillItem.lv == lvMax ? 0 : skillItem.exp / float.Parse(skill["exp"]);
                txt_Level.text = skillItem.lv.ToString();
                if (Field == FieldType.Tooltip)
                {
                    // Tooltip slots show "150 / 200", or just "150" at the level cap.
                    txt_Exp.text = skillItem.exp + (skillItem.lv != lvMax ? " / " + skill["exp"] : string.Empty);
                }
                else
                {
                    // Other slots show the ratio as a percentage, so 0.75 becomes "75.00%".
                    txt_Exp.text = slider_LvExp.value.ToString("#0.00%");
                }
                img_ExpBar.color = IsCanLevelUp ? new Color(1, 0, 0) : new Color(0, 0.6f, 1);
                img_LevelUp.gameObject.SetActive(IsCanLevelUp);
            }
        }
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        toolTip.SetSlot(this);
    }
    /// <summary>
    /// A null argument toggles the current state, and a value sets it.
    /// </summary>
    public void Select(bool? State = null)
    {
        if (Field == FieldType.Props || Field == FieldType.Equip)
        {
            IsSelect = State == null ? !IsSelect : (bool)State;
            //right
            if (Field == FieldType.Props) img_Select.gameObject.SetActive(IsSelect);
            btn_Info.gameObject.SetActive(true);
            btn_Equip.gameObject.SetActive(Field == FieldType.Props && !IsEquip);
            // Remove is shown only for an equipped slot that has an item type. Reset sets the type
            // to None.
            btn_Remove.gameObject.SetActive(itemType != ItemType.None ? IsEquip : false);
            //left/down
            BtnContainer.SetActive(IsSelect);
            //this
            Upward();
        }
        
    }
    /// <summary>
    /// In the equipment bar the cell is 100 high plus 50 for each visible button when selected.
    /// With Info and Remove visible, the height is 200.
    /// </summary>
    private void Upward()
    {
        if(Field == FieldType.Equip)
        {
            float height = 100f;
            if(IsSelect)
            {
                if (btn_Info.gameObject.activeSelf)height += 50f;
                if (btn_Equip.gameObject.activeSelf)height += 50f;
                if (btn_Remove.gameObject. activeSelf)height += 50f;
            }
            this.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100,height);

        }
    }

    [EnumAction(typeof(ButtonType))]
    public void UseButton(int Index)
    {
        switch (Index)
        {
            case (int)ButtonType.Info:
                toolTip.ActivateTooltip();
                break;
            // Use and Remove share their numbers (1 and 2) with Tooltip.ButtonType, so the index
            // is forwarded as is. Info (0) would mean LevelUp there, so it is handled separately.
            case (int)ButtonType.Use:
            case (int)ButtonType.Remove:
                toolTip.ButtonClick(Index);
                break;
        }
    }
    
    public void Equip(bool State)
    {
        IsEquip = State;
        if (img_Equip != null)
        {
            img_Equip.gameObject.SetActive(IsEquip);
        }
    }
    /// <summary>
    /// Returns the slot to an empty, unequipped, untyped state. Tooltip.ActivateTooltip calls it
    /// before copying in a new item.
    /// </summary>
    public void Reset()
    {
        _itemType = ItemType.None;
        _IsCanLevelUp = false;
        SetIcon((Sprite)null);
        Equip(false);
        if (BtnContainer != null) BtnContainer.SetActive(false);
        if (slider_LvExp != null) slider_LvExp.gameObject.SetActive(false);
        item = null;
        avatarItem = null;
        skillItem = null;
        toolItem = null;
    }
}
