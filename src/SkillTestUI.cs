/*
 * Binds a test panel's sliders, input fields, dropdowns and buttons to a skill-testing scene
 * through SkillTestManager.ins(). Each slider and its input field mirror each other, and the mass
 * slider also sets an enemy's Rigidbody mass. The dropdowns switch the enemy mode and show or hide
 * tdLimit, the reset button alternates between starting and resetting a fight, and the skill
 * button fires a counter attack. Listeners are attached in Start, so every referenced UI field
 * must be assigned before it runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillTestUI : MonoBehaviour
{
    public Slider slider_Force;
    public InputField input_ForceValue;

    public Slider slider_Mass;
    public InputField input_MassValue;

    public Dropdown dropdownAP;

    public Dropdown dropdownView;

    public Button btn_Reset;

    public Text tx_ResetNFight;

    public bool gameStart;

    public Button btn_Skill;

    [Space(10)]
    public GameObject tdLimit;

    void Start()
    {
        // The slider and field update each other, and a typed value outside the slider range is
        // clamped and written back into the field.
        slider_Force.onValueChanged.AddListener((a) => { OnForceValueChange(); });
        input_ForceValue.onValueChanged.AddListener((a) => { OnForceTextChange(); });

        slider_Mass.onValueChanged.AddListener((a) => { OnMassValueChange(); });
        input_MassValue.onValueChanged.AddListener((a) => { OnMassTextChange(); });

        dropdownAP.onValueChanged.AddListener((a) => { OnModeChange(); });

        dropdownView.onValueChanged.AddListener((a) => { OnViewChange(); });

        EventTriggerListener.Get(btn_Reset.gameObject).onClick += OnClick;
        EventTriggerListener.Get(btn_Skill.gameObject).onClick += OnClick;
    }

    void OnForceValueChange()
    {
        input_ForceValue.text = slider_Force.value.ToString();

    }
    void OnForceTextChange()
    {
        float value;
        // Unparsable or partial text such as "-" is ignored, leaving the slider unchanged.
        if (float.TryParse(input_ForceValue.text, out value))
        {
            slider_Force.value = value;
        }
    }

    void OnMassValueChange()
    {
        input_MassValue.text = slider_Mass.value.ToString();
        // Requires enemys to hold at least one entry with a Rigidbody; only the first one's mass
        // changes.
        SkillTestManager.ins().enemys[0].GetComponent<Rigidbody>().mass = slider_Mass.value;
    }
    void OnMassTextChange()
    {
        float value;
        if (float.TryParse(input_MassValue.text, out value))
        {
            slider_Mass.value = value;
        }
    }

    void OnModeChange()
    {
        // Index 0 selects passive mode, and any other index selects active mode.
        if (dropdownAP.value == 0)
        {
            Debug.Log("-Passive Mode-");
            SkillTestManager.ins().EnemyMode(false);
        }
        else
        {
            Debug.Log("-Active Mode-");
            SkillTestManager.ins().EnemyMode(true);
        }
    }

    void OnViewChange()
    {
        if (dropdownView.value == 0)
        {
            tdLimit.SetActive(false);
        }
        else
        {
            tdLimit.SetActive(true);
        }
    }


    void OnClick(GameObject go)
    {
        if (go == btn_Reset.gameObject)
        {
            // gameStart starts false, so the first press calls StartFighting and relabels the
            // button "Reset", and the next press resets the fight.
            gameStart = !gameStart;
            if (!gameStart)
            {
                tx_ResetNFight.text = "Fight";
                SkillTestManager.ins().ResetFighting();
            }
            else
            {
                tx_ResetNFight.text = "Reset";
                SkillTestManager.ins().StartFighting();
            }

        }

        if(go == btn_Skill.gameObject)
        {
            // The force is truncated to an int, so 7.8 is passed as 7.
            SkillTestManager.ins().player.GetComponent<PlayerSkill>().DoCounterAttack((int)slider_Force.value, 0, 0, 3);
        }

        
    }
}
