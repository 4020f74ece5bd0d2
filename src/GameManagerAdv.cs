/*
 * Runs one advanced-mode fight scene: it spawns the player and one enemy, links them as each
 * other's targets, runs the match timer and sends the result when someone leaves the ring. Awake
 * loads the stage row and Start calls SpawnAllActors, which builds the enemy from either
 * FetchEnemyData (stage table) or LoadFriendData (friend snapshot plus AI tables). Later calls go
 * ReadyNFight, then OnFightStart, then OutOfBonuds for each ring-out. OutOfBonuds either moves on
 * through ToNextScene or ends the match in SendResult. The plain address and setting classes at
 * the end only hold values grouped under LoginDataType.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using InventorySys;
using UnityEngine;

public class GameManagerAdv : MonoBehaviour
{
    [HideInInspector]
    public CameraController camControl;
    /// <summary>
    /// Cached in Start from GameUI; SendResult hides it and ReadyNFight runs the countdown on it.
    /// </summary>
    private FightUI panel_Fight;
    private ResultUI panel_Result;

    //======Stage======
    private int stageNum, enemyAmount, bossAmount;
    /// <summary>
    /// eId is set in FetchEnemyData and sent with PVE results. For PVGA it holds the friend's user
    /// number instead.
    /// </summary>
    private int stageId, eId; //eid is enemy id
    /// <summary>
    /// Set in Awake, so ins() returns null for any caller that runs before this object wakes.
    /// </summary>
    private static GameManagerAdv pIns;

    public static GameManagerAdv ins()
    {
        return pIns;
    }

    [HideInInspector]
    public PlayerControl playerControl;
    private PlayerControl enemyPlayerControl;


    public Transform actorPref;

    public Transform player;
    public GyojiControlUI gyoji;
    public List<Transform> enemys;
    public List<Transform> bosses;

    [HideInInspector]
    public Transform[] pPos;
    [HideInInspector]
    public Transform[] ePos;
    [HideInInspector]
    public Transform[] bossPos;

    /// <summary>
    /// Enemies still inside the ring. It is reset from enemys.Count in ReadyNFight, Reset and
    /// ToNextScene, and lowered by OutOfBonuds; reaching zero ends the scene.
    /// </summary>
    private int countEnemyInArena;

    public int maxSceneNum = 1;
    /// <summary>
    /// Counts up in ToNextScene. When it equals maxSceneNum, the last enemy ring-out ends the match
    /// instead of loading another scene.
    /// </summary>
    private int currentSceneNum = 1;

    [Space(10)]
    //---計時
    public TMPro.TMP_Text tx_Time;
    /// <summary>
    /// Fight time in seconds, advanced only while isCount is true and sent to the server as a
    /// truncated int.
    /// </summary>
    float ctime = 0;
    bool isCount;
    //---開啟過關提示
    bool isOpenStage;

    private GameObject playerActor;
    private GameObject enemyActor;
    private Dictionary<string, string> _stage = new Dictionary<string, string>();
    public Dictionary<string, string> _enemy = new Dictionary<string, string>();
    /// <summary>
    /// Result of FetchEnemyData or LoadFriendData, with keys id, name, lv, rank, bodyId, skills,
    /// avatars and combotime; SpawnAllActors reads these keys back.
    /// </summary>
    private Dictionary<string, object> enemyData;
    private List<SkillItem> enemySkis;
    private List<AvatarItem> enemyAvas;
    /// <summary>
    /// Skill-group row picked in FetchEnemyData; its skill_id_N and s_N_lv columns give the enemy's
    /// random skills.
    /// </summary>
    public Dictionary<string, string> _e_group_skills = new Dictionary<string, string>();
    private List<SkillItem> allSkillItems = new List<SkillItem>();
    private List<AvatarItem> allAvatarItems = new List<AvatarItem>();
    /// <summary>
    /// Camera target list. It is rebuilt in SetCameraTargets and shrunk in OutOfBonuds when an
    /// enemy leaves the ring.
    /// </summary>
    private List<Transform> rolls = new List<Transform>();

    private void Awake()
    {
        pIns = this;
        // Seeds Unity's Random from a fresh GUID hash, so enemy skill and AI picks differ from run
        // to run.
        Random.InitState(System.Guid.NewGuid().GetHashCode());
        stageNum = OptionSetting.ins().stageNum;
        _stage = TableManager.ins().get_Stage(stageNum);
        // The stage row must exist for the stageNum in OptionSetting, or the lookup of "id" fails
        // before the scene starts.
        stageId = int.Parse(_stage["id"]);
    }

    void Start()
    {
        panel_Fight = GameUI.ins().Panel_Fight.GetComponent<FightUI>();
        panel_Result = GameUI.ins().Panel_Result;
        // Novice battles spawn no actors here, so playerControl and enemys stay unset unless
        // another path fills them.
        if (OptionSetting.ins().battleState == BattleState.Novice)
        {
            // Return if Novice
            return;
        }
        SpawnAllActors();
    }

    /// <summary>
    /// Builds the actors and then wires everything that needs both sides: mutual targets, the
    /// attack and force coefficients, SetData for each side, camera targets and the HUD. The enemy
    /// must exist before the coefficient and SetData steps, because they read enemyData and
    /// enemyPlayerControl.
    /// </summary>
    void SpawnAllActors()
    {
        // The player is created only once, so Reset and ToNextScene reuse it and replace the enemy.
        if (player == null)
        {
            player = Instantiate(actorPref, pPos[0].position, pPos[0].rotation) as Transform;
            playerControl = player.GetComponent<PlayerControl>();
            playerActor = BattleSetup.ins().InstantiateActor(PlayerManager.ins().BodyId, player, playerControl.effectPivots);
            playerControl.SetUp(pPos[0], true, playerActor.transform);
        }

        // Old enemies are destroyed before respawning, so each call leaves exactly one enemy in
        // enemys for the battle states handled below.
        for (int i = 0; i < enemys.Count; i++)
            Destroy(enemys[i].gameObject);
        enemys.Clear();

        switch (OptionSetting.ins().battleState)
        {
            case BattleState.PVE:
            case BattleState.PVGA:
            {
                // Runs once, so PVE and PVGA spawn a single enemy at ePos[0].
                for (int iCount = 0; iCount < 1; iCount++)
                {
                    enemys.Add(Instantiate(actorPref, ePos[iCount].position, ePos[iCount].rotation) as Transform);
                    enemyPlayerControl = enemys[iCount].GetComponent<PlayerControl>();
                    enemyData = FetchEnemyData();
                    enemyActor = BattleSetup.ins().InstantiateActor(enemyData["bodyId"].ToString(), enemys[iCount], enemyPlayerControl.effectPivots);
                    enemySkis = (List<SkillItem>) enemyData["skills"];
                    enemyAvas = (List<AvatarItem>) enemyData["avatars"];
                    enemyPlayerControl.SetUp(ePos[iCount], false, enemyActor.transform);
                    // This enemy's AI gets only an enemy id and a null AI id, while the friend
                    // branch below also passes an AI id.
                    enemys[0].gameObject.AddComponent<ActorAI>().Init(false, player,
                        enemyData["id"] as string, null);
                }
                break;
            }
            case BattleState.PVF:
            case BattleState.PVG:
            {
                enemys.Add(Instantiate(actorPref, ePos[0].position, ePos[0].rotation) as Transform);
                enemyPlayerControl = enemys[0].GetComponent<PlayerControl>();
                // PVF and PVG build the enemy from the friend snapshot instead of the stage table.
                // Its AI id comes from the simulation tables.
                enemyData = LoadFriendData();
                enemyActor = BattleSetup.ins().InstantiateActor(enemyData["bodyId"].ToString(), enemys[0], enemyPlayerControl.effectPivots);
                enemySkis = (List<SkillItem>) enemyData["skills"];
                enemyAvas = (List<AvatarItem>) enemyData["avatars"];
                enemyPlayerControl.SetUp(ePos[0], false, enemyActor.transform);
                enemys[0].gameObject.AddComponent<ActorAI>().Init(false, player,
                    enemyData["id"].ToString(), enemyData["ai"].ToString());
                break;
            }
        }

        //攻防差
        float _pAtkC = 1f;
        // Multipliers handed to SetData for each side. They stay 1 outside PVE, where the enemy
        // row supplies atk_down and force_down values for the player (pc) and the AI (ai).
        float _pForceC = 1f;
        float _eAtkC = 1f;
        float _eForceC = 1f;
        switch (OptionSetting.ins().battleState)
        {
            case BattleState.PVE:
            {
                var enemy = TableManager.ins().get_Enemy(int.Parse(enemyData["id"].ToString()));
                _pAtkC = float.Parse(enemy["atk_down_pc"]);
                _pForceC = float.Parse(enemy["force_down_pc"]);
                _eAtkC = float.Parse(enemy["atk_down_ai"]);
                _eForceC = float.Parse(enemy["force_down_ai"]);
                break;
            }
        }


        // A zero or negative value from the table falls back to 1. For example, atk_down_pc of "0"
        // gives _pAtkC 1, while "0.8" stays 0.8.
        if (_pAtkC <= 0)
        {
            _pAtkC = 1;
        }
        if (_pForceC <= 0)
        {
            _pForceC = 1;
        }
        if (_eAtkC <= 0)
        {
            _eAtkC = 1;
        }
        if (_eForceC <= 0)
        {
            _eForceC = 1;
        }

        // Each side targets the other, so both PlayerControls must be set before the fight starts.
        playerControl.target = enemys[0];
        playerControl.targetControl = enemyPlayerControl;
        enemyPlayerControl.target = player;
        enemyPlayerControl.targetControl = playerControl;
        playerControl.data.id = PlayerManager.ins().UserNum.ToString();
        playerControl.data.SetData(PlayerManager.ins().BodyId, PlayerManager.ins().CharName, PlayerManager.ins().CharLevel.ToString(),
            PlayerManager.ins().UserRankId.ToString(), PlayerManager.ins().GetCurrentEquipSkills(),
            playerActor.transform, PlayerManager.ins().GetAllEquipAvatars(), 3, _pAtkC, _pForceC);
        // The enemy's data id comes from the ActorAI added above, so that component must be
        // attached before this line.
        enemyPlayerControl.data.id = enemyPlayerControl.actorAI.EnemyID;
        enemyPlayerControl.data.SetData(enemyData["bodyId"].ToString(), enemyData["name"].ToString(), enemyData["lv"].ToString(),
            enemyData["rank"].ToString(), enemySkis, enemyActor.transform, enemyAvas, float.Parse(enemyData["combotime"].ToString()), _eAtkC, _eForceC);
        SetCameraTargets();
        GameUI.ins().Panel_Fight.GetComponent<FightUI>().Init(player.GetComponent<PlayerControl>());
        GameUI.ins().Panel_HUD.InitSkillInfo();
        GameUI.ins().Panel_HUD.InitBuffUI(player, enemys[0]);
    }

    public void SetCameraTargets()
    {
        // Order is player, enemies, then bosses. The list is cleared first so repeated calls after
        // a respawn do not pile up stale transforms.
        rolls.Clear();
        rolls.Add(player);
        for (int i = 0; i < enemys.Count; i++)
            rolls.Add(enemys[i]);
        for (int i = 0; i < bosses.Count; i++)
            rolls.Add(bosses[i]);

        Transform[] rolls_t = new Transform[rolls.Count];
        for (int t = 0; t < rolls_t.Length; t++)
            rolls_t[t] = rolls[t].transform;
        camControl.SetTargets(rolls_t);
    }

    public void ActiveFight()
    {
        playerControl.Ready();
        for (int i = 0; i < enemys.Count; i++)
            enemys[i].GetComponent<PlayerControl>().Ready();
    }

    /// <summary>
    /// Called when an actor leaves the ring, and ignored once the game state is END, so a second
    /// ring-out after the result cannot score again. An enemy ring-out credits the left side and
    /// drops that enemy from the camera; a player ring-out credits the right side.
    /// </summary>
    public void OutOfBonuds(Transform _trans, byte winMethod = 0)
    {
        if (BattleSetup.ins().GameState != GAMESTATES.GAMESTATE_END)
        {
            Debug.Log("------------countEnemyInArena------------: " + countEnemyInArena + "TTG " + _trans.tag);
            gyoji.comeBack();
            if (_trans.tag == "Enemy")
            {
                gyoji.LeftWin();
                countEnemyInArena--;
                rolls.Remove(_trans);
                // Camera targets now exclude the enemy that fell out.
                camControl.SetTargets(rolls.ToArray());

                //--關卡 = 第一場 >最後一場
                //--關卡 = 第一場 > 進入下一場，並播放過場
                if (countEnemyInArena == 0)
                {
                    // Example: with maxSceneNum 1, the first enemy knocked out sends a win. With
                    // maxSceneNum 2, it starts ToNextScene and the second knock-out sends the win.
                    if (currentSceneNum == maxSceneNum)
                        SendResult(1, winMethod);
                    else
                        StartCoroutine(ToNextScene());
                }

            }
            else if (_trans.tag == "Player")
            {
                gyoji.RightWin();
                Debug.Log("Player" + winMethod);
                // The player loses only while an enemy is still in the ring, so a player falling
                // after the last enemy does not overturn the win.
                if(countEnemyInArena != 0)
                    SendResult(2);
            }
        }
    }

    /// <summary>
    /// win is 1 for a player victory and 2 for a defeat. Enemies get 3 - win, so a player 1 gives
    /// enemies 2 and a player 2 gives enemies 1. It stops the timer, ends the game state, swaps the
    /// fight panel for the result panel and reports to the server chosen by battle state.
    /// </summary>
    void SendResult(int win, byte winMethod = 0)
    {
        isCount = false;
        BattleSetup.ins().ChangeGameState(GAMESTATES.GAMESTATE_END);

        playerControl.End(win);
        for (int i = 0; i < enemys.Count; i++)
            enemys[i].GetComponent<PlayerControl>().End(3 - win);
        panel_Fight.gameObject.SetActive(false);
        panel_Result.gameObject.SetActive(true);
        GameUI.ins().Panel_HUD.RemoveAllBuff();

        bool winig = (win == 1)?true:false;
        switch (OptionSetting.ins().battleState)
        {
            case BattleState.PVE:
                // The PVE report sends stage id, enemy id, win flag, both current HPs, whole
                // seconds and the win method.
                StageProtocol.GetIns().getBattleResult(stageId, eId, winig, playerControl.hpNRage.CurrentHp,
                    enemys[0].GetComponent<PlayerHpNRage>().CurrentHp, (int) ctime, winMethod);
                Debug.Log("Stage = " + stageId + ", Enemy ID = " + eId + ", Result = " + ((!winig)?"Defeat":"Victory") + ", Time = " + (int) ctime + ", Method = " + winMethod);
                Debug.Log("Player " + printFightResult(playerControl.hpNRage.CurrentHp, playerControl.skill.trigger_Skill_A, playerControl.skill.trigger_Skill_B, playerControl.skill.trigger_Skill_P));
                Debug.Log("Enemy " + printFightResult(enemys[0].GetComponent<PlayerHpNRage>().CurrentHp, enemys[0].GetComponent<PlayerSkill>().trigger_Skill_A, enemys[0].GetComponent<PlayerSkill>().trigger_Skill_B, enemys[0].GetComponent<PlayerSkill>().trigger_Skill_P));
                break;
            case BattleState.PVF:
            case BattleState.PVG:
                // The friend id comes from OptionSetting; the PVG flag and the revenge flag tell
                // the server which kind of buddy fight this was.
                BuddiesProtocol.GetIns().endPVFWithBuddy(OptionSetting.ins().friendData.iUserNum, winig,
                    playerControl.hpNRage.CurrentHp,
                    enemys[0].GetComponent<PlayerHpNRage>().CurrentHp, (int) ctime, winMethod,
                    OptionSetting.ins().battleState == BattleState.PVG, BuddiesProtocol.GetIns().isRevenge);
                break;
            case BattleState.PVGA:
                BuddiesProtocol.GetIns().endPVFEnemy(OptionSetting.ins().friendData.GetPVA_EnemyID, winig,
                    playerControl.hpNRage.CurrentHp,
                    enemys[0].GetComponent<PlayerHpNRage>().CurrentHp, (int) ctime, winMethod);
                break;
        }

        // Set after the server call, so the result panel shows the outcome even though the reports
        // above were only started.
        panel_Result.WinOrLose = win;
    }

    /// <summary>
    /// Builds a two-line debug string of HP and the A, B and P trigger counts.
    /// </summary>
    string printFightResult(int hp, int a, int b, int p)
    {
        string format = "HP = " + hp +
                        "\nSkill A = " + a + ", B = " + b + ", P = " + p;
        return format;
    }

    public void ShutUp()
    {
        playerControl.voice.StopResult();
        for (int i = 0; i < enemys.Count; i++)
            enemys[i].GetComponent<PlayerControl>().voice.StopResult();
    }

    public void ResultShouting()
    {
        playerControl.voice.Result();
        for (int i = 0; i < enemys.Count; i++)
            enemys[i].GetComponent<PlayerControl>().voice.Result();
    }

    /// <summary>
    /// Restarts from scene 1 with the same player object. SpawnAllActors replaces the enemy, and
    /// the state returns to MENU.
    /// </summary>
    public void Reset()
    {
        countEnemyInArena = enemys.Count;
        currentSceneNum = 1;
        playerControl.Reset();
        SpawnAllActors();
        BattleSetup.ins().ChangeGameState(GAMESTATES.GAMESTATE_MENU);
    }

    /// <summary>
    /// Holds END state during the scene change so nothing scores while the new enemy spawns. After
    /// 2 s it respawns and refreshes the ring count, and after 1 more second it moves to READY. The
    /// player keeps its object and is only ended with 0.
    /// </summary>
    IEnumerator ToNextScene()
    {
        BattleSetup.ins().ChangeGameState(GAMESTATES.GAMESTATE_END);
        Debug.Log("===---=== ToNextScene!");
        //播放換人動畫
        yield return new WaitForSeconds(2f);
        currentSceneNum++;
        SpawnAllActors();
        countEnemyInArena = enemys.Count;
        playerControl.End(0);

        yield return new WaitForSeconds(1f);
        BattleSetup.ins().ChangeGameState(GAMESTATES.GAMESTATE_READY);
    }

    /// <summary>
    /// Must run after spawning, since it reads enemys[0] and sets the ring count that OutOfBonuds
    /// counts down.
    /// </summary>
    public void ReadyNFight()
    {
        countEnemyInArena = enemys.Count;
        var sName = _stage["stage_name"];
        StartCoroutine(panel_Fight.CountDownWithoutNumber(playerControl.data.name, enemys[0].GetComponent<PlayerControl>().data.name, string.Empty,
            string.Empty));
        gyoji.Ready();
        // Unity's int Random.Range excludes its upper bound, so each side's Ready float is 1 or 2.
        int rand = Random.Range(1, 3);
        playerControl.anim.UpdateAnimationValues(AnimType.SetFloat, "Ready", 0, rand);
        int erand = Random.Range(1, 3);
        enemys[0].GetComponent<PlayerControl>().anim.UpdateAnimationValues(AnimType.SetFloat, "Ready", 0, erand);
    }

    void Update()
    {
        // --记数功能
        if (isCount)
        {
            ctime += Time.deltaTime;
            tx_Time.text = ((int) ctime).ToString();
        }
    }

    //--遊戲開始
    public void OnFightStart()
    {
        isCount = true;
        gyoji.leave();
    }

    /// <summary>
    /// Builds a stage or PVGA enemy from table rows: name, rank, body, level, a fixed first skill,
    /// up to four random skills from one random skill group, and four avatar pieces. It resets
    /// allSkillItems and allAvatarItems on each call, so the lists stored in enemyData belong to
    /// that call only.
    /// </summary>
    private Dictionary<string, object> FetchEnemyData()
    {
        _enemy = null;
        allSkillItems = new List<SkillItem>();
        allAvatarItems = new List<AvatarItem>();
        string idStr = string.Empty;
        switch (OptionSetting.ins().battleState)
        {
            case BattleState.PVE:
            {
                int level = OptionSetting.ins().levelNum;
                // The garrison column depends on the chosen level. For example, level 2 reads
                // "garrison_2_enemy_id".
                eId = int.Parse(_stage["garrison_" + level + "_enemy_id"]);
                idStr = eId.ToString();
                _enemy = TableManager.ins().get_Enemy(eId);
                break;
            }
            case BattleState.PVGA:
                eId = OptionSetting.ins().friendData.iUserNum;
                idStr = OptionSetting.ins().friendData.GetPVA_EnemyID;
                _enemy = TableManager.ins().get_PVG_Enemy(idStr);
                break;
        }

        string _skillId, _skillLv, _groupId;
        List<int> rands = new List<int>();
        string _name = _enemy["name"];
        string _rank = _enemy["rank"];
        string _body = _enemy["body_id"];
        int _lv = int.Parse(_enemy["lv"]);
        var _combos = new Dictionary<string, string>();
        Dictionary<string, string> exSkills = new Dictionary<string, string>();
        //第一欄為固有技能

        string _firstSkillId = _enemy["s_id_1"];
        string _firstSkillLv = _enemy["s_1_lv"];
        string _combotime = _enemy["combo_time"];
        List<string> groupIds = new List<string>();
        // A group column of "0" is empty. At least one of the five must be non-zero, or the random
        // index below has nothing to pick.
        for (int i = 1; i <= 5; i++)
        {
            string s = _enemy["s_group_id_" + i];
            if (s != "0")
                groupIds.Add(s);
        }

        int _index = Random.Range(0, groupIds.Count);
        _groupId = groupIds[_index];
        _e_group_skills = TableManager.ins().get_Skill_Group_Data(_groupId);

        int AMax = 0;
        int BMax = 0;
        // rands collects the non-empty slot numbers 1 to 24 of the group. AMax and BMax count how
        // many of them are type a and type b skills.
        for (int i = 1; i <= 24; i++)
        {
            _skillId = _e_group_skills["skill_id_" + i];
            if (_skillId != "0")
            {
                rands.Add(i);
                SkillItem sItem = new SkillItem(_skillId, 0, 1);
                if (sItem.type == ItemType.a)
                    AMax++;
                if (sItem.type == ItemType.b)
                    BMax++;
            }
        }

        Shuffle.SafeShuffle<int>(rands);

        int rSkillCount;
        // Up to four random skills. For example, 3 non-empty slots give rSkillCount 3, and 9 give
        // 4.
        if (rands.Count < 4)
            rSkillCount = rands.Count;
        else
            rSkillCount = 4;

        // Slot 0 is a placeholder for the fixed first skill, which the loop below reads from
        // s_id_1 instead, so the count grows by one. For example, 4 becomes 5.
        rands.Insert(0,1);
        rSkillCount++;
        // Only when the group has both an a and a b skill, it keeps reshuffling until the chosen
        // slots 1 to 4 include at least one of each type.
        while (AMax > 0 && BMax > 0)
        {
            int Atemp = 0;
            int Btemp = 0;
            for (int i = 1; i < rands.Count; i++)
            {
                if (i == 5)
                    break;
                SkillItem sTemp = new SkillItem(_e_group_skills["skill_id_" + rands[i]], 0, 1);
                if (sTemp.type == ItemType.a)
                    Atemp++;
                if (sTemp.type == ItemType.b)
                    Btemp++;
            }

            if (Atemp > 0 && Btemp > 0)
                break;

            // Picks a random entry from past the chosen slots and moves it to slot 1, which pushes
            // the old slot-4 entry out of the chosen range. Example: with 9 entries and
            // rSkillCount 5, the index is 5 to 8.
            int temp = rands[Random.Range(rSkillCount, rands.Count)];
            rands.Remove(temp);
            rands.Insert(1, temp);
        }

        // Index 0 uses the enemy's own first skill and level. Later indexes use the group's
        // skill_id_N and s_N_lv columns for the shuffled slot N.
        for (int i = 0; i < rSkillCount; i++)
        {
            if (i == 0)
            {
                _skillId = _firstSkillId;
                _skillLv = _firstSkillLv;
            }
            else
            {
                _skillId = _e_group_skills["skill_id_" + rands[i]];
                _skillLv = _e_group_skills["s_" + rands[i] + "_lv"];
            }

            Debug.Log("skillId " + _skillId);
            // Empty skill ids are skipped, so the enemy can end with fewer than rSkillCount
            // skills.
            if (_skillId != "0" && !string.IsNullOrEmpty(_skillId))
            {
                allSkillItems.Add(SkillManager.ins().LoadSkill(_skillId, _skillLv));
            }
        }

        // Avatar ids are passed straight from the enemy row, one per ItemType stripe, face, head
        // and pants.
        AvatarItem Stripe = new AvatarItem(ItemType.stripe, _enemy["stripe_id"]);
        AvatarItem Face = new AvatarItem(ItemType.face, _enemy["face_id"]);
        AvatarItem Hair = new AvatarItem(ItemType.head, _enemy["hairstyle_id"]);
        AvatarItem Pants = new AvatarItem(ItemType.pants, _enemy["pants_id"]);
        allAvatarItems.Add(Stripe);
        allAvatarItems.Add(Face);
        allAvatarItems.Add(Hair);
        allAvatarItems.Add(Pants);

        var fetched = new Dictionary<string, object>();
        fetched.Add("id", idStr);
        fetched.Add("name", _name);
        fetched.Add("lv", _lv);
        fetched.Add("rank", _rank);
        fetched.Add("bodyId", _body);
        fetched.Add("skills", allSkillItems);
        fetched.Add("avatars", allAvatarItems);
        fetched.Add("combotime", _combotime);
        return fetched;
    }

    /// <summary>
    /// Builds the enemy from the friend snapshot in OptionSetting: equipped skills with levels,
    /// worn avatars, an AI id picked by skill-type counts, and an id and combo time picked by score
    /// range. Its local lists shadow the fields of the same name, so FetchEnemyData's lists are
    /// untouched.
    /// </summary>
    private Dictionary<string, object> LoadFriendData()
    {
        List<SkillItem> allSkillItems = new List<SkillItem>();
        int[] SkillType = new int[3]; //A,B,P
        string[] _skills = OptionSetting.ins().friendData.skills;
        // skillsLv is read with the same index as skills, so it must be at least as long as
        // skills.
        byte[] skillsLv = OptionSetting.ins().friendData.skillsLv;
        for (int i = 0; i < _skills.Length; i++)
        {
            if (_skills[i] != "0"  && !string.IsNullOrEmpty(_skills[i]))
            {
                allSkillItems.Add(SkillManager.ins().LoadSkill(_skills[i], skillsLv[i].ToString()));
                // The skill type minus 101 indexes SkillType, so types a, b and p must map to 101,
                // 102 and 103 to fill the A, B and P counters.
                int index = (int) allSkillItems[allSkillItems.Count - 1].type - 101;
                SkillType[index]++;
            }
        }

        List<AvatarItem> allAvatarItems = new List<AvatarItem>();
        string[] _avatars = OptionSetting.ins().friendData.avatars;
        for (int i = 0; i < _avatars.Length; i++)
        {
            // Avatar slot i becomes ItemType i + 1, so the avatars array must follow the ItemType
            // order starting at 1. An empty slot ("0") wears nothing.
            if (_avatars[i] != "0" && !string.IsNullOrEmpty(_avatars[i]))
                allAvatarItems.Add(new AvatarItem((ItemType) i+1, TableManager.ins().get_Avatar_Data(_avatars[i])["model_id"]));
        }

        // Default AI id, kept when the friend is special or no simulation row matches.
        string randAI = "10004";
        
        if (!OptionSetting.ins().friendData.isSpecial)
        {
            // Tries the column set 1 first, then set 2. A row matches when the friend has at least
            // its a, b and p counts. For example, 2 A, 1 B and 0 P skills match a row needing 1,
            // 1, 0 but not one needing 0, 2, 0.
            for (int s = 1; s <= 2; s++)
            {
                List<Dictionary<string, string>> TAAA =
                    TableManager.ins().get_Simulation_Ai().Where(
                        t =>
                            SkillType[0] >= int.Parse(t["a_skill_"+s]) &&
                            SkillType[1] >= int.Parse(t["b_skill_"+s]) &&
                            SkillType[2] >= int.Parse(t["p_skill_"+s]))
                                    .ToList();

                if(TAAA.Count > 0)
                {
                    // Picks one matching row at random and stops, so set 2 is read only when set 1
                    // matches nothing.
                    randAI = TAAA[(int)(TAAA.Count * Random.value)]["ai_id"];
                    break;
                }
            }
        }

        // Picks the PVG or PVF AI value table by battle state.
        Dictionary<string, Dictionary<string, string>> pvg_ai = null;
        switch (OptionSetting.ins().battleState)
        {
            case BattleState.PVG:
                pvg_ai = TableManager.ins().get_PVG_AI_Value_All();
                break;
            case BattleState.PVF:
                pvg_ai = TableManager.ins().get_PVF_AI_Value_All();
                break;
        }

        // Keeps rows whose "lo~hi" rank range holds the friend's score, inclusive at both ends.
        // For example, a rank of "100~200" matches a score of 150 or 200.
        var PVAI = pvg_ai.Where(t => OptionSetting.ins().friendData.iScore >= float.Parse(t.Value["rank"].Split('~')[0])
        && OptionSetting.ins().friendData.iScore <= float.Parse(t.Value["rank"].Split('~')[1])).ToList();
        // One matching row is chosen at random. Its id and combo_time go into the result.
        int rH = (int)(PVAI.Count * Random.value);
        Dictionary<string, object> fetched = new Dictionary<string, object>();

        fetched.Add("usernum", OptionSetting.ins().friendData.iUserNum.ToString());
        fetched.Add("id", PVAI[rH].Value["id"]);
        fetched.Add("ai", randAI);
        fetched.Add("name", OptionSetting.ins().friendData.strChaName);
        fetched.Add("lv", OptionSetting.ins().friendData.shChaLevel.ToString());
        fetched.Add("rank", OptionSetting.ins().friendData.iRank.ToString());
        fetched.Add("skills", allSkillItems);
        // The body comes from the character row for the friend's bone id, not from the snapshot
        // itself.
        fetched.Add("bodyId", TableManager.ins().get_Characater(OptionSetting.ins().friendData.shBoneId.ToString())["body_id"]);
        fetched.Add("avatars", allAvatarItems);
        fetched.Add("combotime", PVAI[rH].Value["combo_time"]);
        return fetched;
    }
}

/// <summary>
/// Plain holder of an ip, a port and a field name; LoginDataType keeps a list of these.
/// </summary>
public class loginAdress
{
    public string ip;
    public int port;
    public string fieldname;
}

/// <summary>
/// Plain holder of an ip and a port, listed under LoginDataType.PVPServer.
/// </summary>
public class pvpAdress
{
    public string ip;
    public int port;
}

/// <summary>
/// Holds one string per platform: desktop, android and ios.
/// </summary>
public class patchAdress
{
    public string desktop;
    public string android;
    public string ios;
}

/// <summary>
/// Name and url pair, listed under LoginDataType.WebSetting.
/// </summary>
public class webSetting
{
    public string name;
    public string url;
}

/// <summary>
/// Marked Serializable, so Unity's serializers can fill its public fields. Only this class carries
/// the attribute.
/// </summary>
[System.Serializable]
public class LoginDataType
{
    public List<loginAdress> SFS2XServer;
    public List<pvpAdress> PVPServer;
    public patchAdress PatchAdr;
    public List<webSetting> WebSetting;
}
