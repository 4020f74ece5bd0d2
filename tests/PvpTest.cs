using Barebones.MasterServer;
using UnityEngine;
using Xunit;

/// <summary>The vote edition's PvP from the opponent's Fight button: a match in the arena the host runs (--arena), the bot when
/// nobody else is there, and the warning when there is no arena.</summary>
public class PvpTest
{
    const string Fight = "click Canvas_MenuEx/panel_ChooseOpponent/scrollView/panel_RoleContainer/10003/btn_Fight(Clone)";

    /// <summary>Signed in, in the vote menu: politician 10001 tapped to the middle of the carousel and chosen, his introduction
    /// confirmed, at the opponents; with the arena, signed in with its master.</summary>
    static void ToOpponents(HostRun run, bool arena = true)
    {
        run.Run("click OptionSetting/Canvas/OpenIdSetting/btn_Start", "wait 2");
        for (int i = 0; i < 2 && MenuExUI.ins().OpenedPanel == MenuExUI.PanelOption.ChoosePolitician; i++)
            run.Run("click Canvas_MenuEx/panel_ChoosePolitician/scrollView/panel_RoleContainer/10001/button", "wait 0.5");
        Assert.Equal(10001, PlayerManager.ins().selectPoliticianID);
        run.Run("click Canvas_MenuEx/panel_Introduction/btn_Confirm", "wait 0.5");
        if (arena) Assert.True(EngineLoop.RunUntil(() => Msf.Client.Auth.IsLoggedIn, 10f));
    }

