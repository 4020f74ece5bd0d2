using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The friend panel (FriendUI) over the SmartFox stand-in, from the host's start and sign-in.</summary>
public class FriendPanelTest
{
    internal const string Panel = "Canvas_Menu/panel_Social/obj_Bg/panel_Friend/";
    internal const string Open = "click Canvas_Menu/panel_Town/panel_UnderButtons/btn_Social";

    internal static HostRun SignedIn()
    {
        var run = new HostRun(online: true);
        run.Run("click OptionSetting/Canvas/OpenIdSetting/btn_Start", "wait 2");
        return run;
    }

    internal static string[] Names(Transform container)
        => Enumerable.Range(0, container.childCount).Select(i => container.GetChild(i).GetComponent<FriendObject>())
                     .Where(f => f.gameObject.activeSelf).Select(f => f.friend.strChaName).ToArray();

    [Fact]
    public void ListsFriendsAndRequestsSearchesSharesAndRefreshesTheGlobalBoardAfterItsCooldown()
    {
        using (HostRun run = SignedIn())
        {
            // The town's social button opens the friends, best score first; the player (380) ranks third, the marker tells of a request.
            run.Run(Open, "wait 0.5");
            FriendUI ui = MenuUI.ins().panel_Friend;
            Assert.Equal(new[] { "Kaminari", "Takeru", "Hayate" }, Names(ui.Obj_FriendContainer));
            Assert.Equal("3", ui.myself_Board.txt_Pos.text);
            Assert.EndsWith("2 / 3", ui.myself_Board.txt_FriendCount.text);
            Assert.True(ui.img_HasRequest.activeSelf);
            run.Run("click " + Panel + "panel_FriendAction/btn_Request", "wait 0.6");
            Assert.Equal(new[] { "Ikazuchi" }, Names(ui.obj_RequestContainer));
            Assert.EndsWith("(1)", ui.txt_RequestTitle.text);

            // Search: the recommendations are the players not yet related; a name or a friend code finds a player.
            run.Run("click " + Panel + "panel_TabContainer/tab_Search", "wait 0.3");
            Assert.Equal(new[] { "Oyama" }, Names(ui.Obj_FriendContainer));
            run.Run("type " + Panel + "panel_SearchBar/ipt_Search ikaz", "click " + Panel + "panel_SearchBar/btn_Search", "wait 0.3");
            Assert.Equal(new[] { "Ikazuchi" }, Names(ui.Obj_FriendContainer));
            run.Run("type " + Panel + "panel_SearchBar/ipt_Search 8800-0000-2003", "click " + Panel + "panel_SearchBar/btn_Search", "wait 0.3");
            Assert.Equal(new[] { "Oyama" }, Names(ui.Obj_FriendContainer));

            // Sharing sends the friend code in the link.
            run.Run("click " + Panel + "panel_TabContainer/tab_Friend", "wait 0.3");
            AndroidJavaObject.Calls.Clear();
            run.Run("click " + Panel + "panel_FriendAction/btn_Share", "wait 0.3");
            Assert.Contains(AndroidJavaObject.Calls, c => c.Contains("/friendshare?fid=8800-0000-1001"));
            Assert.Single(Host.Servers.SmartFox.RequestsOf("ssic2z"));

            // The global board: the global players and the two dummies. A refresh within a minute of the list is refused.
            run.Run("click " + Panel + "panel_TabContainer/tab_Global", "wait 0.3");
            string[] dummies = { Localization.ins().Get_Text("name_pvf_enemy_f1"), Localization.ins().Get_Text("name_pvf_enemy_f2") };
            Assert.Equal(new[] { "Ikazuchi", "Oyama", "Takeru" }.Concat(dummies).OrderBy(n => n, System.StringComparer.Ordinal),
                         Names(ui.Obj_FriendContainer).OrderBy(n => n, System.StringComparer.Ordinal));
            run.Run("click " + Panel + "panel_PVFAction/panel_PVF_Refresh/panel_FreeRefresh/btn_FreeRefresh");
            Assert.Equal(Localization.ins().Get_Text("warn_pvfrefreshcd"), WarningUI.Ins().tx_OnlyText.text);
            Assert.Empty(Host.Servers.SmartFox.RequestsOf("rplc2z"));

            // A minute later (the list made a minute earlier) the board, opened again, refreshes for free.
            Host.Servers.SmartFox.Account("127.0.0.1").PvfListStart -= 61000;
            run.Run("click " + Panel + "panel_TabContainer/tab_Global", "wait 0.3");
            run.Run("click " + Panel + "panel_PVFAction/panel_PVF_Refresh/panel_FreeRefresh/btn_FreeRefresh", "wait 0.3");
            Assert.Single(Host.Servers.SmartFox.RequestsOf("rplc2z"));
            Assert.Equal(1, PlayerManager.ins().PVF_RefreshCount);
            Assert.Equal(5, Names(ui.Obj_FriendContainer).Length);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void AfterTheFreeRefreshesARefreshIsPaidAndRewardTimesAreBought()
    {
        using (HostRun run = SignedIn())
        {
            // The three free refreshes are used, and the list is a minute old.
            Servers.SfsAccount account = Host.Servers.SmartFox.Account("127.0.0.1");
            account.PvfRefresh = 3;
            account.PvfListStart = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 61000;
            run.Run(Open, "wait 0.3", "click " + Panel + "panel_TabContainer/tab_Global", "wait 0.3");
            FriendUI ui = MenuUI.ins().panel_Friend;
            Assert.True(ui.pvf_ActionBoard.panel_PayRefresh.activeSelf);
            Assert.False(ui.pvf_ActionBoard.panel_FreeRefresh.activeSelf);

            // The paid refresh asks first, with its price in gold.
            run.Run("click " + Panel + "panel_PVFAction/panel_PVF_Refresh/panel_PayRefresh/btn_PayRefresh");
            Assert.True(ui.globalPvFRefresh.gameObject.activeSelf);
            Assert.Equal("100", ui.globalPvFRefresh.txt_Price.text);
            Assert.Empty(Host.Servers.SmartFox.RequestsOf("rplc2z"));
            run.Run("click " + Panel + "panel_GlobalPVFRefresh/btn_Buy", "wait 0.3");
            Assert.False(ui.globalPvFRefresh.gameObject.activeSelf);
            Assert.Equal(24900, PlayerManager.ins().UserGold);
            Assert.Equal(4, PlayerManager.ins().PVF_RefreshCount);

            // A reward time bought for gems adds to the day's five prizes.
            run.Run("click " + Panel + "panel_PVFAction/panel_BuyRewardTimes");
            Assert.EndsWith("0 / 5</color>", ui.globalPvFBuyTimes.txt_RewardTimes.text);
            run.Run("click " + Panel + "panel_GlobalBuyRewardTimes/btn_Buy", "wait 0.3");
            Assert.Equal(290, PlayerManager.ins().UserGem);
            Assert.EndsWith("0 / 5</color><color=#ff0000ff> +1</color>", ui.globalPvFBuyTimes.txt_RewardTimes.text);
            Assert.Equal("0 / 6", ui.myself_Board.txt_ReceivedCount.text);
            Assert.False(ui.globalPvFBuyTimes.panel_Loading.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
