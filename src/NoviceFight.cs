/*
 * Runs the tutorial's battle scenes on shared slot arrays (actor, control, enemyData), where index
 * 0 is the player or teacher and index 1 the opponent. Init moves NoviceUI's teacher, nameplate
 * and dialog onto this canvas. Then a scene is set up: Init_Move2Point builds the player alone,
 * Init_Demo sets two AI enemies fighting, and Init_Fight pits the player against the stage's
 * garrison enemy. TeacherCollisionTrigger and OutOfBounds read NoviceUI.Steps to pause the fight
 * and show dialogs, and FightResult ends it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public partial class NoviceFight : MonoBehaviour
{
    /// <summary>
    /// Pairs a skill ID with its level while LoadEnemyData picks and orders an enemy's skills.
    /// </summary>
    struct SkillIDLV
    {
        public string ID;
        public int LV;

        public SkillIDLV(string id, int lv)
        {
            ID = id;
            LV = lv;
        }
    }

    public CameraController cameraController;
    public Canvas mainCanvas;

    public GameObject prefab_Fight;

    public Transform[] Pos;

    public NoviceArrow Arrow;

    public GameObject obj_Phone;
    public HUDUI panel_HUD;
    public GameUI panel_Game;
    public FightUI panel_Fight;
    public ResultUI panel_Result;
    public GameBattleController battleController;
    public GyojiControlUI gyoji;
    public GameObject obj_ShakeRemind;

    private GameObject[] actor = new GameObject[2];
    private int stageID;
    private Dictionary<string, string> stageData;
    public PlayerControl[] control = new PlayerControl[2];
    private GameObject actorTeacher;
    private GameObject obj_NamePlate;
    private GameObject panel_Dialog;
    private GameObject btn_Global;
    private Dictionary<string, object>[] enemyData;

    private Coroutine coro_ForcedMove;

    private Image imgColor;
    private Tweener tweenerColor;

    private PopUpValueUI popUp_HurtText;

    /// <summary>
    /// Must run before the scene setups, since they rely on stageData and btn_Global set here.
    /// </summary>
    public void Init()
    {
        // Stage rows and OptionSetting.stageNum both use the map's stage ID minus 10000.
        stageID = NoviceUI.ins().panel_Map.GetStageID();
        stageData = TableManager.ins().get_Stage(stageID - 10000);

        OptionSetting.ins().stageNum = stageID - 10000;

        btn_Global = NoviceUI.ins().btn_Global.gameObject;
        btn_Global.SetActive(true);

        actorTeacher = NoviceUI.ins().actorTeacher;
        actorTeacher.transform.SetParent(mainCanvas.transform, false);
        actorTeacher.transform.localPosition = new Vector3(-350f, -450f);
        actorTeacher.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
        actorTeacher.transform.localScale = new Vector3(200f, 200f, 40f);
        actorTeacher.SetActive(true);

        obj_NamePlate = NoviceUI.ins().obj_NamePlate;
        obj_NamePlate.transform.SetParent(mainCanvas.transform, false);
        obj_NamePlate.transform.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(108f, 58f, -100f);
        obj_NamePlate.SetActive(true);

        panel_Dialog = NoviceUI.ins().panel_Dialog;
        panel_Dialog.transform.SetParent(mainCanvas.transform, false);
        // Sibling index 0 draws the dialog panel behind the canvas's other children.
        panel_Dialog.transform.SetSiblingIndex(0);
        panel_Dialog.GetComponent<RectTransform>().anchoredPosition3D = Vector3.one;
        NoviceUI.ins().ShowDialog(8);

        panel_HUD.obj_HUD[1].SetActive(false);

        Arrow.Init();
        SetShakeRemind(false);

        gyoji.gameObject.SetActive(false);
    }

    public void SetCameraTargets(int Count)
    {
        // Takes the first Count controls, so Count must not exceed the size each scene gives the
        // control array (1 or 2).
        Transform[] targets = new Transform[Count];
        for (int i = 0; i < Count; i++)
        {
            targets[i] = control[i].transform;
        }
        cameraController.SetTargets(targets);
    }

    /// <summary>
    /// Builds the dictionary SetEnemyData reads, with keys id, name, lv, rank, skills (a SkillItem
    /// list), body and avatars (an AvatarItem list). Without isGetSkill the skills list stays
    /// empty.
    /// </summary>
    private Dictionary<string, object> LoadEnemyData(int enemyID, bool isGetSkill = true)
    {
        Dictionary<string, string> enemyData = TableManager.ins().get_Enemy(enemyID);

        List<SkillIDLV> skillIDLVList = new List<SkillIDLV>();

        if (isGetSkill)
        {
            Dictionary<string, string> sillGroupData = TableManager.ins().get_Skill_Group_Data(enemyData["s_group_id_1"]);

            // Skill groups have 24 slots; a slot whose ID is "0" is empty and skipped.
            for (int i = 1; i <= 24; i++)
            {
                if (sillGroupData[string.Concat("skill_id_", i)] != "0")
                {
                    skillIDLVList.Add(new SkillIDLV(sillGroupData[string.Concat("skill_id_", i)], System.Int32.Parse(sillGroupData[string.Concat("s_", i, "_lv")])));
                }
            }

            Shuffle.SafeShuffle(skillIDLVList);

            // The enemy's own skill goes in front after the shuffle, so it is always kept. With 7
            // group skills there are 8 entries, and the cap below keeps it plus the first 4
            // shuffled ones.
            skillIDLVList.Insert(0, new SkillIDLV(enemyData["s_id_1"], System.Int32.Parse(enemyData["s_1_lv"])));

            byte count = (byte)skillIDLVList.Count;

            if (count > 5) { count = 5; }

            skillIDLVList = skillIDLVList.GetRange(0, count);
        }

        List<InventorySys.SkillItem> skillList = new List<InventorySys.SkillItem>();
        for (int i = 0; i < skillIDLVList.Count; i++)
        {
            if (skillIDLVList[i].ID != "0")
            {
                if (!string.IsNullOrEmpty(skillIDLVList[i].ID)) skillList.Add(SkillManager.ins().LoadSkill(skillIDLVList[i].ID.ToString(), skillIDLVList[i].LV.ToString()));
            }
        }

        string[] avatarKeys = { "hairstyle_id", "face_id", "stripe_id", "pants_id" };
        List<InventorySys.AvatarItem> avatarList = new List<InventorySys.AvatarItem>();
        for (int i = 0; i < avatarKeys.Length; i++)
        { avatarList.Add(new InventorySys.AvatarItem(((ItemType)(i + 1)), enemyData[avatarKeys[i]])); }

        Dictionary<string, object> dataList = new Dictionary<string, object>();
        dataList.Add("id", enemyID.ToString());
        dataList.Add("name", Localization.ins().Get_Text("name_enemy_" + enemyID));
        dataList.Add("lv", enemyData["lv"]);
        dataList.Add("rank", enemyData["rank"]);
        dataList.Add("skills", skillList);
        dataList.Add("body", enemyData["body_id"]);
        dataList.Add("avatars", avatarList);

        return dataList;
    }

    /// <summary>
    /// Toggles the movement component of the fighter in that slot; the slot must already be
    /// created.
    /// </summary>
    public void SetMoveEnabled(int Index, bool isEnabled)
    {
        control[Index].movement.enabled = isEnabled;
    }

    public void SetAllMoveEnabled(bool isEnabled)
    {
        for (int i = 0; i < control.Length; i++)
        {
            SetMoveEnabled(i, isEnabled);
        }
    }

    private void CreatePlayerActor()
    {
        Transform instObj = GameObject.Instantiate(prefab_Fight, Pos[0].position, Pos[0].rotation).transform;
        instObj.SetParent(transform, false);

        control[0] = instObj.GetComponent<PlayerControl>();

        actor[0] = BattleSetup.ins().InstantiateActor(PlayerManager.ins().BodyId, instObj, control[0].effectPivots);

        control[0].SetUp(Pos[0], true, actor[0].transform);
    }

    /// <summary>
    /// Fills the player's fighter data from PlayerManager. Given a targetIndex, it also aims this
    /// fighter at that slot, which must already exist.
    /// </summary>
    private void SetPlayerData(int Index, int? targetIndex = null)
    {
        if (targetIndex != null)
        {
            int target = (int)targetIndex;
            control[Index].target = control[target].transform;
            control[Index].targetControl = control[target];
        }

        List<InventorySys.SkillItem> skill = PlayerManager.ins().GetCurrentEquipSkills();

        for (int i = 0; i < skill.Count; i++)
        {
            // Skills of type b in the equipped list get force 16 and 30 more degrees of angle
            // before they go into the data.
            if (skill[i].type == ItemType.b)
            {
                skill[i].force = 16f;
                skill[i].angle += 30;
            }
        }

        control[Index].data.id = PlayerManager.ins().UserNum.ToString();
        control[Index].data.SetData(PlayerManager.ins().BodyId, PlayerManager.ins().CharName, PlayerManager.ins().CharLevel.ToString(), PlayerManager.ins().UserRankId.ToString(), skill, actor[Index].transform, PlayerManager.ins().GetAllEquipAvatars(), 3.0f, 1f, 1f);
    }

    private void CreateEnemyActor(int Index, int enemyID, bool isGetSkill = true, bool isInTheSky = false)
    {
        Transform instObj = GameObject.Instantiate(prefab_Fight, Pos[Index].position, Pos[Index].rotation).transform;
        instObj.SetParent(transform, false);

        control[Index] = instObj.GetComponent<PlayerControl>();

        enemyData[Index] = LoadEnemyData(enemyID, isGetSkill);

        actor[Index] = BattleSetup.ins().InstantiateActor(enemyData[Index]["body"] as string, instObj, control[Index].effectPivots);

        control[Index].SetUp(Pos[Index], false, actor[Index].transform);
        control[Index].data.id = enemyID.ToString();

        // Enemies created with isInTheSky start 15 units up.
        instObj.position = instObj.position + (isInTheSky == false ? Vector3.zero : new Vector3(0, 15, 0));
    }

    private void SetEnemyData(int Index, int? targetIndex = null)
    {
        if (targetIndex != null)
        {
            int target = (int)targetIndex;
            control[Index].target = control[target].transform;
            control[Index].targetControl = control[target];
        }

        // The casts match the value types LoadEnemyData stored under each key.
        control[Index].data.SetData(enemyData[Index]["body"] as string, enemyData[Index]["name"] as string, enemyData[Index]["lv"] as string, enemyData[Index]["rank"] as string, (List<InventorySys.SkillItem>)enemyData[Index]["skills"], actor[Index].transform, (List<InventorySys.AvatarItem>)enemyData[Index]["avatars"], 3.0f, 1f, 1f);
    }

    public void DestroyActor()
    {
        // Destroys the actor model and the fighter object for every slot in the current arrays.
        for (int i = 0; i < actor.Length; i++)
        {
            Destroy(actor[i]);
            Destroy(control[i].gameObject);
        }
    }

    public void OutOfBounds(Transform target)
    {
        if (target.tag == "Player")   //玩家
        {
            // This guard stops a second warning and forced move from starting while one is still
            // running.
            if (coro_ForcedMove == null)
            {
                WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_OutOfBounds_Lose, 2.5f);
                coro_ForcedMove = StartCoroutine(SystemForcedMove());
            }
        }
        else if (target.tag == "Enemy")  //敌人
        {
            // During the Push step, an enemy leaving the ring pauses the lesson instead of ending
            // the fight.
            if (NoviceUI.ins().Steps == NoviceUI.LearnSteps.Push)
            {
                SetMoveEnabled(1, false);
                control[1].anim.ResultAction(2);
                control[1].fieldOfTrigger.gameObject.SetActive(false);
                btn_Global.SetActive(true);
                NoviceUI.ins().ShowDialog(17);
            }
            else FightResult(1, 1);
        }
    }

    private IEnumerator SystemForcedMove()
    {
        control[0].movement.enableMove = false;
        // The heading toward the local origin is computed once. The player is then walked along it
        // at moveForce each frame, with player input off, until within 5 units of the origin.
        float rotateValue = PhysicalCalculation.DirectionAngle(control[0].transform.localPosition, Vector3.zero);
        Vector3 spd = Vector3.zero;
        while (true)
        {
            spd = PhysicalCalculation.SpeedAssign(control[0].movement.moveForce, rotateValue);
            control[0].transform.rotation = Quaternion.LookRotation(spd);
            control[0].rigid.MovePosition(control[0].transform.position + spd * Time.deltaTime);
            control[0].movement.MoveAnimating(true);
            if (PhysicalCalculation.Distance(control[0].transform.localPosition, Vector3.zero) < 5f)
            {
                break;
            }
            yield return null;
        }
        control[0].movement.enableMove = true;
        // Clearing the handle lets a later OutOfBounds start another forced move.
        coro_ForcedMove = null;
    }

    public void Init_Move2Point()
    {
        // This scene has only the player, so the slot arrays shrink to one.
        actor = new GameObject[1];
        control = new PlayerControl[1];

        CreatePlayerActor();
        SetPlayerData(0);

        SetCameraTargets(1);

        SceneTransition.ins.BlackFadeOut(SceneTransition.ins.fadeCanvas);
    }

    public void SetShakeRemind(bool isActive)
    {
        obj_Phone.SetActive(isActive);
        obj_ShakeRemind.SetActive(isActive);
    }

    public void Init_Demo()
    {
        panel_HUD.obj_HUD[1].SetActive(true);

        actor = new GameObject[2];
        control = new PlayerControl[2];
        enemyData = new Dictionary<string, object>[2];

        // Both slots are enemies spawned 15 units up: slot 0 is enemy 10061, renamed Teacher, and
        // slot 1 is the stage's garrison enemy. The two fighters target each other.
        CreateEnemyActor(0, 10061, true, true);
        CreateEnemyActor(1, int.Parse(stageData["garrison_1_enemy_id"]), true, true);
        control[0].gameObject.name = "Teacher";

        SetEnemyData(0, 1);
        SetEnemyData(1, 0);

        SetCameraTargets(2);

        panel_HUD.InitSkillInfo();
        panel_HUD.InitBuffUI(control[0].transform, control[1].transform);

        SceneTransition.ins.BlackFadeOut(SceneTransition.ins.fadeCanvas);
        StartCoroutine(Class2WaitFadeIn());
    }

    private IEnumerator Class2WaitFadeIn()
    {
        // Waits until the fade canvas is fully transparent before advancing the tutorial.
        while (SceneTransition.ins.fadeCanvas.alpha != 0f)
        {
            yield return null;
        }

        NoviceUI.ins().OnGlobalClick();
    }

    public void DemoStart()
    {
        for (int i = 0; i < control.Length; i++)
        {
            // Each fighter gets an ActorAI aimed at the other slot (1 - i), so both slots must be
            // filled, as Init_Demo does.
            control[i].gameObject.AddComponent<ActorAI>().Init(false, control[1 - i].transform, enemyData[i]["id"] as string, "0");
            control[i].movement.enabled = true;
        }
    }

    public void TeacherCollisionTrigger()
    {
        // Each listed step freezes both fighters, shows the global button and opens that step's
        // dialog; any other step is ignored.
        switch (NoviceUI.ins().Steps)
        {
            case NoviceUI.LearnSteps.DemoStart:
                control[0].hpNRage.UpdateRgValues(20);
                control[1].hpNRage.UpdateRgValues(20);
                SetAllMoveEnabled(false);
                // Blinks the local rage bar toward a color brighter by three fifths of white.
                StartBlinking(panel_HUD.localRageImage, panel_HUD.localRageImage.color + Color.white * 3 / 5f);
                btn_Global.SetActive(true);
                NoviceUI.ins().ShowDialog(12);
                break;
            case NoviceUI.LearnSteps.StopHpBlinking:
                control[0].hpNRage.UpdateRgValues(20);
                control[1].hpNRage.UpdateRgValues(20);
                SetAllMoveEnabled(false);
                // Shows -20 over the opponent but changes its health by -200, and the pop-up stays
                // up until PopUpTextDisable.
                VirtualHurt(1, -20, -200, false);
                btn_Global.SetActive(true);
                NoviceUI.ins().ShowDialog(14);
                break;
            case NoviceUI.LearnSteps.StopSkillBDiscription:
                SetAllMoveEnabled(false);
                btn_Global.SetActive(true);
                NoviceUI.ins().ShowDialog(16);
                break;
            default:
                break;
        }
    }

    public void StartBlinking(Image img, Color newColor)
    {
        // Saves the image and its color so StopBlinking can kill the endless 0.4 s yoyo tween and
        // restore that color.
        imgColor = img;
        colorOriginal = imgColor.color;
        tweenerColor = imgColor.DOColor(newColor, 0.4f).SetLoops(-1, LoopType.Yoyo);
    }

    public void StopBlinking()
    {
        tweenerColor.Kill();
        imgColor.color = colorOriginal;
    }

    public void VirtualHurt(int targetIndex, int damageValue, int? actualDamage = null, bool isEndHide = true)
    {
        // The pop-up shows damageValue, while health changes by actualDamage when one is given, so
        // the shown and real amounts can differ. Each call also adds 20 rage.
        int _actualDamage = actualDamage == null ? damageValue : (int)actualDamage;
        popUp_HurtText = control[targetIndex].popUpState.GetPopUpText(damageValue, HitType.Normal, isEndHide);
        control[targetIndex].hpNRage.UpdateHpValues(_actualDamage, 1);
        control[targetIndex].hpNRage.UpdateRgValues(20);
    }

    public void PopUpTextDisable()
    {
        // Despawns the pop-up kept by the latest VirtualHurt, which stays visible when isEndHide
        // was false.
        popUp_HurtText.Despawn();
        popUp_HurtText = null;
    }

    public void PushTarget(int targetIndex, float force)
    {
        // The impulse follows the facing of the fighter in the other slot, scaled by force.
        control[targetIndex].rigid.AddForce(control[1 - targetIndex].movement.childTrans.forward * force, ForceMode.Impulse);
    }

    public void ShowDemoSkill()
    {
        // A demo skill with angle 45 and radius 3, used to show its field on the opponent.
        InventorySys.SkillItem skill = new InventorySys.SkillItem();

        skill.angle = 45;
        skill.direction = 0;
        skill.radius = 3;
        skill.fixed_direction = 0;

        StartCoroutine(deltaShowSkill(skill));
    }

    private IEnumerator deltaShowSkill(InventorySys.SkillItem skill)
    {
        yield return new WaitForSeconds(1f);
        control[1].TriggerView(skill, false);
        // Two frames pass after TriggerView before its trigger field is switched off and the
        // lesson pauses on a dialog.
        yield return null;
        yield return null;
        control[1].fieldOfTrigger.enabled = false;
        SetAllMoveEnabled(false);
        btn_Global.SetActive(true);
        NoviceUI.ins().ShowDialog(15);
    }

    public void Init_Fight()
    {
        actor = new GameObject[2];
        control = new PlayerControl[2];
        enemyData = new Dictionary<string, object>[2];

        CreatePlayerActor();
        CreateEnemyActor(1, System.Int32.Parse(stageData["garrison_1_enemy_id"]));

        SetPlayerData(0, 1);
        SetEnemyData(1, 0);

        control[1].gameObject.AddComponent<ActorAI>().Init(false, control[0].transform, enemyData[1]["id"] as string);

        // The enemy keeps 15% of its health: a max of 1000 becomes 150, and health is set to that
        // full value.
        control[1].hpNRage.maxHealth = control[1].hpNRage.maxHealth * 0.15f;
        control[1].hpNRage.health = (int)control[1].hpNRage.maxHealth;
        panel_HUD.SetTargetMaxHealth((int)control[1].hpNRage.maxHealth);
        panel_HUD.SetTargetMaxRage(control[1].data.maxRage);

        SetCameraTargets(2);

        panel_Fight.Init(control[0]);

        panel_HUD.InitSkillInfo();

        panel_HUD.InitBuffUI(control[0].transform, control[1].transform);

        panel_HUD.SetLocalRage(0);

        panel_HUD.SetTargetRage(0);

        gyoji.gameObject.SetActive(true);

        SceneTransition.ins.BlackFadeOut(SceneTransition.ins.fadeCanvas);
        StartCoroutine(Class3WaitFadeIn());
    }

    private IEnumerator Class3WaitFadeIn()
    {
        while (SceneTransition.ins.fadeCanvas.alpha != 0f)
        {
            yield return null;
        }

        gyoji.Ready();
        StartCoroutine(panel_Fight.CountDownWithoutNumber(control[0].data.name, control[1].data.name, string.Empty, string.Empty));

        int rValue = 0;
        // Random.Range with int arguments excludes the upper bound, so each Ready pose value is 1
        // or 2.
        rValue = Random.Range(1, 3);
        control[0].anim.UpdateAnimationValues(AnimType.SetFloat, "Ready", 0, rValue, false);
        rValue = Random.Range(1, 3);
        control[1].anim.UpdateAnimationValues(AnimType.SetFloat, "Ready", 0, rValue, false);
    }

    public void PlayerInvincible()
    {
        // Started by name so FightResult can stop it with StopCoroutine using the same name.
        StartCoroutine("PlayerReplyHealth");
    }

    private IEnumerator PlayerReplyHealth()
    {
        while (true)
        {
            float hpRate = 0f;
            if ((hpRate = control[0].hpNRage.health / control[0].hpNRage.maxHealth) < 1f)
            {
                // Heals once a second by about 3 / hpRate, rounded up, so lower health heals
                // faster. At half health that is 3/0.5 = 6 points; at 40% it is 7.5, which rounds
                // to 8.
                control[0].hpNRage.health += (int)(Mathf.Sqrt(9f / Mathf.Pow(hpRate, 2f)) + 0.9999f);
                panel_HUD.SetLocalHealth(control[0].hpNRage.health);
            }
            yield return new WaitForSeconds(1f);
        }
    }

    public void FightResult(int win, byte winMethod = 0)
    {
        // Stops the healing and freezes both fighters before the result is shown.
        StopCoroutine("PlayerReplyHealth");
        SetAllMoveEnabled(false);
        panel_Result.ShowResult(1);
        gyoji.comeBack();
        gyoji.LeftWin();
        SendResult(win, winMethod);
    }

    private void SendResult(int win, byte winMethod = 0)
    {
        control[0].End(win);
        // The opponent gets 3 - win, so a win of 1 gives it 2, and a win of 2 gives it 1.
        control[1].End(3 - win);
        panel_Fight.gameObject.SetActive(false);
        panel_Result.gameObject.SetActive(true);
        panel_HUD.RemoveAllBuff();
        UserProtocol.GetIns().completeFreshmanQuest();
    }

    public void TeacherComeBack()
    {
        // Unsubscribes itself from both events first, so a later chest close or reward confirm
        // does not reopen this dialog.
        PlayerManager.ins().uiOpenChest.OnCloseChest -= TeacherComeBack;
        RewardTooltip.ins().OnClickConfirm -= TeacherComeBack;

        btn_Global.SetActive(true);
        NoviceUI.ins().ShowDialog(18);
    }
}
