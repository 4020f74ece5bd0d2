using UnityEngine;
using System.Collections;

/// <summary>
/// All bells share one static coroutine: the first enabled bell starts it, and it stops only when
/// the count of enabled bells drops back to zero.
/// </summary>
public class Bell : MonoBehaviour
{
    static private int bellCount;
    static private Coroutine coro_PlaySFX;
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
            coro_PlaySFX = StartCoroutine(PlayBellSFX());
        }
    }

    void OnDisable()
    {
        bellCount--;
        if (bellCount < 0) bellCount = 0;
        if (bellCount == 0)
        {
            StopCoroutine(coro_PlaySFX);
            coro_PlaySFX = null;
        }
    }

    private IEnumerator PlayBellSFX()
    {
        while (true)
        {
            yield return new WaitForSeconds(Timer);
            // The next gap is spread evenly over 6 to 12 seconds: 9 - 3 + 6 * Random.value.
            Timer = Interval - IntervalRange + IntervalRange * 2 * Random.value;
            OptionSetting.ins().setAudio.PlayMenuBellSFX();
        }
    }
}
