/*
 * Runs the ranked-competition screen. On enable it subscribes to clock, energy and bonus events,
 * requests the player's competition status when the stored data day differs from today, and shows
 * a shield with a spinning loader until OnGetTraditionalData records today's day. The player's
 * ChallengeRank (0 means none) and the state number from TC_Time then choose between the
 * registration panel, the challenge panel or neither. OnTimeUpdate runs on each clock tick to
 * refresh the header countdown, the registration deadlines, the challenge board sprite and the
 * notice shown before the competition closes. Rank rows come from TableManager as string
 * dictionaries that are parsed where they are used, and DOTween slides the panels away before the
 * match scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;


/// <summary>
/// Holds this screen's state: the day its data was last received, the registration rank waiting for
/// server confirmation, and the current notice. Inspector references must all be assigned, because
/// the methods dereference them without null checks.
/// </summary>
public class TraditionalUI : MonoBehaviour
{
    #region 物件與變數

    /// <summary>
    /// Header widgets. txt_RankTitle is set by OnGetTraditionalData, txt_Timer by OnTimeUpdate, and
    /// panel_Energy and panel_Gold are toggled so that only one of the two shows at a time.
    /// </summary>
    [Header("上排")]
    public RectTransform panel_TopBanner;
    public Text txt_RankTitle;
    public Text txt_Timer;
    public GameObject panel_Energy;
    public Text txt_Energy;
    public GameObject panel_Gold;
    public Text txt_Gold;
    #region [報名]
    [Header("報名")]
    public GameObject panel_Register;
    /// <summary>
    /// Index 0 is the board used when the condition is unmet or registration has closed, and index
    /// 1 is used when the player qualifies, so the array needs at least two entries.
    /// </summary>
    public Sprite[] sprite_RegisterInfo;
    /// <summary>
    /// OnTimeUpdate loops over indices 0 and 1 without checking, so this array needs at least two
    /// elements.
    /// </summary>
    public RegisterButtonClass[] registerInfo;
    #endregion
    #region [挑戰資訊]
    [Header("挑戰資訊")]
    public GameObject panel_Fight;
    /// <summary>
    /// Index 0 is used outside match time and index 1 during it (see SetIsDuringTheGame).
    /// </summary>
    public Sprite[] sprite_FightInfo;
    public ChallengeButtonClass fightInfo;
    public RectTransform obj_Grades;
    public TraditionalRankingUI panel_RankingUI;
    /// <summary>
    /// Groups the challenge board's widgets with the rank demands taken from the table and the
    /// player's record from the server. SetRecord must run before SetRankInfo, because SetRankInfo
    /// ends by building the progress text from the stored record.
    /// </summary>
    [System.Serializable]
    public class ChallengeButtonClass
    {
        public Button btn_Main;
        public Image img_Board;
        public RectTransform img_Paper;
        public Text txt_Rank;
        public Text txt_CostEnergy;
        public TMP_Text txt_Progress;
        public Button btn_Rule;

        /// <summary>欲挑戰位階</summary>
        public int rankID { get; private set; }
        /// <summary>位階名額上限</summary>
        public int Seats { get; private set; }
        /// <summary>現在比賽進行中</summary>
        public bool IsDuringTheGame { get; private set; }
        /// <summary>對戰消耗體力</summary>
        public int EnergyCost { get; private set; }

        /// <summary>已贏局數</summary>
        public int CountWin { get; private set; }
        /// <summary>已輸局數</summary>
        public int CountLose { get; private set; }
        /// <summary>歷史最高連勝</summary>
        public int CountWinContinue { get; private set; }
        /// <summary>目前連勝局數</summary>
        public int CurrentWinContinue { get; private set; }

        /// <summary>挑戰條件_需贏局數</summary>
        public int DemandWin { get; private set; }
        /// <summary>挑戰條件_需連贏局數</summary>
        public int DemandWinContinue { get; private set; }
        /// <summary>挑戰條件_需執對局數</summary>
        public int DemandCount { get; private set; }
        /// <summary>挑戰條件_需贏局機率%</summary>
        public float DemandWinRate { get; private set; }

        /// <summary>
        /// Looks up the RectTransform on every access; nothing is cached.
        /// </summary>
        public RectTransform RectTransform { get { return btn_Main.gameObject.GetComponent<RectTransform>(); } }

        /// <summary>設定資訊</summary>
        public void SetRankInfo(int rank, int seats, int cost, int demandCount, int demandWin, int demandWinContinue, float demandWinRate)
        {
            // Demand values are stored first because SetInfo, called at the end, reads them to
            // decide which lines to show.
            this.rankID = rank;
            EnergyCost = cost;
            DemandCount = demandCount;
            DemandWin = demandWin;
            DemandWinContinue = demandWinContinue;
            DemandWinRate = demandWinRate;

            //位階名稱
            txt_Rank.text = Localization.ins().Get_Text("name_rank_" + rank);
            //數量
            this.Seats = seats;
            // A seat count of zero or less adds nothing to the title, so ranks without a limit
            // show only their name.
            if (Seats > 0)
                txt_Rank.text += " " + Seats + Localization.ins().Get_Text("seats");

            txt_CostEnergy.text = EnergyCost.ToString();

            // Rebuilds the progress text, using whatever record SetRecord last stored.
            SetInfo();
        }


        /// <summary>更新表單資訊</summary>
        void SetInfo()
        {
            // Builds two blocks. The first lists the current record, showing only the lines whose
            // demand is active (greater than zero). The second lists each demand, with a met one
            // wrapped in "#4 … #" and an unmet one with the current value wrapped in "#2 … #";
            // StringProcess turns these markers into the final text.
            string content = string.Empty;
            bool condit = true;

            // The total games line is always shown, because the minimum-games demand below is
            // checked even when DemandCount is 0.
            content += Localization.ins().Get_Text("cumulativecount") + " : " + (CountWin + CountLose) + "\n";
            if(DemandWin > 0)
                content += Localization.ins().Get_Text("cumulativewin") + " : " + CountWin + "\n";
            if(DemandWinRate > 0f)
            {
                int tempCount = CountWin + CountLose;
                // Avoids dividing by zero when no game has been played, so the rate is 0/1 = 0
                // rather than NaN. Example: 3 wins and 1 loss give 0.75, printed as "75.00%".
                if (tempCount == 0)
                    tempCount = 1;
                float tempPer = (float)CountWin / (float)tempCount;
                content += Localization.ins().Get_Text("cumulativewincontinue") + " : " + tempPer.ToString("#0.00%") + "\n";
            }
               
            if(DemandWinContinue > 0)
                content += Localization.ins().Get_Text("currencywinrate") + " : " + CurrentWinContinue + "\n";

            content += "\n" + Localization.ins().Get_Text("pvt_demandtitle") + "\n";
            // With DemandCount 0 this is always met, since the total is never negative.
            condit = (CountWin + CountLose) >= DemandCount;
            if(condit)
                content += "#4 " + Localization.ins().Get_Text("minimumdemandcount") + " : " + DemandCount + " / " + DemandCount + "#\n";
            else
                content += Localization.ins().Get_Text("minimumdemandcount") + " : #2 " + (CountWin + CountLose) + "# / " + DemandCount + "\n";
            
            if(DemandWin > 0)
            {
                condit = CountWin >= DemandWin;
                if (condit)
                    content += "#4 " + Localization.ins().Get_Text("windemand") + " : " + DemandWin + " / " + DemandWin + "#\n";
                else
                    content += Localization.ins().Get_Text("windemand") + " : #2 " + CountWin + "# / " + DemandWin + "\n";
            }
            if(DemandWinRate > 0f)
            {
                // Same zero-game guard as above, so 0 games compare as a 0 rate against
                // DemandWinRate.
                int tempCount = CountWin + CountLose;
                if (tempCount == 0)
                    tempCount = 1;
                float tempPer = (float)CountWin / (float)tempCount;
                condit = tempPer >= DemandWinRate;
                if (condit)
                    content += "#4 " + Localization.ins().Get_Text("winratedemand") + " : " + DemandWinRate.ToString("#0.00%") + " / " + DemandWinRate.ToString("#0.00%") + "#\n";
                else
                    content += Localization.ins().Get_Text("winratedemand") + " : #2 " + tempPer.ToString("#0.00%") + "# / " + DemandWinRate.ToString("#0.00%") + "\n";
            }
            if(DemandWinContinue > 0)
            {
                // Checks the best streak in history, not the current one shown in the first block,
                // so a streak that has since been broken still counts.
                condit = CountWinContinue >= DemandWinContinue;
                if (condit)
                    content += "#4 " + Localization.ins().Get_Text("wincontinuedemand") + " : " + DemandWinContinue + " / " + DemandWinContinue + "#\n";
                else
                    content += Localization.ins().Get_Text("wincontinuedemand") + " : #2 " + CountWinContinue + "# / " + DemandWinContinue + "\n";
            }
            txt_Progress.text = Localization.ins().StringProcess(content);
            // Switching the fitter on resizes the text box to the new content.
            txt_Progress.GetComponent<ContentSizeFitter>().enabled = true;
        }

        /// <summary>
        /// Only records the flag. The board sprite is changed by the outer SetIsDuringTheGame,
        /// which calls this.
        /// </summary>
        public void SetIsDuringTheGame(bool isDuring)
        {
            this.IsDuringTheGame = isDuring;
        }

        /// <summary>
        /// Stores the server record without redrawing. Callers rely on FightInfoReset, through
        /// SetRankInfo, to show it.
        /// </summary>
        public void SetRecord(int countWin, int countLose, int countWinContinue, int currentWinContinue)
        {
            this.CountWin = countWin;
            this.CountLose = countLose;
            this.CountWinContinue = countWinContinue;
            this.CurrentWinContinue = currentWinContinue;
        }


        /// <summary>確認條件是否完成</summary>
        public bool IsCompleteCondition()
        {
            // Same zero-game guard as SetInfo. Demands left at 0 pass by themselves, because the
            // counts are never negative.
            int tempCount = CountWin + CountLose;
            if (tempCount == 0)
                tempCount = 1;
            float tempPer = (float)CountWin / (float)tempCount;
            return (((CountWin + CountLose) >= DemandCount) && (CountWin >= DemandWin)
                && (CountWinContinue >= DemandWinContinue) && (tempPer >= DemandWinRate));
        }
    }
    #endregion
    #region [其他]
    /// <summary>
    /// Miscellaneous widgets. The remind banner and challenge button slide together in
    /// FightOptionClear, and the other panels also move in MatchingClearScene.
    /// </summary>
    [Header("其他")]
    /// <summary>提示訊息</summary>
    public RectTransform img_Remind;
    public Text txt_Remind;
    /// <summary>獎金</summary>
    public RectTransform panel_Bonus;
    public Text txt_Bonus;
    /// <summary>目前位階圖示</summary>
    public Image img_Rank;
    /// <summary>下排板面</summary>
    public RectTransform panel_Ground;
    /// <summary>遮罩</summary>
    public GameObject panel_Shield;
    /// <summary>圓圓的讀取圖</summary>
    public Transform trs_LoadingCircle;
    /// <summary>對話窗</summary>
    public TraditionalDialogueUI panel_Dialog;
    #region [競技場公告]
    /// <summary>競技場公告</summary>
    public GameObject panel_CompetitionNotice;
    /// <summary>競技場公告訊息</summary>
    public Text txt_CompetitionNotice;
    #endregion
    #endregion
    #region [位階升級規則說明]
    /// <summary>
    /// Rule dialog widgets. The two size fitters are switched on by OpenRankUpRule and off again by
    /// CloseRuleUpRule.
    /// </summary>
    [Header("位階升級規則說明 ")]
    public GameObject panel_RankRule;
    public Text txt_RankRule_Content;
    public ContentSizeFitter sizeFitter_RankRule;

    public TMP_Text txt_RankUpRule_Title;
    public TMP_Text txt_RankUpRule_Content;

    public TMP_Text txt_RankUpReward_Title;
    public ContentSizeFitter sizeFitter_RankUpReward;
    public Transform panel_RankUpReward;
    /// <summary>
    /// Copied under panel_RankUpReward when more reward rows are needed than the panel has
    /// children. It must contain children named img_Item, txt_Name and txt_Value.
    /// </summary>
    public GameObject prefab_RewardDetails;
    #endregion

    /// <summary>取得資料後當日期</summary>
    byte getDataDay;
    #endregion

    /// <summary>競賽時間管理器</summary>
    public TraditionalCompetitionTime TC_Time;

    /// <summary>關門前訊息</summary>
    TraditionalCompetitionNotice TC_Notice = new TraditionalCompetitionNotice(0);


    /// <summary>
    /// Subscribes first and then calls each handler once, so the UI is filled straight away instead
    /// of waiting for the next event.
    /// </summary>
    void OnEnable()
    {
        MimicSysTime.ins().OnTimeUpdate += this.OnTimeUpdate;
        PlayerManager.ins().OnEnergyUpdate += this.OnEnergyUpdate;
        PlayerManager.ins().OnBonusUpdate += this.OnBonusUpdate;

        OnTimeUpdate(MimicSysTime.ins().GetSysDate());
        OnEnergyUpdate(PlayerManager.ins().EnergyNow);
        OnBonusUpdate(PlayerManager.ins().UserBonus);

        // Asks the server again only when the data is from another day. On the same day the
        // coroutine below finds the day already matching and opens the panels at once.
        if ((byte)MimicSysTime.ins().GetSysDate().Day != getDataDay)
        {
            FightOptionClear(true, isPassAnim: true);
            img_Rank.sprite = SpriteManager.ins().LoadRankIcon(PlayerManager.ins().UserRankId);
            RankGameProtocol.GetIns().getUserRankGameStatus();
        }
        // Runs on this component, so Unity stops it if the GameObject is deactivated; the next
        // OnEnable starts it again.
        StartCoroutine(WaitingServerDataReturn());
    }
    /// <summary>
    /// Removes exactly the handlers added in OnEnable, so repeated enables do not stack duplicate
    /// callbacks.
    /// </summary>
    void OnDisable()
    {
        MimicSysTime.ins().OnTimeUpdate -= this.OnTimeUpdate;
        PlayerManager.ins().OnEnergyUpdate -= this.OnEnergyUpdate;
        PlayerManager.ins().OnBonusUpdate -= this.OnBonusUpdate;
    }

    #region 封包接收管理
    /// <summary>
    /// Server callback with the player's record and a notice message ID. Setting getDataDay here is
    /// what lets WaitingServerDataReturn leave its loading loop.
    /// </summary>
    public void OnGetTraditionalData(int win, int lose, int winContinue, int currentWinContinue, int msgID)
    {
        getDataDay = (byte)MimicSysTime.ins().GetSysDate().Day;

        Dictionary<string, string> rankData = TableManager.ins().get_Rank_Data(PlayerManager.ins().UserRankId.ToString());

        // The title text depends on the week number. Weeks other than 1 and 2 leave txt_RankTitle
        // unchanged.
        switch (PlayerManager.ins().RankGameWeek)
        {
            case 1:
                if (PlayerManager.ins().UserRankId == 10)
                {
                    string competitionType = "competition_defense";
                    // A challenge rank that is set and differs from the user's own rank chooses
                    // the rematch title instead of the defense one.
                    if (PlayerManager.ins().ChallengeRank > 0 && PlayerManager.ins().ChallengeRank != PlayerManager.ins().UserRankId)
                        competitionType = "competition_rematch";
                    txt_RankTitle.text = Localization.ins().Get_Text(competitionType);
                }
                else
                    txt_RankTitle.text = Localization.ins().Get_Text("competition_preliminary");
                break;
            case 2:
                // In week 2, a rank whose table row has defend_game "0" keeps the preliminary
                // title, except for rank 10, which always uses defense or rematch.
                if (rankData["defend_game"] == "0" && PlayerManager.ins().UserRankId != 10)
                    txt_RankTitle.text = Localization.ins().Get_Text("competition_preliminary");
                else
                {
                    string competitionType = "competition_defense";
                    if (PlayerManager.ins().ChallengeRank > 0 && PlayerManager.ins().ChallengeRank != PlayerManager.ins().UserRankId)
                        competitionType = "competition_rematch";
                    txt_RankTitle.text = Localization.ins().Get_Text(competitionType);
                }
                break;
        }

        // Only stores the record. It reaches the board when FightInfoReset calls SetRankInfo from
        // the coroutine.
        fightInfo.SetRecord(win, lose, winContinue, currentWinContinue);
        // Replaces the notice, which recomputes its end time from the table for this message ID.
        TC_Notice = new TraditionalCompetitionNotice(msgID);
    }

    /// <summary>等待從MatchingRedirector跳轉過來的接收封包運作傳送</summary>
    IEnumerator WaitingServerDataReturn()
    {
        // Blocks input and spins the loader until the server reply has set getDataDay to today's
        // day.
        panel_Shield.SetActive(true);
        while (getDataDay != MimicSysTime.ins().GetSysDate().Day)
        {
            // Turns 300 degrees per second about the negative z axis, scaled by frame time so the
            // speed does not depend on frame rate.
            trs_LoadingCircle.Rotate(Vector3.back * 300f * Time.deltaTime);
            yield return null;
        }
        panel_Shield.SetActive(false);

        // State 0 leaves both panels as they were. Any positive state decides between registration
        // and challenge.
        if (TC_Time.CompetitionState() > 0)
        {
            panel_Energy.SetActive(true);
            panel_Gold.SetActive(false);
            // No challenge rank means the player is not registered, so the challenge button slides
            // out. Registration opens only when TC_Time reports the register window and not a
            // transition period.
            if (PlayerManager.ins().ChallengeRank == 0)
            {
                FightOptionClear(false);
                if (!TC_Time.IsTransitionPeriod() && TC_Time.IsDuringTheRegister())
                {
                    panel_Energy.SetActive(false);
                    panel_Gold.SetActive(true);
                    // While registering, gold replaces energy in the header, because entry is paid
                    // with gold (participation_fee).
                    txt_Gold.text = Util.NumberFractile(PlayerManager.ins().UserGold);
                    OpenTraditionRule();
                    RegisterInit();
                    panel_Register.SetActive(true);
                    panel_Fight.SetActive(false);
                }
            }
            else
            {
                // Both panels are hidden first, and the challenge button is placed on screen
                // without animation before deciding whether the fight panel opens.
                panel_Register.SetActive(false);
                panel_Fight.SetActive(false);
                FightOptionClear(false, isPassAnim: true);
                OnEnergyUpdate(PlayerManager.ins().EnergyNow);

                Dictionary<string, string> rankData = TableManager.ins().get_Rank_Data(PlayerManager.ins().ChallengeRank.ToString());
                // The fight panel stays hidden only when the rank has no defense game and the
                // player already holds that rank, because then there is nothing to play.
                if (rankData["defend_game"] != "0" || PlayerManager.ins().UserRankId != PlayerManager.ins().ChallengeRank)
                {
                    FightInfoReset();
                    panel_Fight.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Called each clock tick with the mimic system time. It picks the header text from the
    /// competition state and whether a challenge rank is set, then updates registration, the
    /// challenge board and the notice in that order.
    /// </summary>
    void OnTimeUpdate(System.DateTime dt)
    {
        string state = string.Empty;

        switch (TC_Time.CompetitionState())
        {
            case 0:
                state = Localization.ins().Get_Text("competition_closed");
                break;
            case 1:
                if (PlayerManager.ins().ChallengeRank != 0)
                {
                    // Counts down to the start time. Only registered players see a countdown;
                    // others see "open register" unless a transition period is running.
                    System.TimeSpan tempSpan = TC_Time.StartTime - MimicSysTime.ins().GetSysDate();
                    state = Localization.ins().Get_Text("gamestartcountdown") + "\n" + GetTime(tempSpan);
                }
                else
                {
                    state = (!TC_Time.IsTransitionPeriod()) ? Localization.ins().Get_Text("openregister") : Localization.ins().Get_Text("competition_closed");
                }
                break;
            case 2:
                if (PlayerManager.ins().ChallengeRank != 0)
                {
                    // During the competition, registered players count down to EndTime.
                    System.TimeSpan tempSpan = TC_Time.EndTime() - MimicSysTime.ins().GetSysDate();
                    state = Localization.ins().Get_Text("competitionremaintime") + "\n" + GetTime(tempSpan);
                }
                else
                {
                    state = (!TC_Time.IsTransitionPeriod()) ? Localization.ins().Get_Text("openregister") : Localization.ins().Get_Text("competition_closed");
                }
                break;
            case 3:
                if (PlayerManager.ins().ChallengeRank != 0)
                {
                    if (!TC_Time.IsTransitionPeriod())
                    {
                        Dictionary<string, string> challengeRankData = TableManager.ins().get_Rank_Data(PlayerManager.ins().ChallengeRank.ToString());
                        // Like the fight panel check in WaitingServerDataReturn: a player
                        // defending a rank that has no defense game sees "closed" instead of a
                        // countdown.
                        if (challengeRankData["defend_game"] == "0" && PlayerManager.ins().UserRankId == PlayerManager.ins().ChallengeRank)
                            state = Localization.ins().Get_Text("competition_closed");
                        else
                        {
                            System.TimeSpan tempSpan = TC_Time.EndTime() - MimicSysTime.ins().GetSysDate();
                            state = Localization.ins().Get_Text("competitionremaintime") + "\n" + GetTime(tempSpan);
                        }
                    }
                    else
                        state = Localization.ins().Get_Text("competition_closed");
                }
                else
                    state = Localization.ins().Get_Text("competition_closed");
                break;
            case 4:
                if (PlayerManager.ins().ChallengeRank != 0)
                {
                    if (!TC_Time.IsTransitionPeriod())
                    {
                        Dictionary<string, string> challengeRankData = TableManager.ins().get_Rank_Data(PlayerManager.ins().ChallengeRank.ToString());
                        if (challengeRankData["defend_game"] != "0")
                        {
                            // In state 4, only ranks with a defense game count down to SettleTime.
                            System.TimeSpan tempSpan = TC_Time.SettleTime - MimicSysTime.ins().GetSysDate();
                            state = Localization.ins().Get_Text("competitionsettletime") + "\n" + GetTime(tempSpan);
                        }
                        else
                            state = Localization.ins().Get_Text("competition_closed");
                    }
                    else
                        state = Localization.ins().Get_Text("competition_closed");
                }
                else
                    state = Localization.ins().Get_Text("competition_closed");
                break;
        }
        txt_Timer.text = state;

        // Refreshes both registration boards. The panel closes once neither visible board has time
        // left.
        if (panel_Register.activeInHierarchy)
        {
            bool remain = false;
            for (int i = 0; i < 2; i++)
            {
                if (registerInfo[i].img_Board.gameObject.activeInHierarchy)
                {
                    // Shows the remaining time at one unit of precision. For example, 2 h 5 min
                    // gives "2 hour:05 minute" and 40 s gives "40 second". An expired board
                    // switches to sprite 0 and the "ended" text.
                    System.TimeSpan span = registerInfo[i].RegisterEndTime - dt;
                    if (span > System.TimeSpan.Zero)
                    {
                        remain = true;
                        registerInfo[i].txt_RemainTime.text = Localization.ins().Get_Text("registerremaintime") + " : ";
                        if (span.Days >= 1)
                            registerInfo[i].txt_RemainTime.text += span.Days + Localization.ins().Get_Text("day");
                        else if (span.Hours >= 1)
                            registerInfo[i].txt_RemainTime.text += span.Hours + Localization.ins().Get_Text("hour") + ":" + span.Minutes.ToString("00") + Localization.ins().Get_Text("minute");
                        else if (span.Minutes >= 1)
                            registerInfo[i].txt_RemainTime.text += span.Minutes + Localization.ins().Get_Text("minute") + ":" + span.Seconds.ToString("00") + Localization.ins().Get_Text("second");
                        else
                            registerInfo[i].txt_RemainTime.text += span.Seconds + Localization.ins().Get_Text("second");
                    }
                    else
                    {
                        registerInfo[i].img_Board.sprite = sprite_RegisterInfo[0];
                        registerInfo[i].txt_RemainTime.text = Localization.ins().Get_Text("registerhasend");
                    }
                }
            }
            if (!remain)
                panel_Register.SetActive(false);
        }

        if (panel_Fight.activeInHierarchy)
        {
            // jumpRank is computed but the switch below does not use it.
            int jumpRank = PlayerManager.ins().ChallengeRank - PlayerManager.ins().UserRankId;
            switch (TC_Time.CompetitionState())
            {
                case 0:
                    if (panel_Fight.activeInHierarchy)
                        panel_Fight.gameObject.SetActive(false);
                    break;
                // Only writes when the flag changes, so the sprite is not reassigned on every
                // tick. States 2 and 3 mark the match time, and 1 and 4 are outside it.
                case 1:
                    if (fightInfo.IsDuringTheGame)
                        SetIsDuringTheGame(false);
                    break;
                case 2:
                case 3:
                    if (!fightInfo.IsDuringTheGame)
                        SetIsDuringTheGame(true);
                    break;
                case 4:
                    if (fightInfo.IsDuringTheGame)
                        SetIsDuringTheGame(false);
                    break;
            }
        }
        // A notice is shown only while its end time has not passed and its table row allows
        // display. A hidden notice still keeps the panel closed.
        if (TC_Notice.IsValidityPeriod(dt))
        {
            if (TC_Notice.IsVisible)
            {
                if (!panel_CompetitionNotice.activeInHierarchy)
                    panel_CompetitionNotice.SetActive(true);
                txt_CompetitionNotice.text = TC_Notice.GetNotice(dt);
            }
            else
            {
                if (panel_CompetitionNotice.activeInHierarchy)
                    panel_CompetitionNotice.SetActive(false);
                txt_CompetitionNotice.text = null;
            }
        }
        else
        {
            // After the notice has expired, each tick in states 0 or 1 asks the server for status
            // again. A new message ID then comes back through OnGetTraditionalData.
            if (panel_CompetitionNotice.activeInHierarchy)
                panel_CompetitionNotice.SetActive(false);
            txt_CompetitionNotice.text = null;
            if (TC_Time.CompetitionState() < 2)
                RankGameProtocol.GetIns().getUserRankGameStatus();
        }
    }
    
    /// <summary>
    /// Formats a span with its two largest non-zero units, padding the smaller one to two digits.
    /// For example, 1 day 3 hours gives "1day03hour" and 4 min 7 s gives "4minute07second". A
    /// negative span falls through to a negative seconds value.
    /// </summary>
    string GetTime(System.TimeSpan span)
    {
        string timeStr = string.Empty;
        if (span.Days > 0)
            timeStr = span.Days + Localization.ins().Get_Text("day") + span.Hours.ToString("00") + Localization.ins().Get_Text("hour");
        else if (span.Hours > 0)
            timeStr = span.Hours + Localization.ins().Get_Text("hour") + span.Minutes.ToString("00") + Localization.ins().Get_Text("minute");
        else if (span.Minutes > 0)
            timeStr = span.Minutes + Localization.ins().Get_Text("minute") + span.Seconds.ToString("00") + Localization.ins().Get_Text("second");
        else
            timeStr = span.Seconds + Localization.ins().Get_Text("second");
        return timeStr;
    }

    /// <summary>
    /// Shows current and maximum energy, for example "12 / 30".
    /// </summary>
    void OnEnergyUpdate(short energy)
    {
        txt_Energy.text = energy + " / " + PlayerManager.ins().EnergyMax;
    }

    /// <summary>
    /// Uses the shared number formatter so the bonus matches other currency displays.
    /// </summary>
    void OnBonusUpdate(long bonus)
    {
        txt_Bonus.text = Util.NumberFractile(bonus);
    }
    #endregion


    #region 位階報名
    /// <summary>
    /// Holds one registration board's widgets together with the rank it offers, the fee, whether
    /// the player qualifies and the registration deadline. RegisterReset fills all of these
    /// together.
    /// </summary>
    [System.Serializable]
    public class RegisterButtonClass
    {
        public Image img_Board;
        public TMP_Text txt_Title;
        public Button btn_Rule;
        public Text txt_BasicCondition;
        public Text txt_Price;
        public TMP_Text txt_RemainTime;
        public Button btn_Main;


        /// <summary>欲挑戰位階</summary>
        public int RankID { get; private set; }
        /// <summary>位階遊戲幣</summary>
        public int Price { get; private set; }
        /// <summary>是否達成報名條件</summary>
        public bool IsReachCondition { get; private set; }
        /// <summary>位階報名截止時間</summary>
        public System.DateTime RegisterEndTime { get; private set; }

        public void SetRankInfo(int rank, int seats, string annotation, int price)
        {
            this.RankID = rank;

            txt_Title.text = Localization.ins().Get_Text("name_rank_" + rank);
            // The separator here is four spaces, unlike the single space on the challenge board.
            if (seats > 0)
                txt_Title.text += "    " + seats + Localization.ins().Get_Text("seats");
            txt_BasicCondition.text = annotation;
            Price = price;
            txt_Price.text = Price.ToString();
        }

        public void SetReachCondition(bool isReach)
        {
            IsReachCondition = isReach;
        }

        /// <summary>
        /// Read by OnTimeUpdate for the countdown and by OnRegister to refuse late entry.
        /// </summary>
        public void SetRegisterEndTim(System.DateTime dt)
        {
            RegisterEndTime = dt;
        }
    }

    /// <summary>轉為已報名</summary>
    public void OnRegister(int index, int rank)
    {
        // After the deadline a click only opens the rank's rule dialog. Before it, a qualified
        // player gets a confirmation, and an unqualified one gets a checklist of demands.
        if (MimicSysTime.ins().GetSysDate() <= registerInfo[index].RegisterEndTime)
        {
            if (registerInfo[index].IsReachCondition)
            {
                WarningUI.Ins().BoxWarningMessage(Localization.ins().Get_Text("checkregisterpvt",
                    registerInfo[index].Price.ToString(), Localization.ins().Get_Text("name_rank_" + registerInfo[index].RankID)),
                    WarningUI.ButtonsOption.OkCancel, false, 0, null);
                // Adds a handler to WarningUI's confirm event each time this branch runs. On
                // confirm the chosen rank is kept in tempChallengeRank, so RegisterSuccess can
                // apply it when the server accepts.
                WarningUI.Ins().OnClickConfirm += () =>
                {
                    tempChallengeRank = registerInfo[index].RankID;
                    RankGameProtocol.GetIns().registerRankGame(tempChallengeRank);
                };
            }
            else
            {
                Dictionary<string, string> up_data = TableManager.ins().get_Rank_Data(rank.ToString());
                // The three arrays line up by index: key suffix, the player's value and the table
                // demand. They must keep the same order and length.
                string[] level_text = new string[] { "lv", "score", "skillamount", "wins", "recentwinrate" };
                float[] user_status = new float[]
                {
                PlayerManager.ins().CharLevel,                                      //角色等級
                PlayerManager.ins().PVPScore,                                       //積分
                PlayerManager.ins().skills.Count,                                   //已學技能數量
                PlayerManager.ins().PVP_Win,                                        //勝場
                PlayerManager.ins().RecentWinRate                                   //近十場勝率
                };
                string[] up_demand = new string[] {
                up_data["lv"],                                                  //角色等級
                up_data["score"],                                               //積分
                up_data["skill_amount"],                                        //已學技能數量
                up_data["wins"],                                                //勝場
                up_data["probability"]                                          //近十場勝率
                };

                string completion = Localization.ins().Get_Text("pvt_conditionlack_firstcontent") + "\n";
                for (int i = 0; i < level_text.Length; i++)
                {
                    // Compares each demand as a float, so integer demands such as "10" and the
                    // rate "0.6" share one comparison.
                    bool isComplete = user_status[i] >= float.Parse(up_demand[i]);
                    // Every line except the last is numbered and followed by a blank line, and
                    // unmet lines are wrapped in "#2 … #". The last item, the win rate, is shown
                    // as a whole percent, so "0.6" becomes "60%".
                    completion += ((i + 1) != level_text.Length) ? ((!isComplete ? "#2 " : string.Empty) + (i + 1) + "." + Localization.ins().Get_Text("pvt_conditionlack_" + level_text[i], up_demand[i]) + ((!isComplete) ? "#" : string.Empty) + "\n\n"
                        ) : ((!isComplete ? "#2 " : string.Empty) + (i + 1) + "." + Localization.ins().Get_Text("pvt_conditionlack_" + level_text[i], float.Parse(up_demand[i]).ToString("#0%")) + ((!isComplete) ? "#" : string.Empty));
                }
                panel_Dialog.Show(Localization.ins().Get_Text("pvt_conditionlack_title"), Localization.ins().StringProcess(completion));
            }
        }
        else
        {
            OpenRankUpRule(rank);
        }
    }

    /// <summary>報名成功</summary>
    public void RegisterSuccess()
    {
        PlayerManager.ins().ChallengeRank = tempChallengeRank;
        panel_Register.SetActive(false);
        panel_Fight.SetActive(true);
        panel_Energy.SetActive(true);
        panel_Gold.SetActive(false);
        // Snaps the button off screen and then slides it back in, so the new challenge board
        // enters with an animation.
        FightOptionClear(true, isPassAnim: true);
        FightOptionClear(false, false);
        FightInfoReset();
    }


    /// <summary>報名初始化</summary>
    void RegisterInit()
    {
        int counter = PlayerManager.ins().UserRankId;
        Dictionary<string, string> rankData = TableManager.ins().get_Rank_Data(PlayerManager.ins().UserRankId.ToString());
        if(rankData["defend_game"] == "1" && rankData["jump_rank"] == "2" && PlayerManager.ins().RankGameWeek == 1)
        {
            RegisterReset(0, counter + 2);
            RegisterReset(1, counter + 1);
        }
        else
        {
            if (rankData["defend_game"] == "0")
                counter += 1;
            else if (PlayerManager.ins().RankGameWeek == 2)
                counter += 0;
            else
                counter += int.Parse(rankData["jump_rank"]);

            RegisterReset(0, counter);
            RegisterReset(1, 0);
        }
    }

    /// <summary>報名時重置欄位</summary>
    void RegisterReset(int index, int rank)
    {
        // A rank of 0 means the slot is unused, so its board is hidden and OnTimeUpdate skips it.
        if (rank != 0)
        {
            Dictionary<string, string> rankData = TableManager.ins().get_Rank_Data(rank.ToString());
            int seats = int.Parse(rankData["number_limit"]);
            string promo = Localization.ins().Get_Text("upgradebasiccondition_title") + " :\n";
            if (rankData["defend_game"] == "0")
            {
                promo += Localization.ins().Get_Text("upgradebasiccondition_novice", rankData["preliminary_wins"]);
            }
            else
            {
                // Picks the wording from the preliminary demands. For example, wins 3 and streak 3
                // use the streak text, wins 5 and streak 3 use the wins-and-streak text, and
                // streak 0 uses the wins-only text.
                if (int.Parse(rankData["preliminary_continuous"]) > 0 && int.Parse(rankData["preliminary_wins"]) == int.Parse(rankData["preliminary_continuous"]))
                    promo += Localization.ins().Get_Text("upgradebasiccondition_winstreak", rankData["preliminary_continuous"]);
                else if (int.Parse(rankData["preliminary_continuous"]) > 0)
                    promo += Localization.ins().Get_Text("upgradebasiccondition_winandstreak", rankData["preliminary_wins"], rankData["preliminary_continuous"]);
                else
                    promo += Localization.ins().Get_Text("upgradebasiccondition_win", rankData["preliminary_wins"]);
            }

            int registerPrice = int.Parse(rankData["participation_fee"]);


            registerInfo[index].img_Board.gameObject.SetActive(true);
            registerInfo[index].SetRankInfo(rank, seats, promo, registerPrice);
            registerInfo[index].SetReachCondition(isReachCondition(rank));
            // The deadline comes from TC_Time, using ChallengeJump minus the slot index, so the
            // two slots can close at different times.
            registerInfo[index].SetRegisterEndTim(TC_Time.RegisterEndTime(TC_Time.ChallengeJump - index));
            registerInfo[index].img_Board.sprite = sprite_RegisterInfo[(!registerInfo[index].IsReachCondition) ? 0 : 1];
            // Listeners are cleared before being added because RegisterInit runs on every enable
            // that opens registration. Without this, one click would register several times.
            registerInfo[index].btn_Main.onClick.RemoveAllListeners();
            registerInfo[index].btn_Main.onClick.AddListener(() => { OnRegister(index, rank); });
            registerInfo[index].btn_Rule.onClick.RemoveAllListeners();
            registerInfo[index].btn_Rule.onClick.AddListener(() => { OpenRankUpRule(rank); });
        }
        else
        {
            registerInfo[index].img_Board.gameObject.SetActive(false);
        }
    }

    /// <summary>確認是否滿足報名條件</summary>
    bool isReachCondition(int rank)
    {
        bool isFinish = true;
        Dictionary<string, string> up_data = TableManager.ins().get_Rank_Data(rank.ToString());
        int matches = PlayerManager.ins().PVP_RecentWin + PlayerManager.ins().PVP_RecentLose;
        if (matches == 0) matches = 1;

        isFinish &= PlayerManager.ins().CharLevel >= int.Parse(up_data["lv"]);
        isFinish &= PlayerManager.ins().PVP_Win >= int.Parse(up_data["wins"]);
        isFinish &= PlayerManager.ins().RecentWinRate >= float.Parse(up_data["probability"]);
        isFinish &= PlayerManager.ins().skills.Count >= int.Parse(up_data["skill_amount"]);
        isFinish &= PlayerManager.ins().PVPScore >= int.Parse(up_data["score"]);
        
        return isFinish;
    }
    #endregion


    /// <summary>
    /// Rank picked in the confirmation dialog, held until RegisterSuccess copies it into
    /// PlayerManager.
    /// </summary>
    private int tempChallengeRank;

    /// <summary>
    /// Fills the challenge board for the current ChallengeRank: the reminder text by week, the
    /// board sprite from TC_Time, the demands from the rank table, and fresh button listeners. It
    /// stops early with an error log when no rank is chosen.
    /// </summary>
    void FightInfoReset()
    {
        if (PlayerManager.ins().ChallengeRank == 0)
        {
            Debug.LogError("未選擇欲挑戰位階");
            return;
        }

        switch (PlayerManager.ins().RankGameWeek)
        {
            case 1:
            txt_Remind.text = Localization.ins().Get_Text("challengeremind_preliminary");
                break;
            case 2:
                if (PlayerManager.ins().ChallengeRank != PlayerManager.ins().UserRankId)
                    txt_Remind.text = Localization.ins().Get_Text("challengeremind_rematch");
                else
                    txt_Remind.text = Localization.ins().Get_Text("challengeremind_defense");
                break;
        }


        Dictionary<string, string> rankData = TableManager.ins().get_Rank_Data(PlayerManager.ins().ChallengeRank.ToString());

        int competitionState = TC_Time.CompetitionState();
        bool isDuringGame = TC_Time.IsDuringTheGame();
        SetIsDuringTheGame(isDuringGame);
        // SetRankInfo also redraws the progress text from the record stored by
        // OnGetTraditionalData, so that callback must have run first.
        fightInfo.SetRankInfo(PlayerManager.ins().ChallengeRank, int.Parse(rankData["number_limit"]), int.Parse(rankData["preliminary_cost"]), int.Parse(rankData["preliminary_max"]), int.Parse(rankData["preliminary_wins"]), int.Parse(rankData["preliminary_continuous"]), float.Parse(rankData["preliminary_winning_rate"]));
        fightInfo.btn_Rule.onClick.RemoveAllListeners();
        fightInfo.btn_Rule.onClick.AddListener(() => { OpenRankUpRule(PlayerManager.ins().ChallengeRank); });
        fightInfo.btn_Main.onClick.RemoveAllListeners();
        fightInfo.btn_Main.onClick.AddListener(() => { OnClickFight(); });

    }

    /// <summary>
    /// Keeps the board sprite and the stored flag in step.
    /// </summary>
    void SetIsDuringTheGame(bool isCan)
    {
        fightInfo.img_Board.sprite = sprite_FightInfo[(!isCan) ? 0 : 1];
        fightInfo.SetIsDuringTheGame(isCan);
    }

    /// <summary>
    /// Outside match time (states 1 and 4) the button shows the rules. In states 2 and 3,
    /// PVPUI.FightCheck with the energy cost must pass before the screen slides away and the match
    /// scene loads.
    /// </summary>
    void OnClickFight()
    {
        switch (TC_Time.CompetitionState())
        {
            case 1:
            case 4:
                OpenRankUpRule(PlayerManager.ins().ChallengeRank);
                break;
            case 2:
            case 3:
                if (PVPUI.FightCheck(PVPUI.FightMode.Traditional, fightInfo.EnergyCost))
                    MatchingClearScene();
                break;
        }
    }

    #region[位階升級規則]

    /// <summary>
    /// General rules dialog. The sign-up and start weekdays come from server reference data as
    /// localization keys, and the start time is formatted as HH:mm, so "20:30:00" shows "20:30".
    /// </summary>
    public void OpenTraditionRule()
    {
        string week = Localization.ins().Get_Text("week_" + TableManager.ins().get_Server_Ref_Data("competition_sign_up_week")["value"]);
        string week2 = Localization.ins().Get_Text("week_" + TableManager.ins().get_Server_Ref_Data("competition_start_week")["value"]);
        System.TimeSpan time = System.TimeSpan.Parse(TableManager.ins().get_Server_Ref_Data("competition_start_time")["value"]);
        string hour = string.Format("{0:00}:{1:00}", time.Hours, time.Minutes);
        panel_Dialog.Show(Localization.ins().Get_Text("pvt_ruletitle"), Localization.ins().Get_Text("pvt_rulecontent", week, week2, hour));
    }

    /// <summary>
    /// Fills and opens the rank-up rules panel for a rank. The rule template is chosen by the
    /// rank's competition_rules column and filled with nine arguments in a fixed order, then the
    /// reward rows are rebuilt from the rank's chest.
    /// </summary>
    public void OpenRankUpRule(int rank)
    {
        Dictionary<string, string> rankData = TableManager.ins().get_Rank_Data(rank.ToString());
        string week = Localization.ins().Get_Text("week_" + TableManager.ins().get_Server_Ref_Data("competition_sign_up_week")["value"]);
        string week2 = Localization.ins().Get_Text("week_" + TableManager.ins().get_Server_Ref_Data("competition_start_week")["value"]);
        string rankName = Localization.ins().Get_Text("name_rank_" + rank);
        txt_RankUpRule_Title.text = Localization.ins().Get_Text("rankuprule_title", rankName);

        string ruleIndex = "rankuprule_" + rankData["competition_rules"];
        string[] rankContents = new string[] {
            rankName,
            rankData["number_limit"],
            rankData["preliminary_max"],
            rankData["preliminary_wins"],
            rankData["preliminary_continuous"],
            rankData["failure_punishment"],
            (PlayerManager.ins().UserRankId - 1).ToString(),
            week,
            week2};

        txt_RankUpRule_Content.text = Localization.ins().Get_Text(ruleIndex, rankContents);


        txt_RankUpReward_Title.text = "\n" + Localization.ins().Get_Text("rankupreward_title");

        Dictionary<string, string> chestdata = TableManager.ins().get_Chest_Reward(rankData["chest_id"]);

        int index = 0;
        string value = string.Empty;

        // Hides all existing reward rows first, so rows left from a rank with more rewards do not
        // stay visible.
        for (int i = 0; i < panel_RankUpReward.childCount; i++)
            panel_RankUpReward.GetChild(i).gameObject.SetActive(false);

        value = chestdata["gold_number"];
        // Skips rewards that are empty or "0". A value containing "~", such as "100~200", is a
        // range and gets the "may" and "interval" wording. Each shown reward takes the next row
        // index.
        if (value != "0" && !string.IsNullOrEmpty(value))
            SetRankUpReward(index++, (value.IndexOf("~") != -1) ? true : false
                , SpriteManager.ins().LoadGoldIcon("gold_mall_00"), Localization.ins().Get_Text("gold"), value);

        value = chestdata["ruby_number"];
        if (value != "0" && !string.IsNullOrEmpty(value))
            SetRankUpReward(index++, (value.IndexOf("~") != -1) ? true : false
                , SpriteManager.ins().LoadGemIcon("ruby_mall_00"), Localization.ins().Get_Text("gem"), value);

        value = chestdata["bonus_number"];
        if (value != "0" && !string.IsNullOrEmpty(value))
            SetRankUpReward(index++, (value.IndexOf("~") != -1) ? true : false
                , SpriteManager.ins().LoadIconList(SpriteManager.IconListOption.Bonus), Localization.ins().Get_Text("bonus"), value);

        value = chestdata["energy_number"];
        if (value != "0" && !string.IsNullOrEmpty(value))
            SetRankUpReward(index++, (value.IndexOf("~") != -1) ? true : false
                , SpriteManager.ins().LoadIconList(SpriteManager.IconListOption.RiceBall), Localization.ins().Get_Text("energy"), value);

        value = chestdata["exp_number"];
        if (value != "0" && !string.IsNullOrEmpty(value))
            SetRankUpReward(index++, (value.IndexOf("~") != -1) ? true : false
                , SpriteManager.ins().LoadIconList(SpriteManager.IconListOption.ExpString),Localization.ins().Get_Text("exp"), value);

        value = chestdata["ski_quantity"];
        if (value != "0" && !string.IsNullOrEmpty(value))
            SetRankUpReward(index++, (value.IndexOf("~") != -1) ? true : false
                , SpriteManager.ins().LoadSkillIcon(string.Empty, ItemType.None), Localization.ins().Get_Text("skillexp"), value);

        // Rebuilt at once so the reward list has its final size before the rule panel lays out
        // around it.
        sizeFitter_RankUpReward.enabled = true;
        LayoutRebuilder.ForceRebuildLayoutImmediate(sizeFitter_RankUpReward.GetComponent<RectTransform>());

        sizeFitter_RankRule.enabled = true;
        // Resets the scrolled content to the top before the panel opens.
        sizeFitter_RankRule.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        LayoutRebuilder.MarkLayoutForRebuild(sizeFitter_RankRule.GetComponent<RectTransform>());
        panel_RankRule.SetActive(true);
    }

    /// <summary>
    /// Reuses the child at index when there is one, otherwise adds one from the prefab. Because
    /// callers increase index one at a time from 0, at most one new child is needed per call.
    /// </summary>
    void SetRankUpReward(int index, bool isRange, Sprite sprite, string itemName, string value)
    {
        if (index >= panel_RankUpReward.childCount)
        {
            Instantiate(prefab_RewardDetails, panel_RankUpReward.transform, false);
        }

        GameObject go = panel_RankUpReward.GetChild(index).gameObject;
        go.transform.Find("img_Item").GetComponent<Image>().sprite = sprite;
        go.transform.Find("txt_Name").GetComponent<Text>().text = ((isRange) ? Localization.ins().Get_Text("may") : string.Empty) 
            + Localization.ins().Get_Text("gain") + itemName + ((isRange) ? Localization.ins().Get_Text("interval") : string.Empty) + " : ";
        go.transform.Find("txt_Value").GetComponent<Text>().text = value;
        go.SetActive(true);
    }

    /// <summary>
    /// Turns the fitters off again so they stay idle until OpenRankUpRule next needs them.
    /// </summary>
    public void CloseRuleUpRule()
    {
        panel_RankRule.SetActive(false);

        sizeFitter_RankRule.enabled = false;
        sizeFitter_RankUpReward.enabled = false;
    }
    #endregion



    #region[面板動畫管理]

    /// <summary>挑戰資訊板面運動</summary>
    public void FightOptionClear(bool isClear, bool isPassAnim = false)
    {
        float parentWidth;

        parentWidth = base.gameObject.GetComponent<RectTransform>().rect.width;

        if (isPassAnim)
        {
            img_Remind.anchoredPosition3D = new Vector3((!isClear) ? 0f : -img_Remind.rect.width, 0f);
            fightInfo.btn_Main.GetComponent<RectTransform>().anchoredPosition3D =
                new Vector3((!isClear) ? 0f : -parentWidth * 0.2f - fightInfo.btn_Main.GetComponent<RectTransform>().rect.width / 2f, 0f);
        }
        else
        {
            img_Remind.DOAnchorPos3D(new Vector3((!isClear) ? 0f : -img_Remind.rect.width, 0f), 0.5f);
            fightInfo.btn_Main.GetComponent<RectTransform>().DOAnchorPos3D(new Vector3((!isClear) ? 0f : -parentWidth * 0.2f - fightInfo.btn_Main.GetComponent<RectTransform>().rect.width / 2f, 0f), 0.5f);
        }
    }

    /// <summary>競技場內部清空運動</summary>
    public void MatchingClearScene(bool isMatch = true, bool isPassAnim = false)
    {
        float parentWidth;

        parentWidth = base.gameObject.GetComponent<RectTransform>().rect.width;

        // Pauses any running tweens on these panels so an earlier slide does not fight the new
        // one.
        panel_TopBanner.DOPause();
        img_Remind.DOPause();
        obj_Grades.DOPause();
        panel_Bonus.DOPause();
        panel_Ground.DOPause();

        if (isPassAnim)
        {
            panel_TopBanner.anchoredPosition3D = new Vector3(0f, (!isMatch) ? 0f : panel_TopBanner.rect.height);
            FightOptionClear(isMatch, isPassAnim);
            panel_Bonus.anchoredPosition3D = new Vector3((!isMatch) ? 0f : panel_Bonus.rect.width, 0f);
            obj_Grades.anchoredPosition3D = new Vector3(0f, (!isMatch) ? 75f : -obj_Grades.GetComponent<RectTransform>().rect.height / 2f);
            panel_Ground.anchoredPosition3D = new Vector3(0f, (!isMatch) ? 0f : -panel_Ground.rect.height);
            if (isMatch && !isPassAnim)
                OptionSetting.ins().sceneTransition.LoadTraditionalScene();
        }
        else
        {
            panel_TopBanner.DOAnchorPos3D(new Vector3(0f, (!isMatch) ? 0f : panel_TopBanner.rect.height), 0.5f);
            FightOptionClear(isMatch, isPassAnim);
            panel_Bonus.DOAnchorPos3D(new Vector3((!isMatch) ? 0f : panel_Bonus.rect.width, 0f), 0.5f);
            obj_Grades.DOAnchorPos3D(new Vector3(0f, (!isMatch) ? 75f : -obj_Grades.GetComponent<RectTransform>().rect.height / 2f), 0.5f);
            panel_Ground.DOAnchorPos3D(new Vector3(0f, (!isMatch) ? 0f : -panel_Ground.rect.height), 0.5f).OnComplete(() =>
            {
                if (isMatch && !isPassAnim)
                    OptionSetting.ins().sceneTransition.LoadTraditionalScene();
            });
        }
    }
    #endregion

    #region 按鈕
    /// <summary>
    /// Restores the actor display and refreshes the PVP panel before hiding this screen. Hiding it
    /// runs OnDisable, which removes the event handlers.
    /// </summary>
    public void Close()
    {
        MenuUI.ins().panel_Actor.Display(ActorUI.DisplayOption.All);
        MenuUI.ins().panel_PVP.TraditionalRefresh();
        base.gameObject.SetActive(false);
    }
    #endregion
















    #region 競技場公告 將主機時間拿去計算公告時間
    /// <summary>
    /// Works out when a server notice message stops applying and formats its text. The message row
    /// supplies the text index, a week offset, an event type and a display flag, and the event type
    /// chooses which server time (sign-up, start, or day 7 at midnight) anchors the end time.
    /// </summary>
    private class TraditionalCompetitionNotice
    {
        int msgID;
        int msgIndex;
        int week;
        int events;
        System.DateTime endTime;

        public bool IsVisible { get; private set; }

        public TraditionalCompetitionNotice(int msgID)
        {
            this.msgID = msgID;
            // Starts at the local clock's current time, so a notice with no event data expires at
            // once by IsValidityPeriod's measure.
            this.endTime = System.DateTime.Now;

            //解析對應ID的資料分類
            if (msgID > 0)
            {
                Dictionary<string, Dictionary<string, string>> promptMessageIDData = TableManager.ins().get_Rank_Prompt_Message_ID();
                msgIndex = int.Parse(promptMessageIDData[msgID.ToString()]["message_id"]);
                week = int.Parse(promptMessageIDData[msgID.ToString()]["week_id"]);
                events = int.Parse(promptMessageIDData[msgID.ToString()]["event_id"]);
                IsVisible = int.Parse(promptMessageIDData[msgID.ToString()]["ui_display"]) == 1;
                // A week or event of -1 leaves the end time at construction time. Otherwise a week
                // of 0 or more moves the anchor that many weeks on, so week 1 adds 7 days.
                if (week != -1 && events != -1)
                {
                    switch (events)
                    {
                        case 0:
                            int signUpWeek = int.Parse(TableManager.ins().get_Server_Ref_Data("competition_sign_up_week")["value"]);
                            endTime = TraditionalCompetitionTime.ComputingDateTime(signUpWeek, System.TimeSpan.Parse(TableManager.ins().get_Server_Ref_Data("competition_sign_up_time")["value"]));
                            break;
                        case 1:
                            int startWeek = int.Parse(TableManager.ins().get_Server_Ref_Data("competition_start_week")["value"]);
                            endTime = TraditionalCompetitionTime.ComputingDateTime(startWeek, System.TimeSpan.Parse(TableManager.ins().get_Server_Ref_Data("competition_start_time")["value"]));
                            break;
                        case 2:
                            int overWeek = 7;
                            endTime = TraditionalCompetitionTime.ComputingDateTime(overWeek, System.TimeSpan.Parse("00:00:00"));
                            break;
                    }

                    if (week >= 0)
                        endTime = endTime.AddDays(7 * week);
                }
            }
        }

        public bool IsValidityPeriod(System.DateTime dt)
        {
            // The end time itself still counts as valid, because the difference is compared with
            // zero.
            return endTime - dt >= System.TimeSpan.Zero;
        }

        /// <summary>
        /// Fills the message template with the time left in its largest whole unit. Under an hour,
        /// one minute is added before taking the minute part, so 4 min 30 s shows 5. Notices with
        /// no event data get an empty argument.
        /// </summary>
        public string GetNotice(System.DateTime dt)
        {
            string parameter = string.Empty;
            if (week != -1 && events != -1)
            {
                System.TimeSpan span = endTime - dt;
                if (span < System.TimeSpan.Zero)
                    return null;
                if (span.Days >= 1)
                    parameter = span.Days + Localization.ins().Get_Text("day");
                else if (span.Hours >= 1)
                    parameter = span.Hours + Localization.ins().Get_Text("hour");
                else
                    parameter = (span + new System.TimeSpan(0, 1, 0)).Minutes + Localization.ins().Get_Text("minute");
            }
            return Localization.ins().Get_Text("pvt_prompt_" + msgIndex, parameter);
        }
    }
    #endregion 
}
