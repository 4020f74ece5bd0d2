using System;
using UnityEngine;
using Xunit;

/// <summary>The rank's rewards from the town (--online): the rank change celebrated at the start, its chest, the daily pay.</summary>
public class RankRewardsTest
{
    [Fact]
    public void ARankChangeIsCelebratedItsChestTakenAndTheDailyPayPaidOnce()
    {
        Action risen = () =>
        {
            Servers.SfsAccount a = Host.Servers.SmartFox.CreateAccount("127.0.0.1", true);
            a.PreviousRank = 2;
            a.Rank = 3;
            a.RankRewardWaiting = true;
        };
        using (var run = new HostRun(online: true, beforeStart: risen))
        {
            Servers.SfsAccount account = Host.Servers.SmartFox.Account("127.0.0.1");
            TownUI town = null;
            run.Run("click OptionSetting/Canvas/OpenIdSetting/btn_Start", "wait 2");
            town = MenuUI.ins().panel_Town;
            Assert.True(MenuUI.ins().panel_RankLevelUp.gameObject.activeSelf);

            // Seen (two taps): the server forgets the change, and the rank's chest is offered and taken.
            run.Run("click Canvas_Menu/panel_RankLevelUp", "wait 1", "click Canvas_Menu/panel_RankLevelUp", "wait 1");
            Assert.Equal(0, account.PreviousRank);
            Assert.True(town.panel_RankChestReward.gameObject.activeSelf);
            run.Run("click Canvas_Menu/panel_Town/panel_RankChestReward/btn_Receive", "wait 1");
            Assert.False(account.RankRewardWaiting);
            long gold = PlayerManager.ins().UserGold;
            Assert.True(gold > 25000);

            // The daily pay of rank 3, then a second claim refused.
            run.Run("click Canvas_Menu/panel_Town/btn_RankDailyPay", "wait 0.3", "click Canvas_Menu/panel_Town/panel_RankDailyPay/btn_Receive", "wait 12");
            Assert.Equal(gold + 300, PlayerManager.ins().UserGold);
            Assert.Equal(Util.NumberFractile(gold + 300), town.tx_Silver.text);
            Assert.False(town.btn_RankDailyPay.gameObject.activeSelf);
            run.Run("call TownUI.OpenRankDailyReceiveUI", "wait 0.3", "click Canvas_Menu/panel_Town/panel_RankDailyPay/btn_Receive", "wait 0.5");
            Assert.Equal(Localization.ins().Get_Text("warn_system_error"), WarningUI.Ins().tx_OnlyText.text);
            Assert.Equal(gold + 300, PlayerManager.ins().UserGold);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
