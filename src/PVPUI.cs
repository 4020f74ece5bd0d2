using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu's player-versus-player panel (MenuUI.panel_PVP, PanelUI.PVP). It leads to the ranked
/// competition (panel_Tradition, PanelUI.PVT) and checks the energy a fight costs.
/// </summary>
public class PVPUI : MonoBehaviour
{
    public enum FightMode
    {
        Traditional,
    }

    public TraditionalUI panel_Tradition;
    [Header("排位賽入口")]
    public Image img_Rank;
    public Text txt_RankName;

    private void OnEnable()
    {
        TraditionalRefresh();
    }

    /// <summary>
    /// Enough energy lets the fight start. Otherwise the energy shop opens and the fight does not
    /// start.
    /// </summary>
    public static bool FightCheck(FightMode mode, int energyCost)
    {
        if (PlayerManager.ins().EnergyNow < energyCost)
        {
            OptionSetting.ins().energyUI.Open();
            return false;
        }
        return true;
    }

    /// <summary>Opens the ranked competition over this panel; the actor model steps aside.</summary>
    public void OpenTradition()
    {
        MenuUI.ins().panel_Actor.Display(ActorUI.DisplayOption.None);
        panel_Tradition.gameObject.SetActive(true);
    }

    /// <summary>
    /// Brings the entry to the ranked competition up to date with the player's rank, which a ranked
    /// game may have changed.
    /// </summary>
    public void TraditionalRefresh()
    {
        img_Rank.sprite = SpriteManager.ins().LoadRankIcon(PlayerManager.ins().UserRankId);
        txt_RankName.text = Localization.ins().Get_Text("name_rank_" + PlayerManager.ins().UserRankId);
    }

    public void ClosePanel()
    {
        MenuUI.ins().OpenedPanel = PanelUI.PVP;
        MenuUI.ins().OpenPanel(PanelUI.Town);
    }

    /// <summary>
    /// A ranked match that could not start: the competition's panels slide back in.
    /// </summary>
    public void PVTUIMoveIn()
    {
        panel_Tradition.MatchingClearScene(false);
    }
}
