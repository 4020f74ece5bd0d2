/*
 * Builds SmartFoxServer request objects for the in-game shop and turns the server's replies into
 * shop UI and player-state updates. onResponse routes the two shop reply commands to their
 * handlers and returns false for any other command. getMallItemsList asks for the catalogue, and
 * onGetMallItems loads avatars, tools and chest stock into the shop UI before displaying it.
 * buyMallItem stores two display flags in fields that onBuyMallItem reads later when a chest
 * reward arrives, so those flags always come from the most recent purchase request.
 */
using Sfs2X.Entities.Data;
using System;
using UnityEngine;

public class MallProtocol : BaseProtocol
{
    /// <summary>
    /// Shared instance set by create; GetIns returns null until create has run, and a second create
    /// call replaces the earlier instance.
    /// </summary>
    private static MallProtocol pIns;

    public MallProtocol(ProtocolManager pm) : base(pm)
    {

    }
    public static void create(ProtocolManager pm)
    {
        pIns = new MallProtocol(pm);
    }
    public static MallProtocol GetIns() { return pIns; }

    /// <summary>
    /// Returns true only when cmd matches one of the two shop reply commands, after its handler has
    /// run.
    /// </summary>
    public override bool onResponse(string cmd, Result rs, ISFSObject resp)
    {

        switch (cmd)
        {
            case MallCmd.MallItems.RES: { onGetMallItems(rs, resp); } break;
            case MallCmd.BuyMallItem.RES: { onBuyMallItem(rs, resp); } break;
            default: return false;
        }

        return true;
    }
    public void getMallItemsList()
    {
        send(MallCmd.MallItems.REQ, MallCmd.MallItems.RES, new SFSObject());
    }
    protected void onGetMallItems(Result rs, ISFSObject resp)
    {
        // Result.MALL_END acts as the success code here; any other result leaves the shop UI
        // unchanged and shows no warning.
        if (Result.MALL_END != rs)
        {
            return;
        }
        var data = resp.GetSFSObject(MessageKey.Reply);
        DateTime newRatateTime = Util.ConvertToDateTime(data.GetLong(MallCmd.MallItems.Answer.EndTime));

        var avatarArray = data.GetSFSArray(MallCmd.MallItems.Answer.AnotherItems);
        // Avatar entries are read from the AnotherItems array and tool entries from Items, and the
        // ItemType passed alongside tells LoadItem which kind each array holds.
        OptionSetting.ins().shopUI.LoadItem(avatarArray, ItemType.Avatar);

        var toolArray = data.GetSFSArray(MallCmd.MallItems.Answer.Items);
        OptionSetting.ins().shopUI.LoadItem(toolArray, ItemType.Tool);

        ISFSArray chestArray = data.GetSFSArray(MallCmd.MallItems.Answer.Chests);

        // Each chest entry passes its id and remaining amount to the shop UI; with an empty array
        // nothing is updated, but the container is still displayed.
        for (int i = 0; i < chestArray.Size(); i++)
        {
            ISFSObject chestInfo = chestArray.GetSFSObject(i);
            string id = chestInfo.GetUtfString(Property.Id);
            int Amount = chestInfo.GetInt(Property.Amount);
            OptionSetting.ins().shopUI.UpdateChestData(id, Amount);
        }
        OptionSetting.ins().shopUI.DisplayContainer();
    }
    /// <summary>
    /// These flags hold the values from the latest buyMallItem call; if a second purchase is sent
    /// before the first reply arrives, the first reply is handled with the second call's flags.
    /// </summary>
    private bool isSimplify = false;
    private bool isSkipShow = false;
    public void buyMallItem(int type, string id, int amount = 1, string receipt = null, bool isSimplify = false, bool isSkipShow = false)
    {
        this.isSimplify = isSimplify;
        this.isSkipShow = isSkipShow;
        ISFSObject obj = new SFSObject();
        // The cast keeps only the low 8 bits of type, so for example 258 would be sent as 2.
        obj.PutByte(MallCmd.BuyMallItem.Request.ItemType, (byte)type);
        obj.PutUtfString(MallCmd.BuyMallItem.Request.ItemID, id);
        obj.PutInt(MallCmd.BuyMallItem.Request.Amount, amount);
        // The receipt key is added only when a receipt is given; an empty string is still sent as
        // a value.
        if (receipt!=null)
        {
            obj.PutUtfString(MallCmd.BuyMallItem.Request.Receipt, receipt);
        }
        send(MallCmd.BuyMallItem.REQ, MallCmd.BuyMallItem.RES, obj);
    }


