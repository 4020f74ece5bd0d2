/*
 * Builds the stage map from the stage table for the current map type. Each stage gets one map
 * button and one quick-access button, and both open that stage's enemy list. Star scores arrive
 * through SetLevelGrade into stageScore, which maps stage id to enemy id to stars. The quick
 * buttons' challenge counts, the star gate on the enemy list and the grade in each enemy summary
 * all read it, so those paths need SetLevelGrade to have run first. Selecting a stage scrolls the
 * map to it and then shows its enemy list; GetLevelInfo builds an enemy summary that
 * ShowBattlePrepare passes to the battle preparation panel, whose Go button ends in ToBattle. The
 * player marker's position is kept in OptionSetting.MapPosition as an offset from stage id 10001.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MapUI : MonoBehaviour {

    [HeaderAttribute("Map Actor")]
    public GameObject mapActor;
    public Animator mapActorAnim;

    [HeaderAttribute("Quickly Stage")]
    public GameObject panel_QuicklyStage;
    public Transform quicklyStage_Container;
    public GameObject prefab_QuicklyStage;

    [HeaderAttribute("Level")]
    public Transform panel_LevelSelector;                   // 關卡列表關卡選擇器
    /// <summary>
    /// Row of the selected stage, replaced by ShowLevelSelector and read by GetLevelInfo for its
    /// garrison_N_enemy_id and tired_N columns.
    /// </summary>
    private Dictionary<string, string> _stage = new Dictionary<string, string>();     // 所有關卡表
    /// <summary>
    /// The enemy, skill and rank rows are overwritten on each GetLevelInfo call and hold whatever
    /// was looked up last.
    /// </summary>
    private Dictionary<string, string> _enemy = new Dictionary<string, string>();      // 敵人表
    private Dictionary<string, string> _eSkill = new Dictionary<string, string>();     // 敵方戰鬥專精表
    private Dictionary<string, string> _eRank = new Dictionary<string, string>();     // 敵方階級表
    public RectTransform levelListContent;                  // Content (=====關卡列表=====)
    public Text tx_StageName;
    public Text tx_StageInfo;
    private Sprite rankIcon;
    private Sprite skillIcon;
    [HeaderAttribute("Level Prepare")]
    public LevelPrepare panel_LevelPrepare;                 // 戰鬥準備面板
    /// <summary>
    /// Map button rect per stage id, filled once in Awake and used for scrolling, scaling and
    /// placing the player marker.
    /// </summary>
    private Dictionary<int, RectTransform> stages = new Dictionary<int, RectTransform>();          // 場景列表
    [HideInInspector] public string stageInfo;
    [HideInInspector] public string racialID;
    [HideInInspector] public int selectLevelNum;                              // 選取的關卡場敵編號
    [HideInInspector] public string selectStageName;                          // 選取的關卡名稱
    [HideInInspector] public string selectLevelSkill;
    /// <summary>
    /// Total PVE battles, recounted on each OnEnable.
    /// </summary>
    private int countBattles;
    /// <summary>
    /// Point in the scroll view where the selected stage ends up; scrolling sets the content to
    /// -stagePosition + windowPos.
    /// </summary>
    public Vector2 windowPos = new Vector2(-360,150);
    /// <summary>
    /// Quick-access entry per stage id, built alongside stages in Awake.
    /// </summary>
    private Dictionary<int, QuicklyStage> quicklyStages = new Dictionary<int, QuicklyStage>();
    /// <summary>
    /// Wraps one quick-access button and caches its child lookups. The prefab must contain
    /// txt_Name, and panel_Prompt with a child named Text, or the constructor throws.
    /// </summary>
    private class QuicklyStage {
        public GameObject Self            { get; private set; }
        public Text txt_Name              { get; private set; }
        public GameObject panel_Prompt    { get; private set; }
        public Text         txt_Count       { get; private set; }
        public List<int> IsCanChallenge   { get; private set; }
        public QuicklyStage(GameObject Obj) {
            Self = Obj;
            txt_Name = Self.transform.Find("txt_Name").GetComponent<Text>();
            panel_Prompt = Self.transform.Find("panel_Prompt").gameObject;
            txt_Count = panel_Prompt.transform.Find("Text").GetComponent<Text>();
            IsCanChallenge = new List<int>();
        }
        /// <summary>
        /// Stores the enemy ids that can be challenged now. The prompt shows their count only when
        /// the list is non-empty; e.g. three ids show "3".
        /// </summary>
        public void SetChallengeList(List<int> list) {
            IsCanChallenge = list;
            panel_Prompt.SetActive(IsCanChallenge.Count > 0);
            txt_Count.text = IsCanChallenge.Count.ToString();
        }
    }
    /// <summary>
    /// Stage type passed to get_Stage_TypeOf; its default equals FogType.Stage.
    /// </summary>
    private byte MapType = 101;
    /// <summary>
    /// Stage type groups of get_Stage_TypeOf that the map can show.
    /// </summary>
    public enum FogType : byte { Stage = 101 }

    /// <summary>
    /// Stars per stage id, then per enemy id. It is null until SetLevelGrade runs, and
    /// UpdateQuicklyStage, GetLevelInfo, StageStarCount and EnemyStarNum dereference it.
    /// </summary>
    private Dictionary<int, Dictionary<int, short>> stageScore;
    private int stageID;
    private short grade;
    public ScrollRect map_ScrollView;
    public Transform stage_Content;
    public GameObject obj_Warning;
    public Text txt_Warning;
    public GameObject prefab_Stage;
    void Awake() {
        // Creates both buttons for each stage of the current type. Stage ids must be unique, since
        // stages.Add and quicklyStages.Add throw on a duplicate key.
        var table = TableManager.ins().get_Stage_TypeOf(MapType);
        for (int i = 0; i < table.Count; i++) {
            int id = int.Parse(table[i]["id"]);
            var Stage = Instantiate(prefab_Stage, stage_Content, false);
            Stage.GetComponent<Image>().sprite = SpriteManager.ins().LoadStageIcon(table[i]["2d_icon_id"]);
            // Coordinates come as "x:y" strings; e.g. "120:-45" gives (120, -45, 0) after widening
            // to Vector3.
            Stage.GetComponent<RectTransform>().anchoredPosition3D = DataAnalysis(table[i]["2d_icon_coordinate"]);
            Stage.GetComponent<RectTransform>().sizeDelta = DataAnalysis(table[i]["2d_icon_size"]);
            Stage.SetActive(true);
            // The sequence label is localized only when the main menu exists.
            if (MenuUI.ins() != null)
                Stage.transform.Find("Text").GetComponent<TMP_Text>().text = Localization.ins().Get_Text("the_number_stage", Localization.ins().Get_Text(table[i]["sequence"]));
            Stage.transform.Find("Image").GetComponent<ContentSizeFitter>().enabled = true;
            AddListener(Stage.GetComponent<Button>(), id);
            stages.Add(id, Stage.GetComponent<RectTransform>());

            var quicklyStage = Instantiate(prefab_QuicklyStage, quicklyStage_Container, false);
            quicklyStage.SetActive(true);
            quicklyStages.Add(id, new QuicklyStage(quicklyStage));
            quicklyStages[id].txt_Name.text = Localization.ins().Get_Text("abbreviation_stage_" + id);
            AddListener(quicklyStages[id].Self.GetComponent<Button>(), id);
        }
        // Places the marker on the saved stage, or on 10001 when the saved offset has no stage. It
        // sits 75 units above that button and last among its siblings, so it draws on top.
        if(MenuUI.ins()!=null){
            mapActorAnim.gameObject.GetComponent<Image>().sprite = SpriteManager.ins().LoadActorProxyIcon(PlayerManager.ins().RoleId);
            mapActor.transform.SetSiblingIndex(mapActor.transform.parent.childCount - 1);
            int index = 10001 + OptionSetting.ins().MapPosition;
            if(!stages.ContainsKey(index)) index = 10001;
            Vector3 pos = stages[index].anchoredPosition3D;
            pos.y += 75;
            mapActor.GetComponent<RectTransform>().anchoredPosition3D = pos;
        }
    }
    void OnEnable() {
        // Entering the map marks the battle mode as PVE, and the quick-stage refresh waits until
        // scores have arrived.
        OptionSetting.ins().battleState = BattleState.PVE;
        countBattles = PlayerManager.ins().PVE_Win + PlayerManager.ins().PVE_Lose;
        if (stageScore != null) {
            UpdateQuicklyStage();
        }
    }
    void Start() {
        // Requests the player's stage scores, then positions the content so the chosen stage sits
        // at windowPos. For example, a stage at (500, 200) with windowPos (-360, 150) puts the
        // content at (-860, -50). Without the main menu, stage 10014 is used regardless of the
        // saved position.
        StageProtocol.GetIns().getUserStages();
        int mapChosen = 10001 + OptionSetting.ins().MapPosition;
        if(!stages.ContainsKey(mapChosen)) mapChosen = 10001;
        if (MenuUI.ins() == null) mapChosen = 10014;
        stage_Content.GetComponent<RectTransform>().anchoredPosition3D = -stages[mapChosen].anchoredPosition3D + (Vector3)windowPos;
    }
    private Vector2 DataAnalysis(string data) {
        // Throws if either part is missing or is not a float.
        string[] str = data.Split(':');
        return new Vector2(float.Parse(str[0]), float.Parse(str[1]));
    }

    private void AddListener(Button Btn, int Index) {
        // Each call captures its own Index, so each button opens its own stage.
        Btn.onClick.AddListener(() => ShowLevelSelector(Index));
    }

    public void SetMapType(byte ID) {
        // Awake builds the buttons from the value MapType holds at that time. UpdateQuicklyStage
        // later indexes quicklyStages with ids read using the current value, so both must name the
        // same set of stages.
        MapType = ID;
    }

    public RectTransform GetStageRect()  {
        // Returns the rect for the first key the dictionary enumerates, and throws when no stage
        // was created.
        var stageList = stages.Keys.ToList();
        return stages[stageList[0]];
    }
    public RectTransform GetEnemyListRect() {
        // Throws if the enemy list has no children.
        return levelListContent.GetChild(0).GetComponent<RectTransform>();
    }
    public RectTransform GetGoRect() {
        return panel_LevelPrepare.btn_Go.GetComponent<RectTransform>();
    }
    public int GetStageID()   {
        return stageID;
    }

    /// <summary>
    /// 顯示關卡列表
    /// </summary>
    public void ShowLevelSelector(int _stageNum)   {
        // Stage ids start at 10001, so stage 10004 is saved as map position 3.
        ActorMoveToStage(_stageNum - 10001);
        panel_QuicklyStage.SetActive(false);
        stageID = _stageNum;
        _stage = TableManager.ins().get_Stage(stageID.ToString());
        selectStageName = Localization.ins().Get_Text("name_stage_" + _stage["id"]);
        stageInfo = Localization.ins().Get_Text("info_stage_" + _stage["id"]);
        tx_StageName.text = selectStageName;
        tx_StageInfo.text = stageInfo;
        // The info text is reset to the top for each new stage.
        tx_StageInfo.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        // Unrestricted movement lets the content tween past the scroll bounds; CloseLevelSelector
        // sets Elastic back.
        map_ScrollView.movementType = ScrollRect.MovementType.Unrestricted;
        // Read once so the tween callback and the branch below agree. When it is set, the
        // preparation panel opens at once for levelNum while the scroll tween is still running,
        // and the callback skips switching the actor display.
        bool isShowEnemyInfo = OptionSetting.ins().isShowEnemyInfo;
        stage_Content.GetComponent<RectTransform>().DOAnchorPos(-stages[stageID].anchoredPosition + windowPos, 1f)
            .OnComplete(() => {
                if(!isShowEnemyInfo) SetActorSwitch(true);
                OpenLevelGrad();
            });
        // The selected button grows to 1.45 times its size; CloseLevelSelector shrinks it back to
        // 1.
        stages[stageID].DOScale(new Vector3(1.45f, 1.45f, 1), 0.5f);
        if (isShowEnemyInfo) {
            int num = OptionSetting.ins().levelNum;
            // GetLevelInfo reads this stage's warning, which OpenLevel sets. ShowBattlePrepare
            // indexes levelInfo, so this needs GetLevelInfo to return a non-null dictionary for
            // that slot.
            OpenLevel();
            ShowBattlePrepare(num, GetLevelInfo(num));
        }
    }

    private void ActorMoveToStage(int index) {
        // The marker moves only when the main menu is present and the position changes. The isMove
        // animator flag stays true for the 0.75-second tween.
        if (MenuUI.ins() != null && OptionSetting.ins().MapPosition != index) {
            OptionSetting.ins().MapPosition = index;
            mapActorAnim.SetBool("isMove", true);
            Vector3 pos = stages[index + 10001].anchoredPosition3D;
            pos.y += 75;
            mapActor.GetComponent<RectTransform>().DOAnchorPos3D(pos, 0.75f).OnComplete(() => {
                mapActorAnim.SetBool("isMove", false);
            });
        }
    }

    // 關閉關卡列表
    public void CloseLevelSelector() {
        // Reverses ShowLevelSelector: the quick buttons return, the actor display is reduced to
        // Actor, the button is scaled back and elastic scrolling is restored.
        panel_QuicklyStage.SetActive(true);
        SetActorSwitch(false);
        stages[stageID].DOScale(new Vector3(1f, 1f, 1), 0.5f);
        map_ScrollView.movementType = ScrollRect.MovementType.Elastic;
        panel_LevelSelector.gameObject.SetActive(false);
    }

    private void SetActorSwitch(bool isOpen) {
        // False shows only the actor and true shows everything; the main menu takes precedence
        // over the novice UI.
        if (MenuUI.ins() != null) {
            MenuUI.ins().panel_Actor.Display(!isOpen ? ActorUI.DisplayOption.Actor : ActorUI.DisplayOption.All);
        } else if (NoviceUI.ins() != null) {
            NoviceUI.ins().panel_Actor.Display(!isOpen ? ActorUI.DisplayOption.Actor : ActorUI.DisplayOption.All);
        }
    }

    public void SetLevelGrade(Dictionary<int, Dictionary<int, short>> stageScore) {
        // The scores are stored first so the refresh and the stage opened below can read them. A
        // pending stage load is consumed once: the flag is cleared and stage 10000 + onPosition
        // opens, e.g. onPosition 3 opens 10003.
        this.stageScore = stageScore;
        UpdateQuicklyStage();
        if (OptionSetting.ins().needToLoadStage) {
            OptionSetting.ins().needToLoadStage = false;
            ShowLevelSelector(10000 + OptionSetting.ins().onPosition);
        }
    }

    private void OpenLevelGrad() {
        // Resets the enemy list scroll to its origin and, in the novice UI, opens the enemy list
        // there too.
        OpenLevel();
        levelListContent.anchoredPosition = Vector2.zero;
        if (NoviceUI.ins() != null) {
            NoviceUI.ins().OpenEnemyList();
        }
    }

    private void UpdateQuicklyStage() {
        // Walks stages in sequence order with a running star total. A stage is skipped, with its
        // prompt hidden and its previous list kept, if the player's level or rank is below its
        // limits or the total is below number_stars; e.g. a total of 5 meets a requirement of 4.
        // Only stages that pass add their own stars to the total.
        List<Dictionary<string, string>> AllStageList = TableManager.ins().get_Stage_TypeOf(MapType);
        AllStageList.Sort((a, b) => int.Parse(a["sequence"]).CompareTo(int.Parse(b["sequence"])));
        int stageChallence = 0;
        for (int i = 0; i < AllStageList.Count; i++) {
            int StageID = int.Parse(AllStageList[i]["id"]);
            List<int> list = new List<int>();
            quicklyStages[StageID].panel_Prompt.SetActive(false);
            if (PlayerManager.ins().CharLevel < int.Parse(AllStageList[i]["level_restrictions"]))
                continue;
            if (PlayerManager.ins().UserRankId < int.Parse(AllStageList[i]["rank_restrictions"]))
                continue;
            if (stageChallence < int.Parse(AllStageList[i]["number_stars"]))
                continue;
            if (stageScore.ContainsKey(StageID)) {
                foreach (var enemyId in stageScore[StageID].Keys) {
                    stageChallence += stageScore[StageID][enemyId];
                }
            }

            // Each stage has 12 garrison slots. Id 0 marks an empty slot, and enemies already
            // scored in this stage are not counted.
            for (int j = 1; j <= 12; j++) {
                int EnemyId = int.Parse(AllStageList[i]["garrison_" + j + "_enemy_id"]);
                if (EnemyId == 0) continue;
                if (stageScore.ContainsKey(StageID)&& stageScore[StageID].ContainsKey(EnemyId))
                    continue;
                Dictionary<string, string> temp_enemy = TableManager.ins().get_Enemy(EnemyId);
                // An enemy counts only if it has a special skill and the player's level and rank
                // fall within its appear and challenge-max bounds, where 0 means no maximum. Its
                // defeat prerequisites must also be met, and the player must own at least
                // skill_collection skills.
                if (temp_enemy["s_id_1"] == "0" || string.IsNullOrEmpty(temp_enemy["s_id_1"])) continue;
                if (PlayerManager.ins().CharLevel < int.Parse(temp_enemy["appear_lv"]))
                    continue;
                if (temp_enemy["challenge_max"] != "0" && PlayerManager.ins().CharLevel > int.Parse(temp_enemy["challenge_max"]))
                    continue;
                if (PlayerManager.ins().UserRankId < int.Parse(temp_enemy["appear_class"]))
                    continue;
                if (temp_enemy["challenge_max_class"] != "0" && PlayerManager.ins().UserRankId > int.Parse(temp_enemy["challenge_max_class"]))
                    continue;
                bool prerequisitesMet = true;
                // There are up to three prerequisites, each needing number_enemy_K_id stars
                // against enemy defeat_enemy_K_id. The first stage in the score map that holds
                // that enemy decides, and an enemy never scored fails.
                for (int k = 1; k <= 3; k++) {
                    int enemyId = int.Parse(temp_enemy["defeat_enemy_"+k+"_id"]);
                    if(enemyId == 0 ) continue;
                    int number = int.Parse(temp_enemy["number_enemy_" + k + "_id"]);
                    bool hadWin = false;
                    foreach (var stageId in stageScore.Keys) {
                        if (stageScore[stageId].ContainsKey(enemyId)) {
                            hadWin = stageScore[stageId][enemyId] >= number;
                            break;
                        }
                    }
                    if (!hadWin) { prerequisitesMet = false; break; }
                }
                if (!prerequisitesMet) continue;
                if (PlayerManager.ins().skills.Count < int.Parse(temp_enemy["skill_collection"]))
                    continue;
                list.Add(EnemyId);
            }
            quicklyStages[StageID].SetChallengeList(list);
        }
    }

    /// <summary>
    /// 取得指定關卡編號摘要
    /// </summary>
    public Dictionary<string, object> GetLevelInfo(int levelNum)   {
        // The slot number picks the garrison_N and tired_N columns of the selected stage. An empty
        // slot returns null, and so does an enemy whose s_id_1 is "0".
        int EnemyID = int.Parse(_stage["garrison_" + levelNum + "_enemy_id"]);
        if (EnemyID == 0) return null;

        string tired = _stage["tired_" + levelNum];
        _enemy = TableManager.ins().get_Enemy(EnemyID);
        string enemyName = Localization.ins().Get_Text("name_enemy_" + _enemy["id"]);
        string enemyInfo = Localization.ins().Get_Text("info_enemy_" + _enemy["id"]);

        string lv = _enemy["lv"];
        string rankID = _enemy["rank"];
        string skillId = _enemy["s_id_1"];
        string[] avatarIds = new string[] {
            _enemy["body_id"],
            _enemy["stripe_id"],
            _enemy["face_id"],
            _enemy["hairstyle_id"],
            _enemy["pants_id"]
        };
        // The race is the id of the first character row sharing the enemy's body_id, or empty if
        // none matches.
        string racial = string.Empty;
        var tablecharacter = TableManager.ins().get_Character_All();
        for (int i = 0; i < tablecharacter.Count; i++) {
            if (_enemy["body_id"] == tablecharacter[i]["body_id"]) {
                racial = tablecharacter[i]["id"];
                break;
            }
        }

        _eRank = TableManager.ins().get_Rank_Data(rankID);
        string rankIconId = _eRank["icon_id"];

        if (skillId != "0") {     // null = 0
            _eSkill = TableManager.ins().get_Skill_Data(skillId);
            ItemType type = (ItemType)Enum.Parse(typeof(ItemType), _eSkill["type"]);

            string iconSource = _eSkill["icon"];

            // Icons are cached in fields as well as placed in the summary.
            rankIcon = SpriteManager.ins().LoadRankIcon(rankIconId);
            skillIcon = SpriteManager.ins().LoadSkillIcon(iconSource, type);

            Dictionary<string, object> levelInfo = new Dictionary<string, object>(); //依照修改順序排列
            levelInfo.Add("id", EnemyID);
            levelInfo.Add("racial", racial);
            levelInfo.Add("ename", enemyName);
            levelInfo.Add("lv", lv);
            levelInfo.Add("energyCost", tired);
            levelInfo.Add("info", enemyInfo);
            levelInfo.Add("specialSkillId", skillId);
            levelInfo.Add("avatarIds", avatarIds);
            levelInfo.Add("skillIcon", skillIcon);
            levelInfo.Add("rankIcon", rankIcon);
            levelInfo.Add("skillData", _eSkill);
            levelInfo.Add("stage_starslack", obj_Warning.activeSelf);
            Debug.Log("1.STAGE stageId " + stageID);
            // The grade is the enemy's stars in this stage, else 0. A found grade is boxed as
            // short and the default as int.
            if (stageScore.ContainsKey(stageID)) {
                Debug.Log("stageId " + stageID + " eid " + EnemyID + " ??? " + stageScore.ContainsKey(stageID) + "!!!" + stageScore[stageID].ContainsKey(EnemyID));
                if (stageScore[stageID].ContainsKey(EnemyID)) {
                    grade = stageScore[stageID][EnemyID];
                    Debug.Log("2.STAGE stageId " + stageID + " ,EID " + EnemyID + " ,STAGE GRADE " + grade);
                    levelInfo.Add("grade", grade);
                } else {
                    Debug.Log("4.STAGE GRADE " + 0);
                    levelInfo.Add("grade", 0);
                }
            } else {
                levelInfo.Add("grade", 0);
            }

            // True only when the last quick-stage refresh listed this enemy for this stage.
            levelInfo.Add("iscanchallenge", false);
            if (quicklyStages.ContainsKey(stageID)) {
                levelInfo["iscanchallenge"] = quicklyStages[stageID].IsCanChallenge.Contains(EnemyID);
            }

            return levelInfo;
        }
        return null;
    }
    /// <summary>
    /// 展開戰鬥準備介面
    /// </summary>
    /// <param name="_levelNum">關卡編號</param>
    /// <param name="levelInfo">關卡名稱,消耗體力,敵人ID</param>
    public void ShowBattlePrepare(int _levelNum, Dictionary<string, object> levelInfo)   {
        // Hides the map and the enemy list, and keeps the chosen race and slot for later reads;
        // levelInfo must carry a racial entry.
        SetActorObjectSwitch(false);
        map_ScrollView.gameObject.SetActive(false);
        panel_LevelSelector.gameObject.SetActive(false);
        racialID = levelInfo["racial"] as string;
        selectLevelNum = _levelNum;
        panel_LevelPrepare.gameObject.SetActive(true);
        panel_LevelPrepare.Init(levelInfo);
    }

    /// <summary>
    /// 關閉戰鬥準備介面
    /// </summary>
    public void CloseBattlePrepare()  {
        // Restores the map and reopens the enemy list, recomputing its warning.
        SetActorObjectSwitch(true);
        panel_LevelPrepare.gameObject.SetActive(false);
        map_ScrollView.gameObject.SetActive(true);
        OpenLevel();
    }

    private void SetActorObjectSwitch(bool isActive) {
        if (MenuUI.ins() != null) {
            MenuUI.ins().panel_Actor.Display(!isActive ? ActorUI.DisplayOption.Actor : ActorUI.DisplayOption.All);
        } else if(NoviceUI.ins() != null) {
            NoviceUI.ins().panel_Actor.Display(!isActive ? ActorUI.DisplayOption.Actor : ActorUI.DisplayOption.All);
        }
    }
    /// <summary>
    /// 點擊「出發!」按鈕觸發的動作
    /// </summary>
    public void ToBattle()  {
        // 體力足夠才觸發 (有還沒開放的功能,是體力未滿要先跳過)
        if (panel_LevelPrepare.isEnabledGo)
        {
            // Runs only while the Go button is enabled. Too little energy opens the energy panel
            // instead. At least one equipped skill of type a and one of type b are required, or a
            // warning shows for 2.5 seconds.
            int tempEnergy = PlayerManager.ins().EnergyNow;
            if (tempEnergy < panel_LevelPrepare.energyCost) {
                OptionSetting.ins().energyUI.Open();
                return;
            }
            List<InventorySys.SkillItem> currentEquipSkills = PlayerManager.ins().GetCurrentEquipSkills();
            bool hasBriefing = false;
            bool hasReaction = false;
            for (int i = 0; i < currentEquipSkills.Count; i++) {
                if (currentEquipSkills[i].type == ItemType.a) {
                    hasBriefing = true;
                }

                if (currentEquipSkills[i].type == ItemType.b) {
                    hasReaction = true;
                }
                if (hasBriefing && hasReaction != false) {
                    break;
                }
            }
            if (!hasBriefing ||!hasReaction ){
                WarningUI.Ins().TextWarningMessage(Localization.ins().Get_Text("warn_noequipskill", Localization.ins().Get_Text("a"), Localization.ins().Get_Text("b")), 2.5f);
                return;
            }
            // Go is disabled before the battle check, so a second click returns early. The stage
            // is passed as an offset from 10000; e.g. 10003 gives 3.
            panel_LevelPrepare.isEnabledGo = false;
            OptionSetting.ins().CheckBattle(stageID-10000, selectLevelNum); // 將挑戰關卡編號存到OptionSetting裡
        }
    }

    private void OpenLevel(){
        // A null or empty message hides the warning, and every list entry is reactivated each
        // time.
        string msg = CheckStageCondition();
        obj_Warning.SetActive(!string.IsNullOrEmpty(msg));
        txt_Warning.text = msg;
        panel_LevelSelector.gameObject.SetActive(true);
        for (int i = 0; i < levelListContent.childCount; i++) {
            levelListContent.GetChild(i).gameObject.SetActive(true);
        }
    }

    private string CheckStageCondition() {
        // Sums the stars of every stage before the selected one in sequence order. For example, 3
        // and 4 earned against a requirement of 8 gives the score-lack message. Level and rank
        // limits are checked only after the star gate passes.
        List<Dictionary<string, string>> AllStageList = TableManager.ins().get_Stage_TypeOf(MapType);
        AllStageList.Sort((a, b) => int.Parse(a["sequence"]).CompareTo(int.Parse(b["sequence"])));
        int stageNum = -1;
        int stageGrade = 0;
        for (int i = 0; i < AllStageList.Count; i++) {
            int StageID = int.Parse(AllStageList[i]["id"]);
            if (StageID == stageID) {
                if (stageGrade < int.Parse(AllStageList[i]["number_stars"]))
                    return Localization.ins().Get_Text("scorelack_cantfightstage");
                stageNum = i;
                break;
            }
            stageGrade += StageStarCount(StageID);
        }
        // A stage id absent from this map type logs an error and returns null, so no warning is
        // shown.
        if (stageNum == -1) {
            Debug.LogError("找不到「" + stageID + "」場館ID");
            return null;
        }
        if (PlayerManager.ins().CharLevel < int.Parse(AllStageList[stageNum]["level_restrictions"]))
            return Localization.ins().Get_Text("fightstage_lvtoolow", AllStageList[stageNum]["level_restrictions"]);
        if (PlayerManager.ins().UserRankId < int.Parse(AllStageList[stageNum]["rank_restrictions"]))
            return Localization.ins().Get_Text("fightstage_ranktoolow", AllStageList[stageNum]["rank_restrictions"]);
        return null;
    }

    public int StageStarCount(int StageID) {
        // Adds the per-enemy short scores into an int; an unscored stage gives 0.
        int grade = 0;
        if (stageScore.ContainsKey(StageID)) {
            foreach (var score in stageScore[StageID].Keys) {
                grade += stageScore[StageID][score];
            }
        }
        return grade;
    }
    public int EnemyStarNum(int EnemyID) {
        // Returns the enemy's stars from the first stage in the score map that holds it, or 0.
        int star = 0;
        foreach (var stageId in stageScore.Keys) {
            if (stageScore[stageId].ContainsKey(EnemyID)) {
                return stageScore[stageId][EnemyID];
            }
        }
        return star;
    }

    /// <summary>
    /// 關閉整個面板 包括動態的went_back過場
    /// </summary>
    public void ClosePanel() {
        // Acts only when the main menu is present: it restores the full actor display, records Map
        // as the opened panel, then opens Town.
        if (MenuUI.ins() != null) {
            MenuUI.ins().panel_Actor.Display(ActorUI.DisplayOption.All);
            MenuUI.ins().OpenedPanel = PanelUI.Map;
            MenuUI.ins().OpenPanel(PanelUI.Town, 0);
        }
    }
}
