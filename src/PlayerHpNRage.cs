using UnityEngine;
using Skill_Expression;

/// <summary>
/// Health and rage of one fighter, a PlayerControl or a networked NetPlayerController. Changes go to
/// the HUD (the local side for the player, the tutorial's "Teacher" and the local client's net
/// fighter, the target side otherwise) and are announced through the events. Health reaching zero
/// knocks the fighter out, which the movement reports to the fight (the arena reads it itself).
/// </summary>
public class PlayerHpNRage : MonoBehaviour
{
    public delegate void BeenAttackedHandler();
    public delegate void HpVarietyHandler();
    public delegate void RageVarietyHandler();

    /// <summary>
    /// Raised after a hit has been taken; BeenAtkforce, BeenAtkdamage and BeenAtkAddRage hold it.
    /// </summary>
    public event BeenAttackedHandler OnBeenAttacked;
    public event HpVarietyHandler OnHpVariety;
    public event RageVarietyHandler OnRageVariety;

    [HideInInspector]
    public PlayerControl playerControl;
    [HideInInspector]
    public PlayerMovement playerMove;
    [HideInInspector]
    public NetPlayerController netPlayerControl;

    public float maxHealth = 1000;
    public int health;
    public int ragePoint;
    public bool m_ZeroHealthHappened;

    //last hit taken
    public float BeenAtkforce;
    public int BeenAtkdamage;
    public int BeenAtkAddRage;

    public int CurrentHp
    {
        get { return health; }
        set
        {
            health = value;
            ShowHp();
        }
    }

    public int CurrentRg { get { return ragePoint; } }

    public float healthPoint { get { return health; } }

    /// <summary>
    /// value is the change: negative is damage, positive healing. Health stays within 0 and
    /// maxHealth. atkCount, the number of blows of the hit, goes with the pop-up, which shows only
    /// when popUp is set.
    /// </summary>
    public void UpdateHpValues(int value, int atkCount, HitType hitType = HitType.Normal, bool popUp = false)
    {
        health = Mathf.Clamp(health + value, 0, (int)maxHealth);
        PopUpState popUpState = playerControl != null ? playerControl.popUpState : netPlayerControl != null ? netPlayerControl.popUpState : null;
        if (popUp && popUpState != null)
            popUpState.PopUpText(value, hitType);
        ShowHp();

        if (OnHpVariety != null)
            OnHpVariety();

        if (health <= 0 && !m_ZeroHealthHappened)
            KnockOut();
    }

    /// <summary>
    /// value is the change, kept within 0 and the fighter's maxRage.
    /// </summary>
    public void UpdateRgValues(int value)
    {
        int maxRage = playerControl != null ? playerControl.data.maxRage : netPlayerControl != null ? netPlayerControl.m_Setup.maxRage : int.MaxValue;
        ragePoint = Mathf.Clamp(ragePoint + value, 0, maxRage);
        ShowRage();

        if (OnRageVariety != null)
            OnRageVariety();
    }

    /// <summary>
    /// A skill hit: the target regains targetRa rage, loses damage health with a pop-up, plays the
    /// hit animation, and its P skills (trigger ba) and AI hear of it.
    /// </summary>
    public void BeenAttack(string skillId, float force, int damage, int targetRa, int numberAtk, HitType hitType)
    {
        BeenAtkforce = force;
        BeenAtkdamage = damage;
        BeenAtkAddRage = targetRa;

        UpdateRgValues(targetRa);
        UpdateHpValues(-damage, numberAtk, hitType, true);

        if (playerControl != null)
            playerControl.anim.BeenHit();

        if (OnBeenAttacked != null)
            OnBeenAttacked();

        if (playerControl != null && playerControl.actorAI != null)
            playerControl.actorAI.OnEventsTrigger(ActorAI_Events.OptionTriggerItem.beattacked);
    }

    /// <summary>
    /// Between the scenes of a match: health and rage carry over, the fighter regains its
    /// healthRegain, and a knock-out is cleared.
    /// </summary>
    public void ToNextSceneValueGain()
    {
        m_ZeroHealthHappened = false;
        health = Mathf.Min(health + (int)playerControl.data.healthRegain, (int)maxHealth);
        ShowHp();
        ShowRage();
    }

    /// <summary>
    /// Back to full health and no rage.
    /// </summary>
    public void Reset()
    {
        m_ZeroHealthHappened = false;
        health = (int)maxHealth;
        ragePoint = 0;
        ShowHp();
        ShowRage();
    }

    void KnockOut()
    {
        m_ZeroHealthHappened = true;
        // Only a fighter in the fight (movement on between Ready and End) can lose by it.
        if (playerMove != null && playerMove.enabled)
            playerMove.ReportOut(0);
    }

    bool LocalSide()
    {
        if (playerControl == null)
            return netPlayerControl.isLocalPlayer;
        return playerControl.isPlayer || playerControl.gameObject.name == "Teacher";
    }

    void ShowHp()
    {
        if ((playerControl == null && netPlayerControl == null) || GameUI.ins() == null)
            return;

        HUDUI hud = GameUI.ins().Panel_HUD;
        if (LocalSide())
        {
            hud.SetLocalHealth(health);
            // The blood overlay deepens as the player's health runs out.
            if (hud.img_Blood != null && maxHealth > 0)
                hud.img_Blood.alpha = 1f - health / maxHealth;
        }
        else
            hud.SetTargetHealth(health);
    }

    void ShowRage()
    {
        if ((playerControl == null && netPlayerControl == null) || GameUI.ins() == null)
            return;

        if (LocalSide())
            GameUI.ins().Panel_HUD.SetLocalRage(ragePoint);
        else
            GameUI.ins().Panel_HUD.SetTargetRage(ragePoint);
    }
}
