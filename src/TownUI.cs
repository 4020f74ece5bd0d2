/*
 * Drives the town screen: it shows the PvP score, the player's currencies, the time-chest count
 * with the countdown to the next chest, and the markers for new items. On enable it sends
 * new-skill, new-mail, new-buddy and daily-quest checks and subscribes to time and currency
 * events; the time event redraws the chest block on every tick. Start localizes the button labels
 * and loads the time-chest limit, and the countdown stays blank until that limit is loaded. A time
 * chest is added on the client once the countdown reaches zero while the count is below the limit.
 */
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TownUI : MonoBehaviour
{
    /// <summary>
    /// Indexed by UnderTab value: Equip is 0, Buddies 1 and Mail 2.
    /// </summary>
    public Image[] img_Exclamation;
    public enum UnderTab
    {
        Equip,
        Buddies,
        Mail
    }
    public TMP_Text tx_Score;

    [Header("Fan Chest")]
    public Text tx_FanChestCount;
    public Slider sl_FanChestBar;
    public Image im_FanChest;
    public Image im_FanChestBackground;

    [Header("Time Chest")]
    public Sprite[] sprite_TimeChest;
    public Image img_TimeChestCount;
    public Text tx_TimeChestCount;
    public Text txt_TimeChest;
    public Image im_TimeChest;
    public Image im_TimeChestBackGround;
    public Text tx_TimeChestNext;

    [HideInInspector]
    public int timechestLimit;
    private bool isLoadTimeChestLimit = false;

    string text_WaitingTime = "Waiting Time :";
    [Header("Buttons")]
    bool isMissionCanReceive;
    public Transform panel_UnderButtons;
    public Transform btn_ActivityBulletin;
    public Transform btn_DailyMission;
    public Image img_CanReceive;
    public Image btn_RankDailyPay;
    public GameObject panel_PVFBoard;

    DateTime dateTime;
    [Header("Cash")]
    public Canvas panel_Gold;
    public Text tx_Silver;
    public GameObject obj_GoldShield;
    public Text tx_Point;
    public Text tx_Bonus;

    public RankChestRewardUI panel_RankChestReward;
    public RankDailyPayUI panel_RankDailyPay;

    private void OnEnable()
    {
        if (MenuUI.ins() != null)
        {
            SkillProtocol.GetIns().checkHaveNewSkill();
            MailProtocol.GetIns().checkHaveNewMail();
            BuddiesProtocol.GetIns().checkHaveNewBuddy();
            // Cleared before the quest check, so the sticky OR in CheckNewCompleteDailyQuest
            // starts over on each enable.
            isMissionCanReceive = false;
            DailyQuestProtocol.GetIns().checkNewCompleteDailyQuest();
        }

        UpdateCashUI();

        MimicSysTime.ins().OnTimeUpdate += OnTimeUpdate;
        PlayerManager.ins().OnGoldUpdate += OnGoldUpdate;
        PlayerManager.ins().OnGemUpdate += OnGemUpdate;
        PlayerManager.ins().OnBonusUpdate += OnBonusUpdate;

        if (btn_RankDailyPay != null)
        {
            btn_RankDailyPay.gameObject.SetActive(PlayerManager.ins().IsCanReceiveRankDailyPay);

            if (PlayerManager.ins().IsCanReceiveRankDailyPay)
            {
                // The button's icon comes from the "daily_pay_icon" column of the player's current
                // rank row.
                Dictionary<string, string> rankData = TableManager.ins().get_Rank_Data(PlayerManager.ins().UserRankId.ToString());
                string rankDailyPayCode = rankData["daily_pay_icon"];
                btn_RankDailyPay.sprite = SpriteManager.ins().LoadGoldIcon(rankDailyPayCode);
            }
        }

        if (panel_PVFBoard != null)
        {
            int sum = PlayerManager.ins().PVF_Win + PlayerManager.ins().PVF_Lose;
            // The board is shown only to a player with no recorded PVF wins or losses.
            if (sum == 0)
            {
                panel_PVFBoard.SetActive(true);
            }
            else
            {
                panel_PVFBoard.SetActive(false);
            }
        }
    }

    public void HaveNewSomething(UnderTab Tab,bool IsNew = false) {
        img_Exclamation[(int)Tab].gameObject.SetActive(IsNew);     
    }

    private void Start() {
        text_WaitingTime = Localization.ins().Get_Text("waitingtime") + " : ";
        // This runs before the limit below is loaded, so this first pass sets the count and colors
        // but skips the countdown text.
        LoadTownUIInfo();
        timechestLimit = int.Parse(TableManager.ins().get_Server_Ref_Data("time_chest_count")["value"]);
        isLoadTimeChestLimit = true;
        String[] param = {
            "skillandavatar",
            "friendandranking",
            "mailnotice",
            "shoppingmall"
        };

        // Labels go to the first four children of panel_UnderButtons in this order; each labeled
        // object needs a child named "Text" holding a TMP_Text.
        for (int i = 0; i < param.Length; i++)
        {
            SetObjectString(panel_UnderButtons.GetChild(i), Localization.ins().Get_Text(param[i]));
        }
        SetObjectString(btn_DailyMission, Localization.ins().Get_Text("mission"));
        SetObjectString(btn_ActivityBulletin, Localization.ins().Get_Text("activitybulletin"));

    }

    private void OnDisable()
    {
        MimicSysTime.ins().OnTimeUpdate -= OnTimeUpdate;
        PlayerManager.ins().OnGoldUpdate -= OnGoldUpdate;
        PlayerManager.ins().OnGemUpdate -= OnGemUpdate;
        PlayerManager.ins().OnBonusUpdate -= OnBonusUpdate;
    }

    public void OpenRankDailyReceiveUI()
    { 
        panel_RankDailyPay.gameObject.SetActive(true);
    }

    void SetObjectString(Transform obj, string prompt)
    {
        obj.Find("Text").GetComponent<TMP_Text>().text = prompt;
    }

    public void LoadTownUIInfo() {
        UpdateScore();
        UpdateFanChestCount();
    }

    public void UpdateScore() {
        tx_Score.text = PlayerManager.ins().PVPScore.ToString();
    }

    public void UpdateFanChestCount()
    {
        // The badge and its text are written before updateTimeChestNext can raise the count, so
        // they show a raised count on the next tick, while the colors below already use it.
        img_TimeChestCount.gameObject.SetActive(PlayerManager.ins().TimeChestCount > 0);
        tx_TimeChestCount.text = "X" + PlayerManager.ins().TimeChestCount.ToString();
        updateTimeChestNext();

        if (PlayerManager.ins().TimeChestCount > 0)
        {
            im_TimeChest.color = new Color(255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f);
            im_TimeChestBackGround.sprite = sprite_TimeChest[1];
            txt_TimeChest.color = new Color(0f, 128f / 255f, 255f / 255f);
            tx_TimeChestNext.color = Color.black;
        }
        else
        {
            im_TimeChest.color = new Color(0f / 255f, 0f / 255f, 0f / 255f, 255f / 255f);
            im_TimeChestBackGround.sprite = sprite_TimeChest[0];
            txt_TimeChest.color = new Color(255f / 255f, 255f / 255f, 0f);
            tx_TimeChestNext.color = Color.white;
        }
    }

    void updateTimeChestNext()
    {
        if (!isLoadTimeChestLimit)
        {
            return;
        }
        DateTime NextAddTimeChest = Util.ConvertToDateTime(PlayerManager.ins().NextAddTimeChest);
        TimeSpan ts = NextAddTimeChest - MimicSysTime.ins().GetSysDate();
        // At the limit the countdown is shown as zero and no chest is added.
        if (PlayerManager.ins().TimeChestCount == timechestLimit)
        {
            ts = TimeSpan.Zero;
        }
        if (PlayerManager.ins().TimeChestCount < timechestLimit && ts <= TimeSpan.Zero)
        {
            // Adds the chest on the client and restarts the timer, but the countdown drawn in this
            // call still comes from the old ts.
            PlayerManager.ins().TimeChestCount++;
            MimicSysTime.ins().ResetTimeChestNext();
        }
        string timeString = string.Empty;
        // Hours and minutes when at least an hour is left, else minutes and seconds. For example,
        // 1:05:30 shows 01 and 05, and 0:04:09 shows 04 and 09. TimeSpan.Hours leaves out whole
        // days.
        if (ts.Hours > 0)
        {
            timeString = string.Format("{0:00}" + Localization.ins().Get_Text("hour") + "{1:00}" + Localization.ins().Get_Text("minute"), ts.Hours, ts.Minutes);
        }
        else
        {
            timeString = string.Format("{0:00}" + Localization.ins().Get_Text("minute") + "{1:00}" + Localization.ins().Get_Text("second"), ts.Minutes, ts.Seconds);
        }
        tx_TimeChestNext.text = text_WaitingTime + timeString;
    }

    public void UpdateCashUI()
    {
        tx_Silver.text = Util.NumberFractile(PlayerManager.ins().UserGold);
        tx_Point.text = Util.NumberFractile(PlayerManager.ins().UserGem);
        tx_Bonus.text = Util.NumberFractile(PlayerManager.ins().UserBonus);
    }

    void OnTimeUpdate(DateTime dt)
    {
        // Unity's overloaded equality makes a destroyed component equal null, so a tick that
        // reaches a destroyed but still subscribed component does nothing.
        if (this != null)
        {
            dateTime = dt;
            UpdateFanChestCount();
        }
    }

    void OnGoldUpdate(long value)
    {
        tx_Silver.text = Util.NumberFractile(value);
    }

    void OnGemUpdate(int value)
    {
        tx_Point.text = Util.NumberFractile(value);
    }

    void OnBonusUpdate(long value)
    {
        tx_Bonus.text = Util.NumberFractile(value);
    }

    public void CheckNewCompleteDailyQuest(bool isComplete)
    {
        // The OR keeps the marker lit once any check reports a completed quest, until the next
        // enable clears the flag.
        img_CanReceive.gameObject.SetActive(isMissionCanReceive = isMissionCanReceive | isComplete);

    }
}
