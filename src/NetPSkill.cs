/*
 * Init copies the skill item's cooldown, chance and trigger, then subscribes to the fighter's
 * attack, hit, hp or rage events or schedules a named Invoke; OnDisable removes those
 * subscriptions. Event triggers roll the chance and start TrackEvent, which holds eventComplete
 * false while timeLimit counts down from cd, then restores both. The random trigger loops through
 * TrackEventRandom instead, firing again after each cooldown and a fresh wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A passive skill of the networked fighter, twin of PSkill, bound to one skill item. Trigger a
/// fires on its own hits, ba on being hit, hp and rage at a threshold, r on a random timer, and s
/// once 3 s after Init. A trigger sends the skill's buffs through NetPlayerSkills.SendBuff; the cd
/// cooldown then blocks re-triggering until it ends.
/// </summary>
public class NetPSkill : MonoBehaviour
{
    public NetPlayerController playerControl;

    public InventorySys.SkillItem skillItem;

    /// <summary>
    /// Seconds; TrackEvent subtracts frame time from timeLimit, so cd 5 keeps the skill blocked for
    /// about 5 s.
    /// </summary>
    public float cd;
    /// <summary>
    /// Compared with Random.value, which runs from 0 to 1 inclusive; 1 passes every roll.
    /// </summary>
    public float percent;
    public SkillPTriggerType triggerType;
    /// <summary>
    /// A fraction of max health or rage; a positive value fires above the threshold, any other
    /// value below it.
    /// </summary>
    public float triggerValue; //HP and Rage value
    public float timeLimit;

    NetPlayerController target;

    int randomTime = new int();
    private float effectValue = new float();

    public bool eventComplete = true;

    public void Init(NetPlayerController playerControl, InventorySys.SkillItem skillItem)
    {
        this.playerControl = playerControl;
        this.skillItem = skillItem;

        cd = skillItem.cd;
        percent = skillItem.percent;
        // A trigger string naming no SkillPTriggerType member makes Enum.Parse throw before any
        // handler is bound.
        triggerType = (SkillPTriggerType)Enum.Parse(typeof(SkillPTriggerType), skillItem.trigger);
        triggerValue = skillItem.trigger_value;
        timeLimit = cd;
        
        // The target is captured once here; the skills are set up once the fighters are paired.
        target = playerControl.target;

        switch (triggerType)
        {
            //These will bind delegates
            case SkillPTriggerType.a:
                playerControl.skill.OnAttack += new NetPlayerSkills.AttackHandler(OnAttack);
                break;

            case SkillPTriggerType.ba:
                playerControl.hpNRage.OnBeenAttacked += new PlayerHpNRage.BeenAttackedHandler(BeenAttacked);
                break;

            case SkillPTriggerType.hp:
                playerControl.hpNRage.OnHpVariety += new PlayerHpNRage.HpVarietyHandler(HpCheck);
                // Example: maxHealth 1000 and triggerValue -0.3 give 300, so HpCheck fires once
                // health drops under 300.
                effectValue = Math.Abs(playerControl.m_Setup.maxHealth * triggerValue);
                break;

            case SkillPTriggerType.rage:
                playerControl.hpNRage.OnRageVariety += new PlayerHpNRage.RageVarietyHandler(RageCheck);
                effectValue = Math.Abs(playerControl.m_Setup.maxRage * triggerValue);
                break;

            //These will use timer set random, start of game 
            case SkillPTriggerType.r:
                // The int overload excludes the upper bound: 10 to 44 s.
                randomTime = UnityEngine.Random.Range(10, 45);
                // Invoke finds the method by its name, so RandomTrigger must keep that name.
                Invoke("RandomTrigger", randomTime);
                break;

            case SkillPTriggerType.s:
                Invoke("StartTrigger", 3f);
                break;
        }
    }

    void OnDisable()
    {
        switch (triggerType)
        {
            //These will bind delegates
            case SkillPTriggerType.a:
                playerControl.skill.OnAttack -= OnAttack;
                break;

            case SkillPTriggerType.ba:
                playerControl.hpNRage.OnBeenAttacked -= BeenAttacked;
                break;

            case SkillPTriggerType.hp:
                playerControl.hpNRage.OnHpVariety -= HpCheck;
                break;

            case SkillPTriggerType.rage:
                playerControl.hpNRage.OnRageVariety -= RageCheck;
                break;

            //These will use timer set random, start of game 
            case SkillPTriggerType.r:
                break;

            case SkillPTriggerType.s:
                break;
        }
    }

    #region TrackEvent
    public IEnumerator TrackEvent()
    {
        // If cd is 0 or less the loop never runs, eventComplete stays true and the skill can fire
        // on the next event.
        while (timeLimit > 0)
        {
            eventComplete = false;
            timeLimit -= Time.deltaTime;

            yield return new WaitForEndOfFrame();
        }

        timeLimit = cd;
        eventComplete = true;
    }
    #endregion

    #region DELEGATE TRIGGER
    /// <summary>
    /// hitPlayer and hitType are unused; the buff goes to the target captured in Init.
    /// </summary>
    void OnAttack(NetPlayerController hitPlayer, HitType hitType)
    {
        if (eventComplete)
        {
            CheckNSendBuff();
            StartCoroutine(TrackEvent());
        }
    }

    void BeenAttacked()
    {
        if (eventComplete)
        {
            // Unlike CheckNSendBuff, this passes the last hit's force, damage and added rage to
            // SendBuff.
            if (UnityEngine.Random.value <= percent)
                playerControl.skill.SendBuff(target, skillItem, playerControl.hpNRage.BeenAtkforce, playerControl.hpNRage.BeenAtkdamage, playerControl.hpNRage.BeenAtkAddRage);
            // The cooldown starts whether or not the roll passed.
            StartCoroutine(TrackEvent());
        }
    }

    void HpCheck()
    {
        // Runs on every health change, so without the cooldown it would fire each time health
        // stays past the threshold.
        if (triggerValue > 0)
        {
            if (playerControl.hpNRage.CurrentHp > effectValue && eventComplete)
            {
                CheckNSendBuff();
                StartCoroutine(TrackEvent());
            }
        }
        else
        {
            if (playerControl.hpNRage.CurrentHp < effectValue && eventComplete)
            {
                CheckNSendBuff();
                StartCoroutine(TrackEvent());
            }
        }
    }

    void RageCheck()
    {
        if (triggerValue > 0)
        {
            if (playerControl.hpNRage.CurrentRg > effectValue && eventComplete)
            {
                eventComplete = false;
                CheckNSendBuff();
                StartCoroutine(TrackEvent());
            }
        }
        else
        {
            if (playerControl.hpNRage.CurrentRg < effectValue && eventComplete)
            {
                CheckNSendBuff();
                StartCoroutine(TrackEvent());
            }
        }
    }

    void RandomTrigger()
    {
        // If a cooldown is still running the call returns and no later timer is set, which ends
        // the loop.
        if (eventComplete)
        {
            CheckNSendBuff();
            StartCoroutine(TrackEventRandom());
        }
    }

    public IEnumerator TrackEventRandom()
    {
        while (timeLimit > 0)
        {
            eventComplete = false;
            timeLimit -= Time.deltaTime;

            yield return new WaitForEndOfFrame();
        }

        timeLimit = cd;
        eventComplete = true;

        // 5 to 29 s of extra wait after each cooldown ends.
        randomTime = UnityEngine.Random.Range(5, 30);

        yield return new WaitForSeconds(randomTime);

        // Firing again starts a new TrackEventRandom, so this coroutine ends while the loop goes
        // on.
        RandomTrigger();
    }

    /// <summary>
    /// One roll per trigger; a failed roll sends nothing, but callers still start the cooldown.
    /// </summary>
    void CheckNSendBuff()
    {
        if (UnityEngine.Random.value <= percent)
            playerControl.skill.SendBuff(target, skillItem);
    }

    /// <summary>
    /// Starts no cooldown, since its only scheduling is the single Invoke in Init.
    /// </summary>
    void StartTrigger()
    {
        CheckNSendBuff();
    }
    #endregion
}