    protected void onBuyMallItem(Result rs, ISFSObject resp)
    {    	
        Debug.Log("Buy Mall Item Result = " + rs);
        // The energy UI is notified before the result is checked, so it hears about every purchase
        // reply, whether it succeeded or failed.
        OptionSetting.ins().energyUI.ServerReturn();
        // Each recognised failure code shows its own warning box with only an OK button; a code
        // not listed here falls through to the generic system-error warning.
        switch (rs)
        {
            case Result.PURCHASE_ERROR:
                WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_Pay_Error, WarningUI.ButtonsOption.OkOnly);
                break;
            case Result.POINT_NOT_ENOUGH:
                WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_Gem_Lack, WarningUI.ButtonsOption.OkOnly);
                break;
            case Result.SILVER_NOT_ENOUGH:
                WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_Gold_Lack, WarningUI.ButtonsOption.OkOnly);
                break;
            case Result.AMOUNT_NOT_ENOUGH:
                WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_SoldOut, WarningUI.ButtonsOption.OkOnly);
                break;
            case Result.NOT_FOR_SELL:
                WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_SysNotSold, WarningUI.ButtonsOption.OkOnly);
                break;
            case Result.NOT_HAVE_THIS_SKILL:
                WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_NoSkill, WarningUI.ButtonsOption.OkOnly);
                break;
            case Result.DUPLICATE_EQUIP:
                WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_HaveAvatar, WarningUI.ButtonsOption.OkOnly);
                break;
            case Result.NOT_SHOWING_ITEM:
                WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_NotSold, WarningUI.ButtonsOption.OkOnly);
                break;
            case Result.MALL_TYPE_ERROR:
                WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_ItemType_Error, WarningUI.ButtonsOption.OkOnly);
                break;
            case Result.MALL_END:
                {
                    // The chest-opening UI is initialised as a time chest on every successful
                    // purchase, before any of the reply's optional parts are applied.
                    PlayerManager.ins().uiOpenChest.Init(UIOpenChest.ChestType.TimeChest);
                    //拿到技能~更新資料
                    if (resp.ContainsKey(MallCmd.BuyMallItem.Answer.Skill))
                    {
                        string skillId = resp.GetUtfString(MallCmd.BuyMallItem.Answer.Skill);
                        long endTime = resp.GetLong(MallCmd.BuyMallItem.Answer.SkillTime);
                        // The reply carries no exp: an owned skill keeps its exp, a new one starts at 0.
                        InventorySys.SkillItem ownedSkill = PlayerManager.ins().FindCertainSkill(skillId);
                        PlayerManager.ins().UpdateSkill(skillId, ownedSkill != null ? ownedSkill.exp : 0);
                    }
                    //拿到新造型
                    if (resp.ContainsKey(MallCmd.BuyMallItem.Answer.Avatar))
                    {
                        InventorySys.AvatarItem avatarItem = new InventorySys.AvatarItem(resp.GetSFSObject(MallCmd.BuyMallItem.Answer.Avatar));
                        PlayerManager.ins().AddAvatar(avatarItem);
                    }
                    //拿到新道具
                    if (resp.ContainsKey(MallCmd.BuyMallItem.Answer.Item))
                    {
                        var buyItem = resp.GetSFSObject(MallCmd.BuyMallItem.Answer.Item);
                        long id = buyItem.GetLong(MallCmd.BuyMallItem.BuyItem.ID);
                        int amount = buyItem.GetInt(MallCmd.BuyMallItem.BuyItem.Amount);
                        string type = buyItem.GetUtfString(MallCmd.BuyMallItem.BuyItem.Type);
                        long startTime = buyItem.GetLong(MallCmd.BuyMallItem.BuyItem.Start);
                        int expirePeriod = buyItem.GetInt(MallCmd.BuyMallItem.BuyItem.Period);
                    }
                    //拿到新宝箱奖励
                    if (resp.ContainsKey(MallCmd.BuyMallItem.Answer.Chest))
                    {
                        // The reward is handed to UserProtocol together with the flags stored by
                        // buyMallItem, so whether it is shown simplified or skipped depends on the
                        // purchase call.
                        UserProtocol.GetIns().onGetChestReward(resp.GetSFSObject(MallCmd.BuyMallItem.Answer.Chest), true, isSimplify, isSkipShow);
                    }
                    //扣除点数
                    if (resp.ContainsKey(MallCmd.BuyMallItem.Answer.Point))
                    {
                        // The reply carries the new total rather than the cost: a Point value of
                        // 80 sets UserGem to 80 regardless of its earlier value. Silver below
                        // works the same way.
                        int point = resp.GetInt(MallCmd.BuyMallItem.Answer.Point);
                        PlayerManager.ins().UserGem = point;
                    }
                    //扣除银币
                    if (resp.ContainsKey(MallCmd.BuyMallItem.Answer.Silver))
                    {
                        long silver = resp.GetLong(MallCmd.BuyMallItem.Answer.Silver);
                        PlayerManager.ins().UserGold = silver;
                    }

                    if (resp.ContainsKey(MallCmd.BuyMallItem.Answer.EnergyBuy))
                    {
                        // EnergyBuy is read as a short and becomes the player's current energy
                        // directly.
                        short energy = resp.GetShort(MallCmd.BuyMallItem.Answer.EnergyBuy);
                        PlayerManager.ins().EnergyNow = energy;
                    }
                }
                break;
            default:
                // Reached for any result not matched above, including codes the client does not
                // recognise.
                WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_System_Error, WarningUI.ButtonsOption.OkOnly);
                break;
                
        }
    }
}
