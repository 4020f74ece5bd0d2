/*
 * Shows the gold cost of expanding inventory slots and, when the player cannot afford it, makes
 * the confirm button close the equipment panel and open the shop.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExpandSlot : MonoBehaviour
{
    private InventorySys.Inventory inv;
    public Text tx_Info;
    private bool toShop;

    public int expandCost = 10000;
    public int expandAmount = 3;

    private void Start()
    {
        inv = MenuUI.ins().panel_Equip.mainInv;
    }

    private void OnEnable()
    {
        // Affordability is checked each time the panel is enabled, and toShop records the result
        // for the button handler.
        if (PlayerManager.ins().UserGold < expandCost)
        {
            tx_Info.color = Color.red;
            toShop = true;
        }
        else
        {
            tx_Info.color = Color.black;
            toShop = false;
        }
        tx_Info.text = "購買3格欄位需要 " + expandCost.ToString();
    }
    public void ExpandSlotsByGold()
    {
        // When the player cannot afford it, this closes both this panel and the equipment panel
        // before the shop loads.
        if (toShop)
        {
            gameObject.SetActive(false);
            MenuUI.ins().panel_Equip.gameObject.SetActive(false);
            OptionSetting.ins().LoadShopPanel();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void deactivateExpandSlots()
    {
        transform.gameObject.SetActive(false);
    }
}
