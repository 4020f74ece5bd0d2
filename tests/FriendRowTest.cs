using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The friend rows (FriendObject): accept, invite, delete and deny with their confirmation, and a friend's info.</summary>
public class FriendRowTest
{
    /// <summary>
    /// Delete and deny both show this warning box, and clicking its button carries out the action.
    /// </summary>
    const string Confirm = "click OptionSetting/Canvas/WarningUI/WarningPanel/WarningBox/panel_Buttons/btn_Confirm";

    /// <summary>
    /// Single throws unless exactly one row under the container carries the name. The request
    /// container gets the request board's path, and any other container gets the friend list's
    /// path.
    /// </summary>
    static string Row(Transform container, string name)
    {
        FriendObject row = container.GetComponentsInChildren<FriendObject>().Single(f => f.friend.strChaName == name);
        return "click " + FriendPanelTest.Panel + (container.name == "obj_RequestContainer" ? "panel_Request/panel_RequestBoard/obj_RequestContainer/" : "panel_Friend/Viewport/Obj_FriendContainer/") + row.name;
    }

    [Fact]
    public void AcceptsAfterAFullListHasRoomInvitesDeletesAndDeniesWithConfirmationAndShowsAFriend()
    {
        using (HostRun run = FriendPanelTest.SignedIn())
        {
            Servers.SfsAccount account = Host.Servers.SmartFox.Account("127.0.0.1");
            // The request list opens before the first Row lookup, so that lookup finds Ikazuchi's
            // row in it.
            run.Run(FriendPanelTest.Open, "wait 0.3", "click " + FriendPanelTest.Panel + "panel_FriendAction/btn_Request", "wait 0.6");
            FriendUI ui = MenuUI.ins().panel_Friend;

            // Three friends fill the list: accepting Ikazuchi is refused and his request stays.
            run.Run(Row(ui.obj_RequestContainer, "Ikazuchi") + "/btn_Add", "wait 0.3");
            Assert.Equal(3, account.Buddies[2002]);
            Assert.Equal(new[] { "Ikazuchi" }, FriendPanelTest.Names(ui.obj_RequestContainer));

            // Deleting Hayate asks first.
            run.Run("click " + FriendPanelTest.Panel + "panel_Request/btn_RequestBg", "wait 0.6", Row(ui.Obj_FriendContainer, "Hayate") + "/btn_Delete");
            Assert.Contains("Hayate", WarningUI.Ins().txt_BoxWarning.text);
            // Nothing is sent to the server before the confirmation.
            Assert.Empty(Host.Servers.SmartFox.RequestsOf("dlbc2z"));
            run.Run(Confirm, "wait 0.3");
            Assert.Equal(new[] { "Kaminari", "Takeru" }, FriendPanelTest.Names(ui.Obj_FriendContainer));

            // Inviting Oyama from the recommendations takes him off them.
            run.Run("click " + FriendPanelTest.Panel + "panel_TabContainer/tab_Search", "wait 0.3");
            // The search tab fills the same container as the friend list, so Row builds the friend
            // list's path for the recommended row.
            run.Run(Row(ui.Obj_FriendContainer, "Oyama") + "/btn_Add", "wait 0.3");
            Assert.Equal(2, account.Buddies[2003]);
            Assert.Equal(Localization.ins().Get_Text("warn_fri_inv", new[] { "Oyama" }), WarningUI.Ins().tx_OnlyText.text);
            Assert.Equal(new[] { "Hayate" }, FriendPanelTest.Names(ui.Obj_FriendContainer));

            // Now Ikazuchi's request is accepted; Hayate's new request is denied after its confirmation.
            account.Buddies[2004] = 3;
            run.Run("click " + FriendPanelTest.Panel + "panel_TabContainer/tab_Friend", "wait 0.3", "click " + FriendPanelTest.Panel + "panel_FriendAction/btn_Request", "wait 0.6");
            run.Run(Row(ui.obj_RequestContainer, "Ikazuchi") + "/btn_Add", "wait 0.3");
            Assert.Equal(new[] { "Kaminari", "Takeru", "Ikazuchi" }, FriendPanelTest.Names(ui.Obj_FriendContainer));
            // The deny needs no wait between the delete and the confirmation.
            run.Run(Row(ui.obj_RequestContainer, "Hayate") + "/btn_Delete", Confirm, "wait 0.3");
            Assert.Equal(0, account.Buddies[2004]);
            Assert.Empty(FriendPanelTest.Names(ui.obj_RequestContainer));
            Assert.False(ui.img_HasRequest.activeSelf);

            // A tap on Takeru's row shows his info and his model in his hat.
            run.Run("click " + FriendPanelTest.Panel + "panel_Request/btn_RequestBg", "wait 0.6", Row(ui.Obj_FriendContainer, "Takeru"), "wait 0.3");
            CharInfoUI info = MenuUI.ins().panel_CharInfo;
            Assert.Equal("Takeru", info.txt_FriendName.text);
            Assert.Equal("7", info.txt_FriendLv.text);
            Assert.False(info.txt_Loading.gameObject.activeSelf);
            Transform model = info.ActorPos.GetChild(0);
            // The head bone's first child is the hat the model wears.
            Assert.NotNull(model.Find("Bip01/Spine/Chest/Neck/Head").GetChild(0));

            // Closed, the card gives back the friends.
            run.Run("click Canvas_Menu/panel_CharInfo/btn_Close");
            Assert.False(info.gameObject.activeSelf);
            Assert.True(MenuUI.ins().panel_Social.gameObject.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
