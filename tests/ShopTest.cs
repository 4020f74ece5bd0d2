using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The full game's shops and chests over the SmartFox stand-in, from the host's start: the shop, the energy shop, and
/// the town's time and fan chests.</summary>
public class ShopTest
{
    const string Shop = "OptionSetting/Canvas/ShopUI/";
    const string Rows = Shop + "scroll_Shop/totalContainer/";
    const string ChestScreen = "OptionSetting/Canvas/UIOpenChest";
    const string Town = "Canvas_Menu/panel_Town/";
    // The guest signs in as its address, which names its account on the stand-in.
    const string AccountName = "127.0.0.1";

    static string Text(string key) => Localization.ins().Get_Text(key);

    static void SignIn(HostRun run) => run.Run("click OptionSetting/Canvas/OpenIdSetting/btn_Start", "wait 2");

    /// <summary>A row's buy button opens the item info, whose buy button sends the purchase.</summary>
    static void Buy(HostRun run, string row) => run.Run("click " + Rows + row + "/buyButton", "click " + Shop + "IAPItemInfo/buyButton", "wait 1.5");

    /// <summary>Taps the chest screen until it closes.</summary>
    static void TapThrough(HostRun run)
    {
        for (int i = 0; i < 20 && PlayerManager.ins().uiOpenChest.gameObject.activeSelf; i++) run.Run("click " + ChestScreen, "wait 1.2");
        Assert.False(PlayerManager.ins().uiOpenChest.gameObject.activeSelf);
    }

    static void AssertWarning(HostRun run, string key)
    {
        Assert.True(WarningUI.Ins().WarningBox.gameObject.activeSelf);
        Assert.Equal(Text(key), WarningUI.Ins().txt_BoxWarning.text);
        run.Run("click OptionSetting/Canvas/WarningUI/WarningPanel/WarningBox/panel_Buttons/btn_Confirm");
    }

    static bool SoldOut(string row) => GameObject.Find(Rows + row).GetComponent<MyIAPItem>().sold.activeSelf;

