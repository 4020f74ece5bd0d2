using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The ranked competition's boards (grgc2z) from the town (--online).</summary>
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
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
