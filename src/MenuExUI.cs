/*
 * Switches between the three menu panels by activating one and deactivating the other, and keeps
 * the last one so a back action can return to it. On start it opens the politician carousel. A
 * frame later it rotates the carousel to any politician already selected and opens that
 * politician's introduction, then fades the scene in. The first instance is exposed through ins()
 * for the panels to call.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;


public class MenuExUI : MonoBehaviour
{
    public enum PanelOption
    {
        None,
        ChoosePolitician,
        Introduction,
        ChooseOpponent
    }


    // Panel
    public ChoosePoliticianUI panel_ChoosePolitician;
    public PoliticianIntroductionUI panel_Introduction;
    public ChooseOpponentUI panel_ChooseOpponent;

    public PanelOption PreviousPanel;
    public PanelOption OpenedPanel;

    // Singleton
    private static MenuExUI pIns;

    /// <summary>
    /// Returns the first instance that ran Awake; later instances do not replace it.
    /// </summary>
    public static MenuExUI ins()
    {
        return pIns;
    }

    // ------------------------------------------------------------------------------------------ 
    // ===== Initialization ===== Initialization ===== Initialization ===== Initialization =====
    // ------------------------------------------------------------------------------------------

    private void Awake()
    {
        // Singleton
        if (pIns == null)
        {
            pIns = this;
        }

        // LoadScene
        if (GameObject.Find("OptionSetting") == null)
        {
            SceneManager.LoadSceneAsync((int)sceneType.LOAD);
        }
    }

    private void Start()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.OSXEditor:
                {
                    AddFriendCode.GetURLString();

                    break;
                }
        }

        Debug.Log("============================== MenuExUI ==============================");

        PlayerManager.ins().SetPoliticianSkills();
        OpenPanel(PanelOption.ChoosePolitician);
        StartCoroutine(IWaitingComplete());
    }

    private IEnumerator IWaitingComplete()
    {
        yield return null;

        // A non-zero ID means a politician was selected earlier, so the carousel is rotated back
        // to it.
        if (PlayerManager.ins().selectPoliticianID != 0)
        {
            // Caps the rotations at n, the number of distinct politicians; each appears twice in
            // the strip, n slots apart, so a matching panel reaches the centre in fewer steps.
            int count = TableManager.ins().get_Enemy_All().Where<System.Collections.Generic.Dictionary<string, string>>(table => table["s_id_1"] != "0").Count<System.Collections.Generic.Dictionary<string, string>>();

            while (!(string.Equals(panel_ChoosePolitician.GetCenterNode().Value.name, PlayerManager.ins().selectPoliticianID.ToString())))
            {
                panel_ChoosePolitician.CycleLeftRight((int)ChoosePoliticianUI.DirectionOption.Left);

                // Each int-overload step also snaps the strip and plays a pose.
                if ((--count) <= 0) { break; }
            }

            // count stays positive only when the loop stopped on a match, so an ID missing from
            // the strip leaves the carousel open instead.
            if (count > 0) { OpenPanel(PanelOption.Introduction); }
        }

        SceneTransition.ins.FadeOutClear(SceneTransition.ins.fadeCanvas);
    }

    // -------------------------------------------------
    // ===== 切換畫面 ===== 切換畫面 ===== 切換畫面 =====
    // -------------------------------------------------


    [EnumActionAttribute(typeof(PanelOption))]
    public void OpenPanel(int index)
    {
        OpenPanel((PanelOption)index);
    }

    public void OpenPanel(PanelOption panel)
    {
        // Opening the current panel again deactivates and reactivates it, rerunning its OnDisable
        // and OnEnable; PreviousPanel then equals the current panel.
        PreviousPanel = OpenedPanel;

        switch (PreviousPanel)
        {
            // Each panel does its setup and teardown in OnEnable and OnDisable, so toggling
            // activity here is what refreshes it.
            case PanelOption.ChoosePolitician: panel_ChoosePolitician.gameObject.SetActive(false); break;
            case PanelOption.Introduction: panel_Introduction.gameObject.SetActive(false); break;
            case PanelOption.ChooseOpponent: panel_ChooseOpponent.gameObject.SetActive(false); break;
        }

        OpenedPanel = panel;

        switch (OpenedPanel)
        {
            case PanelOption.ChoosePolitician: panel_ChoosePolitician.gameObject.SetActive(true); break;
            case PanelOption.Introduction: panel_Introduction.gameObject.SetActive(true); break;
            case PanelOption.ChooseOpponent: panel_ChooseOpponent.gameObject.SetActive(true); break;
        }
    }

    /// <summary>
    /// Only one previous panel is kept, so two calls in a row return to the starting panel.
    /// </summary>
    public void OpenPreviousPanel()
    {
        OpenPanel(PreviousPanel);
    }
}
