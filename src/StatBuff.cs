/*
 * Applies a timed stat change to one player, set up and started by Init. ActiveBuff schedules
 * ApplyEffect once or repeatedly and EndEffect after duration. Each apply changes the stat by
 * buffValue, counts the tick and shows the effect object. EndEffect undoes the counted changes for
 * stat types, restores movement after giddy, hides the effect object, cancels pending calls and
 * destroys the component, and disabling the component ends it the same way.
 */
using UnityEngine;
using System;

public class StatBuff : MonoBehaviour
{
    public float duration;
    public float startTime;
    public float repeatTime;
    PlayerControl target;
    public BuffType buffType;
    public float buffValue;
    public string effectId;
    GameObject effectObject;
    private float slowdownValue;
    /// <summary>
    /// Number of ApplyEffect calls since the last end; EndEffect multiplies buffValue by it to undo
    /// stat changes.
    /// </summary>
    private int appliedCount;

    
    public void Init(BuffType buffType,float duration, int startTime, int repeatTime, float buffValue, string effectId, PlayerControl playerControl)
    {
        target = playerControl;
        this.buffType = buffType;
        this.duration = duration;
        this.startTime = startTime;
        this.repeatTime = repeatTime;
        this.buffValue = buffValue;
        this.effectId = effectId;
        // The effect object is looked up before scheduling, so it is set by the time the first
        // ApplyEffect runs.
        effectObject = target.data.GetSkillFXObject(effectId);


        ActiveBuff();
    }

    void OnDisable()
    {
        // Ends the buff through EndEffect, which reverts its changes, cancels the pending calls and
        // removes the component.
        EndEffect();
    }

    // Activate the effect
    void ActiveBuff()
    {
        // With start 0, repeatTime 2 and duration 5, ApplyEffect runs at 0, 2 and 4 seconds before
        // EndEffect at 5, giving three ticks.
        if (repeatTime > 0.0f)
        {
            InvokeRepeating("ApplyEffect", startTime, repeatTime);
        }
        else
        {
            Invoke("ApplyEffect", startTime);
        }

        Invoke("EndEffect", duration);
    }

    // The effect itself.
    protected virtual void ApplyEffect()
    {
        switch (buffType)
        {
            case BuffType.hp:
                // Hp and rage changes are applied directly on each tick, while atk, force and mass
                // add buffValue to a running stat.
                target.hpNRage.UpdateHpValues((int)Math.Round(buffValue), 1, HitType.Normal, true);
                break;
            case BuffType.rage:
                target.hpNRage.UpdateRgValues((int)buffValue);
                break;
            case BuffType.atk:
                target.skill.AddAtk += buffValue; 
                break;
            case BuffType.feeling:
                break;
            case BuffType.force:
                target.skill.buffForce += buffValue;
                break;
            case BuffType.mass:
                Debug.Log("mass1 " + target.rigid.mass);
                target.rigid.mass += buffValue;
                Debug.Log("mass2 " + target.rigid.mass);
                break;
            case BuffType.friction:
                break;
            case BuffType.elasticity:
                break;
            case BuffType.giddy:
                // Movement stays blocked until EndEffect sets enableMove back.
                target.movement.enableMove = false;
                break;
            case BuffType.retaliate:
                break;
            case BuffType.speed:
                // The change is a fraction of base moveForce, summed so EndEffect removes the same
                // amount. Base 100 with speed -0.3 adds -30.
                float tickValue = target.data.moveForce * buffValue;
                slowdownValue += tickValue;
                target.movement.moveForce += tickValue;
                break;
        }
        appliedCount++;
        effectObject.SetActive(true);
    }

    // This stops the effect.
    protected virtual void EndEffect()
    {
        // Stat changes are reverted once for each applied tick. Hp and rage ticks stay applied.
        if (appliedCount > 0)
        {
            switch (buffType)
            {
                case BuffType.hp:
                    break;
                case BuffType.rage:
                    break;
                case BuffType.atk:
                    // For example, atk 5 applied three times adds 15, and this removes 15.
                    target.skill.AddAtk -= buffValue * appliedCount; //Back to default
                    break;
                case BuffType.feeling:
                    break;
                case BuffType.force:
                    target.skill.buffForce -= buffValue * appliedCount;//Back to default
                    break;
                case BuffType.mass:
                    target.rigid.mass -= buffValue * appliedCount;
                    break;
                case BuffType.friction:
                    break;
                case BuffType.elasticity:
                    break;
                case BuffType.giddy:
                    target.movement.enableMove = true;
                    break;
                case BuffType.retaliate:
                    break;
                case BuffType.speed:
                    target.movement.moveForce -= slowdownValue;
                    break;
            }
            // Zeroing the counters keeps a later EndEffect call, such as from OnDisable while the
            // component is destroyed, from undoing the stats a second time.
            appliedCount = 0;
            slowdownValue = 0;
        }

        effectObject.SetActive(false);
        CancelInvoke();

        Destroy(this); // End the buff
    }
 
}
