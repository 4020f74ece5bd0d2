/*
 * Drives a friends panel. Tab buttons call ChangeTab, which switches panels and calls Clear to
 * despawn pooled rows and request that tab's data from BuddiesProtocol. DisplayList spawns one
 * pooled row per entry of the matching FriendManager list. FriendManager holds four lists
 * (friends, requests, search results, global PVF players), filled through FriendAdd, SearchAdd and
 * GlobalPVFAdd. While enabled, the component receives MimicSysTime ticks and, on the Global tab
 * only, counts down the list clear time and refresh cooldown set by SetPVFClearTime. Start must
 * run before SetPVFClearTime, because Start loads the list lifetime and cooldown lengths that the
 * cooldown end is derived from.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using UnityEngine.Networking;
using TMPro;
using DG.Tweening;

public class FriendUI : MonoBehaviour
{
    #region MainBoard
    [Header("標籤")]
    public Transform panel_TabContainer;
    /// <summary>
    /// Index 0 is the unselected tab look and index 1 the selected one, as ChangeTab picks by
    /// isSelect.
    /// </summary>
    public Sprite[] sprite_Tab;

    [Header("PVF板子")]
    public GameObject panel_PVFBoard;
    public GameObject panel_PVF_Refresh;
    public GameObject panel_PVF_FriendInfo;
    public GameObject panel_PVFRule;

    [Header("其他物件")]
    public GameObject prefab_Friend;
    public MySelf_InfoBoard myself_Board;
    [Space(10)]
    public PVF_ActionBoard pvf_ActionBoard;
    [Space(10)]
    public GlobalPVFRefresh globalPvFRefresh;
    public GlobalBuyRewardTimesUI globalPvFBuyTimes;

    public GameObject panel_SearchBar;
    public InputField ipt_Search;

    public GameObject panel_Friend;
    public Transform Obj_FriendContainer;
    public GameObject panel_FriendAction;
    public GameObject panel_PVFAction;
    public Text txt_PVFClearTime;
    public Sprite sprite_NormalBanner;
    public Sprite sprite_SpecialBanner;
    [Header("好友請求")]
    public GameObject img_HasRequest;
    public GameObject panel_Request;
    public GameObject panel_RequestBoard;
    public Button btn_RequestBg;
    public Text txt_RequestTitle;
    public Transform obj_RequestContainer;
    #endregion

    [HideInInspector]
    public FriendManager Friend = new FriendManager();

    [HideInInspector]
    public Friend SelectFriend;

    public enum FriendTab
    {
        None = 0,
        Friend = 1,
        Request = 2,
        Search = 3,
        Global = 5,
        Social = 6,
    }
    [HideInInspector]
    public FriendTab friendTab;

    // PVF
    DateTime dt_PVFClearTime;
    DateTime dt_PVFRefreshCD;

    [HideInInspector]
    public bool IsPvGColddown
    {
        get
        {
            return (MimicSysTime.ins().GetSysDate() <= dt_PVFRefreshCD);
        }
    }

    private void OnEnable()
    {
        // Paired with the unsubscribe in OnDisable, so the singleton's event does not keep calling
        // this component while it is disabled.
        MimicSysTime.ins().OnTimeUpdate += OnTimeUpdate;
    }

    // Use this for initialization
    void Start()
    {
        // Seeds Unity's global random with a GUID hash, so the positions chosen by GlobalPVFAdd's
        // random insert differ between runs.
        UnityEngine.Random.InitState(Guid.NewGuid().GetHashCode());

        // 取得PVF清單及搜尋列表刷新時間
        pvf_ActionBoard.listExistTime = int.Parse(TableManager.ins().
            get_Server_Ref_Data("pvf_list_being_time")["value"]);

        pvf_ActionBoard.refreshCD = int.Parse(TableManager.ins().
            get_Server_Ref_Data("pvf_search_cd")["value"]);

        // Child i is wired to the (i + 1)-th FriendTab value (after None; the values skip 4), so
        // the order of the children must follow the FriendTab order.
        for (int i = 0; i < panel_TabContainer.childCount; i++)
        {
            this.AddListener(panel_TabContainer.GetChild(i).
                GetComponent<Button>(), (int)TabOfChild(i));
        }

        // Sets the request board height to the computed height of the social background, so
        // ShowFriendRequest can start the board exactly its own height below its resting place.
        panel_RequestBoard.GetComponent<RectTransform>().sizeDelta =
                    new Vector2(panel_RequestBoard.GetComponent<RectTransform>().sizeDelta.x,
                    ParentHeight(MenuUI.ins().panel_Social.obj_Bg.GetComponent<RectTransform>()));
    }

    private void OnDisable()
    {
        MimicSysTime.ins().OnTimeUpdate -= OnTimeUpdate;
    }

    /// <summary>
    /// Enum.GetValues returns members sorted by value, so the +1 skips None. This limits the
    /// container to five children; a sixth index runs past the array and throws.
    /// </summary>
    private static FriendTab TabOfChild(int i)
    {
        return (FriendTab)Enum.GetValues(typeof(FriendTab)).GetValue(i + 1);
    }

    /// <summary>
    /// The index is captured as this method's parameter, so each button keeps the value it was
    /// wired with.
    /// </summary>
    private void AddListener(Button btn, int index)
    {
        btn.onClick.AddListener(() =>
        {
            ChangeTab(index);
        });
    }

    /// <summary>
    /// If the parent's vertical anchors coincide, the parent's sizeDelta.y is its height; otherwise
    /// the parent's height is computed recursively. The result is parentHeight times the anchor
    /// span, plus anchoredPosition.y and sizeDelta.y. Example: parent 1920, anchors 0 to 1,
    /// sizeDelta.y -100, position y 50 gives 1920 - 100 + 50 = 1870.
    /// </summary>
    float ParentHeight(RectTransform rect)
    {
        RectTransform Parent = rect.transform.parent.GetComponent<RectTransform>();
        if (Parent.anchorMin.y == Parent.anchorMax.y)
        {
            return (Parent.sizeDelta.y * (rect.anchorMax.y - rect.anchorMin.y)) +
                            (rect.anchoredPosition3D.y + rect.sizeDelta.y);
        }
        else
        {
            return (ParentHeight(Parent) *
                            (rect.anchorMax.y - rect.anchorMin.y)) +
                            (rect.anchoredPosition3D.y + rect.sizeDelta.y);
        }
    }

    #region Tab Interface
    [EnumAction(typeof(FriendTab))]
    public void ChangeTab(int Index)
    {
        friendTab = (FriendTab)Index;

        // The Request tab keeps the current tab highlight, because requests appear on the overlay
        // board instead of a tab page.
        if (friendTab != FriendTab.Request)
        {

            for (int i = 0; i < panel_TabContainer.childCount; i++)
            {
                bool isSelect = TabOfChild(i) == friendTab;
                panel_TabContainer.GetChild(i).GetComponent<Image>().sprite =
                                                sprite_Tab[isSelect ? 1 : 0];
                panel_TabContainer.GetChild(i).Find("Text").GetComponent<Text>().color =
                                        isSelect ? Color.white : Color.black;
            }
        }

        panel_PVFBoard.SetActive(friendTab == FriendTab.Friend ||
                                friendTab == FriendTab.Request ||
                                friendTab == FriendTab.Global);

        panel_FriendAction.SetActive(friendTab == FriendTab.Friend ||
                                    friendTab == FriendTab.Request);
        panel_PVFAction.SetActive(friendTab == FriendTab.Global);

        panel_SearchBar.SetActive(friendTab == FriendTab.Search);

        panel_Friend.gameObject.SetActive(friendTab == FriendTab.Friend ||
                                          friendTab == FriendTab.Request ||
                                          friendTab == FriendTab.Search ||
                                          friendTab == FriendTab.Social ||
                                          friendTab == FriendTab.Global);

        // Only the tabs that show the PVF board refresh the player's own info row.
        if (friendTab == FriendTab.Friend ||
            friendTab == FriendTab.Request ||
            friendTab == FriendTab.Global)
        {
            myself_Board.Refresh();
        }

        // Always asks for fresh data, so re-entering the same tab also refetches.
        Clear(true);
    }

    /// <summary>
    /// Despawns every row of the shared "Friend" pool, including request rows, and scrolls the
    /// container back to the top. For Friend and Request, Friend.Clear empties all four lists, not
    /// only friends. isCallData matters only on Global, where false empties the list without asking
    /// for new players.
    /// </summary>
    private void Clear(bool isCallData = true)
    {
        PoolManager.Pools["Friend"].DespawnAll();
        Obj_FriendContainer.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        switch (friendTab)
        {
            case FriendTab.Friend:
            case FriendTab.Request:
                Friend.Clear();
                BuddiesProtocol.GetIns().getUserBuddies();
                break;
            case FriendTab.Search:
                Friend.Search.Clear();
                ipt_Search.text = null;
                BuddiesProtocol.GetIns().searchRandomBuddies();
                break;
            case FriendTab.Social:
                break;
            case FriendTab.Global:
                Friend.GlobalPVF.Clear();
                if (isCallData)
                {
                    BuddiesProtocol.GetIns().getGlobalPVFPlayers();
                }
                break;
        }
    }
    #endregion

    Color TabSelect(bool TF)
    {
        return TF ? new Color(1, .25f, 1) : Color.white;
    }

    #region Button_Fuction
    public void OnTimeUpdate(DateTime dt)
    {
        // Only the Global tab uses ticks; on every other tab this does nothing.
        switch (friendTab)
        {
            case FriendTab.Global:
                TimeSpan clearTS = dt_PVFClearTime.Subtract(dt);

                // Past the clear time the countdown clamps to zero instead of going negative.
                if (clearTS.TotalSeconds < 0)
                {
                    clearTS = TimeSpan.Zero;
                }

                // Shows the minute and second components, zero-padded to two digits. For example,
                // 125 seconds left reads 02 and 05.
                txt_PVFClearTime.text = Localization.ins().Get_Text("pvfclearcolddown")
                                        + " : " + (clearTS.Minutes).ToString("00") +
                                        Localization.ins().Get_Text("minute") +
                                        clearTS.Seconds.ToString("00") +
                                        Localization.ins().Get_Text("second");

                // Once the time is up, Clear(false) empties the list, so Count drops to 0 and this
                // fires once per expiry instead of every tick.
                if ((clearTS == TimeSpan.Zero) && (Friend.GlobalPVF.Count > 0))
                {
                    Clear(false);
                }

                if (IsPvGColddown)
                {
                    TimeSpan refreshTS = dt_PVFRefreshCD.Subtract(dt);
                    int value = (int)refreshTS.TotalSeconds;
                    if (value < 0)
                    {
                        value = 0;
                    }
                    switch (pvf_ActionBoard.refreshType)
                    {
                        case PVF_ActionBoard.RefreshType.Free:
                            // Fill is the fraction of the cooldown left. With refreshCD 60 and 30
                            // seconds remaining, fill is 0.5; at 0 the overlay hides.
                            pvf_ActionBoard.img_FreeColddown.fillAmount = ((float)value / pvf_ActionBoard.refreshCD);
                            if (value == 0)
                            {
                                pvf_ActionBoard.img_FreeColddown.gameObject.SetActive(false);
                            }
                            break;
                        case PVF_ActionBoard.RefreshType.Paid:
                            pvf_ActionBoard.img_PayColddown.fillAmount = ((float)value / pvf_ActionBoard.refreshCD);
                            if (value == 0)
                            {
                                pvf_ActionBoard.img_PayColddown.gameObject.SetActive(false);
                            }
                            break;
                    }
                }

                break;
            default:
                break;
        }
    }

    public void SetPVFClearTime(DateTime dt)
    {
        dt_PVFClearTime = dt;
        // The cooldown ends refreshCD seconds after the moment listExistTime seconds before the
        // clear time. With listExistTime 1800 and refreshCD 300, it ends 1500 seconds before the
        // clear time.
        dt_PVFRefreshCD = dt.AddSeconds(-pvf_ActionBoard.listExistTime + pvf_ActionBoard.refreshCD);
        // The overlay shown depends on refreshType, so UpdateRefreshButton should have set it
        // beforehand.
        bool isInCD = IsPvGColddown;
        switch (pvf_ActionBoard.refreshType)
        {
            case PVF_ActionBoard.RefreshType.Free:
                pvf_ActionBoard.img_FreeColddown.gameObject.SetActive(isInCD);
                break;
            case PVF_ActionBoard.RefreshType.Paid:
                pvf_ActionBoard.img_PayColddown.gameObject.SetActive(isInCD);
                break;
        }
    }

    public void Refresh()
    {
        // Re-enters the current tab, which redraws the tab state and re-requests its data through
        // Clear.
        ChangeTab((int)friendTab);
    }

    public void GlobalRefresh()
    {
        // During the cooldown only a warning shows. After it, refreshes below the free quota go
        // straight to the server, and later ones open the paid refresh popup.
        if (IsPvGColddown)
        {
            WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_PvFRefreshCD, 2.5f);
        }
        else
        {
            if (PlayerManager.ins().PVF_RefreshCount <
                int.Parse(TableManager.ins().get_Server_Ref_Data("pvf_free_search")["value"]))
            {
                BuddiesProtocol.GetIns().refreshGlobalPVFList();
            }
            else
            {
                globalPvFRefresh.gameObject.SetActive(true);
                //-- 立即更新按鈕在Prefab設定
            }
        }
    }

    public void Search()
    {
        // Old rows and results are dropped before querying; the input text is sent as it is, empty
        // or not.
        PoolManager.Pools["Friend"].DespawnAll();
        Friend.Search.Clear();

        Debug.Log("SearchFriend " + ipt_Search.text);
        BuddiesProtocol.GetIns().searchBuddiesInfo(ipt_Search.text);
    }

    public void Recommend()
    {
        PoolManager.Pools["Friend"].DespawnAll();
        Friend.Search.Clear();

        Debug.Log("On Click Recommend Button!");
        BuddiesProtocol.GetIns().searchRandomBuddies();
    }

    public void ShareFriendFC()
    {
        // The shared text is the "friendshare" web URL with the player's friend code as the fid
        // query value. sendSNSIvite is called before ShareToApp gets the text.
        ShareToApp shareToApp = new ShareToApp();
        string message = string.Empty;
        message = WebSettings.GetWebUrl("friendshare") +
                        "?fid=" + PlayerManager.ins().FriendCode;
        BuddiesProtocol.GetIns().sendSNSIvite();
        shareToApp.ShareText(PlayerManager.ins().CharName, message);
    }



    public void DisplayList()
    {
        // Despawning first means repeated calls never stack duplicate rows.
        PoolManager.Pools["Friend"].DespawnAll();

        switch (friendTab)
        {
            case FriendTab.Friend:
            case FriendTab.Request:
                // Counts friends scoring strictly above the player, giving a zero-based rank in
                // which ties place the player ahead. Scores 900, 700, 500 against 800 give 1.
                int MyRanking = Friend.MyFriend.Where(a => a.iScore > PlayerManager.ins().PVPScore).ToList().Count;
                myself_Board.RankingRefresh(MyRanking);

                OnlineCountRefresh();
                // Sorts by score, highest first.
                Friend.MyFriend.Sort((a, b) => -a.iScore.CompareTo(b.iScore));

                for (int i = 0; i < Friend.MyFriend.Count; i++)
                {
                    FriendObject obj = PoolManager.Pools["Friend"].
                        Spawn(prefab_Friend, Obj_FriendContainer).GetComponent<FriendObject>();
                    // Leaves a gap for the player's own place. With 900, 700, 500 and the player
                    // at 800, iSorting becomes 0, 2, 3, and 1 is the player's.
                    Friend.MyFriend[i].iSorting = i + (Friend.MyFriend[i].iScore > PlayerManager.ins().PVPScore ? 0 : 1);
                    obj.LoadContent(Friend.MyFriend[i], FriendTab.Friend);
                    // Pooled objects can come back at any sibling position, so the order is forced
                    // to match the list.
                    obj.transform.SetSiblingIndex(i);
                }

                myself_Board.GetRewardRefresh();

                // A pending scroll offset is tweened to over 0.5 seconds, then cleared so it
                // applies once.
                if (OptionSetting.ins().needToLoadSocial)
                {
                    Obj_FriendContainer.GetComponent<RectTransform>().DOAnchorPos3D(new Vector3(0, OptionSetting.ins().objectHeight, 0), 0.5f);
                    OptionSetting.ins().needToLoadSocial = false;
                    OptionSetting.ins().objectHeight = 0;
                }

                // The request badge follows the request list even on the Friend tab.
                img_HasRequest.SetActive(Friend.Request.Count > 0);
                if (friendTab == FriendTab.Request)
                {
                    txt_RequestTitle.text = Localization.ins().Get_Text("friendrequest") +
                        " (" + Friend.Request.Count + ")";
                    for (int i = 0; i < Friend.Request.Count; i++)
                    {
                        // Request rows come from the same pool, so the DespawnAll at the top of
                        // this method also removes them.
                        FriendObject obj = PoolManager.Pools["Friend"].
                            Spawn(prefab_Friend, obj_RequestContainer).GetComponent<FriendObject>();
                        obj.LoadContent(Friend.Request[i], FriendTab.Request);
                    }
                }

                break;
            case FriendTab.Search:

                for (int i = 0; i < Friend.Search.Count; i++)
                {
                    FriendObject obj = PoolManager.Pools["Friend"].
                        Spawn(prefab_Friend, Obj_FriendContainer).GetComponent<FriendObject>();
                    obj.LoadContent(Friend.Search[i], FriendTab.Search);
                    obj.transform.SetSiblingIndex(i);
                }

                break;

            case FriendTab.Global:

                for (int i = 0; i < Friend.GlobalPVF.Count; i++)
                {
                    FriendObject obj = PoolManager.Pools["Friend"].
                        Spawn(prefab_Friend, Obj_FriendContainer).GetComponent<FriendObject>();
                    obj.LoadContent(Friend.GlobalPVF[i], FriendTab.Global);
                    obj.transform.SetSiblingIndex(i);
                }

                if (OptionSetting.ins().needToLoadSocial)
                {
                    // In the PVGA battle state the scroll is skipped, but the pending flag is
                    // still cleared below.
                    if (OptionSetting.ins().battleState != BattleState.PVGA)
                    {
                        Obj_FriendContainer.GetComponent<RectTransform>().DOAnchorPos3D(new Vector3(0, OptionSetting.ins().objectHeight, 0), 0.5f).OnComplete(() => {
                            // After the tween, scroll inertia is stopped on the ScrollRect
                            // expected on the container's grandparent.
                            Obj_FriendContainer.parent.parent.GetComponent<ScrollRect>().velocity = Vector2.zero;
                        });
                    }

                    OptionSetting.ins().needToLoadSocial = false;
                    OptionSetting.ins().objectHeight = 0;
                }
                break;
        }
    }

    private void OnlineCountRefresh()
    {
        // Shows the label, then on the next line online friends over total, such as "3 / 10".
        myself_Board.txt_FriendCount.text = Localization.ins().Get_Text("onlinefri") + "\n" +
         +OnlineCount() + " / " + Friend.MyFriend.Count;
    }

    private int OnlineCount()
    {
        int count = 0;
        for (int i = 0; i < Friend.MyFriend.Count; i++)
        {
            if (Friend.MyFriend[i].bIsOnline)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Returns false for the player's own number or anyone already in the friend list, and true
    /// otherwise.
    /// </summary>
    public bool SearchFilter(int UserNum)
    {
        if (UserNum == PlayerManager.ins().UserNum)
        {
            return false;
        }

        // This early return gives the same result the loop would give on an empty list.
        if (Friend.MyFriend.Count == 0)
        {
            return true;
        }

        for (int i = 0; i < Friend.MyFriend.Count; i++)
        {
            if (UserNum == Friend.MyFriend[i].iUserNum)
            {
                return false;
            }
        }

        return true;
    }

    public void FriendListRemove()
    {
        // Removes locally, then Clear resets the lists and re-requests data for the current tab
        // before the list is redrawn.
        Friend.Remove(friendTab, SelectFriend);

        //--- 移除後重新要求好友清單
        Clear();
        DisplayList();
    }

    public void SearchRemoveItem()
    {
        // Search results are redrawn from the local list without asking the server again.
        Friend.Remove(friendTab, SelectFriend);
        PoolManager.Pools["Friend"].DespawnAll();
        DisplayList();
    }

    public void ShowPVFRule()
    {
        panel_PVFRule.gameObject.SetActive(true);
    }

    public void ShowFriendRequest()
    {
        RectTransform rectPanel = panel_RequestBoard.GetComponent<RectTransform>();
        // Places the board exactly its own height below its resting position before it slides up.
        rectPanel.anchoredPosition3D = new Vector3(0, -rectPanel.sizeDelta.y, 0);

        // Sets the tab directly instead of calling ChangeTab, so tab visuals and panels stay as
        // they are.
        friendTab = FriendTab.Request;

        panel_Request.SetActive(true);
        btn_RequestBg.enabled = true;
        rectPanel.DOAnchorPos3D(new Vector3(0, 0, 0), 0.5f);
        // With the tab set to Request, Clear empties the lists and asks for the buddy list.
        Clear();
    }

    public void CloseFirendRequest()
    {
        float time = 0.5f;
        RectTransform rectPanel = panel_RequestBoard.GetComponent<RectTransform>();
        // The background button stops taking clicks as soon as closing starts.
        btn_RequestBg.enabled = false;
        rectPanel.DOPause();
        // Duration scales with the distance left. Height 800 and current y -200 give 0.5 × 600 /
        // 800 = 0.375 seconds.
        time = 0.5f * ((rectPanel.sizeDelta.y + rectPanel.anchoredPosition3D.y) / rectPanel.sizeDelta.y);
        rectPanel.DOAnchorPos3D(new Vector3(0, -rectPanel.sizeDelta.y, 0), time).
            OnComplete(() =>
            {
                panel_Request.SetActive(false);
                // The tab goes back to Friend only after the slide finishes, again without calling
                // ChangeTab.
                friendTab = FriendTab.Friend;
            });
    }
    #endregion

    #region Class
    [System.Serializable]
    public class MySelf_InfoBoard
    {
        //排名
        public GameObject panel_Ranking;
        public Image img_Pos;
        public TMP_Text txt_Pos;

        //秘笈資訊
        public Image img_SellItem;
        public Text txt_SellPrice;
        public Image img_Currency;

        //基本資訊
        public Image img_RankBg;
        public Image img_Rank;
        public Image img_Profile;
        public Text txt_Name;

        //剩餘領取獎勵次數
        public Text txt_ReceivedCount;

        public Text txt_FriendCount;

        /// <summary>
        /// Hides the ranking and sale visuals, then loads the rank color and icon from the rank
        /// table entry for the player's rank id.
        /// </summary>
        public void Refresh()
        {
            img_Pos.gameObject.SetActive(false);
            txt_Pos.text = string.Empty;

            img_SellItem.gameObject.SetActive(false);
            txt_SellPrice.gameObject.SetActive(false);
            img_Currency.gameObject.SetActive(false);

            string id = PlayerManager.ins().UserRankId.ToString();
            img_RankBg.color = FriendObject.CodeToColor(TableManager.ins().get_Rank_Data(id)["background_color"]);
            img_Rank.sprite = SpriteManager.ins().LoadRankIcon(TableManager.ins().get_Rank_Data(id)["icon_id"]);
            img_Profile.sprite = SpriteManager.ins().LoadProfileIcon(0);
            txt_Name.text = PlayerManager.ins().CharName;

            GetRewardRefresh();
        }

        public void GetRewardRefresh()
        {
            // The cap is the server base count plus purchased times: a base of 3 and 2 bought show
            // "x / 5".
            int refreshCount = int.Parse(TableManager.ins().get_Server_Ref_Data("pvf_number_of_prizes")["value"]) + PlayerManager.ins().buyPVFRewardTimes;
            txt_ReceivedCount.text = PlayerManager.ins().PVF_GetRewardCount + " / " + refreshCount;
        }

        public void RankingRefresh(int Num)
        {
            // Num is zero-based. A position badge shows only while a sprite exists for it: with 3
            // sprites, positions 0 to 2 get one, while the text always shows Num + 1.
            img_Pos.gameObject.SetActive(Num < MenuUI.ins().panel_Social.sprite_Pos.Length);
            if (Num < MenuUI.ins().panel_Social.sprite_Pos.Length)
            {
                img_Pos.sprite = MenuUI.ins().panel_Social.sprite_Pos[Num];
            }
            txt_Pos.text = (Num + 1).ToString();
        }
    }

    [System.Serializable]
    public class PVF_ActionBoard
    {
        public Text txt_ClearColddown;

        [Header("Free")]
        public GameObject panel_FreeRefresh;
        public Button btn_FreeRefresh;
        public TMP_Text txt_FreeCount;
        public Image img_FreeColddown;

        [Header("Paid")]
        public GameObject panel_PayRefresh;
        public Button btn_PayRefresh;
        public Text txt_Price;
        public Image img_Currency;
        public Image img_PayColddown;
        public GameObject panel_SoldShield;

        [Header("Buy Reward Times")]
        public GameObject panel_BuyRewardTimes;

        [Space(10)]
        public GameObject panel_Buy;

        /// <summary>
        /// Set by UpdateRefreshButton and read by SetPVFClearTime and OnTimeUpdate to pick the
        /// cooldown overlay.
        /// </summary>
        [HideInInspector]
        public RefreshType refreshType;
        [HideInInspector]
        public int listExistTime;
        /// <summary>
        /// Although serialized, this is overwritten from server data in Start.
        /// </summary>
        public int refreshCD;

        public enum RefreshType : byte
        {
            Free,
            Paid,
            Sold
        }

        public void UpdateRefreshButton()
        {
            int refreshCount = PlayerManager.ins().PVF_RefreshCount;
            int freeTimes = int.Parse(TableManager.ins().get_Server_Ref_Data("pvf_free_search")["value"]);
            int paidTimes = int.Parse(TableManager.ins().get_Server_Ref_Data("pvf_pay_search_number")["value"]);

            // With 3 free and 5 paid refreshes, counts 0 to 2 are Free, 3 to 7 are Paid and 8 or
            // more are Sold.
            if (refreshCount < freeTimes)
            {
                refreshType = RefreshType.Free;
            }
            else if (refreshCount < (freeTimes + paidTimes))
            {
                refreshType = RefreshType.Paid;
            }
            else
            {
                refreshType = RefreshType.Sold;
            }

            panel_FreeRefresh.SetActive(refreshType == RefreshType.Free);
            // Paid and Sold share the paid panel; Sold is covered by panel_SoldShield.
            panel_PayRefresh.SetActive(!(refreshType == RefreshType.Free));

            switch (refreshType)
            {
                case RefreshType.Free:
                    btn_FreeRefresh.gameObject.SetActive(true);
                    txt_FreeCount.gameObject.SetActive(false);
                    break;
                default:
                    btn_PayRefresh.gameObject.SetActive(true);
                    // Currency 1 uses the gem icon and 2 the gold icon; any other value leaves the
                    // sprite unchanged.
                    switch (int.Parse(TableManager.ins().get_Server_Ref_Data("pvf_pay_search_currency")["value"]))
                    {
                        case 1:
                            img_Currency.sprite = SpriteManager.ins().LoadGemIcon("ruby_mall_00");
                            break;
                        case 2:
                            img_Currency.sprite = SpriteManager.ins().LoadGoldIcon("gold_mall_00");
                            break;
                    }
                    txt_Price.text = TableManager.ins().get_Server_Ref_Data("pvf_pay_search_cost")["value"];

                    panel_SoldShield.SetActive(refreshType == RefreshType.Sold);
                    break;
            }
        }
    }

    /// <summary>
    /// Each FriendTab with data maps to one list here; the lists are never null, because the
    /// constructor creates them all.
    /// </summary>
    public class FriendManager
    {
        public List<Friend> MyFriend;
        public List<Friend> Request;
        public List<Friend> Search;
        public List<Friend> GlobalPVF;

        public FriendManager()
        {
            MyFriend = new List<Friend>();
            Request = new List<Friend>();
            Search = new List<Friend>();
            GlobalPVF = new List<Friend>();
        }

        public void Clear()
        {
            MyFriend.Clear();
            Request.Clear();
            Search.Clear();
            GlobalPVF.Clear();
        }

        public void FriendAdd(Friend friend)
        {
            // Only bState 1 counts as an accepted friend; every other state goes to the request
            // list.
            if (friend.bState == 1)
            {
                MyFriend.Add(friend);
            }
            else
            {
                Request.Add(friend);
            }
        }

        public void SearchAdd(Friend friend)
        {
            Search.Add(friend);
        }

        public void GlobalPVFAdd(Friend friend, bool isRandomInsert = false)
        {
            if (!isRandomInsert)
            {
                GlobalPVF.Add(friend);
            }
            else
            {
                // Picks a slot from 0 to Count. With 4 entries there are 5 slots, so a random
                // value of 0.5 gives 5 × 0.5 = 2.5, which truncates to index 2.
                int randomNumber = (int)(((float)GlobalPVF.Count + 1) * UnityEngine.Random.value);
                GlobalPVF.Insert(randomNumber, friend);
            }
        }

        public void Remove(FriendTab Tab, Friend friend)
        {
            // None and Social change nothing. List.Remove drops only the first matching entry and
            // does nothing if the entry is absent.
            switch (Tab)
            {
                case FriendTab.Friend:
                    MyFriend.Remove(friend);
                    break;
                case FriendTab.Request:
                    Request.Remove(friend);
                    break;
                case FriendTab.Search:
                    Search.Remove(friend);
                    break;
                case FriendTab.Global:
                    GlobalPVF.Remove(friend);
                    break;
            }
        }
    }
    #endregion
}
