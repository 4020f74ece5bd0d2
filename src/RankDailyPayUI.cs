/*
 * Runs the popup for a rank's daily gold pay. OnEnable reads the rank row for the icon, the amount
 * text and the particle rate, wires both buttons, and lifts the town gold panel above the overlay.
 * OnReceive is passed the new gold total; it removes the button listeners and starts a coroutine
 * that plays particles and then counts the displayed gold from the old value to the new one. Close
 * hides the daily-pay popup and undoes the sorting changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RankDailyPayUI : MonoBehaviour {
    public UpdateFund updateFund;
    public Button btn_Bg;
    public Image img_Gold;
    public Text txt_Value;
    public Button btn_Receive;
    public ParticleSystem goldParticle;

    int particleAmount;

    private void Start() {
        updateFund.Init(UpdateFund.Field.Gold, MenuUI.ins().panel_Town.tx_Silver);
    }

    private void OnEnable() {
        // Listeners are added on every enable and cleared on receive or close, so they don't pile
        // up across openings.
        btn_Bg.onClick.AddListener(() => Close());
        var rankData = TableManager.ins().get_Rank_Data(PlayerManager.ins().UserRankId.ToString());
        string iconID = rankData["daily_pay_icon"];
        img_Gold.sprite = SpriteManager.ins().LoadGoldIcon(iconID);
        txt_Value.text = Localization.ins().Get_Text("gold") + " x " + rankData["daily_pay"];
        var emission = goldParticle.emission;
        // pay_number sets the particle emission rate per second.
        emission.rateOverTime = int.Parse(rankData["pay_number"]);

        btn_Receive.onClick.AddListener(() => RankGameProtocol.GetIns().getRankDailyPay());
        goldParticle.gameObject.SetActive(false);

        var mainPanel = MenuUI.ins().panel_Town;
        mainPanel.btn_RankDailyPay.GetComponent<Canvas>().overrideSorting = false;
        mainPanel.panel_Gold.overrideSorting = true;
        mainPanel.obj_GoldShield.SetActive(true);
    }

    public void OnReceive(long newGold) {
        RemoveClickListener();
        StartCoroutine(GoldToWalletPlay(newGold));
    }

    void RemoveClickListener() {
        btn_Bg.onClick.RemoveAllListeners();
        btn_Receive.onClick.RemoveAllListeners();
    }

    IEnumerator GoldToWalletPlay(long newGold) {
        OptionSetting.ins().setAudio.PlayMenuSFX(3);
        goldParticle.gameObject.SetActive(true);
        // Waits one particle lifetime so the gold reaches the wallet before the number starts to
        // change.
        yield return new WaitForSeconds(goldParticle.main.startLifetimeMultiplier);

        var updatePanel = MenuUI.ins().panel_Town;
        long originalGold = PlayerManager.ins().UserGold;
        PlayerManager.ins().UpdateGold(newGold);
        // The label shows the amount from before the update, and CountToValue then moves it toward
        // newGold over the particle duration.
        updatePanel.tx_Silver.text = Util.NumberFractile(originalGold);
        updateFund.CountToValue(UpdateFund.Field.Gold, newGold, goldParticle.main.duration, true);
        yield return new WaitForSeconds(goldParticle.main.duration);
        // The town's daily-pay button is hidden once the count finishes.
        updatePanel.btn_RankDailyPay.gameObject.SetActive(false);
        Close();
    }

    public void Close() {
        RemoveClickListener();
        goldParticle.gameObject.SetActive(false);
        gameObject.SetActive(false);

        var mainPanel = MenuUI.ins().panel_Town;
        // These three lines reverse the sorting and shield changes made in OnEnable.
        mainPanel.btn_RankDailyPay.GetComponent<Canvas>().overrideSorting = true;
        mainPanel.panel_Gold.overrideSorting = false;
        mainPanel.obj_GoldShield.SetActive(false);
    }
}