    [Fact]
    public void TheShopListsTheMallAndItsPurchasesChangeTheCurrencies()
    {
        using (var run = new HostRun(online: true))
        {
            SignIn(run);
            // Four of the big chest's five were bought before.
            Host.Servers.SmartFox.Account(AccountName).Bought["50002"] = 4;
            run.Run("click " + Town + "panel_UnderButtons/btn_Shop", "wait 1");
            ShopUI shop = OptionSetting.ins().shopUI;
            DateTime now = MimicSysTime.ins().GetSysDate();
            Assert.Contains(shop.tx_ShopInfo.text, new[] { now, now.AddSeconds(-1) }.Select(t => Text("store_refresh") + " : "
                + string.Format("{0:00}" + Text("hour") + "{1:00}" + Text("minute"), 23 - t.Hour, 59 - t.Minute)));
            Func<string, string> price = row => GameObject.Find(Rows + row + "/price").GetComponent<Text>().text;
            Assert.Equal(new[] { "10", "50", Text("mall_free"), "3000", "300", "10", "800" },
                new[] { "goldContainer/MyIAPItem001", "goldContainer/MyIAPItem002", "skillContainer/MyIAPItem003", "chestContainer/MyIAPItem004",
                        "avatarContainer/MyIAPItem005", "avatarContainer/MyIAPItem006", "avatarContainer/MyIAPItem007" }.Select(price));

            // A gold pack for gems, and the free skill chest, whose six rewards the tooltip pages five at a time.
            Buy(run, "goldContainer/MyIAPItem001");
            Buy(run, "skillContainer/MyIAPItem003");
            RewardTooltip tip = RewardTooltip.ins();
            Assert.True(tip.panel_Reel.activeSelf);
            Assert.Equal(5, tip.ItemContainer.Cast<Transform>().Count(slot => slot.gameObject.activeSelf));
            run.Run("click OptionSetting/Canvas/RewardTooltip/panel_Reel/btn_Confirm");
            Assert.Equal(Text("getreward") + " : " + Text("exp"), tip.txt_Name.text);
            run.Run("click OptionSetting/Canvas/RewardTooltip/panel_Reel/btn_Confirm", "wait 1.5");
            Assert.False(tip.panel_Reel.activeSelf);
            Assert.Equal("50", price("skillContainer/MyIAPItem003"));

            // An avatar for gold, then the last big chest, opened on the chest screen; it is then sold out.
            Buy(run, "avatarContainer/MyIAPItem005");
            Assert.True(SoldOut("avatarContainer/MyIAPItem005"));
            Assert.True(PlayerManager.ins().ContainAvatar("30202"));
            Buy(run, "chestContainer/MyIAPItem004");
            run.Run("click " + ChestScreen, "wait 1.5");
            Assert.Equal("+ 500", PlayerManager.ins().uiOpenChest.tx_Gold.text);
            TapThrough(run);
            run.Run("wait 1.5");
            Assert.True(SoldOut("chestContainer/MyIAPItem004"));
            // 25,000 + 1,000 + 200 - 300 - 3,000 + 500 gold; 300 - 10 + 5 gems; 45 + 5 energy.
            Assert.Equal(new[] { "23,400", "295", "50/60" }, new[] { shop.tx_Gold.text, shop.tx_Gem.text, shop.tx_Energy.text });

            run.Run("click " + Rows + "chestContainer/MyIAPItem004/buyButton", "click " + Shop + "IAPItemInfo/buyButton", "wait 0.5");
            AssertWarning(run, "warn_soldout");
            Assert.Equal(23400, PlayerManager.ins().UserGold);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void AStageRefusedForEnergyOpensTheEnergyShop()
    {
        using (var run = new HostRun(online: true, beforeStart: () => Host.Servers.SmartFox.CreateAccount(AccountName, true).Energy = 2))
        {
            SignIn(run);
            run.Run("call OptionSetting.CheckBattle 1 1", "wait 0.5");
            EnergyShopUI energy = OptionSetting.ins().energyUI;
            Assert.True(energy.gameObject.activeSelf);
            Assert.Equal(new[] { "5", "500", "$ 1" }, energy.CommodityContainer.GetComponentsInChildren<EnergyShopItem>().Select(row => row.txt_Price.text));

            // Energy for gems, then for gold; the real-money one has no payment behind it and is refused.
            const string Row = "OptionSetting/Canvas/EnergyShopUI/CommodityContainer/EnergyShopItem00";
            run.Run("click " + Row + "1", "wait 1.5", "click " + Row + "2", "wait 1.5");
            Assert.Equal(new[] { "42", "24,500" }, new[] { energy.txt_Energy.text, energy.txt_Gem.text });
            Assert.Equal(295, PlayerManager.ins().UserGem);
            run.Run("click " + Row + "3", "wait 0.5");
            AssertWarning(run, "warn_pay_error");
            Assert.False(energy.panel_Loading.activeSelf);
            Assert.Equal(42, PlayerManager.ins().EnergyNow);
            Assert.Equal(42, Host.Servers.SmartFox.Account(AccountName).Energy);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    [Fact]
    public void TheTownsTimeAndFanChestsOpenThroughTheirRequests()
    {
        using (var run = new HostRun(online: true))
        {
            SignIn(run);
            TownUI town = MenuUI.ins().panel_Town;
            Assert.Equal("X2", town.tx_TimeChestCount.text);
            for (int i = 0; i < 2; i++)
            {
                run.Run("click " + Town + "im_TimeChest", "wait 0.5");
                TapThrough(run);
            }
            run.Run("wait 1");
            Assert.Equal("X0", town.tx_TimeChestCount.text);
            run.Run("click " + Town + "im_TimeChest", "wait 0.5");
            Assert.Equal(Text("warn_no_timechest"), WarningUI.Ins().tx_OnlyText.text);
            // Two time chests: 2 x 300 gold and 2 x 5 gems.
            Assert.Equal(new[] { "25,600", "310" }, new[] { town.tx_Silver.text, town.tx_Point.text });

            // The fan chest: three closed chests, the first picked holds the fan chest (500 gold, 10 bonus, two skills).
            run.Run("click " + Town + "im_FanChest", "wait 0.5", "click " + ChestScreen + "/Chest_1", "wait 1.5", "click " + ChestScreen, "wait 1.5");
            UIOpenChest chest = PlayerManager.ins().uiOpenChest;
            Assert.Equal(new[] { "+ 500", "+ 10" }, new[] { chest.tx_Gold.text, chest.tx_Bonus.text });
            TapThrough(run);
            Assert.Equal(2, chest.panel_Container.childCount);
            Assert.Equal(new[] { "26,100", "50" }, new[] { town.tx_Silver.text, town.tx_Bonus.text });
            // The fans are used up: the next pick is refused.
            run.Run("click " + Town + "im_FanChest", "wait 0.5", "click " + ChestScreen + "/Chest_1", "wait 0.5");
            Assert.Equal(Text("warn_fanlack"), WarningUI.Ins().tx_OnlyText.text);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
