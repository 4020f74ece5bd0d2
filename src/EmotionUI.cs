/*
 * Lets the player send emotes in networked or bot battles and makes a bot opponent send random
 * ones. SendEmotion forwards the chosen value to the player given to Init, then starts TrackEvent,
 * which blocks further sends until a per-frame countdown runs out. RandomSendEmotion restarts
 * itself after one of three cached delays, so it keeps repeating while this object runs
 * coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EmotionUI : MonoBehaviour
{
    private BattleState battleState;

    public Button btn_Emotion;
    public GameObject panel_emotion;

    private NetPlayerController unetPlayer;
    private PlayerControl pvbPlayer;

    private List<WaitForSeconds> waits;
    private WaitForSeconds wait_three;
    private WaitForSeconds wait_five;
    private WaitForSeconds wait_seven;

    /// <summary>
    /// cd is the cooldown restored after each countdown; emotCD starts at 1 second, so the first
    /// cooldown is shorter than later ones.
    /// </summary>
    private float cd = 2.0f;
    private bool on = false;
    private float emotCD = 1.0f;
    private bool emotCDDone = true;

    private void Start()
    {
        // Read once here and used by SendEmotion, while OnEnable reads the setting afresh each
        // time.
        battleState = OptionSetting.ins().battleState;

        waits = new List<WaitForSeconds>();
        wait_three = new WaitForSeconds(3.0f);
        wait_five = new WaitForSeconds(5.0f);
        wait_seven = new WaitForSeconds(7.0f);
        waits.Add(wait_three);
        waits.Add(wait_five);
        waits.Add(wait_seven);
    }

    private void OnEnable()
    {
        if (OptionSetting.ins().battleState == BattleState.PVT || OptionSetting.ins().pvpbotBattleState == BattleState.PVT)
        {
            gameObject.SetActive(false);
        }
    }

    public void Init(NetPlayerController player)
    {
        unetPlayer = player;
    }

    public void Init(PlayerControl player)
    {
        pvbPlayer = player;
    }

    public void ActiveEmotion()
    {
        on = !on;
        panel_emotion.SetActive(on);
    }

    /// <summary>
    /// 表情
    /// </summary>
    [EnumAction(typeof(emotion))]
    public void SendEmotion(int e)
    {
        // emotCDDone is cleared inside TrackEvent before its first yield, which runs within
        // StartCoroutine, so a second click in the same frame is already rejected. In modes other
        // than UNet and PVPBot nothing is sent, but the cooldown still starts.
        if (emotCDDone)
        {
            if (battleState == BattleState.UNet)
            {
                unetPlayer.SetEmotion((byte)e);
            }
            else if (battleState == BattleState.PVPBot)
            {
                pvbPlayer.SetEmotion((byte)e);
            }
            StartCoroutine(TrackEvent());
        }
    }

    public IEnumerator TrackEvent()
    {
        while (emotCD > 0)
        {
            emotCDDone = false;

            emotCD -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        emotCD = cd;
        emotCDDone = true;
    }

    public void EnemyAutoSendEmotion()
    {
        StartCoroutine(RandomSendEmotion());
    }

    IEnumerator RandomSendEmotion()
    {
        yield return RandomWaitForSeconds();
        // Integer Range excludes its maximum, so the values sent are 1 to 4; the wait is 3, 5 or 7
        // seconds.
        pvbPlayer.targetControl.SetEmotion((byte)Random.Range(1, 5));
        StartCoroutine(RandomSendEmotion());
    }

    WaitForSeconds RandomWaitForSeconds()
    {
        int index = Random.Range(0, 3);
        return waits[index];
    }
}
