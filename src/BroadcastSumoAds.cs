/*
 * Cycles a UI image through ad sprites in shuffled order while the object is enabled, first after
 * two seconds and then every three seconds. The order comes from a list of indices 0 to 4,
 * reshuffled each time a pass through the sprites ends. A public hook forwards to the warning UI's
 * install-link method.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BroadcastSumoAds : MonoBehaviour
{
    #region 變數參數 Parameter
    public Image                img_ads;
    public List<Sprite>         ads;

    private List<int>           Iads;
    private int                 i;
    #endregion
    public BroadcastSumoAds()
    {
        ads = new List<Sprite>();
        Iads = new List<int>() { 0, 1, 2, 3, 4 };
    }
    void Start()
    {
        // Shuffles by sorting the indices on a fresh random GUID per element.
        Iads = Iads.OrderBy(a => System.Guid.NewGuid()).ToList();
    }
    private void OnEnable()
    {
        InvokeRepeating("PlayAds", 2, 3);
    }
    private void OnDisable()
    {
        CancelInvoke();
    }
    private void PlayAds()
    {
        if (i < ads.Count)
        {
            img_ads.sprite = ads[Iads[i]];
            i++;
            return;
        }
        i = 0;
        // When a pass ends, the position is reset and the order reshuffled. The recursive call
        // shows the first sprite of the new order in the same tick, and it is skipped when there
        // are no sprites, so an empty list never recurses.
        Iads = Iads.OrderBy(a => System.Guid.NewGuid()).ToList();
        if (ads.Count > 0)
            PlayAds();
    }
    public void DirectToDownloadSumo()
    {
        WarningUI.Ins().DirectToSumoInstallLink();
    }
}
