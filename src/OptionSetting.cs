/*
 * Keeps game-wide options and cross-scene state in a single persistent MonoBehaviour: sound,
 * effect and login switches backed by the "GameSetting" save, local user data backed by the
 * "UserSetting" save, the current battle mode with its stage and level, and the PVP master
 * address. Awake settles which instance is the singleton and then calls InitSetting, which loads
 * or creates both saves before Start sets screen options, initializes audio and starts the
 * click-sound coroutine. LoadMenu, LoadBattle, LoadPVFBattle and LoadArena fade the audio down
 * through setAudio and then hand the scene change to sceneTransition. The setting property setters
 * write through to the cached save object and save it at once.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using DG.Tweening;

public class OptionSetting : MonoBehaviour {
    /// <summary>
    /// Backing field for isShowEnemyInfo, which clears it on every read.
    /// </summary>
    bool _isShowEnemyInfo = false;
    /// <summary>
    /// Holds the stage row last fetched by CheckBattle.
    /// </summary>
    Dictionary<string, string> _stageInfo=new Dictionary<string,string>();

    [HideInInspector]
    public bool changeLanguage = false;
    [HideInInspector]
    public int onPosition = -2, stageNum, levelNum;
    [HideInInspector]
    public float objectHeight;
    [HideInInspector]
    public int iUserNum = 0;

    //**********Mail************
    public Friend friendData;

    [SpaceAttribute(5)]
    [HeaderAttribute("Personal Setting")]
    public bool musciSwitch = true;
    public bool sfxSwitch = true, voiceSwitch = true, jellyEffect = true, mobileVibrate = true;
    public int loginAccountType = -1;
    public bool barrageSwitch = true;

    public bool isShowEnemyInfo
    {
        get
        {
            // Read-once flag: the getter returns the stored value and then resets it to false, so
            // after a single set to true only the first reader sees true.
            bool tmp = _isShowEnemyInfo;
            _isShowEnemyInfo = false;
            return tmp;
        }

        set
        {
            _isShowEnemyInfo = value;
        }
    }

    public BattleState battleState, pvpbotBattleState;
    /// <summary>
    /// needToLoadStage and needToLoadSocial are raised by LoadMenu and are not cleared anywhere in
    /// this class.
    /// </summary>
    public bool needToLoadStage, needToLoadSocial, needToLoadMail, needToLoadPVT, loadedInventory;

    public OpenIdSetting openIdSetting;
    public SceneTransition sceneTransition;
    public ShopUI shopUI;
    public EnergyShopUI energyUI;
    public SetAudioSwitch setAudio;
    public Canvas canvas;

    // LevelUp UI角色展示用
    public Camera camera_LevelUp;
    public CharLevelUp charLvUpUI;

    public bool joystickOn;

    public LoadWeb LoadWeb;

    #region EdgeNode控制與變數----------------------------------
    public int serverMatchWay;

    string pvpMasterIP;
    int pvpMasterPort;

    /// <summary>
    /// Flips joystickOn, and in privateTest mode shows the reporter object only while the joystick
    /// is off.
    /// </summary>
    public void SetJoystick()
    {
        joystickOn = !joystickOn;
        if (CheckUpdate.ins().privateTest == true)
        {
            if (joystickOn == true)
                CheckUpdate.ins().repoter.SetActive(false);
            else
                CheckUpdate.ins().repoter.SetActive(true);
        }
    }

    /// <summary>
    /// Stores the PVP master address, which is read back through PvpMasterIP and PvpMasterPort.
    /// </summary>
    public void SetPVP(string ip, int port)
    {
        pvpMasterIP = ip;
        pvpMasterPort = port;
    }
    public string PvpMasterIP => pvpMasterIP;
    public int PvpMasterPort => pvpMasterPort;
    #endregion------------------------------------------

    static OptionSetting pIns = null;
    public static OptionSetting ins()//靜態方法不存在this,用靜態讓 在unity介面"關閉Awake過的腳本"，仍可讓 外部Find到;
    {
        if (pIns == null) //非Awake初始化==>有時直接叫ins()而不是new;此時Awake尚無初始化;所以要先做一次;
        {
            // FindObjectOfType looks only at active loaded objects, so this returns null until
            // some OptionSetting exists in a scene.
            pIns = (OptionSetting)FindObjectOfType(typeof(OptionSetting));
        }
        return pIns;
    }

    /// <summary>
    /// The first instance to wake becomes pIns and survives scene loads, and any later instance
    /// destroys its own GameObject. InitSetting runs after this check in every Awake.
    /// </summary>
    void Awake()
    {
        if (pIns == null)
        {
            pIns = this;
            DontDestroyOnLoad(this);
        }
        else if (this != pIns)
        {
            Destroy(gameObject);
        }

        InitSetting();
    }

    void Start()
    {
        Application.targetFrameRate = 60;
        // -1 is SleepTimeout.NeverSleep, so the screen does not dim while the game runs, and both
        // landscape autorotations are turned off.
        Screen.sleepTimeout = -1;
        Screen.autorotateToLandscapeLeft = false;
        Screen.autorotateToLandscapeRight = false;

        setAudio.Init();
        StartCoroutine(ListenButtonClick());
    }

    void Update()
    {
        // Escape closes the arena searching panel on every platform, but only on Android does it
        // also open the quit confirmation, with QuitGame subscribed to its confirm event.
        if (Input.GetKey(KeyCode.Escape)) //返回按鍵
        {
            SceneTransition.ins.CloseArenaSearchingPanel();

            if (Application.platform == RuntimePlatform.Android)
            {
                WarningUI.Ins().BoxWarningMessage(Localization.ins().Get_Text("warn_quitgame"), WarningUI.ButtonsOption.OkCancel);
                WarningUI.Ins().OnClickConfirm += QuitGame;
            }
        }

		// Pressing Home or Menu while in the ClientPlatform scene disconnects from the match
		// server and loads build scene 2, the same index that LoadMenu uses.
		if(Input.GetKeyDown(KeyCode.Home) || Input.GetKeyDown(KeyCode.Menu)) {
			if(SceneTransition.ins.GetNowSceneName() == "ClientPlatform") {
                Debug.Log("Disconnect !!! 1");
				MSFServerManager.ins().ClientDisconnect();
				SceneManager.LoadSceneAsync(2);
			}
		}
    }

    /// <summary>
    /// Runs the same disconnect and scene-2 load only when focus is lost in the same frame that
    /// Home or Menu goes down.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.Home) || Input.GetKeyDown(KeyCode.Menu))
            {
                if (SceneTransition.ins.GetNowSceneName() == "ClientPlatform")
                {
                    Debug.Log("Disconnect !!! 2");
                    MSFServerManager.ins().ClientDisconnect();
                    SceneManager.LoadSceneAsync(2);
                }
            }
        }
    }

    void QuitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Runs once per frame for the object's lifetime. A touch that begins over a UI element with a
    /// selected object plays that element's menu sound and then skips the mouse check for that
    /// frame. Unity by default also reports the first touch as mouse button 0.
    /// </summary>
    IEnumerator ListenButtonClick()
    {
        while(true)
        {
            #region 安卓
            if(Input.touchCount > 0)
            {
                Touch mouse = Input.GetTouch(0);
                if (mouse.phase == TouchPhase.Began)
                {
                    if(EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId) &&
                    EventSystem.current.currentSelectedGameObject != null)
                    {
                        setAudio.PlayMenuSFX(SFXIndex(EventSystem.current.currentSelectedGameObject.name));
                    }
                    yield return null;
                    continue;
                }
            }
            #endregion

            #region IOS
            if(Input.GetMouseButtonDown(0))
            {
                if(EventSystem.current.IsPointerOverGameObject() &&
                EventSystem.current.currentSelectedGameObject != null)
                {
                    setAudio.PlayMenuSFX(SFXIndex(EventSystem.current.currentSelectedGameObject.name));
                }
            }
            #endregion

            yield return null;
        }
    }

    /// <summary>
    /// Returns null for any name containing "btn_Friend_ (2)" or "buyButton", 1 for exactly
    /// "btn_GameStart", and 0 otherwise. For example, "buyButton_Gold" gives null and "btn_Close"
    /// gives 0.
    /// </summary>
    int? SFXIndex(string Name)
    {
        // 不需要特效的button
        if (Name.IndexOf("btn_Friend_ (2)") >= 0 || Name.IndexOf("buyButton") >= 0)
            return null;

        int playID = 0;
        switch (Name)
		{
			case "btn_GameStart": playID = 1; break;
		}
        return playID;
    }

    /// <summary>
    /// With isOpenUI set, PVE raises needToLoadStage. PVF and PVG raise needToLoadSocial only when
    /// needToLoadMail is false, and PVGA raises it unconditionally. Other modes, or isOpenUI false,
    /// raise no flag. The menu scene is loaded in every case.
    /// </summary>
    public void LoadMenu(bool isOpenUI = false, BattleState mode = BattleState.PVE)
    {
        if (isOpenUI)
        {
            switch (mode)
            {
                case BattleState.PVE: needToLoadStage = true; break;
                case BattleState.PVF:
                case BattleState.PVG: if (!needToLoadMail) needToLoadSocial = true; break;
                case BattleState.PVGA: needToLoadSocial = true; break;
            }
        }
        setAudio.FadeDown();
        sceneTransition.LoadMenuScene(2);
    }
    #region 關卡戰鬥用
    /// <summary>
    /// Records PVE mode, stage and level, then sends startBattle with the stage id and that level's
    /// garrison enemy id. Level 3 reads key "garrison_3_enemy_id". A missing key or a non-numeric
    /// value throws before anything is sent.
    /// </summary>
    public void CheckBattle(int _stageNum, int _levelNum)
    {
        battleState = BattleState.PVE;
        this.stageNum = _stageNum;
        this.levelNum = _levelNum;
        Debug.Log("===---=== EnterBattle: " + _stageNum + "-" + levelNum);
        // 1.發送封包給server
        // 2.收到回應才能切換到戰鬥場景，否則代表戰鬥開始失敗
        _stageInfo = TableManager.ins().get_Stage(_stageNum);

        int stageId = int.Parse(_stageInfo["id"]);
        int enemyId = int.Parse(_stageInfo["garrison_" + _levelNum + "_enemy_id"]);

        Debug.Log("===---=== EnterBattle: " + stageId + "-" + enemyId);

        StageProtocol.GetIns().startBattle(stageId, enemyId);
    }

    /// <summary>
    /// Uses the stageNum saved by CheckBattle, so CheckBattle has to run first for the scene to
    /// match the battle that was started.
    /// </summary>
    public void LoadBattle()
    {
        onPosition = stageNum;
        setAudio.FadeDown();
        sceneTransition.LoadGameScene(3);
    }
    #endregion
    #region 祖國戰鬥
    /// <summary>
    /// Takes the first stage row of type 9 and subtracts 10000 from its id, so id 10005 gives
    /// stageNum 5. An empty list throws. The friend container's current y position is also saved in
    /// objectHeight before the battle scene loads.
    /// </summary>
    public void LoadPVFBattle(BattleState mode)
    {
        battleState = mode;
        List<Dictionary<string, string>> list = TableManager.ins().get_Stage_TypeOf(9);
        stageNum = int.Parse(list[0]["id"]) - 10000;
        levelNum = 0;
        objectHeight = MenuUI.ins().panel_Friend.Obj_FriendContainer.GetComponent<RectTransform>().anchoredPosition3D.y;
        setAudio.FadeDown();
        sceneTransition.LoadGameScene(3);
    }
    #endregion
    #region 競技場
    public void CheckArena()
    {

    }
    /// <summary>
    /// Stores the mode before the scene request so that the arena scene can read battleState.
    /// </summary>
    public void LoadArena(BattleState battleState)
    {
        this.battleState = battleState;
        setAudio.FadeDown();
        sceneTransition.LoadArenaScene(battleState);
    }
    #endregion
    #region 商店
    public void LoadShopPanel()
    {
        shopUI.gameObject.SetActive(true);
    }
    #endregion
    #region 重新launch

    /// <summary>
    /// Clears the sprite, effect and tween caches, resets the account binding and the reporter
    /// flag, and destroys the web view. It then destroys every GameObject except ones named
    /// "NPBinding", this object included, and loads build scene 0. Because Destroy takes effect at
    /// the end of the frame, the scene load below is still reached.
    /// </summary>
    public void RestartGame()
    {
        SpriteManager.ins().Clear();
        EffectManager.ins().Clear();
        DOTween.Clear(true);

        ins().openIdSetting.ResetBind();
        Reporter.reporterCreated = false;
        LoadWeb.webView.Destroy();

        GameObject[] Destoryallobj = FindObjectsOfType<GameObject>();
        for (int i = 0; i < Destoryallobj.Length; i++)
        {
            if (Destoryallobj[i].name == "NPBinding")
            {
                continue;
            }
            Destroy(Destoryallobj[i]);
        }
        SceneManager.LoadSceneAsync(0);
    }
    #endregion

    #region 紀錄使用者設定 系統語言
    /// <summary>
    /// If the GameSetting save exists and casts to InGameSetting, its switches are copied into the
    /// public fields. Otherwise a default save is written with the same values as the field
    /// initializers, plus Money 100000 and a secret from 0 to 999, since Range excludes 1000.
    /// </summary>
    void InitSetting()
    {
        Debug.Log(("sys lang : " + Localization.ins().SystemLanguage()));

        // The assignment inside the condition caches the loaded object as a side effect. A save
        // that is not an InGameSetting yields null, and the defaults are then written over it.
        if (SaveDataSystem.DoesSaveGameExist("GameSetting") &&
            (inGameSetting = SaveDataSystem.LoadGame("GameSetting") as InGameSetting) != null)
        {
            musciSwitch = inGameSetting.musicSwitch;
            sfxSwitch = inGameSetting.sfxSwitch;
            voiceSwitch = inGameSetting.voiceSwitch;
            jellyEffect = inGameSetting.jellyEffect;
            mobileVibrate = inGameSetting.mobileVibrate;
            loginAccountType = inGameSetting.loginAccountType;
            barrageSwitch = inGameSetting.barrageSwitch;
        }
        else
        {
            InGameSetting inGameSetting = new InGameSetting()
            {
                Language = Localization.ins().LanguageSetting,
                Money = 100000, secret = UnityEngine.Random.Range(0, 1000).ToString(), musicSwitch = true,
                sfxSwitch = true, voiceSwitch = true, jellyEffect = true, mobileVibrate = true,
                loginAccountType = -1, barrageSwitch = true
            };
            SaveDataSystem.SaveData(inGameSetting, "GameSetting");
            this.inGameSetting = inGameSetting;
        }

        // Same load-or-create step for UserSetting: a map position of 0, the Unix epoch in UTC as
        // the last read time, and no politician selected. The values are then copied into the
        // private mirrors.
        if (SaveDataSystem.DoesSaveGameExist("UserSetting") &&
            (userSetting = SaveDataSystem.LoadGame("UserSetting") as UserSetting) != null)
        {
        }
        else
        {
            UserSetting userSetting = new UserSetting()
            {
                mapPosition = 0, dt_LastRead_TraditionalRule = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc),
                selectPoliticianID = 0, politicianUseCount = 0
            };
            SaveDataSystem.SaveData(userSetting, "UserSetting");
            this.userSetting = userSetting;
        }
        //使用者本地資料---
        mapPosition = userSetting.mapPosition;
        dt_LastRead_TraditionalRule = userSetting.dt_LastRead_TraditionalRule;
        selectPoliticianID = userSetting.selectPoliticianID;
        politicianUseCount = userSetting.politicianUseCount;
    }
    #endregion

    #region 紀錄使用者設定 開關音效,特效,震動,語言
    /// <summary>
    /// Each getter reloads GameSetting from disk and replaces the cached object before reading it.
    /// Each setter updates the public mirror field and the cached object, then saves the whole
    /// object.
    /// </summary>
    public bool MusicSwitch { get { inGameSetting = SaveDataSystem.LoadGame("GameSetting") as InGameSetting; return inGameSetting.musicSwitch; } set { musciSwitch = value; inGameSetting.musicSwitch = value; SaveDataSystem.SaveData(inGameSetting, "GameSetting"); } }
    public bool SfxSwitch { get { inGameSetting = SaveDataSystem.LoadGame("GameSetting") as InGameSetting; return inGameSetting.sfxSwitch; } set { sfxSwitch = value; inGameSetting.sfxSwitch = value; SaveDataSystem.SaveData(inGameSetting, "GameSetting"); } }
    public bool VoiceSwitch { get { inGameSetting = SaveDataSystem.LoadGame("GameSetting") as InGameSetting; return inGameSetting.voiceSwitch; } set { voiceSwitch = value; inGameSetting.voiceSwitch = value; SaveDataSystem.SaveData(inGameSetting, "GameSetting"); } }
    public bool JellyEffect { get { inGameSetting = SaveDataSystem.LoadGame("GameSetting") as InGameSetting; return inGameSetting.jellyEffect; } set { jellyEffect = value; inGameSetting.jellyEffect = value; SaveDataSystem.SaveData(inGameSetting, "GameSetting"); } }
    public bool MobileVibrate { get { inGameSetting = SaveDataSystem.LoadGame("GameSetting") as InGameSetting; return inGameSetting.mobileVibrate; } set { mobileVibrate = value; inGameSetting.mobileVibrate = value; SaveDataSystem.SaveData(inGameSetting, "GameSetting"); } }
    public int LoginAccountType { get { inGameSetting = SaveDataSystem.LoadGame("GameSetting") as InGameSetting; return inGameSetting.loginAccountType; } set { loginAccountType = value; inGameSetting.loginAccountType = value; SaveDataSystem.SaveData(inGameSetting, "GameSetting"); } }
    public bool BarrageSwitch { get { inGameSetting = SaveDataSystem.LoadGame("GameSetting") as InGameSetting; return inGameSetting.barrageSwitch; } set { barrageSwitch = value; inGameSetting.barrageSwitch = value; SaveDataSystem.SaveData(inGameSetting, "GameSetting"); } }

    /// <summary>
    /// Cached save object, replaced by InitSetting, by every switch getter and by
    /// LoadInGameSetting.
    /// </summary>
    InGameSetting inGameSetting;

    // 讀取本地資料用
    public InGameSetting LoadInGameSetting()
    {
        // Reloads from disk and replaces the cache, so any value set but not yet saved would be
        // lost. Every setter above saves at once, however.
        return inGameSetting = SaveDataSystem.LoadGame("GameSetting") as InGameSetting;
    }

    #endregion

    #region 紀錄使用者設定 關卡走月位置 法條教育判斷的時間
    /// <summary>
    /// Writes the whole cached userSetting, so each setter below saves its other fields too.
    /// </summary>
    void Save_UserSetting()
    {
        SaveDataSystem.SaveData(userSetting, "UserSetting");
    }

    int mapPosition; // 關卡選單地圖位置
    /// <summary>
    /// Writes through to the save on every assignment, even when the value has not changed.
    /// </summary>
    public int MapPosition { get { return mapPosition; } set { mapPosition = value; userSetting.mapPosition = value; Save_UserSetting(); } }

    DateTime dt_LastRead_TraditionalRule; // 最後讀取傳統法條的時間
    public DateTime DT_LastRead_TraditionalRule { get { return dt_LastRead_TraditionalRule; } set { dt_LastRead_TraditionalRule = value; userSetting.dt_LastRead_TraditionalRule = value; Save_UserSetting(); } }

    int selectPoliticianID; // 選擇支援的政治家ID

    int politicianUseCount; // 政治家被選取的次數; 
    /// <summary>
    /// Selecting the same id again increments the use count, and any other id resets it to 1.
    /// Starting from id 0 with count 0, setting 7, 7, 3 gives counts 1, 2, 1. Setting 0 first would
    /// give 1, because 0 matches the initial id.
    /// </summary>
    public int SelectPoliticianID
    {
        get { return selectPoliticianID; }
        set
        {
            if (value == selectPoliticianID)
            {
                ++politicianUseCount;
            }
            else
            {
                politicianUseCount = 1;
            }
            selectPoliticianID = value;
            userSetting.selectPoliticianID = value;
            userSetting.politicianUseCount = politicianUseCount;
            Save_UserSetting();
        }
    }

    /// <summary>
    /// Read-only, and changed only through the SelectPoliticianID setter.
    /// </summary>
    public int PoliticianUseCount
    {
        get { return politicianUseCount; }
    }

    /// <summary>
    /// Cached user save object, assigned in InitSetting and written by Save_UserSetting.
    /// </summary>
    UserSetting userSetting;

    #endregion
}
