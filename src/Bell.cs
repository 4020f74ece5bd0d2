/*
 * Keeps one looping bell sound shared by every enabled Bell. The first Bell to enable starts a
 * single coroutine and becomes its owner. When the owner disables, it stops that coroutine and
 * hands it to another active Bell. The count, coroutine and owner are static, so all instances
 * share them.
 */
using UnityEngine;
using System.Collections;

public class Bell : MonoBehaviour
{
    static private int bellCount;
    static private Coroutine coro_PlaySFX;
    static private Bell owner;
    private float TimerStart = 1f;
    private float Timer = 2f;
    private float Interval = 9f;
    private float IntervalRange = 3f;

    void OnEnable()
    {
        bellCount++;
        if (coro_PlaySFX == null)
        {
            Timer = TimerStart;
            owner = this;
            coro_PlaySFX = StartCoroutine(PlayBellSFX());
        }
    }

    void OnDisable()
    {
        bellCount--;
        if (bellCount < 0) bellCount = 0;
        if (owner == this)
        {
            if (coro_PlaySFX != null) StopCoroutine(coro_PlaySFX);
            coro_PlaySFX = null;
            owner = null;
            if (bellCount > 0)
            {
                foreach (Bell b in FindObjectsOfType<Bell>())
                {
                    if (b != this && b.isActiveAndEnabled)
                    {
                        owner = b;
                        // The new owner first waits the old owner's last drawn interval, not the
                        // time that was left on it.
                        b.Timer = Timer;
                        coro_PlaySFX = b.StartCoroutine(b.PlayBellSFX());
                        break;
                    }
                }
            }
        }
    }

    private IEnumerator PlayBellSFX()
    {
        while (true)
        {
            yield return new WaitForSeconds(Timer);
            // The next wait is Interval ± IntervalRange: with 9 and 3, Random.value spreads it
            // over 6 to 12 seconds.
            Timer = Interval - IntervalRange + IntervalRange * 2 * Random.value;
            OptionSetting.ins().setAudio.PlayMenuBellSFX();
        }
    }
}
