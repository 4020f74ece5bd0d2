/*
 * Runs a one-on-one fight between the player and a single bot opponent. Awake registers the
 * instance returned by ins(), and Start grabs the fight and result panels, then calls SetBotData.
 * SetBotData builds the enemy from a server opponent (Friend) when one is given, or otherwise from
 * the enemy table row of PlayerManager's enemyPoliticianID, then spawns both actors and wires
 * their targets, stats, camera and HUD. ReadyNFight or Reset must set countEnemyInArena before the
 * fight, since OutOfBonuds counts it down as enemies leave the ring and chooses between the result
 * screen and ToNextScene. SendResult ends the match, stops the timer that Update advances after
 * OnFightStart, and writes a battle log.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using System;
using System.Linq;

public class MSFPVPBotManager : MonoBehaviour
{
    #region UI
    [HideInInspector]
    public CameraController camControl;
    /// <summary>
    /// The fight, result and extended-result panels are looked up from GameUI in Start, so they are
    /// null until Start has run.
    /// </summary>
    FightUI panel_Fight;
    ResultUI panel_Result;
    ResultExUI panel_ResultEx;

    private int stageNum;
    private int enemyAmount;
    private int bossAmount;
    private int stageId;
    
    private int eId;
    [HideInInspector]
    public PlayerControl playerControl;
    PlayerControl enemyPlayerControl;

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

    [Space(10.0f)]
    public TMPro.TMP_Text tx_Time;

    /// <summary>
    /// Counts the enemies still inside the ring. ReadyNFight, Reset and ToNextScene set it to
    /// enemys.Count; OutOfBonuds lowers it, and reaching zero ends the round.
    /// </summary>
    int countEnemyInArena;
    /// <summary>
    /// Sets the number of rounds in a match. With the defaults 1 and 1, the first enemy knocked out
    /// ends the match; with maxSceneNum 3, rounds 1 and 2 go through ToNextScene and round 3 sends
    /// the result.
    /// </summary>
    public int maxSceneNum = 1;
    int currentSceneNum = 1;

    /// <summary>
    /// Seconds of fight time. It only grows while isCount is true; OnFightStart sets isCount and
    /// SendResult clears it.
    /// </summary>
    float ctime;
    bool isCount;
    bool isOpenStage;

    GameObject playerActor;
    GameObject enemyActor;

    /// <summary>
    /// Holds the enemy description from LoadFriendData or LoadPoliticianData. The key sets differ:
    /// only the friend version has bodyId, avatars and ai, which is why SpawnAllActors picks keys
    /// by whether friendData is null.
    /// </summary>
    Dictionary<string, object> enemyData;
    List<InventorySys.SkillItem> enemySkis;
    List<InventorySys.AvatarItem> enemyAvas;

    /// <summary>
    /// Null selects the politician bot path in SpawnAllActors.
    /// </summary>
    Friend friendData;
    #endregion

    #region Source data
    /// <summary>
    /// The row and skill group filled by FetchEnemyData.
    /// </summary>
    public Dictionary<string, string> _enemy = new Dictionary<string, string>();
    public Dictionary<string, string> _e_group_skills = new Dictionary<string, string>();

    List<InventorySys.SkillItem> allSkillItems = new List<InventorySys.SkillItem>();
    List<InventorySys.AvatarItem> allAvatarItems = new List<InventorySys.AvatarItem>();
    #endregion

    /// <summary>
    /// Camera targets: the player, then each enemy and boss. OutOfBonuds removes a fallen enemy so
    /// the camera stops following it.
    /// </summary>
    List<Transform> rolls = new List<Transform>();

    public BattleState pvpbotbattleState;

    private static MSFPVPBotManager pIns = null;
    /// <summary>
    /// Returns the instance stored by the latest Awake; it is null before any Awake has run.
    /// </summary>
    public static MSFPVPBotManager ins()
    {
        return pIns;
    }

    void Awake()
    {
        pIns = this;
        // Seeds Unity's random generator from a new GUID's hash, so the later random picks of
        // poses, skill groups, AI rows and substitute rows differ between sessions.
        UnityEngine.Random.InitState(System.Guid.NewGuid().GetHashCode());
    }

    void Start()
    {
        // Relies on GameUI's instance already existing when Start runs.
        panel_Fight = GameUI.ins().Panel_Fight.GetComponent<FightUI>();
        panel_Result = GameUI.ins().Panel_Result;
        panel_ResultEx = GameUI.ins().panel_ResultEx;

        panel_Fight.emotionUI.gameObject.SetActive(true);

        // Passes no argument, so the first bot is built from the politician table; calling
        // SetBotData again with a Friend rebuilds the enemy from that opponent.
        SetBotData();
    }

    public void SetBotData(Friend friendData = null)
    {
        // With an opponent from the server the bot is built from it; otherwise from the politician.
        this.friendData = friendData;
        SpawnAllActors();
    }

    void SpawnAllActors()
    {
        // The player is built only once, and later calls from Reset or ToNextScene reuse it. Any
        // earlier enemy is removed and a new one is spawned on every call.
        if (player == null)
        {
            // pPos and ePos are assigned from outside; index 0 must exist in both.
            player = Instantiate(actorPref, pPos[0].position,
            pPos[0].rotation) as Transform;

            playerControl = player.GetComponent<PlayerControl>();

            // The player's model is chosen by the selected politician ID.
            playerActor = BattleSetup.ins().InstantiateActor(PlayerManager.ins().selectPoliticianID.ToString(), player, playerControl.effectPivots);

            playerControl.SetUp(pPos[0], true, playerActor.transform);
            
        }


        // Destroying the old enemy objects before clearing the list keeps a restart from leaving
        // the previous opponent in the scene.
        for (int i = 0; i < enemys.Count; i++)
        {
            Destroy(enemys[i].gameObject);
        }
        enemys.Clear();

        enemys.Add(Instantiate(actorPref, ePos[0].position,
            ePos[0].rotation) as Transform);

        enemyPlayerControl = enemys[0].GetComponent<PlayerControl>();

        enemyData = friendData != null ? LoadFriendData() : LoadPoliticianData();
        // A friend's model uses bodyId from the character table, while a politician's model uses
        // its enemy id directly, since politician data has no bodyId key.
        enemyActor = BattleSetup.ins().InstantiateActor(enemyData[friendData != null ? "bodyId" : "id"].ToString(), enemys[0], enemyPlayerControl.effectPivots);
        enemySkis = enemyData["skills"] as List<InventorySys.SkillItem>;
        // Politician bots have no avatar pieces, so an empty list is passed on.
        enemyAvas = friendData != null ? enemyData["avatars"] as List<InventorySys.AvatarItem> : new List<InventorySys.AvatarItem>();
        enemyPlayerControl.SetUp(ePos[0], false, enemyActor.transform);
        // Only a friend passes an AI id; the politician bot gets null. The AI's target is the
        // player transform.
        enemys[0].gameObject.AddComponent<ActorAI>().Init(false, player, enemyData["id"].ToString(), friendData != null ? enemyData["ai"].ToString() : null);

        #region damage reduction

        float playerUserAtkNumber = 1.0f;
        float playerUserForceNumber = 1.0f;
        float enemyUserAtkNumber = 1.0f;
        float enemyUserForceNumber = 1.0f;

        // Both data sources give an id that indexes the enemy table: the substitute row id for a
        // friend, or enemyPoliticianID for a politician.
        Dictionary<string, string> enemyTable = TableManager.ins().get_Enemy(int.Parse(enemyData["id"].ToString()));
        // The _pc columns scale the player's attack and force, and the _ai columns scale the
        // enemy's; they are passed as the last two SetData arguments.
        playerUserAtkNumber = float.Parse(enemyTable["atk_down_pc"]);
        playerUserForceNumber = float.Parse(enemyTable["force_down_pc"]);
        enemyUserAtkNumber = float.Parse(enemyTable["atk_down_ai"]);
        enemyUserForceNumber = float.Parse(enemyTable["force_down_ai"]);

        // A zero or negative value falls back to 1.0, the neutral factor; for example, a cell of 0
        // becomes 1.0 instead of being passed on.
        if (playerUserAtkNumber <= 0) playerUserAtkNumber = 1.0f;
        if (playerUserForceNumber <= 0) playerUserForceNumber = 1.0f;
        if (enemyUserAtkNumber <= 0) enemyUserAtkNumber = 1.0f;
        if (enemyUserForceNumber <= 0) enemyUserForceNumber = 1.0f;

        #endregion

        // Each side targets the other, both through the transform and through its PlayerControl.
        playerControl.target = enemys[0];
        playerControl.targetControl = enemyPlayerControl;

        enemyPlayerControl.target = player;
        enemyPlayerControl.targetControl = playerControl;

        playerControl.data.id = PlayerManager.ins().UserNum.ToString();
        // The player's combo time is fixed at 3.0, while the enemy's comes from its combotime
        // entry.
        playerControl.data.SetData(PlayerManager.ins().selectPoliticianID.ToString(), PlayerManager.ins().GetPoliticianEquipSkills(), playerActor.transform, 3.0f, playerUserAtkNumber, playerUserForceNumber);

        enemyPlayerControl.data.id = enemyPlayerControl.actorAI.EnemyID;
        // The friend overload also carries name, level, rank and avatars; the politician overload
        // takes only the id and skills.
        if (friendData != null)
            enemyPlayerControl.data.SetData(enemyData["bodyId"].ToString(), enemyData["name"].ToString(), enemyData["lv"].ToString(), enemyData["rank"].ToString(), enemySkis, enemyActor.transform, enemyAvas, float.Parse(enemyData["combotime"].ToString()), enemyUserAtkNumber, enemyUserForceNumber);
        else
            enemyPlayerControl.data.SetData(enemyData["id"].ToString(), enemyData["skills"] as List<InventorySys.SkillItem>, enemyActor.transform, float.Parse(enemyData["combotime"].ToString()), enemyUserAtkNumber, enemyUserForceNumber);

        // Rebuilt on every spawn so the camera follows the new enemy rather than a destroyed one.
        SetCameraTargets();

        // The fight panel, skill info and buff UI are rebound to the new pair on every spawn.
        GameUI.ins().Panel_Fight.GetComponent<FightUI>().Init(player.GetComponent<PlayerControl>());
        GameUI.ins().Panel_HUD.InitSkillInfo();
        GameUI.ins().Panel_HUD.InitBuffUI(player, enemys[0]);
    }

    public void SetCameraTargets()
    {
        // The order is player, enemies, bosses. For example, one player and one enemy with no
        // bosses give a two-element array.
        rolls.Clear();
        rolls.Add(player);
        for (int i = 0; i < enemys.Count; i++)
        {
            rolls.Add(enemys[i]);
        }
        for (int i = 0; i < bosses.Count; i++)
        {
            rolls.Add(bosses[i]);
        }

        Transform[] transforms = new Transform[rolls.Count];
        for (int i = 0; i < transforms.Length; i++)
        {
            transforms[i] = rolls[i].transform;
        }

        camControl.SetTargets(transforms);
    }

    public void ActiveFight()
    {
        playerControl.Ready();

        // Readies every enemy; the emotion auto-send is started once per enemy.
        for (int i = 0; i < enemys.Count; i++)
        {
            enemys[i].GetComponent<PlayerControl>().Ready();
            panel_Fight.emotionUI.EnemyAutoSendEmotion(); //當敵人出來的時候，才給敵人開啟換表情的機制
        }
    }

    /// <summary>
    /// Called when an actor leaves the ring. The game-state check means later falls do nothing once
    /// the match or round has been set to END, so the result is sent only once.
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

                camControl.SetTargets(rolls.ToArray());
                // Trace with the defaults: one enemy gives a count of 1 from ReadyNFight. When it
                // falls, the count drops to 0, and since currentSceneNum 1 equals maxSceneNum 1,
                // SendResult(1) runs.
                if (countEnemyInArena == 0)
                {
                    if (currentSceneNum == maxSceneNum)
                    {
                        SendResult(1, winMethod);
                    }
                    else
                    {
                        StartCoroutine(ToNextScene());
                    }
                }
            }
            else if (_trans.tag == "Player")
            {
                gyoji.RightWin();
                Debug.Log("Player" + winMethod);
                // The player loses only while an enemy is still in the ring; if the count is
                // already zero, the enemy fell first.
                if (countEnemyInArena != 0)
                {
                    SendResult(2, winMethod);
                }

            }
        }
    }

    /// <summary>
    /// win is 1 for a player victory and 2 for a bot victory.
    /// </summary>
    void SendResult(int win, byte winMethod = 0)
    {
        isCount = false;

        BattleSetup.ins().ChangeGameState(GAMESTATES.GAMESTATE_END);

        player.GetComponent<PlayerControl>().End(win);
        for (int i = 0; i < enemys.Count; i++)
        {
            // 3 - win mirrors the code for enemies: 1 becomes 2 and 2 becomes 1.
            enemys[i].GetComponent<PlayerControl>().End(3 - win);
        }

        panel_Fight.gameObject.SetActive(false);
        GameUI.ins().Panel_HUD.RemoveAllBuff();
        panel_ResultEx.Show(win);

        // The winner is logged as a politician ID, either the player's selected one or the bot's
        // enemy one, not as a user number.
        int winnerID = 0; //贏家ID
        if (win == 1) //玩家贏
        {
            winnerID = PlayerManager.ins().selectPoliticianID;
        }
        else //Bot贏
        {
            winnerID = PlayerManager.ins().enemyPoliticianID;
        }

        //把對戰結果紀錄下來
        StartCoroutine(ExScoreManager.GetIns().WriteBattleLog(PlayerManager.ins().selectPoliticianID, PlayerManager.ins().enemyPoliticianID, winnerID, 2));
    }

    /// <summary>
    /// Stops result voice lines on the player and on every enemy; ResultShouting starts them.
    /// </summary>
    public void ShutUp()
    {
        player.GetComponent<PlayerControl>().voice.StopResult();

        for (int i = 0; i < enemys.Count; i++)
        {
            enemys[i].GetComponent<PlayerControl>().voice.StopResult();
        }
    }

    public void ResultShouting()
    {
        player.GetComponent<PlayerControl>().voice.Result();

        for (int i = 0; i < enemys.Count; i++)
        {
            enemys[i].GetComponent<PlayerControl>().voice.Result();
        }
    }

    public void Reset()
    {
        // Taken before SpawnAllActors, which always replaces the enemies with exactly one, so the
        // value matches the new list as long as one enemy existed before.
        countEnemyInArena = enemys.Count;

        currentSceneNum = 1;

        // The player object is kept and reset in place, unlike the enemy, which SpawnAllActors
        // destroys and recreates.
        player.GetComponent<PlayerControl>().Reset();

        SpawnAllActors();

        BattleSetup.ins().ChangeGameState(GAMESTATES.GAMESTATE_MENU);
    }

    IEnumerator ToNextScene()
    {
        // Setting END at once makes OutOfBonuds ignore falls during the two-second pause.
        BattleSetup.ins().ChangeGameState(GAMESTATES.GAMESTATE_END);
        Debug.Log("===---=== ToNextScene!");

        yield return new WaitForSeconds(2.0f);

        // Incremented before respawning, so OutOfBonuds compares the new round against
        // maxSceneNum.
        currentSceneNum++;

        SpawnAllActors();

        countEnemyInArena = enemys.Count;

        // End is given 0 here, not the win code 1 or 2 that SendResult uses.
        player.GetComponent<PlayerControl>().End(0);

        yield return new WaitForSeconds(1.0f);

        // READY is set only after another second, so the new enemy is in place before the next
        // round starts.
        BattleSetup.ins().ChangeGameState(GAMESTATES.GAMESTATE_READY);
    }

    /// <summary>
    /// Must run before the fight so that countEnemyInArena matches the spawned enemies. Unlike
    /// CameraMovement, the countdown here passes empty rank names.
    /// </summary>
    public void ReadyNFight()
    {
        countEnemyInArena = enemys.Count;
        StartCoroutine(panel_Fight.CountDownWithoutNumber(player.GetComponent<PlayerControl>().data.name, enemys[0].GetComponent<PlayerControl>().data.name,string.Empty, string.Empty));

        gyoji.Ready();

        // Random.Range with int bounds excludes the upper bound, so each actor gets Ready pose 1
        // or 2 from its own roll.
        int r1 = UnityEngine.Random.Range(1, 3);
        player.GetComponent<PlayerControl>().anim.UpdateAnimationValues(AnimType.SetFloat, "Ready", 0, r1);

        int r2 = UnityEngine.Random.Range(1, 3);
        enemys[0].GetComponent<PlayerControl>().anim.UpdateAnimationValues(AnimType.SetFloat, "Ready", 0, r2);
    }

    private void DoCameraMove()
    {
        SceneTransition.ins.CloseArenaSearchingPanel();
        StartCoroutine(CameraMovement());
    }
    /// <summary>
    /// 移動攝影機
    /// </summary>
    /// <returns>The movement.</returns>
    IEnumerator CameraMovement()
    {
        // One second in, the camera circles the stage; six seconds later, seven seconds after the
        // call, the countdown with rank names starts and the HUD is moved down.
        yield return new WaitForSeconds(1);
        BattleSetup.ins().camController.RotateAroundStage(false);

        yield return new WaitForSeconds(6);

        StartCoroutine(panel_Fight.CountDownWithoutNumber(playerControl.data.name, enemyPlayerControl.data.name, playerControl.data.rankName, enemyPlayerControl.data.rankName));
        GameUI.ins().Panel_HUD.HUDUIDown();
    }

    void Update()
    {
        if (isCount)
        {
            ctime += Time.deltaTime;
            // The cast truncates, so 12.9 seconds shows as 12.
            tx_Time.text = ((int)ctime).ToString();
        }
    }

    /// <summary>
    /// Starts the timer and sends the referee off.
    /// </summary>
    public void OnFightStart()
    {
        isCount = true;
        gyoji.leave();
    }

    /// <summary>
    /// 取得Bot的Data
    /// </summary>
    /// <returns></returns>
    private Dictionary<string, object> FetchEnemyData()
    {
        int levelNum = OptionSetting.ins().levelNum;
        // Always reads enemy row 0, because eId is reset on every call.
        eId = 0;

        _enemy = TableManager.ins().get_Enemy(eId);
        string skillId;
        string skillLv;

        string skillGroupId;

        var listIds = new List<int>();

        string name = _enemy["name"];
        string bossRank = _enemy["rank"]; //boss rank
        string bodyId = _enemy["body_id"];
        int lv = int.Parse(_enemy["lv"]);

        Dictionary<string, string> _t_skills = new Dictionary<string, string>();
        Dictionary<string, string> _t_skills_pro = new Dictionary<string, string>();

        skillId = _enemy["s_id_1"];
        skillLv = _enemy["s_1_lv"];

        string comboTime = _enemy["combo_time"];

        List<string> listSkillGroupIds = new List<string>();
        string skillGroupIds;

        // Collects the non-zero group ids from the five columns, then picks one at random.
        for (int i = 1; i <= 5; ++i)
        {
            skillGroupIds = _enemy["s_group_id_" + i];
            if (skillGroupIds != "0") listSkillGroupIds.Add(skillGroupIds);
        }

        int skillGroupIndex = UnityEngine.Random.Range(0, listSkillGroupIds.Count);
        skillGroupId = listSkillGroupIds[skillGroupIndex];

        _e_group_skills = TableManager.ins().get_Skill_Group_Data(skillGroupId);
        // Records the slot numbers 1 to 24 whose skill id is non-zero, not the ids themselves.
        for (int i = 1; i <= 24; ++i)
        {
            skillId = _e_group_skills["skill_id_" + i];
            if (skillId != "0") listIds.Add(i);
        }

        Shuffle.SafeShuffle<int>(listIds);
        int count;
        // Keeps at most four group skills. Inserting 1 at the front reserves slot 0 for the main
        // skill, which the loop reads from the enemy row instead of the group. Example: seven
        // usable slots give count 4, then 5 with the main skill.
        if (listIds.Count < 4) count = listIds.Count; else count = 4;
        listIds.Insert(0, 1); //把第一個主技能加入List
        count += 1;

        for (int i = 0; i < count; ++i)
        {
            if (i == 0)
            {
                skillId = _enemy["s_id_1"];
                skillLv = _enemy["s_1_lv"];
            }
            else
            {
                skillId = _e_group_skills["skill_id_" + listIds[i]];
                skillLv = _e_group_skills["s_" + listIds[i] + "_lv"];
            }

            Debug.Log("skillId " + skillId);
            if (skillId != "0" && !string.IsNullOrEmpty(skillId)) allSkillItems.Add(SkillManager.ins().LoadSkill(skillId, skillLv));
        }

        // The avatar pieces come straight from the enemy row's stripe, face, hairstyle and pants
        // columns.
        InventorySys.AvatarItem s = new InventorySys.AvatarItem(ItemType.stripe, _enemy["stripe_id"]);
        InventorySys.AvatarItem f = new InventorySys.AvatarItem(ItemType.face, _enemy["face_id"]);
        InventorySys.AvatarItem h = new InventorySys.AvatarItem(ItemType.head, _enemy["hairstyle_id"]);
        InventorySys.AvatarItem p = new InventorySys.AvatarItem(ItemType.pants, _enemy["pants_id"]);

        allAvatarItems.Add(s);
        allAvatarItems.Add(f);
        allAvatarItems.Add(h);
        allAvatarItems.Add(p);


        return new Dictionary<string, object>
        {
            {"id", eId.ToString()},
            {"name", name},
            {"lv" , lv},
            {"rank" , bossRank},
            {"bodyId", bodyId},
            {"skills", allSkillItems},
            {"avatars", allAvatarItems},
            { "combotime", comboTime}
        };
    }

    /// <summary>
    /// 取得朋友的Data
    /// </summary>
    /// <returns></returns>
    private Dictionary<string, object> LoadFriendData()
    {
        // SkillType counts the friend's skills by type; (int)type - 100 - 1 maps type values 101,
        // 102 and 103 to indexes 0, 1 and 2.
        List<InventorySys.SkillItem> skillItems = new List<InventorySys.SkillItem>();
        int[] SkillType = new int[3];
        string[] skills = friendData.skills;
        byte[] skillsLv = friendData.skillsLv;
        for (int i = 0; i < skills.Length; ++i)
        {
            // Entries that are empty or "0" are skipped. skillsLv is read at the same index, so it
            // must be at least as long as skills.
            if (skills[i] != "0" && !string.IsNullOrEmpty(skills[i]))
            {
                skillItems.Add(SkillManager.ins().LoadSkill(skills[i], skillsLv[i].ToString()));
                int itype = ((int)skillItems[skillItems.Count - 1].type - 100) - 1;
                SkillType[itype]++;
            }
        }

        List<InventorySys.AvatarItem> avatarItems = new List<InventorySys.AvatarItem>();
        string[] avatars = friendData.avatars;

        // The slot index decides the item type: slot 0 becomes ItemType 1, slot 1 becomes ItemType
        // 2, and so on, with the model id taken from the avatar table.
        for (int i = 0; i < avatars.Length; ++i)
        {
            avatarItems.Add(
                new InventorySys.AvatarItem((ItemType)(i + 1), TableManager.ins().get_Avatar_Data(avatars[i])["model_id"])
            );
        }

        // The fallback AI id when no simulation row fits.
        string ai_id = "10004";
        List<Dictionary<string, string>> aiTableList;
        // Tries the _1 thresholds first and only then the _2 set. A row fits when the friend has
        // at least as many skills of each type as its columns ask, and one fitting row is picked
        // at random.
        for (int i = 1; i <= 2; ++i)
        {
            aiTableList = TableManager.ins().get_Simulation_Ai().Where(
                t => SkillType[0] >= int.Parse(t["a_skill_" + i])
               && SkillType[1] >= int.Parse(t["b_skill_" + i])
               && SkillType[2] >= int.Parse(t["p_skill_" + i])
            ).ToList();

            if (aiTableList.Count > 0)
            {
                ai_id = aiTableList[(int)(aiTableList.Count * UnityEngine.Random.value)]["ai_id"];
                break;
            }
        }

        Dictionary<string, Dictionary<string, string>> replaceTable = TableManager.ins().get_PVP_Substitute_Ai_Value_All();
        // Keeps the substitute rows whose rank cell, written as min~max, contains the friend's
        // score inclusively; for example, a score of 1200 fits 1000~1500. One of these rows
        // supplies the enemy id and combo time.
        List<KeyValuePair<string, Dictionary<string, string>>> list = replaceTable.Where(t => friendData.iScore >= float.Parse(t.Value["rank"].Split('~')[0]) && friendData.iScore <= float.Parse(t.Value["rank"].Split('~')[1])).ToList();

        // (int)(Count * Random.value) picks a row index by scaling a random value between 0 and 1
        // by the row count.
        int substituteRandom = (int)(list.Count * UnityEngine.Random.value);
        return new Dictionary<string, object>
        {
            {"usernum", friendData.iUserNum.ToString()},
            {"id", list[substituteRandom].Value["id"]},
            {"ai", ai_id},
            {"name", friendData.strChaName},
            {"lv", friendData.shChaLevel.ToString()},
            {"rank", friendData.iRank.ToString()},
            {"skills", skillItems},
            {"bodyId", TableManager.ins().get_Characater(friendData.shBoneId.ToString())["body_id"]},
            {"avatars", avatarItems},
            {"combotime", list[substituteRandom].Value["combo_time"]}
        };
    }

    private Dictionary<string, object> LoadPoliticianData()
    {
        // Politician data comes from the enemy table row of enemyPoliticianID.
        Dictionary<string, string> thePol = TableManager.ins().get_Enemy(PlayerManager.ins().enemyPoliticianID);
        List<string> skillGroupList = new List<string>();

        // Group ids that are empty or "0" are skipped.
        for (int i = 1; i <= 5; ++i)
        {
            string skillGroupIds = thePol["s_group_id_" + i];

            if (!string.IsNullOrEmpty(skillGroupIds) && !string.Equals(skillGroupIds, "0"))
                skillGroupList.Add(skillGroupIds);
        }

        int cut;
        // cut is the largest number of skills returned, main skill included.
        cut = 5;

        List<InventorySys.SkillItem> skillItems = new List<InventorySys.SkillItem>();
        // With no usable group, the list stays empty and the result has no skills, not even the
        // main one.
        if (skillGroupList.Count > 0)
        {
            // a and b count the group's skills of the two types that the mix check below uses.
            int a = 0, b = 0;

            Dictionary<string, string> _t_group_skills
                    = TableManager.ins().get_Skill_Group_Data(skillGroupList[(int)(skillGroupList.Count * UnityEngine.Random.value)]);

            for (int i = 1; i <= 24; ++i)
            {
                string skillId = "skill_id_" + i;
                string skillLv = "s_" + i + "_lv";
                if (!string.IsNullOrEmpty(_t_group_skills[skillId]) && !string.Equals(_t_group_skills[skillId], "0"))
                {
                    skillItems.Add(new InventorySys.SkillItem(_t_group_skills[skillId], 0L, int.Parse(_t_group_skills[skillLv])));
                    int index = skillItems.Count - 1;
                    if (skillItems[index].type == ItemType.a) a++;
                    if (skillItems[index].type == ItemType.b) b++; // 這兩行是紀錄流派的數量

                }
            }



            if (skillItems.Count < cut) cut = skillItems.Count; //若cut大於skillItems.Count就修正為skillItems.Count


            Shuffle.SafeShuffle<InventorySys.SkillItem>(skillItems); // 將找出來的技能表給洗牌

            skillItems.Insert(0, new InventorySys.SkillItem(thePol["s_id_1"], 0L, int.Parse(thePol["s_1_lv"]))); // 將主技能插入lsit 最前面 設定為主技能


            byte randSkillsInBetween = (byte)skillItems.Count;
            // The loop runs only when the group holds both types, and repeats until slots 1 to 4
            // hold at least one of each. With four or fewer group skills, every one already sits
            // in slots 1 to 4, so the first check breaks out.
            while (a > 0 && b > 0)
            {
                int aCount = 0, bCount = 0;
                for (int i = 1; i < skillItems.Count; ++i)
                {
                    // Stops at index 5, so only the four slots after the main skill are checked.
                    if (i == 5) break;
                    if (skillItems[i].type == ItemType.a) aCount++;
                    if (skillItems[i].type == ItemType.b) bCount++; // 這兩行是計算前五個技能的流派組合
                }

                if (aCount > 0 && bCount > 0)
                    break;

                // Picks a skill from beyond the first cut slots and moves it to index 1. Example:
                // 8 group skills give cut 5 and 9 items after the main skill is inserted, so the
                // pick comes from index 5 to 8.
                InventorySys.SkillItem copyItem = skillItems[UnityEngine.Random.Range(cut, skillItems.Count)]; // 先將技能複製出來
                skillItems.Remove(copyItem); // 在移掉原來的
                skillItems.Insert(1, copyItem); // 複製出來的技能 安插到第二個的位置
            }
        }

        // skills holds at most cut items, with the main skill first.
        Dictionary<string, object> data = new Dictionary<string, object>
        {
            {"id", PlayerManager.ins().enemyPoliticianID},
            {"name", thePol["name"]},
            {"lv" , thePol["lv"]},
            {"political", thePol["symbol_id"]},
            {"skills", skillItems.GetRange(0, Math.Min(cut, skillItems.Count))},
            {"combotime", thePol["combo_time"]}
        };

        // id is stored as an int here, unlike the string ids of the friend loader; SpawnAllActors
        // calls ToString on it before use.
        return data;
    }
}
