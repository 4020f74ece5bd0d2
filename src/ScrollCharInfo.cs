/*
 * Fills a character info panel from a CharInfoUI.InfoStruct and then activates it. Skill slots
 * show table icons, or a blank icon for empty entries. Below them comes a list of localized stat
 * labels, including win rates computed here from win and loss counts. Both sections use the shared
 * AttributeManager, which is re-initialized with a different label prefab and parent before each
 * section.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

public class ScrollCharInfo:MonoBehaviour
{
    [HideInInspector]
    public CharUI Target;

    public Transform panel_Detail;
    public GameObject prefAttributeLabel;
    public Transform panel_Skill;
    public GameObject prefSkillAttributeLabel;
    public TMP_Text prefSkillLv;
    public Slider slider_LvExp;
    public Image img_LvUp;

    public GameObject friendInfo;
    public Image img_FriendRank;
    public Text tx_FriendName;
    public Text tx_FirendLv;

    private Sprite skill_default;

    CharInfoUI.InfoStruct DataInfo;

    // Use this for initialization
    void Start ()
    {
        prefSkillLv.gameObject.SetActive(false);
        slider_LvExp.gameObject.SetActive(false);
        // Show reloads this sprite when it is still null, because Show can run before Start has
        // happened.
        skill_default = Resources.Load<Sprite>("Prefabs/Game/IconUI/sumo_8_players_equipment_blank_skill_01");
    }
    public void Show(CharUI target, CharInfoUI.InfoStruct Data)
    {
        Target = target;
        DataInfo = Data;
        if (skill_default == null)
            skill_default = Resources.Load<Sprite>("Prefabs/Game/IconUI/sumo_8_players_equipment_blank_skill_01");
        DisplaySkillInfo();
        DisplayInfoField();
        this.gameObject.SetActive(true);
    }
    /// <summary>
    /// Builds skill slots from inventory items; an item whose id is null gets the blank icon.
    /// </summary>
    private void displaySkillInfo(List<InventorySys.SkillItem> Skills)
    {

        AttributeManager attr = GameCore.GetSystem<AttributeManager>();
        attr.Init(prefSkillAttributeLabel, panel_Skill);
        attr.ResetAttrPool();

        for (int i = 0; i < Skills.Count; i++)
        {
            if(Skills[i].id != null)
                attr.DisplyEquipSkill(Skills[i].iconSprite);
            else
                attr.DisplyEquipSkill(skill_default);
        }
    }
    private void DisplaySkillInfo()
    {
        AttributeManager attr = GameCore.GetSystem<AttributeManager>();
        attr.Init(prefSkillAttributeLabel, panel_Skill);
        attr.ResetAttrPool();

        for (int i = 0; i < DataInfo.SkillItems.Length; i++)
        {
            // A null or "0" entry is an empty slot. Any other entry is looked up in the skill
            // table, and its type text is parsed into ItemType with Enum.Parse.
            if (DataInfo.SkillItems[i] != null && DataInfo.SkillItems[i] != "0")
            {
                Dictionary<string, string> Data = TableManager.ins().get_Skill_Data( DataInfo.SkillItems[i]);
                attr.DisplyEquipSkill(SpriteManager.ins().LoadSkillIcon(Data["icon"], (ItemType)Enum.Parse(typeof(ItemType), Data["type"])));
            }
            else
                attr.DisplyEquipSkill(skill_default);
        }
    }
    private void DisplayInfoField()
    {
        AttributeManager attr = GameCore.GetSystem<AttributeManager>();
        attr.Init(prefAttributeLabel, panel_Detail);

        attr.DisplayAttributeLabel(TitleContent(0), DataInfo.Hp.ToString());
        attr.DisplayAttributeLabel(TitleContent(1), DataInfo.ConvertMass() +" kg");
        attr.DisplayAttributeLabel(TitleContent(2), DataInfo.Size.ToString());
        attr.DisplayAttributeLabel(TitleContent(3), DataInfo.PVPScore.ToString());
        attr.DisplayAttributeLabel(TitleContent(4), DataInfo.PVP_Win.ToString());
        int PVPTotal = DataInfo.PVP_Win + DataInfo.PVP_Lose;
        // With no fights the divisor becomes 1, so the rate shows 0.0% rather than NaN. For
        // example, 3 wins and 1 loss show "75.0%".
        if (PVPTotal == 0) PVPTotal = 1;
        attr.DisplayAttributeLabel(TitleContent(5), ((float)DataInfo.PVP_Win / (float)PVPTotal).ToString("#0.0%"));
        int RecentTotal = DataInfo.PVP_RecentWin + DataInfo.PVP_RecentLose;
        // This row shows the number of recent fights, not recent wins.
        attr.DisplayAttributeLabel(TitleContent(6), RecentTotal.ToString());
        // The same rank row supplies the probability_limit used below and the rank name label.
        Dictionary<string, string> Rank = TableManager.ins().get_Rank_Data(DataInfo.Rank.ToString());
        // As in PlayerManager.RecentWinRate, the rate shows 0 until the recent fights reach the
        // probability_limit of the displayed rank.
        bool RecentCounted = RecentTotal > 0 && RecentTotal >= int.Parse(Rank["probability_limit"]);
        // For example, with a limit of 10, 6 wins in 8 recent fights shows 0.0%, while 9 wins in
        // 12 shows 75.0%. The RecentTotal > 0 check keeps this from dividing by zero.
        attr.DisplayAttributeLabel(TitleContent(7), (RecentCounted ? (float)DataInfo.PVP_RecentWin / (float)RecentTotal : 0f).ToString("#0.0%"));
        attr.DisplayAttributeLabel(TitleContent(8), DataInfo.PVF_Win.ToString());
        int PVFTotal = DataInfo.PVF_Win + DataInfo.PVF_Lose;
        if (PVFTotal == 0) PVFTotal = 1;
        attr.DisplayAttributeLabel(TitleContent(9), ((float)DataInfo.PVF_Win / (float)PVFTotal).ToString("#0.0%"));
        attr.DisplayAttributeLabel(TitleContent(10), Rank["rank_name"]);
        attr.DisplayAttributeLabel(TitleContent(11), DataInfo.SkillCount.ToString());
        attr.DisplayAttributeLabel(TitleContent(12), DataInfo.Guild);
  
    }
    /// <summary>
    /// Maps row indices 0 to 12 to localization keys; any index past the end returns an empty
    /// string.
    /// </summary>
    private string TitleContent(int Index)
    {
        string[] Title = new string[] {"hp","mass", "size", "info_rankscore", "info_pvpwin", "info_pvpwinrate",
            "info_recent_fightcount", "info_recent_pvpwinrate", "info_pvfwin", "inf_pvfwinrate", "sumoclass",
        "haveskill", "info_guild"};
        if (Index < Title.Length) return Localization.ins().Get_Text(Title[Index]);
        return string.Empty;
    }
}
