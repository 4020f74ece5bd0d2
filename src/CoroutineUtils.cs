using System;
using System.Collections;
using UnityEngine;

public static class CoroutineUtils
{
    /// <summary>
    /// Waits the given seconds, then calls done. Every step seconds (and once at the start) onTick
    /// gets the seconds waited so far, or the seconds left when countUp is false.
    /// </summary>
    public static IEnumerator StartWaiting(float seconds, Action done, float step = 1, Action<float> onTick = null, bool countUp = true)
    {
        float waited = 0;
        if (onTick != null) onTick(countUp ? waited : seconds);
        while (waited < seconds)
        {
            float wait = step > 0 ? Mathf.Min(step, seconds - waited) : seconds - waited;
            yield return new WaitForSeconds(wait);
            waited += wait;
            if (onTick != null) onTick(countUp ? waited : seconds - waited);
        }
        if (done != null) done();
    }
}
