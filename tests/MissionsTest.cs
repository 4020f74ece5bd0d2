/*
 * Tests the daily missions, the achievements and the invitation code, each on a fresh online
 * HostRun signed in from the town. Row finds a mission or achievement row by its ID among the live
 * AchievementObjects, Claim clicks that row's receive button, and Warning and Text compare the
 * shown warning with the localized text of a WarningOption. Gold, gems and the account's
 * RewardsTaken and Recommender are checked after each step, so the steps must run in the order
 * written.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The daily missions, the achievements and the invitation code, online from the town.</summary>
public class MissionsTest
{
    const string Start = "click OptionSetting/Canvas/OpenIdSetting/btn_Start";
    const string Mission = "Canvas_Menu/panel_Mission/";
    const string Invitation = "Canvas_Menu/panel_Social/panel_InvitationCode/";

    /// <summary>
    /// Single throws unless exactly one row with that ID is on screen, so the tab showing it must
    /// be open.
    /// </summary>
    static AchievementObject Row(string id) =>
        Object.FindObjectsOfType<AchievementObject>().Single(r => r.Achieve.ID == id);

    static void Claim(HostRun run, string id) =>
        run.Run("click " + Mission + "panel_Container/" + Row(id).name + "/btn_Receive", "wait 0.3");

    /// <summary>
    /// Reads the text-only line of the warning box.
    /// </summary>
    static string Warning => WarningUI.Ins().tx_OnlyText.text;

    /// <summary>
    /// The key is the option's name in lower case: Warn_Mission_NotReached gives
    /// "warn_mission_notreached".
    /// </summary>
    static string Text(WarningUI.WarningOption option) => Localization.ins().Get_Text(option.ToString().ToLower());

    [Fact]
    public void MissionsShowTheirProgressAndClaimsGoAsTheServerSays()
    {
        using (var run = new HostRun(online: true))
        {
            run.Run(Start, "wait 2", "click Canvas_Menu/panel_Town/btn_DailyMission", "wait 0.5");
            // Sorted by sibling index so the check follows the order on screen, not the order
            // FindObjectsOfType returns.
            Assert.Equal(new[] { "dailymission_10001", "dailymission_10002", "dailymission_10003", "dailymission_10004" },
                Object.FindObjectsOfType<AchievementObject>().OrderBy(r => r.transform.GetSiblingIndex()).Select(r => r.Achieve.ID));
            Assert.Equal("2 / 3", Row("dailymission_10002").txt_Progress.text);

            // A reached one gives its present; one not reached is refused.
            Claim(run, "dailymission_10001");
            // Claiming the reached daily mission raises the gold to 25200.
            Assert.Equal(25200, PlayerManager.ins().UserGold);
            Assert.True(Row("dailymission_10001").Achieve.IsReceive);
            Claim(run, "dailymission_10002");
            Assert.Equal(Text(WarningUI.WarningOption.Warn_Mission_NotReached), Warning);

            // The server's progress push reaches it: the town's marker lights, and the list lets it be claimed.
            run.Run("push udqz2c", "wait 0.2", "click " + Mission + "btn_Close", "wait 0.3");
            // After the pushed progress, the town shows that something can be claimed.
            Assert.True(MenuUI.ins().panel_Town.img_CanReceive.gameObject.activeSelf);
            run.Run("click Canvas_Menu/panel_Town/btn_DailyMission", "wait 0.3");
            Assert.Equal("3 / 3", Row("dailymission_10002").txt_Progress.text);
            Claim(run, "dailymission_10002");
            // The second mission pays 300: 25200 becomes 25500.
            Assert.Equal(25500, PlayerManager.ins().UserGold);
            run.Run("click " + Mission + "btn_Close", "wait 0.3");
            // With nothing left to claim, the town's marker goes out.
            Assert.False(MenuUI.ins().panel_Town.img_CanReceive.gameObject.activeSelf);

            // Achievements: a claimed one is refused, a reached one pays; the avatar reward shows its icon.
            run.Run("click Canvas_Menu/panel_Town/btn_DailyMission", "click " + Mission + "tab_Achievement", "wait 0.3");
            // The achievement tab lists six rows.
            Assert.Equal(6, Object.FindObjectsOfType<AchievementObject>().Length);
            Assert.NotNull(Row("achievement_10006").img_Icon.sprite);
            Claim(run, "achievement_10001");
            Assert.Equal(Text(WarningUI.WarningOption.Warn_Reward_Received), Warning);
            Claim(run, "achievement_10005");
            // achievement_10005 pays 1000: 25500 becomes 26500.
            Assert.Equal(26500, PlayerManager.ins().UserGold);
            // achievement_10001 comes first because the account held it before this run; that is
            // why its claim was refused.
            Assert.Equal(new[] { "achievement_10001", "dailymission_10001", "dailymission_10002", "achievement_10005" },
                Host.Servers.SmartFox.Account("127.0.0.1").RewardsTaken);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void TheInvitationCodeIsEnteredOnceAndItsRewardsClaimed()
    {
        using (var run = new HostRun(online: true))
        {
            run.Run(Start, "wait 2", "click Canvas_Menu/panel_Town/panel_UnderButtons/btn_Social", "wait 0.5",
                "click Canvas_Menu/panel_Social/btn_InvitationCode", "wait 0.3");
            // The page shows the player's own friend code, 2 of 3 invited friends and two bonus
            // entries.
            InvitationCodeUI page = Object.FindObjectOfType<InvitationCodeUI>();
            Assert.Equal(PlayerManager.ins().FriendCode, page.txt_MyInvitationCode.text);
            Assert.Equal("2 / 3", page.txt_InvitationProgress.text);
            Assert.Equal(2, page.BonusContainer.transform.childCount);

            // A code nobody has is refused; a player's code is taken and reaches the enter-a-code reward.
            run.Run("type " + Invitation + "txt_InputInvitationCode 1234-5678", "click " + Invitation + "btn_Enter", "wait 0.3");
            Assert.Equal(Text(WarningUI.WarningOption.Warn_NotFindCode), Warning);
            // The hyphens are dropped: "8800-0000-2001" is stored as Recommender 880000002001.
            run.Run("type " + Invitation + "txt_InputInvitationCode 8800-0000-2001", "click " + Invitation + "btn_Enter", "wait 0.3");
            Assert.Equal(Text(WarningUI.WarningOption.Warn_Rcm_Complete), Warning);
            // A white bonus image marks the enter-a-code reward as claimable.
            Assert.Equal(Color.white, page.obj_WriteBonus.transform.Find("img_Bonus").GetComponent<Image>().color);
            run.Run("click " + Invitation + "obj_WriteBonus", "wait 0.3");
            // Claiming it brings the gems to 320 and shows its received mark.
            Assert.Equal(320, PlayerManager.ins().UserGem);
            Assert.True(page.obj_WriteBonus.transform.Find("img_Receive").gameObject.activeSelf);

            // A second code is refused, and so is the milestone not yet reached (two friends of three).
            run.Run("click " + Invitation + "btn_Enter", "wait 0.3");
            Assert.Equal(Text(WarningUI.WarningOption.Warn_Have_Rcm), Warning);
            // The second bonus entry's button is pressed through its onClick rather than by a
            // click command.
            page.BonusContainer.transform.GetChild(1).GetComponent<Button>().onClick.Invoke();
            run.Run("wait 0.3");
            Assert.Equal(Text(WarningUI.WarningOption.Warn_Ach_NotReached), Warning);
            Assert.Equal(880000002001L, Host.Servers.SmartFox.Account("127.0.0.1").Recommender);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