    /// <summary>
    /// Nobody else searches: the search gives up waiting, the arena lets the player go (TryToFightBot), and the bot fight of the
    /// searched mode starts. The player sends an emote and tilts toward the bot until one leaves the ring; the result board opens,
    /// the result goes to the web log, and the board's button goes back to the menu.
    /// </summary>
    [Fact]
    public void WithNoOpponentThePlayerFightsTheBot()
    {
        using (var run = new HostRun(arena: true))
        {
            ToOpponents(run);
            run.Run(Fight);
            Assert.True(EngineLoop.RunUntil(() => BattleSetup.ins() != null && BattleSetup.ins().GameState == GAMESTATES.GAMESTATE_PLAYING, 30f));
            Assert.Equal(BattleState.PVPBot, OptionSetting.ins().battleState);
            Assert.Equal(BattleState.UNet, OptionSetting.ins().pvpbotBattleState);
            PlayerControl me = MSFPVPBotManager.ins().playerControl, bot = MSFPVPBotManager.ins().enemys[0].GetComponent<PlayerControl>();
            // An emote from the emote panel shows over the player.
            run.Run("click Canvas_Game/Panel_Fight/emotionUI/btn_Emotion", "click Canvas_Game/Panel_Fight/emotionUI/panel_emotion/btn_Emotion2");
            Assert.True(me.effectPivots[1].Find("fx_emot_10002(Clone)").gameObject.activeSelf);
            // The camera looks along +z: tilting forward goes +z, sideways +x.
            Assert.True(EngineLoop.RunUntil(() =>
            {
                Vector3 way = (bot.transform.position - me.transform.position).normalized;
                Input.acceleration = new Vector3(way.x, way.z, -1f);
                return BattleSetup.ins().GameState == GAMESTATES.GAMESTATE_END;
            }, 150f));

            PlayerControl loser = me.anim.anim.GetInteger("Result") == 2 ? me : bot;
            Assert.True(PhysicalCalculation.Distance(me.movement.placeCenter.position, loser.transform.position) > Host.BattleScene.RingRadius);
            Assert.True(GameUI.ins().panel_ResultEx.gameObject.activeSelf);
            Assert.True(EngineLoop.RunUntil(() => Host.Servers.Web.Logs.Count == 1, 5f));
            Assert.Equal(loser == me ? 10003 : 10001, Host.Servers.Web.Logs[0].Winner);
            run.Run("click Canvas_Game/panel_ResultEx/btn_Confirm", "wait 2");
            Assert.Equal("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    /// <summary>
    /// A second player, who chose 10003 against 10001, joins the arena from another device (the host's opponent command). The
    /// arena pairs the two and runs the match to one winner; the result board's button, pressed at once, goes back to the menu,
    /// and a second match in the same run is paired and logged the same way.
    /// </summary>
    [Fact]
    public void TwoPlayersWhoChoseEachOtherFightToOneWinner()
    {
        using (var run = new HostRun(arena: true))
        {
            ToOpponents(run);
            for (int match = 1; match <= 2; match++)
            {
                // The phone is held level until the round plays.
                run.Run("tilt 0 0 -1", Fight, "opponent 10003 10001");
                NetPlayerController me = MSFServerManager.ins().localPlayer, second = me.target;
                int rageChanges = 0, blows = 0;
                me.hpNRage.OnRageVariety += () => rageChanges++;
                me.skill.OnAttack += (target, type) => { if (type == HitType.Normal) blows++; };

                // The player moves once the round plays (before it, a push out of the ring would end the match before any blow).
                Assert.True(EngineLoop.RunUntil(() => BattleSetup.ins().GameState == GAMESTATES.GAMESTATE_PLAYING, 15f));
                // The player placed second sees the ring from the other side: the camera, and so the tilt, is turned half a circle.
                float side = Camera.main.transform.forward.z < 0 ? -1f : 1f;
                Assert.True(EngineLoop.RunUntil(() =>
                {
                    Vector3 way = (second.transform.position - me.transform.position).normalized * side;
                    Input.acceleration = new Vector3(way.x, way.z, -1f);
                    return BattleSetup.ins().GameState == GAMESTATES.GAMESTATE_END;
                }, 90f));
                Assert.True(GameUI.ins().panel_ResultEx.gameObject.activeSelf);
                // The local player pushed the other out of the ring (only the local client's fighter attacks in this process); the
                // HUD showed the blows he took and the rage the local player gathered.
                Assert.Equal(1, me.anim.animator.GetInteger("Result"));
                Assert.Equal(2, second.anim.animator.GetInteger("Result"));
                HUDUI hud = GameUI.ins().Panel_HUD;
                Assert.True(second.hpNRage.health < second.hpNRage.maxHealth);
                Assert.Equal(second.hpNRage.health, hud.targetHp.value);
                // Each swing gathers collisionRageAdd, and each blow that lands its A skill's self_rc (15 for 10101 and 10102).
                Assert.True(blows > 0);
                Assert.Equal(BattleSetup.collisionRageAdd * (rageChanges - blows) + 15 * blows, me.hpNRage.ragePoint);
                Assert.Equal(me.hpNRage.ragePoint, hud.localRage.value);
                Assert.Equal(match, Host.Servers.Web.Logs.Count);
                Assert.Equal(10001, Host.Servers.Web.Logs[match - 1].Winner);

                run.Run("click Canvas_Game/panel_ResultEx/btn_Confirm", "wait 8");
                Assert.Equal("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                Assert.Empty(EngineLoop.Exceptions);
                run.Run("click Canvas_MenuEx/panel_Introduction/btn_Confirm", "wait 0.5");
            }
        }
    }

    /// <summary>
    /// Players wait in the arena's groups, one group a pair of choices: while a third player waits alone in the group of 10002
    /// against 10001, the player and a second who chose each other are still paired.
    /// </summary>
    [Fact]
    public void APlayerWaitingAloneInAnotherGroupDoesNotKeepAPairFromTheirMatch()
    {
        using (var run = new HostRun(arena: true))
        {
            ToOpponents(run);
            run.Run(Fight, "wait 1", "opponent 10002 10001", "opponent 10003 10001");
            Assert.True(EngineLoop.RunUntil(() => BattleSetup.ins().GameState == GAMESTATES.GAMESTATE_PLAYING, 15f));
            Assert.Equal(10003, MSFServerManager.ins().localPlayer.target.m_Setup.politicianId);
            Assert.Equal(BattleState.UNet, OptionSetting.ins().battleState);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    /// <summary>
    /// The player gives up the search: the arena drops him and the menu comes back; the search's wait for an opponent ends with
    /// it, so no bot fight follows.
    /// </summary>
    [Fact]
    public void CancellingTheSearchReturnsToTheMenuWithoutTheBot()
    {
        using (var run = new HostRun(arena: true))
        {
            ToOpponents(run);
            run.Run(Fight, "wait 1");
            Assert.Single(MSFServerManager.ins().netPlayers);
            run.Run("click OptionSetting/Canvas/SceneTransition/LoadArenaPanel/btn_Cancel", "wait 12");
            Assert.Equal("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Empty(MSFServerManager.ins().netPlayers);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    /// <summary>No arena runs: the master never answers, and the Fight button shows the server-not-ready warning.</summary>
    [Fact]
    public void WithoutTheArenaTheFightButtonWarns()
    {
        using (var run = new HostRun())
        {
            ToOpponents(run, arena: false);
            run.Run(Fight, "wait 0.5");
            Assert.Equal("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal(Localization.ins().Get_Text("warn_gsnotready"), WarningUI.Ins().txt_BoxWarning.text);
            Assert.True(WarningUI.Ins().txt_BoxWarning.gameObject.activeInHierarchy);
        }
    }
}
