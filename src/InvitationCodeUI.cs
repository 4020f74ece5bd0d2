/*
 * Drives the invitation screen: the player's own code, copy and share buttons, a field for
 * entering someone else's code, and reward buttons. Start builds one button for each theme-1
 * achievement, which are tied to invitation counts, and one button for the first theme-2
 * achievement, then draws the progress bar. OnEnable subscribes Refresh to the achievement refresh
 * event and asks the server for achievements. Refresh then reads progress and the reached and
 * received flags into those buttons. Refresh relies on Bonus and WriteBonus, which only Start
 * creates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InvitationCodeUI : MonoBehaviour
{
    //Obj
    [Header("物件")]
    public GameObject prefab_Bonus;
    public GameObject BonusContainer;
    public GameObject obj_WriteBonus;
    //Progress
    [Header("獎勵")]
    public GameObject slider_Invitation;
    public Text txt_InvitationProgress;
    //MyInvitationCode
    [Header("邀請碼")]
    public TMPro.TMP_Text txt_MyInvitationCode;
    public TMPro.TMP_InputField txt_InputInvitationCode;
    public Button btn_Share;
    public Button btn_Copy;
    public Button btn_Enter;
    //variable
    private List<BonusDetails> Bonus;

    /// <summary>
    /// InvitationNum comes from GetProgress(1) in Refresh; InvitationMax is the largest Demand
    /// among the theme-1 missions.
    /// </summary>
    private long InvitationNum;
    private long InvitationMax;

    private BonusBase WriteBonus;
    //Button
    private class BonusBase
    {
        public string AchievementID;
        public GameObject Self;
        public Button btn_Self;
        public Image img_Bonus;
        public Image img_Receive;
        public Text txt_BonusNum;
        //variable
        bool _IsReached;
        public BonusBase(GameObject Obj, string ID)
        {
            AchievementID = ID;
            Self = Obj;
            btn_Self = Self.GetComponent<Button>();
            img_Bonus = Self.transform.Find("img_Bonus").GetComponent<Image>();
            img_Receive = Self.transform.Find("img_Receive").GetComponent<Image>();
            txt_BonusNum = Self.transform.Find("txt_BonusNumber").GetComponent<Text>();
        }
        public void SetReceive(bool TF)
        {
            img_Receive.gameObject.SetActive(TF);
        }
        /// <summary>
        /// Reached rewards show their icon in white; others are dimmed to a dark gray of 0.2 on
        /// each channel.
        /// </summary>
        public void SetReached(bool TF)
        {
            _IsReached = TF;
            img_Bonus.color = _IsReached == true
                 ? Color.white : new Color(0.2f, 0.2f, 0.2f);
        }
    }
    /// <summary>
    /// Adds the txt_InvitationNumber label and stores the mission's demand.
    /// </summary>
    private class BonusDetails : BonusBase
    {
        public Text txt_InvNum;
        //variable
        private long ConditionNum;               //達標數量
        public BonusDetails(GameObject Obj, string ID) : base(Obj, ID)
        {
            txt_InvNum = Self.transform.Find("txt_InvitationNumber").GetComponent<Text>();
        }
        public void SetConditionNum(long Num)
        {
            ConditionNum = Num;
        }
    }
    //Event
    private void OnEnable()
    {
        // Subscribes before sending the request, so the reply's refresh event reaches Refresh.
        AchieveManager.ins().Achievement.OnRefresh += Refresh;
        UserProtocol.GetIns().getUserAchievements();
    }
    private void Start()
    {
        // Progress starts at 0; LoadBonus then raises InvitationMax, so the bar reads 0 / max
        // until the first Refresh.
        InvitationNum = 0;
        InvitationMax = 0;
        LoadBonus();
        LoadWriteBonus();
        txt_MyInvitationCode.text = PlayerManager.ins().FriendCode;
        InvitationProgressRefresh();
    }
    private void OnDisable()
    {
        AchieveManager.ins().Achievement.OnRefresh -= Refresh;
    }
    void LoadBonus()
    {
        Bonus = new List<BonusDetails>();

        List<AchieveManager.MissionManager.MissionStruct.ItemInfo> missions
            = AchieveManager.ins().Achievement.GetThemeAll(1);

        for (int i = 0; i < missions.Count; i++)
        {
            GameObject obj = Instantiate(prefab_Bonus, BonusContainer.transform);
            Bonus.Add(new BonusDetails(obj, missions[i].ID));
            // Called after Add, so the index it captures already exists in Bonus.
            ButtonAddListener(i);
            Bonus[i].img_Bonus.sprite = AchieveManager.ins().GetSprite(missions[i].Reward);
            Bonus[i].txt_BonusNum.text = "x" + missions[i].Reward.Object_Num;
            Bonus[i].txt_InvNum.text = missions[i].Name;
            Bonus[i].SetConditionNum(missions[i].Demand);
            Bonus[i].SetReached(missions[i].IsReached);
            Bonus[i].SetReceive(missions[i].IsReceive);
            Bonus[i].Self.SetActive(true);
            // Example: demands of 1, 3 and 5 leave InvitationMax at 5.
            if (missions[i].Demand > InvitationMax)
            {
                InvitationMax = missions[i].Demand;
            }
        }
    }
    /// <summary>
    /// Its own parameter gives each lambda a separate copy of the index. A lambda made inside the
    /// for loop would share the loop variable and see its final value.
    /// </summary>
    private void ButtonAddListener(int Index)
    {
        Bonus[Index].btn_Self.onClick.AddListener(() => OnClick(Bonus[Index]));
    }
    void LoadWriteBonus()
    {
        List<AchieveManager.MissionManager.MissionStruct.ItemInfo> missions
             = AchieveManager.ins().Achievement.GetThemeAll(2);
        // Uses only the first theme-2 mission; an empty list throws ArgumentOutOfRangeException
        // here.
        WriteBonus = new BonusBase(obj_WriteBonus, missions[0].ID);
        WriteBonus.Self.GetComponent<Button>().onClick.AddListener(() => OnClick(WriteBonus));
        WriteBonus.img_Bonus.sprite = AchieveManager.ins().GetSprite(missions[0].Reward);
        WriteBonus.txt_BonusNum.text = "x" + missions[0].Reward.Object_Num;
        // Starts unreached and unreceived; the real state arrives with Refresh.
        WriteBonus.SetReached(false);
        WriteBonus.SetReceive(false);
        WriteBonus.Self.SetActive(true);
    }
    private void OnClick(BonusBase bonus)
    {
        // Only sends the claim request; the button state changes when a later refresh event calls
        // Refresh.
        AchieveManager.ins().Achievement.RequestReward(bonus.AchievementID);
    }
    public void Share()
    {
        ShareToApp share = new ShareToApp();
        share.ShareText(PlayerManager.ins().CharName, PlayerManager.ins().FriendCode);
    }
    public void Copy()
    {
        // Goes through the current activity of the Unity Android player to reach the system
        // clipboard service over JNI.
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        // 获取Clipboard Manager   
        AndroidJavaObject obj_ClipboardManager = jo.Call<AndroidJavaObject>("getSystemService", "clipboard");
        AndroidJavaClass obj_ClipDataClass = new AndroidJavaClass("android.content.ClipData");
        // Builds a plain-text clip with label "label" holding the displayed code.
        AndroidJavaObject obj_ClipData = obj_ClipDataClass.CallStatic<AndroidJavaObject>("newPlainText", "label", txt_MyInvitationCode.text);
        obj_ClipboardManager.Call("setPrimaryClip", obj_ClipData);
        // Shows a copy-confirmation toast for 2.5 seconds.
        WarningUI.Ins().TextWarningMessage("邀請碼複製成功", 2.5f);
    }
    public void SetRecommend()
    {
        // An empty field sends nothing.
        if (txt_InputInvitationCode.text != string.Empty)
        {
            BuddiesProtocol.GetIns().setRecommender(txt_InputInvitationCode.text);
        }
    }
    //========================================================================================================
    private void InvitationProgressRefresh()
    {
        float LineStart, LineEnd;
        Transform Progress;
        //SplashLogo補黑條處理 用x抓固定位置
        LineStart = slider_Invitation.transform.Find("PosStart").transform.position.x;
        LineEnd = slider_Invitation.transform.Find("PosEnd").transform.position.x;
        Progress = slider_Invitation.transform.Find("Progress");
        txt_InvitationProgress.text = InvitationNum + " / " + InvitationMax;
        Vector3 ProgressPosition = slider_Invitation.transform.position;
        float m_fMaxValue = InvitationMax;
        float m_fCurValue = InvitationNum;
        // A max of 0 becomes 1 so the division cannot divide by zero, and progress above the max
        // is clamped. Example: start x 100, end x 500 and 3 of 5 give 100 + 400 * 0.6 = 340.
        if (m_fMaxValue == 0)
            m_fMaxValue++;
        if (m_fCurValue > m_fMaxValue)
            m_fCurValue = m_fMaxValue;
        ProgressPosition.x = LineStart + (LineEnd - LineStart) * (m_fCurValue / m_fMaxValue);
        Progress.position = ProgressPosition;
    }
    public void Refresh()
    {
        // Reads invitation progress for theme 1; the bar is redrawn after the loop.
        InvitationNum = AchieveManager.ins().Achievement.GetProgress(1);
        for (int i = 0; i < Bonus.Count; i++)
        {
            var mission = AchieveManager.ins().Achievement.GetMission(1, Bonus[i].AchievementID);
            AchieveReset(Bonus[i], mission.IsReached, mission.IsReceive);
        }
        InvitationProgressRefresh();

        // The write-code reward is looked up under theme 2 with the ID stored in LoadWriteBonus.
        var WriteMission = AchieveManager.ins().Achievement.GetMission(2, WriteBonus.AchievementID);
        AchieveReset(WriteBonus, WriteMission.IsReached, WriteMission.IsReceive);
    }
    private void AchieveReset(BonusBase bonus, bool IsReached, bool IsReceive)
    {
        bonus.SetReached(IsReached);
        bonus.SetReceive(IsReceive);
    }
}
