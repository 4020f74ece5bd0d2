using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Steps = NoviceUI.LearnSteps;

/// <summary>The tutorial (scene "Novice") from the town's Novice button, with the SmartFox stand-in.</summary>
public class NoviceTest
{
    const string Canvas = "Canvas_Novice/";
    const string Global = "click " + Canvas + "btn_Global";
    const string Confirm = "click OptionSetting/Canvas/WarningUI/WarningPanel/WarningBox/panel_Buttons/btn_Confirm";

    static NoviceUI Novice => NoviceUI.ins();

    static string Dialog(int n) => Localization.ins().Get_Text("new_learn_" + (10000 + n));

    /// <summary>The town's settings, the Novice button and its question; then the tutorial's first line.</summary>
    static void ToTheTutorial(HostRun run)
    {
        run.Run("click OptionSetting/Canvas/OpenIdSetting/btn_Start", "wait 2", "click Canvas_Menu/panel_Town/btn_Setting",
            "click Canvas_Menu/panel_Setting/panel_Container/btn_Novice", Confirm);
        Assert.True(EngineLoop.RunUntil(() => Novice != null && Novice.Steps == Steps.Talk_1, 10));
    }

    /// <summary>Runs until the step is reached and its line can be clicked on (or the time is up).</summary>
    static void Until(Steps step, float seconds = 15)
        => Assert.True(EngineLoop.RunUntil(() => Novice.Steps == step && Novice.btn_Global.gameObject.activeSelf, seconds), "stuck before " + step + " at " + Novice.Steps);

    /// <summary>Every lesson from the first line to the real fight, as a player goes through them.</summary>
    static void Lessons(HostRun run)
    {
        // The equipment lesson: the finger leads to the equipment, the quick equip and back out to the map.
        run.Run(Global, Global, "click " + Canvas + "panel_Shield/btn_Equip", "click " + Canvas + "panel_Shield/btn_Dice");
        Until(Steps.Talk_3);
        Assert.Equal(Dialog(3), Novice.txt_Dialog.text);
        run.Run(Global, Global, Global, "click " + Canvas + "panel_Shield/btn_Close", "click " + Canvas + "panel_Shield/btn_Map");
        Assert.Equal(Steps.Talk_6, Novice.Steps);

        // The map lesson: the first stage, its first enemy and the go button start the first lesson.
        run.Run(Global, "click " + Canvas + "panel_Map/map_ScrollView/stage_Content/Stage(Clone)", "wait 1.5");
        Assert.Equal("Level (1)", Novice.obj_Finger.transform.parent.name);
        run.Run("click " + Canvas + "panel_Map/panel_LevelSelector/levelListContent/Level (1)", "click " + Canvas + "panel_Map/panel_LevelPrepare/btn_Go");
        Until(Steps.DisplayStage);
        Assert.Equal(Dialog(8), Novice.txt_Dialog.text);

        // Lesson 1: the player tilts toward the arrow until it has led him through all its points.
        run.Run(Global);
        NoviceArrow arrow = Novice.panel_Fight.Arrow;
        for (int i = 0; i < 200 && Novice.Steps == Steps.Move2Point; i++)
        {
            Vector3 to = arrow.transform.position - Novice.panel_Fight.control[0].transform.position;
            to.y = 0;
            to = to.normalized;
            run.Run(string.Format(CultureInfo.InvariantCulture, "tilt {0} {1} 0", to.x, to.z), "wait 0.1");
        }
        run.Run("tilt 0 0 0");
        Until(Steps.Talk_9);
        Assert.False(arrow.gameObject.activeSelf);

        // Lesson 2: the demo fight between the teacher and the stage's enemy; each bump of the teacher brings the next line.
        run.Run(Global, Global);
        Until(Steps.Talk_11);
        Assert.Equal("Teacher", Novice.panel_Fight.control[0].name);
        foreach (var (step, line) in new[] { (Steps.DemoStart, 12), (Steps.StopRageBlinking, 13), (Steps.StopHpBlinking, 14),
            (Steps.StopSkillADiscription, 15), (Steps.StopSkillBDiscription, 16), (Steps.Push, 17) })
        {
            run.Run(Global);
            Until(step, 90);
            Assert.Equal(Dialog(line), Novice.txt_Dialog.text);
        }
    }

