/*
 * Drives a fighter's attacks: random A skills with combo criticals, active B skills (a sprint or a
 * close strike), counter attacks, grabs held by a FixedJoint, and passive skills with their buffs.
 * OnEnable needs playerControl already set. It reads the skill lists and the opponent's defenses,
 * adds an ASkillCombo when A skills exist, and adds one PSkill per passive item. OnDisable ends
 * any grab, destroys the PSkills and disables StatBuffs. Attacks raycast 3 units ahead and affect
 * only colliders tagged Enemy or Player. OnAttack and OnAttackInfo notify listeners such as
 * PSkill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Skill_Expression;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// This is use to player skill.
/// </summary>
public class PlayerSkill : MonoBehaviour
{
    //Delegate
    public delegate void AttackHandler(PlayerControl playerControl, HitType hitType = HitType.None); //attack player, critical
    public delegate void AttackInfoHandler(InventorySys.SkillItem skill); //skill

    public event AttackHandler OnAttack;
    public event AttackInfoHandler OnAttackInfo;

    private Ray ray;
    private RaycastHit hit;
    public LayerMask layerMask;

    [HideInInspector]
    public Transform hitTarget;
    private Transform dirTransform;

    [HideInInspector]
    public int trigger_Skill_A { get; private set; } //trigger ASkills
    [HideInInspector]
    public int trigger_Skill_B { get; private set; }//trigger BSkills
    [HideInInspector]
    public int trigger_Skill_P { get; private set; }//trigger PSkills

    [HideInInspector]
    public FixedJoint fixedJoint;
    private Rigidbody targetRigid;

    [HideInInspector]
    public PlayerControl playerControl;

    //Add atk ASkill
    private float addAtk = 0;
    public float AddAtk { get { return this.addAtk; } set { this.addAtk = value; } }

    //Add Force Skills
    public float buffForce = 0; //player
    /// <summary>
    /// The opponent's force and attack defenses, copied once in OnEnable. Later changes to the
    /// opponent's data take effect only after re-enabling.
    /// </summary>
    public float eForceDef = 0;
    public float eAtkDef = 0;

    //player attack ui
    private FightUI panel_Fight;

    //active a skill
    private ISkill activeSkill;

    //grab
    public bool startGrabTarget = false;
    public bool inGrabbingMode = false;
    /// <summary>
    /// OnCollisionEnter applies sprint damage only while this is 1, then resets it to 0. WaitAWhile
    /// also resets it after 0.5 seconds.
    /// </summary>
    public int trigger = 0;  //To checkout is return(1) or counter attack(0)
    private float dis;
    private float releativeForce;
    private int sprintAtk;

    //combo
    private ASkillCombo aCombo;
    private int combo = 0;
    private int tableCombo;
    private int comboMax;
    public float ComboCount { get { return (aCombo != null) ? aCombo.comboCount : 0f; } }
    //Skill A, Combo multipler
    List<InventorySys.SkillItem> aSkillItems = new List<InventorySys.SkillItem>();
    public float aSkillCritRate = 5;
    public float comboDamage = 1;

    //player hit
    ForceMode fm;
    private PlayerControl hitControl;
    private float multiForce = 0; //Force * Damage
    private int multiAtk = 0;
    private HitType hitTargetType = HitType.Normal;

    //show skill effect
    public float sprintForce = 1;

    //Skills P
    private List<InventorySys.SkillItem> pSkillItems = new List<InventorySys.SkillItem>();
    private Dictionary<string, string> buffInfo = new Dictionary<string, string>();
    public bool grabStat = false;

    /// <summary>
    /// Maximum number of buff icons per HUD side. Once a side already shows this many, StatusEffect
    /// drops any further buff entirely.
    /// </summary>
    int BuffLimit = 6;
   
    #region Init
    private void Start()
    {
    }

    private void OnEnable()
    {
        dirTransform = playerControl.movement.childTrans;
        startGrabTarget = false;

        //get active type
        aSkillItems = playerControl.data.typeASkills;
        pSkillItems = playerControl.data.typePSkills;

        // Dereferences targetControl, so the opponent must be assigned before this component is
        // enabled.
        eForceDef = playerControl.targetControl.data.forceDef;
        eAtkDef = playerControl.targetControl.data.atkDef;

        //combo init
        if (aSkillItems.Count > 0)
        {
            aCombo = this.gameObject.AddComponent<ASkillCombo>();
            aCombo.Init(playerControl, playerControl.data.comboTime);

            // The critical chance is looked up by how many A skills are equipped and replaces the
            // default of 5.
            aSkillCritRate = int.Parse(TableManager.ins().get_Crit_Rate(aSkillItems.Count)["crit_rate"]);
        }

        //Skill P, Combo bonus
        SetPSkills(pSkillItems);
    }

    private void OnDisable()
    {
        if (startGrabTarget)
            GrabEnd();

        RemovePSkill();
    }
    #endregion

    #region Skill A
    public void DoNormalSkill()
    {
        if (aSkillItems.Count == 0)
        {
            return ;
        }

        //random output
        int ranSkill = Random.Range(0, aSkillItems.Count);

        //check combo
        hitTargetType = CheckCombo();

        //skill self
        playerControl.anim.UpdateAnimationValues(AnimType.Trigger, aSkillItems[ranSkill].anim_id, 0, 0f, false);
        playerControl.voice.Cast_Skill(Skill_Type.ASkill); 

        //player
        playerControl.hpNRage.UpdateRgValues(aSkillItems[ranSkill].self_rc);

        if (OnAttackInfo != null)
            OnAttackInfo(aSkillItems[ranSkill]);

        //target
        if (Physics.Raycast(transform.position, dirTransform.forward, out hit, 3f, layerMask))
        {
            if (hit.collider.tag == "Enemy" || hit.collider.tag == "Player")
            {
                hitControl = hit.collider.GetComponent<PlayerControl>();

                // Listeners hear a Normal hit here even when CheckCombo returned Critical; the
                // critical type goes only to BeenAttack.
                if (OnAttack != null)
                    OnAttack(hitControl, HitType.Normal);

                // Force grows with buffForce only. Damage below also subtracts the opponent's
                // attack defense and scales by the combo multiplier. For example, atk 100, addAtk
                // 0.2, eAtkDef 0.1 and comboDamage 1.5 give 100 × 1.1 × 1.5 = 165, truncated by
                // the int cast.
                multiForce = aSkillItems[ranSkill].force * (1 + buffForce);

                //damage = (skill.atk * (1 + self_atk - target_atk) * checkCriticalAtk
                multiAtk = (int)(aSkillItems[ranSkill].atk * (1 + addAtk - eAtkDef) * comboDamage);

                // A nonzero ignore_weight uses VelocityChange, which ignores the target's mass.
                // Otherwise Impulse is used, which a heavier target resists more.
                fm = (aSkillItems[ranSkill].ignore_weight != 0) ? ForceMode.VelocityChange : ForceMode.Impulse;
                hit.rigidbody.AddForce(playerControl.movement.childTrans.forward * multiForce, fm);
                hitControl.hpNRage.BeenAttack(aSkillItems[ranSkill].id, multiForce/*force*/, multiAtk/*damage*/, 
                    aSkillItems[ranSkill].target_ra, aSkillItems[ranSkill].number_atk, hitTargetType);
                playerControl.data.PlaySkillFX(aSkillItems[ranSkill].effect_id);

                //check is ai
                if (transform.gameObject.GetComponent<ActorAI>() != null)
                    transform.gameObject.GetComponent<ActorAI>().OnEventsTrigger(ActorAI_Events.OptionTriggerItem.attack);
            }
            else
            {
                Debug.Log(hit.collider.name);
            }
        }
    }

    
    private HitType CheckCombo()
    {
        // Ranges 0 to 99. A hit is critical when this falls below aSkillCritRate, so a rate of 5
        // means 5 percent.
        int ranCr = Random.Range(0, 100);

        // aCombo exists only when A skills are equipped, which DoNormalSkill ensures by returning
        // early on an empty list.
        combo = aCombo.ComBoCount;
        //Add: Skill A - 1
        trigger_Skill_A++;

        if (combo > comboMax)
            comboMax = combo;

        //get hit critical type
        if (ranCr < aSkillCritRate)
        {
            // For the crit table lookup, combo is clamped to 1..30: combo 0 uses row 1, and combo
            // 42 uses row 30.
            if (combo == 0)
                combo = 1;

            if (combo > 30)
                tableCombo = 30;
            else
                tableCombo = combo;

            //combo 1hit to 30hit
            comboDamage = float.Parse(TableManager.ins().get_Crit_Damage(tableCombo)["crit_damage"]);
        }
        else
        {
            comboDamage = 1; //normal type
        }


        BattleLogSystem.GetIns().setComboTimes(combo);
        
        // A hit counts as Critical only if the table multiplier exceeds 1, so a critical roll with
        // a multiplier of 1 still reports Normal.
        if (comboDamage > 1f)
        {
            return HitType.Critical;
        }
        else
        {
            return HitType.Normal;
        }
            
    }
    #endregion

    #region Skill B

    /// <summary>
    /// Movement is turned off here and turned back on inside both DoSprint and DoBSkillAttck.
    /// </summary>
    public void DoActiveSkill(InventorySys.SkillItem skill)
    {
        //move forbid
        playerControl.movement.enableMove = false;

        //look target position
        Vector3 target_pos = playerControl.target.position;
        // Flattening the target's height keeps LookAt turning only around the vertical axis.
        target_pos.y = transform.position.y;
        transform.LookAt(target_pos);

        //player
        playerControl.hpNRage.UpdateRgValues(skill.self_rc);

        if (OnAttackInfo != null)
            OnAttackInfo(skill);

        if (skill.subproject == 1)
        {
            //Add: Skill B - 1
            trigger_Skill_B++;
            DoSprint(skill);
        }
        else
        {
            DoBSkillAttck(skill, HitType.Normal);
        }

        //set player is attacker
        playerControl.IsAttacker = true;

        // The fight panel is reset only for the locally controlled fighter.
        if (playerControl.isPlayer)
        {
            //Reset F-UI
            GameUI.ins().Panel_Fight.GetComponent<FightUI>().Reset();
        }
    }

    private void DoSprint(InventorySys.SkillItem skill)
    {
        // Distance is floored at 3, so a close or absent target still gets the minimum sprint.
        if (playerControl.target == null)
            dis = 3f;
        else
        {
            Vector3 targetPos = playerControl.target.position;
            dis = Vector3.Distance(transform.position, targetPos);
        }

        if (dis < 3f)
            dis = 3f;

        Debug.Log("---Distance---" + dis);

        // sprintAtk below is stored for OnCollisionEnter, which deals it on contact. It adds
        // addAtk but no opponent defense.
        releativeForce = dis;

        //sprint atk -> skill atk * add atk
        sprintAtk = (int)(skill.atk * (1 + addAtk)); ;

        //anim
        playerControl.anim.UpdateAnimationValues(AnimType.Trigger, "Sprint", 0, 0f, false);
        playerControl.voice.Cast_Skill(Skill_Type.BSkill);

        Vector3 dir = (playerControl.target.transform.position - transform.position).normalized;
        // Impulse magnitude is 3 × distance; a target 5 units away gives 15 along the direction to
        // it.
        Vector3 force = dir * releativeForce * 3f;
        playerControl.rigid.AddForce(force, ForceMode.Impulse);

        //move enable
        playerControl.movement.enableMove = true;

        //stop detect dis
        playerControl.movement.startDetectDis = false;

    }

    IEnumerator WaitAWhile()
    {
        yield return new WaitForSeconds(0.5f);
        trigger = 0;
    }

    /// <summary>
    /// Sprint contact damage requires the component to be enabled, a collider tagged like the
    /// target, and trigger at 1.
    /// </summary>
    private void OnCollisionEnter(Collision col)
    {
        if (this.enabled && col.collider.tag == playerControl.target.tag && trigger == 1)
        {
            playerControl.movement.targetControl.hpNRage.UpdateHpValues(-sprintAtk, 1, HitType.Normal, true);
            trigger = 0;
        }
    }

    private void DoBSkillAttck(InventorySys.SkillItem skill, HitType hitType = HitType.Normal)
    {
        playerControl.anim.UpdateAnimationValues(AnimType.Trigger, skill.anim_id, 0, 0f, false);

        if (Physics.Raycast(transform.position, dirTransform.forward, out hit, 3f, layerMask))
        {
            //Add: Skill B - 1
            trigger_Skill_B++;
            if (hit.collider.tag == "Enemy" || hit.collider.tag == "Player")
            {
                // Unlike A skills, B strike force below subtracts the opponent's force defense,
                // while damage ignores its attack defense. For example, force 50, buffForce 0.2
                // and eForceDef 0.1 give 55.
                hitControl = hit.collider.GetComponent<PlayerControl>();

                //force = skill.force * self_power(Pskill + Eskill) - target_power(Pskill + Eskill) * mass
                multiForce = skill.force * (1 + buffForce - eForceDef);

                multiAtk = (int)(skill.atk * (1 + addAtk));

                fm = (skill.ignore_weight != 0) ? ForceMode.VelocityChange : ForceMode.Impulse;
                // subproject 2 launches the target forward and upward through DoTread. Other
                // values push straight along this fighter's facing.
                if (skill.subproject == 2)
                {
                    DoTread(hit, multiForce, fm, 0.5f, 1.25f);
                }
                else
                {
                    hit.rigidbody.AddForce(transform.forward * multiForce, fm);
                }
                hitControl.hpNRage.BeenAttack(skill.id, multiForce/*force*/, multiAtk/*damage*/, 
                    skill.target_ra, skill.number_atk, hitType);
                playerControl.data.PlaySkillFX(skill.effect_id);

                playerControl.voice.Cast_Skill(Skill_Type.BSkill);

                if (OnAttack != null)
                    OnAttack(hitControl);
            }
            else
            {
                Debug.Log(hit.collider.name);
            }
        }
        else
        {
            // A raycast that hits nothing shows a Miss popup over the target. A hit on a collider
            // with another tag is only logged.
            playerControl.popUpState.PopUpText(0, playerControl.target, HitType.Miss);
        }
        // Reached on every path, so movement is restored even after a miss.
        playerControl.movement.enableMove = true;
    }
    #endregion

    #region technique
    private void DoTread(RaycastHit hit, float force, ForceMode fm, float treadRefForward, float treadRefUp)
    {
        // The direction mixes 0.5 forward with 1.25 up, so the launch is mostly vertical. Each
        // call is logged as an enemy jump.
        hit.rigidbody.AddForce((transform.forward * treadRefForward + transform.up * treadRefUp) * force, fm);
        BattleLogSystem.GetIns().addLetEnemyJumpTimes();
    }

    private void DoBackThrow(RaycastHit hit, float force, ForceMode fm, float throwRefForward, float throwRefUp)
    {
        // Mirrors DoTread with the forward part reversed, throwing the target behind this fighter.
        hit.rigidbody.AddForce((-transform.forward * throwRefForward + transform.up * throwRefUp) * force, fm);
        BattleLogSystem.GetIns().addLetEnemyJumpTimes();
    }

    private void DoGrab(PlayerControl hitControl)
    {
        // The victim's grabStat stops the same fighter from being grabbed twice. Its rigidbody
        // goes kinematic so physics stops moving it while it is parented.
        if (!hitControl.skill.grabStat)
        {
            hitControl.movement.enableMove = false;
            hitControl.rigid.isKinematic = true;
            hitControl.skill.BeenGrabbed(this.transform);
        }
    }

    //These for player grabbed
    public void BeenGrabbed(Transform targetTransform)
    {
        // SetParent keeps the world position, and the victim is then raised half a unit in the
        // grabber's local space.
        grabStat = true;
        transform.SetParent(targetTransform);
        transform.localPosition += new Vector3(0, 0.5f, 0);
    }
    #endregion

    #region Grab
    public void GrabStart(Transform _target)
    {
        hitTarget = _target;

        // Each call adds a new FixedJoint; GrabEnd destroys only the one referenced by fixedJoint.
        // Collision between the two bodies stays enabled.
        fixedJoint = gameObject.AddComponent<FixedJoint>();
        fixedJoint.connectedBody = _target.GetComponent<Rigidbody>();
        fixedJoint.enableCollision = true;
        fixedJoint.enablePreprocessing = false;

        //Set Grab Anim
        playerControl.anim.GrabAction(true);

        inGrabbingMode = true;

        _target.GetComponent<PlayerMovement>().beenGrabed = true;
    }

    public void GrabMiss()
    {
        startGrabTarget = false;
    }

    public void GrabEnd(float damage = 0, float delay = 0)
    {
        // Releasing clears the target's beenGrabed flag, the mode flags and the grab animation,
        // then removes the joint.
        if (hitTarget != null)
            hitTarget.GetComponent<PlayerMovement>().beenGrabed = false;

        startGrabTarget = false;
        inGrabbingMode = false;

        //Set Grab Anim
        playerControl.anim.GrabAction(false);

        if (fixedJoint != null)
            Destroy(fixedJoint);
    }
    #endregion

    #region Counter Attack

    /// <summary>
    /// use to counter attack - anim event
    /// </summary>
    /// <param name="force"></param>
    /// <param name="atk"></param>
    public void DoCounterAttack(int force, int atk, int addRage, int attackCount = 1)
    {
        // Called from an animation event. The Push animation is triggered whether or not anything
        // is in reach.
        playerControl.anim.UpdateAnimationValues(AnimType.Trigger, "Push", 0, 0f, false);

        if (Physics.Raycast(transform.position, dirTransform.forward, out hit, 3f, layerMask))
        {
            if (hit.collider.tag == "Enemy" || hit.collider.tag == "Player")
            {
                hitControl = hit.collider.GetComponent<PlayerControl>();

                //force = player force * force same is 10 , player < target will be flop
                multiForce = force * (1 + buffForce);

                // With force 10 and buffForce 0.5, the push is 15. Damage scales by addAtk only
                // and is dealt as CounterAttack after the target's rage is raised.
                multiAtk = (int)(atk * (1 + addAtk));

                hitControl.hpNRage.UpdateRgValues(addRage);
                hitControl.hpNRage.UpdateHpValues(-multiAtk, attackCount, HitType.CounterAttack, true);
                hit.rigidbody.AddForce(playerControl.movement.childTrans.forward * multiForce, ForceMode.Impulse);
            }
            else
            {
                Debug.Log(hit.collider.name);
            }
        }
        else
        {
            Debug.Log("Not detect collider!");
        }

        
    }

    public void KnockBacked()
    {
        playerControl.rigid.velocity = Vector3.zero;
        // Velocity is zeroed first so the backward push does not fight existing motion.
        // ForceMode.Force acts over one physics step and is divided by mass.
        playerControl.rigid.AddForce(-playerControl.movement.childTrans.forward * 700, ForceMode.Force);
    }
    #endregion

    #region Skill P

    void SetPSkills(List<InventorySys.SkillItem> skillItems)
    {
        for (int i = 0; i < skillItems.Count; i++)
        {
            // Each PSkill binds its own events in Init, so adding one component per passive item
            // is enough to activate it.
            PSkill pscript = this.gameObject.AddComponent<PSkill>();
            pscript.Init(playerControl, skillItems[i]);
        }
    }

    //PLayer be dead
    public void RemovePSkill()
    {
        // Destroy takes effect at the end of the frame, so re-querying GetComponents inside the
        // loop keeps the same length and indices.
        for (int i = 0; i < this.GetComponents<PSkill>().Length; i++)
            Destroy(this.GetComponents<PSkill>()[i]);

        // StatBuff components are only disabled, not removed.
        for (int i = 0; i < this.GetComponents<StatBuff>().Length; i++)
            this.GetComponents<StatBuff>()[i].enabled = false;
    }

    public void SendBuff(PlayerControl hitPlayer, InventorySys.SkillItem skillItem, float force = 0, int damage = 0, int addRage = 0)
    {
        //Add: Skill P - 1
        trigger_Skill_P++;

        // The three buff slots are handled in turn, and id 0 marks an empty slot. Target code 1 or
        // 4 applies the buff to this fighter, 2 applies it to hitPlayer, and any other code skips
        // the slot.
        for (int i = 0; i < 3; i++)
        {
            if (i == 0 && skillItem.buff_id_1 != 0)
            {
                if (skillItem.buff_1_target == 1 || skillItem.buff_1_target == 4)
                {
                    StatusEffect(playerControl, true, skillItem.buff_id_1, skillItem.buff_1_remain, force, damage, addRage, skillItem.effect_id);
                }
                else if (skillItem.buff_1_target == 2)
                {
                    StatusEffect(hitPlayer, false, skillItem.buff_id_1, skillItem.buff_1_remain, force, damage, addRage, skillItem.effect_id);
                }
            }
            if (i == 1 && skillItem.buff_id_2 != 0)
            {
                if (skillItem.buff_2_target == 1 || skillItem.buff_2_target == 4)
                {
                    StatusEffect(playerControl, true, skillItem.buff_id_2, skillItem.buff_2_remain, force, damage, addRage, skillItem.effect_id);
                }
                else if (skillItem.buff_2_target == 2)
                {
                    StatusEffect(hitPlayer, false, skillItem.buff_id_2, skillItem.buff_2_remain, force, damage, addRage, skillItem.effect_id);
                }
            }
            if (i == 2 && skillItem.buff_id_3 != 0)
            {
                if (skillItem.buff_3_target == 1 || skillItem.buff_3_target == 4)
                {
                    StatusEffect(playerControl, true, skillItem.buff_id_3, skillItem.buff_3_remain, force, damage, addRage, skillItem.effect_id);
                }
                else if (skillItem.buff_3_target == 2)
                {
                    StatusEffect(hitPlayer, false, skillItem.buff_id_3, skillItem.buff_3_remain, force, damage, addRage, skillItem.effect_id);
                }
            }
        }

        if (OnAttackInfo != null)
            OnAttackInfo(skillItem);
    }

    /// <summary>
    /// The parameter playerControl is the buff recipient and shadows the field; this.playerControl
    /// is always the caster.
    /// </summary>
    void StatusEffect(PlayerControl playerControl, bool isLocal, int buffid, float duration,
        float force, int damage, int addRage, string effectId)
    {
        Debug.Log("Buff id "+buffid);
        buffInfo = TableManager.ins().get_Status_Effect(buffid);
        Sprite buffIcon = SpriteManager.ins().LoadBuffIcon(buffInfo["icon"]);

        // A recipient tagged Player gets its buff in the local HUD row, and anyone else in the
        // target row. A full row drops both the icon and the effect.
        if (playerControl.transform.tag == "Player")
        {
            if (GameUI.ins().Panel_HUD.CheckLocalBuffs() < BuffLimit)
            {
                GameUI.ins().Panel_HUD.AddLocalBuff(buffIcon, duration);
                playerControl.popUpState.AddBuff(buffid, duration, force, damage, addRage, effectId);
            }
        }
        else
        {
            if (GameUI.ins().Panel_HUD.CheckTargetBuffs() < BuffLimit)
            {
                GameUI.ins().Panel_HUD.AddTargetBuff(buffIcon, duration);
                playerControl.popUpState.AddBuff(buffid, duration, force, damage, addRage, effectId);
            }
        }

        //Skill voice
        this.playerControl.voice.Cast_Skill(Skill_Type.PSkill);
        // The caster's voice plays even when the buff was dropped. The recipient also reacts, but
        // only when it is not the caster.
        if (playerControl != this.playerControl)
        {
            // target been cast PSKill
            playerControl.voice.BeCast_P();
        }
    }
    #endregion
}
