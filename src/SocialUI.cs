/*
 * Switches the social screen between the friend, guild and rank panels. Each switch hides all
 * three panels and grays their buttons, then opens the chosen panel and turns its button white.
 * Enabling the screen opens the friend panel. Index 2 shows a not-open-yet warning instead, and
 * ClosePanel records Social as the opened panel before opening Town.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using PathologicalGames;

public class SocialUI : MonoBehaviour
{
    /// <summary>
    /// Values match the indexes ShowPanel receives from buttons.
    /// </summary>
    public enum SocialTab
    {
        buddy = 1,
        guild = 2,
        rank = 3,
    }

    //variable
    public Image btn_Friend;
    public Image btn_Guild;
    public Image btn_Rank;
    public GameObject panel_Friend;
    public GameObject panel_Guild;
    public RankingBoardUI panel_Rank;
    public Sprite[] sprite_Pos;
    public GameObject obj_Bg;

    //Event
    public void OnEnable()
    {
        ShowPanel(1);
    }

    //Button
    [EnumAction(typeof(SocialTab))]
    public void ShowPanel(int Index)
    {
        // Returns before Reset, so whichever panel is open stays open.
        if(Index == 2)
        {
            WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_NotOpenYet, 2.5f);
            return;
        }
        Reset();
        switch ((SocialTab)Index)
        {
            case SocialTab.buddy:
                panel_Friend.SetActive(true);
                btn_Friend.color = Color.white;
                break;
            case SocialTab.guild:
                panel_Guild.SetActive(true);
                btn_Guild.color = Color.white;
                break;
            case SocialTab.rank:
                // Activating the rank panel runs its OnEnable, which loads the RankScore tab.
                panel_Rank.gameObject.SetActive(true);
                btn_Rank.color = Color.white;
                break;
        }
    }
    //variable
    private void Reset()//初始化
    {
        panel_Friend.SetActive(false);
        panel_Guild.SetActive(false);
        panel_Rank.gameObject.SetActive(false);
        btn_Friend.color = Color.gray;
        btn_Guild.color = Color.gray;
        btn_Rank.color = Color.gray;
    }

    public void ClosePanel()
    {
        // OpenedPanel is set before OpenPanel is called.
        MenuUI.ins().OpenedPanel = PanelUI.Social;
        MenuUI.ins().OpenPanel(PanelUI.Town, 0);
    }
}
