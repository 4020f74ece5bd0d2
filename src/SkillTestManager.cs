/*
 * Runs a one-on-one test fight. It spawns a player and one enemy from actorPref at spawn points,
 * makes each the other's target and hands both to the camera. It starts and resets the bout by
 * switching movement on and off. When a fighter leaves the ring, OutOfBonuds counts remaining
 * enemies and ends the bout with a result or moves to the next scene. ReadAllSkill and
 * FetchEnemyData turn table rows into skill items.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class SkillTestManager : MonoBehaviour
{
    /// <summary>
    /// Receives the transforms of every fighter, rebuilt by SetCameraTargets and trimmed when an
    /// enemy falls out.
    /// </summary>
    public CameraSemiController camControl;
    //Parameter
    private FightUI panel_Fight;
    private Transform panel_Result;
    private static SkillTestManager pIns;
    private int stageNum;
    private int enemyAmount;
    private int bossAmount;
    /// <summary>
    /// Set by StartFighting and cleared by ResetFighting. EnemyMode only touches enemy movement
    /// while it is true.
    /// </summary>
    public bool gameStart = false;
    /// <summary>
    /// Remembered so the next StartFighting reapplies the last choice made through EnemyMode.
    /// </summary>
    private bool enemyActiveMode;

    //Prefab
    public Transform actorPref;

    //Transform
    public Transform player;
    public List<Transform> enemys;     //暫時只讀1隻
    public List<Transform> bosses;     //暫時只讀1隻
    /// <summary>
    /// Only index 0 of each array is read, so both need at least one spawn point.
    /// </summary>
    public Transform[] pPos;
    public Transform[] ePos;

    public Transform resetPoint;

    //Test
    public int maxSceneNum = 1;    
    /// <summary>
    /// Starts at 1 and grows in ToNextScene. Reaching maxSceneNum turns the next clear into a win;
    /// with maxSceneNum 3, two clears move on and the third wins.
    /// </summary>
    private int currentSceneNum = 1; 

    //Sys
    private int countEnemyInArena;

    //Parameter
    public Dictionary<string, string> _enemy = new Dictionary<string, string>();
    private Dictionary<string, string> _stage = new Dictionary<string, string>();
    private List<string> skillIds = new List<string>();
    /// <summary>
    /// Shared by ReadAllSkill and FetchEnemyData. Neither clears it, so each call appends to what
    /// is already there.
    /// </summary>
    private List<InventorySys.SkillItem> skillItems = new List<InventorySys.SkillItem>();
    private List<InventorySys.AvatarItem> avatarItems = new List<InventorySys.AvatarItem>();
    private List<Transform> rolls = new List<Transform>();

    //暫存
    private GameObject actor;

    /// <summary>
    /// Returns the instance set in Awake, or null before any Awake has run.
    /// </summary>
    public static SkillTestManager ins()
    {
        return pIns;
    }

    private void Awake()
    {
        pIns = this;
    }

    // Use this for initialization
    void Start()
    {
        Application.targetFrameRate = 60;
        FloatingTextController.Initialize();
        panel_Fight = GameUI.ins().Panel_Fight.GetComponent<FightUI>();
        panel_Result = GameUI.ins().Panel_Result.transform;
        SpawnAllActors();
        // Counted after spawning, so it matches the enemies now in the arena.
        countEnemyInArena = enemys.Count;
    }

    #region 查表
    /// <summary>
    /// Every column read below must exist and be well formed. A missing key throws, and Enum.Parse
    /// rejects unknown type names.
    /// </summary>
    private void ReadAllSkill()
    {
        skillIds = TableManager.ins().get_Skill_List();

        Dictionary<string, string> tmpAllSkill = new Dictionary<string, string>();
        // Each id's row is fetched and parsed into one SkillItem.
        for (int i = 0; i < skillIds.Count; i++)
        {
            InventorySys.SkillItem tmpskillItem = new InventorySys.SkillItem();
            tmpAllSkill = TableManager.ins().get_Skill_Data(skillIds[i]);
            tmpskillItem.id = tmpAllSkill["id"];
            tmpskillItem.name = tmpAllSkill["name"];
            tmpskillItem.type = (ItemType)System.Enum.Parse(typeof(ItemType), tmpAllSkill["type"]);
            // InvariantCulture reads "1.5" the same way whatever the device's locale is.
            tmpskillItem.force = float.Parse(tmpAllSkill["force"], CultureInfo.InvariantCulture);
            tmpskillItem.atk = int.Parse(tmpAllSkill["atk"]);
            tmpskillItem.self_rc = int.Parse(tmpAllSkill["self_rc"]);
            tmpskillItem.target = int.Parse(tmpAllSkill["target"]);
            tmpskillItem.target_ra = int.Parse(tmpAllSkill["target_ra"]);
            tmpskillItem.cd = float.Parse(tmpAllSkill["cd"], CultureInfo.InvariantCulture);
            skillItems.Add(tmpskillItem);
        }
    }
    #endregion

    #region 建立連線後生成角色
    /// <summary>
    /// The player is created only once, while each call replaces the enemy at ePos[0].
    /// </summary>
    private void SpawnAllActors()
    {
        //Player
        if (player == null)
        {
            // The player is spawned on the Obstacle layer and is its own movement target.
            player = Instantiate(actorPref, pPos[0].position, pPos[0].rotation);
            PlayerControl playerControl = player.GetComponent<PlayerControl>();
            player.gameObject.layer = LayerMask.NameToLayer("Obstacle");
            // Boneid "00001" loads the prefab named b1_kappa_00001.
            GameObject tmpPlayer = InstantiateActor("00001", player, true);
            playerControl.target = player.transform;

            //Test
            playerControl.SetUp(pPos[0], true, tmpPlayer.transform);
            playerControl.hpNRage.enabled = true;
            playerControl.hpNRage.CurrentHp = 1000;
        }

        //Enemy
        for (int i = 0; i < enemys.Count; i++)
        {
            // Destroy takes effect at the end of the frame. The list is cleared at once, so no
            // later code here reaches the old enemies.
            Destroy(enemys[i].gameObject);
        }
        enemys.Clear();
        // This loop runs once, so only ePos[0] gets an enemy.
        for (int i = 0; i < 1; i++)
        {
            enemys.Add(Instantiate(actorPref, ePos[i].position, ePos[i].rotation));
            PlayerControl enemyControl = enemys[i].GetComponent<PlayerControl>();
            GameObject tmpEnemys = InstantiateActor("00001", enemys[i], false);

            //Test
            enemyControl.SetUp(ePos[i], false, tmpEnemys.transform);
            // The player and the enemy point at each other. Each respawn re-points the player at
            // the new enemy.
            enemyControl.targetControl = player.GetComponent<PlayerControl>();
            player.GetComponent<PlayerControl>().targetControl = enemyControl;
            enemys[i].gameObject.AddComponent<ActorAI>().Init(false, player, "10004", null);
            enemyControl.hpNRage.enabled = true;
            enemyControl.hpNRage.CurrentHp = 1000;
        }
        // Refreshes the camera after the enemy list was replaced.
        SetCameraTargets();
    }

    private GameObject InstantiateActor(string boneId, Transform parent, bool isPlayer = true)
    {
        Debug.Log(boneId);
        //Load Actor and Sumo
        actor = (GameObject)Resources.Load("Prefabs/Game/Actor/b1_kappa_" + boneId, typeof(GameObject));

        //Instantiate actor and change the transform
        GameObject instAC = Instantiate(actor);
        // Passing false keeps the local offset and scale below relative to the fighter root rather
        // than to world space.
        instAC.transform.SetParent(parent, false);
        instAC.transform.localPosition = new Vector3(0, -1.4f, 0);
        instAC.transform.localScale = new Vector3(1.7f, 1.7f, 1.7f);

        //Instantiate the paired anim to the actor
        instAC.GetComponent<Animator>().runtimeAnimatorController = (RuntimeAnimatorController)Resources.Load("Prefabs/Game/Anim/Sumo", typeof(RuntimeAnimatorController));

        return instAC;
    }
    #endregion

    #region 開始計時及摧毀生成的角色
    public void StartFighting()
    {
        gameStart = true;
        player.GetComponent<PlayerControl>().movement.enabled = true;
        player.GetComponent<PlayerControl>().movement.moveForce = 6f;
        player.GetComponent<PlayerControl>().skill.enabled = true;
        // Reapplies the stored enemy mode now that gameStart is true.
        EnemyMode(enemyActiveMode);
    }

    public void ResetFighting()
    {
        gameStart = false;
        player.GetComponent<PlayerControl>().movement.enabled = false;
        player.position = pPos[0].position;
        player.localRotation = pPos[0].localRotation;
        // Assumes the enemy list holds at least one enemy.
        enemys[0].GetComponent<PlayerControl>().movement.enabled = false;
        enemys[0].position = ePos[0].position;
        enemys[0].localRotation = ePos[0].localRotation;
    }

    public void EnemyMode(bool active)
    {
        // The flag is always stored, but movement changes only during a fight. Otherwise the next
        // StartFighting applies it.
        enemyActiveMode = active;
        if (gameStart)
        {
            if (enemyActiveMode)
                enemys[0].GetComponent<PlayerControl>().movement.enabled = true;
            else
                enemys[0].GetComponent<PlayerControl>().movement.enabled = false;

            player.GetComponent<PlayerControl>().movement.moveForce = 6f;
            enemys[0].GetComponent<PlayerControl>().movement.moveForce = 6f;
        }

        Debug.Log(player.GetComponent<PlayerControl>().movement.moveForce);
    }

    public void SetCameraTargets()
    {
        // Targets are ordered player, then enemies, then bosses.
        rolls.Clear();
        rolls.Add(player);

        int i;
        for (i = 0; i < enemys.Count; i++)
        {
            rolls.Add(enemys[i]);
        }

        for (i = 0; i < bosses.Count; i++)
        {
            rolls.Add(bosses[i]);
        }

        Transform[] SACrolls = new Transform[rolls.Count];

        for (int j = 0; j < SACrolls.Length; j++)
        {
            SACrolls[j] = rolls[j].transform;
        }

        camControl.SetTargets(SACrolls);
    }

    public void ActiveFight()
    {
        // Calls Ready on the player and on every enemy.
        player.GetComponent<PlayerControl>().Ready();

        for (int i = 0; i < enemys.Count; i++)
        {
            enemys[i].GetComponent<PlayerControl>().Ready();
        }
    }

    public void OutOfBonuds(Transform _trans)
    {
        //Arena選手死亡
        if (BattleSetup.ins().GameState != GAMESTATES.GAMESTATE_END)
        {
            Debug.Log("------------countEnemyInArena------------: " + countEnemyInArena + "TTG " + _trans.tag);
            // Only the tags "Enemy" and "Player" count, and any other tag does nothing.
            if (_trans.tag == "Enemy")
            {
                countEnemyInArena = countEnemyInArena - 1;
                _trans.GetComponent<PlayerControl>().End(2);
                rolls.Remove(_trans);
                camControl.SetTargets(rolls.ToArray());
                // With one enemy, its fall drops the count to 0, giving either a win or the next
                // scene.
                if (countEnemyInArena == 0)
                {
                    //到達第關卡數後勝利
                    if (currentSceneNum == maxSceneNum)
                    {
                        SendResult(1);
                    }

                    //下一關
                    else
                    {
                        StartCoroutine(ToNextScene());
                    }
                }
            }
            else if (_trans.tag == "Player")
            {
                // The player loses only while enemies remain. A fall after the last enemy is gone
                // is ignored.
                if (countEnemyInArena != 0)
                {
                    SendResult(2);
                }
            }
        }
    }

    /// <summary>
    /// win is 1 for a victory and 2 for a loss; the same value is passed on to the player's End and
    /// to ShowResult.
    /// </summary>
    private void SendResult(int win)
    {
        BattleSetup.ins().ChangeGameState(GAMESTATES.GAMESTATE_END);
        player.GetComponent<PlayerControl>().End(win);
        // On a loss each enemy also ends with 1. On a win they already got End(2) when they fell
        // out.
        if (win != 1)
        {
            for (int i = 0; i < enemys.Count; i++)
            {
                enemys[i].GetComponent<PlayerControl>().End(1);
            }
        }
        panel_Fight.gameObject.SetActive(false);
        panel_Result.gameObject.SetActive(true);
        GameUI.ins().Panel_HUD.RemoveAllBuff();
        panel_Result.GetComponent<ResultUI>().ShowResult(win);
    }

    public void Reset()
    {
        // Read before SpawnAllActors replaces the enemies. It holds because each spawn makes
        // exactly one enemy.
        countEnemyInArena = enemys.Count;
        currentSceneNum = 1;
        player.GetComponent<PlayerControl>().Reset();
        SpawnAllActors();
        BattleSetup.ins().ChangeGameState(GAMESTATES.GAMESTATE_MENU);
    }

    private IEnumerator ToNextScene()
    {
        // Setting the end state first makes OutOfBonuds ignore falls during the pause.
        BattleSetup.ins().ChangeGameState(GAMESTATES.GAMESTATE_END);
        Debug.Log("===---=== ToNextScene!");

        yield return new WaitForSeconds(2f);
        currentSceneNum = currentSceneNum + 1;
        // Respawns the enemy while keeping the existing player.
        SpawnAllActors();
        countEnemyInArena = enemys.Count;

        player.GetComponent<PlayerControl>().End(0);

        //準備動畫
        yield return new WaitForSeconds(1f);
        // Three seconds in all pass between the last enemy falling and the ready state.
        BattleSetup.ins().ChangeGameState(GAMESTATES.GAMESTATE_READY);
    }

    public void ReadyNFight()
    {
        
    }
    #endregion

    #region Prepare set up
    private Dictionary<string, object> FetchEnemyData()
    {
        int levelNum = OptionSetting.ins().levelNum;
        // For levelNum 3 the key is "garrison_3_enemy_id", and a missing key throws.
        int enemy_id = int.Parse(_stage["garrison_" + levelNum + "_enemy_id"]);

        _enemy = TableManager.ins().get_Enemy(enemy_id);
        string tmpSkillData;
        string name = _enemy["name"];
        string rank = _enemy["rank"];
        string bodyId = _enemy["body_id"];
        int lv = int.Parse(_enemy["lv"]);

        Dictionary<string, string> tmpSkill = new Dictionary<string, string>();
        for (int i = 1; i <= 5; i++)
        {
            tmpSkillData = _enemy["s_id_" + i];

            // "0" marks an empty skill slot among s_id_1 to s_id_5.
            if (tmpSkillData != "0")
            {
                InventorySys.SkillItem tmpskillItem = new InventorySys.SkillItem();
                tmpSkill = TableManager.ins().get_Skill_Data(tmpSkillData);
                tmpskillItem.id = tmpSkill["id"];
                tmpskillItem.name = tmpSkill["name"];
                tmpskillItem.type = (ItemType)System.Enum.Parse(typeof(ItemType), tmpSkill["type"]);
                tmpskillItem.force = float.Parse(tmpSkill["force"], CultureInfo.InvariantCulture);
                tmpskillItem.atk = int.Parse(tmpSkill["atk"]);
                tmpskillItem.self_rc = int.Parse(tmpSkill["self_rc"]);
                tmpskillItem.target = int.Parse(tmpSkill["target"]);
                tmpskillItem.target_ra = int.Parse(tmpSkill["target_ra"]);
                tmpskillItem.cd = float.Parse(tmpSkill["cd"], CultureInfo.InvariantCulture);
                tmpskillItem.trigger = tmpSkill["trigger"];
                tmpskillItem.trigger_value = float.Parse(tmpSkill["trigger_value"], CultureInfo.InvariantCulture);
                tmpskillItem.buff_id_1 = int.Parse(tmpSkill["buff_id_1"]);
                tmpskillItem.buff_1_target = int.Parse(tmpSkill["buff_1_target"]);
                tmpskillItem.buff_1_remain = int.Parse(tmpSkill["buff_1_remain"]);
                tmpskillItem.buff_id_2 = int.Parse(tmpSkill["buff_id_2"]);
                tmpskillItem.buff_2_target = int.Parse(tmpSkill["buff_2_target"]);
                tmpskillItem.buff_2_remain = int.Parse(tmpSkill["buff_2_remain"]);
                tmpskillItem.buff_id_3 = int.Parse(tmpSkill["buff_id_3"]);
                tmpskillItem.buff_3_target = int.Parse(tmpSkill["buff_3_target"]);
                tmpskillItem.buff_3_remain = int.Parse(tmpSkill["buff_3_remain"]);
                skillItems.Add(tmpskillItem);
            }
        }

        Dictionary<string, object> enemyData = new Dictionary<string, object>();
        enemyData.Add("name", name);
        enemyData.Add("lv", lv);
        enemyData.Add("rank", rank);
        enemyData.Add("bodyId", bodyId);
        // Stores the shared skillItems list itself, so items added to it later also appear under
        // "skills".
        enemyData.Add("skills", skillItems);
        enemyData.Add("avatars", null);

        return enemyData;
    }
    #endregion
}
