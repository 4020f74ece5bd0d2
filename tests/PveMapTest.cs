using System;
using System.Linq;
using Servers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The full game's stage map from the town: the stages and stars (gusc2z), a stage's levels, the battle preparation and the
/// refusals of Go (the code's warning, the server's, the energy shop).</summary>
public class PveMapTest
{
    internal const string Map = "Canvas_Menu/panel_Map/";
    internal const string Levels = Map + "panel_LevelSelector/levelListContent/";
    internal const string Go = "click " + Map + "panel_LevelPrepare/btn_Go";

    /// <summary>The guest's account on the SmartFox stand-in.</summary>
    internal static SfsAccount Me => Host.Servers.SmartFox.Account("127.0.0.1");

    /// <summary>An account made before the sign-in, changed as the test needs.</summary>
    internal static Action Account(Action<SfsAccount> change) => () => change(Host.Servers.SmartFox.CreateAccount("127.0.0.1", true));

    /// <summary>From the start to the town, the map, and the levels of a stage (what the stage's icon does).</summary>
    internal static void OpenStage(HostRun run, int stage)
    {
        run.Run("click OptionSetting/Canvas/OpenIdSetting/btn_Start", "wait 2", "click Canvas_Menu/panel_Town/btn_Map", "wait 1",
            "call MapUI.ShowLevelSelector " + stage, "wait 2");
    }

    static string Text(string key, params object[] args) => Localization.ins().Get_Text(key, args.Select(a => a.ToString()).ToArray());

    [Fact]
    public void TheMapShowsTheStagesAndTheStarsItWasSent()
    {
        using (var run = new HostRun(online: true))
        {
            run.Run("click OptionSetting/Canvas/OpenIdSetting/btn_Start", "wait 2", "click Canvas_Menu/panel_Town/btn_Map", "wait 1", "show");
            MapUI map = MenuUI.ins().panel_Map;
            Assert.Single(Host.Servers.SmartFox.RequestsOf("gusc2z"));
            // The map's stages (types 1 and 3) in sequence, each with its quick entry and the count of enemies it still offers.
            string screen = run.Output.ToString();
            string[] stages = { "第一場館", "第二場館", "第三場館" };
            for (int i = 0; i < stages.Length; i++) Assert.Contains("Stage(Clone)#" + (i + 1) + "/Text: " + stages[i], screen);
            Assert.Equal(new[] { "兩國", "神社", "練習" }, map.quicklyStage_Container.GetComponentsInChildren<Text>().Where(t => t.name == "txt_Name").Select(t => t.text));
            Assert.Equal(1, map.StageStarCount(10001));
            Assert.Equal(1, map.EnemyStarNum(10001));

            // The second stage's icon: the view moves to it and its levels open, with the warning that the stage before has
            // fewer than the two stars it needs.
            run.Run("click Stage(Clone)#2", "wait 2");
            Assert.Equal(Text("name_stage_10002"), map.tx_StageName.text);
            Assert.True(map.panel_LevelSelector.gameObject.activeSelf);
            Assert.True(map.obj_Warning.activeSelf);
            Assert.Equal(Text("scorelack_cantfightstage"), map.txt_Warning.text);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void AStageListsItsGarrisonsWithCostAndStars()
    {
        using (var run = new HostRun(online: true))
        {
            OpenStage(run, 10001);
            LevelInfo[] levels = MenuUI.ins().panel_Map.levelListContent.GetComponentsInChildren<LevelInfo>();
            // Three garrisons: the other slots hide themselves.
            Assert.Equal(new[] { "Level (1)", "Level (2)", "Level (3)" }, levels.Select(l => l.name));
            Assert.Equal(new[] { Text("name_enemy_10001"), Text("name_enemy_10002"), Text("name_enemy_10003") }, levels.Select(l => l.tx_EnemyName.text));
            Assert.All(levels, l => Assert.Equal("5", l.tx_EnergyCost.text));
            // The star the first enemy was beaten with. Only the second is new: the third wants a star against the second first.
            Assert.Equal(new[] { 1, 0, 0 }, levels.Select(l => Enumerable.Range(0, 5).Count(i => l.score.GetChild(i).gameObject.activeSelf)));
            Assert.Equal(new[] { false, true, false }, levels.Select(l => l.obj_New.activeSelf));
            Assert.Equal("1", MenuUI.ins().panel_Map.quicklyStage_Container.GetChild(0).Find("panel_Prompt/Text").GetComponent<Text>().text);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void ThePreparationShowsTheEnemyAndTheServerRefusesAnEnemyNotYetOpen()
    {
        using (var run = new HostRun(online: true))
        {
            OpenStage(run, 10001);
            run.Run("click " + Levels + "Level (3)", "wait 1");
            LevelPrepare prepare = MenuUI.ins().panel_Map.panel_LevelPrepare;
            Assert.True(prepare.gameObject.activeSelf);
            Assert.Equal(Text("name_enemy_10003"), prepare.tx_Name.text);
            Assert.Equal("7", prepare.tx_Lv.text);
            Assert.Equal(Text("name_10104"), prepare.tx_SpecialSkillName.text);
            Assert.Equal("5", prepare.txt_Energy.text);
            // He wants a star against the second enemy first.
            Assert.Contains(Text("name_enemy_10002"), prepare.obj_Warning.transform.Find("Text").GetComponent<Text>().text);

            // Go anyway: the server refuses him, the box says why, no energy is spent and Go is enabled again.
            run.Run(Go, "wait 1");
            Assert.Equal(10003, Host.Servers.SmartFox.RequestsOf("sbc2z")[0].Params.GetInt("e"));
            Assert.Equal(Text("warn_preenemy_notclear"), WarningUI.Ins().txt_BoxWarning.text);
            Assert.Equal(45, Me.Energy);
            Assert.True(prepare.isEnabledGo);
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void GoWithoutAReactionSkillIsRefusedWithTheWarning()
    {
        using (var run = new HostRun(online: true, beforeStart: Account(a => a.SkillSets[0] = new[] { "10101", "10102", "10301", "0", "0" })))
        {
            OpenStage(run, 10001);
            run.Run("click " + Levels + "Level (1)", "wait 1", Go);
            Assert.Equal(Text("warn_noequipskill", Text("a"), Text("b")), WarningUI.Ins().tx_OnlyText.text);
            Assert.Empty(Host.Servers.SmartFox.RequestsOf("sbc2z"));
            Assert.True(MenuUI.ins().panel_Map.panel_LevelPrepare.isEnabledGo);
        }
    }

    [Fact]
    public void GoShortOfEnergyOpensTheEnergyShop()
    {
        using (var run = new HostRun(online: true, beforeStart: Account(a => a.Energy = 4)))
        {
            OpenStage(run, 10001);
            run.Run("click " + Levels + "Level (1)", "wait 1");
            Assert.Equal(Color.red, MenuUI.ins().panel_Map.panel_LevelPrepare.txt_Energy.color);
            run.Run(Go);
            Assert.True(OptionSetting.ins().energyUI.gameObject.activeSelf);
            Assert.Empty(Host.Servers.SmartFox.RequestsOf("sbc2z"));
        }
    }
}
