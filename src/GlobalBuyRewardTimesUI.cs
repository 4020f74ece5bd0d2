/*
 * Runs a panel for buying extra reward claims. Awake reads from the server reference table the
 * payment currency, the claims given per purchase and the purchase limit, then sets the currency
 * icon, the fund display and the fixed texts. OnEnable subscribes to the gem or gold update event,
 * shows the current balance and rebuilds the claim text, and OnDisable removes both subscriptions.
 * OnClickBuy sends the purchase request and spins a loading icon until ServerReturn stops it and
 * hides the overlay.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GlobalBuyRewardTimesUI : MonoBehaviour
{
    //init
    public UpdateFund updateFund;
    [Header("上排")]
    public Text txt_RewardTimes;
    public Image img_Currency;
    public Text txt_Currency;
    [Header("產品資訊")]
    public Text txt_Name;
    public Text txt_Annotation;
    public Text txt_Warning;
    public Image img_CostCurrency;
    public Text txt_CostCurrency;
    public GameObject panel_Sold;
    //Loading
    public GameObject panel_Loading;
    public RectTransform img_Loading;
    //====================================
    private int currType = 1;
    private int oneTimesQuantity = 1;
    /// <summary>
    /// Number of purchases allowed; the sold panel appears once the bought claims reach
    /// oneTimesQuantity * buyLimit.
    /// </summary>
    private int buyLimit = 10;
    private Coroutine loadingRoutine;
    //====================================
    void Awake()
    {
        //init
        currType = int.Parse(TableManager.ins().get_Server_Ref_Data("pvf_pay_Increase_awards_currency")["value"]);
        oneTimesQuantity = int.Parse(TableManager.ins().get_Server_Ref_Data("pvf_pay_Increase_awards_number")["value"]);
        buyLimit = int.Parse(TableManager.ins().get_Server_Ref_Data("pvf_pay_Increase_awards_number_max")["value"]);

        switch (currType)
        {
            case 1:
                img_Currency.sprite = SpriteManager.ins().LoadIconList(SpriteManager.IconListOption.Gem);
                updateFund.Init(UpdateFund.Field.Gem, txt_Currency);
                break;

            case 2:
                img_Currency.sprite = SpriteManager.ins().LoadIconList(SpriteManager.IconListOption.Gold);
                updateFund.Init(UpdateFund.Field.Gold, txt_Currency);
                break;
        }
        txt_Name.text = Localization.ins().Get_Text("awardscount");
        // The annotation gets the raw table string for the per-purchase number, not the parsed
        // oneTimesQuantity.
        txt_Annotation.text = Localization.ins().Get_Text("buyawardscount", new string[] { TableManager.ins().get_Server_Ref_Data("pvf_pay_Increase_awards_number")["value"] });
        txt_Warning.text = Localization.ins().Get_Text("buyawards_warning");
        // The cost is shown exactly as the table text and is never parsed here.
        txt_CostCurrency.text = TableManager.ins().get_Server_Ref_Data("pvf_pay_Increase_awards_cost")["value"];
    }
    void OnEnable()
    {
        switch (currType)
        {
            case 1:
                PlayerManager.ins().OnGemUpdate += UpdateGem;
                // Writes the balance right away so the text is current before the next update
                // event arrives.
                txt_Currency.text = Util.NumberFractile(PlayerManager.ins().UserGem);
                break;
            case 2:
                PlayerManager.ins().OnGoldUpdate += UpdateGold;
                txt_Currency.text = Util.NumberFractile(PlayerManager.ins().UserGold);
                break;
        }
        UpdateRewardTimes();
    }
    void OnDisable()
    {
        // Removes both handlers whatever currType is; removing a handler that was never added does
        // nothing.
        PlayerManager.ins().OnGemUpdate -= UpdateGem;
        PlayerManager.ins().OnGoldUpdate -= UpdateGold;
    }
    //=====================================

    #region Show Values
    private void UpdateGem(int value)
    {
        updateFund.CountToValue(UpdateFund.Field.Gem, value, 1f, true);
    }
    public void UpdateRewardTimes()
    {
        // Shows claims used against the daily prizes, then the extra bought claims in red when
        // there are any.
        txt_RewardTimes.text = Localization.ins().Get_Text("receivecount") + " : <color=#ffff80ff>" + PlayerManager.ins().PVF_GetRewardCount + " / " + TableManager.ins().get_Server_Ref_Data("pvf_number_of_prizes")["value"] + "</color>";
        // Example: 3 claims used, a table value of 5 and 2 bought claims give "… : 3 / 5 +2",
        // where the "+2" part is red.
        if (PlayerManager.ins().buyPVFRewardTimes != 0)
            txt_RewardTimes.text = txt_RewardTimes.text + "<color=#ff0000ff> +" + PlayerManager.ins().buyPVFRewardTimes + "</color>";
        UpdateSoldState();
    }
    private void UpdateSoldState()
    {
        // Example: oneTimesQuantity 2 and buyLimit 10 show the sold panel once 20 claims have been
        // bought.
        panel_Sold.SetActive(PlayerManager.ins().buyPVFRewardTimes >= (oneTimesQuantity * buyLimit));
    }
    private void UpdateGold(long value)
    {
        updateFund.CountToValue(UpdateFund.Field.Gold, value, 1f, true);
    }
    #endregion

    public void OnClickBuy()
    {
        BuddiesProtocol.GetIns().buyPVFRewardTimes();
        panel_Loading.gameObject.SetActive(true);
        // Stops any spinner still running from an earlier click, so repeated clicks never stack
        // coroutines.
        if (loadingRoutine != null)
            StopCoroutine(loadingRoutine);
        loadingRoutine = StartCoroutine(LoadingRunCircle());
    }

    /// <summary>
    /// Turns the loading image 5 degrees per frame with a falling z angle, and loops until the
    /// coroutine is stopped.
    /// </summary>
    IEnumerator LoadingRunCircle()
    {
        float speed = 5f;
        float Z;
        while (true)
        {
            Z = img_Loading.localEulerAngles.z;
            img_Loading.localEulerAngles = new Vector3(0, 0, Z - speed);
            yield return null;
        }
    }
    /// <summary>
    /// Stops the spinner if one is running, clears the handle and hides the loading overlay.
    /// </summary>
    public void ServerReturn()
    {
        if (loadingRoutine != null)
        {
            StopCoroutine(loadingRoutine);
            loadingRoutine = null;
        }
        panel_Loading.gameObject.SetActive(false);
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
    }
}
