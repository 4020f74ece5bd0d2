using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The town's chat, the server's loop messages and its broadcasts, online.</summary>
public class ChatTest
{
    const string Chat = "Canvas_Menu/panel_Chat/";

    /// <summary>
    /// Text of every Text component under the chat container, in hierarchy order, so Last() is the
    /// line the tests just caused.
    /// </summary>
    static string[] Lines() =>
        MenuUI.ins().panel_Chat.panel_Container.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();

    /// <summary>
    /// Loop messages ChatManager gives for the current time, sorted by id and formatted as "id
    /// message", so the checks don't depend on storage order.
    /// </summary>
    static string[] Loops() =>
        ChatManager.GetPublishMessages(DateTime.Now).OrderBy(m => m.id).Select(m => m.id + " " + m.msg).ToArray();

    [Fact]
    public void MessagesReachTheChatAndLoopMessagesFollowTheServer()
    {
        using (var run = new HostRun(online: true))
        {
            run.Run("click OptionSetting/Canvas/OpenIdSetting/btn_Start", "wait 2");
            Assert.Contains("Takeru : Anyone for a bout?", Lines());
            Assert.Equal(new[] { "1 Double gold weekend!" }, Loops());

            // A message of the player comes back from the server to every chat; the paid broadcast costs gems.
            run.Run("type " + Chat + "ipt_Message Hello ring", "click " + Chat + "btn_Send", "wait 0.3");
            Assert.Equal("Kotetsu : Hello ring", Lines().Last());
            Assert.Equal("", MenuUI.ins().panel_Chat.ipt_Message.text);
            MenuUI.ins().panel_Chat.tog_Broadcast.isOn = true;
            run.Run("type " + Chat + "ipt_Message Sale today", "click " + Chat + "btn_Send", "wait 0.3");
            // The paid broadcast took gems from the player, leaving 298.
            Assert.Equal(298, PlayerManager.ins().UserGem);
            Assert.Equal("Kotetsu : Sale today", MenuUI.ins().panel_Chat.broadcast.marquee.GetComponent<Text>().text);
            // Without the gems it is refused, and the typed text stays for another try.
            Host.Servers.SmartFox.Account("127.0.0.1").Point = 1;
            run.Run("type " + Chat + "ipt_Message Sale again", "click " + Chat + "btn_Send", "wait 0.3");
            Assert.Equal(Localization.ins().Get_Text("warn_gem_lack"), WarningUI.Ins().tx_OnlyText.text);
            Assert.Equal("Sale again", MenuUI.ins().panel_Chat.ipt_Message.text);
            // After the refusal the send button is usable again, so the kept text can be sent once
            // more.
            Assert.True(MenuUI.ins().panel_Chat.btn_Send.interactable);

            // Another player's message, and loop messages added, edited and removed by the server.
            Host.Servers.SmartFox.Push("gpmz2c");
            Host.Servers.SmartFox.Push("almz2c");
            Host.Servers.SmartFox.Push("elmz2c");
            // The three pushes above are checked together after this single wait.
            run.Run("wait 0.3");
            Assert.Equal("Oyama : Good bout!", Lines().Last());
            // Message 1's text was replaced and message 2 was added, so both show, in id order.
            Assert.Equal(new[] { "1 Double gold weekend, extended!", "2 New avatars in the mall." }, Loops());
            Host.Servers.SmartFox.Push("rlmz2c");
            run.Run("wait 0.3");
            // The last push leaves only message 2.
            Assert.Equal(new[] { "2 New avatars in the mall." }, Loops());

            // The server's broadcast shows in a box at once in the town.
            run.Run("push ssbz2c", "wait 0.3");
            Assert.Equal("The server restarts in 10 minutes.", WarningUI.Ins().txt_BoxWarning.text);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void ABroadcastDuringTheSignInShowsInTheMenu()
    {
        using (var run = new HostRun(online: true))
        {
            // The broadcast arrives while the game is still on sign-in, before MenuUI exists, as
            // the null check below shows.
            Host.Servers.SmartFox.Push("ssbz2c");
            run.Run("wait 0.1");
            Assert.Null(MenuUI.ins());
            run.Run("click OptionSetting/Canvas/OpenIdSetting/btn_Start", "wait 2");
            // After sign-in the held broadcast shows in the box in the menu.
            Assert.True(WarningUI.Ins().txt_BoxWarning.gameObject.activeInHierarchy);
            Assert.Equal("The server restarts in 10 minutes.", WarningUI.Ins().txt_BoxWarning.text);
        }
    }

    [Fact]
    public void ABroadcastDuringABattleWaitsForItsEnd()
    {
        using (var run = new HostRun(online: true))
        {
            // CheckBattle with arguments 1 1 starts a battle; RunUntil waits up to 10 for the
            // playing state.
            run.Run("click OptionSetting/Canvas/OpenIdSetting/btn_Start", "wait 2", "call OptionSetting.CheckBattle 1 1");
            Assert.True(EngineLoop.RunUntil(() => BattleSetup.ins() != null && BattleSetup.ins().GameState == GAMESTATES.GAMESTATE_PLAYING, 10f));

            // A chat line goes to the store; the broadcast is held until the fight ends.
            Host.Servers.SmartFox.Push("gpmz2c");
            Host.Servers.SmartFox.Push("ssbz2c");
            run.Run("wait 0.1");
            // During the fight the chat line only goes into ChatManager's store.
            Assert.Equal("Good bout!", ChatManager.GetMessages().Last().msg);
            Assert.False(WarningUI.Ins().txt_BoxWarning.gameObject.activeInHierarchy);
            // The broadcast is kept in BroadcastMessage while the box stays hidden.
            Assert.Equal("The server restarts in 10 minutes.", WarningUI.Ins().BroadcastMessage);
            // The wait of up to 60 lets the battle run out; the box appears then, and the battle
            // is in GAMESTATE_END.
            Assert.True(EngineLoop.RunUntil(() => WarningUI.Ins().txt_BoxWarning.gameObject.activeInHierarchy, 60f));
            Assert.Equal("The server restarts in 10 minutes.", WarningUI.Ins().txt_BoxWarning.text);
            Assert.Equal(GAMESTATES.GAMESTATE_END, BattleSetup.ins().GameState);
        }
    }
}
