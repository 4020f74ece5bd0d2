/*
 * Runs a fixed cooldown for a B skill. Init sets it to 15 seconds. TriggerSkill starts a coroutine
 * that clears eventComplete, lowers timeLimit once per frame, and then refills timeLimit and sets
 * eventComplete again.
 */
using UnityEngine;
using System.Collections;

public class BSkill : MonoBehaviour
{
    public InventorySys.SkillItem skillItem;
    public float cd;
    public float timeLimit;
    public bool eventComplete = true;
    PlayerControl target;
    int randomTime;
    float effectValue;

    public void Init(InventorySys.SkillItem skillItem)
    {
        this.skillItem = skillItem;
        cd = 15f;
        timeLimit = cd;
    }

    public IEnumerator TrackEvent()
    {
        while (timeLimit > 0f)
        {
            eventComplete = false;
            timeLimit -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        timeLimit = cd;
        eventComplete = true;
    }

    public void TriggerSkill()
    {
        StartCoroutine(TrackEvent());
    }
}
