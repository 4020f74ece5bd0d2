/*
 * Runs a panel for paying to refresh the list. Awake reads the currency type and cost from the
 * server reference table and sets both currency icons. OnEnable shows the player's balance in that
 * currency, and BuyRefresh sends the refresh request and closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class GlobalPVFRefresh : MonoBehaviour {

    //init
    public Image img_CashCurrency;
    public Text txt_Cash;
    public Image img_Currency;
    public Text txt_Price;

    /// <summary>
    /// 1 means gems and 2 means gold; any other value gives null sprites and a shown balance of 0.
    /// </summary>
    private int currency = 2;
    //=======================================================
    void Awake()
    {
        currency = int.Parse(TableManager.ins().get_Server_Ref_Data("pvf_pay_search_currency")["value"]);
        img_Currency.sprite = GetCurrencySprite();
        txt_Price.text = TableManager.ins().get_Server_Ref_Data("pvf_pay_search_cost")["value"];
        img_CashCurrency.sprite = GetCurrencySprite();
    }

    void OnEnable()
    {
        // Stays 0 when currency is neither 1 nor 2.
        long value = 0;
        switch (currency)
        {
            case 1:
                value = PlayerManager.ins().UserGem;
                break;
            case 2:
                value = PlayerManager.ins().UserGold;
                break;
        }
        txt_Cash.text = Util.NumberFractile(value);
    }
    private Sprite GetCurrencySprite()
    {
        Sprite img = null;
        switch (currency)
        {
            case 1:
                img = SpriteManager.ins().LoadGemIcon("ruby_mall_00");
                break;
            case 2:
                img = SpriteManager.ins().LoadGoldIcon("gold_mall_00");
                break;
        }
        return img;
    }

    public void BuyRefresh()
    {
        BuddiesProtocol.GetIns().refreshGlobalPVFList();
        // Closes at once, without waiting for the server's reply.
        Close();
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
    }
}
