/*
 * Shows a ranked leaderboard for a tiered competition, with one tab per rank level and a row of
 * ranking-type tabs. Awake builds the level tabs from table data. OnEnable picks the visible type
 * tabs, the initial level and the initial type, then sends one list request. The data comes back
 * through three public entry points: DisplayMyScore, AddRanking for each row, and Display once all
 * rows have arrived. ChangeTab and ChangeRankLevel share the current level and type: each one
 * clears the shown board and requests the list again for that pair.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;
using TMPro;

public class TraditionalRankingUI : MonoBehaviour
{
    public string PoolName = "TraditionalRanking";

    [Header("上排")]
    public RectTransform panel_RankTab = null;
    public Transform panel_RankContainer = null;
    public GameObject prefab_RankTab = null;
    public RectTransform panel_TypeTab = null;
    /// <summary>
    /// Indexed by the RankingType value, so element 0 is Current, 1 is Preliminary and 2 is
    /// PreSeason.
    /// </summary>
    public Button[] btn_TypeTab = null;
    /// <summary>
    /// 當前瀏覽分頁
    /// </summary>
    private RankingType rankingTab;
    /// <summary>
    /// Holds only the levels whose defend_game is not "0", in the order the table lists them;
    /// positions here come from RankLevelTab_LevelToIndex.
    /// </summary>
    private List<RankLevelClass> rankLevelTab = null;

    [Header("中層")]
    public TraditionalRankingObject panel_MyBoard = null;
    public GameObject img_Information = null;
    public TMP_Text txt_Information = null;
    /// <summary>
    /// 我的排名
    /// </summary>
    public int myRanking = 0;

    [Header("排行")]
    public Text txt_Remind = null;
    public RectTransform panel_Board = null;
    public RectTransform panel_ContainerBoundary = null;
    public Transform panel_Container = null;
    public GameObject prefab_TraditionalRanking = null;
    public Transform img_Ellipsis = null;
    /// <summary>
    /// 這一組排行的最大勝局數
    /// </summary>
    public int countWinMax;
    /// <summary>
    /// 這一組排行的最大連勝局數
    /// </summary>
    public int countWinContinueMax;
    /// <summary>
    /// Stays null until the first Clear, so AddRanking needs a Clear to have run first; OnEnable's
    /// forced ChangeTab makes sure of that.
    /// </summary>
    private List<TraditionalRankingData> ranking;
    /// <summary>
    /// 當前瀏覽分層
    /// </summary>
    private int rankLevel;
    

    private void Awake()
    {
        rankLevelTab = new List<RankLevelClass>();
        // Each rank id string is parsed with int.Parse, so a non-numeric id throws here.
        List<string> tmp = TableManager.ins().get_Rank_List();
        for (int i = 0; i < tmp.Count; i++)
        {
            Dictionary<string, string> data = TableManager.ins().get_Rank_Data(tmp[i]);
            if (data["defend_game"] != "0")
            {
                int rank = int.Parse(tmp[i]);
                // The level is copied into the per-iteration local rank, so each click listener
                // captures its own level and not the loop variable.
                var _obj = Instantiate(prefab_RankTab, panel_RankContainer, false);
                rankLevelTab.Add(new RankLevelClass(_obj, rank, int.Parse(data["number_limit"])));
                rankLevelTab[rankLevelTab.Count - 1].img_Tab.sprite = SpriteManager.ins().LoadRankTabIcon(data["tab_icon"]);
                // Tabs start gray; ChangeRankLevel turns the selected tab white.
                rankLevelTab[rankLevelTab.Count - 1].img_Tab.color = Color.gray;
                rankLevelTab[rankLevelTab.Count - 1].btn_Main.onClick.AddListener(() => ChangeRankLevel(rank));
            }
        }
        var scoreData = TableManager.ins().get_Ranking_Score();
        // Enumerable.Max throws on an empty sequence, so the score table must have at least one
        // row.
        countWinMax = scoreData.Max(a => int.Parse(a.Value["wins_limit"]));
        countWinContinueMax = scoreData.Max(a => int.Parse(a.Value["continuous_wins_limit"]));
    }

    private void OnEnable()
    {
        // Starts at 1 for the tab that is always shown (index 2); each optional tab adds one.
        var tabCnt = 1;
        btn_TypeTab[0].gameObject.SetActive(false);
        if (MenuUI.ins().panel_PVP.panel_Tradition.TC_Time.IsDuringTheGame())
        {
            tabCnt++;
            btn_TypeTab[0].gameObject.SetActive(true);
            // The label switches between preliminary and rematch text depending on whether this is
            // week 1.
            btn_TypeTab[0].transform.GetChild(0).GetComponent<TMP_Text>().text = Localization.ins().Get_Text(PlayerManager.ins().RankGameWeek == 1 ? "competition_preliminary" : "competition_rematch");
        }
        btn_TypeTab[1].gameObject.SetActive(false);
        if (PlayerManager.ins().RankGameWeek != 1)
        {
            tabCnt++;
            btn_TypeTab[1].gameObject.SetActive(true);
        }
        // The type-tab panel's left edge and the rank-tab panel's right edge are set to the same
        // x. For example, three tabs give 0.9 - 0.39 = 0.51, and one tab gives 0.77.
        panel_TypeTab.anchorMin = new Vector2(0.9f - 0.13f * tabCnt, panel_TypeTab.anchorMin.y);
        panel_RankTab.anchorMax = new Vector2(0.9f - 0.13f * tabCnt, panel_RankTab.anchorMax.y);

        //指定初始化分層
        if (PlayerManager.ins().ChallengeRank != 0)
        {
            //玩家有報名，先找下報名分層是否為有效的
            if (RankLevelTab_LevelToIndex(PlayerManager.ins().ChallengeRank, -1) >= 0)
            {
                // isRefresh is false here, so the level changes without a request; the forced
                // ChangeTab below sends the single request with the new level already set.
                ChangeRankLevel(PlayerManager.ins().ChallengeRank, true, false);
            }
            //報名分層無效，則使用預設分層
            else
            {
                ChangeRankLevel(10, true, false);
            }
        }
        else
        {
            //當前玩家未報名其何分層
            ChangeRankLevel(10, true, false);
        }

        //指定初始化分頁
        if (MenuUI.ins().panel_PVP.panel_Tradition.TC_Time.IsDuringTheGame())
        {
            ChangeTab(RankingType.Current, true);
        }
        else if (PlayerManager.ins().RankGameWeek == 1)
        {
            ChangeTab(RankingType.PreSeason, true);
        }
        else
        {
            ChangeTab(RankingType.Preliminary, true);
        }
    }

    [EnumAction(typeof(RankingType))]
    public void ChangeTab(int tab)
    {
        // Public overload that takes an int, so it can be wired as a UI event; it is not forced,
        // so clicking the active tab does nothing.
        ChangeTab((RankingType)tab);
    }
    private void ChangeTab(RankingType tab, bool isForced = false)
    {
        if (rankingTab != tab || isForced)
        {
            // The previous button is grayed before rankingTab changes. On the first call
            // rankingTab is Current, which is its default value.
            btn_TypeTab[(int)rankingTab].GetComponent<Image>().color = Color.gray;
            rankingTab = tab;
            btn_TypeTab[(int)rankingTab].GetComponent<Image>().color = Color.white;
            Clear();
            // Clear runs before the request, so rows arriving later land in a fresh list.
            RankGameProtocol.GetIns().getRankingList(rankLevel, (int)rankingTab);
        }
    }

    public void ChangeRankLevel(int level)
    {
        ChangeRankLevel(level, false);
    }
    private void ChangeRankLevel(int level, bool isForced = false, bool isRefresh = true)
    {
        if (level != rankLevel || isForced)
        {
            //change old tab
            int index = RankLevelTab_LevelToIndex(rankLevel);
            // On the first call rankLevel is 0, which matches no tab; the lookup falls back to
            // index 0, so that tab is grayed.
            rankLevelTab[index].img_Tab.color = Color.gray;

            //change new tab
            rankLevel = level;
            // If level is not in the tab list, index 0 is highlighted while rankLevel still holds
            // the requested value.
            index = RankLevelTab_LevelToIndex(rankLevel);
            rankLevelTab[index].img_Tab.color = Color.white;
            if (isRefresh)
            {
                Clear();
                RankGameProtocol.GetIns().getRankingList(rankLevel, (int)rankingTab);
            }
        }
    }

    /// <summary>
    /// 我的排行顯示區域是 瞇起來 還是 展開的
    /// </summary>
    private void BoardReset(bool isShrink = true)
    {
        // Collapsed, the board's top inset is -50 and the container's is -70. Expanded, both move
        // down 170 units to -220 and -240, which makes room for panel_MyBoard.
        panel_Board.offsetMax = new Vector2(0, isShrink ? -50 : -220);
        panel_ContainerBoundary.offsetMax = new Vector2(0, isShrink ? -70 : -240);
        panel_MyBoard.gameObject.SetActive(!isShrink);
        img_Information.gameObject.SetActive(!isShrink);
    }

    /// <summary>
    /// 切換分層時
    /// </summary>
    /// <param name="level">分層 rank level</param>
    private int RankLevelTab_LevelToIndex(int level, int defaultIndex = 0)
    {
        for (int i = 0; i < rankLevelTab.Count; i++)
        {
            if (level == rankLevelTab[i].RankID)
            {
                return i;
            }
        }
        // Returns the first matching position. When nothing matches, it returns defaultIndex,
        // which callers use directly as an index.
        return defaultIndex;
    }

    private void Clear()
    {
        BoardReset(true);
        ranking = new List<TraditionalRankingData>();
        // Every pooled row is returned before a new list is requested, so rows from different
        // levels or types never mix.
        PoolManager.Pools[PoolName].DespawnAll();
        // Scrolls the list back to the top.
        panel_Container.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
    }

    /// <summary>
    /// 【網路訊號】修改 顯示我的資訊
    /// </summary>
    /// <param name="preliminaryData">預賽資料</param>
    /// <param name="rematchData">決賽資料</param>
    public void DisplayMyScore(TraditionalRankingData preliminaryData, TraditionalRankingData rematchData)
    {
        BoardReset(false);
        panel_MyBoard.LoadMyContent(preliminaryData, rematchData);

        string remind = string.Empty;
        // The text chosen depends on whether ChallengeRank equals UserRankId, whether fightInfo's
        // condition is met, and the week.
        if (PlayerManager.ins().ChallengeRank != PlayerManager.ins().UserRankId)
        {
            if (!MenuUI.ins().panel_PVP.panel_Tradition.fightInfo.IsCompleteCondition())
            {
                remind = Localization.ins().Get_Text("pvtrankingremind_notreach");
            }
            else
            {
                // Weeks other than 1 and 2 match no case, so the text stays empty.
                switch (PlayerManager.ins().RankGameWeek)
                {
                    case 1:
                        remind = Localization.ins().Get_Text("pvtrankingremind_preliminaryreach");
                        break;
                    case 2:
                        // myRanking is compared with fightInfo.Seats; being equal to the seat
                        // count still counts as being on the list.
                        if (myRanking <= MenuUI.ins().panel_PVP.panel_Tradition.fightInfo.Seats)
                        {
                            remind = Localization.ins().Get_Text("pvtrankingremind_inlist");
                        }
                        else
                        {
                            remind = Localization.ins().Get_Text("pvtrankingremind_notinlist");
                        }
                        break;
                }
            }
        }
        else
        {
            if (!MenuUI.ins().panel_PVP.panel_Tradition.fightInfo.IsCompleteCondition())
            {
                remind = Localization.ins().Get_Text("pvtrankingremind_rematchnotreach");
            }
            else
            {
                remind = Localization.ins().Get_Text("pvtrankingremind_rematchreach");
            }
        }

        txt_Information.text = remind;
    }

    /// <summary>
    /// 【網路訊號】加入排行資訊
    /// </summary>
    /// <param name="data"></param>
    public void AddRanking(TraditionalRankingData data)
    {
        ranking.Add(data);
    }

    /// <summary>
    /// 【網路訊號 - 排行資料解析完畢】顯示排行
    /// </summary>
    public void Display()
    {
        int indexNearby = 0;
        bool ellipsis = false;
        int index = RankLevelTab_LevelToIndex(rankLevel);
        // The header text uses the localized level name and the Seats value from that level's
        // table row.
        txt_Remind.text = Localization.ins().Get_Text("rankseats", Localization.ins().Get_Text("name_rank_" + rankLevel), rankLevelTab[index].Seats.ToString());
        for (int i = 0; i < ranking.Count; i++)
        {
            var _obj = PoolManager.Pools[PoolName].Spawn(prefab_TraditionalRanking, panel_Container).GetComponent<TraditionalRankingObject>();
            _obj.LoadContent(ranking[i]);
            // Rows start at sibling index 1, so they come after the container's first child.
            _obj.transform.SetSiblingIndex(i + 1);
            // indexNearby moves forward only while the next rank is within 1 of the rank at
            // indexNearby. For example, with ranks 1,2,3,10 it stops at i=2, and the last row sets
            // ellipsis to true. Only the final iteration's result decides whether the ellipsis is
            // shown.
            ellipsis = Mathf.Abs(ranking[indexNearby].ranking - ranking[i].ranking) > 1;

            if (!ellipsis)
            {
                indexNearby = i;
            }
        }

        img_Ellipsis.gameObject.SetActive(ellipsis);
        // Places the ellipsis right after row indexNearby, whose sibling index is indexNearby + 1.
        // In the example above it goes at 4, between rank 3 and rank 10. With no rows it is hidden
        // and placed at 2.
        img_Ellipsis.SetSiblingIndex(indexNearby + 2);
    }

    /// <summary>
    /// 開啟獎賞規則說明視窗
    /// </summary>
    public void OpenFieldExplanation()
    {
        MenuUI.ins().panel_PVP.panel_Tradition.panel_Dialog.Show(Localization.ins().Get_Text("pvt_rankingfield_title"), Localization.ins().Get_Text("pvt_rankingfield_content"));
    }

    private class RankLevelClass
    {
        public Image img_Tab;
        public Button btn_Main;
        public TMP_Text txt_Rank;
        /// <summary>
        /// The tab prefab needs a child named Button, which in turn has a child named Text. seats
        /// comes from the table's number_limit.
        /// </summary>
        public RankLevelClass(GameObject obj, int rank, int seats)
        {
            img_Tab = obj.GetComponent<Image>();
            btn_Main = img_Tab.transform.Find("Button").GetComponent<Button>();
            txt_Rank = btn_Main.transform.Find("Text").GetComponent<TMP_Text>();

            RankID = rank;
            txt_Rank.text = Localization.ins().Get_Text("name_rank_" + RankID);
            Seats = seats;
        }
        public int RankID { get; private set; }
        public int Seats { get; private set; }
    }

    /// <summary>
    /// Each value is cast to int. It serves both as the btn_TypeTab index and as the type argument
    /// sent by getRankingList.
    /// </summary>
    public enum RankingType
    {
        /// <summary>
        /// 當前瀏覽分頁
        /// </summary>
        Current,
        /// <summary>
        /// 預賽
        /// </summary>
        Preliminary,
        /// <summary>
        /// 決賽
        /// </summary>
        PreSeason
    }
}
