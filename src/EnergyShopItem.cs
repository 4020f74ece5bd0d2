/*
 * Displays one energy-shop entry and sends its purchase request. LoadContent stores the entry's
 * type and ID. For a commodity, it also fills the icon, the localized name and description, and
 * the price from the entry's mall table row. OnClick later reads the stored type and ID, so
 * LoadContent has to run first. Tool entries are stored but left unfilled, and clicking them does
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnergyShopItem : MonoBehaviour
{
    public EnergyShopUI.ObjectType Type { get; private set; }
    public string ID { get; private set; }

    public Image img_Icon;
    public Text txt_Name, txt_Description;

    [Space(10f)]
    public GameObject obj_ToolBar;
    public Text txt_Remaining;

    [Space(10f)]
    public GameObject obj_PriceBar;
    public Text txt_Price;
    public Image img_Currency;

    //================================== Function =========================================
    public void LoadContent(EnergyShopUI.ObjectType type, string id)
    {
        Type = type;
        ID = id;

        switch (Type)
        {
            case EnergyShopUI.ObjectType.Tool:
                break;

            case EnergyShopUI.ObjectType.Commodity:
                System.Collections.Generic.Dictionary<string, string> mall = TableManager.ins().get_Mall(ID);


                img_Icon.sprite = SpriteManager.ins().LoadEnergyIcon(mall["icon_id"]);


                txt_Name.text = Localization.ins().Get_Text("name_" + ID);
                txt_Description.text = Localization.ins().Get_Text("ant_" + ID);


                obj_ToolBar.SetActive(false);


                // Parsed with int.Parse, so a non-numeric currency cell throws here and the price
                // bar stays unfilled. Index 5 gets a "$ " prefix and a null sprite, because
                // LoadCurrency has no case for it.
                int currencyIndex = int.Parse(mall["currency"]);
                obj_PriceBar.SetActive(true);


                txt_Price.text = (currencyIndex == 5 ? "$ " : string.Empty)
                    + (mall["buy"]);


                img_Currency.gameObject.SetActive(true);
                img_Currency.sprite = LoadCurrency(currencyIndex);
                break;
        }
    }


    /// <summary>
    /// Maps the mall currency index to an icon: 1 is gold, 2 is the achievement bonus image and 3
    /// is gem. Index 4 and any other value yield null.
    /// </summary>
    Sprite LoadCurrency(int index)
    {
        switch (index)
        {
            case 1: return SpriteManager.ins().LoadGoldIcon("gold_mall_00");
            case 2: return AchieveManager.ins().Img_Bonus;
            case 3: return SpriteManager.ins().LoadGemIcon("ruby_mall_00");
            case 4: return null;

            default: return null;
        }
    }


    public void OnClick ()
    {
        switch (Type)
        {
            case EnergyShopUI.ObjectType.Tool:
                break;

            case EnergyShopUI.ObjectType.Commodity:
                // Once the request is sent, the energy UI is switched into its wait-for-server
                // state.
                MallProtocol.GetIns().buyMallItem(6, ID, 1);
                OptionSetting.ins().energyUI.WaitServerReturn();
                break;
        }
    }
}
