/*
 * Drives one player's skills over UNet. OnEnable loads the active (A) and passive (P) skill lists
 * from the player's setup and the opponent's defences from its target. It also sets up the combo
 * component and crit rate, and attaches one NetPSkill per passive skill. Attacks begin on the
 * local player, go to the server through Command methods, then run on each client through
 * ClientRpc methods. There CheckSkill loads the skill's table rows, force and damage are computed,
 * the target is pushed and damaged, FX play and OnAttack fires. Buffs take the same Command-to-Rpc
 * route twice: first to pick the recipient, then through that recipient's owner to update the HUD.
 * Fields such as skill, hitControl, multiForce, multiAtk, fm and hit are scratch values
 * overwritten by each call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;

// 主要 Skill 管理, 對方應收到的狀態效果
public class NetPlayerSkills : NetworkBehaviour
{
    #region -   Unet Global Instance Param  -
    /// <summary>
    /// Signature for OnAttack: receives the controller that was hit and how it was hit, defaulting
    /// to HitType.None.
    /// </summary>
    public delegate void AttackHandler(NetPlayerController playerControl, HitType hitType = HitType.None);
    #endregion

    #region -    Instance Param   -
    /// <summary>
    /// Must be assigned before the component is enabled, because OnEnable reads m_Setup and target
    /// through it straight away.
    /// </summary>
    public NetPlayerController playerControl;

    Ray                 ray;
    /// <summary>
    /// Shared raycast result, overwritten by RpcNormalAttack, RpcCounterattack and
    /// PhysicsActiveAttack on every call.
    /// </summary>
    RaycastHit          hit;

    public LayerMask    layerMask;

    [HideInInspector]
    public Transform   hitTarget;
    Transform   dirTransform;

    [HideInInspector]
    public FixedJoint   fixedJoint;
    
    Rigidbody           targetRigid;

    /// <summary>
    /// Raised after a hit on each client that runs the attack Rpc, and checked for null before each
    /// call.
    /// </summary>
    public event        AttackHandler OnAttack;

    FightUI             panel_Fight;

    InventorySys.SkillItem           skill;
    InventorySys.SkillItem           normalSkill;

    /// <summary>
    /// The initializer is replaced in OnEnable by the list held in playerControl.m_Setup, so both
    /// refer to the same list.
    /// </summary>
    List<InventorySys.SkillItem>     aSkillItems     = new List<InventorySys.SkillItem>();
    List<InventorySys.SkillItem>     pSkillItems     = new List<InventorySys.SkillItem>();

    /// <summary>
    /// Table rows keyed by column name; CheckSkill parses the string values into SkillItem fields.
    /// </summary>
    Dictionary<string, string>   skillContent   = new Dictionary<string, string>();   // skill id content
    Dictionary<string, string>   skillLvInfo    = new Dictionary<string, string>();   // lv content
    Dictionary<string, string>   buffInfo       = new Dictionary<string, string>();

    /// <summary>
    /// Percentage threshold compared against Random.Range(0, 100), so 5 means rolls 0..4 crit,
    /// which is 5 in 100. OnEnable replaces it from the crit table when A skills exist.
    /// </summary>
    public float        aSkillCritRate      = 5;
    private float       addAtk;

    private ForceMode   fm;

    /// <summary>
    /// Fraction added to the force multiplier, e.g. 0.2 turns force 10 into 10 * 1.2 = 12.
    /// </summary>
    public float        buffForce;
    /// <summary>
    /// Damage multiplier where 1 means no crit; a value above 1 makes RpcNormalAttack report
    /// HitType.Critical.
    /// </summary>
    public float        comboDamage         = 1f;

    private NetASkillCombo       aCombo;
    private int         combo;
    /// <summary>
    /// Combo count clamped into 1..30 so it always indexes a row of the crit damage table.
    /// </summary>
    private int         tableCombo;

    NetPlayerController hitControl;
    private HitType     hitTargetType       =   HitType.Normal;
    private float       multiForce;
    private int         multiAtk;

    /// <summary>
    /// Opponent defences copied from the target's setup in OnEnable and subtracted as fractions
    /// from the force or attack multiplier.
    /// </summary>
    public float eForceDef;
    public float eAtkDef;

    /// <summary>
    /// Extra scale applied to force: 1.0 for normal hits, 1.2 for the forward push of an active
    /// attack.
    /// </summary>
    private float normalAtkRatio            = 1.0f;
    private float activeAtkRatio            = 1.2f;

    /// <summary>
    /// Cooldown bookkeeping: TrackEvent counts skillBCD down and refills it with cd; skillBCDDone
    /// gates DoActiveAttack. The first cooldown uses the initial 1.0, later ones 1.5.
    /// </summary>
    private float cd                        = 1.5f;
    private float skillBCD                  = 1.0f;
    private bool skillBCDDone               = true;

    private float dis;
    public  float sprintForce               = 1.0f;
    private float releativeForce;
    private int sprintAtk;

    public bool grabStat;

    /// <summary>
    /// Maximum buff icons shown per side on the HUD; RpcShowBuffUI drops any further buff.
    /// </summary>
    private int BuffLimit                   = 5;

    /// <summary>
    /// Fraction added to attack multipliers, e.g. atk 100 with AddAtk 0.3 gives 130 in
    /// RpcActiveAttack.
    /// </summary>
    public float AddAtk
    {
        get
        {
            return addAtk;
        }

        set
        {
            addAtk = value;
        }
    }
    #endregion

    #region -    Unet Physics Functions   -
    void Start()
    {
        

    }

    /// <summary>
    /// Order matters: the skill lists and defences are read first, then the combo and crit setup
    /// runs only when A skills exist. Int32.Parse throws if crit_rate is not an integer.
    /// </summary>
    void OnEnable()
    {
        
        aSkillItems = playerControl.m_Setup.typeASkills;
        pSkillItems = playerControl.m_Setup.typePSkills;

        eForceDef = playerControl.target.m_Setup.forceDef;
        eAtkDef = playerControl.target.m_Setup.atkDef;

        if (aSkillItems.Count > 0)
        {
            aCombo = GetComponent<NetASkillCombo>();
            aCombo.enabled = true;
            aCombo.Init(playerControl);
            // The crit rate row is chosen by the number of A skills owned, e.g. three skills read
            // row 3.
            aSkillCritRate = System.Int32.Parse(TableManager.ins().get_Crit_Rate(aSkillItems.Count)["crit_rate"]);
        }

        // Adds one NetPSkill component per passive item, each initialised with this player and its
        // item.
        SetPSkills(pSkillItems);

    }
    #endregion

    #region -    Unet Skill Functions    -

    /// <summary>
    /// Builds a fresh SkillItem from the skill row and the skill-level row. It stores the item in
    /// the skill field and also returns it. A missing column throws KeyNotFoundException, and a
    /// malformed value throws FormatException.
    /// </summary>
    InventorySys.SkillItem CheckSkill(string skillID , int skillLv)
    {
        #region -   Skill content table use string.cs   -

        skill                       = new InventorySys.SkillItem();
        skillContent                = TableManager.ins().get_Skill_Data(skillID);

        skill.effect_id             = skillContent["effect_id"];
        skill.play_position         = System.Byte.Parse(skillContent["play_position"]);
        skill.subproject            = System.Int32.Parse(skillContent["subproject"]);


        // The level row is keyed by the skill id plus the level as a string.
        skillLvInfo                 = TableManager.ins().get_SkillLv_Data(skillID, skillLv.ToString());

        skill.force                 = System.Single.Parse(skillLvInfo["force"]);
        skill.atk                   = System.Int32.Parse(skillLvInfo["atk"]);
        skill.self_rc               = System.Int32.Parse(skillLvInfo["self_rc"]);
        skill.ignore_weight         = System.Byte.Parse(skillLvInfo["ignore_weight"]);
        skill.target_ra             = System.Int32.Parse(skillLvInfo["target_ra"]);
        skill.number_atk            = System.Int32.Parse(skillLvInfo["number_atk"]);
        skill.direction             = System.Int32.Parse(skillLvInfo["attack_direction"]);

        return skill;
        #endregion

    }

    /// <summary>
    /// Non-local instances only play the cast voice. The owner picks a random A skill, rolls for a
    /// crit, and sends the attack only if it can pay the rage cost.
    /// </summary>
    public void DoNormalSkill()
    {
        if (!isLocalPlayer)
        {
            playerControl.voice.Cast_Skill(Skill_Type.ASkill);
            return;
        }

        if (aSkillItems.Count != 0)
        {
            // The int overload of Random.Range excludes the upper bound, so the index stays in
            // 0..Count-1.
            int randomType = Random.Range(0, aSkillItems.Count);

            normalSkill = aSkillItems[randomType];

            int comboType = UnityEngine.Random.Range(0, 100);

            combo = aCombo.ComBoCount;

            if (comboType < aSkillCritRate)
            {
                // A zero combo is treated as 1 so the crit damage lookup still finds a row.
                if (combo == 0) { combo = 1; }

                // 防呆 若連招超過可抓到的客分表比率
                if (combo > 30)
                {
                    tableCombo = 30;
                }
                else
                {
                    tableCombo = combo;
                }

                // Example: combo 45 clamps tableCombo to 30, so crit_damage is read from row 30.
                comboDamage = System.Single.Parse(TableManager.ins().get_Crit_Damage(tableCombo)["crit_damage"]);
            }
            else
            {
                comboDamage = 1.0f;
            }

            BattleLogSystem.GetIns().setComboTimes(combo);

            // The attack is sent only when the skill's self_rc is no more than the current
            // ragePoint; the voice below plays either way.
            if (normalSkill.self_rc <= playerControl.hpNRage.ragePoint)
            {
                // The crit multiplier and enemy defence are computed here by the owner and passed
                // along, so every client applies the same values.
                CmdNormalAttack(normalSkill.id, normalSkill.lv, normalSkill.anim_id, transform.forward, comboDamage, eAtkDef);
            }

            playerControl.voice.Cast_Skill(Skill_Type.ASkill);
        }
    }

    /// <summary>
    /// Runs on the server and relays the attack unchanged to all clients.
    /// </summary>
    [Command]
    void CmdNormalAttack(string skillID, int skillLv, string skillAnim, Vector3 forward, float comboDamage, float eAtkDef)
    {
        RpcNormalAttack(skillID, skillLv, skillAnim, forward, comboDamage, eAtkDef);
    }

    /// <summary>
    /// Runs on each client. It plays the skill animation, reloads the skill row, and applies force,
    /// damage, FX and the battle log only when a Player-tagged collider lies within 3.5 units
    /// ahead.
    /// </summary>
    [ClientRpc]
    public void RpcNormalAttack(string skillID, int skillLv, string skillAnim, Vector3 forward, float comboDamage, float eAtkDef)
    {

        playerControl.anim.UpdateAnimationValues(AnimType.Trigger, skillAnim, 0, 0, false);

        normalSkill = CheckSkill(skillID, skillLv);

        // No layer mask is passed, so the first collider of any layer is hit. Non-player hits are
        // only logged.
        if (Physics.Raycast(transform.position, transform.forward, out hit, 3.5f))
        {
            if (hit.collider.tag == "Player")
            {
                // Rage changes by the skill's self_rc only when a player was actually hit.
                playerControl.hpNRage.UpdateRgValues(normalSkill.self_rc);

                hitControl = hit.collider.GetComponent<NetPlayerController>();
                multiForce = (normalSkill.force * (1 + buffForce));
                // Example: atk 100, addAtk 0.2, eAtkDef 0.1, comboDamage 1.5 gives 100 * 1.1 * 1.5
                // = 165. The int cast truncates any fraction.
                multiAtk = (int)(normalSkill.atk * (1 + addAtk - eAtkDef) * comboDamage);

                Debug.Log("========== RpcNormalAttack hit " + multiAtk);

                // A nonzero ignore_weight selects VelocityChange, which ignores the target's mass;
                // otherwise Impulse, whose effect shrinks with mass.
                fm = normalSkill.ignore_weight != 0 ? ForceMode.VelocityChange : ForceMode.Impulse;

                // comboDamage is exactly 1 without a crit, so only a crit table value above 1
                // marks the hit Critical.
                if (comboDamage > 1f)
                {
                    hitTargetType = HitType.Critical;
                }
                else
                {
                    hitTargetType = HitType.Normal;
                }

                // Add hit force
                CmdAttack(multiForce * normalAtkRatio, fm);

                // Add player damage
                hitControl.hpNRage.BeenAttack(skillID, multiForce, multiAtk, normalSkill.target_ra, normalSkill.number_atk, hitTargetType);

                // Client side spawn fx                    
                playerControl.m_Setup.PlaySkillFX(normalSkill.effect_id);

                // The battle log always receives HitType.Normal here, even when the hit was
                // Critical.
                if (OnAttack != null)
                {
                    // set Battle Log
                    OnAttack(hitControl, HitType.Normal);
                }
            }
            else
            {
                Debug.Log(hit.collider.name);
            }
        }
    }

    #region - Active Attack      -
    /// <summary>
    /// Owner only, and only when the cooldown has finished. It pays the rage cost, freezes the
    /// target via CmdStopMoving, blocks its own movement, sends the attack, resets the fight panel
    /// and starts the cooldown coroutine.
    /// </summary>
    public void DoActiveAttack(InventorySys.SkillItem skill)
    {
        if (!isLocalPlayer)
        {
            playerControl.voice.Cast_Skill(Skill_Type.BSkill);
            return;
        }

        if (skillBCDDone)
        {
            this.skill = skill;

            int costSc = skill.self_rc;
            playerControl.msfServerManager.localPlayer.hpNRage.UpdateRgValues(costSc);

            CmdStopMoving();

            playerControl.movement.enableMove = false;
            CmdActiveAttack(skill.id, skill.lv, skill.anim_id, transform.forward, eForceDef);

            GameUI.ins().Panel_Fight.GetComponent<UINetFight>().Reset();

            playerControl.voice.Cast_Skill(Skill_Type.BSkill);

            StartCoroutine(TrackEvent());
        }       
    }

    /// <summary>
    /// Relays to all clients so each one schedules the target's movement to come back after one
    /// second.
    /// </summary>
    [Command]
    void CmdStopMoving()
    {
        RpcStopMoving();
    }

    [ClientRpc]
    void RpcStopMoving()
    {
        StopCoroutine(TargetWaitSec());
        StartCoroutine(TargetWaitSec());
    }

    /// <summary>
    /// Waits one second, then re-enables movement of this player's target.
    /// </summary>
    IEnumerator TargetWaitSec()
    {
        yield return new WaitForSeconds(1);

        playerControl.target.movement.enableMove = true;
    }

    /// <summary>
    /// Waits one second, then re-enables this player's own movement.
    /// </summary>
    IEnumerator PlayerWaitSec()
    {
        yield return new WaitForSeconds(1);

        playerControl.movement.enableMove = true;
    }

    [Command]
    void CmdActiveAttack(string skillID, int skillLv, string skillAnim, Vector3 forward, float eForceDef)
    {
        RpcActiveAttack(skillID, skillLv, skillAnim, forward, eForceDef);
    }

    /// <summary>
    /// Runs on each client. It always lands on playerControl.target without a range check: it turns
    /// the caster to face the target, freezes the target's velocity, pushes it, applies damage,
    /// plays FX and logs.
    /// </summary>
    [ClientRpc]
    public void RpcActiveAttack(string skillID, int skillLv, string skillAnim, Vector3 forward,float eForceDef)
    {
        Collider hit        = null;

        playerControl.anim.UpdateAnimationValues(AnimType.Trigger, skillAnim, 0, 0, false);

        skill = CheckSkill(skillID, skillLv);

        playerControl.movement.enableMove = false;

        Vector3 lookAt = playerControl.target.transform.position;
        // Using the caster's own height makes LookAt turn only around the vertical axis, with no
        // tilt.
        lookAt.y = transform.position.y;

        transform.LookAt(lookAt);

        if (hit == null)
        {
            hitControl = playerControl.target;
        }
        else
        {
            hitControl = hit.GetComponent<NetPlayerController>();
        }

        // Here the enemy defence reduces force, not damage. Example: force 10, buffForce 0.2,
        // eForceDef 0.1 gives 10 * 1.1 = 11.
        multiForce = skill.force * (1f + buffForce - eForceDef);
        multiAtk = (int)(skill.atk * (1 + addAtk));

        fm = skill.ignore_weight != 0 ? ForceMode.VelocityChange : ForceMode.Impulse;

        Debug.Log("-------DoActiveAttack---- " + skill.subproject);

        // Velocity is cleared first so the push starts from rest and does not stack with existing
        // motion.
        hitControl.movement.FreezeVeocity();

        // Subproject 2 launches the target up and forward: with multiForce 10 the force is 5
        // forward and 12.5 up. It also counts as a launch in the battle log.
        if (skill.subproject == 2)
        {
            hitControl.movement.rigid.AddForce((transform.forward * 0.5f + transform.up * 1.25f) * multiForce, fm);
            BattleLogSystem.GetIns().addLetEnemyJumpTimes();
        }
        else 
        {
            // Other subprojects push straight forward, scaled by activeAtkRatio: force 11 becomes
            // 13.2.
            hitControl.movement.rigid.AddForce(transform.forward * multiForce * activeAtkRatio, fm);
        }

        hitControl.hpNRage.BeenAttack(skillID, multiForce, multiAtk, skill.target_ra, skill.number_atk, HitType.Normal);

        // Client side spawn fx                    
        playerControl.m_Setup.PlaySkillFX(skill.effect_id);

        if (OnAttack != null)
        {
            // set Battle Log
            OnAttack(hitControl, HitType.None);
        }

        // Restores the movement disabled at the start of this Rpc, so the block lasts only for
        // this call on the client.
        playerControl.movement.enableMove = true;
    }
    #endregion

    /// <summary>
    /// Keeps skillBCDDone false while it subtracts each frame's deltaTime from skillBCD, then
    /// refills it with cd and reopens the gate. At 50 fps a 1.5 second cooldown lasts about 75
    /// frames.
    /// </summary>
    public IEnumerator TrackEvent()
    {
        while (skillBCD > 0)
        {
            skillBCDDone = false;
            skillBCD -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        skillBCD        = cd;
        skillBCDDone    = true;
    }

    /// <summary>
    /// Runs on the server. It turns the caster horizontally toward the target and pushes the
    /// target's rigidbody along the new forward direction.
    /// </summary>
    [Command]
    void CmdAttack(float force, ForceMode fm)
    {
        Vector3 lookAt = playerControl.target.transform.position;
        lookAt.y = transform.position.y;

        transform.LookAt(lookAt);

        playerControl.target.movement.rigid.AddForce(transform.forward * force, fm);
    }

    #region - Do Sprint          -
    /// <summary>
    /// Owner only. It sprints toward the target with an impulse proportional to distance, with the
    /// distance clamped to at least 3.
    /// </summary>
    void DoSprint(InventorySys.SkillItem skill)
    {
        if (!isLocalPlayer)
        {
            return;
        }

        // Dis calculate
        if (playerControl.target == null)
        {
            // Without a target the distance defaults to the 3 unit minimum.
            dis = 3f;
        }
        else
        {
            Vector3 targetPos   = playerControl.target.transform.position;
            dis         = Vector3.Distance(transform.position, targetPos);
        }

        if (dis < 3)
        {
            dis = 3;
        }

        Debug.Log("---Distance---" + dis);

        releativeForce  = dis;
        
        sprintAtk       = (int)(skill.atk * (1f + addAtk)); 

        playerControl.anim.UpdateAnimationValues(AnimType.Trigger, "Sprint", 0, 0, false);

        //// Calcute direct
        Vector3 dir         = (playerControl.target.transform.position - transform.position).normalized;

        //// Move toward
        Vector3 moveVector  = dir * (releativeForce * 4);

        // The force is applied on the server to this player's own rigidbody.
        CmdDoSprint(moveVector, ForceMode.Impulse);

        // Turns off the movement component's distance detection once the sprint starts.
        playerControl.movement.startDetectDis = false;

        playerControl.m_Setup.PlaySkillFX(skill.effect_id);
    }

    [Command]
    void CmdDoSprint(Vector3 force, ForceMode fm)
    {
        playerControl.movement.rigid.AddForce(force, fm);
    }
    #endregion

    #region - Pass and Throw     -
    /// <summary>
    /// Pushes the target along a mix of the caster's forward and up directions, each weighted by
    /// its factor and then scaled by force.
    /// </summary>
    [Command]
    void CmdDoTread(float force, ForceMode fm, float treadRefForward, float treadRefUp)
    {
        playerControl.target.movement.rigid.AddForce((transform.forward * treadRefForward + transform.up * treadRefUp) * force, fm);
    }

    [Command]
    void CmdDoBackThrow(float force, ForceMode fm, float throwRefForward, float throwRefUp)
    {
        // Same as the tread push but along the caster's backward direction.
        playerControl.target.movement.rigid.AddForce((-transform.forward * throwRefForward + transform.up * throwRefUp) * force, fm);
    }
    #endregion

    #region - Grab               -

    [Command]
    void CmdDoGrab()
    {
    }
    #endregion

    void SetPSkills(List<InventorySys.SkillItem> skillItems)
    {
        for (int i = 0; i < skillItems.Count; i++)
        {
            var nPs = gameObject.AddComponent<NetPSkill>();
            nPs.Init(playerControl, skillItems[i]);
        }
    } 

    #region -   Remove Pskills

    /// <summary>
    /// Destroys all NetPSkill components and disables all StatBuff components. Destroy takes effect
    /// only at the end of the frame, so the array fetched again on each step keeps the same length
    /// and order while the loop runs.
    /// </summary>
    public void RemovePSkill()
    {
        var pSkills = GetComponents<NetPSkill>();

        for (int i = 0; i < pSkills.Length; i++)
        {
            Destroy(GetComponents<NetPSkill>()[i]);
        }

        var buffs = GetComponents<StatBuff>();

        for (int i = 0; i < buffs.Length; i++)
        {
            GetComponents<StatBuff>()[i].enabled = false;
        }
    }
    #endregion

    #region -   Skill for Traits   -

    #region -    Be Attact Anim Force Skills
    /// <summary>
    /// Sends the counterattack through the server with no ownership check; attackCount defaults to
    /// a single hit.
    /// </summary>
    public void DoCounterAttack(int force, int atk, int addRage, int attackCount = 1)
    {
        CmdCounterattack(force, atk, addRage, attackCount);
    }

    [Command]
    void CmdCounterattack(int force, int atk, int addRage, int attackCount)
    {
        RpcCounterattack(force, atk, addRage, attackCount);
    }

    /// <summary>
    /// Runs on each client. It plays the Push animation, then applies rage, counterattack damage
    /// and an impulse to a Player-tagged collider within 3.5 units ahead.
    /// </summary>
    [ClientRpc]
    public void RpcCounterattack(int force, int atk, int addRage, int attackCount)
    {
        playerControl.anim.UpdateAnimationValues(AnimType.Trigger, "Push", 0, 0, false);

        if (Physics.Raycast(transform.position, transform.forward, out hit, 3.5f))
        {
            if (hit.collider.tag == "Player")
            {
                hitControl = hit.collider.GetComponent<NetPlayerController>();
                // Example: force 10 with buffForce 0.5 gives 15; atk 40 with addAtk 0.25 gives 50
                // damage.
                multiForce = (force * (1 + buffForce));
                multiAtk = (int)(atk * (1 + addAtk));

                hitControl.hpNRage.UpdateRgValues(addRage);
                hitControl.hpNRage.UpdateHpValues(-multiAtk, attackCount, HitType.CounterAttack);
                hit.rigidbody.AddForce(transform.forward * multiForce, ForceMode.Impulse);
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

    #endregion

    #region -   Effecr And Damage Over Time      -

    /// <summary>
    /// Owner only. It walks the three buff slots, and each loop pass handles just its own slot. A
    /// buff id of 0 is skipped. Target code 1 or 4 sends the buff to this player, 2 sends it to the
    /// opponent, and any other code sends nothing. All slots share the same force, damage, rage and
    /// effect id.
    /// </summary>
    public void SendBuff(NetPlayerController hitPlayer, InventorySys.SkillItem skillItem, float force = 0f, int damage = 0, int addRage = 0)
    {
        if (!isLocalPlayer)
        {
            playerControl.voice.Cast_Skill(Skill_Type.PSkill);
            return;
        }

        for (int i = 0; i < 3; i++)
        {
            #region -    Buff 1        -
            if (i == 0 && skillItem.buff_id_1 != 0)
            {
                if (skillItem.buff_1_target == 1 || skillItem.buff_1_target == 4)
                {
                    CmdSendStatus(true, skillItem.buff_id_1, skillItem.buff_1_remain, force, damage, addRage, skillItem.effect_id);
                }
                else if (skillItem.buff_1_target == 2)
                {
                    CmdSendStatus(false, skillItem.buff_id_1, skillItem.buff_1_remain, force, damage, addRage, skillItem.effect_id);
                }
            } 
            #endregion

            #region -    Buff 2      -
            if (i == 1 && skillItem.buff_id_2 != 0)
            {
                if (skillItem.buff_2_target == 1 || skillItem.buff_2_target == 4)
                {
                    CmdSendStatus(true, skillItem.buff_id_2, skillItem.buff_2_remain, force, damage, addRage, skillItem.effect_id);
                }
                else if (skillItem.buff_2_target == 2)
                {
                    CmdSendStatus(false, skillItem.buff_id_2, skillItem.buff_2_remain, force, damage, addRage, skillItem.effect_id);
                }

            }
            #endregion

            #region -   Buff 3      -
            if (i == 2 && skillItem.buff_id_3 != 0)
            {
                if (skillItem.buff_3_target == 1 || skillItem.buff_3_target == 4)
                {
                    CmdSendStatus(true, skillItem.buff_id_3, skillItem.buff_3_remain, force, damage, addRage, skillItem.effect_id);
                }
                else if (skillItem.buff_3_target == 2)
                {
                    CmdSendStatus(false, skillItem.buff_id_3, skillItem.buff_3_remain, force, damage, addRage, skillItem.effect_id);
                }
            }
            #endregion
        }
        playerControl.voice.Cast_Skill(Skill_Type.PSkill);
        
    }

    [Command]
    void CmdSendStatus(bool isLocal, int buffid, float duration, float force, int damage, int addRage, string effect_id)
    {
        RpcSendStatus(isLocal, buffid, duration, force, damage, addRage, effect_id);
    }

    [ClientRpc]
    void RpcSendStatus(bool isLocal, int buffid, float duration, float force, int damage, int addRage, string effect_id)
    {
        StatusEffect(isLocal, buffid, duration, force, damage, addRage, effect_id);
    }

    /// <summary>
    /// On each client it hands the buff to this player's skill component when isLocal is true,
    /// otherwise to the target's. This player's voice plays in both cases.
    /// </summary>
    void StatusEffect(bool isLocal, int buffid, float duration, float force, int damage, int addRage, string effect_id)
    {        
        if (isLocal)
        {
            playerControl.skill.GetBuff(buffid, duration, force, damage, addRage, effect_id);
            playerControl.voice.BeCast_P();
        }
        else
        {
            playerControl.target.skill.GetBuff(buffid, duration, force, damage, addRage, effect_id);
            playerControl.voice.BeCast_P();
        }
    }

    /// <summary>
    /// Only the owning instance forwards the buff, so the HUD update is sent once through the
    /// recipient's own Command.
    /// </summary>
    public void GetBuff(int buffid, float duration, float force, int damage, int addRage, string effect_id)
    {
        if (isLocalPlayer)
        {
            CmdShowBuffUI(buffid, duration, force, damage, addRage, effect_id);   
        }
    }

    [Command]
    void CmdShowBuffUI(int buffid, float duration, float force, int damage, int addRage, string effect_id)
    {
        RpcShowBuffUI(buffid, duration, force, damage, addRage, effect_id);
    }
    
    /// <summary>
    /// Runs on each client. It loads the status row and icon, then adds the icon to the local or
    /// target HUD row depending on whose player this is. The popUpState buff is registered only
    /// when the icon fits under BuffLimit.
    /// </summary>
    [ClientRpc]
    void RpcShowBuffUI(int buffid, float duration, float force, int damage, int addRage, string effect_id)
    {
        buffInfo = TableManager.ins().get_Status_Effect(buffid);

        Sprite icon = SpriteManager.ins().LoadBuffIcon(buffInfo["icon"]);
        

        if (isLocalPlayer)
        {
            if (GameUI.ins().Panel_HUD.CheckLocalBuffs() < BuffLimit)
            {
                GameUI.ins().Panel_HUD.AddLocalBuff(icon, duration);
                playerControl.popUpState.AddBuff(buffid, duration, force, damage, addRage, effect_id);
            }
        }
        else
        {
            if (GameUI.ins().Panel_HUD.CheckTargetBuffs() < BuffLimit)
            {
                GameUI.ins().Panel_HUD.AddTargetBuff(icon, duration);
                playerControl.popUpState.AddBuff(buffid, duration, force, damage, addRage, effect_id);
            }
        }
    }
    #endregion

    #endregion

    /// <summary>
    /// Raycasts 4 units ahead and, on a Player-tagged collider, reloads the skill and pushes and
    /// damages that player. Force is additive here, e.g. 10 + 0.2 = 10.2, and attack is atk *
    /// addAtk, e.g. 100 * 0.3 = 30.
    /// </summary>
    void PhysicsActiveAttack(string skillID, int skillLv, string skillAnim)
    {
        if (Physics.Raycast(transform.position, transform.forward, out hit, 4.0f))
        {
            if (hit.collider.tag == "Player")
            {
                skill = CheckSkill(skillID, skillLv);

                Debug.Log("Hit!!!!!");
                hitControl = hit.collider.GetComponent<NetPlayerController>();

                multiForce = skill.force + buffForce;
                multiAtk = (int)(skill.atk * addAtk);

                fm = (skill.ignore_weight != 0) ? ForceMode.VelocityChange : ForceMode.Impulse;
                hit.rigidbody.AddForce(transform.forward * multiForce, fm);

                hitControl.hpNRage.BeenAttack(skillID, multiForce, multiAtk, skill.target_ra, skill.number_atk, HitType.Normal);

                if (OnAttack != null)
                {
                    // set Battle Log
                    OnAttack(hitControl, HitType.None);
                }
            }
            else
            {
                Debug.Log(hit.collider.name);
            }
        }
    }

    #endregion
}
