/*
 * Builds and runs the shop screen: on first start it fills the gold area from the mall table and
 * the chest areas from the chest-reward table, then hides any area holding too few children.
 * Skill, avatar and tool items arrive later through LoadItem, after UpdateShopItem asks the server
 * for the mall list. Each chest item is kept by id in chestDic so UpdateChestData can change its
 * buy count afterwards. While enabled, the screen follows time and currency events to keep the
 * balance texts and the midnight-refresh countdown current, and it drops those handlers when
 * disabled.
 */
using DG.Tweening;
using PathologicalGames;
using Sfs2X.Entities.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ShopUI : MonoBehaviour {
    public Text tx_Gold;
    public Text tx_Gem;
    public Text tx_Energy;
    public RectTransform totalContainer;
    public Transform skillContainer;
    public Transform avatarContainer;
    public Transform profileContainer;
    public Transform toolContainer;
    public Transform chestContainer;
    public RectTransform gemContainer;
    public RectTransform goldContainer;
    /// <summary>
    /// Starts true, so the first enable asks the server for the item list; later enables ask again
    /// only if something sets this back to true.
    /// </summary>
    [HideInInspector]
    public bool buy = true;
    List<string> mallList = new List<string>();
    Dictionary<string, string> mallDic = new Dictionary<string, string>();
    public Text tx_ShopInfo;
    public Text tx_SkillInfo;
    public Text tx_AvatarInfo;
    public Text tx_ProfileInfo;
    public Text tx_ToolInfo;
    public Text tx_ChestInfo;
    public GameObject myItemPrefab;
    public GameObject itemContainer;

    public IAPItemInfo iapItemInfo;

    Transform container;
    Dictionary<string, MyIAPItem> chestDic = new Dictionary<string, MyIAPItem>();
    public UpdateFund updateFund;
    DateTime dt;
    int h;
    int m;
    int s;
    bool finishLoad;

    public Sprite sprite_Gem, sprite_Gold, sprite_Bonus;

    // Use this for initialization
    void Start()
    {
        updateFund.Init(tx_Gem, tx_Gold);

        string displayfield = "display_area";
        mallList = TableManager.ins().get_Mall_List();
        for (int i = 0; i < mallList.Count; i++)
        {
            // The field is overwritten on each pass, so after the loop it holds only the last mall
            // row.
            mallDic = TableManager.ins().get_Mall(mallList[i]);
            if (mallDic["sales"] == "1" && mallDic[displayfield] == "7")
                CreateItem(mallDic, goldContainer, ShopType.Gold);
        }

        // A chest row is kept when it is on sale, belongs to this role or to everyone ("own" is
        // "0"), and sits in display area 1 or 5.
        List<Dictionary<string, string>> chestReward =

        TableManager.ins().get_All_Chest_Reward()
        .Where(list => list["sales"] == "1" && (list["own"] == PlayerManager.ins().RoleId || list["own"] == "0"))
        .ToList()
        .Where(list => list[displayfield] == "1" || list[displayfield] == "5")
        .ToList();

        for (int i = 0; i < chestReward.Count; i++)
        {            
            int index = int.Parse(chestReward[i][displayfield]);
            // Area 1 items are created with isSimplify set; area 5 items are not.
            CreateItem(chestReward[i], DisplayArea(index), ShopType.Chest, index == 1);
        }

        // Runs after every item above is spawned, so that each area's child count is final.
        DisplayContainer();
    }

    private void OnEnable()
    {
        dt = MimicSysTime.ins().GetSysDate();
        // The time left to midnight in whole hours and minutes. For example, 22:15 gives h = 1 and
        // m = 44.
        h = 23 - dt.Hour;
        m = 59 - dt.Minute;
        tx_ShopInfo.text =  Localization.ins().Get_Text("store_refresh")+" : " + string.Format("{0:00}"+ Localization.ins().Get_Text("hour")+"{1:00}"+ Localization.ins().Get_Text("minute"), h, m);
        MimicSysTime.ins().OnTimeUpdate += OnTimeUpdate;
        PlayerManager.ins().OnGemUpdate += OnGemUpdate;
        PlayerManager.ins().OnGoldUpdate += OnGoldUpdate;
        PlayerManager.ins().OnEnergyUpdate += OnEnergyUpdate;
        tx_Gem.text = Util.NumberFractile(PlayerManager.ins().UserGem);
        tx_Gold.text = Util.NumberFractile(PlayerManager.ins().UserGold);
        tx_Energy.text = PlayerManager.ins().EnergyNow.ToString() + "/" + PlayerManager.ins().EnergyMax.ToString();
        if (buy)
        {
            UpdateShopItem();
            buy = false;
        }
    }

    private void OnDisable()
    {
        MimicSysTime.ins().OnTimeUpdate -= OnTimeUpdate;
        PlayerManager.ins().OnGemUpdate -= OnGemUpdate;
        PlayerManager.ins().OnGoldUpdate -= OnGoldUpdate;
        PlayerManager.ins().OnEnergyUpdate -= OnEnergyUpdate;
        // Scrolls the shop back to the top, so the next opening starts there and not where
        // ToGemContainer or ToGoldContainer left it.
        totalContainer.anchoredPosition3D = Vector3.zero;
        if (MenuUI.ins().panel_Equip.gameObject.activeSelf)
        {
            MenuUI.ins().panel_Equip.UpdateCash(false);
        }
    }

    public void DisplayContainer()
    {
        // An area stays visible only when it has more than two children; areas for which
        // DisplayArea gives null are skipped.
        for (int i = 0; i <= 9; i++) {
            Transform obj = DisplayArea(i);
            if(obj!=null)
            obj.gameObject.SetActive(obj.childCount > 2);
        }
    }

    /// <summary>
    /// Product, FreeChest and any unmatched value give null, so callers must be able to handle a
    /// missing container.
    /// </summary>
    Transform DisplayArea(int Index) {
        switch (Index)
        {
            case (int)ShopDisplay.SkillItem:

                return skillContainer;

            case (int)ShopDisplay.Product:

                break;

            case (int)ShopDisplay.AvatarItem:

                return avatarContainer;

            case (int)ShopDisplay.ToolItem:

                return toolContainer;

            case (int)ShopDisplay.Chest:

                return chestContainer;

            case (int)ShopDisplay.Gem:

                return gemContainer;

            case (int)ShopDisplay.Gold:

                return goldContainer;

            case (int)ShopDisplay.FreeChest:

                break;

            case (int)ShopDisplay.ProfileItem:
                return profileContainer;
        }

        return null;
    }

    void OnGemUpdate(int value)
    {
        updateFund.CountToValue(UpdateFund.Field.Gem, value, 1, true);
    }

    void OnGoldUpdate(long value)
    {
        updateFund.CountToValue(UpdateFund.Field.Gold, value, 1, true);
    }

    void OnEnergyUpdate(short value)
    {
        tx_Energy.text = PlayerManager.ins().EnergyNow.ToString() + "/" + PlayerManager.ins().EnergyMax.ToString();
    }


    void OnTimeUpdate(DateTime dt)
    {
        h = 23 - dt.Hour;
        m = 59 - dt.Minute;
        s = 60 - dt.Second;
        tx_ShopInfo.text =  Localization.ins().Get_Text("store_refresh") + " : " + string.Format("{0:00}" + Localization.ins().Get_Text("hour") + "{1:00}" + Localization.ins().Get_Text("minute"), h, m);
        // This holds only at 23:59:59. The refresh is sent only if a time update lands on exactly
        // that second.
        if (h == 0 && m == 0 && s == 1)
        {
            UpdateShopItem();
        }
    }

    void UpdateShopItem()
    {
        Debug.Log("UpdateShopItem");
        MallProtocol.GetIns().getMallItemsList();
    }

    public void LoadItem(ISFSArray ar, ItemType type)
    {
        // Any other type keeps whatever container the last call set, which is null before the
        // first call.
        switch (type)
        {
            case ItemType.Skill:

                container = skillContainer;
                break;
            case ItemType.Avatar:

                container = avatarContainer;
                break;
            case ItemType.Tool:

                container = toolContainer;
                break;
        }

        for (int i = 0; i < ar.Size(); i++)
        {
            ISFSObject data = ar.GetSFSObject(i);
            string strId = data.GetUtfString("i");
            int iBuyAmount = data.GetInt("a");
            CreateItem(strId, iBuyAmount, type, container);
        }
    }

    public void UpdateChestData(string id, int buyAmount)
    {
        // Only chests added by the dictionary overload of CreateItem are found here; any other id
        // is just logged.
        if (chestDic.ContainsKey(id))
        {
            chestDic[id].buyAmount = buyAmount;
            chestDic[id].UpdateState();
        }
        else
        {
            Debug.LogError("Not Find " + id);
        }
    }

    public void CreateItem(string strId, int iBuyAmount, ItemType type, Transform container)
    {
        MyIAPItem myIAPItem = PoolManager.Pools["MyIAPItem"].Spawn(myItemPrefab, container).GetComponent<MyIAPItem>();
        myIAPItem.shopUI = this;
        myIAPItem.itemId = strId;
        myIAPItem.buyAmount = iBuyAmount;
        myIAPItem.itemType = type;
       
        // Runs after every field above is set, so the item loads with its final id, count and
        // type.
        myIAPItem.LoadItem();
    }
    public void CreateItem(Dictionary<string, string> chestDic, Transform container, ShopType shopType,bool isSimplify = false)
    {
        MyIAPItem myIAPItem = PoolManager.Pools["MyIAPItem"].Spawn(myItemPrefab, container).GetComponent<MyIAPItem>();
        myIAPItem.shopUI = this;

        myIAPItem.LoadItem(chestDic,shopType, isSimplify);

        if (shopType == ShopType.Chest)
        {
            // Chest ids must be unique: Dictionary.Add throws on a repeated id.
            this.chestDic.Add(chestDic["id"], myIAPItem);
        }
    }

    private void PurchaseFailed(string error)
    {
        WarningUI.Ins().BoxWarningMessage(error, WarningUI.ButtonsOption.OkOnly, false);
    }

    public void ToGemContainer()
    {
        // Negating the area's y brings that area to the top of the view. For example, a gem area
        // at y = -800 moves the whole container to y = 800, over one second.
        Vector3 position = new Vector3(0, -gemContainer.anchoredPosition3D.y, 0);
        totalContainer.DOAnchorPos3D(position, 1);
    }

    public void ToGoldContainer()
    {
        Vector3 position = new Vector3(0, -goldContainer.anchoredPosition3D.y, 0);
        totalContainer.DOAnchorPos3D(position, 1);
    }

    public void ClosePanel()
    {
        // Records the shop as the panel being left, then goes back to whichever panel was open
        // before it.
        MenuUI.ins().OpenedPanel = PanelUI.Shop;
        MenuUI.ins().OpenPanel(MenuUI.ins().PreviousPanel);
    }
}
