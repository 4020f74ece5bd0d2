/*
 * Runs a skill button's cooldown display. A click with enough rage and a finished cooldown empties
 * the cooldown fill and clears ableDoNextAction. CountCD, started on each enable, refills the fill
 * every frame and sets the flag again when it is full. Any other click makes the FightUI three
 * parents up show a notice.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SkillUI : MonoBehaviour
{
    public string id;
    public string title;
    public string img;
    float tempRageSave;

    public float cd = 3f;
    public int force = 1000;
    public int damage = 5;
    public int rageCost = 20;
    public bool ableDoNextAction = true;

    PlayerSkill playerSkill;
    PlayerHpNRage playerRage;
    FightUI fightUI;
    Button btn_skill;
    Image img_CD;
    Image img_Bg;
    Text tx_skill;

    void Start()
    {
        // Needs FightUI on the great-grandparent and children named "img_CoolDown" and "Text"; the
        // player comes from GameManagerAdv.
        fightUI = transform.parent.parent.parent.GetComponent<FightUI>();
        btn_skill = GetComponent<Button>();
        EventTriggerListener.Get(btn_skill.gameObject).onClick = OnButtonClick;
        img_CD = transform.Find("img_CoolDown").GetComponent<Image>();
        img_Bg = transform.GetComponent<Image>();
        tx_skill = transform.Find("Text").GetComponent<Text>();
        playerRage = GameManagerAdv.ins().player.GetComponent<PlayerHpNRage>();
        playerSkill = GameManagerAdv.ins().player.GetComponent<PlayerSkill>();
    }

    void OnEnable()
    {
        StartCoroutine(CountCD());
    }

    void OnButtonClick(GameObject go)
    {
        if (go == btn_skill.gameObject)
        {
            if(playerRage.CurrentRg >= rageCost)
            {
                if (ableDoNextAction)
                {
                    if (cd > 0)
                    {
                        ableDoNextAction = false;
                    }
                    else
                    {
                        ableDoNextAction = true;
                    }
                    ableDoNextAction = false;
                    img_CD.fillAmount = 0;
                }
                else
                {
                    StartCoroutine(fightUI.ShowNotice("Wait CD!"));
                }
            }
            else
            {
                StartCoroutine(fightUI.ShowNotice("Need More Rage!"));
            }
        }
    }

    IEnumerator CountCD()
    {
        // Wait one frame so Start has assigned the UI references.
        yield return null;
        // Checking enabled ends the loop when only the component is disabled, since that alone
        // does not stop coroutines.
        while (enabled)
        {
            if (!ableDoNextAction && img_CD.fillAmount != 1)
            {
                // Image.fillAmount clamps to 1, so the equality test can be met. With cd 3 and a
                // 60 fps frame of about 0.0167 s, each frame adds about 0.0056, and the fill
                // completes in about 3 s. A cd of 0 gives an infinite step that fills at once.
                img_CD.fillAmount += 1 / cd * Time.deltaTime;
                if (img_CD.fillAmount == 1)
                {
                    ableDoNextAction = true;
                }
            }
            // While the battle is in the ready state, the cooldown is held complete every frame.
            if(BattleSetup.ins().GameState == GAMESTATES.GAMESTATE_READY)
            {
                img_CD.fillAmount = 1;
                ableDoNextAction = true;
            }
            yield return null;
        }
    }

    public void SetButtonColor(Color color)
    {
        img_Bg.color = color;
    }

    public void SkillLock()
    {
    }

    public void CutCDTime(float percent)
    {
        img_CD.fillAmount = 1;
        ableDoNextAction = true;
    }
}
