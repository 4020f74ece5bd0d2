/*
 * Drives one shop tile, loading name, icon, price and currency either from the skill or avatar
 * tables by itemId and itemType, or from a mall row passed to the second LoadItem overload.
 * buyAmount counts purchases and, weighed against iBuyFree and iBuyLimit, decides whether the tile
 * shows a free label, a price or the sold marker. ShowInfo copies the tile into the shared
 * IAPItemInfo popup and keeps a reference, so the avatar and chest events subscribed while enabled
 * can raise buyAmount, refresh the tile and update or close that popup. shopUI must be assigned
 * before loading, since SetCurrency reads its sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MyIAPItem : MonoBehaviour
{
    /// <summary>
    /// Set only by the row overload of LoadItem; when true the tile also listens to RewardTooltip's
    /// chest event, and IAPItemInfo.Purchase forwards it.
    /// </summary>
    public bool isSimplify {get; private set;}

    public Text title;

    public Text description;

    public bool uppercase = false;

    public Image icon;

    public Text[] price;

    public Image img_Currency;

    public GameObject buyButton;

    public GameObject buyTrigger;

    public Text lockedLabel;

    public GameObject[] hideOnUnlock;

    public GameObject[] showOnUnlock;

    public GameObject sold;

    public Slider skillSlider;

    public GameObject selected;

    public GameObject selectButton;

    public GameObject deselectButton;

    private Toggle selCheck;

    public string itemId;
    /// <summary>
    /// Purchases made so far; compared with iBuyFree and iBuyLimit in UpdateState and
    /// OnChestUpdate.
    /// </summary>
    public int buyAmount;
    public bool buyAll;
    public ItemType itemType;

    public string iName;
    public string iLv;
    public string iIcon;
    public string iInfo;
    public string iType;
    public ShopType iShopType;
    /// <summary>
    /// Number of leading purchases shown as free.
    /// </summary>
    public int iBuyFree;
    /// <summary>
    /// Paid purchases allowed after the free ones; UpdateState treats zero as unlimited.
    /// </summary>
    public int iBuyLimit;
    public int iBuybasePrice;
    int iSellPrice;
    public int iCurrency; //1:桃币 2:元宝 3:球币

    public string iIntro;

    int iCurrentPrice;

    [HideInInspector]
    public ShopUI shopUI;

    Dictionary<string, string> itemData = new Dictionary<string, string>();

    InventorySys.SkillItem skitem;

    private void OnEnable()
    {
        PlayerManager.ins().OnAvatarUpdate += OnAvatarUpdate;
        PlayerManager.ins().uiOpenChest.OnCloseChestID += OnChestUpdate;

        // RewardTooltip is joined only for simplified tiles; OnDisable removes the handler anyway,
        // which has no effect when it was never added.
        if (isSimplify)
        {
            RewardTooltip.ins().OnCloseChestID += OnChestUpdate;
        }
        
    }

    void Start()
    {
        if (selectButton != null)
        {
            selCheck = selectButton.GetComponent<Toggle>();
            if (selCheck != null)
            {
                // Joining the parent's ToggleGroup lets only one tile's select toggle be on at a
                // time.
                selCheck.group = transform.parent.GetComponent<ToggleGroup>();
            }
        }

        sold.transform.Find("Text").GetComponent<Text>().text = Localization.ins().Get_Text("soldout");
    }

    void OnDisable()
    {
        PlayerManager.ins().OnAvatarUpdate -= OnAvatarUpdate;
        PlayerManager.ins().uiOpenChest.OnCloseChestID -= OnChestUpdate;
        RewardTooltip.ins().OnCloseChestID -= OnChestUpdate;
    }

    public void LoadItem()
    {
        switch (itemType)
        {
            case ItemType.Skill:
                itemData = TableManager.ins().get_Skill_Data(itemId);
                iName = Localization.ins().Get_Text("name_" + itemId);
                iLv = itemData["lv"];
                iIcon = itemData["icon"];
                iType = itemData["type"];
                iShopType = ShopType.Skill;
                iBuyLimit = int.Parse(itemData["purchase_quantity"]);
                iBuybasePrice = int.Parse(itemData["basic_cost"]);
                SetCurrency(1);

                title.text = iName;
                description.text = Localization.ins().Get_Text(iType);
                icon.sprite = SpriteManager.ins().LoadSkillIcon(iIcon, (ItemType) System.Enum.Parse(typeof(ItemType), iType));

                // Price grows with purchases as base × (buyAmount + 1); e.g. base 100 after two
                // buys gives 300.
                iCurrentPrice = iBuybasePrice + buyAmount * iBuybasePrice;
                price[0].text = iCurrentPrice.ToString();
                skillSlider.gameObject.SetActive(true);
                updataSkillSlider();

                break;

            case ItemType.Avatar:
                // An avatar the player already owns shows the sold marker before its data is read.
                if (PlayerManager.ins().ContainAvatar(itemId))
                    sold.SetActive(true);
                itemData = TableManager.ins().get_Avatar_Data(itemId);
                iName = Localization.ins().Get_Text("name_" + itemId);
                iIcon = itemData["icon_id"];
                iInfo = Localization.ins().Get_Text("info_" + itemId);
                // Parsing to ItemType and back turns a type given as a number into the enum's
                // name, used below as the localization key.
                iType = ((ItemType) System.Enum.Parse(typeof(ItemType), itemData["type"])).ToString();
                iShopType = ShopType.Avatar;
                iBuyLimit = 1;
                iBuybasePrice = int.Parse(itemData["buy"]);
                iCurrentPrice = iBuybasePrice;
                SetCurrency(int.Parse(itemData["currency"]));

                title.text = iName;
                description.text = Localization.ins().Get_Text(iType);
                icon.sprite = SpriteManager.ins().LoadAvatarIcon(iIcon, (ItemType) System.Enum.Parse(typeof(ItemType), iType));
                price[0].text = iBuybasePrice.ToString();

                break;

            case ItemType.Tool:
                break;
        }
        // Shared by both branches; an avatar's limit is 1, so one purchase marks it sold.
        if (buyAmount == iBuyLimit)
        {
            sold.SetActive(true);
        }
    }

    void updataSkillSlider()
    {
        long haveExp = PlayerManager.ins().FindCertainSkill(itemId).exp;
        long currentMaxExp = long.Parse(TableManager.ins().get_SkillLv_Data(itemId, PlayerManager.ins().FindCertainSkill(itemId).lv.ToString())["exp"]);
        // Fill is the share of the current level's experience, e.g. 30 of 120 gives 0.25.
        skillSlider.value = (float)haveExp / (float)currentMaxExp;
        skillSlider.transform.GetChild(3).GetComponent<TMPro.TMP_Text>().text = PlayerManager.ins().FindCertainSkill(itemId).lv.ToString();
        // From level 10 on the label shows only the experience, without the level maximum.
        skillSlider.transform.GetChild(4).GetComponent<TMPro.TMP_Text>().text = haveExp + (PlayerManager.ins().FindCertainSkill(itemId).lv >= 10 ? string.Empty : "/" + currentMaxExp);
        // At or above the maximum, child 2 is shown and the fill turns red; otherwise child 2 is
        // hidden and the fill goes back to blue.
        if (haveExp >= currentMaxExp)
        {
            skillSlider.transform.GetChild(2).gameObject.SetActive(true);
            skillSlider.transform.GetChild(1).GetChild(0).GetComponent<Image>().color = Color.red;
        }
        else
        {
            skillSlider.transform.GetChild(2).gameObject.SetActive(false);
            skillSlider.transform.GetChild(1).GetChild(0).GetComponent<Image>().color = new Color(0f, 0.7f, 1f, 1f);
        }
    }

    public void LoadItem(Dictionary<string, string> data, ShopType shopType, bool isSimplify = false)
    {
        this.isSimplify = isSimplify;

        if(isSimplify)
        {
            // Removing before adding keeps repeated loads from subscribing the handler twice.
            RewardTooltip.ins().OnCloseChestID -= OnChestUpdate;
            RewardTooltip.ins().OnCloseChestID += OnChestUpdate;
        }
        itemId = data["id"];
        iName = Localization.ins().Get_Text("name_" + data["id"]);

        if (shopType == ShopType.Gold)
        {
            iIcon = data["icon_id"];
            icon.sprite = SpriteManager.ins().LoadGoldIcon(iIcon);
        }
        else if (shopType == ShopType.Chest)
        {
            iIcon = data["icon_id_mall"];
            icon.sprite = SpriteManager.ins().LoadChestPackage(iIcon, int.Parse(data["package"]), SpriteManager.ChestState.Mall);
        }

        iIntro = Localization.ins().Get_Text("info_" + data["id"]);
        iInfo = Localization.ins().Get_Text("ant_" + data["id"]);

        iShopType = shopType;

        // get_paid and get_free are optional; when a row lacks them the fields keep their earlier
        // values.
        if (data.ContainsKey("get_paid"))
        {
            iBuyLimit = int.Parse(data["get_paid"]);
        }

        if (data.ContainsKey("get_free"))
        {
            iBuyFree = int.Parse(data["get_free"]);
        }

        // Mall rows use a flat price, unlike the skill formula above.
        iBuybasePrice = int.Parse(data["buy"]);
        iCurrentPrice = iBuybasePrice;
        SetCurrency(int.Parse(data["currency"]));

        title.text = iName;
        description.text = iIntro;

        UpdateState();
    }

    void SetCurrency(int i)
    {
        iCurrency = i;

        // Codes 1 to 3 pick a sprite from shopUI; 0, 4, 5 and any other code leave the current
        // sprite unchanged.
        switch (iCurrency)
        {
            case 1:
                img_Currency.sprite = shopUI.sprite_Gold;
                break;
            case 2:
                img_Currency.sprite = shopUI.sprite_Bonus;
                break;
            case 3:
                img_Currency.sprite = shopUI.sprite_Gem;
                break;
            case 4:
                break;
            case 5:
                break;
            case 0:
                break;
        }
    }

    IAPItemInfo iapItemInfo;

    public void ShowInfo()
    {
        iapItemInfo = OptionSetting.ins().shopUI.iapItemInfo;
        iapItemInfo.myIapItem = this;
        iapItemInfo.productId = itemId;

        /*商品名*/
        iapItemInfo.title.text = iName;
        iapItemInfo.icon.sprite = icon.sprite;
        iapItemInfo.shopType = iShopType;

        iapItemInfo.description.text = iInfo;

        // Same layout rule as IAPItemInfo.SetPrice: the price appears once the free purchases are
        // used up, the free label before that.
        iapItemInfo.price[0].GetComponent<RectTransform>().anchorMax = buyAmount >= iBuyFree ? new Vector2(0.75f, 1f) : Vector2.one;
        iapItemInfo.price[0].GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        iapItemInfo.price[0].text = (buyAmount >= iBuyFree) ? iCurrentPrice.ToString() : Localization.ins().Get_Text("mall_free");

        iapItemInfo.img_Currency.gameObject.SetActive((buyAmount >= iBuyFree));
        iapItemInfo.img_Currency.sprite = img_Currency.sprite;

        iapItemInfo.gameObject.SetActive(true);
    }

    void OnAvatarUpdate(string id)
    {
        if (itemId == id)
        {
            buyAmount++;
            sold.SetActive(true);
            // The popup is hidden only if this tile opened it through ShowInfo.
            if (iapItemInfo != null)
                iapItemInfo.gameObject.SetActive(false);
        }
    }

    void OnChestUpdate(string chestID)
    {
        if (chestID == itemId)
        {
            buyAmount++;
            UpdateState();
            if (iapItemInfo != null)
            {
                // Example: iBuyFree 1 and iBuyLimit 2; after the first buy buyAmount 1 shows the
                // price, and after the third, 3 is not below 3, so the popup closes.
                if (iBuyLimit == 0 || buyAmount < iBuyFree + iBuyLimit)
                {
                    iapItemInfo.SetPrice(buyAmount >= iBuyFree ? iCurrentPrice: 0);
                }
                else
                {
                    iapItemInfo.Close();
                }
            }
        }
    }

    public void UpdateState()
    {
        bool _soldout = false;
        if (iBuyLimit != 0 )
        {
            // Sold out once buyAmount reaches iBuyFree + iBuyLimit; a zero limit skips this check.
            if (!(buyAmount < iBuyFree + iBuyLimit) )
            {
                _soldout = true;
            }
        }

        bool isFree = buyAmount < iBuyFree;

        sold.SetActive(_soldout);
        // Gem-shop prices get a yen sign prefix; other shops show only the number beside the
        // currency icon.
        price[0].text = isFree ? Localization.ins().Get_Text("mall_free") : ((iShopType == ShopType.Gem ? "¥ ": string.Empty) + iCurrentPrice.ToString());
        img_Currency.gameObject.SetActive(!isFree);
    }
}
