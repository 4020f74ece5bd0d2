/*
 * Client-side buddy and PvF (friend fight) traffic over the Sfs2X client library. Each public
 * request method builds an SFSObject with short keys and calls send with an outgoing command and
 * the reply command it expects. onResponse routes each reply by its command string to a protected
 * handler, which checks the Result, reads the response fields and pushes the data into singletons
 * such as PlayerManager, MenuUI panels, WarningUI and OptionSetting. One instance is stored by
 * create and returned by GetIns, so create must run before GetIns returns anything but null.
 * startPVFWithBuddy stores isGlobal and isRevenge, and onStartPVFWithBuddy reads them later to
 * choose the battle mode.
 */
using UnityEngine;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

public class BuddiesProtocol : BaseProtocol
{
    #region instance

    /// <summary>
    /// Shared instance. It stays null until create runs, and a second create call replaces it.
    /// </summary>
    private static BuddiesProtocol pIns;

    public BuddiesProtocol(ProtocolManager pm) : base (pm)
    {

    }

    public static void create(ProtocolManager pm)
    {
        pIns = new BuddiesProtocol(pm);
    }

    public static BuddiesProtocol GetIns()
    {
        return pIns;
    }

    #endregion

    /// <summary>
    /// Runs the matching handler for every Result, because each handler does its own Result check,
    /// and then returns true. Any command not listed returns false and nothing here runs.
    /// </summary>
    public override bool onResponse(string cmd, Result rs, ISFSObject resp)
    {
        switch (cmd)
        {
            case "gubz2c": onGetUserBuddies(rs, resp); break;

            case "fbz2c"  : onSearchBuddies(rs, resp); break;

            case "ibz2c": onInvitedBuddy(rs, resp); break;
            case "abz2c": onAcceptBuddy(rs, resp); break;
            case "dbz2c": onDeniedBuddy(rs, resp); break;
            case "dlbz2c": onDeleteBuddy(rs, resp); break;
            case "srz2c": onSetRecommender(rs, resp); break;
            case "gbdz2c": onGetBuddyDetailData(rs, resp); break;

            case "chbz2c": onCheckHaveNewBuddy(rs, resp); break;
            
            case "spfbz2c": onStartPVFWithBuddy(rs, resp); break;
            case "epfbz2c": onEndPVFBuddy(rs, resp); break;
            case "srbz2c": onSearchRandomBuddies(rs, resp); break;

            case "grlz2c": onGetRankListData(rs, resp); break;

            case "asbz2c": onAddSFSInvitedBuddy(rs, resp); break;

            case "gppz2c": onGetGlobalPVFPlayers(rs, resp); break;
            case "rplz2c": onRefreshGlobalPVFList(rs, resp); break;

            case "efez2c": onEndPVFEnemy(rs, resp); break;
            case "spez2c": onStartPVFEnemy(rs, resp); break;

            case "brtz2c": onBuyPVFRewardTimes(rs, resp); break;
            default: return false;
        }
        return true;
    }
    #region 取得好友列表
    public void getUserBuddies()
    {
        // The request has no payload. The reply comes back as "gubz2c" and goes to
        // onGetUserBuddies.
        send("gubc2z", "gubz2c", SFSObject.NewInstance());
    }

