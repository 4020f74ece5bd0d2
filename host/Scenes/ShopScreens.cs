using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The kept boot objects of the shops and the chests (InitScene, under "OptionSetting"): the shop with its item info and the
    /// "MyIAPItem" rows, the energy shop with its "EnergyShopItem" rows, the chest screen (PlayerManager.uiOpenChest) and the reward
    /// tooltip (RewardTooltip.ins()), with the two pools the shops spawn their rows from.
    /// </summary>
    static class ShopScreens
    {
        const string PrefabFolder = "host/shop/prefab/";

        public static void Build(Transform root, Transform canvas, OptionSetting option, PlayerManager player)
        {
            foreach (string name in new[] { "MyIAPItem", "EnergyShopItem" })
                Add<SpawnPool>(root, name + "Pool").poolName = name;

            option.shopUI = Shop(canvas);
            option.energyUI = EnergyShop(canvas);
            player.uiOpenChest = OpenChest(canvas);
            Tooltip(canvas);
        }

        /// <summary>The shop: the balances, the scrolled list of its sections (each a title and an info line above its rows), the
        /// buttons that scroll to the gems and the gold, and the item info.</summary>
        static ShopUI Shop(Transform canvas)
        {
            ShopUI shop = Add<ShopUI>(canvas, "ShopUI", false);
            Transform t = shop.transform;
            shop.updateFund = shop.gameObject.AddComponent<UpdateFund>();
            Transform cash = Node(t, "panel_Cash").transform;
            shop.tx_Gold = Add<Text>(cash, "tx_Gold");
            shop.tx_Gem = Add<Text>(cash, "tx_Gem");
            shop.tx_Energy = Add<Text>(cash, "tx_Energy");
            Btn(cash, "btn_ToGem").onClick.AddPersistentListener(shop, "ToGemContainer");
            Btn(cash, "btn_ToGold").onClick.AddPersistentListener(shop, "ToGoldContainer");
            shop.tx_ShopInfo = Add<Text>(t, "tx_ShopInfo");

            ScrollRect scroll = Add<ScrollRect>(t, "scroll_Shop");
            scroll.horizontal = false;
            shop.totalContainer = Add<VerticalLayoutGroup>(scroll.transform, "totalContainer").GetComponent<RectTransform>();
            scroll.content = shop.totalContainer;
            shop.skillContainer = Section(shop.totalContainer, "skillContainer", out shop.tx_SkillInfo);
            shop.avatarContainer = Section(shop.totalContainer, "avatarContainer", out shop.tx_AvatarInfo);
            shop.profileContainer = Section(shop.totalContainer, "profileContainer", out shop.tx_ProfileInfo);
            shop.toolContainer = Section(shop.totalContainer, "toolContainer", out shop.tx_ToolInfo);
            shop.chestContainer = Section(shop.totalContainer, "chestContainer", out shop.tx_ChestInfo);
            shop.gemContainer = (RectTransform)Section(shop.totalContainer, "gemContainer", out _);
            shop.goldContainer = (RectTransform)Section(shop.totalContainer, "goldContainer", out _);
            shop.myItemPrefab = Prefab("MyIAPItem", ShopRow);
            shop.iapItemInfo = ItemInfo(t);
            Btn(t, "btn_Close").onClick.AddPersistentListener(shop, "ClosePanel");
            return shop;
        }

        /// <summary>A section of the shop list: its title and info line, then the rows (it shows once it has rows).</summary>
        static Transform Section(Transform parent, string name, out Text info)
        {
            Transform section = Add<GridLayoutGroup>(parent, name).transform;
            section.gameObject.AddComponent<ToggleGroup>();
            Add<Text>(Add<Image>(section, "img_Title").transform, "Text");
            info = Add<Text>(section, "tx_Info");
            return section;
        }

        /// <summary>A row of the shop: title, description, icon, price with its currency, the buy button that opens the item
        /// info, the sold-out mark and the skill's level bar (fill, full mark, level, exp).</summary>
        static GameObject ShopRow()
        {
            MyIAPItem row = Add<MyIAPItem>(null, "MyIAPItem");
            row.gameObject.AddComponent<Image>();
            Transform t = row.transform;
            row.title = Add<Text>(t, "title");
            row.description = Add<Text>(t, "description");
            row.icon = Add<Image>(t, "icon");
            row.price = new[] { Add<Text>(t, "price") };
            row.img_Currency = Add<Image>(t, "img_Currency");
            Button buy = Btn(t, "buyButton");
            buy.onClick.AddPersistentListener(row, "ShowInfo");
            row.buyButton = buy.gameObject;
            row.sold = Node(t, "sold", false);
            row.sold.AddComponent<Image>();
            Add<Text>(row.sold.transform, "Text");
            row.skillSlider = Add<Slider>(t, "skillSlider", false);
            Transform bar = row.skillSlider.transform;
            Add<Image>(bar, "Background");
            Add<Image>(Node(bar, "Fill Area").transform, "Fill");
            Add<Image>(bar, "img_Full", false);
            Add<TextMeshProUGUI>(bar, "txt_Lv");
            Add<TextMeshProUGUI>(bar, "txt_Exp");
            return row.gameObject;
        }

        /// <summary>The item info over the shop: what the row shows, the buy button, and for skills buy one or all with their
        /// prices and what is left.</summary>
        static IAPItemInfo ItemInfo(Transform parent)
        {
            IAPItemInfo info = Add<IAPItemInfo>(parent, "IAPItemInfo", false);
            Transform t = info.transform;
            info.title = Add<Text>(t, "title");
            info.description = Add<Text>(t, "description");
            info.icon = Add<Image>(t, "icon");
            info.price = new[] { Add<Text>(t, "price") };
            info.img_Currency = Add<Image>(t, "img_Currency");
            Button buy = Btn(t, "buyButton");
            buy.onClick.AddPersistentListener(info, "Purchase");
            info.buyButton = buy.gameObject;
            Button one = Btn(t, "btn_BuyOne");
            one.onClick.AddPersistentListener(info, "PurchaseSkill");
            info.tx_BuyOneLabel = one.GetComponentInChildren<Text>();
            info.buyOnePrice = Add<Text>(one.transform, "buyOnePrice");
            Button all = Btn(t, "btn_BuyAll");
            all.onClick.AddPersistentListener(info, "PurchaseAllSkill");
            info.tx_BuyAllLabel = all.GetComponentInChildren<Text>();
            info.buyAllPrice = Add<Text>(all.transform, "buyAllPrice");
            info.imgs_Currency = new[] { Add<Image>(one.transform, "img_Currency"), Add<Image>(all.transform, "img_Currency") };
            Btn(t, "btn_Close").onClick.AddPersistentListener(info, "Close");
            // The row it shows is set when a row opens it.
            SceneWiring.LeaveEmpty(info, "myIapItem");
            return info;
        }

        /// <summary>The energy shop: energy and gold, the row of commodities, the spinner while a purchase waits, and close.</summary>
        static EnergyShopUI EnergyShop(Transform canvas)
        {
            EnergyShopUI shop = Add<EnergyShopUI>(canvas, "EnergyShopUI", false);
            Transform t = shop.transform;
            shop.updateFund = shop.gameObject.AddComponent<UpdateFund>();
            shop.txt_Energy = Add<Text>(t, "txt_Energy");
            shop.img_Gem = Add<Image>(t, "img_Gem");
            shop.txt_Gem = Add<Text>(shop.img_Gem.transform, "txt_Gem");
            shop.CommodityContainer = Add<HorizontalLayoutGroup>(t, "CommodityContainer").transform;
            shop.prefab_Commodity = Prefab("EnergyShopItem", EnergyRow);
            shop.panel_Loading = Node(t, "panel_Loading");
            shop.panel_Loading.AddComponent<Image>();
            Add<Image>(shop.panel_Loading.transform, "img_Rotor");
            Btn(t, "btn_Close").onClick.AddPersistentListener(shop, "Close");
            return shop;
        }

        /// <summary>A commodity of the energy shop, bought by a tap: icon, name, description, the tool bar and the price bar.</summary>
        static GameObject EnergyRow()
        {
            EnergyShopItem row = Add<EnergyShopItem>(null, "EnergyShopItem");
            row.gameObject.AddComponent<Image>();
            row.gameObject.AddComponent<Button>().onClick.AddPersistentListener(row, "OnClick");
            Transform t = row.transform;
            row.img_Icon = Add<Image>(t, "img_Icon");
            row.txt_Name = Add<Text>(t, "txt_Name");
            row.txt_Description = Add<Text>(t, "txt_Description");
            row.obj_ToolBar = Node(t, "obj_ToolBar");
            row.txt_Remaining = Add<Text>(row.obj_ToolBar.transform, "txt_Remaining");
            row.obj_PriceBar = Node(t, "obj_PriceBar");
            row.txt_Price = Add<Text>(row.obj_PriceBar.transform, "txt_Price");
            row.img_Currency = Add<Image>(row.obj_PriceBar.transform, "img_Currency");
            return row.gameObject;
        }

        /// <summary>
        /// The chest screen, tapped through (its image takes the taps): the stars and rank change, the chests it lays out, the
        /// coins (gold, gems, bonus, energy, exp, in that order), the card of each item and the list of them, and close.
        /// </summary>
        static UIOpenChest OpenChest(Transform canvas)
        {
            UIOpenChest chest = Add<UIOpenChest>(canvas, "UIOpenChest", false);
            chest.gameObject.AddComponent<Image>();
            Transform t = chest.transform;
            chest.scoreContent = Add<HorizontalLayoutGroup>(t, "scoreContent").transform;
            for (int i = 0; i < 3; i++) Add<Image>(chest.scoreContent, "img_Star" + i);
            chest.rankScoreContent = Node(t, "rankScoreContent").transform;
            chest.txt_Score = Add<Text>(chest.rankScoreContent, "txt_Score");

            chest.panel_Coins = Add<VerticalLayoutGroup>(t, "panel_Coins", false).transform;
            chest.img_Gold = Coin(chest.panel_Coins, "img_Gold", out chest.tx_Gold);
            chest.img_Gem = Coin(chest.panel_Coins, "img_Gem", out chest.tx_Gem);
            chest.img_Bonus = Coin(chest.panel_Coins, "img_Bonus", out chest.tx_Bonus);
            chest.img_Energy = Coin(chest.panel_Coins, "img_Energy", out chest.tx_Energy);
            chest.img_Exp = Coin(chest.panel_Coins, "img_Exp", out chest.tx_Exp);

            chest.updateCard = Add<UpdateItem>(t, "updateCard", false);
            chest.updateCard.img_Slot = Add<Image>(chest.updateCard.transform, "img_Slot");
            chest.updateCard.tx_getAmount = Add<Text>(chest.updateCard.transform, "tx_getAmount");
            chest.updateCard.slider_LvExp = Add<Slider>(chest.updateCard.transform, "slider_LvExp");

            chest.panel_Container = Add<GridLayoutGroup>(t, "panel_Container").transform;
            chest.simpleItem = Prefab("SimpleItem", () =>
            {
                SimpleItem item = Add<SimpleItem>(null, "SimpleItem");
                item.img_Icon = Add<Image>(item.transform, "img_Icon");
                item.txt_Amount = Add<Text>(item.transform, "txt_Amount");
                return item.gameObject;
            });
            chest.prefabChest = Prefab("Chest", () => Add<Image>(null, "Chest").gameObject);
            chest.Btn_Close = Btn(t, "Btn_Close");
            chest.Btn_Close.onClick.AddPersistentListener(chest, "Close");
            return chest;
        }

        static GameObject Coin(Transform panel, string name, out Text amount)
        {
            GameObject coin = Add<Image>(panel, name).gameObject;
            amount = Add<Text>(coin.transform, "tx_" + name.Substring(4));
            return coin;
        }

        /// <summary>The reward tooltip: the background and the reel with its title, five slots (icon and count) and confirm. Its own
        /// object stays active so that it answers RewardTooltip.ins(); Show opens the two panels.</summary>
        static void Tooltip(Transform canvas)
        {
            RewardTooltip tip = Add<RewardTooltip>(canvas, "RewardTooltip");
            Transform t = tip.transform;
            tip.panel_Bg = Node(t, "panel_Bg", false);
            tip.panel_Bg.AddComponent<Image>();
            tip.panel_Reel = Node(t, "panel_Reel", false);
            Transform reel = tip.panel_Reel.transform;
            tip.txt_Name = Add<Text>(reel, "txt_Name");
            tip.ItemContainer = Add<HorizontalLayoutGroup>(reel, "ItemContainer").transform;
            for (int i = 0; i < 5; i++)
            {
                Transform slot = Add<Image>(tip.ItemContainer, "Item" + i).transform;
                Add<Image>(slot, "img_Icon");
                Add<Text>(slot, "txt_Count");
            }
            // The slots are read from ItemContainer on the first reward.
            SceneWiring.LeaveEmpty(tip, "obj_Items");
            Btn(reel, "btn_Confirm").onClick.AddPersistentListener(tip, "Confirm");
        }

        /// <summary>A prefab of these screens, built once by the asset registry (which wires it as the editor would).</summary>
        static GameObject Prefab(string name, System.Func<GameObject> build)
        {
            AssetRegistry.RegisterPrefab(PrefabFolder + name, _ => build());
            return Resources.Load<GameObject>(PrefabFolder + name);
        }

        static Button Btn(Transform parent, string name) => InitScene.Btn(parent, name);

        static GameObject Node(Transform parent, string name, bool active = true) => InitScene.Node(parent, name, active);

        static T Add<T>(Transform parent, string name, bool active = true) where T : Component => InitScene.Add<T>(parent, name, active);
    }
}
