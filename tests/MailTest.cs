/*
 * Tests the mail box from the online start: each test builds a HostRun, signs in through the start
 * button, opens the mail box and drives it with command lines. It then checks the rows on screen
 * and what the host's SmartFox server recorded. Rows reads the MailObject components under the
 * box's content in sibling order, and Path turns a row's name into a clickable path, so the
 * helpers must be read after the run has settled. Account finds the server-side account through
 * the user of the first "guic2z" request. Disposing each run at the end of its using block stops
 * the servers and deletes its save folder.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The mail box of the full game over the SmartFox stand-in, from the host's start: the reply file's four server mails
/// (one of them expired) and the two rival logs.</summary>
public class MailTest
{
    /// <summary>
    /// Ends with a slash so child names can be appended directly.
    /// </summary>
    const string Box = "Canvas_Menu/panelMailBox/";
    /// <summary>
    /// Dismisses the warning box so the next click reaches the panel under it.
    /// </summary>
    const string Confirm = "click OptionSetting/Canvas/WarningUI/WarningPanel/WarningBox/panel_Buttons/btn_Confirm";

    /// <summary>
    /// Waits 2 seconds for the sign-in and 1 second for the box to open; the caller owns the
    /// returned run and must dispose it.
    /// </summary>
    static HostRun OpenMailBox()
    {
        var run = new HostRun(online: true);
        run.Run("click OptionSetting/Canvas/OpenIdSetting/btn_Start", "wait 2", "click Canvas_Menu/panel_Town/panel_UnderButtons/btn_Mail", "wait 1");
        return run;
    }

    /// <summary>
    /// Order follows the child index under content, which is the order on screen, so the index
    /// assertions in the tests depend on it.
    /// </summary>
    static MailObject[] Rows()
    {
        Transform content = MenuUI.ins().panelMailBox.content;
        return Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).GetComponent<MailObject>()).ToArray();
    }

    /// <summary>What the zone server keeps of the signed-in account.</summary>
    static Servers.SfsAccount Account() => Host.Servers.SmartFox.Account(Host.Servers.SmartFox.RequestsOf("guic2z")[0].User);

    static string[] Titles() => Rows().Select(r => r.txt_Title.text).ToArray();

    /// <summary>
    /// For a row named R, Path(R, "btn_Receive") gives
    /// "Canvas_Menu/panelMailBox/content/R/btn_Receive", and with no child it gives the row itself.
    /// </summary>
    static string Path(MailObject row, string child = null) => Box + "content/" + row.name + (child == null ? "" : "/" + child);

    [Fact]
    public void TheTabsListTheLiveMailsNewestFirst()
    {
        using (var run = OpenMailBox())
        {
            // The default tab shows only live mails, newest first, and the newest is still marked
            // unread.
            Assert.Equal(new[] { "Rice balls", "Welcome" }, Titles());
            Assert.True(Rows()[0].obj_NewMail.activeSelf);
            run.Run("click " + Box + "tabContainer/tab_System", "wait 0.5");
            // The System tab lists its own two mails; the second is already read, so its marker is
            // off.
            Assert.Equal(new[] { "Maintenance", "Notice" }, Titles());
            Assert.False(Rows()[1].obj_NewMail.activeSelf);
            run.Run("click " + Box + "tabContainer/tab_Social", "wait 0.5");
            // The Social tab lists the rival logs by name through pvfreturn_title, and each row's
            // receive button reads as revenge.
            Assert.Equal(new[] { "Takeru", "Oyama" }.Select(n => Localization.ins().Get_Text("pvfreturn_title", n)), Titles());
            Assert.All(Rows(), r => Assert.Equal(Localization.ins().Get_Text("revenge"), r.txt_Receive.text));
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void TheDetailCountsDown()
    {
        using (var run = OpenMailBox())
        {
            MailDetail detail = MenuUI.ins().panelMailBox.panel_Detail;
            // Clicking the row body, not its button, opens the detail for the "Welcome" mail.
            run.Run("click " + Path(Rows()[1]));
            Assert.True(detail.gameObject.activeSelf);
            Assert.Equal("Welcome", detail.txt_Title.text);
            Assert.Equal("x500", detail.txt_Amount.text);
            string before = detail.txt_Remaining.text;
            // The remaining time shows 05 days and 23 hours in the localized units.
            Assert.Contains("05" + Localization.ins().Get_Text("day") + "23" + Localization.ins().Get_Text("hour"), before);
            // The game's clock is the device's (DateTime.Now plus the server's offset): a real second passes before the next tick.
            System.Threading.Thread.Sleep(1100);
            run.Run("wait 1");
            Assert.NotEqual(before, detail.txt_Remaining.text);
            run.Run("click " + Box + "panel_Detail/btn_Close");
            Assert.False(detail.gameObject.activeSelf);
        }
    }

    [Fact]
    public void ReceivingAMailAppliesItsPresent()
    {
        using (var run = OpenMailBox())
        {
            // Receiving "Welcome", whose detail shows x500 gold, brings the gold to 25500 and
            // leaves only "Rice balls" listed.
            run.Run("click " + Path(Rows()[1], "btn_Receive"), "wait 0.5");
            Assert.Equal(25500, PlayerManager.ins().UserGold);
            Assert.Equal(new[] { "Rice balls" }, Titles());
            Assert.Equal(Localization.ins().Get_Text("getreward") + " : " + Localization.ins().Get_Text("gold"), RewardTooltip.ins().txt_Name.text);
            // The receive also reaches the server: the account no longer holds the mail whose m is
            // 7001.
            Assert.DoesNotContain(Account().Mails, m => m.GetLong("m") == 7001);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void ReceivingAllAndDeletingAllEmptyTheirTabs()
    {
        using (var run = OpenMailBox())
        {
            // Calls the receive-all handler directly rather than through a button.
            run.Run("call MailBoxUI.GetAllItems", "wait 0.5");
            Assert.Empty(Rows());
            Assert.Equal(25500, PlayerManager.ins().UserGold);
            Assert.Equal(55, PlayerManager.ins().EnergyNow);
            // The System and Social tabs are each emptied with the same all-process button.
            run.Run("click " + Box + "tabContainer/tab_System", "wait 0.5", "click " + Box + "btn_AllProcess", "wait 0.5");
            Assert.Empty(Rows());
            run.Run("click " + Box + "tabContainer/tab_Social", "wait 0.5", "click " + Box + "btn_AllProcess", "wait 0.5");
            Assert.Empty(Rows());

            // The server kept only the expired mail, and the box opened again lists nothing.
            Assert.Equal(new long[] { 7004 }, Account().Mails.Select(m => m.GetLong("m")));
            // Closing and reopening reloads the list, so this checks that the kept expired mail is
            // not shown either.
            run.Run("click " + Box + "btn_Close", "wait 0.5", "click Canvas_Menu/panel_Town/panel_UnderButtons/btn_Mail", "wait 1");
            Assert.Empty(Rows());
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void RevengeStartsTheFriendFight()
    {
        using (var run = OpenMailBox())
        {
            // Row 1 of the Social tab is Oyama's log, so revenge sends b as 2003 with g and r both
            // set.
            run.Run("click " + Box + "tabContainer/tab_Social", "wait 0.5", "click " + Path(Rows()[1], "btn_Receive"), "wait 1");
            var start = Host.Servers.SmartFox.RequestsOf("spfbc2z").Single().Params;
            Assert.Equal(2003, start.GetInt("b"));
            Assert.True(start.GetBool("g") && start.GetBool("r"));
            // The fight opens the battle scene in PVG, and needToLoadMail is set for the return to
            // the menu.
            Assert.Equal("Battle_v3", SceneManager.GetActiveScene().name);
            Assert.Equal(BattleState.PVG, OptionSetting.ins().battleState);
            Assert.True(OptionSetting.ins().needToLoadMail);
        }
    }

    [Fact]
    public void DeletingARivalLogRemovesOnlyItsRow()
    {
        using (var run = OpenMailBox())
        {
            // Row 0 is Takeru's log; deleting it sends "dplc2z" with u as 2001 and leaves only
            // 2003 on the server.
            run.Run("click " + Box + "tabContainer/tab_Social", "wait 0.5", "click " + Path(Rows()[0], "btn_Delete"), "wait 0.5");
            Assert.Equal(2001, Host.Servers.SmartFox.RequestsOf("dplc2z").Single().Params.GetInt("u"));
            Assert.Single(Rows());
            Assert.Equal(Localization.ins().Get_Text("pvfreturn_title", "Oyama"), Rows()[0].txt_Title.text);
            Assert.Equal(new[] { 2003 }, Account().PvfLogs);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void TheContactFormRefusesAShortMessageAndResetsAfterSending()
    {
        using (var run = OpenMailBox())
        {
            CustomerMailUI form = MenuUI.ins().panelMailBox.panel_CustomerMail;
            string panel = Box + "panel_CustomerMail/";
            // Confirm on a short message shows a warning and sends no "cdc2z" request.
            run.Run("click " + Box + "btn_CustomerMail", "type " + panel + "txt_Content Too short.", "click " + panel + "btn_Confirm", "wait 0.5");
            Assert.Equal(Localization.ins().Get_Text("warn_questwordtoolow"), WarningUI.Ins().txt_BoxWarning.text);
            Assert.Empty(Host.Servers.SmartFox.RequestsOf("cdc2z"));

            run.Run(Confirm, "click " + panel + "themeContainer/theme2", "type " + panel + "txt_Content The ring edge pushes me out too early.",
                    "click " + panel + "btn_Confirm", "wait 0.5");
            var sent = Host.Servers.SmartFox.RequestsOf("cdc2z").Single().Params;
            // Choosing theme2 sends t as 3.
            Assert.Equal(3, sent.GetInt("t"));
            Assert.Equal(Localization.ins().Get_Text("thanksforthesubmit"), WarningUI.Ins().txt_BoxWarning.text);
            Assert.False(form.gameObject.activeSelf);

            // Reopening the form shows it reset: empty text and the first theme selected.
            run.Run(Confirm, "click " + Box + "btn_CustomerMail");
            Assert.Equal("", form.txt_Content.text);
            Assert.True(form.themeContainer.GetChild(0).GetComponent<UnityEngine.UI.Toggle>().isOn);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void TheTownMarksNewMailUntilTheBoxIsOpened()
    {
        // Builds its own run because the marker must be checked before the box has ever been
        // opened.
        using (var run = new HostRun(online: true))
        {
            run.Run("click OptionSetting/Canvas/OpenIdSetting/btn_Start", "wait 2");
            GameObject marker = MenuUI.ins().panel_Town.img_Exclamation[(int)TownUI.UnderTab.Mail].gameObject;
            Assert.True(marker.activeSelf);
            run.Run("click Canvas_Menu/panel_Town/panel_UnderButtons/btn_Mail", "wait 1", "click " + Box + "btn_Close", "wait 0.5");
            // Counts at least, not exactly, the "chmc2z" requests sent by the time the box is
            // closed.
            Assert.True(Host.Servers.SmartFox.RequestsOf("chmc2z").Length >= 2);
            Assert.False(marker.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