    protected void onGetUserBuddies(Result rs, ISFSObject resp)
    {
        // A failed reply returns before anything is cleared, so the current friend list and the
        // saved buddies stay as they were.
        if (rs != Result.OK) return;

        // "e" nests three arrays: "p" holds PvF records, "s" holds buddy states and "b" holds the
        // buddies themselves.
        ISFSObject bInfo = resp.GetSFSObject("e");
        var pvfCount = resp.GetInt("f");
        PlayerManager.ins().SetPVFGetRewardCount(pvfCount);

        // The bought reward count is written straight to the PlayerManager field, with no setter
        // call.
        int bpvfRewardCount = resp.GetInt("fa");
        PlayerManager.ins().buyPVFRewardTimes = bpvfRewardCount;
        //PvF紀錄
        Dictionary<int, int[]> dicPvFRecord = new Dictionary<int, int[]>();
        // Each "p" element is a two-item array: item 0 is the user number, and item 1 is an object
        // holding "w" (wins) and "l" (losses). If a user number repeats, the later entry
        // overwrites the earlier one.
        ISFSArray arrPvFRecord = bInfo.GetSFSArray("p");
        for (int i = 0; i < arrPvFRecord.Size(); i++)
        {
            ISFSArray IUserNum_Record = arrPvFRecord.GetSFSArray(i);
            int UserNum = IUserNum_Record.GetInt(0);
            ISFSObject record = IUserNum_Record.GetSFSObject(1);
            int winTimes = record.GetInt("w");
            int loseTimes = record.GetInt("l");

            dicPvFRecord[UserNum] = new int[] { winTimes, loseTimes };
        }
        //State
        Dictionary<int, byte> dicBuddyState = new Dictionary<int, byte>();
        // Each "s" entry maps user number "u" to a byte state "s". This lookup is indexed below
        // for every buddy.
        ISFSArray arrBuddyState = bInfo.GetSFSArray("s");
        for (int i = 0; i < arrBuddyState.Size(); i++)
        {
            ISFSObject userAndState = arrBuddyState.GetSFSObject(i);
            dicBuddyState[userAndState.GetInt("u")] = userAndState.GetByte("s");
        }

        ISFSArray buddiesArr = bInfo.GetSFSArray("b");
        Debug.Log("buddiesArr.Size()" + buddiesArr.Size());

        // The UI list and the saved buddy list are both emptied first and then refilled in the
        // same loop, so afterwards both hold exactly the buddies in this reply.
        MenuUI.ins().panel_Friend.Friend.Clear();
        ClientSaveDataManager cDM = ClientSaveDataManager.getIns();
        cDM.clearBuddies();
        for (int i = 0; i < buddiesArr.Size(); i++)
        {
            ISFSObject buddyInfo = buddiesArr.GetSFSObject(i);
            int buddyUserNum = buddyInfo.GetInt("u");

            cDM.addBuddy(buddyUserNum);

            //PvF紀錄
            int pvfWinTimes = dicPvFRecord.ContainsKey(buddyUserNum) ? dicPvFRecord[buddyUserNum][0] : 0;
            // A buddy with no PvF record gets zeros. For example, user 42 missing from "p" gets 0
            // wins and 0 losses.
            int pvfLoseTimes = dicPvFRecord.ContainsKey(buddyUserNum) ? dicPvFRecord[buddyUserNum][1] : 0;

            // The last argument is false here, while global PvF entries pass true.
            Friend f = new Friend(buddyInfo, dicBuddyState[buddyUserNum], false);
            f.SetPVFRecord(pvfWinTimes, pvfLoseTimes);
            MenuUI.ins().panel_Friend.Friend.FriendAdd(f);

        }
        // The buddy list is saved once, after every addBuddy call in the loop has run.
        cDM.SaveBuddies();

        // The list is redrawn only after all entries have been added.
        MenuUI.ins().panel_Friend.DisplayList();
    }
    #endregion
    #region 搜尋 或 邀請 好友
    //搜尋好友 and 也是 邀請好友的第一個動作
    public void searchBuddiesInfo(string strSearchContent)
    {
        // The typed text goes out twice in one request: converted to a long friend code as "f",
        // and as the raw string under "n".
        long FriendCodeLong = Util.FriendCodeToLong(strSearchContent);

        ISFSObject sendObj = SFSObject.NewInstance();
        sendObj.PutLong("f", FriendCodeLong);
        Util.PutStringToSFObject(sendObj, "n", strSearchContent);
        send("fbc2z", "fbz2c", sendObj);
    }

    protected void onSearchBuddies(Result rs, ISFSObject resp)
    {
        if (rs != Result.OK) return;

        
        ISFSArray innerArray = resp.GetSFSArray("f");
        // The search list is cleared only when the reply is OK, so a failed search leaves the
        // earlier results on screen.
        MenuUI.ins().panel_Friend.Friend.Search.Clear();
        for (int i = 0; i < innerArray.Size(); i++)
        {

            ISFSObject playerInfo = innerArray.GetSFSObject(i);
            Friend f = new Friend(playerInfo, 0, false);
            // SearchFilter decides per user number whether a result is shown. Rejected players are
            // dropped without a message.
            if (MenuUI.ins().panel_Friend.SearchFilter(f.iUserNum))
            {
                MenuUI.ins().panel_Friend.Friend.SearchAdd(f);

                Debug.Log("strChaName"+f.strChaName);
                Debug.Log("find buddy : " + f.strChaName + "(usernum " + f.iUserNum + ")");
            } // if
        } // for


        MenuUI.ins().panel_Friend.DisplayList();
    }



    public void invitedBuddy(int destUserNum)
    {
        ISFSObject sendObj = SFSObject.NewInstance();
        // The target's user number goes under "b", the same key that accept, deny and delete use.
        sendObj.PutInt("b", destUserNum);
        send("ibc2z", "ibz2c", sendObj);
    }

