/*
 * Drives a networked player's movement. On the local player, Update reads device tilt or the
 * on-screen joystick into iPx/iPz, and FixedUpdate turns them into camera-relative movement,
 * facing and animation, and sends the pose to the server through CmdSync. Remote copies instead
 * ease toward the synced realPosition/realRotation each frame. OnEnable places the player at the
 * spawn point indexed by posId.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using DG.Tweening;
using UnityEngine.UI;
using PathologicalGames;

public class NetPlayerMovement : NetworkBehaviour
{
    private short MyMsgId = 1000;

    [SyncVar]
    public int posId;

    public int NetworkposId
    {
        get { return posId; }
        // Writes through SetSyncVar with dirty bit 1u so the new value is replicated instead of
        // only changing the local field.
        set { SetSyncVar(value, ref posId, 1u); }
    }

    public float iPx = 0;      //水平方向
    public float iPz = 0;     //垂直方向
    public bool isMoving = false;

    public float moveForce = 3;
    Vector3 movement;      //控制移动脚本
    [HideInInspector]
    public Rigidbody rigid;
    public NetPlayerController playerControl;

    private int cd = 1;

    private bool ableDoNext = true;
    private float durationAmount = 0;

    public bool enableMove = true;

    private int collisionCount = 0;

    public bool stunMovement = false;

    private float updateInterval = 0;

    public delegate void DisHandler(float dis);
    public event DisHandler OnDisChange;

    public bool startDetectDis = false;

    private float dis = 0;


    public Joystick joystick;

    void Awake()
    {
        rigid = GetComponent<Rigidbody>();
    }


    void OnEnable()
    {
        // posId must be a valid index into playerPos; seeding realPosition/realRotation here keeps
        // remote copies from easing toward stale values.
        transform.localPosition = BattleSetup.ins().playerPos[posId].localPosition;
        transform.localRotation = BattleSetup.ins().playerPos[posId].localRotation;
        realPosition = BattleSetup.ins().playerPos[posId].localPosition;
        realRotation = BattleSetup.ins().playerPos[posId].localRotation;
    }

    void Update()
    {
        if (isLocalPlayer)
        {
            if (enableMove)
            {

                if (!OptionSetting.ins().joystickOn)
                {
                    GameUI.ins().joystick.gameObject.SetActive(false);
                    Vector3 rAcceleration = Input.acceleration;
                    Vector3 vaFixAcceleration = GameBattleController.FixAcceleration(rAcceleration);

                    // Tilt mode takes the raw x axis, and the forward axis from the y of the
                    // corrected acceleration.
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
        }
        else
        {
            // Each frame closes 10% of the remaining gap, so after 10 frames about 65% of it is
            // covered (1 - 0.9^10).
            transform.localPosition = Vector3.Lerp(transform.localPosition, this.realPosition, 0.1f);
            transform.localRotation = Quaternion.Lerp(transform.localRotation, this.realRotation, 0.1f);
        }
    }


    [SyncVar]
    public Vector3 realPosition = Vector3.zero;
    [SyncVar]
    public Quaternion realRotation;

    /// <summary>
    /// Runs on the server, where setting the SyncVars pushes the pose out to every client's copy.
    /// </summary>
    [Command]
    void CmdSync(Vector3 position, Quaternion rotation)
    {
        this.realPosition = position;
        this.realRotation = rotation;
    }
    void FixedUpdate()
    {
        if (!isLocalPlayer)
        {
            return;
        }

        // A player that falls below y = 0 is put back at world (0, 5, 0).
        if (transform.position.y < 0)
        {
            transform.position = new Vector3(0, 5, 0);
        }
        if (BattleSetup.ins().GameState != GAMESTATES.GAMESTATE_END)
        {

            updateInterval += Time.deltaTime;
            // Throttles the pose upload to about one send per 0.12 s of accumulated step time.
            if (updateInterval > 0.12f)
            {
                updateInterval = 0;
                CmdSync(transform.localPosition, transform.localRotation);
            }
        }

        if (enableMove)
        {
            Move();
            SelfRotate();

            if (startDetectDis)
            {
                // Needs playerControl.target to be set whenever startDetectDis is on.
                dis = Vector3.Distance(this.transform.position, playerControl.target.transform.position);


                if (OnDisChange != null)
                {
                    OnDisChange(dis);
                }
            }
        }
    }

    void Move()
    {
        movement.Set(iPx, 0, iPz);      //按下方向罗盘的横纵向   使接受到Update所检测到的垂直和水平数值 用Move上
        // Rotates the input into camera space and drops y, so a tilted camera neither lifts nor
        // slows movement; normalizing gives full speed for partial or diagonal input.
        movement.Set(Camera.main.transform.TransformDirection(movement).x, 0f, Camera.main.transform.TransformDirection(movement).z);
        movement = movement.normalized;
        if (movement != Vector3.zero)
        {
            transform.forward = movement;

            // Moves playerControl's transform along its own local forward at moveForce units per
            // second.
            this.playerControl.transform.Translate(Vector3.forward * moveForce * Time.deltaTime);

        }
        // Both axes under 0.02 count as idle, a dead zone against sensor or stick noise.
        if (Mathf.Abs(iPx) < 0.02F && Mathf.Abs(iPz) < 0.02F)
        {
            isMoving = false;
        }
        else
        {
            isMoving = true;
        }

        MoveAnimating(isMoving);
    }
    /// <summary>
    /// Zeroes velocity and sets stunMovement, which FreezeAWhile clears 0.1 s later.
    /// </summary>
    public void FreezeVeocity()
    {
        stunMovement = true;
        rigid.velocity = Vector3.zero;
        StartCoroutine(FreezeAWhile());
    }
    IEnumerator FreezeAWhile()
    {
        yield return new WaitForSeconds(0.1f);
        stunMovement = false;
    }
    void LookTarget()
    {
        Vector3 rookP = playerControl.target.transform.position;
        rookP.y = transform.position.y;
        transform.LookAt(rookP);
    }

    void SelfRotate()           //转身动作
    {
        if (isMoving)
        {

            // Uses the direction Move just computed, so it must run after Move in the same step.
            Vector3 rRomS = movement;
            rRomS.y = 0;


            transform.rotation = Quaternion.LookRotation(rRomS);

        }
    }
    public void ReversePlayInput()
    {
    }

    void MoveAnimating(bool moving)
    {
        // "isMoving" = false is always written, while true is only set when layer 0 isn't already
        // in the state named "isMoving".
        if (!moving || !playerControl.animator.GetCurrentAnimatorStateInfo(0).IsName("isMoving"))
        {
            playerControl.animator.SetBool("isMoving", moving);
        }
    }
}
