/*
 * Drives the player's character block in the menu: a model under actorPos with random idle
 * animations, and an info board with name, level, experience bar, currency, rank icon, water
 * slider and energy. Display picks which of the two parts are visible from DisplayOption flags. It
 * first calls StopLevelUp, which stops every coroutine on this component and snaps the level text
 * and experience bar back to PlayerManager values. An experience gain is animated by calling
 * SetSkillLevelUpData and then CharExpAddDisplay, and the animation ends in StopLevelUp. Level
 * requirements come from the "exp" column of the level table row for a level.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class ActorUI : MonoBehaviour
{


    public GameObject panel_InfoBoard;

    public Text tx_CharName;
    public Text tx_CharLv;
    public Text tx_CharExp;

    public Slider slider_CharExp;
    public Image img_ExpBar;

    public Text tx_Silver;
    public Text tx_Point;

    public Slider slider_water;

    public Image img_BtnRank;

    public Transform actorPos;

    [HideInInspector]
    public GameObject actorObject;

    public GameObject btn_RotateActor;

    GameObject actor;

    [HideInInspector]
    Animator actorAnim;


    /// <summary>
    /// Filled from PlayerManager.ActorInfo and read by position in LoadActorInfo(int, bool).
    /// </summary>
    object[] actorObj = new object[] { };

    /// <summary>
    /// Handle of the idle loop; null means no loop is running, and PlayIdleAnim checks it so a
    /// second loop is never started alongside the first.
    /// </summary>
    Coroutine coroutine_RandomIdle;

    int idleValue = 1;

    public Text tx_EnergyCond;
    public Text tx_EnergyRecoverTime;

    Dictionary<string, string> _levelInfo = new Dictionary<string, string>();

    /// <summary>
    /// Flags as bits: Info is 1, Actor is 2, All is 3; Display decodes them from the highest bit
    /// down.
    /// </summary>
    public enum DisplayOption
    {
        None = 0,
        Info = (1 << 0),
        Actor = (1 << 1),
        All = (Info | Actor),
    }


    private void Start()
    {
        LoadActorInfo();
    }

    /// <summary>
    /// Clearing the handle lets PlayIdleAnim start a fresh loop the next time the block is shown.
    /// </summary>
    void OnDisable()
    {
        if (coroutine_RandomIdle != null)
        {
            StopCoroutine(coroutine_RandomIdle);
        }
        coroutine_RandomIdle = null;
    }

    public void LoadSelfInfo()
    {
        MenuUI.ins().LoadCharUI(CharUI.self);
    }

    public void LoadActorInfo()
    {
        _levelInfo = TableManager.ins().get_Level(PlayerManager.ins().CharLevel.ToString());

        img_BtnRank.sprite = PlayerManager.ins().GetRankIcon();
        tx_CharName.text = PlayerManager.ins().CharName;
        tx_CharLv.text = PlayerManager.ins().CharLevel.ToString();
        CharExpRefresh();
        tx_Silver.text = Util.NumberFractile(PlayerManager.ins().UserGold);
        tx_Point.text = Util.NumberFractile(PlayerManager.ins().UserGem);

        // A model already under actorPos is reused, so repeated calls don't stack models; the
        // prefab named by BodyId is instantiated only when actorPos is empty.
        if (actorPos.childCount == 0)
        {
            actor = (GameObject)Resources.Load("Prefabs/Game/Actor/" + PlayerManager.ins().BodyId, typeof(GameObject));
            actorObject = (GameObject)Object.Instantiate(actor);
            actorObject.transform.SetParent(actorPos, false);
        }
        else
        {
            actorObject = actorPos.GetChild(0).gameObject;
        }

        {
            // Every call resets the scale to 1 and reassigns the StandBy controller, which
            // restarts the model's animator state.
            float scale = 1f;
            actorObject.transform.localScale = new Vector3(scale, scale, scale);
            actorAnim = actorObject.GetComponent<Animator>();
            actorAnim.runtimeAnimatorController = (RuntimeAnimatorController)Resources.Load("Prefabs/Game/Anim/StandBy", typeof(RuntimeAnimatorController));
            // The rotate button is pointed at whichever model is current, together with the
            // player's role id.
            btn_RotateActor.GetComponent<RotateObjectBYUI>().actor = actorObject.transform;
            btn_RotateActor.GetComponent<RotateObjectBYUI>().racialID = PlayerManager.ins().RoleId;
        }
    }

    public void Display(DisplayOption Opt)
    {
      // Halts any running experience animation and the idle loop and resets the experience display
      // at once, with no scale tween; the idle handle is cleared, so the loop is restarted cleanly
      // below.
      StopLevelUp(false);

        {
            if (Opt == DisplayOption.None)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);
        }

        // value starts at All + 1 = 4 and is halved to each flag; Opt >= flag tests the bit and
        // Opt % flag drops it. For All (3): 3 >= 2 shows the model, 3 % 2 = 1, then 1 >= 1 shows
        // the info board. For Info (1): 1 >= 2 hides the model, then 1 >= 1 shows the board.
        int value = (int)DisplayOption.All + 1;
        bool isTrue = false;

        // 判斷 Actor
        {
            value = value >> 1;
            isTrue = ((int)Opt >= value);
            Opt = (DisplayOption)((int)Opt % value);
        }
        btn_RotateActor.gameObject.SetActive(isTrue);
        actorPos.gameObject.SetActive(isTrue);

        // 角色動畫播放
        if (isTrue)
            PlayIdleAnim();

        // 判斷 Info
        {
            value = value >> 1;
            isTrue = ((int)Opt >= value);
            Opt = (DisplayOption)((int)Opt % value);
        }
        panel_InfoBoard.SetActive(isTrue);

    }



    /// <summary>
    /// 取得目前角色資訊區塊的顯示狀態
    /// </summary>
    /// <returns>The display state.</returns>
    public DisplayOption GetDisplayState()
    {
        // Flags are rebuilt from what is really active; activeInHierarchy is false while this
        // object itself is inactive, so a hidden block reports None.
        DisplayOption content = DisplayOption.None;

        // 檢查角色模型是否為顯示
        if (actorPos.gameObject.activeInHierarchy)
        {
            content += (int)DisplayOption.Actor;
        }

        // 檢查角色資訊版是否為顯示
        if (panel_InfoBoard.activeInHierarchy)
        {
            content += (int)DisplayOption.Info;
        }

        return content;
    }

    /// <summary>
    /// 回到排名時刷新水位
    /// </summary>
    public void RefreshRankWater()
    {
        slider_water.value = MenuUI.ins().panel_ScrollRankInfo.WaterHeight();

    }

    /// <summary>
    /// 角色經驗值重整
    /// </summary>
    public void CharExpRefresh()
    {
        _levelInfo = TableManager.ins().get_Level(PlayerManager.ins().CharLevel.ToString());
        // Ratio of current experience to the level's requirement; for example 250 of 1000 gives
        // 0.25, shown as "25.00%" and used as the slider value.
        float nowDisplayValue = (float)PlayerManager.ins().CharExp / float.Parse(_levelInfo["exp"]);
        tx_CharExp.text = (100d * nowDisplayValue).ToString("0.00") + "%";

        Debug.Log("Char Exp = "+ PlayerManager.ins().CharExp + " Upgrade exp "+ float.Parse(_levelInfo["exp"])) ;

        slider_CharExp.value = nowDisplayValue;
    }

    // 角色經驗值加算顯示
    long charExp;
    long charNewExp;
    bool isLevelUp;
    Coroutine coroutine_ExpDisplay;

    /// <summary>
    /// Stores the values CharExpAddDisplay reads, so it must be called first; isLevelUp marks the
    /// animated experience as belonging to the previous level.
    /// </summary>
    public void SetSkillLevelUpData(long exp, long newExp, bool isLevelUp = false)
    {
        charExp = exp;
        charNewExp = newExp;
        this.isLevelUp = isLevelUp;
    }


    public void CharExpAddDisplay()
    {
        // Stopping an earlier animation keeps only one running at a time.
        if (coroutine_ExpDisplay != null)
        {
            StopCoroutine(coroutine_ExpDisplay);
            coroutine_ExpDisplay = null;
        }
        coroutine_ExpDisplay = StartCoroutine(ICharExpAddDisplay(charExp, charNewExp, isLevelUp));
    }
    /// <summary>
    /// 變更角色顯示的 EXP
    /// </summary>
    /// <returns>The exp add display.</returns>
    public IEnumerator ICharExpAddDisplay(long exp, long newExp, bool isLvUp)
    {
        // After a level up the animated experience belongs to the level before the current one, so
        // that level's row gives the divisor.
        int lv = PlayerManager.ins().CharLevel - (isLvUp ? 1 : 0);
        long MaxExp = int.Parse(TableManager.ins().get_Level(lv.ToString())["exp"]);
        float scaleTime = 0f;
        float t = 0f;

        // Both tweens keep running until StopLevelUp pauses them; SetLoops(-1) repeats the colour
        // flash without end.
        tx_CharExp.GetComponent<RectTransform>().DOScale(new Vector3(1.5f,1.5f,1.5f), 1f);
        img_ExpBar.DOColor(new Color32(200, 100, 0, 255), 0.4f).SetLoops(-1);

        while (t < 1f)
        {
            scaleTime += Time.deltaTime;
            t = scaleTime / fDisplayTime;
            if (t > 1f)
                t = 1f;

            // t * 2 makes the lerp reach newExp at t = 0.5, which is 1.25 s with fDisplayTime 2.5,
            // and Mathf.Lerp clamps, so the bar then holds still. With exp 200, newExp 600 and
            // MaxExp 1000, t = 0.25 gives 400 / 1000, shown as "40.00%".
            var v = Mathf.Lerp(exp, newExp, t * 2) / MaxExp;
            tx_CharExp.text = v.ToString("#0.00%");
            slider_CharExp.value = v;
            yield return null;
        }

        // Short hold on the final value before the display snaps to the live values.
        yield return new WaitForSeconds(0.5f);

        StopLevelUp();
    }

    void StopLevelUp(bool isSlow = true)
    {
        // StopAllCoroutines also ends the idle loop, so both handles are cleared to let
        // PlayIdleAnim and CharExpAddDisplay start new ones.
        StopAllCoroutines();
        coroutine_RandomIdle = null;
        coroutine_ExpDisplay = null;

        // Uses the current level and experience, so after a level up the bar shows progress within
        // the new level.
        var value = PlayerManager.ins().CharExp;
        var full = int.Parse(TableManager.ins().get_Level(PlayerManager.ins().CharLevel.ToString())["exp"]);

        slider_CharExp.value = (float)value / full;

        tx_CharLv.text = PlayerManager.ins().CharLevel.ToString();
        tx_CharExp.GetComponent<RectTransform>().DOPause();
        tx_CharExp.text = ((float)value / full).ToString("#0.00%");
        // isSlow eases the text back to normal size over 0.5 s; false sets it at once, which is
        // how Display calls it.
        if (isSlow)
        {
            tx_CharExp.GetComponent<RectTransform>().DOScale(Vector3.one, 0.5f);
        }
        else
        {
            tx_CharExp.GetComponent<RectTransform>().localScale = Vector3.one;
        }

        img_ExpBar.DOPause();
        // Puts back the bar colour after the paused flash.
        img_ExpBar.color = new Color32(15, 127, 0, 255);
    }

    /// <summary>
    /// 角色模型待機
    /// </summary>
    void PlayIdleAnim()
    {
        if (coroutine_RandomIdle == null)
            coroutine_RandomIdle = StartCoroutine(RandomIdlePlay());
    }

    IEnumerator RandomIdlePlay()
    {
        while (true)
        {
            // The int overloads of Random.Range exclude the maximum: IdleValue is 0 to 2, and the
            // wait is a whole number of seconds from 7 to 14.
            actorAnim.SetInteger("IdleValue", Random.Range(0, 3));
            yield return new WaitForSeconds(Random.Range(7, 15));
        }
    }

    public void SetLevelUp(bool TF)
    {
        // The idle loop is stopped before LevelUp is set, and restarted only when TF is true.
        if (coroutine_RandomIdle != null)
        {
            StopCoroutine(coroutine_RandomIdle);
            coroutine_RandomIdle = null;
        }
        actorAnim.SetBool("LevelUp", TF);

        if (TF)
        { 
            PlayIdleAnim();
        }
    }

    public void LoadActorInfo(int id, bool npc = false)
    {
        if (npc)
        {

        }

        // Index 0 holds the name, 1 the level and 2 the experience text.
        actorObj = PlayerManager.ins().ActorInfo();
        tx_CharName.text = actorObj[0].ToString();
        tx_CharLv.text = actorObj[1].ToString();
        tx_CharExp.text = actorObj[2].ToString();
    }

    public void UpdateActorLvExp(short chaLevel, long chaExp)
    {
        // The divisor is the level row for chaLevel.
        float temp = (float)chaExp / float.Parse(TableManager.ins().get_Level(chaLevel.ToString())["exp"]);

        // The "%" in "#0.00%" multiplies by 100, so 0.25 becomes "25.00%".
        tx_CharLv.text = chaLevel.ToString();
        tx_CharExp.text = temp.ToString("#0.00%");
    }

    public void AddPlayerExpEffect()
    {
    }

    /// <summary>
    /// 更新體力
    /// </summary>
    public void DisplayEnergy(int nowEnergy, int maxEnergy, int recoverTime)
    {
        tx_EnergyCond.text = nowEnergy + "/" + maxEnergy;

        if (recoverTime == 0)
        {
            tx_EnergyRecoverTime.text = "00:00";
        }
        else
        {
            // recoverTime is in seconds; minutes come from TotalMinutes, so they don't wrap at the
            // hour: 3725 gives "62:05".
            System.TimeSpan t = System.TimeSpan.FromSeconds(recoverTime);
            tx_EnergyRecoverTime.text = string.Format("{0:00}:{1:00}", (int)t.TotalMinutes, t.Seconds);
        }
    }

    bool showRecoverTime;

    /// <summary>
    /// 體力回復時間
    /// </summary>
    public void DisplayRecoverTime()
    {
        // Toggles visibility; because the field starts false, the first call shows the label.
        showRecoverTime = !showRecoverTime;

        if (showRecoverTime)
        {
            tx_EnergyRecoverTime.enabled = true;
        }
        else
        {
            tx_EnergyRecoverTime.enabled = false;
        }
    }

    /// <summary>
    /// Seconds the experience animation in ICharExpAddDisplay takes to run t from 0 to 1.
    /// </summary>
    float fDisplayTime = 2.5f;
}