    /// <summary>
    /// Called when onInvitedBuddy.
    /// </summary>
    /// <param name="rs"></param>
    /// <param name="resp"></param>
    protected void onInvitedBuddy(Result rs, ISFSObject resp)
    {
        
        switch (rs)
        {
            case Result.OK:
                // The invited name comes from the panel's current SelectFriend when the reply
                // arrives, not from the response. The selection must therefore still be the
                // invited player at that point.
                var username = MenuUI.ins().panel_Friend.SelectFriend.strChaName;
                var msg = Localization.ins().Get_Text("warn_fri_inv", new string[] {username });
                WarningUI.Ins().TextWarningMessage(msg, 2.5f);
                var T = MenuUI.ins().panel_Friend.friendTab;
                // The invited row is removed only when the Search tab is open. On other tabs the
                // list is left as it is.
                if (T == FriendUI.FriendTab.Search)
                {
                    MenuUI.ins().panel_Friend.SearchRemoveItem();
                }
                break;//好友邀請成功
            // These failure results and the default case do nothing visible.
            case Result.BUDDIES_SIZE_FULL: break;//好友人數已滿
            case Result.NO_THIS_USER: break;//查無本玩家
            case Result.CAN_NOT_SET_SELF://不可邀請自己
                break;
            case Result.ALREADY_FRIENDS://已是好友
                break;
            default:
                break;
        }

    }
    #endregion
    #region 是否接受一個好友
    public void acceptBuddy(int sourceUserNum)
    {
        ISFSObject sendObj = SFSObject.NewInstance();
        sendObj.PutInt("b", sourceUserNum);
        send("abc2z", "abz2c", sendObj);
    }

    /// <summary>
    /// Called when onAcceptBuddy.
    /// </summary>
    /// <param name="rs"></param>
    /// <param name="resp"></param>
    protected void onAcceptBuddy(Result rs, ISFSObject resp)
    {
        switch (rs)
        {
            case Result.BUDDIES_SIZE_FULL://自己好友人數已滿
                break;

            case Result.TARGET_BUDDY_SIZE_FULL://對方好友人數已滿
                break;
            case Result.OK:
                // FriendListRemove takes no user number, so it works on the panel's own state
                // rather than on the number that was sent.
                MenuUI.ins().panel_Friend.FriendListRemove();
                 break;//接受好友成功
            case Result.NOT_GET_INVITED://未得到邀請
                break;
            case Result.ALREADY_FRIENDS://已是好友
                break;


        }
    }
    #endregion
    #region 拒絕一個好友
    public void deniedBuddy(int sourceUserNum)
    {
        ISFSObject sendObj = SFSObject.NewInstance();
        sendObj.PutInt("b", sourceUserNum);
        send("dbc2z", "dbz2c", sendObj);
    }

    /// <summary>
    /// Called when onDeniedBuddy.
    /// </summary>
    /// <param name="rs"></param>
    /// <param name="resp"></param>
    protected void onDeniedBuddy(Result rs, ISFSObject resp)
    {
        // The result is logged before the switch, so every reply, failures included, appears in
        // the log.
        Debug.Log("onDeniedBuddy : " + rs);

        switch (rs)
        {
            case Result.OK:
                // As with accept, the row is removed through the panel's own state, and only on
                // OK.
                MenuUI.ins().panel_Friend.FriendListRemove();
                break;//拒絕成功
            case Result.ALREADY_FRIENDS://已是好友
                break;
            case Result.NOT_GET_INVITED://未得到邀請
                break;
            default:
                break;
        }
    }
    #endregion
    #region 刪除一個好友
    public void deleteBuddy(int userNum)
    {
        ISFSObject sendObj = SFSObject.NewInstance();
        sendObj.PutInt("b", userNum);
        send("dlbc2z", "dlbz2c", sendObj);
    }

    /// <summary>
    /// Called when onDeleteBuddy.
    /// </summary>
    /// <param name="rs"></param>
    /// <param name="resp"></param>
    protected void onDeleteBuddy(Result rs, ISFSObject resp)
    {
        switch (rs)
        {
            case Result.OK:
                // Delete removes the row only on OK. NOT_YOUR_FRIEND and any unlisted result
                // change nothing.
                MenuUI.ins().panel_Friend.FriendListRemove();
                break;//刪除成功
            case Result.NOT_YOUR_FRIEND://對方不是好友
                break;
        }
    }

    #endregion

    #region 設定推薦人

