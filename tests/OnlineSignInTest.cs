/*
 * Drives the whole game through HostRun with the online servers and checks what sign-in leads to.
 * Each test opens a HostRun in a using block, optionally sets up the SmartFox server first
 * (newAccount, or a beforeStart hook that runs before the sign-in attempt), and issues text
 * commands such as click, type, drag, wait and show. It then checks the active scene, the UI
 * objects and the requests the server recorded through RequestsOf. Most tests end by asserting
 * that EngineLoop.Exceptions stayed empty during all the runs.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The full game's sign-in over the SmartFox stand-in, from the host's start to the town.</summary>
public class OnlineSignInTest
{
    const string Start = "click OptionSetting/Canvas/OpenIdSetting/btn_Start";
    /// <summary>
    /// Ends in a slash so child names such as ipt_Name can be appended directly.
    /// </summary>
    const string CreatePanel = "OptionSetting/Canvas/panel_CreateActor/";

    [Fact]
    public void SignsInAndTheTownShowsTheReplies()
    {
        using (var run = new HostRun(online: true))
        {
            Assert.True(OptionSetting.ins().openIdSetting.btn_Start.activeSelf);
            // Ping requests have already gone out by the time the constructor returns, before
            // Start is clicked.
            Assert.NotEmpty(Host.Servers.SmartFox.RequestsOf("ping"));
            // The show command writes the visible texts to run.Output, which the next checks
            // search.
            run.Run(Start, "wait 2", "show");

            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            // An alpha of 0 means the scene fade has finished.
            Assert.Equal(0f, SceneTransition.ins.fadeCanvas.alpha);
            string screen = run.Output.ToString();
            foreach (string shown in new[] { "tx_CharName: Kotetsu", "tx_CharLv: 5", "tx_Silver: 25,000", "tx_Point: 300", "tx_EnergyCond: 45/60" })
                Assert.Contains(shown, screen);
            TownUI town = MenuUI.ins().panel_Town;
            // StartsWith is used because the label continues with the remaining time after the
            // localized prefix.
            Assert.StartsWith(Localization.ins().Get_Text("waitingtime"), town.tx_TimeChestNext.text);

            // The "anything new" checks went out and each reply lit its marker; the rank daily pay can be taken.
            foreach (string check in new[] { "chsc2z", "chmc2z", "chbc2z", "ccqc2z" })
                Assert.Single(Host.Servers.SmartFox.RequestsOf(check));
            // Assert.All also passes if img_Exclamation is empty.
            Assert.All(town.img_Exclamation, marker => Assert.True(marker.gameObject.activeSelf));
            Assert.True(town.img_CanReceive.gameObject.activeSelf);
            Assert.True(town.btn_RankDailyPay.gameObject.activeSelf);

            // A tap on the energy shows its recovery time, another hides it.
            UnityEngine.UI.Text recovery = MenuUI.ins().panel_Actor.tx_EnergyRecoverTime;
            run.Run("click Canvas_Menu/panel_Actor/btn_Energy");
            Assert.True(recovery.enabled);
            // The same button toggles, so a second click hides the time again.
            run.Run("click Canvas_Menu/panel_Actor/btn_Energy");
            Assert.False(recovery.enabled);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void ANewAccountCreatesItsRoleThenGoesToTheTown()
    {
        using (var run = new HostRun(online: true, newAccount: true))
        {
            OpenIdSetting login = OptionSetting.ins().openIdSetting;
            // With a new account, the role panel shows and Start stays hidden until a role exists.
            Assert.True(AssetLoader.ins().panel_CreateActor.gameObject.activeSelf);
            Assert.False(login.btn_Start.activeSelf);

            // A name another wrestler has is refused with its warning, and the panel stays.
            run.Run("type " + CreatePanel + "ipt_Name Takeru", "click " + CreatePanel + "btn_Confirm", "wait 0.2");
            Assert.Equal(Localization.ins().Get_Text("warn_havename"), WarningUI.Ins().txt_BoxWarning.text);
            Assert.True(WarningUI.Ins().WarningBox.gameObject.activeSelf);
            run.Run("click OptionSetting/Canvas/WarningUI/WarningPanel/WarningBox/panel_Buttons/btn_Confirm");
            Assert.False(WarningUI.Ins().WarningBox.gameObject.activeSelf);

            // A finger drawn across the picker turns it on to the second fighter; the role is made with the fighter that faces the
            // front, and the server's answer gives the account that body.
            run.Run("drag " + CreatePanel + "btn_RotateArea 1200 0", "wait 1");
            // DeltaAngle wraps the yaw, so 350 degrees gives -10 and counts as facing the front;
            // Single fails unless exactly one actor is within 30 degrees.
            GameObject front = AssetLoader.ins().actors.Single(a => Mathf.Abs(Mathf.DeltaAngle(a.transform.eulerAngles.y, 0)) < 30);
            Assert.Equal("b1_kappa_00002", front.name);
            run.Run("type " + CreatePanel + "ipt_Name Kaito", "click " + CreatePanel + "btn_Confirm", "wait 0.2");
            // Index 1 is the second crc2z request, because the first was the refused Takeru
            // attempt; its "b" value of 2 is the second fighter.
            Assert.Equal(2, Host.Servers.SmartFox.RequestsOf("crc2z")[1].Params.GetShort("b"));
            // Finds the role's row by RoleId and checks that its body_id names the fighter that
            // faced the front.
            Assert.Equal(front.name, TableManager.ins().get_Character_All().First(t => t["id"] == PlayerManager.ins().RoleId)["body_id"]);
            Assert.False(AssetLoader.ins().panel_CreateActor.gameObject.activeSelf);
            Assert.True(login.btn_Start.activeSelf);

            run.Run(Start, "wait 2", "show");
            Assert.Contains("tx_CharName: Kaito", run.Output.ToString());
            Assert.Equal(1, PlayerManager.ins().CharLevel);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void AWrongPasswordIsReportedAndTheLoginPanelStays()
    {
        var log = new StringWriter();
        TextWriter before = Debug.Output;
        // Captures Debug output so the login error message can be searched; the finally block
        // restores the writer even when an assertion fails.
        Debug.Output = log;
        try
        {
            using (var run = new HostRun(online: true, beforeStart: () => Host.Servers.SmartFox.SetLoginError("127.0.0.1", 3)))
            {
                Assert.Contains("密碼錯誤", log.ToString());
                // No guic2z request means nothing past the failed login was sent.
                Assert.Empty(Host.Servers.SmartFox.RequestsOf("guic2z"));
                Assert.True(OptionSetting.ins().openIdSetting.panel_OpenId.activeSelf);
                Assert.False(OptionSetting.ins().openIdSetting.btn_Start.activeSelf);
            }
        }
        finally
        {
            Debug.Output = before;
        }
    }

    [Fact]
    public void AFullZoneShowsItsWarning()
    {
        // ZoneFull is set in beforeStart so the sign-in attempt already meets the full zone.
        using (var run = new HostRun(online: true, beforeStart: () => Host.Servers.SmartFox.ZoneFull = true))
        {
            Assert.True(WarningUI.Ins().WarningBox.gameObject.activeSelf);
            Assert.Equal(Localization.ins().Get_Text("warn_gszonefull"), WarningUI.Ins().txt_BoxWarning.text);
            Assert.Empty(Host.Servers.SmartFox.RequestsOf("guic2z"));
        }
    }
}
