/*
 * Drives the vote edition's menu end to end, through a HostRun that starts the host, taps its
 * start button and feeds click, drag, call, wait and show commands. The shared helpers find the
 * carousel's centred politician, step to the next id in table order, and read one graph row's
 * name, bar texts and slider. Votes and fight results are fed straight to the host's web server
 * with HostRun.Web, then read back from its Votes map and from the graph's rows. Each test opens
 * its own run through Menu and disposes it at the end, and most of them finish by checking that
 * the engine loop recorded no exception.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The vote edition's menu (MenuExUI) from the host's start, over the web API stand-in.</summary>
public class VoteMenuTest
{
    /// <summary>
    /// Graph is nested under Carousel, so its paths only resolve while the carousel panel is in the
    /// hierarchy.
    /// </summary>
    const string Carousel = "Canvas_MenuEx/panel_ChoosePolitician/";
    const string Intro = "Canvas_MenuEx/panel_Introduction/";
    const string Graph = Carousel + "panel_Votes/";

    /// <summary>
    /// The caller owns the returned run and must dispose it, which every test does with a using
    /// block. The two-second wait gives MenuExUI time to come up before its singleton is checked.
    /// </summary>
    static HostRun Menu()
    {
        var run = new HostRun();
        run.Run("click OptionSetting/Canvas/OpenIdSetting/btn_Start", "wait 2");
        Assert.NotNull(MenuExUI.ins());
        return run;
    }

    /// <summary>
    /// The centred node's GameObject is named after the politician's id, which is why Next and
    /// int.Parse can work on the value returned here.
    /// </summary>
    static string Centre() => MenuExUI.ins().panel_ChoosePolitician.GetCenterNode().Value.name;

    /// <summary>The politician after this one in the table's order (10001 → 10002 → 10003 → 10001).</summary>
    static string Next(string id) => (10001 + (int.Parse(id) - 10000) % 3).ToString();

    /// <summary>
    /// Single throws if no row, or more than one row, shows that name, so each displayed name must
    /// be unique in the graph.
    /// </summary>
    static VotesObject Row(string name) => Object.FindObjectsOfType<VotesObject>().Single(v => v.txt_Name.text == name);

    /// <summary>
    /// Returns the texts of every TMP_Text under the row's container in hierarchy order: the
    /// popularity graph shows one percentage, while the fight-result graph shows two counts.
    /// </summary>
    static string[] Bars(VotesObject row) => row.panel_VotesContainer.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text).ToArray();

    [Fact]
    public void TheCarouselTurnsAndTheCentredPoliticianOpensHisIntroduction()
    {
        using (var run = Menu())
        {
            string first = Centre();
            run.Run("click " + Carousel + "btn_Right");
            Assert.Equal(Next(first), Centre());
            run.Run("click " + Carousel + "btn_Left");
            Assert.Equal(first, Centre());

            // A drag a little over half a slot leftwards brings the next politician in, and the row snaps him to the middle.
            run.Run("drag " + Carousel + "scrollView -300 0", "wait 1.2");
            Assert.Equal(Next(first), Centre());
            RectTransform centre = MenuExUI.ins().panel_ChoosePolitician.GetCenterNode().Value;
            // The node's x plus the container's x is its position in the viewport. After the snap
            // this sum must be 0 to two decimal places, which means the node sits in the middle.
            Assert.Equal(0f, centre.anchoredPosition.x + MenuExUI.ins().panel_ChoosePolitician.panel_RoleContainer.GetComponent<RectTransform>().anchoredPosition.x, 2);

            // A politician off centre comes to the middle at the first tap and is confirmed at the second.
            string other = Next(Centre());
            // The same button is tapped twice: the first tap only centres him and keeps the
            // carousel panel open, and the second confirms him.
            string button = Carousel + "scrollView/panel_RoleContainer/" + other + "/button";
            run.Run("click " + button);
            Assert.Equal(other, Centre());
            Assert.Equal(MenuExUI.PanelOption.ChoosePolitician, MenuExUI.ins().OpenedPanel);
            run.Run("click " + button, "wait 0.5", "show");
            Assert.Equal(int.Parse(other), PlayerManager.ins().selectPoliticianID);
            Assert.Equal(MenuExUI.PanelOption.Introduction, MenuExUI.ins().OpenedPanel);

            var intro = MenuExUI.ins().panel_Introduction;
            // Each tuple holds the id, the displayed name, the symbol sprite's suffix, the board
            // colour and the description. Single picks the tuple whose id matches the confirmed
            // politician.
            var expected = new[]
            {
                ("10001", "Aoyama Ichiro", "_01", new Color32(208, 229, 255, 255), "A veteran of the city council who never backs down."),
                ("10002", "Kawai Hanako", "_02", new Color32(211, 255, 224, 255), "A green party leader with a fiery temper."),
                ("10003", "Mori Kenta", "_03", new Color32(255, 213, 213, 255), "A young reformer who wins by surprise."),
            }.Single(e => e.Item1 == other);
            // The show command prints lines of the form "objectName: text", so the name check is
            // built from the text object's own name.
            Assert.Contains(intro.txt_ActorName.gameObject.name + ": " + expected.Item2, run.Output.ToString());
            Assert.Contains(expected.Item5, run.Output.ToString());
            Color32 board = intro.img_ActorInfoBoard.color;
            // Only red, green and blue are compared, so the board's alpha is free.
            Assert.Equal((expected.Item4.r, expected.Item4.g, expected.Item4.b), (board.r, board.g, board.b));
            Assert.EndsWith("symbol" + expected.Item3, intro.img_PoliticialSymbol.sprite.name);
            Assert.False(string.IsNullOrEmpty(intro.txt_SkillName.text));
            Assert.False(string.IsNullOrEmpty(intro.txt_SkillInfo.text));
            // Unity appends "(Clone)" to instantiated objects, so it is stripped before the
            // model's name is compared with the id.
            Assert.Equal(other, intro.actorPos.GetChild(0).name.Replace("(Clone)", ""));
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void AVoteIsStoredHidesItsButtonAndARepeatedVoteOnlyWarns()
    {
        using (var run = Menu())
        {
            // Confirm opens the introduction for the centred politician and sets
            // selectPoliticianID, which supplies mine.
            run.Run("call ChoosePoliticianUI.Confirm", "show");
            string mine = PlayerManager.ins().selectPoliticianID.ToString(), other = Next(mine), third = Next(other);
            // Another device votes for the third politician.
            HostRun.Web("exSetUserVote?User=10.0.0.2&Vote=" + third);
            // This is the vote button's label before this device has voted.
            Assert.Contains(Intro + "btn_Vote/Text: 投他一票", run.Output.ToString());

            run.Run("click " + Intro + "btn_Vote", "wait 0.5");
            // Votes is keyed by device, and the local host's key is the loopback entry. The other
            // device's vote must be left untouched.
            Assert.Equal(int.Parse(mine), Host.Servers.Web.Votes["127.0.0.1"]);
            Assert.Equal(int.Parse(third), Host.Servers.Web.Votes["10.0.0.2"]);
            run.Run("click " + Intro + "btn_Cancel", "call ChoosePoliticianUI.Confirm");
            // Once this device has voted, opening the introduction again hides the vote button.
            Assert.False(MenuExUI.ins().panel_Introduction.btn_Vote.activeSelf);

            // The heart of the graph: his own politician again only warns; another one moves the vote.
            run.Run("click " + Intro + "btn_Cancel", "click " + Carousel + "btn_Popularity", "wait 0.5");
            string name = TableManager.ins().get_Enemy(int.Parse(mine))["name"];
            // The row is found by its displayed name, and its GameObject name then builds the path
            // to its favourite button.
            run.Run("click " + Graph + "scroll_Politician/panel_PoliticianContainer/" + Row(name).name + "/btn_Favorite", "wait 0.2", "show");
            Assert.Contains("你已經很愛他了，不能再多了...", run.Output.ToString());
            Assert.Equal(int.Parse(mine), Host.Servers.Web.Votes["127.0.0.1"]);

            string otherName = TableManager.ins().get_Enemy(int.Parse(other))["name"];
            run.Run("click " + Graph + "scroll_Politician/panel_PoliticianContainer/" + Row(otherName).name + "/btn_Favorite", "wait 0.5");
            Assert.Equal(int.Parse(other), Host.Servers.Web.Votes["127.0.0.1"]);
            // Still two entries: moving the vote replaces the local entry instead of adding a new
            // one.
            Assert.Equal(2, Host.Servers.Web.Votes.Count);
            Assert.Equal(int.Parse(other), ExScoreManager.GetIns().iUserVote);
            // With two votes, one for other and one for third, the shares are 0%, 50% and 50% in
            // the order mine, other, third.
            Assert.Equal(new[] { "0.00%", "50.00%", "50.00%" }, new[] { name, otherName, TableManager.ins().get_Enemy(int.Parse(third))["name"] }.Select(n => Bars(Row(n)).Single()));
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void TheGraphsShowTheStoredCountsAndNoNaNBeforeAnyVote()
    {
        using (var run = Menu())
        {
            run.Run("click " + Carousel + "btn_Popularity", "wait 0.5", "show");
            // Before any vote the total is zero, and the percentages must not come out as NaN.
            Assert.DoesNotContain("NaN", run.Output.ToString());
            Assert.Equal("0.00%", Bars(Row("Mori Kenta")).Single());
            run.Run("click " + Graph + "btn_Close");

            // Three other devices vote, one of them twice for the same man; 10001 beats 10002 twice, 10003 beats 10001 once.
            foreach (string q in new[] { "User=10.0.0.2&Vote=10003", "User=10.0.0.3&Vote=10003", "User=10.0.0.4&Vote=10001", "User=10.0.0.2&Vote=10003" })
                HostRun.Web("exSetUserVote?" + q);
            foreach (string q in new[] { "p1=10001&p2=10002&w=10001", "p1=10002&p2=10001&w=10001", "p1=10001&p2=10003&w=10003" })
                HostRun.Web("exWriteLog?" + q + "&r=2");

            run.Run("click " + Carousel + "btn_Popularity", "wait 0.5");
            VotesUI graph = MenuExUI.ins().panel_ChoosePolitician.panel_Votes;
            // The popularity rows are sorted by share, highest first, and the politician with no
            // votes comes last.
            Assert.Equal(new[] { "Mori Kenta", "Aoyama Ichiro", "Kawai Hanako" }, graph.votes.Select(v => v.Name));
            Assert.Equal("66.67%", Bars(Row("Mori Kenta")).Single());
            Assert.Equal("33.33%", Bars(Row("Aoyama Ichiro")).Single());
            Assert.Equal("1", Row("Mori Kenta").txt_Ranking.text);
            Slider bar = Row("Mori Kenta").panel_VotesContainer.GetComponentInChildren<Slider>();
            // The slider shows the raw count against the total vote count rather than a
            // percentage.
            Assert.Equal((2f, 3f), (bar.value, bar.maxValue));

            run.Run("click " + Graph + "btn_Close", "click " + Carousel + "btn_FightResult", "wait 0.5");
            // The same VotesUI is reused for fight results, now sorted by wins: 10001 has 2, from
            // the first two logs, and 10003 has 1.
            Assert.Equal(new[] { "Aoyama Ichiro", "Mori Kenta", "Kawai Hanako" }, graph.votes.Select(v => v.Name));
            Assert.Equal(new[] { "2", "0" }, Bars(Row("Aoyama Ichiro")));
            Assert.Equal(new[] { "1", "0" }, Bars(Row("Mori Kenta")));
            Assert.Equal(27f, Row("Aoyama Ichiro").panel_VotesContainer.GetComponentInChildren<Slider>().maxValue);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void ShareSendsTheCentredPoliticianAndTheLinkThroughAndroidAndDownloadOpensTheStore()
    {
        using (var run = Menu())
        {
            // Recorded Android calls are cleared so that the Single and Last checks below only see
            // the calls made by Share.
            AndroidJavaObject.Calls.Clear();
            string name = TableManager.ins().get_Enemy(int.Parse(Centre()))["name"];
            var log = new StringWriter();
            // Debug output is redirected while the buttons are tapped, so the test can check that
            // each Android call is also logged, and it is restored right after.
            TextWriter before = Debug.Output;
            Debug.Output = log;
            run.Run("click " + Carousel + "btn_Share", "click " + Carousel + "btn_Download");
            Debug.Output = before;
            // Exactly one putExtra call may carry the share text that holds the link label.
            string text = AndroidJavaObject.Calls.Single(c => c.Contains("putExtra") && c.Contains("下載連結"));
            Assert.Contains("[Android] " + text, log.ToString());
            Assert.Contains("好友 " + name + " 發送", text);
            Assert.EndsWith("\n " + Host.Servers.Web.BaseUrl + "friendshare)", text);
            Assert.Equal("android.content.Intent.setType(text/plain)", AndroidJavaObject.Calls.Single(c => c.Contains("setType")));
            // startActivity must be the last Android call, after the intent's type and extra have
            // been set.
            Assert.StartsWith("AndroidJavaObject.startActivity(android.content.Intent", AndroidJavaObject.Calls.Last());
            // Download opens exactly one URL, the store page.
            Assert.Equal("https://play.google.com/store/apps/details?id=com.example.sumo", Application.OpenedUrls.Single());
        }
    }

    [Fact]
    public void ThePanelsOpenInTurnAndThePreviousOneComesBack()
    {
        using (var run = Menu())
        {
            MenuExUI menu = MenuExUI.ins();
            // Checks the menu's current panel and that only the expected one of the three panels
            // is active.
            void Opened(MenuExUI.PanelOption panel, GameObject shown)
            {
                Assert.Equal(panel, menu.OpenedPanel);
                foreach (GameObject p in new[] { menu.panel_ChoosePolitician.gameObject, menu.panel_Introduction.gameObject, menu.panel_ChooseOpponent.gameObject })
                    Assert.Equal(p == shown, p.activeSelf);
            }
            Opened(MenuExUI.PanelOption.ChoosePolitician, menu.panel_ChoosePolitician.gameObject);
            run.Run("call ChoosePoliticianUI.Confirm", "click " + Intro + "btn_Confirm", "wait 1", "show");
            Opened(MenuExUI.PanelOption.ChooseOpponent, menu.panel_ChooseOpponent.gameObject);
            // The opponents are the two others, each with his fight button.
            string mine = PlayerManager.ins().selectPoliticianID.ToString();
            var shown = menu.panel_ChooseOpponent.panel_RoleContainer.Cast<Transform>().Where(r => r.gameObject.activeSelf).Select(r => r.name).ToList();
            Assert.Equal(new[] { "10001", "10002", "10003" }.Where(id => id != mine), shown);
            // Two fight buttons are printed, one for each opponent.
            Assert.Equal(2, run.Output.ToString().Split('\n').Count(l => l.Contains("btn_Fight(Clone)/Text:")));

            // The first OpenPreviousPanel goes back to Introduction, and the second returns to
            // ChooseOpponent, so each call swaps the current and previous panels.
            run.Run("call MenuExUI.OpenPreviousPanel");
            Opened(MenuExUI.PanelOption.Introduction, menu.panel_Introduction.gameObject);
            run.Run("call MenuExUI.OpenPreviousPanel");
            Opened(MenuExUI.PanelOption.ChooseOpponent, menu.panel_ChooseOpponent.gameObject);
            run.Run("click Canvas_MenuEx/panel_ChooseOpponent/btn_Cancel", "click " + Intro + "btn_Cancel");
            Opened(MenuExUI.PanelOption.ChoosePolitician, menu.panel_ChoosePolitician.gameObject);
            // After the two cancels, the panel left behind is remembered as the previous one.
            Assert.Equal(MenuExUI.PanelOption.Introduction, menu.PreviousPanel);

            // The graph opens over the carousel and closes back to it.
            run.Run("click " + Carousel + "btn_Popularity", "wait 0.5");
            Assert.True(menu.panel_ChoosePolitician.panel_Votes.gameObject.activeInHierarchy);
            run.Run("click " + Graph + "btn_Close");
            Assert.False(menu.panel_ChoosePolitician.panel_Votes.gameObject.activeSelf);
            Opened(MenuExUI.PanelOption.ChoosePolitician, menu.panel_ChoosePolitician.gameObject);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void TheChosenPoliticianAndHisUseCountOutliveARestart()
    {
        using (var run = Menu())
        {
            // The use count rises on each call, even when the id is the same, so two calls give 2.
            run.Run("call OptionSetting.set_SelectPoliticianID 10002", "call OptionSetting.set_SelectPoliticianID 10002");
            Assert.Equal(2, OptionSetting.ins().PoliticianUseCount);
            // After the relaunch, the id and the count are read back from storage, and a third
            // call raises the count to 3.
            run.Relaunch();
            Assert.Equal(10002, OptionSetting.ins().SelectPoliticianID);
            Assert.Equal(2, OptionSetting.ins().PoliticianUseCount);
            run.Run("call OptionSetting.set_SelectPoliticianID 10002");
            Assert.Equal(3, OptionSetting.ins().PoliticianUseCount);
        }
    }
}
