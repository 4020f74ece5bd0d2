using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The full game's stage fights from the start: the battle scene with the table's enemy, a win and a loss reported to the
/// server (vbc2z), the result with its stars, new skill and chest, and the fight options.</summary>
public class PveBattleTest
{
    const string Options = "Canvas_Game/panel_FOption/";

    static BattleSetup Setup => BattleSetup.ins();

    /// <summary>Runs until the countdown has given way to the fight.</summary>
    static void UntilFight() => Assert.True(EngineLoop.RunUntil(() => Setup != null && Setup.GameState == GAMESTATES.GAMESTATE_PLAYING, 20f));

    /// <summary>Tilts the phone toward the enemy (or away from him) until one leaves the ring; the camera looks along +z.</summary>
    static void FightToRingOut(bool toward)
    {
        PlayerControl me = GameManagerAdv.ins().playerControl, foe = GameManagerAdv.ins().enemys[0].GetComponent<PlayerControl>();
        Assert.True(EngineLoop.RunUntil(() =>
        {
            Vector3 way = (foe.transform.position - me.transform.position).normalized * (toward ? 1 : -1);
            Input.acceleration = new Vector3(way.x, way.z, -1f);
            return Setup.GameState == GAMESTATES.GAMESTATE_END;
        }, 150f));
        Input.acceleration = new Vector3(0, 0, -1f);
        Assert.True(EngineLoop.RunUntil(() => Host.Servers.SmartFox.RequestsOf("vbc2z").Length > 0, 5f));
        EngineLoop.Run(1f);
    }

