/*
 * Handles the battle's options button and skill-info button: the options button toggles a panel
 * open and shut, and the skill-info button toggles the HUD's skill readout. The skill-info button
 * is shown only when the loaded scene index is 2.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionUI : MonoBehaviour {

    public Button btn_Option;
    private bool optionOn;
    public Transform panel;

    public Button btn_DeleteTestSkill;
    public Button btn_SkillInfo;
    public Button btn_ExitPVP;

	// Use this for initialization
	void Start () {
        // Both buttons share one handler, which tells them apart by the clicked GameObject.
        EventTriggerListener.Get(btn_Option.gameObject).onClick = OnButtonClick;
        EventTriggerListener.Get(btn_SkillInfo.gameObject).onClick = OnButtonClick;
	}

    void OnButtonClick(GameObject go)
    {
        if (go == btn_Option.gameObject)
        {
            optionOn = !optionOn;
            if (optionOn)
            {
                panel.gameObject.SetActive(true);
            }
            else
            {
                panel.gameObject.SetActive(false);
            }
        }
        if (go == btn_SkillInfo.gameObject)
        {
            GameUI.ins().Panel_HUD.SkillInfo();
        }
    }

    void OnLevelWasLoaded(int level)
    {
        if (level == 2)
        {
            btn_SkillInfo.gameObject.SetActive(true);
        }
        else
        {
            btn_SkillInfo.gameObject.SetActive(false);
        }
    }
}
