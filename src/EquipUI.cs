/*
 * Runs the equipment screen: it switches inventory tabs, reloads the inventory list by tab, filter
 * and sorting, shows the player's funds and the selected skill group, and builds random skill
 * sets. Tab, filter and sorting changes all end in mainInv.ReloadInventory with the current tab's
 * base item type, the filter type and the sorting type. The sorting menu, filter menu and
 * random-skill panel are numbered 1, 2 and 3. Opening one passes that number to the tooltip, and
 * CloseEquipUIMenu closes every panel except the one with the given number. A random skill set is
 * drawn into RandomSkill and sent to SkillProtocol. EquipRandomSkill later writes RandomSkill into
 * the player's equipped skills and clears it.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using InventorySys;

public class EquipUI : MonoBehaviour
{
    [Header("其他")]
    public InventorySys.Inventory mainInv;
    public InventorySys.Tooltip toolTip;
    public ExpEffect expStarEffect;
    public GameObject equipContainer;
    public UpdateFund updateFund;

    [Header("金錢")]
    public Text txt_Gold;
    public Text txt_Gem;
    public Text txt_Bonus;

    [Header("庫存")]
    public Button tabAvatar;
    public Button tabSkill;
    public Button tabTool;
    public Button tabEmoticon;
    public Text txt_Filter;
    public Text txt_GetMethod;

    [Header("下拉選單")]
    public Button btn_Sorting;
    public DropdownMenu ddm_Sorting;
    public DropdownMenu ddm_Filter;

    [Header("已裝備")]
    public GameObject skillGroup;
    public Image img_Group;
    public Text txt_Info;

    [Header("骰子")]
    public Image img_Dice;
    public GameObject Panel_RandomContainer;

    public enum TabType : byte
    {
        None = 0,
        Avatar,
        Skill,
        Tool,
        Emoticon
    }

    EquipUI.TabType _tabType;

    public EquipUI.TabType tabType
    {
        get { return _tabType; }
    }

    ItemType _FilterType = ItemType.None;

    public ItemType FilterType
    {
        get { return _FilterType; }
    }

    [HideInInspector]
    public InventorySys.Inventory.SortingType sortingType;

    /// <summary>
    /// Five skill ids for the current group's slots, filled by SkillRandom or SetRandomSkill. A
    /// slot that got no skill holds "0".
    /// </summary>
    private string[] RandomSkill;

    public enum RandomType : byte
    {
        None = 0,
        A,
        B,
        Attack,
        Defense,
        Average,
    }

    /// <summary>
    /// True while the random-skill panel is meant to be open. SwitchRandomContainer reads it to
    /// pick the target height.
    /// </summary>
    private bool isOpenRandom = false;

    private InventorySys.Inventory.SortingType selectSorting;
    private ItemType selectFilter = ItemType.Skill;

    void Awake()
    {
        UnityEngine.Random.InitState(Guid.NewGuid().GetHashCode());//亂數才不會每次重複
        // These numbers must match the ones that CloseDropdownMenu skips: 1 keeps sorting open and
        // 2 keeps filter open.
        ddm_Sorting.Number = 1;
        ddm_Filter.Number = 2;
    }

    void OnEnable()
    {
        expStarEffect.gameObject.SetActive(false);
        // Forced so that the Skill tab reloads its inventory and filters even when it was already
        // the current tab.
        TabChange((byte)EquipUI.TabType.Skill, true);
    	SkillGroupDisplay();
        UpdateCash(false);
        CloseEquipUIMenu();

        // Only in scene build index 2 does opening this screen clear the "new" marker on the
        // town's Equip tab.
        if (SceneManager.GetActiveScene().buildIndex == 2)
        {
            MenuUI.ins().panel_Town.HaveNewSomething(TownUI.UnderTab.Equip, false);
        }
    }

    void Start()
    {
        updateFund.Init(txt_Gem, txt_Gold);
        updateFund.Init(UpdateFund.Field.Bonus, txt_Bonus);
    }

    public void Close()
    {
        // Records Equip as the panel being left before the town panel is opened.
        MenuUI.ins().OpenedPanel = PanelUI.Equip;
        MenuUI.ins().OpenPanel(PanelUI.Town, 0);
    }

    public void UpdateCash(bool IsFloat = true)
    {
        // True animates each amount toward its new value over 1 second through updateFund. False
        // writes the formatted numbers straight into the texts, as OnEnable does.
        if (IsFloat)
        {
            updateFund.CountToValue(UpdateFund.Field.Gold, PlayerManager.ins().UserGold, 1.0f);
            updateFund.CountToValue(UpdateFund.Field.Gem, PlayerManager.ins().UserGem, 1.0f);
            updateFund.CountToValue(UpdateFund.Field.Bonus, PlayerManager.ins().UserBonus, 1.0f);
        }
        else
        {
            txt_Gold.text = Util.NumberFractile(PlayerManager.ins().UserGold);
            txt_Gem.text = Util.NumberFractile(PlayerManager.ins().UserGem);
            txt_Bonus.text = Util.NumberFractile(PlayerManager.ins().UserBonus);
        }
    }

    [EnumAction(typeof(TabType))]
    public void TabChange(int Index)
    {
        TabChange(Index, false);
    }

    public void TabChange(int Index, bool isForced = false)
    {
        // Tool and Emoticon show a not-yet-open warning and return before the current tab changes.
        if ((TabType)Index == TabType.Tool || (TabType)Index == TabType.Emoticon)
        {
            WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_NotOpenYet, 2.5f);
            return;
        }

        if (_tabType != (TabType)Index || isForced)
        {
            _tabType = (TabType)Index;
            // A tab change resets sorting to None and sets the filter to the tab's base type,
            // which means "all".
            sortingType = InventorySys.Inventory.SortingType.None;
            _FilterType = Tab2Item(_tabType);
            btn_Sorting.transform.Find("Text").GetComponent<Text>().text = Localization.ins().Get_Text("nosorting");
            // Only the Skill tab offers sorting.
            btn_Sorting.gameObject.SetActive(_tabType == EquipUI.TabType.Skill);
            txt_GetMethod.text = string.Empty;

            if (_tabType == TabType.Skill)
            {
                // The button order sets the offset that Filter(int) adds to the base type: "all"
                // is 0 and "p" is 3.
                ddm_Filter.ResetButton(new string[] { "all", "a", "b", "p" });
                txt_GetMethod.text = Localization.ins().Get_Text("equip_getactorexp");
            }
            else if (_tabType == TabType.Avatar)
            {
                ddm_Filter.ResetButton(new string[] { "all", "head", "face", "stripe", "pants" });
                txt_GetMethod.text = Localization.ins().Get_Text("equip_getavatar");
            }
            tabSkill.gameObject.GetComponent<Image>().color = TabActive(_tabType == EquipUI.TabType.Skill);
            tabAvatar.gameObject.GetComponent<Image>().color = TabActive(_tabType == EquipUI.TabType.Avatar);
            tabTool.gameObject.GetComponent<Image>().color = TabActive(_tabType == EquipUI.TabType.Tool);
            tabEmoticon.gameObject.GetComponent<Image>().color = TabActive(_tabType == EquipUI.TabType.Emoticon);

            toolTip.DeactivateTooltip(Index);
            mainInv.ReloadInventory(Tab2Item(tabType), FilterType, sortingType);
            EquipDisplay();
            RefreshEffectInfo();
        }
    }

    /// <summary>
    /// Active tabs get a fully opaque white background and inactive ones a fully transparent one.
    /// </summary>
    private Color TabActive(bool TF)
    {
        return new Color(1, 1, 1, TF ? 1.0f : 0.0f);
    }

    public void OpenSortingOption()
    {
        toolTip.SetSlot(null, 1);
        ddm_Sorting.OnClick();
    }

    [EnumAction(typeof(InventorySys.Inventory.SortingType))]
    public void Sorting(int Index)
    {
        Sorting((InventorySys.Inventory.SortingType)Index);
    }

    private void Sorting(InventorySys.Inventory.SortingType Type, bool isForced = false)
    {
        if (Type != sortingType || isForced)
        {
            sortingType = Type;
            mainInv.ReloadInventory(Tab2Item(tabType), FilterType, sortingType);
        }
    }

    public void OpenFilterOption()
    {
        toolTip.SetSlot(null, 2);
        ddm_Filter.OnClick();
    }

    /// <summary>
    /// Adds the menu index to the tab's base type. On the Skill tab, base 100 with index 2 gives
    /// type 102.
    /// </summary>
    public void Filter(int Index)
    {
        Filter((ItemType)Tab2Item(_tabType) + Index);
    }

    private void Filter(ItemType Type, bool isForced = false)
    {
        if (Type != FilterType || isForced)
        {
            _FilterType = Type;
            mainInv.ReloadInventory(Tab2Item(tabType), FilterType, sortingType);
        }
    }

    /// <summary>
    /// Number of filter entries per tab. Avatar has 5 and Skill has 4, matching the lists passed to
    /// ResetButton in TabChange.
    /// </summary>
    byte KindCount(EquipUI.TabType Type)
    {
        byte number = 1;

        switch (Type)
        {
            case EquipUI.TabType.Avatar: number = 5; break;
            case EquipUI.TabType.Skill: number = 4; break;
            case EquipUI.TabType.Tool: number = 1; break;
            case EquipUI.TabType.Emoticon: number = 1; break;
        }

        return number;
    }

    /// <summary>
    /// Maps a tab to a base item type in steps of 100: Avatar (1) gives 0, Skill (2) gives 100 and
    /// Tool (3) gives 200.
    /// </summary>
    ItemType Tab2Item(EquipUI.TabType Type)
    {
        return (ItemType)(((byte)Type - 1) * 100);
    }

    void EquipDisplay()
    {
        img_Dice.gameObject.SetActive(_tabType == EquipUI.TabType.Skill);
        skillGroup.SetActive(_tabType == EquipUI.TabType.Skill);
        mainInv.ReloadCurrentEquip();
        CloseEquipUIMenu();
    }

    /// <summary>
    /// Number names the menu to keep open: 1 is sorting, 2 is filter and 3 is the random panel. 0
    /// closes all of them.
    /// </summary>
    public void CloseEquipUIMenu(int Number = 0)
    {
        CloseDropdownMenu(Number);
        CloseRandomButton(Number);
    }

    void CloseDropdownMenu(int Number = 0)
    {
        if (Number != 1) ddm_Sorting.OnClick(null, false);
        if (Number != 2) ddm_Filter.OnClick(null, false);
    }

    void CloseRandomButton(int Number = 0)
    {
        if (Number != 3)
        {
            isOpenRandom = false;
            // Hidden means the panel is moved down by its own height.
            Panel_RandomContainer.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, -Panel_RandomContainer.GetComponent<RectTransform>().sizeDelta.y, 0f);
        }
    }

    public void SwitchRandomButton()
    {
        toolTip.SetSlot(null, 3);
        isOpenRandom = !isOpenRandom;
        // Stopping the running slide first lets a quick second toggle reverse from the panel's
        // current position.
        StopAllCoroutines();
        StartCoroutine(SwitchRandomContainer());
    }

    IEnumerator SwitchRandomContainer()
    {
        float OringinHeight = Panel_RandomContainer.GetComponent<RectTransform>().anchoredPosition3D.y;
        float ImgHeight = Panel_RandomContainer.GetComponent<RectTransform>().sizeDelta.y;
        // Distance still to travel, from the current y to 0 (open) or to minus the height
        // (closed).
        float differential = Mathf.Abs((isOpenRandom ? 0f : -ImgHeight) - OringinHeight);
        // Duration is 0.04 s per child, scaled by the fraction of the height to travel. With 5
        // children, a full slide takes 0.2 s and a half slide 0.1 s.
        float Duration = 0.04f * Panel_RandomContainer.transform.childCount * (differential / ImgHeight);
        float Timer = 0f;
        float NowHeight = 0f;

        while (true)
        {
            Timer += Time.deltaTime;

            // Clamping makes the last frame land exactly on the target, so the equality check
            // below ends the loop.
            if (Timer > Duration)
                Timer = Duration;

            NowHeight = Mathf.Lerp(OringinHeight, isOpenRandom ? 0f : -ImgHeight, Timer / Duration);
            Panel_RandomContainer.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, NowHeight, 0f);

            if (Timer == Duration)
                break;

            yield return null;
        }
    }

    [EnumAction(typeof(RandomType))]
    public void SkillRandom(int Index)
    {
        RandomType RandomType = (RandomType)Index;
        RandomSkill = new string[5];
        for (int i = 0; i < 5; i++) RandomSkill[i] = "0";

        // Sorts the owned skills into buckets by the string form of their type. That string must
        // be one of the keys "a", "b" or "p".
        Dictionary<string, List<SkillItem>> Skill = new Dictionary<string, List<SkillItem>>();
        Skill.Add("a", new List<SkillItem>());
        Skill.Add("b", new List<SkillItem>());
        Skill.Add("p", new List<SkillItem>());

        SkillItem mSkill = null;
        for (int i = 0; i < mainInv.Skills.Count; i++)
        {
            mSkill = mainInv.Skills[i];
            Skill[mSkill.type.ToString()].Add(mSkill);
        }

        int[] TypeArray = new int[] { };
        int[] banTypeArray = new int[] { };

        if (RandomType == RandomType.Attack || RandomType == RandomType.Defense)
        {
            // Slot types are 100 plus these values: three 103 draws, one 101 and one 102. No
            // bucket is banned, since every ban value is 100.
            TypeArray = new int[] { 3, 3, 3, 1, 2 };
            banTypeArray = new int[5];

            for (int i = 0; i < 5; i++)
            {
                SkillItem item = null;
                int ramdomCount = 0;

                while (++ramdomCount <= 15)
                {
                    item = RndSkill(Skill, (ItemType)(TypeArray[i] + 100), (ItemType)(banTypeArray[i] + 100));
                    // Attack rejects skills whose characteristic is 2, and Defense rejects those
                    // whose characteristic is 1.
                    bool isOK = item != null && item.characteristic != (RandomType == RandomType.Attack ? 2 : 1);

                    if (isOK)
                    {
                        for (int j = 0; j < i; j++)
                        {
                            // Rejects an id already chosen for an earlier slot.
                            isOK &= item.id != RandomSkill[j];
                            if (!isOK) break;
                        }
                    }

                    if (isOK) break;
                }
                // The counter is 16 only when all 15 tries failed, and then the slot keeps "0".
                if (ramdomCount <= 15) RandomSkill[i] = item.id;
            }
        }
        else
        {
            switch (RandomType)
            {
                case RandomType.A:
                    // Value 0 asks RndSkill for a random bucket. Here A gives three 101 slots, one
                    // 102 slot and a random fifth slot that must not be 101.
                    TypeArray = new int[] { 1, 1, 1, 2, 0 };
                    banTypeArray = new int[] { 0, 0, 0, 0, 1 };
                    break;
                case RandomType.B:
                    TypeArray = new int[] { 2, 2, 2, 1, 0 };
                    banTypeArray = new int[] { 0, 0, 0, 0, 2 };
                    break;
                case RandomType.Average:
                    // Average draws one skill from each bucket, then two from random buckets.
                    TypeArray = new int[] { 1, 2, 3, 0, 0 };
                    banTypeArray = new int[5];
                    break;
            }

            for (int i = 0; i < 5; i++)
            {
                SkillItem item = null;
                int ramdomCount = 0;

                while (++ramdomCount <= 10)
                {
                    item = RndSkill(Skill, (ItemType)(TypeArray[i] + 100), (ItemType)(banTypeArray[i] + 100));

                    bool isOK = item != null;
                    for (int j = 0; isOK && j < i; j++)
                    {
                        isOK &= item.id != RandomSkill[j];
                        if (!isOK) break;
                    }

                    if (isOK) break;
                }
                // Same as above, with 10 tries: if every try fails, the slot stays "0".
                if (ramdomCount <= 10) RandomSkill[i] = item.id;
            }
        }

        // The drawn set is handed to SkillProtocol for the current group. It is not equipped
        // locally here.
        SkillProtocol.GetIns().changeSkillsBySet(PlayerManager.ins().SkillGroupIndex, RandomSkill);
    }

    SkillItem RndSkill(Dictionary<string, List<SkillItem>> Skill, ItemType type, ItemType banType = ItemType.Skill)
    {
        if (type == ItemType.Skill)
        {
            while (true)
            {
                // Truncating 1 + 3 × value gives bucket 101, 102 or 103. For example, value 0.5
                // gives 102. The draw repeats until it differs from banType.
                type = (ItemType)(100 + (int)(1f + 3f * UnityEngine.Random.value));
                if (type != banType) break;
            }
        }

        // An empty bucket gives null, which the caller counts as a failed draw.
        if (Skill[type.ToString()].Count == 0) return null;
        // Picks a uniform index by truncating Count × value. For example, Count 4 with value 0.6
        // gives index 2.
        return Skill[type.ToString()][(int)(Skill[type.ToString()].Count * UnityEngine.Random.value)];
    }

    public void SetRandomSkill(string[] skills)
    {
        RandomSkill = skills;
    }

    /// <summary>
    /// Needs RandomSkill to be set first. Each group owns five consecutive entries of equipSkills,
    /// so group 2 writes indices 10 to 14.
    /// </summary>
    public void EquipRandomSkill()
    {
        for (int i = 0; i < 5; i++)
        {
            SkillItem Skill = mainInv.FindSkill(RandomSkill[i]);
            PlayerManager.ins().equipSkills[PlayerManager.ins().SkillGroupIndex * 5 + i] = Skill;
        }

        RandomSkill = null;
        mainInv.UpdateEquipState();
        mainInv.ReloadCurrentEquip();
        RefreshEffectInfo();
    }

    public void SkillGroupChange(int Index)
    {
        if (Index != PlayerManager.ins().SkillGroupIndex)
        {
            toolTip.DeactivateTooltip();
            // The group is only requested here. SkillGroupDisplay is what redraws it.
            SkillProtocol.GetIns().changeNowSkillSet(Index);
        }
    }

    public void SkillGroupDisplay()
    {
        byte index = (byte)PlayerManager.ins().SkillGroupIndex;
        // Splits the marker's width into GetPassiveGroupCount() / 5 columns (integer division).
        // With 15 groups there are 3 columns, so index 1 covers anchors 0.333 to 0.667.
        img_Group.GetComponent<RectTransform>().anchorMin = new Vector2(1f * ((float)index / (PlayerManager.ins().GetPassiveGroupCount() / 5)), 0f);
        img_Group.GetComponent<RectTransform>().anchorMax = new Vector2(1f * ((float)(index + 1)/ (PlayerManager.ins().GetPassiveGroupCount() / 5)), 1f);
        img_Group.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, -7.5f, 0f);
        img_Group.GetComponent<RectTransform>().sizeDelta = new Vector2(-13f, 5f);
        img_Group.transform.Find("Text").GetComponent<TMPro.TMP_Text>().text = (index + 1).ToString();
        EquipDisplay();
        mainInv.UpdateEquipState();
        RefreshEffectInfo();
    }

    public void RefreshEffectInfo()
    {
        string InfoStr = string.Empty;
        float force_defense = 0;
        float atk_defense = 0;
        var Skills = PlayerManager.ins().GetCurrentEquipSkills();

        if (tabType == EquipUI.TabType.Skill)
        {
            for (int i = 0; i < Skills.Count; i++)
            {
                // Sums the two bonuses over the currently equipped skills. They are shown only on
                // the Skill tab, and other tabs get an empty text.
                force_defense += Skills[i].force_defense;
                atk_defense += Skills[i].atk_defense;
            }

            // The "#0.0%" format shows 0.125 as "12.5%". A zero total leaves its entry out, and
            // Trim removes the trailing spaces.
            if (force_defense != 0) InfoStr += Localization.ins().Get_Text("force_defense") + " : " + force_defense.ToString("#0.0%") + "   ";
            if (atk_defense != 0) InfoStr += Localization.ins().Get_Text("atk_defense") + " : " + atk_defense.ToString("#0.0%") + "   ";
        }

        txt_Info.text = InfoStr.Trim();
    }
}