    [Fact]
    public void TheLessonsRunInOrderFromTheTown()
    {
        using (var run = new HostRun(online: true))
        {
            ToTheTutorial(run);
            Assert.Equal(Dialog(1), Novice.txt_Dialog.text);
            foreach (string request in new[] { "gukc2z", "guec2z", "gac2z" })
                Assert.NotEmpty(Host.Servers.SmartFox.RequestsOf(request));
            // The teacher is enemy 10061, dressed in its hat.
            Assert.Equal(Localization.ins().Get_Text("teacher") + "  " + Localization.ins().Get_Text("name_enemy_10061"), Novice.obj_NamePlate.GetComponentInChildren<UnityEngine.UI.Text>().text);
            Assert.Equal(4, Novice.actorTeacher.transform.Find("Bip01/Spine/Chest/Neck/Head").childCount);

            Lessons(run);

            // The quick equip put on the lowest skill of each type A, B and P.
            Sfs2X.Entities.Data.ISFSObject equip = Host.Servers.SmartFox.RequestsOf("skbc2z").Single().Params;
            Assert.Equal(new[] { "10101", "10201", "10301", "0", "0" }, equip.GetUtfStringArray("k"));
            Assert.Empty(Host.Servers.SmartFox.RequestsOf("cfc2z"));
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void ANewWrestlersRealFightEndsTheTutorialInTheMenu()
    {
        using (var run = new HostRun(online: true, newAccount: true))
        {
            run.Run("type OptionSetting/Canvas/panel_CreateActor/ipt_Name Kaito", "click OptionSetting/Canvas/panel_CreateActor/btn_Confirm", "wait 0.2");
            ToTheTutorial(run);
            // A wrestler who has never finished the tutorial cannot skip it.
            Assert.False(Novice.btn_Skip.gameObject.activeSelf);
            Lessons(run);

            // Lesson 3: the player pushes toward the stage's enemy until it is out.
            run.Run(Global);
            Assert.True(EngineLoop.RunUntil(() => Novice.panel_Fight.control[0] != null && Novice.panel_Fight.control[0].isPlayer, 5));
            PlayerControl enemy = Novice.panel_Fight.control[1];
            Assert.Equal("10001", enemy.data.id);
            for (int i = 0; i < 120 && !Novice.panel_Fight.panel_Result.gameObject.activeSelf; i++)
            {
                Vector3 to = (enemy.transform.position - Novice.panel_Fight.control[0].transform.position).normalized;
                run.Run(string.Format(CultureInfo.InvariantCulture, "tilt {0} {1} 0", to.x, to.z), "wait 0.5");
            }
            Assert.Equal(Localization.ins().Get_Text("victory"), Novice.panel_Fight.panel_Result.tx_Result.text);

            // The lesson's completion is sent once; its reward, a time chest, is opened, then the teacher comes back and sends the player on.
            Assert.True(EngineLoop.RunUntil(() => PlayerManager.ins().uiOpenChest.gameObject.activeSelf, 5));
            Assert.Single(Host.Servers.SmartFox.RequestsOf("cfc2z"));
            for (int i = 0; i < 20 && PlayerManager.ins().uiOpenChest.gameObject.activeSelf; i++) run.Run("click OptionSetting/Canvas/UIOpenChest", "wait 1.2");
            Assert.Equal("+ 300", PlayerManager.ins().uiOpenChest.tx_Gold.text);
            Assert.Equal(Dialog(18), Novice.txt_Dialog.text);
            run.Run(Global);
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "Menu", 10));
            Servers.SfsAccount account = Host.Servers.SmartFox.Account("127.0.0.1");
            Assert.Equal(1, account.AchieveProgress[12]);
            Assert.Contains("achievement_10002", account.RewardsTaken);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void AnEnemyWhoseFormerFoeIsNotBeatenShowsWhyOnTheTutorialsMap()
    {
        using (var run = new HostRun(online: true))
        {
            ToTheTutorial(run);
            run.Run(Global, Global, "click " + Canvas + "panel_Shield/btn_Equip", "click " + Canvas + "panel_Shield/btn_Dice");
            Until(Steps.Talk_3);
            run.Run(Global, Global, Global, "click " + Canvas + "panel_Shield/btn_Close", "click " + Canvas + "panel_Shield/btn_Map");
            run.Run(Global, "click " + Canvas + "panel_Map/map_ScrollView/stage_Content/Stage(Clone)", "wait 1.5");
            // Enemy 10003 needs a star against 10002, which this wrestler has not won.
            run.Run("click " + Canvas + "panel_Map/panel_LevelSelector/levelListContent/Level (3)");
            LevelPrepare prepare = Novice.panel_Map.panel_LevelPrepare;
            Assert.True(prepare.obj_Warning.activeSelf);
            Assert.Equal(Localization.ins().Get_Text("fight_wrestlerscore", Localization.ins().Get_Text("abbreviation_stage_10002"),
                Localization.ins().Get_Text("name_enemy_10002"), "1"), prepare.obj_Warning.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void SkipAsksFirstThenReturnsToTheMenu()
    {
        using (var run = new HostRun(online: true))
        {
            ToTheTutorial(run);
            // This wrestler has finished the tutorial before.
            Assert.True(Novice.btn_Skip.gameObject.activeSelf);
            run.Run("click " + Canvas + "btn_Skip");
            Assert.Equal(Localization.ins().Get_Text("warn_rusureleavenovice"), WarningUI.Ins().txt_BoxWarning.text);
            Assert.Equal("Novice", SceneManager.GetActiveScene().name);
            run.Run(Confirm);
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "Menu" && SceneTransition.ins.fadeCanvas.alpha == 0, 10));
            Assert.Empty(Host.Servers.SmartFox.RequestsOf("cfc2z"));
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
