/*
 * Sets up the battle scene according to OptionSetting's battle state and passes game-state changes
 * to the matching battle manager. Start gives the camera and spawn points to GameManagerAdv or
 * MSFPVPBotManager. It also loads the stage prefab chosen from the stage table. ChangeGameState
 * records the new state and drives fighting, the pause panel and the screen orientation lock.
 * InstantiateActor builds an actor from Resources, gives it the shared animator controller and
 * collects its effect pivots.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// 戰鬥前的處理函數
/// </summary>
public class BattleSetup : MonoBehaviour
{
    // Battle Setting
    [Header("Battle Setting ")]
    public GameManagerAdv gameManagerAdv;

    public MSFPVPBotManager msfPVPBotManager;
    public GameObject localNetworkManager;
    public CameraController camController;

    [HideInInspector]
    public GameBattleController battleController;

    public GAMESTATES GameState;


    Dictionary<string, string> arenaStage;
    private List<Dictionary<string, string>> arenaStages;
    /// <summary>
    /// Index into the stage list for challenge mode: PlayerManager.challengeRank minus 2.
    /// </summary>
    private int indexChallengeRank;

    // Battle Value
    [Header("Battle Value ")]
    public static int collisionRageAdd = 5;  // 衝撞間Rage值
    /// <summary>
    /// Assigned in the Inspector and handed to the battle managers in Start; arrays are references,
    /// so the managers share these same Transform arrays.
    /// </summary>
    public Transform[] playerPos;
    public Transform[] enemyPos;
    public Transform[] bossPos;

    private static BattleSetup pIns;
    public static BattleSetup ins()
    {
        // Falls back to a scene search on first access and caches the result; it stays null if no
        // BattleSetup exists.
        if (BattleSetup.pIns == null)
        {
            BattleSetup.pIns = (BattleSetup)Object.FindObjectOfType(typeof(BattleSetup));
        }
        return BattleSetup.pIns;
    }

    // Use this for initialization
    void Awake()
    {
        GameObject optionSetting = GameObject.Find("OptionSetting");
        if (optionSetting == null)
        {
        }
    }

    void Start()
    {
        // Fetched before the GamePlatform check, so ChangeGameState can use it in that scene too.
        battleController = GetComponent<GameBattleController>();

        if (SceneManager.GetActiveScene().name == "GamePlatform")
        {
            // The GamePlatform scene skips all battle setup.
            return;
        }

        switch (OptionSetting.ins().battleState)
        {
            case BattleState.Novice:
                gameManagerAdv.gameObject.SetActive(true);
                gameManagerAdv.camControl = camController;

                gameManagerAdv.pPos = playerPos;
                gameManagerAdv.ePos = enemyPos;
                gameManagerAdv.bossPos = bossPos;

                arenaStage = TableManager.ins().get_Stage(OptionSetting.ins().stageNum);
                // Novice uses GetScene so the stage instance can go under the novice fight panel,
                // keeping its local transform (worldPositionStays false); the other modes use
                // LoadScene and leave the stage at the root.
                GameObject s = AssetLoader.ins().GetScene(arenaStage["stage_id"]);
                s.transform.SetParent(NoviceUI.ins().panel_Fight.transform, false);

                break;
            case BattleState.PVE:
            case BattleState.PVF:
            case BattleState.PVG:
            case BattleState.PVGA:
                gameManagerAdv.gameObject.SetActive(true);
                gameManagerAdv.camControl = camController;

                gameManagerAdv.pPos = playerPos;
                gameManagerAdv.ePos = enemyPos;
                gameManagerAdv.bossPos = bossPos;

                // The stage row comes from OptionSetting.stageNum; its stage_id names both the
                // bundle and the prefab.
                arenaStage = TableManager.ins().get_Stage(OptionSetting.ins().stageNum);
                AssetLoader.ins().LoadScene(arenaStage["stage_id"]);
                break;
            case BattleState.PVPBot:
                msfPVPBotManager.gameObject.SetActive(true);
                msfPVPBotManager.camControl = camController;

                msfPVPBotManager.pPos = playerPos;
                msfPVPBotManager.ePos = enemyPos;

                // PVPBot takes its stage from a second setting, pvpbotBattleState; other values
                // load no stage here.
                switch (OptionSetting.ins().pvpbotBattleState)
                {
                    case BattleState.UNet:
                        // UNet always uses the first row returned for stage type 2.
                        arenaStages = TableManager.ins().get_Stage_TypeOf(2);
                        AssetLoader.ins().LoadScene(arenaStages[0]["stage_id"]);
                        break;
                    case BattleState.PVT:
                        arenaStages = TableManager.ins().get_Stage_TypeOf(7);
                        // challengeRank 2 picks the first row and 3 the second; a rank below 2 or
                        // past the end of the list makes the indexing throw
                        // ArgumentOutOfRangeException.
                        indexChallengeRank = PlayerManager.ins().challengeRank - 2;
                        AssetLoader.ins().LoadScene(arenaStages[indexChallengeRank]["stage_id"]);//闖關(天地)場景
                        break;
                }
                break;

            // Outside PVPBot, UNet and PVT load a stage the same way but activate neither battle
            // manager.
            case BattleState.UNet:
                arenaStages = TableManager.ins().get_Stage_TypeOf(2);
                AssetLoader.ins().LoadScene(arenaStages[0]["stage_id"]);
                break;

            case BattleState.PVT:
                arenaStages = TableManager.ins().get_Stage_TypeOf(7);
                indexChallengeRank = PlayerManager.ins().challengeRank - 2;
                AssetLoader.ins().LoadScene(arenaStages[indexChallengeRank]["stage_id"]);
                break;
        }
    }

    public void ChangeGameState(GAMESTATES state)
    {
        // Recorded even when no branch below reacts to the state.
        GameState = state;

        switch (state)
        {
            case GAMESTATES.GAMESTATE_READY:
                // Novice does nothing on READY; its fight starts on PLAYING.
                switch (OptionSetting.ins().battleState)
                {
                    case BattleState.Novice:
                        break;
                    case BattleState.PVE:
                    case BattleState.PVF:
                    case BattleState.PVG:
                    case BattleState.PVGA:
                        GameManagerAdv.ins().ReadyNFight();
                        break;
                    case BattleState.PVPBot:
                        msfPVPBotManager.ReadyNFight();
                        break;
                }
                // Orientation locks on READY for every battle state and unlocks only on TOMENU.
                battleController.ScreenOrientationLock(true);
                break;
            case GAMESTATES.GAMESTATE_PLAYING:
                switch (OptionSetting.ins().battleState)
                {
                    case BattleState.PVE:
                    case BattleState.PVF:
                    case BattleState.PVG:
                    case BattleState.PVGA:
                    case BattleState.Novice:
                        GameManagerAdv.ins().ActiveFight();
                        // Entering PLAYING closes the pause panel that PAUSING shows.
                        GameUI.ins().panel_FOption.Close();
                        break;
                    case BattleState.PVPBot:
                        msfPVPBotManager.ActiveFight();
                        break;
                }
                break;
            case GAMESTATES.GAMESTATE_PAUSING:
                switch (OptionSetting.ins().battleState)
                {
                    case BattleState.PVE:
                    case BattleState.PVF:
                    case BattleState.PVG:
                    case BattleState.PVGA:
                    case BattleState.Novice:
                        GameUI.ins().panel_FOption.Show(0, false);
                        break;
                    // PVPBot battles get no pause or end handling here beyond the recorded state.
                    case BattleState.PVPBot:

                        break;
                }
                break;
            case GAMESTATES.GAMESTATE_END:
                switch (OptionSetting.ins().battleState)
                {
                    case BattleState.PVE:
                    case BattleState.PVF:
                    case BattleState.PVG:
                    case BattleState.PVGA:
                    case BattleState.Novice:
                        // At END only the pause/resume button is hidden.
                        GameUI.ins().panel_FOption.btn_PauseResume.gameObject.SetActive(false);
                        break;
                    case BattleState.PVPBot:

                        break;
                }
                break;
            case GAMESTATES.GAMESTATE_MENU:
                break;
            case GAMESTATES.GAMESTATE_TOMENU:
                battleController.ScreenOrientationLock(false);
                break;
        }
    }

    GameObject actor;
    public GameObject InstantiateActor(string boneId, Transform parent, List<Transform> effectPivots)
    {
        // A null boneId creates nothing and returns null.
        if (boneId == null)
        {
            return null;
        }
        Debug.Log(boneId);
        // The field keeps the loaded prefab, not the instance. Resources.Load returns null for a
        // missing prefab, and the Instantiate that follows then throws.
        actor = (GameObject)Resources.Load("Prefabs/Game/Actor/" + boneId, typeof(GameObject));
        GameObject instance = (GameObject)Object.Instantiate(actor);
        instance.transform.SetParent(parent, false);
        // Fixed local offset and uniform scale relative to the parent.
        instance.transform.localPosition = new Vector3(0, -1.4f, 0);
        instance.transform.localScale = new Vector3(1.7f, 1.7f, 1.7f);

        // Every actor gets the same animator controller.
        instance.GetComponent<Animator>().runtimeAnimatorController = (RuntimeAnimatorController)Resources.Load("Prefabs/Game/Anim/Sumo", typeof(RuntimeAnimatorController));

        if (OptionSetting.ins().JellyEffect)
        {
            // Needs a DynamicBone on the parent and at least two children on the instance; the
            // second child becomes the bone root.
            DynamicBone dynamicBone = parent.GetComponent<DynamicBone>();
            dynamicBone.enabled = true;
            dynamicBone.m_Root = instance.transform.GetChild(1);
        }

        SetEffectPivots(instance, effectPivots);
        return instance;
    }

    public void SetEffectPivots(GameObject actor, List<Transform> effectPivots)
    {
        SetActorPivot setActorPivot = actor.transform.GetComponent<SetActorPivot>();
        // Appends without clearing, so calling twice with the same list duplicates entries; an
        // actor without SetActorPivot makes this throw.
        for (int i = 0; i < setActorPivot.piovts.Count; i++)
        {
            effectPivots.Add(setActorPivot.piovts[i]);
        }
    }

    public void MobileVibrate(float maxHealth, int damage, float critDamage)
    {
        if (!OptionSetting.ins().mobileVibrate)
        {
            return;
        }
        // Vibrates when the hit's magnitude reaches critDamage: damage -120 with critDamage 100
        // vibrates, damage 80 does not. The option check above runs first.
        if (Mathf.Abs(damage) >= critDamage)
        {
            Handheld.Vibrate();//系統喇叭震動
        }
    }

    public RemoveMatchType removeMatchType;
}
