using UnityEngine;

/// <summary>
/// Moves a fighter while it is enabled (Ready to End): the player from the tilt (or the joystick
/// when that option is on), an enemy by its ActorAI. It keeps the distance to the target: within
/// attackDistance the fighter grapples with one normal attack every cd seconds, and while
/// startDetectDis is set OnDisChange reports the distance each step. A fighter whose centre passes
/// the edge of the ring (the collider of placeCenter, "InnerRing") is reported out to the fight.
/// Network twin: NetPlayerMovement.
/// </summary>
public class PlayerMovement : MonoBehaviour
{
    [HideInInspector]
    public PlayerControl playerControl;
    /// <summary>
    /// Centre of the ring; its collider's extent is the ring's radius.
    /// </summary>
    [HideInInspector]
    public Transform placeCenter;
    /// <summary>
    /// The transform that turns to face the way the fighter goes.
    /// </summary>
    [HideInInspector]
    public Transform childTrans;
    /// <summary>
    /// Tag of the fighters this one fights, used when no target has been given.
    /// </summary>
    public string targetTagName = "Enemy";
    /// <summary>
    /// How fast an enemy turns toward its target, degrees a second (rotate_speed).
    /// </summary>
    public int enemyRotateSpeed = 90;

    public float iPx = 0;      //水平方向
    public float iPz = 0;     //垂直方向
    public bool isMoving = false;
    public float moveForce = 6;
    Vector3 movement;

    public bool enableMove = true;
    public bool beenGrabed = false;

    public delegate void DisHandler(float dis);
    public event DisHandler OnDisChange;
    public bool startDetectDis = false;
    private float dis = 0;

    //grapple: one normal attack every cd seconds within attackDistance
    public float attackDistance = 3.5f;
    private int cd = 1;
    private bool ableDoNext = true;
    private float durationAmount = 0;

    private float ringRadius = float.MaxValue;
    private bool outOfRing;

    /// <summary>
    /// The fighter this one fights: the control's target, or else the first fighter tagged
    /// targetTagName.
    /// </summary>
    public PlayerControl targetControl
    {
        get
        {
            if (playerControl != null && playerControl.targetControl != null)
                return playerControl.targetControl;
            GameObject target = GameObject.FindGameObjectWithTag(targetTagName);
            return target != null ? target.GetComponent<PlayerControl>() : null;
        }
    }

    void OnEnable()
    {
        outOfRing = false;
        ableDoNext = true;
        durationAmount = 0;
        if (placeCenter != null && placeCenter.GetComponent<Collider>() != null)
        {
            Vector3 extents = placeCenter.GetComponent<Collider>().bounds.extents;
            ringRadius = Mathf.Min(extents.x, extents.z);
        }
    }

    void OnDisable()
    {
        iPx = iPz = 0;
        isMoving = false;
    }

    void Update()
    {
        if (!IsInputDriven())
            return;

        if (!OptionSetting.ins().joystickOn || GameUI.ins().joystick == null)
        {
            if (GameUI.ins().joystick != null)
                GameUI.ins().joystick.gameObject.SetActive(false);
            Vector3 rAcceleration = Input.acceleration;
            Vector3 vaFixAcceleration = GameBattleController.FixAcceleration(rAcceleration);

            iPx = rAcceleration.x;
            iPz = vaFixAcceleration.y;
        }
        else
        {
            GameUI.ins().joystick.gameObject.SetActive(true);
            iPx = GameUI.ins().joystick.Horizontal;
            iPz = GameUI.ins().joystick.Vertical;
        }
    }

    void FixedUpdate()
    {
        bool free = enableMove && !beenGrabed;
        if (free)
        {
            if (playerControl.actorAI != null)
                playerControl.actorAI.MoveToDestination();
            else if (IsInputDriven())
                Move();
        }

        PlayerControl target = targetControl;
        if (target != null)
        {
            dis = Vector3.Distance(transform.position, target.transform.position);
            if (startDetectDis && OnDisChange != null)
                OnDisChange(dis);

            if (!ableDoNext)
            {
                // With cd 1, the next attack is free after just over a second.
                durationAmount += (1.0f / cd) * Time.deltaTime;
                if (durationAmount > 1)
                {
                    ableDoNext = true;
                    durationAmount = 0;
                }
            }
            else if (free && playerControl.skill.enabled && dis <= attackDistance)
            {
                // Each normal attack adds the collision rage before the skill fires.
                playerControl.hpNRage.UpdateRgValues(BattleSetup.collisionRageAdd);
                playerControl.skill.DoNormalSkill();
                ableDoNext = false;
            }
        }

        CheckRing();
    }

    bool IsInputDriven()
    {
        return playerControl != null && playerControl.isPlayer && playerControl.actorAI == null;
    }

    void Move()
    {
        movement.Set(iPx, 0f, iPz);
        // The input is relative to the camera; y is dropped so the fighter stays on the ground.
        if (Camera.main != null)
        {
            Vector3 view = Camera.main.transform.TransformDirection(movement);
            movement.Set(view.x, 0f, view.z);
        }
        isMoving = Mathf.Abs(iPx) >= 0.02f || Mathf.Abs(iPz) >= 0.02f;
        if (isMoving && movement != Vector3.zero)
        {
            movement = movement.normalized;
            childTrans.rotation = Quaternion.LookRotation(movement);
            playerControl.rigid.MovePosition(transform.position + movement * moveForce * Time.deltaTime);
        }
        MoveAnimating(isMoving);
    }

    public void MoveAnimating(bool moving)
    {
        playerControl.anim.MoveAction(moving);
    }

    void CheckRing()
    {
        if (placeCenter == null)
            return;

        bool outside = PhysicalCalculation.Distance(placeCenter.position, transform.position) > ringRadius;
        // Reported once on the way out; a fighter brought back in can go out again.
        if (outside && !outOfRing)
        {
            outOfRing = true;
            ReportOut(1);
        }
        else if (!outside)
            outOfRing = false;
    }

    /// <summary>
    /// Tells the running fight that this fighter is out: winMethod 1 for a ring-out, 0 for a
    /// knock-out.
    /// </summary>
    public void ReportOut(byte winMethod)
    {
        if (NoviceUI.ins() != null)
            NoviceUI.ins().panel_Fight.OutOfBounds(transform);
        else if (GameManagerAdv.ins() != null)
            GameManagerAdv.ins().OutOfBonuds(transform, winMethod);
        else if (MSFPVPBotManager.ins() != null)
            MSFPVPBotManager.ins().OutOfBonuds(transform, winMethod);
        else if (SkillTestManager.ins() != null)
            SkillTestManager.ins().OutOfBonuds(transform);
    }

    void OnCollisionEnter(Collision col)
    {
        // In the tutorial's demo the teacher bumping into its opponent moves the lesson on.
        PlayerControl target = targetControl;
        if (gameObject.name == "Teacher" && target != null && col.transform == target.transform && NoviceUI.ins() != null)
            NoviceUI.ins().panel_Fight.TeacherCollisionTrigger();
    }
}
