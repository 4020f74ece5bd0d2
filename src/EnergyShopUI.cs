/*
 * Shows an energy shop panel with the player's energy and gold balances, following their change
 * events while enabled. Open spawns one pooled item per mall row in display area "101" that is
 * marked for sale. Balance changes animate through the UpdateFund counters set up in Awake.
 * Disabling despawns the "EnergyShopItem" pool and resets the sibling counter, so each Open
 * rebuilds the list from index zero. WaitServerReturn and ServerReturn bracket a server request
 * with a spinning loading panel.
 */
using System.Collections;
using PathologicalGames;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class EnergyShopUI : MonoBehaviour
{
    public UpdateFund updateFund;
    public GameObject prefab_Commodity;
    public Transform CommodityContainer;
    public GameObject panel_Loading;
    [Space(10)] public Text txt_Energy;
    public Image img_Gem;
    public Text txt_Gem;
    /// <summary>
    /// Next sibling index for a spawned item; Open also reads it to choose the container pivot.
    /// </summary>
    int count = 0;
    List<string> commodities = new List<string>();
    Coroutine loadingCoroutine;

    public enum ObjectType
    {
        Tool = 1,
        Commodity = 2
    }

    private void Awake()
    {
        updateFund.Init(UpdateFund.Field.Energy, txt_Energy);
        // The panel's second balance (img_Gem, txt_Gem) shows the player's gold.
        updateFund.Init(UpdateFund.Field.Gold, txt_Gem);

        // The id list is built once here and reused by every later Open.
        commodities = TableManager.ins().get_Mall_All().Where(item => item["display_area"] == "101" && item["sales"] == "1").Select(item => item["id"]).ToList();

        panel_Loading.SetActive(false);

        img_Gem.sprite = SpriteManager.ins().LoadGoldIcon("gold_mall_00");
    }

    void OnEnable()
    {
        PlayerManager.ins().OnEnergyUpdate += UpdateEnergy;
        PlayerManager.ins().OnGoldUpdate += UpdateGold;

        txt_Energy.text = PlayerManager.ins().EnergyNow.ToString();
        txt_Gem.text = Util.NumberFractile(PlayerManager.ins().UserGold);
    }

    void OnDisable()
    {
        // Returning items to the pool here keeps the next Open from stacking a second copy of the
        // list.
        PoolManager.Pools["EnergyShopItem"].DespawnAll();
        count = 0;
        PlayerManager.ins().OnEnergyUpdate -= UpdateEnergy;
        PlayerManager.ins().OnGoldUpdate -= UpdateGold;
    }

    void UpdateEnergy(short value)
    {
        updateFund.CountToValue(UpdateFund.Field.Energy, value, 1f, false);
    }

    void UpdateGem(int value)
    {
        updateFund.CountToValue(UpdateFund.Field.Gem, value, 1f, true);
    }

    void UpdateGold(long value)
    {
        updateFund.CountToValue(UpdateFund.Field.Gold, value, 1f, true);
    }

    public void Open()
    {
        gameObject.SetActive(true);
        LoadToolItem();
        LoadCommodity();
        // With fewer than three items the pivot is centred so the row is centred; with three or
        // more it sits on the left edge so the row starts there.
        CommodityContainer.GetComponent<RectTransform>().pivot = new Vector2(count < 3 ? 0.5f : 0.0f, 0.5f);
        // Clears any scroll offset left from an earlier opening.
        CommodityContainer.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    void LoadToolItem()
    {
    }

    void LoadCommodity()
    {
        for (int i = 0; i < commodities.Count; i++)
        {
            EnergyShopItem item = PoolManager.Pools["EnergyShopItem"].Spawn(prefab_Commodity, CommodityContainer).GetComponent<EnergyShopItem>();
            item.LoadContent(ObjectType.Commodity, commodities[i]);
            // Items take consecutive sibling indices in table order.
            item.transform.SetSiblingIndex(count++);
        }
    }

    public void WaitServerReturn()
    {
        panel_Loading.SetActive(true);
        loadingCoroutine = StartCoroutine(LoadingRunCircle());
    }

    IEnumerator LoadingRunCircle()
    {
        RectTransform RT_Rotor = panel_Loading.transform.GetChild(0).GetComponent<RectTransform>();
        while (true)
        {
            float angle = RT_Rotor.localEulerAngles.z;
            // Taking 5 degrees off each frame turns the spinner clockwise; the loop has no exit,
            // so only ServerReturn or deactivating the object ends it.
            RT_Rotor.localEulerAngles = new Vector3(0, 0, angle - 5f);
            yield return null;
        }
    }

    public void ServerReturn()
    {
        if (loadingCoroutine != null)
        {
            StopCoroutine(loadingCoroutine);
            loadingCoroutine = null;
        }
        panel_Loading.SetActive(false);
    }
}
