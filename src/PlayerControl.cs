/*
 * Central component of one fighter. SetUp gathers the sibling components, links each one back to
 * this control, records the start point and moves the fighter there. Ready enables movement,
 * skills and pop-up text and sets the Fight animation flag. End disables them, plays the result
 * animation and voice, and raises lose. SetUp must run before Ready, End, Reset or TriggerView,
 * because those methods use the references it fills in.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerControl : MonoBehaviour
{
	[HideInInspector]
    public GameObject m_Instance; //宣告物件
    [HideInInspector]
    public ActorAI actorAI;
    [HideInInspector]
    public PlayerData data; //主角色資料
    [HideInInspector]
    public PlayerAnim anim; //主角色動畫
    [HideInInspector]
    public PlayerHpNRage hpNRage; //主角色體力管理
    [HideInInspector]
    public PlayerMovement movement; //主角色移動
    [HideInInspector]
    public PlayerSkill skill; //主角色攻擊
    [HideInInspector]
    public Rigidbody rigid;
    [HideInInspector]
    public PopUpState popUpState; //主角色飄字
    [HideInInspector]
    public ActorVoices voice; //角色音效
	public FieldOfTrigger fieldOfTrigger;
    public List<Transform> effectPivots;// 特效位置轉換點
    
    public bool isPlayer;
    public bool lose;
    [HideInInspector]
    public bool IsAttacker; // set when this fighter lands a B skill; the last attacker, for ring-out judging

    [HideInInspector]
    public Transform target;
    [HideInInspector]
    public PlayerControl targetControl;
    public string targetTagName = "Enemy";

    private Transform startPoint; // 開始地圖移動座標點

    public void SetUp(Transform _startPoint, bool isPlayer, Transform childTrans)
    {
        data = this.GetComponent<PlayerData>();
        anim = this.GetComponent<PlayerAnim>();
        hpNRage = this.GetComponent<PlayerHpNRage>();
        movement = this.GetComponent<PlayerMovement>();
        skill = this.GetComponent<PlayerSkill>();
        rigid = this.GetComponent<Rigidbody>();
        popUpState = this.GetComponent<PopUpState>();
        // ActorVoices is added rather than looked up, so each SetUp call attaches one more of
        // them.
        voice = this.gameObject.AddComponent<ActorVoices>();
        data.playerControl = this;
        hpNRage.playerControl = this;
        hpNRage.playerMove = movement;
        movement.playerControl = this;
        skill.playerControl = this;
        popUpState.playerControl = this;

        startPoint = _startPoint;
        // Needs a scene object named Environment & Collider that has a child named InnerRing;
        // GameObject.Find returns null when no such object exists.
        movement.placeCenter = UnityEngine.GameObject.Find("Environment & Collider").transform.Find("InnerRing");
        movement.childTrans = this.transform;

        this.BackToReadyPosition();

        this.isPlayer = isPlayer;
    }

    public void Ready()
    {
        this.movement.enabled = true;
        this.skill.enabled = true;
        this.popUpState.enabled = true;
        anim.UpdateAnimationValues(AnimType.SetBool, "Fight", 0, 0f, boolv: true);

        lose = false;
    }

    public void End(int value) //0 Default 1 Win 2 Lose
    {
        // Only the default value 0 refills values for the next scene and returns the fighter to
        // the start point; win and lose leave the fighter where it stands.
        if (value == 0)
        {
            this.hpNRage.ToNextSceneValueGain();
            BackToReadyPosition();
        }

        this.movement.enabled = false;
        this.skill.enabled = false;
        this.popUpState.enabled = false;
        anim.ResultAction(value);
        voice.Result(value == 1 ? true : false);

        // lose ends up true for every value passed in, win included; Ready is what sets it back to
        // false.
        lose = true;
    }

    public void Reset()
    {
        hpNRage.Reset();
        anim.MoveAction(false);
        BackToReadyPosition();
    }

    void BackToReadyPosition()
    {
        this.transform.position = startPoint.position;
        movement.childTrans.rotation = startPoint.rotation;
    }

	public void TriggerView(InventorySys.SkillItem activeSkill, bool hide = false)
	{
        fieldOfTrigger.gameObject.SetActive(true);
        // The trigger view is given the movement component's target, not this control's own
        // targetControl field.
        fieldOfTrigger.SetPlayerControl(movement.targetControl);
		fieldOfTrigger.Init (activeSkill, hide);
	}

    public void SetEmotion(byte e)
    {
        data.PlayEmotionFX(e);
    }
}
