/*
 * Drives the town's settings panel through HostRun scripts of clicks, typing, waits and
 * relaunches, then checks the UI, OptionSetting's state, the audio mixer and the requests the
 * SmartFox server recorded. Each test signs in and opens the panel with OpenSettings, and each
 * ends by asserting that EngineLoop caught no exceptions. The helpers build object paths from the
 * panel prefix and a ButtonType name.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The town's settings, online: switches, rename, language, credits, privacy, the tutorial again and logout.</summary>
public class SettingsTest
{
    const string Setting = "Canvas_Menu/panel_Setting/";
    const string Confirm = "click OptionSetting/Canvas/WarningUI/WarningPanel/WarningBox/panel_Buttons/btn_Confirm";

    static void OpenSettings(HostRun run) =>
        run.Run("click OptionSetting/Canvas/OpenIdSetting/btn_Start", "wait 2", "click Canvas_Menu/panel_Town/btn_Setting", "wait 0.3");

    /// <summary>
    /// The path is "btn_" plus the enum name, so each ButtonType used must match a button's object
    /// name under panel_Container.
    /// </summary>
    static void Press(HostRun run, ButtonType button) => run.Run("click " + Setting + "panel_Container/btn_" + button, "wait 0.2");

    static float Mixer(string name)
    {
        float value;
        // GetFloat returns false when the mixer has no such exposed parameter; the assert fails
        // then instead of reading a default 0.
        Assert.True(OptionSetting.ins().setAudio.mainMixer.GetFloat(name, out value));
        return value;
    }

    static string Icon(ButtonType button) =>
        GameObject.Find(Setting + "panel_Container/btn_" + button).GetComponent<Image>().sprite.name;

    [Fact]
    public void SwitchesChangedInTheTownComeBackAfterARestart()
    {
        using (var run = new HostRun(online: true))
        {
            OpenSettings(run);
            // Each of the four switches is pressed once and ends off, as checked after the
            // restart; SFX and vibration are left on.
            foreach (ButtonType b in new[] { ButtonType.Music, ButtonType.Voice, ButtonType.JellyEffect, ButtonType.Barrage })
                Press(run, b);
            Assert.False(OptionSetting.ins().setAudio.audioSource_BGM.isPlaying);

            // After the relaunch the switch values must come from the saved settings, not from the
            // running session.
            run.Relaunch();
            Assert.False(OptionSetting.ins().MusicSwitch || OptionSetting.ins().VoiceSwitch || OptionSetting.ins().JellyEffect || OptionSetting.ins().BarrageSwitch);
            Assert.True(OptionSetting.ins().SfxSwitch && OptionSetting.ins().MobileVibrate);
            Assert.False(OptionSetting.ins().setAudio.audioSource_BGM.isPlaying);
            // -80 dB is the mixer's lowest volume, which the voice switch being off sets.
            Assert.Equal(-80f, Mixer("voiceVol"));
            OpenSettings(run);
            // The sprite name is taken after its last '/': Music and Barrage, off, show
            // img_OpenClose_0; SFX, still on, shows img_OpenClose_1.
            Assert.Equal(new[] { "img_OpenClose_0", "img_OpenClose_1", "img_OpenClose_0" },
                new[] { ButtonType.Music, ButtonType.SFX, ButtonType.Barrage }.Select(b => Icon(b).Split('/').Last()));
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void ARenameIsRefusedWhenEmptyOrTakenAndGoesOnlyOnce()
    {
        using (var run = new HostRun(online: true))
        {
            OpenSettings(run);
            Press(run, ButtonType.ChangeName);
            const string Rename = Setting + "panel_Rename/";
            // A name of only spaces is refused on the client, so no ccnc2z request is sent.
            run.Run("type " + Rename + "ipt_NewName    ", "click " + Rename + "btn_Confirm", "wait 0.2");
            Assert.Equal(Localization.ins().Get_Text("warn_plzenternewname"), WarningUI.Ins().tx_OnlyText.text);
            Assert.Empty(Host.Servers.SmartFox.RequestsOf("ccnc2z"));

            // Another player's name is refused by the server; a free one is taken and shown.
            run.Run("type " + Rename + "ipt_NewName Takeru", "click " + Rename + "btn_Confirm", Confirm, "wait 0.3");
            // After the server refuses the taken name, the rename panel stays open for another
            // try.
            Assert.True(GameObject.Find(Setting + "panel_Rename").activeSelf);
            run.Run("type " + Rename + "ipt_NewName Kaito", "click " + Rename + "btn_Confirm", Confirm, "wait 0.3");
            Assert.Equal("Kaito", MenuUI.ins().panel_Actor.tx_CharName.text);
            Assert.False(MenuUI.ins().panel_Setting.panel_Rename.activeSelf);

            // A second rename is refused with its box.
            Press(run, ButtonType.ChangeName);
            run.Run("type " + Rename + "ipt_NewName Kaito2", "click " + Rename + "btn_Confirm", Confirm, "wait 0.3");
            Assert.Equal(Localization.ins().Get_Text("warn_namechanged"), WarningUI.Ins().txt_BoxWarning.text);
            Assert.Equal("Kaito", Host.Servers.SmartFox.Account("127.0.0.1").CharName);
            // Three requests were sent (Takeru, Kaito, Kaito2); the blank name never left the
            // client.
            Assert.Equal(3, Host.Servers.SmartFox.RequestsOf("ccnc2z").Length);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void AnotherLanguageRestartsTheGameInThatLanguage()
    {
        using (var run = new HostRun(online: true))
        {
            OpenSettings(run);
            Press(run, ButtonType.Language);
            Transform reels = GameObject.Find(Setting + "panel_Language/ReelContainer").transform;
            // The language in use is only named; another one asks before the restart.
            reels.GetChild(0).GetComponent<Button>().onClick.Invoke();
            Assert.Equal(Localization.ins().Get_Text("warn_yourlanguageis", "繁體中文"), WarningUI.Ins().tx_OnlyText.text);
            Assert.False(GameObject.Find(Setting + "panel_Language").GetComponent<LanguageUI>().panel_Check.activeSelf);
            // The reel picked here is the one whose choice is saved as "eng", as checked after the
            // restart.
            run.Run("click " + Setting + "panel_Language/ReelContainer/LanguageReel(Clone)#2");
            run.Run("click " + Setting + "panel_Language/panel_Check/btn_Confirm", "wait 5");
            Assert.Equal("InitScene", SceneManager.GetActiveScene().name);
            Assert.Equal("eng", OptionSetting.ins().LoadInGameSetting().Language);
            OpenSettings(run);
            // English text on the reopened panel shows that the restart loaded the new language.
            Assert.StartsWith("My invitation code", MenuUI.ins().panel_Setting.txt_SelfCode.text);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void TheCreditsRollAndThePrivacyPageOpens()
    {
        using (var run = new HostRun(online: true))
        {
            OpenSettings(run);
            Press(run, ButtonType.Credit);
            GameObject credit = MenuUI.ins().panel_Setting.panel_Credit;
            // The credits image moves up while it plays. RunUntil then waits up to 30 s for the
            // panel to close by itself.
            float start = credit.transform.Find("img_Credit").localPosition.y;
            run.Run("wait 1");
            Assert.True(credit.activeSelf);
            Assert.True(credit.transform.Find("img_Credit").localPosition.y > start);
            EngineLoop.RunUntil(() => !credit.activeSelf, 30f);
            Assert.False(credit.activeSelf);

            Press(run, ButtonType.Privacy);
            // The privacy page is loaded in the web view from the web server's base address plus
            // "privacy".
            Assert.Equal(Host.Servers.Web.BaseUrl + "privacy", OptionSetting.ins().LoadWeb.webView.URL);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void TheTutorialCanBePlayedAgain()
    {
        using (var run = new HostRun(online: true))
        {
            OpenSettings(run);
            Press(run, ButtonType.Novice);
            run.Run(Confirm, "wait 2");
            Assert.Equal("Novice", SceneManager.GetActiveScene().name);
            // The extra wait lets the tutorial scene run a while, so errors thrown after it loads
            // are caught.
            run.Run("wait 2");
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void LogoutRestartsTheGameAtTheLoginPanel()
    {
        using (var run = new HostRun(online: true))
        {
            OpenSettings(run);
            Press(run, ButtonType.LogOut);
            run.Run(Confirm, "wait 5");
            Assert.Equal("InitScene", SceneManager.GetActiveScene().name);
            Assert.True(OptionSetting.ins().openIdSetting.btn_Start.activeSelf);
            // The count covers every guic2z request of the run, from before and after the logout
            // restart.
            Assert.Equal(2, Host.Servers.SmartFox.RequestsOf("guic2z").Length);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