    public void setRecommender(string recommenderFriendCode)
    {
        // The recommender code is converted to a long the same way as a search code and sent under
        // "r".
        long frc = Util.FriendCodeToLong(recommenderFriendCode);

        ISFSObject sendObj = SFSObject.NewInstance();
        sendObj.PutLong("r", frc);
        send("src2z", "srz2c", sendObj);
    }

    protected void onSetRecommender(Result rs, ISFSObject resp)
    {
        Debug.Log("onSetRecommender : " + rs);
        // Each of the four listed results shows its own timed warning. Any other result shows
        // nothing.
        switch (rs)
        {
            case Result.OK:
                WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_Rcm_Complete, 2.5f);//推薦人設定成功
                // The achievement hook runs only after the success message, on OK.
                AchieveManager.ins().SetRecommenderSuccess();
                break;
            case Result.IS_HAVE_RECOMMEND:
                WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_Have_Rcm, 2.5f);//已有推薦人，無法再行設定
                break;
            case Result.CAN_NOT_SET_SELF:
                WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_RcmSelf, 2.5f);//替換人不能是自己
                break;
            case Result.NO_THIS_USER:
                WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_NotFindCode, 2.5f);//查無夥伴代碼
                break;
        }
    }
    #endregion


    #region 取得指定好友的詳細角色資訊

    public void getBuddyDetailData(int userNum)
    {
        ISFSObject sendObj = SFSObject.NewInstance();
        sendObj.PutInt("u", userNum);
        send("gbdc2z", "gbdz2c", sendObj);
    }

    protected void onGetBuddyDetailData(Result rs, ISFSObject resp)
    {
        switch (rs)
        {
            case Result.OK:
                // The "d" object is passed whole to CharInfoUI, which reads the detail fields
                // itself.
                ISFSObject friendData = resp.GetSFSObject("d");
                CharInfoUI.ins().SetFriendData(friendData);
                break;
            case Result.NO_THIS_USER://傳送目標不是本國人
                break;
        }


    }

    #endregion

    #region 是否有好友的通知訊息
    public void checkHaveNewBuddy()
    {
        ISFSObject sendObj = SFSObject.NewInstance();
        send("chbc2z", "chbz2c", sendObj);
    }

    protected void onCheckHaveNewBuddy(Result rs, ISFSObject resp)
    {
        if (rs != Result.OK) return;

        // The "c" flag is passed to the town panel as it is, true or false, for the Buddies tab
        // marker.
        bool bHaveNewBuddyInfo = resp.GetBool("c");

        MenuUI.ins().panel_Town.HaveNewSomething(TownUI.UnderTab.Buddies, bHaveNewBuddyInfo);
    }


    #endregion

    /// <summary>
    /// Both flags are set by startPVFWithBuddy and read by onStartPVFWithBuddy. Each start call
    /// overwrites them, so a reply always sees the flags from the latest call.
    /// </summary>
    public bool isGlobal { get; private set; }
    public bool isRevenge { get; private set; }

    #region 開始與好友PvP
    /// <summary>
    /// With both defaults false, this is a plain buddy fight. The flags are sent as "g" and "r" and
    /// are also kept on this instance.
    /// </summary>
    public void startPVFWithBuddy(int userNum, bool bIsGlobal = false, bool bIsRevenge = false)
    {
        isGlobal = bIsGlobal;
        isRevenge = bIsRevenge;
        ISFSObject sendObj = SFSObject.NewInstance();
        sendObj.PutInt("b", userNum);
        sendObj.PutBool("g", bIsGlobal);
        sendObj.PutBool("r", bIsRevenge);
        send("spfbc2z", "spfbz2c", sendObj);
    }

    protected void onStartPVFWithBuddy(Result rs, ISFSObject resp)
    {
        Debug.Log("Start PvF Result = " + rs);
        switch (rs)
        {
            case Result.OK:
                // The battle log is initialised before the battle loads. The log it gathers is
                // what endPVFWithBuddy later sends under "l".
                BattleLogSystem.GetIns().init();

                // The whole response, together with the stored isGlobal flag, becomes the
                // opponent's Friend data on OptionSetting.
                OptionSetting.ins().friendData = new Friend(resp, isGlobal);
                // isGlobal chooses the mode: true loads PVG and false loads PVF.
                OptionSetting.ins().LoadPVFBattle(isGlobal ? BattleState.PVG : BattleState.PVF);

                break;

            // The failure results here only reach the log line above the switch.
            case Result.PLAYER_NOT_IN_LIST:
                break;
            case Result.NOT_REVENGE_TARGET:
                break;

            case Result.NO_THIS_USER:
                break;
        }
    }
    #endregion

    #region 與好友PvP結束
    /// <summary>
    /// This does not read the stored isGlobal and isRevenge, so the caller must pass the same flags
    /// it used at start. Top-level keys are "u", "g" and "r", and "b" nests the result: "w", "h1"
    /// (own HP), "h2" (enemy HP), "t", "m" and log "l".
    /// </summary>
    public void endPVFWithBuddy(int targetUserNum, bool isWin, int selfHP = 0, int enemyHP = 0, int gameTime = 0, byte winMethod = 0, bool bIsGlobal = false,bool bIsRevenge = false)
    {
        ISFSObject sendObj = SFSObject.NewInstance();
        sendObj.PutInt("u", targetUserNum);
        sendObj.PutBool("g", bIsGlobal);
		sendObj.PutBool("r", bIsRevenge);
		ISFSObject bb = SFSObject.NewInstance();
		bb.PutBool("w", isWin);
        bb.PutInt("h1", selfHP);
        bb.PutInt("h2", enemyHP);
        bb.PutInt("t", gameTime);
        bb.PutByte("m", winMethod);
		// The full battle log is put into the nested result object before it is sent.
		bb.PutSFSObject("l", BattleLogSystem.GetIns().GetAllLog());
        sendObj.PutSFSObject("b", bb);
		send("epfbc2z", "epfbz2c", sendObj);
    }

    /// <summary>
    /// Called when onEndPVFBuddy.
    /// </summary>
    /// <param name="rs"></param>
    /// <param name="resp"></param>
    protected void onEndPVFBuddy(Result rs, ISFSObject resp)
    {
        Debug.Log("End PVF Fight, Result = " + rs);
        // The result panel is looked up before the switch because both the OK path and the other
        // paths use it.
        ResultUI uiResult = GameUI.ins().Panel_Result;
        switch (rs)
        {
            case Result.OK:
                var pvfCount = resp.GetInt("f");
                PlayerManager.ins().SetPVFGetRewardCount(pvfCount);
                // "ss" is read as a short and cast to byte for the score and chest, keeping the
                // low 8 bits. For example, 3 stays 3.
                short stars = resp.GetShort("ss");
                uiResult.Score = (byte)stars;
                //OpenChest
                PlayerManager.ins().uiOpenChest.Init((byte)stars);

                Debug.Log("PlayerManager.ins().FanChestCount update");
                // The chest counter is increased by the uncast short value.
                PlayerManager.ins().FanChestCount += stars;
                Debug.Log("verification battle : star " + stars);
                // "cd" is optional. The chest reward goes through UserProtocol only when the reply
                // contains it.
                if (resp.ContainsKey("cd")) {
                    var cd = resp.GetSFSObject("cd");
                    UserProtocol.GetIns().onGetChestReward(cd, false, false, false);
                    Debug.Log("GetChest !!!!!");
                }
                // OK returns here after ShowPlayerGet(true). Every other result falls through to
                // the ShowPlayerGet() call with no argument after the switch.
                uiResult.ShowPlayerGet(true);
                return;

            case Result.PLAYER_NOT_IN_LIST:
                WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_NotFindActor, 2.5f);
                break;

            case Result.NOT_REVENGE_TARGET:
                break;

            case Result.NO_THIS_USER:
                WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_NoThisUser, 2.5f);
                break;

            default:
             // Unlisted results show a system error. NOT_REVENGE_TARGET shows no warning but still
             // reaches ShowPlayerGet().
             WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_System_Error, 2.5f);

                break;
        }
        uiResult.ShowPlayerGet();
    }
    #endregion

    #region 取得隨機外國人

    public void searchRandomBuddies()
    {
        ISFSObject sendObj = SFSObject.NewInstance();
        // The request has no payload. The reply is handled by onSearchRandomBuddies.
        send("srbc2z", "srbz2c", sendObj);
    }

    protected void onSearchRandomBuddies(Result rs, ISFSObject resp)
    {
        Debug.Log("Search Random Buddies, Result = " + rs);
        if (rs != Result.OK) return;


        // The random players are read from "a", not "f" as in the normal search.
        ISFSArray innerArray = resp.GetSFSArray("a");
        for (int i = 0; i < innerArray.Size(); i++)
        {
            ISFSObject playerInfo = innerArray.GetSFSObject(i);
            Friend f = new Friend(playerInfo, 0, false);
            // The search list is not cleared here, so players who pass the filter are added to
            // whatever the list already holds.
            if (MenuUI.ins().panel_Friend.SearchFilter(f.iUserNum))
            {
                MenuUI.ins().panel_Friend.Friend.SearchAdd(f);
            } // if
        } // for


        MenuUI.ins().panel_Friend.DisplayList();
    }

    #endregion

    #region 取得排行榜資訊

    /// <summary>
    /// The type is sent as "t", and the reply echoes it back.
    /// </summary>
    public void getRankListData(int type)
    {
        ISFSObject sendObj = SFSObject.NewInstance();
        sendObj.PutInt("t", type);
        send("grlc2z", "grlz2c", sendObj);
    }

    protected void onGetRankListData(Result rs, ISFSObject resp)
    {
        Debug.Log("Get Rank List Data, Result = " + rs);
        if (rs != Result.OK) return;

        // The type is read from the reply, not kept from the request, so each RankingData uses the
        // type the server answered.
        int type = resp.GetInt("t");
        ISFSArray innerArray = resp.GetSFSArray("a");

        // The rank panel is emptied before it is refilled, and Display runs after the loop.
        MenuUI.ins().panel_Social.panel_Rank.Clear();
        for (int i = 0; i < innerArray.Size(); i++)
        {
            ISFSObject userInfo = innerArray.GetSFSObject(i);
            RankingData ranking = new RankingData(type, userInfo);
            MenuUI.ins().panel_Social.panel_Rank.AddRanking(ranking);
        }

        MenuUI.ins().panel_Social.panel_Rank.Display();
    }

    #endregion 

    #region 傳送SNS邀請

    public void sendSNSIvite()
    {
        ISFSObject sendObj = SFSObject.NewInstance();
        // The reply command is null. onResponse has no case for a reply to "ssic2z".
        send("ssic2z", null, sendObj);
    }

    #endregion
    #region add sns friend

    public void addSNSInvitedBuddy(string friendCode)
    {
        Debug.Log("??? addSNSInvitedBuddy" + friendCode);
        // The friend code is converted to a long and sent as "f", the same key the search request
        // uses.
        long friendCodeLong = Util.FriendCodeToLong(friendCode);

        ISFSObject sendObj = SFSObject.NewInstance();
        sendObj.PutLong("f", friendCodeLong);
        send("asbc2z", "asbz2c", sendObj);
    }

    /// <summary>
    /// Called when onAddSFSInvitedBuddy.
    /// </summary>
    /// <param name="rs"></param>
    /// <param name="resp"></param>
    protected void onAddSFSInvitedBuddy(Result rs, ISFSObject resp)
    {
        Debug.Log("SNS Invite back : " + rs);
        // Every result shows a timed message, and the default case covers any result not listed.
        switch (rs)
        {
            case Result.OK:
                WarningUI.Ins().TextWarningMessage("成功加為好友", 2.5f);//好友邀請成功
                break;
            case Result.CAN_NOT_SET_SELF://不可邀請自己
                WarningUI.Ins().TextWarningMessage("不可加入自己", 2.5f);
                break;
            case Result.NO_THIS_USER://查無本玩家
                WarningUI.Ins().TextWarningMessage("無此玩家", 2.5f);
                break;
            case Result.BUDDIES_SIZE_FULL://好友人數已滿
                WarningUI.Ins().TextWarningMessage("好友人數已滿", 2.5f);
                break;
            case Result.ALREADY_FRIENDS://已是好友
                WarningUI.Ins().TextWarningMessage("已是好友", 2.5f);
                break;
            default://系統錯誤
                WarningUI.Ins().TextWarningMessage("系統錯誤", 2.5f);
                break;

        }
    }
    #endregion

    #region Global PVF

    /// <summary>
    /// 取得全國PVF資料
    /// </summary>
    public void getGlobalPVFPlayers()
    {
        send("gppc2z", "gppz2c", SFSObject.NewInstance());
    }

    /// <summary>
    /// Called when onGetGlobalPVFPlayers.
    /// </summary>
    /// <param name="rs"></param>
    /// <param name="resp"></param>
    protected void onGetGlobalPVFPlayers(Result rs, ISFSObject resp)
    {
        if (rs != Result.OK) return;

        // "c" is the global PvF refresh count. The refresh button is updated right after it is
        // stored.
        int refreshTimes = resp.GetInt("c");
        PlayerManager.ins().SetGlobalPVFRefreshCount(refreshTimes);
        MenuUI.ins().panel_Friend.pvf_ActionBoard.UpdateRefreshButton();
        // "t" is a millisecond time value, converted through Util into the list clear time shown
        // on the panel.
        long clearMilliTime = resp.GetLong("t");
        System.DateTime clearTime = Util.ConvertToDateTime(clearMilliTime);
        MenuUI.ins().panel_Friend.SetPVFClearTime(clearTime);

        // "b" lists user numbers already challenged. For example, with b=[5,9], player 9 gets
        // state 1 and player 7 gets state 0.
        List<int> pvfChallengeUserNumList = new List<int>(resp.GetIntArray("b"));
        ISFSArray playerArray = resp.GetSFSArray("a");

        // The global list is cleared only on OK and then rebuilt in full.
        MenuUI.ins().panel_Friend.Friend.GlobalPVF.Clear();
        for (int i = 0; i < playerArray.Size(); i++)
        {
            ISFSObject playerInfo = playerArray.GetSFSObject(i);

            int userNum = playerInfo.GetInt("u");
            byte state = (pvfChallengeUserNumList.Contains(userNum)) ? (byte)1 : (byte)0;
            // The last argument is true here, while buddy entries pass false.
            Friend f = new Friend(playerInfo, state, true);
            MenuUI.ins().panel_Friend.Friend.GlobalPVFAdd(f);
        }
        //下一梯次假人
        var dummysIdArr = resp.GetUtfStringArray("e");
        // "e" holds string ids for the dummy entries. They are added after the real players, with
        // the second argument true.
        foreach (var dummyId in dummysIdArr)
        {
            Friend f = new Friend(dummyId);
            MenuUI.ins().panel_Friend.Friend.GlobalPVFAdd(f, true);
        }

        MenuUI.ins().panel_Friend.DisplayList();
        Debug.Log("global pvf refresh times : " + refreshTimes + " , clear time : " + clearTime + " , list size : " + playerArray.Size());
    }

    /// <summary>
    /// 消耗鑽石改變全國PVF名單
    /// </summary>
    public void refreshGlobalPVFList()
    {
        send("rplc2z", "rplz2c", SFSObject.NewInstance());
    }

    /// <summary>
    /// Called when onRefreshGlobalPVFList.
    /// </summary>
    /// <param name="rs"></param>
    /// <param name="resp"></param>
    protected void onRefreshGlobalPVFList(Result rs, ISFSObject resp)
    {
        Debug.Log("Refresh pvf global list : " + rs);
        switch (rs)
        {
            case Result.OK:
                //移除花掉的
                long g = resp.GetLong("s");
                // "s" (long) and "p" (int) are the updated currency totals, passed to UpdateCash
                // in the order (s, p).
                int d = resp.GetInt("p");
                PlayerManager.ins().UpdateCash(g, d);

                // The refresh reply is reused as a full list reply, so it must also carry "c",
                // "t", "b", "a" and "e".
                onGetGlobalPVFPlayers(rs, resp);
                break;
            case Result.REFRESH_TIMES_MAX://刷新次數已達上限
                // These listed failures use box warnings, while the default case uses a timed text
                // warning.
                WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_RefreshTimesIsMax);
                break;
            case Result.POINT_NOT_ENOUGH://鑽石不足
                WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_Gem_Lack);
                break;
            case Result.REFRESH_CDING://刷新冷卻中
                WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_RefreshIsColddown);
                break;
            case Result.SILVER_NOT_ENOUGH://金幣不足
                WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_Gold_Lack);
                break;
            default://系統錯誤
                WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_System_Error, 2.5f);
                break;
        }
    }

    /// <summary>
    /// 開始與外國人PvF
    /// </summary>
    /// <param name="enemyId"></param>
    public void startPVFEnemy(string enemyId)
    {
        ISFSObject sendObj = SFSObject.NewInstance();
        // The enemy id goes under "i" here. endPVFEnemy sends it under "u".
        sendObj.PutUtfString("i", enemyId);
        send("spec2z", "spez2c", sendObj);
    }

    /// <summary>
    /// Called when onStartPVFEnemy.
    /// </summary>
    /// <param name="rs"></param>
    /// <param name="resp"></param>
    protected void onStartPVFEnemy(Result rs, ISFSObject resp)
    {
        switch (rs)
        {
            case Result.OK:
                // As in the buddy start, the log is initialised before the battle loads, for
                // endPVFEnemy to send.
                BattleLogSystem.GetIns().init();

                // Unlike onStartPVFWithBuddy, no Friend data is set on OptionSetting. The mode is
                // always PVGA.
                OptionSetting.ins().LoadPVFBattle(BattleState.PVGA);
                break;

            case Result.NOT_HAVE_PVF_ENEMY://該假人不存在
                WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_NotFindActor, 2.5f);
                break;
            default://系統錯誤
                WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_System_Error, 2.5f);
                break;
        }
    }

    /// <summary>
    /// 與外國人PvF結束
    /// </summary>
    /// <param name="enemyId"></param>
    /// <param name="isWin"></param>
    /// <param name="selfHP"></param>
    /// <param name="enemyHP"></param>
    /// <param name="gameTime"></param>
    /// <param name="winMethod"></param>
    public void endPVFEnemy(string enemyId, bool isWin, int selfHP = 0, int enemyHP = 0, int gameTime = 0, byte winMethod = 0)
    {
        // The payload has the same nested "b" layout as endPVFWithBuddy but no "g" or "r" flags.
        ISFSObject sendObj = SFSObject.NewInstance();
        // The id is sent as a UTF string under "u", while the buddy version puts an int there.
        sendObj.PutUtfString("u", enemyId);
        ISFSObject bb = SFSObject.NewInstance();
        bb.PutBool("w", isWin);
        bb.PutInt("h1", selfHP);
        bb.PutInt("h2", enemyHP);
        bb.PutInt("t", gameTime);
        bb.PutByte("m", winMethod);
        bb.PutSFSObject("l", BattleLogSystem.GetIns().GetAllLog());
        sendObj.PutSFSObject("b", bb);
        send("efec2z", "efez2c", sendObj);
    }

    protected void onEndPVFEnemy(Result rs, ISFSObject resp)
    {
        Debug.Log("End PVF Enemy Fight, Result = " + rs);
        ResultUI uiResult = GameUI.ins().Panel_Result;
        switch (rs)
        {
            case Result.OK:
                var pvfCount = resp.GetInt("f");
                PlayerManager.ins().SetPVFGetRewardCount(pvfCount);
                // The chest is initialised with the TimeChest type instead of a star count, and
                // "ss" is not read here.
                PlayerManager.ins().uiOpenChest.Init(UIOpenChest.ChestType.TimeChest);
                if (resp.ContainsKey("cd")) {
                    var cd = resp.GetSFSObject("cd");
                    UserProtocol.GetIns().onGetChestReward(cd, false, false, false);
                    Debug.Log("GetChest !!!!!");
                }

                // OK returns here after ShowPlayerGet(true). Every other result ends at the
                // no-argument call below.
                uiResult.ShowPlayerGet(true);
                return;

            case Result.NOT_HAVE_PVF_ENEMY://該假人不存在
                WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_NotFindActor, 2.5f);
                break;

            default://系統錯誤
                WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_System_Error, 2.5f);
                break;
        }
        uiResult.ShowPlayerGet();
    }

    #endregion

    #region Buy PVF Reward Times

    /// <summary>
    /// 購買PVF獎勵次數
    /// </summary>
    public void buyPVFRewardTimes()
    {
        send("brtc2z", "brtz2c", SFSObject.NewInstance());
    }

    /// <summary>
    /// Called when onBuyPVFRewardTimes.
    /// </summary>
    /// <param name="rs"></param>
    /// <param name="resp"></param>
    protected void onBuyPVFRewardTimes(Result rs, ISFSObject resp)
    {
        Debug.Log("On Buy PVF Reward Times Result = " + rs);
        // ServerReturn is called before the switch, so the buy panel is told of every reply,
        // whether it succeeded or failed.
        MenuUI.ins().panel_Friend.globalPvFBuyTimes.ServerReturn();
        switch (rs)
        {
            case Result.OK:
                var d = resp.GetInt("p");
                // "p" and "s" are passed to UpdateCash in the order (s, p), as in the list
                // refresh.
                var g = resp.GetLong("s");
                var bpvfRewardCount = resp.GetInt("fa");
                PlayerManager.ins().UpdateCash(g, d);
                PlayerManager.ins().buyPVFRewardTimes = bpvfRewardCount;
                // Both panels are refreshed only after the new bought count has been stored.
                MenuUI.ins().panel_Friend.myself_Board.GetRewardRefresh();
                MenuUI.ins().panel_Friend.globalPvFBuyTimes.UpdateRewardTimes();
                break;

            case Result.POINT_NOT_ENOUGH:
                WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_Gem_Lack, 2.5f);
                break;
            case Result.IS_MAX_REWARD_TIMES:
                // IS_MAX_REWARD_TIMES jumps to default and shows the system error warning.
                goto default;
            case Result.SILVER_NOT_ENOUGH:
                WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_Gold_Lack, 2.5f);
                break;
            default:
                WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_System_Error, 2.5f);
                break;
        }
    }

    #endregion

}
