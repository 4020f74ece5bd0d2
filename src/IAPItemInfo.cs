/*
 * Backs the shared item-detail popup that MyIAPItem.ShowInfo fills and opens. Its buy buttons send
 * a mall purchase for productId and shopType, and the skill variants first record on the owning
 * tile whether one or all units were requested.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPItemInfo : MonoBehaviour
{
    public string productId;
    public ShopType shopType;
    public Text title;
    public Text description;
    public Image icon;
    public Text[] price;
    public Image img_Currency;
    public GameObject buyButton;

    [Header("Skill")] public Image[] imgs_Currency;
    public Text tx_BuyOneLabel;
    public Text tx_BuyAllLabel;
    public Text buyOnePrice;
    public Text buyAllPrice;
    public Text tx_LeftLabel;
    public Text tx_LeftAmount;
    /// <summary>
    /// Unit count sent by PurchaseAllSkill; the other purchase methods always send 1.
    /// </summary>
    public int amount = 1;
    public MyIAPItem myIapItem;

    void OnEnable()
    {
        buyButton.SetActive(true);
        description.gameObject.SetActive(true);
    }

    public void SetPrice(int priceValue)
    {
        // A nonzero price narrows the text to three quarters of the row, leaving room for the
        // currency icon; zero spans the full row and shows the localized free label.
        price[0].GetComponent<RectTransform>().anchorMax = priceValue != 0 ? new Vector2(0.75f, 1f) : Vector2.one;
        price[0].GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        price[0].text = (priceValue != 0) ? priceValue.ToString() : Localization.ins().Get_Text("mall_free");
        img_Currency.gameObject.SetActive(priceValue != 0);
    }

    public void Purchase()
    {
        // myIapItem must already be set, as ShowInfo does, because its isSimplify flag is
        // forwarded.
        MallProtocol.GetIns().buyMallItem((int) shopType, productId, 1, null, myIapItem.isSimplify);
    }

    public void PurchaseSkill()
    {
        myIapItem.buyAll = false;
        MallProtocol.GetIns().buyMallItem((int) shopType, productId, 1, null, false);
        Debug.Log("productId " + productId);
    }

    public void PurchaseAllSkill()
    {
        myIapItem.buyAll = true;
        MallProtocol.GetIns().buyMallItem((int) shopType, productId, amount, null, false);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
