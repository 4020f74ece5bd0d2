using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTest
{
    [Fact]
    public void TheStartPatchesReadsTheTablesSignsInAndOpensTheVoteMenu()
    {
        using (var run = new HostRun())
        {
            Assert.Equal("InitScene", SceneManager.GetActiveScene().name);
            CheckUpdate check = CheckUpdate.ins();
            Assert.Equal(1f, check.sl_MainProgressBar.value);
            Assert.Equal("Aoyama Ichiro", TableManager.ins().get_Enemy(10001)["name"]);
            Assert.StartsWith("http://127.0.0.1:", WebSettings.GetWebUrl("exUserVote"));
            OpenIdSetting login = OptionSetting.ins().openIdSetting;
            Assert.False(login.panel_OpenId.activeSelf);
            Assert.True(login.btn_Start.activeSelf);

            // The start button alone leads to the Menu scene once the run has waited 1.
            run.Run("click OptionSetting/Canvas/OpenIdSetting/btn_Start", "wait 1");
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.NotNull(MenuExUI.ins());
            run.Run("show");
            Assert.Contains("Kawai Hanako", run.Output.ToString());
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void GuestSignInReadsTheVoteAndWaitsForTheTermsToBeAccepted()
    {
        // beforeStart runs before the host starts, so vote 10002 is already stored when the game
        // first reads it.
        using (var run = new HostRun(beforeStart: () => HostRun.Web("exSetUserVote?User=127.0.0.1&Vote=10002")))
        {
            Assert.Equal(10002, ExScoreManager.GetIns().iUserVote);
            OpenIdSetting login = OptionSetting.ins().openIdSetting;

            run.Run("call OpenIdSetting.Logout", "call OpenIdSetting.AgreeService");
            Assert.True(login.panel_OpenId.activeSelf);
            // The cover characters go back to their places beside the panel, not off the screen's corners.
            Assert.Equal(new Vector2(0.5f, 0.5f), login.panel_Character.transform.GetChild(0).GetComponent<RectTransform>().anchorMin);
            // Only the server's vote changes here; the checks below show when the game reads it
            // again.
            HostRun.Web("exSetUserVote?User=127.0.0.1&Vote=10003");
            run.Run("call OpenIdSetting.GuestLogin");
            Assert.EndsWith("/privacy", OptionSetting.ins().LoadWeb.webView.URL);
            Assert.Equal(10002, ExScoreManager.GetIns().iUserVote);
            Assert.True(login.panel_OpenId.activeSelf);

            // After a wait of 1.1, the same call reads the new vote 10003, closes the panel and
            // shows the start button.
            run.Run("wait 1.1", "call OpenIdSetting.GuestLogin");
            Assert.Equal(10003, ExScoreManager.GetIns().iUserVote);
            Assert.False(login.panel_OpenId.activeSelf);
            Assert.True(login.btn_Start.activeSelf);
        }
    }
}
