using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The boards from the town (--online): the social panel's ranking board (grlc2z), the rank requirements (ScrollRankInfo)
/// and the ranked competition's boards (grgc2z).</summary>
public class RankingBoardsTest
{
    [Fact]
    public void TheCompetitionsBoardListsTheRanksEntrants()
    {
        Action entered = () =>
        {
            Host.Servers.SmartFox.CompetitionStage = 0;
            Host.Servers.SmartFox.Now = new DateTime(2026, 12, 17, 12, 0, 0);
            Servers.SfsAccount a = Host.Servers.SmartFox.CreateAccount("127.0.0.1", true);
            a.Rank = 7;
            a.ChallengeRank = 8;
            a.RankWins = 2;
            a.RankLoses = 2;
            a.RankBestStreak = 2;
        };
        using (var run = new HostRun(online: true, beforeStart: entered))
        {
            run.Run("click OptionSetting/Canvas/OpenIdSetting/btn_Start", "wait 2", "click Canvas_Menu/panel_Town/btn_PVP", "wait 0.3",
                "click Canvas_Menu/panel_PVP/btn_Tradition", "wait 1", "click Canvas_Menu/panel_PVP/panel_Tradition/btn_Ranking", "wait 0.5");
            // The games run (Thursday of week 1): the current board of the rank entered, 8, from the server's rows and the player's own.
            Assert.Equal(new[] { "8/0" }, Host.Servers.SmartFox.RequestsOf("grgc2z").Select(r => r.Params.GetInt("r") + "/" + r.Params.GetInt("b")));
            Transform list = MenuUI.ins().panel_PVP.panel_Tradition.panel_RankingUI.panel_Container;
            Assert.Equal("Oyama", list.Find("TraditionalRanking001/txt_Name").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal("81.82%", list.Find("TraditionalRanking001/txt_WinRate").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal("Kotetsu", list.Find("TraditionalRanking002/txt_Name").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal("2", MenuUI.ins().panel_PVP.panel_Tradition.panel_RankingUI.panel_MyBoard.transform.Find("txt_Ranking").GetComponent<UnityEngine.UI.Text>().text);

            // The help button explains the board's fields.
            run.Run("click Canvas_Menu/panel_PVP/panel_Tradition/panel_RankingUI/btn_Help");
            Assert.Equal(Localization.ins().Get_Text("pvt_rankingfield_title"), MenuUI.ins().panel_PVP.panel_Tradition.panel_Dialog.txt_Title.text);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    /// <summary>The social panel's rank tab lists the server's rows by score with the player's own row; the win rate tab asks
    /// again with its type and shows the player's recent rate; the list scrolls back to the top.</summary>
    [Fact]
    public void TheRankingBoardListsEachTabsRowsAndThePlayersOwn()
    {
        using (var run = new HostRun(online: true))
        {
            const string Board = "Canvas_Menu/panel_Social/obj_Bg/panel_Rank/";
            run.Run("click OptionSetting/Canvas/OpenIdSetting/btn_Start", "wait 2", "click Canvas_Menu/panel_Town/panel_UnderButtons/btn_Social",
                "wait 0.5", "click Canvas_Menu/panel_Social/btn_Rank", "wait 0.5");
            string Text(string path) => GameObject.Find(Board + path).GetComponent<TMPro.TMP_Text>()?.text
                ?? GameObject.Find(Board + path).GetComponent<UnityEngine.UI.Text>().text;
            Assert.True(MenuUI.ins().panel_Social.panel_Rank.gameObject.activeSelf);
            Assert.False(MenuUI.ins().panel_Social.panel_Friend.activeSelf);
            Assert.Equal("Oyama", Text("scrollRanking/rankingContainer/RankingObject001/txt_Name"));
            Assert.Equal("Ikazuchi", Text("scrollRanking/rankingContainer/RankingObject005/txt_Name"));
            Assert.Equal("Kotetsu", Text("MyRanking/txt_Name"));
            Assert.Equal(PlayerManager.ins().PVPScore.ToString(), Text("MyRanking/txt_Score"));

            run.Run("click " + Board + "tabContainer/tab_RecentWinRate", "wait 0.5");
            Assert.Equal(new[] { 1, 2 }, Host.Servers.SmartFox.RequestsOf("grlc2z").Select(r => r.Params.GetInt("t")));
            Assert.Equal("1", Text("scrollRanking/rankingContainer/RankingObject001/txt_Pos"));
            Assert.Equal("75.6098%", Text("scrollRanking/rankingContainer/RankingObject001/txt_Score"));
            Assert.Equal("70.0000%", Text("MyRanking/txt_Score"));

            // Scrolled down the list, the back-to-top button brings it back.
            Transform list = MenuUI.ins().panel_Social.panel_Rank.rankingContainer;
            run.Run("drag " + Board + "scrollRanking 0 300", "wait 1");
            Assert.True(list.localPosition.y > 100f);
            run.Run("click " + Board + "btn_Back2Top", "wait 1");
            Assert.Equal(0f, list.localPosition.y);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    /// <summary>The rank page of the player's info: the next rank's requirements against the player's values (score short of
    /// them), the progress bar, and another rank's requirements from its tab.</summary>
    [Fact]
    public void TheRankPageComparesThePlayerWithTheNextRank()
    {
        using (var run = new HostRun(online: true, beforeStart: () => Host.Servers.SmartFox.CreateAccount("127.0.0.1", true).Score = 100))
        {
            run.Run("click OptionSetting/Canvas/OpenIdSetting/btn_Start", "wait 2", "click Canvas_Menu/panel_Actor/btn_SelfInfo", "wait 0.5",
                "click Canvas_Menu/panel_CharInfo/tab_Rank", "wait 0.5");
            ScrollRankInfo info = MenuUI.ins().panel_ScrollRankInfo;
            Transform score = info.Panel_Container.Find("row2");
            Assert.Equal(info.Panel_RankTab_Container.GetChild(1).Find("Button/Text").GetComponent<UnityEngine.UI.Text>().text, info.txt_OtherRankTitle.text);
            Assert.Equal("100", score.Find("txt_CurrentValue").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal("200", score.Find("txt_TargetValue").GetComponent<UnityEngine.UI.Text>().text);
            Assert.False(score.Find("img_Finish").gameObject.activeSelf);
            Assert.True(info.Panel_Container.Find("row1/img_Finish").gameObject.activeSelf);
            Assert.Equal(0.9f, info.Sld_OtherWater.value, 3);

            // The tab of rank 5 (tab k is rank k + 2) shows its requirements.
            run.Run("click RankTab(Clone)#4/Button");
            Assert.Equal(TableManager.ins().get_Rank_Data("5")["score"], score.Find("txt_TargetValue").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal(info.Panel_RankTab_Container.GetChild(3).Find("Button/Text").GetComponent<UnityEngine.UI.Text>().text, info.txt_OtherRankTitle.text);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
