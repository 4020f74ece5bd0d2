using UnityEngine;
using Xunit;

public class BotFightTest
{
    /// <summary>
    /// The vote edition's bot fight in the battle scene the host builds, after the host's start and sign-in: the player tilts the
    /// phone toward the bot, the two grapple (normal attacks) and cast their B skills through the trigger fields until one leaves
    /// the ring; the result board opens and the result goes to the web log.
    /// </summary>
    [Fact]
    public void BotFightRunsToARingOutAndLogsTheResult()
    {
        using (var run = new HostRun())
        {
            // Signed in, in the vote menu (it sets up the politicians' skills); then a bot fight of politician 10001 against 10003.
            run.Run("click OptionSetting/Canvas/OpenIdSetting/btn_Start", "wait 1");
            Assert.NotNull(MenuExUI.ins());
            PlayerManager.ins().selectPoliticianID = 10001;
            PlayerManager.ins().enemyPoliticianID = 10003;
            OptionSetting.ins().battleState = BattleState.PVPBot;
            OptionSetting.ins().pvpbotBattleState = BattleState.UNet;
            OptionSetting.ins().LoadBattle();
            Assert.True(EngineLoop.RunUntil(() => BattleSetup.ins() != null && BattleSetup.ins().GameState == GAMESTATES.GAMESTATE_PLAYING));
            PlayerControl me = MSFPVPBotManager.ins().playerControl, bot = MSFPVPBotManager.ins().enemys[0].GetComponent<PlayerControl>();
            // The camera looks along +z: tilting forward goes +z, sideways +x.
            Assert.True(EngineLoop.RunUntil(() =>
            {
                Vector3 way = (bot.transform.position - me.transform.position).normalized;
                Input.acceleration = new Vector3(way.x, way.z, -1f);
                return BattleSetup.ins().GameState == GAMESTATES.GAMESTATE_END;
            }, 150f));

            Assert.True(me.skill.trigger_Skill_A > 0 && bot.skill.trigger_Skill_A > 0);
            Assert.True(me.skill.trigger_Skill_B > 0);
            PlayerControl loser = me.anim.anim.GetInteger("Result") == 2 ? me : bot;
            Assert.True(PhysicalCalculation.Distance(me.movement.placeCenter.position, loser.transform.position) > Host.BattleScene.RingRadius);
            Assert.True(GameUI.ins().panel_ResultEx.gameObject.activeSelf);
            Assert.True(EngineLoop.RunUntil(() => Host.Servers.Web.Logs.Count == 1, 5f));
            Assert.Equal(loser == me ? 10003 : 10001, Host.Servers.Web.Logs[0].Winner);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
