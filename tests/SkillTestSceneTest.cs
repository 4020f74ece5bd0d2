using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SkillTestSceneTest
{
    /// <summary>
    /// From the host's start with --skilltest: SkillLoader patches and reads the tables, the manager spawns the player and the enemy
    /// with its AI. The panel sets the force and the enemy's mass; Fight lets the player walk up to the enemy (tilt), the
    /// counter-attack pushes the enemy back, and Reset puts both on their spawn points. The enemy's mode and the view are chosen by
    /// taps on their drop-downs' items: an active enemy walks, and pushed out of the ring the player wins; the top-down view puts up its
    /// walls. A damage pop-up goes back to its pool.
    /// </summary>
    [Fact]
    public void CounterAttackPushesTheEnemyAndResetPutsBothBack()
    {
        using (var run = new HostRun(skillTest: true))
        {
            Assert.Equal("SkillTest", SceneManager.GetActiveScene().name);
            SkillTestManager test = SkillTestManager.ins();
            Transform player = test.player, enemy = test.enemys[0];
            Assert.NotNull(enemy.GetComponent<ActorAI>());
            Assert.Equal(LayerMask.NameToLayer("Obstacle"), player.gameObject.layer);

            run.Run("type Canvas_SkillTest/input_ForceValue 20", "type Canvas_SkillTest/input_MassValue 2",
                    "click Canvas_SkillTest/btn_Reset", "tilt 0 1 -1", "wait 0.5", "tilt 0 0 -1", "wait 0.2");
            Assert.Equal(2f, enemy.GetComponent<Rigidbody>().mass);
            Assert.True(player.position.z > test.pPos[0].position.z + 2f);
            float before = enemy.position.z;

            run.Run("click Canvas_SkillTest/btn_Skill", "wait 1");
            Assert.True(enemy.position.z > before + 2f);

            run.Run("click Canvas_SkillTest/btn_Reset", "show");
            Assert.Equal(test.pPos[0].position, player.position);
            Assert.True(Vector3.Distance(test.ePos[0].position, enemy.position) < 0.2f);
            Assert.False(player.GetComponent<PlayerMovement>().enabled);
            Assert.Contains("btn_Reset/tx_ResetNFight: Fight", run.Output.ToString());

            // The enemy, active, walks; pushed out of the ring, he loses and the player wins.
            run.Run("click Canvas_SkillTest/dropdownAP", "click Canvas_SkillTest/dropdownAP/Dropdown List/Item 1: Active",
                    "click Canvas_SkillTest/btn_Reset", "wait 1");
            Assert.True(Vector3.Distance(test.ePos[0].position, enemy.position) > 1f);
            run.Run("type Canvas_SkillTest/input_ForceValue 30", "type Canvas_SkillTest/input_MassValue 0.5", "click Canvas_SkillTest/btn_Reset",
                    "click Canvas_SkillTest/btn_Reset", "tilt 0 1 -1", "wait 0.5", "tilt 0 0 -1", "click Canvas_SkillTest/btn_Skill", "wait 3");
            Assert.Equal(2, enemy.GetComponent<PlayerControl>().anim.anim.GetInteger("Result"));
            Assert.Equal(Localization.ins().Get_Text("victory"), GameUI.ins().Panel_Result.tx_Result.text);

            run.Run("click Canvas_SkillTest/dropdownView", "click Canvas_SkillTest/dropdownView/Dropdown List/Item 1: Top Down");
            Assert.True(Object.FindObjectOfType<SkillTestUI>().tdLimit.activeSelf);

            // A damage pop-up goes back to its pool as its clip ends.
            run.Run("call PopUpState.PopUpValue -5 0 Normal", "wait 1.5");
            Assert.Equal(0, PathologicalGames.PoolManager.Pools["PopUpText"].Count);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
