using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuSceneTest
{
    /// <summary>
    /// The objects the boot scenes leave for the menu (tables loaded, the kept managers), with the player set up as the sign-in
    /// would set it.
    /// </summary>
    static void Boot()
    {
        EngineLoop.Reset();
        HostRun.NewProcess();
        AssetRegistry.ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
        AssetRegistry.BundlesFolder = Path.Combine(AppContext.BaseDirectory, "Bundles");
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "menu-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Application.persistentDataPath);
        Host.BuildList.Register();

        // The kept root of the boot: the settings, the patch (done: its Start does not run again), the tables, the managers.
        var root = new GameObject("OptionSetting");
        OptionSetting option = root.AddComponent<OptionSetting>();
        root.AddComponent<AssetLoader>();
        root.AddComponent<CheckUpdate>().enabled = false;
        TableManager.ins().ReadTables();
        SpriteManager.ins().ReadAllIcons();
        EffectManager.ins().ReadEffects();
        Localization.ins().LoadText();
        root.AddComponent<PlayerManager>();
        root.AddComponent<MimicSysTime>();
        root.AddComponent<ProtocolManager>();
        // No login server answers here: the menu's requests wait in the queue.
        LoginServerManager.GetInstance().addServer("127.0.0.1", 9, "LoginServer");
        var parts = new GameObject[] { new GameObject("SetAudio"), new GameObject("SceneTransition"), new GameObject("WarningUI") };
        foreach (GameObject part in parts) { part.SetActive(false); part.transform.SetParent(root.transform, false); }
        option.setAudio = parts[0].AddComponent<SetAudioSwitch>();
        option.sceneTransition = parts[1].AddComponent<SceneTransition>();
        parts[2].AddComponent<WarningUI>();
        SceneWiring.Fill(parts, false);
        option.setAudio.BGM_Menu = option.setAudio.BGM_Battle = new[] { Resources.Load<AudioClip>("bgm") };
        option.setAudio.audioSource_SFX = option.setAudio.audioSource_Voices = new[] { parts[0].AddComponent<AudioSource>() };
        option.sceneTransition.loadArenaPanel.gameObject.SetActive(false);
        foreach (GameObject part in parts) part.SetActive(true);

        PlayerManager player = PlayerManager.ins();
        player.CharInfo(5, "Takeru", 1, 120, 3, 40, 5000, 20, 30, 0, 0, 2, 1, 4, 3, 4, 3, "", 0, 0, false, false);
        player.SystemInfo(0, 0, false, 1, 0, 0, 0, 1);
    }

    [Fact]
    public void TownButtonsOpenThePanelsAndTheirCloseReturnsToTown()
    {
        Boot();
        ProtocolManager.USE_SFS_SYSTEM = true;
        try
        {
            SceneManager.LoadScene("Menu");
            EngineLoop.Run(0.04f);
            MenuUI menu = MenuUI.ins();
            Assert.NotNull(menu);
            Assert.True(MenuExUI.ins() == null);
            // The inventory replies: nothing is equipped, so the costumes are on at once and the fade clears.
            PlayerManager.ins().UserEquipSkills(new[] { "0", "0", "0", "0", "0" });
            PlayerManager.ins().UserEquipAvatars(new long[] { 0, 0, 0, 0, 0 });
            Assert.True(EngineLoop.RunUntil(() => SceneTransition.ins.fadeCanvas.alpha == 0f, 5f));
            Assert.True(menu.panel_Town.gameObject.activeSelf);

            // Each town button opens its panel over the closed town; the panel's close button brings the town back.
            var commands = new Host.Commands(TextWriter.Null);
            foreach (var (button, panel, name) in new[]
            {
                ("panel_UnderButtons/btn_Equip", PanelUI.Equip, "panel_Equip"),
                ("panel_UnderButtons/btn_Social", PanelUI.Social, "panel_Social"),
                ("panel_UnderButtons/btn_Mail", PanelUI.Mail, "panelMailBox"),
                ("btn_DailyMission", PanelUI.Mission, "panel_Mission"),
                ("btn_Map", PanelUI.Map, "panel_Map"),
                ("btn_Setting", PanelUI.Setting, "panel_Setting"),
                ("btn_PVP", PanelUI.PVP, "panel_PVP"),
            })
            {
                commands.Click("Canvas_Menu/panel_Town/" + button);
                EngineLoop.Step();
                GameObject opened = menu.transform.Find(name).gameObject;
                Assert.Equal(panel, menu.OpenedPanel);
                Assert.True(opened.activeSelf);
                Assert.False(menu.panel_Town.gameObject.activeSelf);

                commands.Click("Canvas_Menu/" + name + "/btn_Close");
                EngineLoop.Step();
                Assert.Equal(PanelUI.Town, menu.OpenedPanel);
                Assert.Equal(panel, menu.PreviousPanel);
                Assert.False(opened.activeSelf);
                Assert.True(menu.panel_Town.gameObject.activeSelf);
            }
            Assert.Empty(EngineLoop.Exceptions);
        }
        finally
        {
            ProtocolManager.USE_SFS_SYSTEM = false;
        }
    }
}
