/*
 * Runs an enemy's battle AI on each physics step while a battle is playing or the novice UI
 * exists. Init picks an AI id from the enemy or AI tables by battle state, fills Property with
 * table values and both fighters' health and rage, then builds EventTrigger, a dictionary of
 * timed, triggered or numeric events. FixedUpdate fires the rotate, move and daze events at random
 * once per whole second and advances events that are continuing. Each time judgmentTimer runs out
 * it refreshes Property, lets Decision change state, target and skills, and sets Destination from
 * a forced event or the current state, held inside the outer ring around placeCenter. SkillCheck,
 * subscribed to rage changes, fires the costliest B skill that current rage exceeds.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Skill_Expression;
using UnityEngine;

public partial class ActorAI : MonoBehaviour
{
    /// <summary>
    /// Static, so one slack value in world units is shared by every ActorAI; a distance within this
    /// much of its goal counts as reached, and the actor stays where it is.
    /// </summary>
    public static float ToleranceDistance = 0.2f;
    public static float ToleranceAngle = 20;
    /// <summary>
    /// Outer radii of the rings around placeCenter. RingInner(i) is the previous entry, so with
    /// these values ring 0 spans 0 to 1.18, ring 1 spans 1.18 to 4.72 and ring 2 spans 4.72 to
    /// 8.26. Their midpoints from RingNRingCenter are 0.59, 2.95 and 6.49.
    /// </summary>
    public float[] RingTerritory = { 1.18f, 4.72f, 8.26f };
    public string EnemyID { get; private set; }

    /// <summary>
    /// Stored as a float in Property["target"]. Player (0) makes Warn and Hold measure against the
    /// target's hold circle. Dust (1) makes them also aim for the ring of index aiInfo["pos"]
    /// around placeCenter.
    /// </summary>
    public enum FightTarget
    {
        Player,
        Dust,
    }

    /// <summary>
    /// Stored as a float in Property["state"]. In event settings None means "leave the state
    /// unchanged". As a current state, None and Fight both fall to the default branch in
    /// FixedUpdate and chase the fight target.
    /// </summary>
    public enum FightState
    {
        None = -1,
        Fight,
        Warn,
        Hold,
        Run,
    }

    private string _Tactics = string.Empty;
    /// <summary>
    /// Logs only when the text changes, so a state that is repeated on every judgment writes a
    /// single log line. StateWarnTarget sets it.
    /// </summary>
    public string Tactics
    {
        get { return _Tactics; }
        set
        {
            if (_Tactics != value)
            {
                Debug.Log(value);
            }
            _Tactics = value;
        }
    }

    /// <summary>
    /// Bit flags kept as an int in Property["skills"], for example All = 7 and A|P = 5.
    /// ContainSkill reads them by dividing rather than by bitwise AND.
    /// </summary>
    [Flags]
    private enum FightSkill : int
    {
        None = 0,
        A = 1 << 0,
        B = 1 << 1,
        P = 1 << 2,
        All = A | B | P
    }
    
    /// <summary>
    /// Filled once per Init with Add, so each key may be added only once. LoadEnemyTableProperty
    /// supplies the "_percent", "_speed" and "_time_*" keys that the events and ParameterValue
    /// read.
    /// </summary>
    public Dictionary<string, float> Property;//敵人行為參數
    /// <summary>
    /// Current rotate and move factors and their change rates, keyed "rotate", "rotate_float",
    /// "move" and "move_float". Start fills them, so ParameterValue depends on Start having run.
    /// </summary>
    private Dictionary<string, float> Parameter = new Dictionary<string, float>();

    /// <summary>
    /// FixedUpdate and ParameterValue look up "rotate", "move" and "daze" directly, so
    /// EventTriggerInit must always add these keys. Decision for AI 10006 also needs
    /// "pushuntildead".
    /// </summary>
    private Dictionary<string, ActorAI_Events> EventTrigger;

    /// <summary>
    /// Seconds of battle so far. Only a change in its whole-number part matters, and that change
    /// drives the once-per-second random events.
    /// </summary>
    private float Timer;//計時器
    private bool ableDoNextAction = true;
    /// <summary>
    /// Recomputed on every step. It is true when any event still continuing reports Forced(), and
    /// while it is true Decision is skipped so it cannot overwrite the state that event set.
    /// </summary>
    private bool isExecuteForcedEvents;
    /// <summary>
    /// Counts down to the next judgment. It is set to 0 when a forced event ends, so the same step
    /// makes a new decision at once.
    /// </summary>
    public float judgmentTimer;//判斷計時器
    public float moveSpeed;
    /// <summary>
    /// This value and eventRotateTimer copy the move and rotate events' timers, and they change
    /// only while those events are continuing.
    /// </summary>
    public float eventMoveTimer;
    public float eventRotateTimer;

    /// <summary>
    /// The AI table row for the chosen AI, plus "id" added by Init. The code reads "hp" and "rg" as
    /// percentages, "pos" as a ring index and "id" in Decision.
    /// </summary>
    private Dictionary<string, string> aiInfo = new Dictionary<string, string>();

    public PlayerControl playerControl;

    public Transform target;          //目標
    public Transform skillTarget;     //技能目標

    // Use this for initialization
    void Start()
    {
        // Both factors start at full strength (1). The "_float" entries set how fast
        // ParameterValue lowers and restores them.
        Parameter.Add("rotate", 1f);
        Parameter.Add("rotate_float", 0.5f);
        Parameter.Add("move", 1f);
        Parameter.Add("move_float", 0.5f);
    }

    /// <summary>
    /// 初始化ai
    /// </summary>
    /// <param name="_isBoss">是否是BOSS</param>
    /// <param name="target">追蹤目標(主角)</param>
    /// <param name="enemyID">怪物ID</param>
    public void Init(bool _isBoss, Transform target, string enemyID, string aiID = null)
    {
        // Reseeds the global UnityEngine.Random from a fresh Guid hash, so the random events of
        // each Init draw a different sequence. Every other user of UnityEngine.Random is reseeded
        // as well.
        Guid guid = Guid.NewGuid();
        UnityEngine.Random.InitState(guid.GetHashCode());
        this.target = target; //追蹤目標
        // The target needs a child "View Visualisation" with a child "pivot". If either is
        // missing, Find returns null and reading .transform throws.
        skillTarget = target.Find("View Visualisation").transform.Find("pivot").transform; //技能目標(取得主角技能目標位置)

        // Needs a PlayerControl on this GameObject. Its movement is pointed at objects tagged
        // "Player", and it receives a back reference to this AI.
        playerControl = GetComponent<PlayerControl>();
        playerControl.movement.targetTagName = "Player";
        tag = "Enemy";
        playerControl.actorAI = this;

        // From here on, every rage change on this actor runs SkillCheck.
        playerControl.hpNRage.OnRageVariety += SkillCheck;

        //根據戰鬥型態取得怪物資料
        string AIID = string.Empty;
        Dictionary<string, string> M_ENEMY = null;
        // Table battle modes use the enemy row's ai_type, while PVF and PVG have no enemy row and
        // use EnemyID "0". In both cases a non-empty aiID overrides the choice. For example, a PVE
        // enemy with ai_type "0" and no aiID ends up on AI "10004".
        BattleState state = OptionSetting.ins().battleState;
        switch (state)
        {
            case BattleState.PVE:
            case BattleState.PVGA:
            case BattleState.PVPBot:
            case BattleState.Novice:
                EnemyID = enemyID;
                // PVGA looks up the enemy by its string id. The other modes call int.Parse, which
                // throws on an id that is not numeric.
                if (state == BattleState.PVGA)
                    M_ENEMY = TableManager.ins().get_PVG_Enemy(EnemyID);
                else
                    M_ENEMY = TableManager.ins().get_Enemy(int.Parse(EnemyID));
                AIID = M_ENEMY["ai_type"];
                if (!string.IsNullOrEmpty(aiID))
                {
                    AIID = aiID;
                }
                if (AIID == "0")
                {
                    AIID = "10004";
                }
                break;
            case BattleState.PVF:
            case BattleState.PVG:
                EnemyID = "0";
                AIID = "10004";
                if (!string.IsNullOrEmpty(aiID))
                {
                    AIID = aiID;
                }
                break;
        }
        aiInfo = TableManager.ins().get_ai(AIID);
        Debug.Log("ap "+ aiInfo["ap"]);
        // Stores the chosen id in the row so that Decision can branch on it without keeping a
        // separate field.
        aiInfo["id"] = AIID;

        Property = new Dictionary<string, float>();     //要提供給表演區查看或設定的屬性
        EventTrigger = new Dictionary<string, ActorAI_Events>();
        // Must run before EventTriggerInit, which reads maxhp, maxrage and the daze, rotate and
        // move timing values that PropertyInit adds.
        PropertyInit(AIID, enemyID);                   //依照AI亂數與主角等級 設定一些屬性初始值
        EventTriggerInit(AIID);

        //如果是BOSS則一些酷酷的設定
        if (_isBoss)
        {
            // A boss gets 1.2 times its Rigidbody mass, a uniform 1.2 scale and red on every
            // material of every skinned mesh.
            transform.GetComponent<Rigidbody>().mass *= 1.2f;
            transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            SkinnedMeshRenderer[] SkinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (SkinnedMeshRenderer sk in SkinnedMeshRenderers)
            {
                foreach (Material mat in sk.materials)
                    mat.color = Color.red;
            }
        }
    }

    private List<InventorySys.SkillItem> bSkillItems = new List<InventorySys.SkillItem>();
    /// <summary>
    /// Keeps only type-b skills and sorts them by the absolute value of self_rc, largest first. For
    /// costs -30, 10 and 20 the order becomes 30, 20, 10, so SkillCheck tries the costliest skill
    /// first.
    /// </summary>
    public void SetBSkills(List<InventorySys.SkillItem> skills)
    {
        //remove all a skill
        bSkillItems = skills.Where(skill => skill.type == ItemType.b).ToList();
        bSkillItems.Sort((a, b) => -(Mathf.Abs(a.self_rc).CompareTo(Mathf.Abs(b.self_rc))));
    }

    void FixedUpdate()
    {
        // Stays MENU when no BattleSetup instance exists; the AI still runs in that case if a
        // NoviceUI instance is present.
        GAMESTATES gameState = GAMESTATES.GAMESTATE_MENU;
        if (BattleSetup.ins() != null)
        {
            gameState = BattleSetup.ins().GameState;
        }

        if (gameState == GAMESTATES.GAMESTATE_PLAYING || NoviceUI.ins() != null)		//在戰鬥狀態時
        {
            // In FixedUpdate, Time.deltaTime gives the fixed step. With a step of 0.02, Timer
            // going from 0.98 to 1.00 changes its whole part from 0 to 1, so the rotate, move and
            // daze rolls below run once for that second. Each roll is made only while its event is
            // not already continuing.
            float Timer_Front = Timer;													//保留前計時值
            float Timer_Update = Time.deltaTime;
            Timer += Timer_Update;														//經過的時間

            //每秒觸發
            if ((int)Timer != (int)Timer_Front)
            {
                //觸發轉向事件
                if (EventTrigger["rotate"].Continue() == false && UnityEngine.Random.value <= Property["rotate_percent"])
                    OnEventsTrigger(ActorAI_Events.OptionTriggerItem.rotate);

                //觸發位移事件
                if (EventTrigger["move"].Continue() == false && UnityEngine.Random.value <= Property["move_percent"])
                    OnEventsTrigger(ActorAI_Events.OptionTriggerItem.move);

                //觸發迷惑狀態
                if (EventTrigger["daze"].Continue() == false && UnityEngine.Random.value <= Property["daze_percent"])
                    OnEventsTrigger(ActorAI_Events.OptionTriggerItem.daze);
            }

            bool donext = false;
            // Takes a snapshot of the keys so the events can be visited by index, in the order the
            // dictionary lists them.
            List<string> EventKeys = EventTrigger.Keys.ToList();
            int EventTrigger_Count = EventKeys.Count;

            // In the loop below, when a continuing event finishes and its "donext" setting is
            // true, the triggeritem of the next key in EventKeys is fired. The last key never
            // chains.
            isExecuteForcedEvents = false;
            //依照優先權順序執行事件
            for (int i = 0; i < EventTrigger_Count; i++)
            {
                //如果上個事件結束時 下個事件要執行
                if (donext == true)
                {
                    donext = false;
                    //並且當判定為觸發式事件 則先執行觸發事件
                    if ((ActorAI_Events.OptionType)Enum.Parse(typeof(ActorAI_Events.OptionType), EventTrigger[EventKeys[i]]["type"]) == ActorAI_Events.OptionType.trigger)
                        EventTrigger[EventKeys[i]].OnEventTrigger();
                }

                //如果這是連續式事件 和 該連續式事件判定為狀態連續時
                if (EventTrigger[EventKeys[i]].ContainsKey("continue") == true && EventTrigger[EventKeys[i]].Continue() == true)
                {
                    // A time event advances its timer by this step's delta. A location event
                    // checks this actor's position. A value event receives the Property value
                    // named like its key, or 0 when there is none.
                    switch (EventTrigger[EventKeys[i]].ContinueJudgment())
                    {
                        case ActorAI_Events.OptionContinueJudgment.time://依時間(計時器)繼續運行
                            EventTrigger[EventKeys[i]].Execute_Timer(Timer_Update);
                            break;
                        case ActorAI_Events.OptionContinueJudgment.location://依位置繼續運行
                            EventTrigger[EventKeys[i]].Execute(transform.position);
                            break;
                        case ActorAI_Events.OptionContinueJudgment.value://依指定角色數值持續運行
                            EventTrigger[EventKeys[i]].Execute(KeyGetValue(EventKeys[i]));
                            break;
                    }
                    // Any forced event that is still running this step blocks Decision at the next
                    // judgment.
                    isExecuteForcedEvents = isExecuteForcedEvents || EventTrigger[EventKeys[i]].Forced();
                    if (EventTrigger[EventKeys[i]].Forced() && !EventTrigger[EventKeys[i]].Continue())
                    {
                        judgmentTimer = 0;
                    }
                    // This copy and the move timer copy below are only refreshed while those
                    // events are continuing, so they keep their last value once the events stop.
                    if (EventKeys[i] == "rotate")
                    {
                        eventRotateTimer = EventTrigger["rotate"].GetTimer();
                    }

                    if (EventKeys[i] == "move")
                    {
                        eventMoveTimer = EventTrigger["move"].GetTimer();
                    }
                    //如果這個事件的狀態結束 並且下個事件要運行時
                    if (EventTrigger[EventKeys[i]].Continue() == false && bool.Parse(EventTrigger[EventKeys[i]]["donext"]) == true && i + 1 < EventTrigger_Count)
                        //執行下個事件
                        OnEventsTrigger((ActorAI_Events.OptionTriggerItem)Enum.Parse(typeof(ActorAI_Events.OptionTriggerItem), EventTrigger[EventKeys[i + 1]]["triggeritem"]));
                }
            }

            //判斷時間到時
            if ((judgmentTimer -= Timer_Update) <= 0)
            {
                // Draws the next judgment delay from the start, end and scale values. Without
                // table data these are 0.5, 1.0 and 0.5, and the table start value is never below
                // 0.2.
                judgmentTimer = PhysicalCalculation.ScaleAssignation(Property["judgmentdelay_start"], Property["judgmentdelay_end"], Property["judgmentdelay_scale"]);
                //臨時目的地
                Vector3 tempDestination = transform.position;
                //更新屬性資訊數值
                InfoUpdate();

                if (isExecuteForcedEvents == false)
                {
                    //新目的地判斷
                    Decision();
                }

                //檢查是否有事件強制指定行動
                Vector3? ForceMoveTo = ForcedMoveTo();

                // A forced location event overrides every state. Run keeps the destination at the
                // actor's own position. None and Fight go to the default branch, which chases the
                // fight target.
                if (ForceMoveTo != null)
                {
                    tempDestination = ForceMoveTo.Value;
                }
                else
                    //依照當前狀態進行目的地選擇
                    switch ((int)Property["state"])
                    {
                        case (int)FightState.Warn://戒備狀態
                            tempDestination = StateWarnTarget();
                            break;
                        case (int)FightState.Hold://防守狀態
                            tempDestination = StateHoldTarget();
                            break;
                        case (int)FightState.Run://逃跑狀態
                            break;
                        default://戰鬥模式
                            tempDestination = StateFightTarget();
                            break;
                    }


                //臨時目標超出活動範圍 新目的地以活動範圍為主
                if (PhysicalCalculation.Distance(playerControl.movement.placeCenter.position, tempDestination) > RingTerritory[(int)FightRing.RangeOut])
                {
                    // Pulls a destination that lies beyond the outer ring back onto that ring, in
                    // the same direction from placeCenter. For example, a point 12 units out ends
                    // up at the outer radius along the same line.
                    tempDestination = playerControl.movement.placeCenter.position + PhysicalCalculation.SpeedAssign(RingTerritory[(int)FightRing.RangeOut],
                    PhysicalCalculation.DirectionAngle(playerControl.movement.placeCenter.position, tempDestination));
                }


                // Destination changes only at judgment times, not on every physics step.
                Destination = tempDestination;//將臨時目的地 換成真正的目的地
            }
        }
    }

    /// <summary>
    /// 判斷skill
    /// </summary>
    void SkillCheck()
    {
        // Because of the sort in SetBSkills, the first match is the costliest affordable skill,
        // and only one skill fires per rage change. Rage has to exceed the cost strictly: with
        // rage 20 and costs 30, 20 and 10, the skill costing 10 fires.
        for (int i = 0; i < bSkillItems.Count; i++)
        {
            if (playerControl.hpNRage.CurrentRg > Mathf.Abs(bSkillItems[i].self_rc))
            {
                playerControl.movement.targetControl.TriggerView(bSkillItems[i]);
                break;
            }
        }
    }

    //依照AI亂數與主角等級(此階段只有等級) 設定一些屬性初始值
    private void PropertyInit(string AIID, string EnemyID)
    {
        // State, target, warn and skills start from fixed per-AI choices, and "beattacked" counts
        // hits, raised by OnEventsTrigger.
        Property.Add("state", InitState(AIID));
        Property.Add("target", InitTarget(AIID));
        Property.Add("warn", InitWarn(AIID));
        Property.Add("skills", InitSkill(AIID));
        Property.Add("beattacked", 0f);        //受過傷

        // Adds the judgment, daze, rotate and move keys. It runs before the hp and rage keys only
        // because of call order; none of these keys depend on one another.
        LoadEnemyTableProperty(EnemyID);

        // The max values are recorded once here, and InfoUpdate never refreshes them, so
        // percentage thresholds use the max values from the time of Init.
        Property.Add("maxhp", playerControl.hpNRage.maxHealth);        //最大生命
        Property.Add("hp", playerControl.hpNRage.CurrentHp);        //當前生命
        Property.Add("maxrage", playerControl.data.maxRage);            //最大怒氣
        Property.Add("rage", playerControl.hpNRage.CurrentRg);            //當前怒氣
        Property.Add("combo", 0f);                      //當前連擊數


        // warnrange is the distance at which Decision can switch a warning AI to fighting.
        // holdrange is the radius of the circle around the target that Warn and Hold keep to.
        Property.Add("warnrange", 4.5f);//戒備距離
        Property.Add("holdrange", 6f);//待機距離

        // The target must carry a PlayerControl, and the same lookup is repeated in InfoUpdate.
        PlayerControl T_playerControl = target.GetComponent<PlayerControl>();

        Property.Add("t_maxhp", T_playerControl.hpNRage.maxHealth);       //最大生命
        Property.Add("t_hp", T_playerControl.hpNRage.CurrentHp);       //當前生命
        Property.Add("t_maxrage", T_playerControl.data.maxRage);           //最大怒氣
        Property.Add("t_rage", T_playerControl.hpNRage.CurrentRg);           //當前怒氣
        Property.Add("t_combo", 0f);                     //當前連擊數
    }

    //對備用分割欄位進行分割
    private float FieldSplit(string Data, byte Index)
    {
        // A range field is either "0", a single number, or "min~max". "0" gives 0 for either
        // index. A single number gives the same value for both indexes, so start equals end. For
        // "1.5~3", index 1 gives 3.
        if (Data == "0")
            return 0f;

        if (Data.IndexOf("~") == -1)
            return float.Parse(Data);

        string[] temp = Data.Split('~');
        return float.Parse(temp[Index]);
    }

    //載入怪物表數值
    private void LoadEnemyTableProperty(string ID)
    {
        Dictionary<string, string> M_ENEMY = null;
        // PVF and PVG read AI value rows keyed by the enemyID passed to Init, while the other
        // modes read enemy rows as in Init.
        switch (OptionSetting.ins().battleState)
        {
            case BattleState.PVE:
            case BattleState.PVPBot:
            case BattleState.Novice:
                M_ENEMY = TableManager.ins().get_Enemy(int.Parse(ID));
                break;
            case BattleState.PVF:
            case BattleState.PVG:
                M_ENEMY = TableManager.ins().get_PVG_AI_Value(ID);
                break;
            case BattleState.PVGA:
                M_ENEMY = TableManager.ins().get_PVG_Enemy(ID);
                break;
        }

        //判斷間隔時間
        if (M_ENEMY.ContainsKey("judgment_delay_time"))
        {
            Property.Add("judgmentdelay_scale", float.Parse(M_ENEMY["judgment_delay_weight"]));
            Property.Add("judgmentdelay_start", FieldSplit(M_ENEMY["judgment_delay_time"], 0));
            Property.Add("judgmentdelay_end", FieldSplit(M_ENEMY["judgment_delay_time"], 1));
            //等待時間不能小於0.2秒
            if (Property["judgmentdelay_start"] < 0.2f)
            {
                // Only the lower bound is raised to 0.2 seconds. The upper bound keeps its table
                // value.
                Property["judgmentdelay_start"] = 0.2f;
            }
        }
        else
        {
            Property.Add("judgmentdelay_scale", 0.5f);
            Property.Add("judgmentdelay_start", 0.5f);
            Property.Add("judgmentdelay_end", 1.0f);
        }

        //不能使用最小與最大值決定數值的隨機性 因為是按照順序執行 會有數值不同步的BUG
        //只能在初始化時決定數值 之後每次一次判斷都跟內選重新計算
        Property.Add("daze_percent", float.Parse(M_ENEMY["daze_Probability"]));                                //判斷迷惑機率
        Property.Add("daze_scale", float.Parse(M_ENEMY["daze_weight"]));                                       //判斷迷惑幾率權重
        Property.Add("daze_time_start", FieldSplit(M_ENEMY["daze_time"], 0));                                  //迷惑持續時間最小值
        Property.Add("daze_time_end", FieldSplit(M_ENEMY["daze_time"], 1));                                    //迷惑持續時間最大值

        //轉向速度方面 直接改變enemymovement
        playerControl.movement.enemyRotateSpeed = int.Parse(M_ENEMY["rotate_speed"]);        //敵人觀察視野轉速

        Property.Add("rotate_percent", float.Parse(M_ENEMY["turn_Probability"]));                              //轉向幾率
        Property.Add("rotate_speed", float.Parse(M_ENEMY["turn_speed"]));                                      //旋轉速度
        Property.Add("rotate_time_scale", float.Parse(M_ENEMY["turn_weight"]));                                //旋轉持續時間權重
        Property.Add("rotate_time_start", FieldSplit(M_ENEMY["turn_time"], 0));                                //旋轉持續時間最小值
        Property.Add("rotate_time_end", FieldSplit(M_ENEMY["turn_time"], 1));                                  //旋轉持續時間最大值

        Property.Add("move_percent", float.Parse(M_ENEMY["move_Probability"]));                                //位移幾率
        Property.Add("move_speed", float.Parse(M_ENEMY["move_speed"]));                                        //位移速度
        Property.Add("move_time_scale", float.Parse(M_ENEMY["move_weight"]));                                  //位移持續時間權重
        Property.Add("move_time_start", FieldSplit(M_ENEMY["move_time"], 0));                                  //位移持續時間最小值
        Property.Add("move_time_end", FieldSplit(M_ENEMY["move_time"], 1));                                    //位移持續時間最大值
    }

    //依照AI給予事件設定
    private void EventTriggerInit(string ID)
    {
        // The per-AI events are added first and the shared daze, rotate and move events last. Ids
        // with no case get only the shared three.
        float HP_Less = 0f;
        switch (ID)
        {
            case "10001"://[測試]人體模型
                // Converts the AI row's hp percentage into an absolute value. For example, maxhp
                // 200 with aiInfo["hp"] "30" gives 60.
                HP_Less = ValuePercent(Property["maxhp"], aiInfo["hp"]);
                EventTrigger.Add("hp", new ActorAI_Events());//生命狀態
                EventTrigger["hp"].Number(ActorAI_Events.OptionCompare.less, HP_Less, true, FightState.Hold);
                break;
            case "10002":
                EventTrigger.Add("beattacked", new ActorAI_Events());//受傷狀態
                EventTrigger["beattacked"].Events(ActorAI_Events.OptionTriggerItem.beattacked, true, FightState.Fight, continueTimer:5f, donext:true);

                EventTrigger.Add("run", new ActorAI_Events());//逃跑狀態
                EventTrigger["run"].Events(ActorAI_Events.OptionTriggerItem.elseevent, true, FightState.Hold, 3f);
                break;
            case "10005":
                // Rage threshold taken as a percentage of maxrage, in the same way as the hp
                // threshold for AI 10001.
                var RG = ValuePercent(Property["maxrage"], aiInfo["rg"]);
                EventTrigger.Add("rage", new ActorAI_Events());//怒氣狀態
                EventTrigger["rage"].Number(ActorAI_Events.OptionCompare.moreequal,RG, true,FightState.Fight,ActorAI_Events.OptionCompare.lessequal,10f);
                break;
            case "10006":
                EventTrigger.Add("pushuntildead", new ActorAI_Events());//直到死亡
                EventTrigger["pushuntildead"].Events(ActorAI_Events.OptionTriggerItem.elseevent, true, FightState.Fight);
                break;
        }

        EventTrigger.Add("daze", new ActorAI_Events());//迷惑狀態1
        // Daze, rotate and move all pass FightState.None, so when they fire through
        // OnEventsTrigger, Property["state"] stays as it was.
        EventTrigger["daze"].Events(
            ActorAI_Events.OptionTriggerItem.daze,
            true,
            FightState.None,
            Property["daze_time_start"],
            Property["daze_time_end"],
            Property["daze_scale"]
        );


        EventTrigger.Add("rotate", new ActorAI_Events());//左右旋轉狀態
        EventTrigger["rotate"].Events(
            ActorAI_Events.OptionTriggerItem.rotate,
            false,
            FightState.None,
            Property["rotate_time_start"],
            Property["rotate_time_end"],
            Property["rotate_time_scale"]
        );

        EventTrigger.Add("move", new ActorAI_Events());//左右位移狀態
        EventTrigger["move"].Events(
            ActorAI_Events.OptionTriggerItem.move,
            false,
            FightState.None,
            Property["move_time_start"],
            Property["move_time_end"],
            Property["move_time_scale"]
        );
    }

    //戰略初始化
    private int InitState(string ID)
    {
        // AIs 10002, 10005 and 10006 start in Warn and AI 10003 starts in Hold. All other AIs
        // start in Fight, which behaves like None.
        switch (ID)
        {
            case "10002":
            case "10005":
            case "10006":
                return (int)FightState.Warn;//一開始先戒備
            case "10003":
                return (int)FightState.Hold;//一開始先待機
            default:
                return (int)FightState.Fight;//一開始狀態
        }
    }

    //戰術初始化
    private int InitTarget(string ID)
    {
        // The returned values match FightTarget: AI 10002 starts on Dust (1), and every other AI
        // starts on Player (0).
        switch (ID)
        {
            case "10002":
                return 1;//一開始focus狀態
            default:
                return 0;//一開始fight狀態
        }
    }

    //戒備遠近初始化
    private int InitWarn(string ID)
    {
        // A warn value of Fight (0) turns off the warnrange check in Decision, so AI 10002 never
        // switches to fighting just because the target is close.
        switch (ID)
        {
            case "10002":
                return (int)FightState.Fight;//不戒備
        }
        return (int)FightState.Warn;//一開始狀態
    }

    //技能初始化
    private int InitSkill(string ID)
    {
        // Skill masks: P only (4) for AIs 10005 and 10007, none for AI 10006, and All (7)
        // otherwise.
        switch (ID)
        {
            case "10005":
                return (int)FightSkill.P;
            case "10006":
                return (int)FightSkill.None;
            case "10007":
                return (int)FightSkill.P;
        }
        return (int)FightSkill.All;//一開始狀態
    }

    //角色事件觸發
    public void OnEventsTrigger(ActorAI_Events.OptionTriggerItem Item)
    {
        // Only the first trigger-type event whose triggeritem equals Item is handled, because the
        // outer loop breaks after it.
        List<string> Keys = EventTrigger.Keys.ToList();
        int Count = Keys.Count;
        for (int i = 0; i < Count; i++)
        {
            if ((ActorAI_Events.OptionType)Enum.Parse(typeof(ActorAI_Events.OptionType), EventTrigger[Keys[i]]["type"]) == ActorAI_Events.OptionType.trigger
                && (ActorAI_Events.OptionTriggerItem)Enum.Parse(typeof(ActorAI_Events.OptionTriggerItem), EventTrigger[Keys[i]]["triggeritem"]) == Item)
            {
                //此情境需找出連續判定為事件j後的事件 判斷前面的有沒有連續狀態 如果沒有連續狀態的話 則判斷此情境
                bool NotContinueState = false;
                // The walk starts at key i and moves forward. At each key j it stops without
                // firing if j, or any earlier key in the walk, is continuing. Otherwise it fires
                // event i again and applies its type. After that it stops when j has "donext" set
                // to false or j has started continuing.
                int j = i - 1;
                for (; ++j < Count;)
                {
                    if (NotContinueState == true) break;

                    NotContinueState = NotContinueState || EventTrigger[Keys[j]].Continue();

                    if (NotContinueState == false)
                    {
                        EventTrigger[Keys[i]].OnEventTrigger();

                        switch ((ActorAI_Events.OptionType)Enum.Parse(typeof(ActorAI_Events.OptionType), EventTrigger[Keys[i]]["type"]))
                        {
                            case ActorAI_Events.OptionType.number:
                                // A numeric event compares the Property value that shares its key,
                                // or 0 when there is no such value.
                                float Value = 0;

                                if (Property.ContainsKey(Keys[i]))
                                    Value = Property[Keys[i]];

                                if (EventTrigger[Keys[i]].Trigger(Value))
                                {
                                    switch (EventTrigger[Keys[i]].ContinueJudgment())
                                    {
                                        case ActorAI_Events.OptionContinueJudgment.time://依時間(計時器)繼續運行

                                            break;
                                        case ActorAI_Events.OptionContinueJudgment.location://依位置繼續運行
                                            //计算目的地
                                            Vector3 destination =Vector3.zero;

                                            //并列运行敌人会往降序的方向移动
                                            Transform placecenter = playerControl.movement.placeCenter;
                                            //area2范围
                                            float   innerRing2 = RingNRingCenter(2);
                                            //距离敌人x格
                                            float   x = Property["holdrange"];

                                            //转到下一个最优地点
                                            Vector3 CList =
                                                PhysicalCalculation.Cricle2PointFindOutPoint(transform,
                                                    new Cricle(target, x + 1), 1);
                                            // Takes the candidate one unit past the hold circle
                                            // when it stays within the ring-2 midpoint of
                                            // placeCenter. Otherwise it turns the bearing from the
                                            // target.
                                            if(PhysicalCalculation.Distance(placecenter.position, CList) <= innerRing2)
                                            {
                                                destination = CList;
                                            }
                                            else
                                            {
                                                //顺时针运行
                                                float tAngle =   PhysicalCalculation.DirectionAngle(target, transform);
                                                //弧度
                                                float hudu =     PhysicalCalculation.ThreePointAngle(placecenter, target, transform);
                                                //弧度的+-
                                                float phuHudu = Mathf.Sign(hudu);

                                                // Since Sign(h) times h equals the absolute value of
                                                // h, this always subtracts half of that angle. For h
                                                // = -40 it gives tAngle - 20. Mathf.Sign(0) is 1, so
                                                // h = 0 leaves tAngle unchanged.
                                                destination = target.position + PhysicalCalculation.SpeedAssign(x, tAngle - phuHudu * hudu / 2);
                                            }


                                            // Stores the point on the event, where ForcedMoveTo
                                            // picks it up at the next judgment while the event is
                                            // forced.
                                            EventTrigger[Keys[i]].SetMoveTo(destination);

                                            break;
                                        case ActorAI_Events.OptionContinueJudgment.value://依指定角色數值持續運行
                                            break;
                                    }

                                    //修改狀態法則
                                    FightState tempState = (FightState)Enum.Parse(typeof(FightState), EventTrigger[Keys[i]]["state"]);
                                    if (tempState != FightState.None)
                                        Property["state"] = (int)tempState;
                                }
                                break;
                            case ActorAI_Events.OptionType.trigger:
                                if (EventTrigger[Keys[i]].Trigger())
                                {
                                    FightState tempState = (FightState)Enum.Parse(typeof(FightState), EventTrigger[Keys[i]]["state"]);
                                    if (tempState != FightState.None)
                                        Property["state"] = (int)tempState;
                                }
                                break;
                        }
                    }

                    //當此連續式事件會連接下個事件時
                    if (bool.Parse(EventTrigger[Keys[j]]["donext"]) == false)
                        break;

                    if (EventTrigger[Keys[j]].Continue()) break;
                }

                break;
            }
        }

        //其他情報
        if (Item == ActorAI_Events.OptionTriggerItem.beattacked)		//受到攻擊
        {
            // Counted whenever Item is beattacked, even when no event matched. AI 10005 switches
            // to B skills once this count is nonzero.
            Property["beattacked"] += 1;
        }
    }

    /// <summary>
    /// 建議目標方向
    /// </summary>
    /// <returns>The target span.</returns>
    /// <param name="Target">Target.</param>
    public float TowardTargetSpan(Vector3? Target = null)
    {
        // With no argument the target's position is used. The arithmetic reduces to
        // bearing-to-target minus facing angle.
        if (Target == null)
            Target = target.position;

        float Angle = PhysicalCalculation.TransformEuler2Angle(transform.localRotation.eulerAngles.y);
        //與x軸正方向的夾角(逆時針為負 順時針為正)
        float Angle2X = 180 - Angle;
        //天使與主角的朝向角度
        float Angle2ToTargetXWise = PhysicalCalculation.DirectionAngle(transform.position, Target.Value);
        float offset = Angle2ToTargetXWise + Angle2X - 180;

        //After calculating, fix rotate between -180 ~ 180
        if(offset < -180)
            offset += 360;

        // Wraps the result once in each direction, into the range -180 to 180. For example, a
        // facing of 350 and a bearing of 10 give -340, which becomes 20.
        if(offset > 180)
            offset -= 360;

        return offset;
    }

    //戰鬥位置
    private Vector3 StateFightTarget()
    {
        // The starting value is overwritten at once, so the result is always
        // TargetPlayerDecision's point.
        Vector3 tempPoint = transform.position;
        tempPoint = TargetPlayerDecision();
        return tempPoint;
    }

    /// <summary>
    /// Player focus only closes in from beyond the hold circle. When too close it stays, and it
    /// does not retreat. Dust focus tries to reach the ring midpoint of index aiInfo["pos"] around
    /// placeCenter without passing through the target's hold circle.
    /// </summary>
    private Vector3 StateWarnTarget()
    {
        Vector3 tempPoint = transform.position;

        Transform placecenter = playerControl.movement.placeCenter;
        //自己的圓
        Cricle MyCricle = new Cricle(target, Property["holdrange"]);
        Cricle CenterCricle = new Cricle(placecenter, RingNRingCenter(aiInfo["pos"]));

        //戒備時 不會塊速接近
        if (Property["target"] == (int)FightTarget.Player)//專注玩家
        {
            float Distance = PhysicalCalculation.Distance(transform, target);
            //如果目前到玩家的距離 與 玩家的距離有一定定誤差時
            if (Mathf.Abs(Distance - Property["holdrange"]) > ToleranceDistance)
            {
                if (Distance > Property["holdrange"])//如果過遠
                {
                    tempPoint = PhysicalCalculation.Cricle2PointFindOutPoint(transform, MyCricle);
                    Tactics = "Warn,Far,Player";
                }
                else//太近就不管他
                {
                    tempPoint = transform.position;
                    Tactics = "Warn,Near,NotMove";
                }
            }
            else
            {
                tempPoint = transform.position;
                Tactics = "Warn,NotMove";
            }
                
        }
        else//專注零件
        {
            float Distance = PhysicalCalculation.Distance(transform, placecenter);
            float Distance_Target = PhysicalCalculation.Distance(target, placecenter);
            // This placeholder is replaced in every branch that later reads it.
            Vector3 tempPoint2 = Vector3.down;
            // Acts only when the distance to placeCenter is more than the tolerance away from the
            // ring midpoint; otherwise the actor holds its position.
            if (Mathf.Abs(Distance - RingNRingCenter(aiInfo["pos"])) > ToleranceDistance)
            {
                if (PhysicalCalculation.TwoCricleTFCross(new Cricle(placecenter, RingNRingCenter(aiInfo["pos"])), new Cricle(target, Property["holdrange"])))
                {
                    tempPoint2 = PhysicalCalculation.TwoCricleCross(new Cricle(target, Property["holdrange"]), new Cricle(placecenter, RingNRingCenter(aiInfo["pos"])), transform);
                    if (PhysicalCalculation.Distance(transform.position, tempPoint2) > ToleranceDistance)
                    {
                        // When the straight path to the goal passes closer to the target than
                        // holdrange, it routes through a tangent point of the hold circle, but
                        // only from outside that circle. From inside it stays put.
                        if (PhysicalCalculation.Point2LineDistance(transform.position, tempPoint2, target.position) < Property["holdrange"])
                        {
                            if (PhysicalCalculation.Distance(transform, target) > Property["holdrange"])
                                tempPoint = PhysicalCalculation.Point2CricleTangent(transform, new Cricle(target, Property["holdrange"]), tempPoint2);
                            else
                                tempPoint = transform.position;
                        }
                        else
                            tempPoint = tempPoint2;
                    }
                    else
                        tempPoint = transform.position;
                }
                //circleA圓的切線與B圓形成的交點
                else if (PhysicalCalculation.CricleATFContainCricleB(MyCricle, CenterCricle))
                {
                    tempPoint2 = PhysicalCalculation.Cricle2PointFindOutPoint(placecenter, MyCricle, 1);
                    if (PhysicalCalculation.Distance(transform.position, tempPoint2) > ToleranceDistance)
                    {
                        if (PhysicalCalculation.Distance(transform, target) > Property["holdrange"])
                            tempPoint = PhysicalCalculation.Point2CricleTangent(transform, new Cricle(target, Property["holdrange"]), tempPoint2);
                        else
                            tempPoint = transform.position;
                    }
                    else
                        tempPoint = transform.position;
                }
                else
                {
                    // When neither circle test holds, it heads for a point on the guard ring and
                    // detours by tangent only when the straight path would cut the hold circle.
                    tempPoint2 = PhysicalCalculation.Cricle2PointFindOutPoint(transform, CenterCricle);
                    if (PhysicalCalculation.Point2LineDistance(transform.position, tempPoint2, target.position) < Property["holdrange"])
                        tempPoint = PhysicalCalculation.Point2CricleTangent(transform, new Cricle(target, Property["holdrange"]), tempPoint2);
                    else
                        tempPoint = tempPoint2;
                }
            }
            else
                tempPoint = transform.position;
        }

        return tempPoint;
    }
    /// <summary>
    /// Unlike Warn, Hold also backs away. From inside the hold circle the actor takes a secant
    /// toward a point on that circle, then clamps the point to the outer ring with
    /// OutBoundaryCorrect.
    /// </summary>
    private Vector3 StateHoldTarget()
    {
        Vector3 tempPoint = transform.position;

        Transform placecenter = playerControl.movement.placeCenter;
        float Distance_ = PhysicalCalculation.Distance(transform, target);
        float Distance_Target = PhysicalCalculation.Distance(placecenter, target);
        Cricle MyCricle = new Cricle(target, Property["holdrange"]);
        Cricle CenterCricle = new Cricle(placecenter, RingNRingCenter(aiInfo["pos"]));

        if (Property["target"] == (int)FightTarget.Player)//專注玩家
        {
            if (Mathf.Abs(Distance_ - Property["holdrange"]) > ToleranceDistance)
            {
                //如果自己在玩家圓形外
                if (Distance_ > Property["holdrange"])
                {
                    tempPoint = PhysicalCalculation.Cricle2PointFindOutPoint(transform, MyCricle);
                }
                else//如果自己在玩家圓形內
                {
                    Vector3 TempCenterPoint = Vector3.zero;

                    if (PhysicalCalculation.TwoCricleTFCross(MyCricle, CenterCricle))
                        TempCenterPoint = PhysicalCalculation.TwoCricleCross(new Cricle(target, Property["holdrange"]), 
                            new Cricle(placecenter, RingNRingCenter(aiInfo["pos"])),
                            transform);
                    else
                        TempCenterPoint = PhysicalCalculation.Cricle2PointFindOutPoint(placecenter, MyCricle, PhysicalCalculation.CricleATFContainCricleB(CenterCricle, MyCricle) ? -1 : 1);
                    
                    tempPoint = PhysicalCalculation.Point2CricleSecant(transform, new Cricle(target, Property["holdrange"]), TempCenterPoint);

                    tempPoint = PhysicalCalculation.OutBoundaryCorrect(new Cricle(placecenter, RingTerritory[(int)FightRing.RangeOut]),transform,tempPoint);
                }
            }
            else
                tempPoint = transform.position;
        }
        else//專注零件
        {
            //如果circleA圓的切線與B圓形成的交點 和彼此圓心的距離大於約定誤差
            //circleA是以專注零件為圓心 圍繞區域為半徑的圓
            //circleB是以技能目標為圓心 守護距離為半徑的圓

            //專注零件比較近的情況
            if (Mathf.Abs(PhysicalCalculation.Distance(transform, placecenter) - RingNRingCenter(aiInfo["pos"])) > ToleranceDistance)
            {
                //圓a與圓b的交點
                Vector3 point = Vector3.zero;
                if (PhysicalCalculation.TwoCricleTFCross(MyCricle, CenterCricle))
                    point = PhysicalCalculation.TwoCricleCross(MyCricle, CenterCricle, transform);
                else
                    point = PhysicalCalculation.Cricle2PointFindOutPoint(placecenter, MyCricle, PhysicalCalculation.CricleATFContainCricleB(CenterCricle, MyCricle) ? -1 : 1);

                if (PhysicalCalculation.Distance(transform.position, point) > ToleranceDistance)
                {
                    //如果自己離玩家太遠
                    if (PhysicalCalculation.Distance(transform, target) > Property["holdrange"])
                    {
                        //並且自己離玩家太近
                        if (PhysicalCalculation.Point2LineDistance(transform.position, point, target.position) < Property["holdrange"])
                            tempPoint = PhysicalCalculation.Point2CricleTangent(transform, MyCricle, point);//那就以自己的圓走 
                        else
                            tempPoint = point;
                    }
                    else//如果是自己離玩家不遠
                    {
                        // Close to the target, it takes a secant of the hold circle instead of a
                        // tangent, kept inside the outer ring.
                        tempPoint = PhysicalCalculation.Point2CricleSecant(transform, MyCricle, point);
                        tempPoint = PhysicalCalculation.OutBoundaryCorrect(new Cricle(placecenter, RingTerritory[(int)FightRing.RangeOut]), transform, tempPoint);
                    }
                }
                else
                    tempPoint = transform.position;
            }

            //如果自己與技能目標的距離大於約定誤差
            else if (Mathf.Abs((Distance_ - Property["holdrange"])) > ToleranceDistance)
            {
                //圓a與圓b的交點
                Vector3 point = Vector3.zero;
                if (PhysicalCalculation.TwoCricleTFCross(MyCricle, CenterCricle))
                    point = PhysicalCalculation.TwoCricleCross(MyCricle, CenterCricle, transform);
                else
                    point = PhysicalCalculation.Cricle2PointFindOutPoint(placecenter, MyCricle, PhysicalCalculation.CricleATFContainCricleB(CenterCricle, MyCricle) ? -1 : 1);


                if (PhysicalCalculation.Distance(transform.position, point) > ToleranceDistance)
                {
                    //確認連接自身與兩圓交點的線條 是否小於與敵人專注距離 (將兩圓內縮保證交點會在線段上)
                    if (PhysicalCalculation.Point2LineDistance(transform.position, point, target.position) < Property["holdrange"])
                        tempPoint = PhysicalCalculation.Point2CricleTangent(transform, MyCricle, point);

                    else
                        tempPoint = point;
                }
                else
                    tempPoint = transform.position;
            }
            else
                tempPoint = transform.position;
        }

        return tempPoint;
    }

    /// <summary>
    /// Returns the actor's own position. FixedUpdate's Run branch already keeps that position
    /// without calling this.
    /// </summary>
    private Vector3 StateRunTarget()
    {
        Vector3 tempPoint = transform.position;

        Transform placecenter = playerControl.movement.placeCenter;

        return tempPoint;
    }

    //資料更新
    private void InfoUpdate()
    {
        // Only current values are refreshed here; the "max" keys keep their values from Init.
        Property["hp"] = playerControl.hpNRage.CurrentHp;
        Property["rage"] = playerControl.hpNRage.CurrentRg;
        Property["combo"] = playerControl.skill.ComboCount;


        PlayerControl T_playerControl = target.GetComponent<PlayerControl>();

        Property["t_hp"] = T_playerControl.hpNRage.CurrentHp;       //當前生命
        Property["t_rage"] = T_playerControl.hpNRage.CurrentRg;           //當前怒氣
        Property["t_combo"] = T_playerControl.skill.ComboCount;                     //當前連擊數
    }

    //依照Key 拿目前記錄的對應數值
    private float KeyGetValue(string Key)
    {
        // Missing keys read as 0, so value events and numeric checks on unknown keys compare
        // against zero.
        float Value = 0f;
        if (Property.ContainsKey(Key))
            Value = Property[Key];

        return Value;
    }

    //強制位移
    private Vector3? ForcedMoveTo()
    {
        //靜止
        Vector3? Force;
        Force = null;

        // When several forced location events exist, the last one in key order wins. null means no
        // forced move, and the state's own target is used instead.
        foreach (string key in EventTrigger.Keys)
        {
            if (EventTrigger[key].Forced() && EventTrigger[key].ContinueJudgment() == ActorAI_Events.OptionContinueJudgment.location)
            {
                Force = EventTrigger[key].GetMoveTo();
            }
        }
        return Force;
    }

    private void Decision()
    {
        // Within warnrange of a warning AI, the state becomes None, which means fight. isDecision
        // then blocks later branches that would set a calmer state, but AI 10003's distance rule,
        // AI 10005's hp rule and all of AI 10006's rules still apply.
        bool isDecision = false;
        if (Property["warn"] == (int)FightState.Warn && PhysicalCalculation.Distance(transform, target) <= Property["warnrange"])
        {
            Property["state"] = (int)FightState.None;
            isDecision = true;
        }

        if (aiInfo["id"] == "10001")
        {
            if (isDecision == false)
                if (Property["hp"] >= ValuePercent(Property["maxhp"], aiInfo["hp"]))
                {
                    Property["state"] = (int)FightState.None;
                    Property["target"] = (int)FightTarget.Player;
                }
                else
                {
                    Property["state"] = (int)FightState.Warn;
                    Property["target"] = (int)FightTarget.Dust;
                }
        }
        else if (aiInfo["id"] == "10002")
        {
            if (isDecision == false)
                Property["state"] = (int)FightState.Warn;
        }
        else if (aiInfo["id"] == "10003")
        {
            if (Property["rage"] < ValuePercent(Property["maxrage"],aiInfo["rg"]))
            {
                // Gives 0 + 1 + 4 = 5, which is A and P without B, used while rage is below the
                // percentage threshold.
                Property["skills"] = (int)FightSkill.None + (int)FightSkill.A + (int)FightSkill.P;
            }
            else
            {
                Property["skills"] = (int)FightSkill.All;
            }

            //玩家有可能觸發會讓自己遠離零件的技能
            if (PhysicalCalculation.Distance(playerControl.movement.placeCenter, transform) > RingTerritory[(int)FightRing.Dodge])
            {
                Property["state"] = (int)FightState.Hold;
                Property["target"] = (int)FightTarget.Dust;
            }
            else
            {
                if (isDecision == false)
                    if (Property["hp"] < ValuePercent(Property["maxhp"], aiInfo["hp"]))
                    {
                        Property["state"] = (int)FightState.Hold;
                        Property["target"] = (int)FightTarget.Dust;
                    }
                    else
                    {
                        Property["state"] = (int)FightState.Warn;
                        Property["target"] = (int)FightTarget.Player;
                    }
            }
        }
        else if (aiInfo["id"] =="10004")
        {
        
        }
        else if (aiInfo["id"] =="10005")
        {
            if(Property["beattacked"] != 0)
            {
                Property["skills"] = (int)FightSkill.B;
            }
            
            // Low hp sends AI 10005 to Hold on Dust even when the target is within warnrange.
            if (Property["hp"] < ValuePercent(Property["maxhp"], aiInfo["hp"]))
            {
                Property["state"] = (int)FightState.Hold;
                Property["target"] = (int)FightTarget.Dust;
            }
            else
            {
                if (isDecision == false)
                {
                    Property["state"] = (int)FightState.Warn;
                    Property["target"] = (int)FightTarget.Player;
                }
            }

        }
        else if (aiInfo["id"] =="10006")
        {
            // A target combo of 1 or 2 leaves state and target as they were. At 3 or more the AI
            // holds against the player.
            if (Property["t_combo"] >= 3)
            {
                Property["state"] = (int)FightState.Hold;
                Property["target"] = (int)FightTarget.Player;
            }
            else if (Property["t_combo"] == 0)
            {
                // Below 60% of max rage it fights the player. From 60% on it guards Dust while the
                // target is inside the Dodge ring, and otherwise fires the "pushuntildead" event.
                if (Property["rage"] < Property["maxrage"]*0.6f)
                {
                    Property["state"] = (int)FightState.None;
                    Property["target"] = (int)FightTarget.Player;
                }
                else
                {
                    //检测怪物是否出生点
                    if (PhysicalCalculation.Distance(playerControl.movement.placeCenter, target) < RingTerritory[(int)FightRing.Dodge])
                    {
                        //出生点的情况
                        Property["state"] = (int)FightState.Warn;
                        Property["target"] = (int)FightTarget.Dust;
                    }
                    else
                    {
                        //已经开始追击了，继续追击
                        EventTrigger["pushuntildead"].OnEventTrigger();
                    }
                }
            }
        }
    }

    //目標位置修正 (如果使用大範圍技能 可以幫助怪物判斷位置)
    //目前設定為到玩家的方向
    private Vector3 TargetPlayerDecision()
    {
        float AA = target.gameObject.GetComponent<PlayerControl>().fieldOfTrigger.viewAngle;//角色可受攻擊視角
        // Aims at skillTarget only when it is active, the skill mask includes B, LocationNear
        // returns skillTarget's position, and the angle at the target between this actor and
        // skillTarget exceeds half the target's viewAngle. For example, viewAngle 120 requires
        // more than 60 degrees.
        if(skillTarget.gameObject.activeInHierarchy && ContainSkill((FightSkill)Property["skills"], FightSkill.B) && PhysicalCalculation.LocationNear(gameObject.transform, target, skillTarget) == skillTarget.position && Mathf.Abs(PhysicalCalculation.ThreePointAngle(transform, target, skillTarget)) > AA / 2f)
        {
            return skillTarget.position;
        }
        return target.position;
    }

    //判斷當前旗標內 是否有目標旗標
    private bool ContainSkill(FightSkill Skills, FightSkill Skill)
    {
        // Walks the flag values 4, 2 and 1 from the highest down, keeping the remainder of Cycle each pass, so at
        // most three passes run for values up to All (7). Skills of 0 returns false without
        // looping.
        short ContainSkillDivisor = 8;
        short Cycle = (short)Skills;
        while (Cycle > 0)
        {
            ContainSkillDivisor = (short)(ContainSkillDivisor / 2);//二進制形象化

            // Skills 5 (A|P) tested for A: 5/4 is 1 but 4 is not A, leaving 1. Then 1/2 is 0,
            // leaving 1. Then 1/1 is 1 at divisor 1, so the answer is true. Testing B returns
            // false at divisor 2.
            bool Contain = (Cycle / ContainSkillDivisor) == 1;//如果最右側接近面積接近自己則為true
            if (ContainSkillDivisor == (short)Skill)
                return Contain;

            Cycle = (short)(Cycle % ContainSkillDivisor);//遞迴
        }
        return false;
    }

    //算出內圈與外圈的中心格
    private float RingNRingCenter(int Index)
    {
        // For index 1: (1.18 + 4.72) / 2 = 2.95. For index 0 the inner radius is 0, which gives
        // 0.59.
        return (RingInner(Index) + RingTerritory[Index]) / 2;
    }
    private float RingNRingCenter(string Index)
    {
        // Parses values such as aiInfo["pos"]. A value that is not an integer throws.
        return RingNRingCenter(int.Parse(Index));
    }
    //取得內圈範圍
    private float RingInner(int Index)
    {
        return Index <= 0 ? 0 : RingTerritory[Index - 1];
    }

	//在此範圍裡
	private bool InsideRingRange(int Index, Vector3 Point)
	{
		float distance = PhysicalCalculation.Distance(playerControl.movement.placeCenter.position, Point);
		// Both bounds are inclusive, so a point exactly at 1.18 belongs to ring 0 and to ring 1.
		return distance >= RingInner(Index) && distance <= RingTerritory[Index];
	}

    //是否超出領域
    private bool IsOutBoundary(Vector3 Point)
    {
        // Uses a strict comparison, so a point exactly on the outer radius still counts as inside.
        return PhysicalCalculation.Distance(playerControl.movement.placeCenter.position, Point) >
            RingTerritory[(int)FightRing.RangeOut];
    }
    private bool IsOutBoundary(Transform Point)
    {
        return IsOutBoundary(Point.position);
    }
    //依照百分比拿值
    private float ValuePercent(float Value, float Percent)
    {
        // Percent is on a 0 to 100 scale: a value of 200 at percent 30 gives 60.
        return Value * (Percent / 100f);
    }
    private float ValuePercent(float Value, string Percent)
    {
        return ValuePercent(Value, float.Parse(Percent));
    }
    //防旋轉
    private float AngleCheck(float Angle)
    {
        // Normalizes into the range 0 up to but not including 360: -30 becomes 330, and 725
        // becomes 5.
        while (Angle >= 360)
            Angle -= 360;
        while (Angle < 0)
            Angle += 360;

        return Angle;
    }

    public bool IsDaze()
    {
        // The actor counts as dazed for as long as the daze event reports that it is continuing.
        return EventTrigger["daze"].Continue();
    }

    public float ParameterValue(string fieldName)
    {
        // Only works for "rotate" and "move", the names that have Parameter, "_float", "_speed"
        // and EventTrigger entries. While the event is idle, the factor recovers toward 1 at
        // _float × 1.6 per second and is capped at 1. For move_float 0.5, that is 0.8 per second,
        // so 0.2 recovers to 1 in one second.
        if(!EventTrigger[fieldName].Continue())
        {
            if (Parameter[fieldName] < 1f)
            {
                Parameter[fieldName] += Parameter[fieldName + "_float"] * 2 * 0.8f * Time.deltaTime;
            }
            if (Parameter[fieldName] > 1f)
            {
                Parameter[fieldName] = 1f;
            }
        }
        else
        {
            // While the event runs, the factor falls at _float × 2 per second down to the table
            // speed. A factor already below that speed jumps up to it: speed 0.4 turns 0.3 into
            // 0.4.
            if (Parameter[fieldName] >Property[fieldName + "_speed"])
            {
                Parameter[fieldName] -= Parameter[fieldName + "_float"] * 2 * 1f * Time.deltaTime;
            }
            if (Parameter[fieldName] < Property[fieldName + "_speed"])
            {
                Parameter[fieldName] = Property[fieldName + "_speed"];
            }
        }

        return Parameter[fieldName];
    }
}
