/*
 * Drives a rank information panel: a row of rank tabs, two headers with sliders for the player's
 * current rank and a selected other rank, and five detail rows comparing the player's live stats
 * with a rank's requirements. Awake builds the tabs from the rank table and binds the detail,
 * acquisition and demotion rows by child index in the detail container. Each OnEnable resets
 * scroll positions, shows the tabs above the player's rank, fills the current column from the
 * player, selects the next rank (capped at 10) as the target, and updates both sliders. Clicking a
 * tab reloads the target column for that rank.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public partial class ScrollRankInfo : MonoBehaviour
{
    [Header("位階")]
    public Transform            Panel_RankTab_Container;
    public GameObject           prefab_RankTab;
    [Header("標頭")]
    public Slider               Sld_CurrentWater;
    public Image                img_CurrentRank;
    public Text                 txt_CurrentRankTitle;
    public Slider               Sld_OtherWater;
    public Image                img_OtherRank;
    public Text                 txt_OtherRankTitle;
    [Header("明細")]
    public Transform            Panel_Container;
    public Text                 txt_SpecialPrompt;            // 隱含提示
    public Text                 txt_DownstagePrompt;          // 降級條件

    /// <summary>
    /// Caches a tab's background Image, its Button and that button's Text; the prefab needs a child
    /// named Button with a child named Text.
    /// </summary>
    public struct RankTabStruct
    {
        public GameObject   Self;        // 主物件
        public Button       Btn;
        public Image        Img;
        public Text         Txt;         // 位階名字

        public RankTabStruct(GameObject Obj)
        {
            Self    = Obj;
            Btn     = Self.transform.Find("Button").GetComponent<Button>();
            Img     = Self.GetComponent<Image>();
            Txt     = Btn.transform.Find("Text").GetComponent<Text>();
        }
    }
    /// <summary>
    /// Five rank metrics addressed by index: 0 level, 1 score, 2 skill count, 3 wins, 4 recent win
    /// rate. Data and Value use this order so a loop over DetailsCount can fill the detail rows.
    /// </summary>
    public struct RankInfo
    {
        public string   Icon;       // 階級圖示
        public byte     Level;      // 階級階段
        public int      Score;      // 聲舞積分
        public int      SkillCount; // 技能數量
        public int      Win;        // 獲勝次數
        public float    RecentWinRate; // 近百場勝率

        /// <summary>
        /// Reads the table row keyed by the level number; a missing column or an unparsable value
        /// throws.
        /// </summary>
        public RankInfo(int Level)
        {
            Dictionary<string, string> RankData = TableManager.ins().get_Rank_Data(Level.ToString());

            this.Icon           = RankData["icon_id"];
            this.Level          = byte.Parse(RankData["lv"]);
            this.Score          = int.Parse(RankData["score"]);
            this.SkillCount     = int.Parse(RankData["skill_amount"]);
            this.Win            = int.Parse(RankData["wins"]);
            this.RecentWinRate  = float.Parse(RankData["probability"]);
        }
        /// <summary>
        /// Live values. The icon is left empty; Level is cast to byte.
        /// </summary>
        public RankInfo(int Level, int score, int skillCount, int win, float recentWinRate)
        {
            this.Icon           = null;
            this.Level          = (byte)Level;
            this.Score          = score;
            this.SkillCount     = skillCount;
            this.Win            = win;
            this.RecentWinRate  = recentWinRate;
        }

        public byte Count { get { return DetailsCount; } }
        /// <summary>
        /// Display text for a metric; the win rate is a whole percent, so 0.456 shows as 46%.
        /// Indices outside 0 to 4 give null.
        /// </summary>
        public string Data(int Index)
        {
            switch (Index)
            {
                case 0: return Level.ToString();
                case 1: return Score.ToString();
                case 2: return SkillCount.ToString();
                case 3: return Win.ToString();
                case 4: return RecentWinRate.ToString("#0%");
                default:return null;
            }
        }
        /// <summary>
        /// Numeric form of Data, used for completion checks; indices outside 0 to 4 give 0.
        /// </summary>
        public float Value(int Index)
        {
            switch (Index)
            {
                case 0: return Level;
                case 1: return Score;
                case 2: return SkillCount;
                case 3: return Win;
                case 4: return RecentWinRate;
                default: return 0;
            }
        }
    }
    /// <summary>
    /// A class, not a struct, so SetValue calls made through Details[index] change the stored row
    /// in place; it keeps both numbers to judge completion.
    /// </summary>
    public class NormalDetailStruct
    {
        public GameObject   Self;
        public Text         txt_Name;
        public Text         txt_CurrentValue;
        public Text         txt_TargetValue;
        public GameObject   img_Finish;

        private float       CurrentValue;
        private float       TargetValue;

        public NormalDetailStruct(GameObject Obj)
        {
            Self                = Obj;
            txt_Name            = Self.transform.Find("txt_Name")           .GetComponent<Text>();
            txt_CurrentValue    = Self.transform.Find("txt_CurrentValue")   .GetComponent<Text>();
            txt_TargetValue     = Self.transform.Find("txt_TargetValue")    .GetComponent<Text>();
            img_Finish          = Self.transform.Find("img_Finish").gameObject;

            CurrentValue        = 0;
            TargetValue         = 0;
        }

        /// <summary>
        /// Current only records its value, while Target also re-evaluates the finish mark, so
        /// current values must be set before target values for the mark to be right.
        /// </summary>
        public void SetValue(DetailType Type, string Data, float Value)
        {
            switch (Type)
            {
                case DetailType.Current:
                    txt_CurrentValue.text   = Data;
                    CurrentValue            =Value; break;
                case DetailType.Target:
                    txt_TargetValue.text    = Data;
                    TargetValue             = Value;
                    JudgmentComplete(); break;
            }
        }
        private void JudgmentComplete()
        {
            img_Finish.SetActive(CurrentValue >= TargetValue);
        }
        /// <summary>
        /// Progress capped at 1: current 30 against target 120 gives 0.25. The division runs only
        /// when current is below target, so a zero target gives 1.
        /// </summary>
        public float Score()
        {
            if(CurrentValue < TargetValue)   
                return CurrentValue / TargetValue;
            return 1;
        }
    }
    /// <summary>
    /// Binds a name and value pair from children named txt_Name and txt_Value.
    /// </summary>
    public struct SpecialDetailStruct
    {
        public GameObject Self;

        public Text txt_Name;
        public Text txt_Value;

        public SpecialDetailStruct(GameObject Obj)
        {
            Self        = Obj;

            txt_Name    = Self.transform.Find("txt_Name").GetComponent<Text>();
            txt_Value   = Self.transform.Find("txt_Value").GetComponent<Text>();
        }
    }
    /// <summary>
    /// A title Text plus a list of name/value rows; because the struct holds a list reference,
    /// copies of it share the same rows.
    /// </summary>
    public struct DetailGroupStruct
    {
        public Text txt_Title;

        private List<SpecialDetailStruct> Details;

        public DetailGroupStruct(Text Obj)
        {
            txt_Title   = Obj;

            Details     = new List<SpecialDetailStruct>();
        }

        public void AddDetail(GameObject Obj)
        {
            Details.Add(new SpecialDetailStruct(Obj));
        }
        public SpecialDetailStruct Detail(int Index)
        {
            return Details[Index];
        }
    }

    public enum DetailType { Current = 1, Target = 2 }

    #region 變數參數
    /// <summary>
    /// Row counts that fix the child layout of Panel_Container read in Awake: detail rows 1 to 5,
    /// title 6, acquisition rows 7 and 8, title 9, demotion rows 10 and 11.
    /// </summary>
    private const byte              DetailsCount = 5;
    private const byte              LimitPromptCount = 2;
    private const byte              DownstageCount = 2;
    private byte                    RankLevelCount;
    /// <summary>
    /// Index into RankTabs of the highlighted tab. The tab for rank L sits at L − 2, because rank 1
    /// gets a name but no tab.
    /// </summary>
    private byte                    Index_PreviousTab;

    private List<string>            TabName;       // 儲存名字
    private List<RankTabStruct>     RankTabs;       // 儲存Tab內部構造
    private List<NormalDetailStruct>      Details;  // 儲存明細
    private DetailGroupStruct       LimitPrompt;    // 獲得條件
    private DetailGroupStruct       Downstage;      // 降低位階的條件
    #endregion
    public ScrollRankInfo()
    {
        Gray = new Color(0.4f, 0.4f, 0.4f, 1f);
    }
    private void Awake()
    {
        // Tabs and names are built first so TabName and RankTabs exist before OnEnable reads them.
        LoadRankTab();
        
        #region 位階明細
        Details             = new List<NormalDetailStruct>();

        // Detail rows start at child 1; child 0 is not bound here.
        for(int i = 0; i < DetailsCount; i++)
        {
            Details.Add(new NormalDetailStruct(DetailsContainerObject(1 + i)));
        }
               

        Details[0].txt_Name.text    = Localization.ins().Get_Text("level");                 // 等級
        Details[1].txt_Name.text    = Localization.ins().Get_Text("info_rankscore");        // 聲舞積分
        Details[2].txt_Name.text    = Localization.ins().Get_Text("rank_skillcount");       // 技能數量
        Details[3].txt_Name.text    = Localization.ins().Get_Text("info_pvpwin");           // 獲勝次數
        Details[4].txt_Name.text    = Localization.ins().Get_Text("info_recent_pvpwinrate");// 近100場勝率
        #endregion
        #region 獲得條件
        // Children 6 and 9 are group titles and must carry a Text component.
        LimitPrompt = new DetailGroupStruct(DetailsContainerObject(6).GetComponent<Text>());
        LimitPrompt.txt_Title.text  = Localization.ins().Get_Text("title_rankgetlimit");

        for(int i = 0; i < LimitPromptCount; i++)
            LimitPrompt.AddDetail(DetailsContainerObject(7 + i));

        LimitPrompt.Detail(0).txt_Name.text = Localization.ins().Get_Text("ex_rankget");        // 獲得方式
        LimitPrompt.Detail(1).txt_Name.text = Localization.ins().Get_Text("ex_ranklimitnum");   // 獲得上限
        #endregion
        #region 降低位階
        Downstage = new DetailGroupStruct(DetailsContainerObject(9).GetComponent<Text>());
        Downstage.txt_Title.text = Localization.ins().Get_Text("title_rankdown");                   
        for (int i = 0; i < DownstageCount; i++)
            Downstage.AddDetail(DetailsContainerObject(10 + i));

        Downstage.Detail(0).txt_Name.text = Localization.ins().Get_Text("recent_winrate_lack");     // 降級-近期勝率
        Downstage.Detail(1).txt_Name.text = Localization.ins().Get_Text("score_lack");              // 降級-積分  
        #endregion
    }

    #region Function 函式
    void OnEnable()
    {
        int CurrentLevel;

        CurrentLevel = PlayerManager.ins().UserRankId;

        #region 位階
        Panel_RankTab_Container.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 0); // slected position

        DisplayRankTab();
        img_CurrentRank.sprite = SpriteManager.ins().LoadRankIcon(TableManager.ins().get_Rank_Data(CurrentLevel.ToString())["icon_id"]); // reset rank icon
        // TabName is zero-based, so rank 1 uses entry 0.
        txt_CurrentRankTitle.text = TabName[CurrentLevel - 1];                                                                           // reset rank name
        #endregion
        #region 明細
        Panel_Container.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 0); // selected position
        // current
        DisplayDetails(DetailType.Current);
        // target
        DisplayDetails( DetailType.Target, CurrentLevel >= 10? 10 : CurrentLevel + 1, true);

        // The acquisition rows and current slider are filled after both columns, so the slider
        // reflects progress towards the target just set.
        DisplayTableDetails();
        DisplayWater(Sld_CurrentWater);
        #endregion
    }
    /// <summary>
    /// Names every rank in table order from keys name_rank_1, name_rank_2 and so on, but creates
    /// tabs only from the second rank onward. Each tab starts grey and shows rank i + 1 when
    /// clicked. With 10 ranks there are 10 names and 9 tabs, and tab 0 shows rank 2.
    /// </summary>
    private void LoadRankTab()
    {
        #region 名字
        TabName      = new List<string>();
        #endregion
        #region 物件參數
        RankTabs    = new List<RankTabStruct>();
        #endregion

        List<string> Keys         = TableManager.ins().get_Rank_List();
        RankLevelCount            = (byte)Keys.Count;

        for(int i = 0; i < Keys.Count; i++)
        {
            Dictionary<string, string> Info = TableManager.ins().get_Rank_Data(Keys[i]);
            TabName.Add(Localization.ins().Get_Text("name_rank_" + (i + 1)));

            if (i == 0) continue;

            int index   = i - 1;

            RankTabs.Add(new RankTabStruct(Instantiate(prefab_RankTab, Panel_RankTab_Container, false)));

            RankTabSetColor(RankTabs[index], false);

            RankTabSetListener(RankTabs[index], i + 1);

            RankTabs[index].Img.sprite = SpriteManager.ins().LoadRankTabIcon(Info["tab_icon"]);
                            RankTabs[index].Txt.text = TabName[i];
        }
    }

    #region Used in StarUp
    /// <summary>
    /// Returns the container child at Index, or logs an error and returns null when the container
    /// has too few children.
    /// </summary>
    GameObject DetailsContainerObject(int Index)
    {
        if (Panel_Container.childCount > Index)
        {
            return Panel_Container.GetChild(Index).gameObject;
        }
        else
        {
            Debug.LogError("ScrollRankInfo --> Load Details Error");
            return null;
        }
    }
    #endregion
    /// <summary>
    /// Tab i holds rank i + 2 and shows only if i + 1 is at least the player's rank, so only ranks
    /// above the player appear. For a player at rank 4, tabs from index 3 (rank 5) show. The last
    /// tab always stays visible, even for a player at the top rank.
    /// </summary>
    void DisplayRankTab()
    {
        for(int i = 0; i < Panel_RankTab_Container.childCount; i++)
        {
            RankTabStruct tab = RankTabs[i]; tab.Self.SetActive(i + 1 >= PlayerManager.ins().UserRankId);
        }
        RankTabs[Panel_RankTab_Container.childCount - 1].Self.SetActive(true);
    }
    /// <summary>
    /// Returns the existing tab object at Index, or instantiates a new tab under the container when
    /// Index is past the end.
    /// </summary>
    GameObject RankTabContainerObject(int Index)
    {
        if (Index < Panel_RankTab_Container.childCount)
            return Panel_RankTab_Container.GetChild(Index).gameObject;

        return Instantiate(prefab_RankTab, Panel_RankTab_Container, false);
    }
    #region Used in StarUp
    /// <summary>
    /// Index is the rank number captured for this tab, so each click shows that rank's
    /// requirements.
    /// </summary>
    void RankTabSetListener(RankTabStruct Tab, int Index)
    {
        Tab.Btn.onClick.AddListener
            (() =>
            {
                DisplayDetails(DetailType.Target, Index);
            });
    }
    #endregion
    #region Used in OnEnable
    /// <summary>
    /// For Current the Level argument is ignored and values come from the player. For Target, Level
    /// must be between 2 and the tab count, since the tab index is Level − 2. The old tab is
    /// greyed, the new one highlighted, the other header updated, and after the rows are filled the
    /// other slider is recomputed.
    /// </summary>
    void DisplayDetails(DetailType Type, int Level = 1, bool TF_Forced=false)
    {
        #region RankInfo
        RankInfo InfoStructure = new RankInfo(); 

        switch(Type)
        {
            case DetailType.Current : InfoStructure = CurrentInfo();                         break;
            case DetailType.Target  :
                // A repeat click on the highlighted tab returns here: rank 5 maps to tab 3, and if
                // tab 3 is already selected nothing changes unless forced.
                if(!TF_Forced && Level - 2 == Index_PreviousTab) { return; }

                InfoStructure = new RankInfo(Level);

                RankTabSetColor(RankTabs[Index_PreviousTab], false);
                RankTabSetColor(RankTabs[Level - 2], true);
                Index_PreviousTab = (byte)(Level - 2);

                img_OtherRank.sprite = SpriteManager.ins().LoadRankIcon(InfoStructure.Icon); // reset rank icon
                txt_OtherRankTitle.text = RankTabs[Level - 2].Txt.text;                      // reset rank name
 
                break;
        }

        // Every row receives the same column type from the single RankInfo built above.
        for(int index = 0; index < DetailsCount; index++)
        {
            Details[index].SetValue(Type, InfoStructure.Data(index), InfoStructure.Value(index));
        }

        if(Type == DetailType.Target) DisplayWater(Sld_OtherWater);
        #endregion
    }
    #region Used in DisplayDetails
    /// <summary>
    /// Live values taken from the player manager: character level, PvP score, number of owned
    /// skills, PvP wins and recent win rate; the icon stays null.
    /// </summary>
    RankInfo CurrentInfo()
    {
        return new RankInfo((int)PlayerManager.ins().CharLevel, PlayerManager.ins().PVPScore, PlayerManager.ins().skills.Count, PlayerManager.ins().PVP_Win, PlayerManager.ins().RecentWinRate);
    }
    #endregion
    #region Used in DisplayDetails
    // 更換位階底色
    void RankTabSetColor(RankTabStruct Tab, bool TF_Select)
        {
        // Selected tabs are white with black text; the others use Gray with white text.
        Tab.Self.GetComponent<Image>().color    = TF_Select ? Color.white : Gray;
        Tab.Txt.color                           = TF_Select ? Color.black : Color.white;
    }
    #endregion
    /// <summary>
    /// Fills the acquisition rows from the player's current rank row. The method text uses the key
    /// for the next rank, capped at 10, and the limit comes from number_limit.
    /// </summary>
    void DisplayTableDetails()
        {
        Dictionary<string, string> RankData = TableManager.ins().get_Rank_Data(PlayerManager.ins().UserRankId.ToString());
        #region 獲得條件
        LimitPrompt.Detail(0).txt_Value.text = Localization.ins().Get_Text("getmode_rank_" + (PlayerManager.ins().UserRankId >= 10 ? 10 : PlayerManager.ins().UserRankId + 1));     // 獲得
        // number_limit must parse as an integer; 0 shows the localised no-limit text, and any
        // other value shows the raw table text.
        LimitPrompt.Detail(1).txt_Value.text = int.Parse(RankData["number_limit"]) == 0 ? Localization.ins().Get_Text("nolimit") : RankData["number_limit"]; // 上限
        #endregion
    }
    #endregion
    // 自比進度條
    #region Used in DisplayDetails
    void DisplayWater(Slider Sld)
    {
        // Averages the five row scores so each row weighs one fifth: scores 1, 0.5, 1, 0.25 and 0
        // give 0.55.
        float Value = 0;
        for (int index = 0; index < DetailsCount; index++)
        {
            Value += Details[index].Score() / DetailsCount;
        }
        Sld.value = Value;
    }
    #endregion
    
    /// <summary>
    /// Computes the same average as DisplayWater without touching the UI, comparing live stats with
    /// the table row of the next rank. At rank 10 the player is compared with itself, so every
    /// metric counts as met and the result is full progress.
    /// </summary>
    public float WaterHeight()
    {
        float Value = 0;
        RankInfo Current = CurrentInfo();
        RankInfo Other = new RankInfo();
        if (PlayerManager.ins().UserRankId == 10)
        {
            Other = CurrentInfo();
        }
        else
        {
            Other = new RankInfo(PlayerManager.ins().UserRankId + 1);
        }
        for(int Index = 0; Index < DetailsCount; Index++)
        {
            float WH = 0;
            // A metric at or above its requirement counts as 1, so a surplus in one metric cannot
            // make up for a shortfall in another.
            if (Current.Value(Index) < Other.Value(Index))
            {
                WH = Current.Value(Index) / Other.Value(Index);
            }
            else { WH = 1; }
            Value += WH / DetailsCount;
        }
        return Value;
    }
    #endregion
}
