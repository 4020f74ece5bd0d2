using System;
using UnityEngine;
using Xunit;

/// <summary>The ranked competition from the town (--online): its status in each stage of the week and the registration with
/// its fee, refused when the gold falls short.</summary>
public class RankedCompetitionTest
{
    const string Start = "click OptionSetting/Canvas/OpenIdSetting/btn_Start";
    const string Tradition = "Canvas_Menu/panel_PVP/panel_Tradition/";
    const string Confirm = "click OptionSetting/Canvas/WarningUI/WarningPanel/WarningBox/panel_Buttons/btn_Confirm";

    /// <summary>Before the start: the server in the given stage (0-1 week 1, 2-3 week 2, 4 closed) on the given day (0 Monday)
    /// and hour of the week of Monday 14 December 2026; the account entered the given rank from the given one (0: not entered).</summary>
    static Action At(int stage, int day, int hour, int challenge = 0, int rank = 2) => () =>
    {
        Host.Servers.SmartFox.CompetitionStage = stage;
        Host.Servers.SmartFox.Now = new DateTime(2026, 12, 14 + day, hour, 0, 0);
        Servers.SfsAccount a = Host.Servers.SmartFox.CreateAccount("127.0.0.1", true);
        a.ChallengeRank = challenge;
        a.Rank = rank;
    };

    static TraditionalUI Open(HostRun run)
    {
        run.Run(Start, "wait 2", "click Canvas_Menu/panel_Town/btn_PVP", "wait 0.3", "click Canvas_Menu/panel_PVP/btn_Tradition", "wait 1");
        return MenuUI.ins().panel_PVP.panel_Tradition;
    }

    static string T(string key) => Localization.ins().Get_Text(key);

    [Theory]
    [InlineData(4, 3, 12, 0, 2, 0, "competition_closed")]
    [InlineData(0, 1, 10, 3, 2, 1, "gamestartcountdown")]
    [InlineData(0, 3, 12, 3, 2, 2, "competitionremaintime")]
    [InlineData(2, 3, 12, 8, 7, 3, "competitionremaintime")]
    [InlineData(2, 6, 10, 8, 7, 4, "competitionsettletime")]
    public void TheStatusFollowsTheStageAndTheClock(int stage, int day, int hour, int challenge, int rank, int state, string timer)
    {
        using (var run = new HostRun(online: true, beforeStart: At(stage, day, hour, challenge, rank)))
        {
            TraditionalUI ui = Open(run);
            Assert.Equal(state, ui.TC_Time.CompetitionState());
            Assert.StartsWith(T(timer), ui.txt_Timer.text);
            Assert.Equal(state > 0, ui.panel_Fight.activeSelf);
            Assert.False(ui.panel_Register.activeSelf);
            Assert.Equal(state == 2 || state == 3, ui.fightInfo.IsDuringTheGame);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void AnEntryShortOfGoldIsRefusedAndOneWithItTaken()
    {
        using (var run = new HostRun(online: true, beforeStart: At(0, 1, 10)))
        {
            Servers.SfsAccount account = Host.Servers.SmartFox.Account("127.0.0.1");
            account.Silver = 150;
            TraditionalUI ui = Open(run);
            Assert.Equal(T("openregister"), ui.txt_Timer.text);
            Assert.True(ui.panel_Register.activeSelf);
            Assert.Equal("200", ui.registerInfo[0].txt_Price.text);

            // Rank 3 costs 200 gold: refused with 150, taken with more.
            run.Run("click " + Tradition + "panel_Register/registerInfo0/btn_Main", "wait 0.2", Confirm, "wait 0.5");
            Assert.Equal(0, account.ChallengeRank);
            Assert.Equal(T("warn_gold_lack"), WarningUI.Ins().txt_BoxWarning.text);
            Assert.True(ui.panel_Register.activeSelf);
            run.Run(Confirm);
            account.Silver = 1000;
            run.Run("click " + Tradition + "panel_Register/registerInfo0/btn_Main", "wait 0.2", Confirm, "wait 0.5");
            Assert.Equal(3, account.ChallengeRank);
            Assert.Equal(800, PlayerManager.ins().UserGold);
            Assert.True(ui.panel_Fight.activeSelf);

            // Before the games the fight board only shows the rank's rules.
            run.Run("click " + Tradition + "panel_Fight/btn_Main", "wait 0.3");
            Assert.True(ui.panel_RankRule.activeSelf);
            Assert.Equal("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
