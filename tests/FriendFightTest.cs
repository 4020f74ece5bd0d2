using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Fights from the friend panel: a friend, a global player and a board dummy, each to a ring-out, its result and back.</summary>
public class FriendFightTest
{
    [Theory]
    [InlineData("Friend", "Takeru", "epfbc2z", BattleState.PVF)]
    [InlineData("Global", "Oyama", "epfbc2z", BattleState.PVG)]
    [InlineData("Global", null, "efec2z", BattleState.PVGA)]
    public void AFightRunsToARingOutItsResultComesBackAndLeavingReturnsToTheBoard(string tab, string name, string end, BattleState state)
    {
        using (HostRun run = FriendPanelTest.SignedIn())
        {
            run.Run(FriendPanelTest.Open, "wait 0.3", "click " + FriendPanelTest.Panel + "panel_TabContainer/tab_" + tab, "wait 0.3");
            // A board dummy's row shows its name in the player's language.
            string shown = name ?? Localization.ins().Get_Text("name_pvf_enemy_f1");
            string row = MenuUI.ins().panel_Friend.Obj_FriendContainer.GetComponentsInChildren<FriendObject>().Single(f => f.friend.strChaName == shown).name;
            run.Run("click " + FriendPanelTest.Panel + "panel_Friend/Viewport/Obj_FriendContainer/" + row + "/btn_Fight");
            Assert.True(EngineLoop.RunUntil(() => BattleSetup.ins() != null && BattleSetup.ins().GameState == GAMESTATES.GAMESTATE_PLAYING, 20f));
            Assert.Equal(state, OptionSetting.ins().battleState);
            PlayerControl me = GameManagerAdv.ins().playerControl, foe = GameManagerAdv.ins().enemys[0].GetComponent<PlayerControl>();
            // A friend or global player fights as himself; a dummy as its table row.
            Assert.Equal(name ?? TableManager.ins().get_PVG_Enemy("f1")["name"], foe.data.name);
            Assert.True(EngineLoop.RunUntil(() =>
            {
                Vector3 way = (foe.transform.position - me.transform.position).normalized;
                Input.acceleration = new Vector3(way.x, way.z, -1f);
                return BattleSetup.ins().GameState == GAMESTATES.GAMESTATE_END;
            }, 150f));

            // The result goes to the server; a win takes its chest, then the stars (two for a won friend fight) show.
            run.Run("wait 1");
            ResultUI result = GameUI.ins().Panel_Result;
            bool won = result.WinOrLose == 1;
            Sfs2X.Entities.Data.ISFSObject sent = Host.Servers.SmartFox.RequestsOf(end).Single().Params;
            Assert.Equal(won, sent.GetSFSObject("b").GetBool("w"));
            Assert.Equal(Localization.ins().Get_Text(won ? "victory" : "defeat"), result.tx_Result.text);
            Assert.Equal(won, result.btn_GetReward.gameObject.activeSelf);
            if (won)
            {
                run.Run("click Canvas_Game/Panel_Result/btn_GetReward", "wait 0.5");
                for (int i = 0; i < 20 && PlayerManager.ins().uiOpenChest.gameObject.activeSelf; i++) run.Run("click OptionSetting/Canvas/UIOpenChest", "wait 1.2");
                Assert.False(PlayerManager.ins().uiOpenChest.gameObject.activeSelf);
            }
            Assert.True(result.panel_Score.gameObject.activeSelf);
            int stars = Enumerable.Range(0, 5).Count(i => result.panel_Score.GetChild(i).gameObject.activeSelf);
            Assert.Equal(won && state != BattleState.PVGA ? 2 : 0, stars);

            // Leaving goes back to the social panel, on the tab the fight came from.
            run.Run("click Canvas_Game/panel_FOption/btn_Map", "wait 3");
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.True(MenuUI.ins().panel_Social.gameObject.activeSelf);
            Assert.Contains(shown, FriendPanelTest.Names(MenuUI.ins().panel_Friend.Obj_FriendContainer));
            Assert.False(OptionSetting.ins().needToLoadSocial);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
