using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BotFightTest
{
    /// <summary>
    /// The vote edition's bot fight in the battle scene the host builds: the player tilts the phone toward the bot, the two grapple
    /// (normal attacks) and cast their B skills through the trigger fields until one leaves the ring; the result board opens and
    /// the result goes to the web log.
    /// </summary>
    [Fact]
    public void BotFightRunsToARingOutAndLogsTheResult()
    {
        EngineLoop.Reset();
        Host.BuildList.Register();
        AssetRegistry.ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
        AssetRegistry.BundlesFolder = Path.Combine(AppContext.BaseDirectory, "Bundles");
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "botfight-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Application.persistentDataPath);
        using (var web = Servers.WebApiServer.Start(0))
        {
            // What the start leaves behind: the start object (loader, patch check, protocols; no patch run), the options with their
            // sounds, the tables, icons, effects and texts, the web addresses, the score keeper and the player with the politicians.
            var services = new GameObject("OptionSetting");
            services.AddComponent<AssetLoader>();
            services.AddComponent<CheckUpdate>().enabled = false;
            services.AddComponent<ProtocolManager>().enabled = false;
            OptionSetting option = services.AddComponent<OptionSetting>();
            SetAudioSwitch audio = new GameObject("Audio").AddComponent<SetAudioSwitch>();
            SceneWiring.Fill(new[] { audio.gameObject });
            audio.Talk_CountDown = Enumerable.Range(0, 4).Select(i => new AudioClip()).ToArray();
            audio.audioSource_SFX = audio.audioSource_Voices = new[] { audio.gameObject.AddComponent<AudioSource>() };
            audio.BGM_Menu = audio.BGM_Battle = new[] { new AudioClip() };
            option.setAudio = audio;
            TableManager.ins().ReadTables();
            SpriteManager.ins().ReadAllIcons();
            EffectManager.ins().ReadEffects();
            Localization.ins().LoadText();
            WebSettings.SetWebUrls(new[] { "exAllLog", "exWriteLog" }.Select(n => new webSetting { name = n, url = web.BaseUrl + n }).ToList());
            services.AddComponent<ExScoreManager>();
            PlayerManager player = services.AddComponent<PlayerManager>();
            player.SetPoliticianSkills();
            player.selectPoliticianID = 10001;
            player.enemyPoliticianID = 10003;
            option.battleState = BattleState.PVPBot;
            option.pvpbotBattleState = BattleState.UNet;

            SceneManager.LoadScene("Battle_v3");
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
            Assert.True(EngineLoop.RunUntil(() => web.Logs.Count == 1, 5f));
            Assert.Equal(loser == me ? 10003 : 10001, web.Logs[0].Winner);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
