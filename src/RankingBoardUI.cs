/*
 * Runs the leaderboard with seven tabs. Each enable resets the tab strip and forces the RankScore
 * tab. ChangeTab restyles the tab buttons, clears the rows, asks the server for the chosen tab's
 * list and fills the player's own row from local data. Entries are collected through AddRanking,
 * and Display then spawns a pooled RankingObject row for each one. The ranking list, the pool and
 * the current tab are shared by these steps, so Clear must come before new AddRanking calls and
 * Display after them.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using PathologicalGames;
using System.Collections.Generic;

public class RankingBoardUI : MonoBehaviour {

    /// <summary>
    /// Values start at 1: (int)tab - 1 is both the tab's child index in tabContainer and the index
    /// into PlayerManager's MyRanking, and (int)tab is sent to the server as the list type.
    /// </summary>
    public enum BoardTab
    {
        RankScore = 1,
        RecentWinRate = 2,
        PVPWinCount = 3,
        PVEWinCount = 4,
        PVEAllCount = 5,
        SkillAvgLv = 6,
        AchieveCount = 7,
    }
    [HeaderAttribute("Tab")]
    public Sprite[] sprite_Tab;
    public Transform tabContainer;
    [HeaderAttribute("Prefab")]
    public GameObject prefab_Ranking;
    public ScrollRect scrollRanking;
    public Transform rankingContainer;
    [HeaderAttribute("MySelf")]
    public RankingObject MyRanking;
    //variable
    [HideInInspector]
    public BoardTab tab = BoardTab.RankScore;

    List<RankingData> ranking = new List<RankingData>();
    /// <summary>
    /// Name of the pool that holds the spawned ranking rows.
    /// </summary>
    const string label = "RankingLabel";
    //Event
    void OnEnable()
    {
        tabContainer.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        // Forced so the list reloads even when the current tab is already RankScore.
        ChangeTab(BoardTab.RankScore, true);
    }
    void OnDisable()
    {

    }
    //Button
    [EnumAction(typeof(BoardTab))]
    public void ChangeTab(int Index)
    {
        ChangeTab((BoardTab)Index);
    }
    private void ChangeTab(BoardTab Tab, bool isForced = false)
    {
        if (Tab != tab || isForced == true)
        {
            // The previous tab is restyled before tab changes, because both steps locate the
            // button through tab.
            tabContainer.GetChild((int)tab - 1).GetComponent<Image>().sprite = sprite_Tab[0];
            tabContainer.GetChild((int)tab - 1).Find("Text").GetComponent<Text>().color = Color.black;
            tab = Tab;
            tabContainer.GetChild((int)tab - 1).GetComponent<Image>().sprite = sprite_Tab[1];
            tabContainer.GetChild((int)tab - 1).Find("Text").GetComponent<Text>().color = Color.white;

            // Old rows are removed before the request, so stale entries are gone before new ones
            // arrive.
            Clear();
            BuddiesProtocol.GetIns().getRankListData((int)tab);
            DisplaySelf();
        }
    }
    public void Clear()
    {
        ranking = new List<RankingData>();
        PoolManager.Pools[label].DespawnAll();
        scrollRanking.velocity = Vector2.zero;
        rankingContainer.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
    }
    //Data
    public void AddRanking(RankingData rank)
    {
        ranking.Add(rank);
    }
    public void Display()
    {
        for (int i = 0; i < ranking.Count; ++i)
        {
            GameObject instantiatedObject = PoolManager.Pools[label].Spawn(prefab_Ranking, rankingContainer).gameObject;
            RankingObject rankObj = instantiatedObject.GetComponent<RankingObject>();
            // Sorting is the on-screen position, starting at 1, in the order entries were added.
            ranking[i].Sorting = i + 1;
            rankObj.LoadContent(ranking[i]);
            // Uses i + 1, which leaves sibling index 0 ahead of every spawned row.
            instantiatedObject.transform.SetSiblingIndex(i + 1);
        }
    }
    public void DisplaySelf()
    {
        // Only positions from 1 to sprite_Pos.Length get a place sprite; example: with 3 sprites,
        // position 2 uses sprite_Pos[1].
        bool Posflag = PlayerManager.ins().MyRanking[(int)tab - 1] <= MenuUI.ins().panel_Social.sprite_Pos.Length
                            && PlayerManager.ins().MyRanking[(int)tab - 1] > 0;
        MyRanking.img_Pos.gameObject.SetActive(Posflag);
        MyRanking.img_Pos.sprite = null;
        if (Posflag == true)
        {
            MyRanking.img_Pos.sprite = MenuUI.ins().panel_Social.sprite_Pos[PlayerManager.ins().MyRanking[(int)tab - 1] - 1];
        }
        MyRanking.txt_Pos.text = null;
        // The number is shown only for positions 1 to 10000; any other value leaves the text
        // blank.
        if (PlayerManager.ins().MyRanking[(int)tab - 1] > 0
            && PlayerManager.ins().MyRanking[(int)tab - 1] <= 10000)
        {
            MyRanking.txt_Pos.text = PlayerManager.ins().MyRanking[(int)tab - 1].ToString();
        }
        // The player's own row always uses profile icon 0.
        MyRanking.img_Pic.sprite = SpriteManager.ins().LoadProfileIcon(0);
        string rankIcon = TableManager.ins().get_Rank_Data(PlayerManager.ins().UserRankId.ToString())["icon_id"];
        MyRanking.img_RankBg.color =
            FriendObject.CodeToColor(TableManager.ins().get_Rank_Data(PlayerManager.ins().UserRankId.ToString())["background_color"]);
        MyRanking.img_Rank.sprite = SpriteManager.ins().LoadRankIcon(rankIcon);
        MyRanking.txt_Level.text = "Lv." + PlayerManager.ins().CharLevel;
        MyRanking.txt_Name.text = PlayerManager.ins().CharName;
        switch ((BoardTab)tab)
        {
            case BoardTab.RankScore:
                MyRanking.txt_Score.text = PlayerManager.ins().PVPScore.ToString();
                break;
            case BoardTab.RecentWinRate:
                float rate = 0;
                int D = PlayerManager.ins().PVP_RecentWin + PlayerManager.ins().PVP_RecentLose;
                // The rate is shown only when recent games reach the rank's probability_limit.
                // Example: 7 wins, 3 losses and a limit of 10 give 0.7, shown as "70.0000%"; 9
                // games against a limit of 10 show 0.0000%.
                int d = int.Parse(TableManager.ins().get_Rank_Data(PlayerManager.ins().UserRankId.ToString())["probability_limit"]);
                if(D >= d)
                {
                    rate = ((float)PlayerManager.ins().PVP_RecentWin / D);
                }
                MyRanking.txt_Score.text = rate.ToString("#0.0000%");
                break;
            case BoardTab.PVPWinCount:
                MyRanking.txt_Score.text = PlayerManager.ins().PVP_Win.ToString();
                break;
            case BoardTab.PVEWinCount:
                MyRanking.txt_Score.text = PlayerManager.ins().PVE_Win.ToString();
                break;
            case BoardTab.PVEAllCount:
                MyRanking.txt_Score.text = (PlayerManager.ins().PVE_Win + PlayerManager.ins().PVE_Lose).ToString();
                break;
            case BoardTab.SkillAvgLv:
                List<InventorySys.SkillItem>
                    temp = PlayerManager.ins().skills;
                int lvTotal = 0;
                for (int i = 0; i < temp.Count; i++)
                {
                    lvTotal += temp[i].lv;
                }
                // Average skill level; with no skills the float division gives NaN.
                MyRanking.txt_Score.text = ((float)lvTotal / (float)temp.Count).ToString("#0.000000");
                break;
            case BoardTab.AchieveCount:
                MyRanking.txt_Score.text = AchieveManager.ins().Achievement.CompleteCount().ToString();
                break;
        }
    }
    public void Back2Top()
    {
        scrollRanking.velocity = Vector2.zero;
        // Duration is 0.5 s plus y / 8000; example: y 4000 gives 1 second, so farther scrolls take
        // longer to return.
        rankingContainer.GetComponent<RectTransform>().DOAnchorPos3D(Vector3.zero, 0.5f + rankingContainer.GetComponent<RectTransform>().anchoredPosition3D.y / 8000f, false);
    }
}
/// <summary>
/// One leaderboard entry parsed from a server object, with the score already formatted for display.
/// </summary>
public class RankingData
{
    public int UserNum;
    public int Sorting;
    public int Rank;
    public int Level;
    public string Name;
    public string Score;
    public int Profile;

    /// <summary>
    /// type is a BoardTab value; it picks the score format, and win rate and skill average are read
    /// as floats. Level is read as a short and Profile is always 0.
    /// </summary>
    public RankingData(int type, Sfs2X.Entities.Data.ISFSObject data)
    {
        UserNum = data.GetInt("i");
        Name = Util.GetStringFromSFSObject(data, "n");
        Rank = data.GetInt("r");
        Level = data.GetShort("l");
        Profile = 0;
        switch (type)
        {
            case (int)RankingBoardUI.BoardTab.RecentWinRate:
                // Example: v of 0.5 becomes "50.0000%".
                Score = data.GetFloat("v").ToString("#0.0000%");
                break;
            case (int)RankingBoardUI.BoardTab.SkillAvgLv:
                Score = data.GetFloat("v").ToString("#0.000000");
                break;
            default:
                Score = data.GetInt("v").ToString();
                break;
        }
    }
}
