using System.Linq;
using Servers;
using UnityEngine;
using Xunit;

/// <summary>The full game's equipment screen over the SmartFox stand-in, from the host's start through the town's Equip button.</summary>
public class EquipScreenTest
{
    const string Start = "click OptionSetting/Canvas/OpenIdSetting/btn_Start";
    const string P = "Canvas_Menu/panel_Equip/";
    /// <summary>
    /// Confirm button of the warning box, used to close a warning before the next action.
    /// </summary>
    const string Confirm = "click OptionSetting/Canvas/WarningUI/WarningPanel/WarningBox/panel_Buttons/btn_Confirm";

    /// <summary>
    /// Builds an online HostRun, signs in, waits, then presses the town's Equip button. The caller
    /// owns the returned run and disposes it.
    /// </summary>
    static HostRun Open(System.Action beforeStart = null)
    {
        var run = new HostRun(online: true, beforeStart: beforeStart);
        run.Run(Start, "wait 2", "click Canvas_Menu/panel_Town/panel_UnderButtons/btn_Equip", "wait 0.5");
        return run;
    }

    static SfsAccount Account => Host.Servers.SmartFox.Account("127.0.0.1");

    /// <summary>The ids the inventory's grid shows, in order.</summary>
    static string[] Listed()
    {
        Transform grid = MenuUI.ins().panel_Equip.mainInv.SlotContainer;
        // Only active children of the grid count, so hidden slots don't appear in the list.
        return Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i)).Where(t => t.gameObject.activeSelf)
                         .Select(t => t.GetComponent<Slot>().item.id).ToArray();
    }

    /// <summary>Taps the grid's slot of that item, then one of its buttons (btn_Info, btn_Equip).</summary>
    static void Tap(HostRun run, string id, string button)
    {
        // The slot name comes from the item's position in Listed, so it relies on the visible
        // slots being named Slot0, Slot1 and so on in that order. An id that is not listed makes
        // IndexOf return -1.
        string slot = P + "inventoryScrollRect/SlotContainer/Slot" + System.Array.IndexOf(Listed(), id);
        // The first click selects the slot and shows its buttons, the second presses the chosen
        // button, and the wait lets the server's reply arrive.
        run.Run("click " + slot, "click " + slot + "/BtnContainer/" + button, "wait 0.5");
    }

    static string[] Equipped()
    {
        Transform row = MenuUI.ins().panel_Equip.mainInv.EquipContainer;
        return Enumerable.Range(0, row.childCount).Select(i => row.GetChild(i).GetComponent<Slot>())
                         .Where(s => s.gameObject.activeSelf).Select(s => s.item?.id ?? "0").ToArray();
    }

    [Fact]
    public void TheTabsListTheOwnedItemsSortedAndFilteredAndUseRemoveAndWearChangeTheSets()
    {
        using (var run = Open())
        {
            Assert.Equal(new[] { "10101", "10102", "10103", "10201", "10202", "10301", "10302" }, Listed());
            Assert.Equal(new[] { "10101", "10102", "10201", "10301", "0" }, Equipped());

            // Sorted by attack, the Charge comes first; the filter's passive entry leaves the two passive skills.
            run.Run("click " + P + "btn_Sorting", "click " + P + "ddm_Sorting/panel_Options/btn_Option1", "click " + P + "btn_Filter", "show");
            Assert.Equal("10202", Listed()[0]);
            Assert.Contains(P + "ddm_Filter/panel_Options/btn_Option0/Text: 全部", run.Output.ToString());
            // Option3 of the filter leaves only the two ids starting with 103.
            run.Run("click " + P + "ddm_Filter/panel_Options/btn_Option3");
            Assert.Equal(new[] { "10301", "10302" }, Listed());
            // Option0 brings back the full list before the taps below.
            run.Run("click " + P + "btn_Filter", "click " + P + "ddm_Filter/panel_Options/btn_Option0");

            // Use fills the group's empty place; with the group full, Use only warns; Remove on the equipped row empties a place.
            Tap(run, "10103", "btn_Equip");
            Assert.Equal("10103", Account.SkillSets[0][4]);
            Assert.Equal("10103", Equipped()[4]);
            Tap(run, "10202", "btn_Equip");
            // With all five places full, Use on 10202 sends no second request of this kind: only
            // the one for 10103 is recorded, and a warning text shows.
            Assert.Single(Host.Servers.SmartFox.RequestsOf("cukc2z"));
            run.Run("show");
            Assert.Contains("tx_OnlyText: 技能欄已滿", run.Output.ToString());
            // Remove on Slot0 of the equipped row turns place 0 into "0" on the server and on
            // screen.
            run.Run("click " + P + "EquipContainer/Slot0", "click " + P + "EquipContainer/Slot0/BtnContainer/btn_Remove", "wait 0.5");
            Assert.Equal("0", Account.SkillSets[0][0]);
            Assert.Equal("0", Equipped()[0]);

            // The avatar tab: the second head goes on in place of the first, on the server and on the menu's actor.
            run.Run("click " + P + "tabAvatar");
            Assert.Equal(new[] { "30101", "30201", "30301", "30401", "30102" }, Listed());
            Tap(run, "30102", "btn_Equip");
            // The server's first equipped avatar place now holds 500005.
            Assert.Equal(500005, Account.EquippedAvatars[0]);
            Assert.Equal(new[] { "30102", "30201", "30301", "30401" }, Equipped());
            // Names of every transform under the menu's actor, inactive ones included, so the
            // swapped head model is found by its clone name.
            string[] worn = MenuUI.ins().panel_Actor.actorObject.GetComponentsInChildren<Transform>(true).Select(t => t.name).ToArray();
            Assert.Contains("b1_head_02(Clone)", worn);
            Assert.DoesNotContain("b1_head_01(Clone)", worn);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void LevelUpRaisesTheSkillAndTheCharacterAndATopLevelSkillIsRefused()
    {
        using (var run = Open())
        {
            // The tooltip of a skill with the exp for its next level shows the gains (attack 88 → 96).
            Tap(run, "10201", "btn_Info");
            run.Run("show");
            Assert.Contains(P + "toolTip/txt_LevelUpCost: 300", run.Output.ToString());
            Assert.Contains("txt_Value: 88", run.Output.ToString());
            Assert.Contains("txt_Float: + 8", run.Output.ToString());

            // The level-up takes effect on the server: 10201 reaches level 3 and silver falls to
            // 24700. The pop-up shows the new level and the gain.
            run.Run("click " + P + "toolTip/btn_LevelUp", "wait 1.5", "show");
            Assert.Equal(3, Account.Skills.First(s => s.Id == "10201").Lv);
            Assert.Equal(24700, Account.Silver);
            Assert.Contains("panel_SkillLevelUp/txt_Lv: 3", run.Output.ToString());
            Assert.Contains("txt_Value: 88 <color=#00ff00ff> +8 </color>", run.Output.ToString());

            // Closing it brings the character's level-up (its 10 exp fill level 5).
            run.Run("click Canvas_Menu/panel_SkillLevelUp", "click Canvas_Menu/panel_SkillLevelUp", "wait 1.5", "show");
            Assert.Equal(6, Account.Level);
            Assert.True(OptionSetting.ins().charLvUpUI.gameObject.activeSelf);
            Assert.Contains("CharLevelUp/panel_Detail/LvAttributeLabel001/txt_Value: 5 <color=#00ff00ff> +1 </color>", run.Output.ToString());
            Assert.Contains(P + "txt_Gold: 24,700", run.Output.ToString());
            // Two clicks on CharLevelUp hide it, and the local character level matches the
            // server's 6.
            run.Run("click OptionSetting/Canvas/CharLevelUp", "click OptionSetting/Canvas/CharLevelUp", "wait 0.2");
            Assert.False(OptionSetting.ins().charLvUpUI.gameObject.activeSelf);
            Assert.Equal(6, PlayerManager.ins().CharLevel);

            // A skill at its top level with a full bar still offers LevelUp; the server refuses it.
            Tap(run, "10101", "btn_Info");
            // The request still goes out; the refusal shows as a box warning and the level stays
            // 3.
            run.Run("click " + P + "toolTip/btn_LevelUp", "wait 0.5", "show");
            Assert.Contains("txt_BoxWarning: 已達等級上限", run.Output.ToString());
            Assert.Equal(3, Account.Skills.First(s => s.Id == "10101").Lv);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void TheRandomSetGoesToTheCurrentGroupAndTheGroupSwitchShowsAnother()
    {
        using (var run = Open())
        {
            // The dice opens the random choices and btn_Average makes a set. The set goes out as a
            // single request whose "k" array holds the five ids.
            run.Run("click " + P + "img_Dice/btn_Dice", "click " + P + "Panel_RandomContainer/btn_Average", "wait 0.5");
            string[] set = Host.Servers.SmartFox.RequestsOf("skbc2z").Single().Params.GetUtfStringArray("k");
            // A move, a special and a passive skill, then two more, all different.
            Assert.Equal(new[] { ItemType.a, ItemType.b, ItemType.p }, set.Take(3).Select(id => PlayerManager.ins().skills.First(s => s.id == id).type));
            Assert.Equal(5, set.Distinct().Count());
            // The server's group 0 and the equipped row both hold exactly this set.
            Assert.Equal(set, Account.SkillSets[0]);
            Assert.Equal(set, Equipped());

            // btn_Group1 switches to the second group. The server's SkillSet becomes 1, the label
            // reads 2, and the row shows that group's three skills and two empty places.
            run.Run("click " + P + "skillGroup/btn_Group1", "wait 0.5", "show");
            Assert.Equal(1, Account.SkillSet);
            Assert.Contains(P + "skillGroup/img_Group/Text: 2", run.Output.ToString());
            Assert.Equal(new[] { "10103", "10202", "10302", "0", "0" }, Equipped());
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void WithoutPassiveSkillsTheRandomSetLeavesTheirPlaceEmpty()
    {
        using (var run = Open(() =>
        {
            // The account is built before sign-in. Every skill whose id starts with 103 is then
            // removed from the owned list, and each place that held one in any set becomes "0".
            SfsAccount a = Host.Servers.SmartFox.CreateAccount("127.0.0.1", true);
            a.Skills.RemoveAll(s => s.Id.StartsWith("103"));
            foreach (string[] set in a.SkillSets)
                for (int i = 0; i < set.Length; i++) if (set[i].StartsWith("103")) set[i] = "0";
        }))
        {
            run.Run("click " + P + "img_Dice/btn_Dice", "click " + P + "Panel_RandomContainer/btn_Average", "wait 0.5");
            string[] set = Host.Servers.SmartFox.RequestsOf("skbc2z").Single().Params.GetUtfStringArray("k");
            // With no such skill left, the third place of the random set is "0".
            Assert.Equal("0", set[2]);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void LevelUpsTheServerRefusesForSilverOrExpShowTheirWarnings()
    {
        // The account is created before the start with only 200 silver, less than the 300 the
        // tooltip of 10201 asks.
        using (var run = Open(() => Host.Servers.SmartFox.CreateAccount("127.0.0.1", true).Silver = 200))
        {
            Tap(run, "10201", "btn_Info");
            run.Run("click " + P + "toolTip/btn_LevelUp", "wait 0.5", "show");
            Assert.Contains("txt_BoxWarning: 金幣不足無法升級", run.Output.ToString());
            // Confirm closes the silver warning before the next tap.
            run.Run(Confirm);

            // The server has used the passive skill's exp since the list came.
            Account.Skills.First(s => s.Id == "10301").Exp = 0;
            Tap(run, "10301", "btn_Info");
            run.Run("click " + P + "toolTip/btn_LevelUp", "wait 0.5", "show");
            Assert.Contains("txt_BoxWarning: 經驗不足無法升級", run.Output.ToString());
            // Neither refusal took silver or opened the level-up pop-up.
            Assert.Equal(200, Account.Silver);
            Assert.False(MenuUI.ins().panel_SkillLevelUp.gameObject.activeSelf);
        }
    }

    [Fact]
    public void ASkillLevelledFromTheEquippedRowShowsItsPopUpWhileTheListIsFiltered()
    {
        using (var run = Open())
        {
            // Option2 of the filter narrows the grid, while Slot3 of the equipped row still holds
            // 10301 from the starting set.
            run.Run("click " + P + "btn_Filter", "click " + P + "ddm_Filter/panel_Options/btn_Option2");
            run.Run("click " + P + "EquipContainer/Slot3", "click " + P + "EquipContainer/Slot3/BtnContainer/btn_Info", "wait 0.2",
                    "click " + P + "toolTip/btn_LevelUp", "wait 1");
            // The local skill list shows 10301 at level 2, and the pop-up opened although the
            // filter was on.
            Assert.Equal(2, PlayerManager.ins().skills.First(s => s.id == "10301").lv);
            Assert.True(MenuUI.ins().panel_SkillLevelUp.gameObject.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