    [Fact]
    public void AStageIsFoughtToAWinWithStarsNewSkillAndChest()
    {
        // A star against the second enemy opens the third, whose special skill (headbutt) the wrestler lacks; the win's 60 exp
        // fill level 5 (1000).
        using (var run = new HostRun(online: true, beforeStart: PveMapTest.Account(a => { a.Stages[10001][10002] = 1; a.Exp = 990; })))
        {
            PveMapTest.OpenStage(run, 10001);
            run.Run("click " + PveMapTest.Levels + "Level (3)", "wait 1", PveMapTest.Go);
            UntilFight();
            Assert.Equal("Battle_v3", SceneManager.GetActiveScene().name);
            Assert.Equal(40, PveMapTest.Me.Energy);
            Assert.Equal(40, PlayerManager.ins().EnergyNow);
            PlayerControl foe = GameManagerAdv.ins().enemys[0].GetComponent<PlayerControl>();
            Assert.Equal("10003", foe.GetComponent<ActorAI>().EnemyID);
            Assert.Equal("Mori Kenta", foe.data.name);
            // The player's blows tell their listeners whom they hit.
            var hit = new System.Collections.Generic.List<PlayerControl>();
            GameManagerAdv.ins().playerControl.skill.OnAttack += (target, type) => hit.Add(target);

            FightToRingOut(toward: true);
            Assert.NotEmpty(hit);
            Assert.All(hit, target => Assert.Same(foe, target));
            var battle = Host.Servers.SmartFox.RequestsOf("vbc2z")[0].Params;
            Assert.Equal(10003, battle.GetInt("e"));
            Assert.True(battle.GetSFSObject("b").GetBool("w"));
            ResultUI result = GameUI.ins().Panel_Result;
            Assert.Equal(Localization.ins().Get_Text("victory"), result.tx_Result.text);
            short stars = PveMapTest.Me.Stages[10001][10003];
            Assert.InRange(stars, 1, 3);
            Assert.Equal(stars, result.Score);
            Assert.Contains(PveMapTest.Me.Skills, s => s.Id == "10104");

            // The chest: it opens over the result and ends in the level-up, with the energy refilled; once both are closed, the
            // stars and the ways on show.
            Assert.True(result.btn_GetReward.gameObject.activeSelf);
            run.Run("click Canvas_Game/Panel_Result/btn_GetReward");
            Assert.True(PlayerManager.ins().uiOpenChest.gameObject.activeSelf);
            for (int i = 0; i < 20 && !OptionSetting.ins().charLvUpUI.gameObject.activeSelf; i++) run.Run("click OptionSetting/Canvas/UIOpenChest", "wait 1.2");
            Assert.True(OptionSetting.ins().charLvUpUI.gameObject.activeSelf);
            Assert.Equal(6, PveMapTest.Me.Level);
            Assert.Equal(6, PlayerManager.ins().CharLevel);
            Assert.Equal(60, PveMapTest.Me.Energy);
            Assert.Equal(60, PlayerManager.ins().EnergyNow);
            run.Run("click OptionSetting/Canvas/CharLevelUp", "click OptionSetting/Canvas/CharLevelUp", "wait 1");
            Assert.False(PlayerManager.ins().uiOpenChest.gameObject.activeSelf);
            Assert.Equal(stars, Enumerable.Range(0, 5).Count(i => result.panel_Score.GetChild(i).gameObject.activeSelf));
            Assert.True(GameUI.ins().panel_FOption.btn_Again.gameObject.activeSelf);

            // Back to the map: the stage's third level shows its stars.
            run.Run("click Canvas_Game/Panel_Result/btn_Map", "wait 4");
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            LevelInfo third = MenuUI.ins().panel_Map.levelListContent.Find("Level (3)").GetComponent<LevelInfo>();
            Assert.Equal(stars, Enumerable.Range(0, 5).Count(i => third.score.GetChild(i).gameObject.activeSelf));
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void AnotherStageIsFoughtToALossThenNextStartsTheNextLevel()
    {
        // Two stars in the first stage open the second.
        using (var run = new HostRun(online: true, beforeStart: PveMapTest.Account(a => a.Stages[10001][10002] = 1)))
        {
            PveMapTest.OpenStage(run, 10002);
            Assert.False(MenuUI.ins().panel_Map.obj_Warning.activeSelf);
            int losses = PlayerManager.ins().PVE_Lose;
            run.Run("click " + PveMapTest.Levels + "Level (1)", "wait 1", PveMapTest.Go);
            UntilFight();
            Assert.Equal(39, PveMapTest.Me.Energy);
            Assert.Equal("10002", GameManagerAdv.ins().enemys[0].GetComponent<ActorAI>().EnemyID);

            FightToRingOut(toward: false);
            Assert.False(Host.Servers.SmartFox.RequestsOf("vbc2z")[0].Params.GetSFSObject("b").GetBool("w"));
            ResultUI result = GameUI.ins().Panel_Result;
            Assert.Equal(Localization.ins().Get_Text("defeat"), result.tx_Result.text);
            Assert.False(result.btn_GetReward.gameObject.activeSelf);
            Assert.False(PveMapTest.Me.Stages.ContainsKey(10002));
            Assert.Equal(losses + 1, PlayerManager.ins().PVE_Lose);
            FightOptionUI options = GameUI.ins().panel_FOption;
            Assert.Equal("6", options.btn_Again.transform.Find("txt_Energy").GetComponent<UnityEngine.UI.Text>().text);

            // Next: back on the map, at the preparation of the stage's second level.
            Assert.True(options.btn_Next.gameObject.activeSelf);
            run.Run("click " + Options + "btn_Next", "wait 4");
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.True(MenuUI.ins().panel_Map.panel_LevelPrepare.gameObject.activeSelf);
            Assert.Equal(Localization.ins().Get_Text("name_enemy_10003"), MenuUI.ins().panel_Map.panel_LevelPrepare.tx_Name.text);

            // Go: the next fight starts, for its energy once.
            run.Run(PveMapTest.Go);
            UntilFight();
            Assert.Equal("10003", GameManagerAdv.ins().enemys[0].GetComponent<ActorAI>().EnemyID);
            Assert.Equal(33, PveMapTest.Me.Energy);
            Assert.Equal(33, PlayerManager.ins().EnergyNow);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void TheFightOptionsPauseRetryAndQuit()
    {
        using (var run = new HostRun(online: true))
        {
            PveMapTest.OpenStage(run, 10001);
            run.Run("click " + PveMapTest.Levels + "Level (1)", "wait 1", PveMapTest.Go);
            UntilFight();
            FightOptionUI options = GameUI.ins().panel_FOption;

            // Pause stops the time behind the shield; the same button resumes.
            run.Run("click " + Options + "btn_PauseResume", "wait 0.5");
            Assert.Equal(GAMESTATES.GAMESTATE_PAUSING, Setup.GameState);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(options.panel_Shield.activeSelf);
            run.Run("click " + Options + "btn_PauseResume", "wait 0.5");
            Assert.Equal(GAMESTATES.GAMESTATE_PLAYING, Setup.GameState);
            Assert.Equal(1f, Time.timeScale);

            // Again after the fight: the same enemy, for its energy once more.
            FightToRingOut(toward: false);
            run.Run("click " + Options + "btn_Again", "wait 1");
            UntilFight();
            Assert.Equal(2, Host.Servers.SmartFox.RequestsOf("sbc2z").Length);
            Assert.Equal(35, PveMapTest.Me.Energy);
            Assert.Equal(35, PlayerManager.ins().EnergyNow);

            // Home while paused asks first; confirmed, the fight is left for the town.
            run.Run("click " + Options + "btn_PauseResume", "click " + Options + "btn_Home");
            Assert.Equal(Localization.ins().Get_Text("whetherquitfight"), WarningUI.Ins().txt_BoxWarning.text);
            run.Run("click OptionSetting/Canvas/WarningUI/WarningPanel/WarningBox/panel_Buttons/btn_Confirm", "wait 4");
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(MenuUI.ins().panel_Town.gameObject.activeSelf);
            Assert.Single(Host.Servers.SmartFox.RequestsOf("vbc2z"));
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
