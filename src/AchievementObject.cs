/*
 * Fills one row of an achievement or daily-mission list from a mission item and a progress value,
 * and sends that row's reward claim. LoadContent must run before RequestReward, because it stores
 * the item whose ID the claim sends. The AchieveManager singleton supplies the sprites for the
 * claimed and unclaimed states.
 */
using UnityEngine;
using UnityEngine.UI;
public class AchievementObject : MonoBehaviour {
    public Image img_Bar;
    public Image img_Icon;
    public Text txt_Count;
    public Text txt_Name;
    public Text txt_Annotation;
    public Image img_Receive;
    public Transform panel_Progress;
    public Transform pos_Progress;
    public Text txt_Progress;
    public Animator anim_ChestReward;
    AchieveManager.MissionManager.MissionStruct.ItemInfo _Achieve;
    public AchieveManager.MissionManager.MissionStruct.ItemInfo Achieve { get { return _Achieve; } }
    public void LoadContent(AchieveManager.MissionManager.MissionStruct.ItemInfo data, float Progress) {
        //設置局部範圍
        this._Achieve = data;
        //顯示符合的素材
        img_Bar.sprite = !_Achieve.IsReceive ? AchieveManager.ins().Img_Bar : AchieveManager.ins().Img_Bar_Gray;
        //進度條背景
        pos_Progress.GetComponent<Image>().sprite = !_Achieve.IsReceive ? AchieveManager.ins().Img_Progress : AchieveManager.ins().Img_Progress_Gray;
        //顯示成就文字
        img_Icon.sprite = AchieveManager.ins().GetSprite(_Achieve.Reward);
        txt_Count.text = "x " + _Achieve.Reward.Object_Num;
        txt_Name.text = _Achieve.Name;
        txt_Annotation.text = _Achieve.Annotation;
        //顯示進度
        txt_Progress.text = null;
        // A zero demand is raised to one so the divisions below never divide by zero. Progress is
        // then capped at the demand, so 12 against a demand of 10 is used as 10.
        float Demand = _Achieve.Demand;
        if (Demand == 0) { Demand++; }
        if (Progress > Demand) { Progress = Demand; }
        if (_Achieve.IsVisibleProgress) { 
            // The right-hand number is the stored demand, not the adjusted value used for the bar.
            txt_Progress.text = Progress + " / " + _Achieve.Demand;
        }
        //發獎關閉發獎按鈕
        img_Receive.sprite = !_Achieve.IsReceive ? AchieveManager.ins().Img_ChestClose : AchieveManager.ins().Img_ChestOpen;
        img_Receive.color = !_Achieve.IsReached ? new Color(.2f, .2f, .2f, 1) : Color.white;
        //開關宣告請開發獎的特效
        anim_ChestReward.enabled = _Achieve.IsReached && !_Achieve.IsReceive;
        //顯示進度
        Vector3 Pos = Vector3.zero;
        float _x = 0;
        if (_Achieve.IsVisibleProgress)
        {
            _x = Progress / Demand;
        }
        else
        {
            // With the progress text hidden, the fill is truncated to 0 or 1, so the bar stays
            // empty until the demand is met.
            _x = (int)(Progress / Demand);
        }
        // The bar slides left by the unfilled share of 97.5% of the panel width. For a 400-wide
        // panel at 7 of 10, x is -(390) * 0.3 = -117.
        Pos.x = -(panel_Progress.GetComponent<RectTransform>().rect.width * .975f) * (1 - (_x));
        pos_Progress.GetComponent<RectTransform>().anchoredPosition3D = Pos;
    }
    /// <summary>
    /// 跟伺服器請求獎勵
    /// </summary>
    public void RequestReward() {
        // Only the daily and achievement tabs send a claim; any other tab does nothing.
        switch (MenuUI.ins().panel_Mission.missionTab)
        {
            case MissionUI.MissionTab.DailyMission:
                AchieveManager.ins().DailyMission.RequestReward(_Achieve.ID);
                break;
            case MissionUI.MissionTab.Achievement:
                AchieveManager.ins().Achievement.RequestReward(_Achieve.ID);
                break;
        }
    }
}
