/*
 * Passes the damage field to the target's hp update on every timed-effect tick.
 */
using UnityEngine;

public class DamageOverTime : TimedEffect
{
    public int damage;

    protected override void ApplyEffect()
    {
        target.hpNRage.UpdateHpValues(damage, 1, HitType.Normal, true);
    }
}
