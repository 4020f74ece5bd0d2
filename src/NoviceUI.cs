/*
 * Drives the new-player tutorial as a linear state machine over LearnSteps. Start requests the
 * player's data, builds a hidden teacher model and waits for isWear before fading in and entering
 * the first step. Each later step is entered by incrementing Steps, mostly through OnGlobalClick
 * from the full-screen button and otherwise through EquipReturnMenu and OpenMap. The step decides
 * which dialog line appears, which shield, finger and button pairs are visible, and which
 * NoviceFight actions run. Fight scenes are swapped by coroutines after a fade to black, and
 * SceneToMenu ends the tutorial after either the final step or a confirmed skip.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class NoviceUI : MonoBehaviour
{
    #region Enum
    /// <summary>
    /// Declaration order is the tutorial order. Every Steps++ advances by exactly one member, and
    /// OpenShield compares numeric values, so inserting or reordering members changes the flow.
    /// </summary>
    public enum LearnSteps
    {
        None,
        Talk_1,
        Talk_2,
        DisplayGoToWearEquip,
        GoToWearEquip,
        FastEquipComplete,
        Talk_3,
        Talk_4,
        Talk_5,
        LeaveEquip,
        EquipReturnMenu,
        Talk_6,//goToWorldMap
        DisplayStage,
        Move2Point,
        MoveFinish,
        Talk_9,
        Talk_10,
        DemoFight,
        Talk_11,
        DemoStart,
        StopRageBlinking,
        StopHpBlinking,
        StopSkillADiscription,
        StopSkillBDiscription,
        Push,
        ActualFight,
        Ending,
    }
    #endregion
    #region Reference
    [Header("教學導師")]
    public Transform pos_Teacher;//導師位置
    public GameObject actorTeacher;//導師物件
    [Header("ＵＩ")]
    public GameObject panel_Town;//城鎮
    public EquipUI panel_Equip;//裝備
    public MapUI panel_Map;//地圖
    public ActorUI panel_Actor;//角色
    public NoviceFight panel_Fight;//戰場
    [Header("屏蔽")]
    public GameObject panel_Shield;//屏蔽箱
    public GameObject obj_Finger;//手指
    public GameObject panel_SkillPrompt;//技能提示
    public GameObject obj_Map;//地圖
    public GameObject obj_NamePlate;//導師名牌
    [Header("其他")]
    public Camera camera_Menu;//城鎮攝影機
    public Camera camera_Fight;//戰鬥攝影機
    public RectTransform canvas_Fight;//戰鬥畫布
    public GameObject panel_Dialog;//對話面板
    public GameObject img_DialogBoard;//文字板
    public Text txt_Dialog;//文字框
    public Button btn_Global;//全域觸發器
    public Sprite[] img_Arrow;//箭頭
    public Button btn_Skip;//略過
    #endregion
    #region Const
    /// <summary>
    /// Each array is a pair of alternatives toggled by SetButtonSwitch. Element 1 is shown and
    /// pointed at during its own step, and element 0 is shown otherwise.
    /// </summary>
    public GameObject[] btn_Equip = new GameObject[2];//穿裝備按鈕
    public GameObject[] btn_Dice = new GameObject[2];//一鍵換按鈕
    public GameObject[] btn_EquipClose = new GameObject[2];//裝備離開按鈕
    #endregion
    #region Val
    /// <summary>
    /// Polled every frame by Waiting2WearComplete; the dialog opens only after this becomes true,
    /// and this class never sets it itself.
    /// </summary>
    public bool isWear;//是否穿上裝備
    public LearnSteps Steps;//教學進度
    /// <summary>
    /// Holds the running fight-transition coroutine. ActualOperation ignores new requests while it
    /// is non-null, and each SceneToClass coroutine clears it at its end.
    /// </summary>
    Coroutine coro_Class;//當前教學
    #endregion
    #region Static
    /// <summary>
    /// Assigned in Start, so ins() returns null until this component has started.
    /// </summary>
    static NoviceUI pIns;
    public static NoviceUI ins() { return pIns; }
    #endregion
    private void Start()
    {
        //初始資料
        pIns = this;
        Debug.Log("====================== Novice UI ");
        panel_Actor.DisplayEnergy(PlayerManager.ins().EnergyNow, PlayerManager.ins().EnergyMax, 0);
        PlayerManager.ins().ClearAllData();
        UserProtocol.GetIns().getUserSkills();
        ItemProtocol.GetIns().getUserEquips();
        UserProtocol.GetIns().getUserAchievements();
        // The skip button depends on achievement progress, so DisplaySkip waits for the
        // achievement refresh that follows the request above.
        AchieveManager.ins().Achievement.OnRefresh += DisplaySkip;
        OptionSetting.ins().loadedInventory = true;
        //動作
        CreateTeacher();
        StartCoroutine(Waiting2WearComplete());
    }
    IEnumerator Waiting2WearComplete()
    {
        // Checked once per frame with no timeout.
        while (!isWear)
        {
            yield return null;
        }
        SceneTransition.ins.FadeOutClear(SceneTransition.ins.fadeCanvas);
        StartCoroutine(StartDialog());
    }
    /// <summary>
    /// 建立導師
    /// </summary>
    void CreateTeacher()
    {
        // Enemy row 10061 supplies the teacher's body prefab and four avatar parts, and the same
        // id builds the localized name key.
        Dictionary<string, string> dataArray = TableManager.ins().get_Enemy(10061);
        GameObject teacherResource = (GameObject)Resources.Load("Prefabs/Game/Actor/" + dataArray["body_id"], typeof(GameObject));
        actorTeacher = Instantiate(teacherResource, pos_Teacher, false);
        actorTeacher.transform.localScale =Vector3.one;
        obj_NamePlate.transform.Find("Text").GetComponent<Text>().text =
            Localization.ins().Get_Text("teacher") + "  "
            + Localization.ins().Get_Text("name_enemy_" + 10061);
        string[] avatars = new string[]
        {
            dataArray["hairstyle_id"],
            dataArray["face_id"],
            dataArray["stripe_id"],
            dataArray["pants_id"],
        };
        // The cast converts before adding one, so parts 0 to 3 (hair, face, stripe, pants) load as
        // ItemType values 1 to 4.
        for (int i = 0; i < avatars.Length; i++)
        {
            InventorySys.AvatarItem item = new InventorySys.AvatarItem((ItemType)i + 1, avatars[i]);
            AvatarManager.ins().LoadAvatar(actorTeacher.transform, item);
        }
        actorTeacher.GetComponent<Animator>().runtimeAnimatorController =
            (RuntimeAnimatorController)Resources.Load("Prefabs/Game/Anim/StandBy", typeof(RuntimeAnimatorController));
        // Hidden once dressed: the dressing finds the body only on an active model.
        actorTeacher.SetActive(false);
    }
    /// <summary>
    /// 導師開始說話
    /// </summary>
    IEnumerator StartDialog()
    {
        // Waits until the fade has fully cleared before the first line and the teacher appear.
        while (SceneTransition.ins.fadeCanvas.alpha != 0)
        {
            yield return null;
        }
        // Steps is still None here, so this click enters Talk_1.
        OnGlobalClick();
        btn_Global.gameObject.SetActive(true);
        actorTeacher.SetActive(true);
    }
    /// <summary>
    /// 顯示/關閉跳過按鈕 
    /// </summary>
    public void DisplaySkip()
    {
        // Unsubscribes itself first, so only the first achievement refresh after Start sets the
        // button.
        AchieveManager.ins().Achievement.OnRefresh -= DisplaySkip;
        // The button is shown only when theme 12 reports progress above zero.
        bool Toggle = AchieveManager.ins().Achievement.GetThemeStruct(12).Progress > 0;
        btn_Skip.gameObject.SetActive(Toggle);
    }
    /// <summary>
    /// 全域按鈕  ---- 手動指定教學進度
    /// </summary>
    public void OnGlobalClick()
    {
        // Steps is advanced before the switch, so each case handles the step being entered.
        // EquipReturnMenu and Talk_6 have no case here because EquipReturnMenu and OpenMap enter
        // them. A click during Talk_6 therefore lands on DisplayStage.
        Steps++;
        switch (Steps)
        {
            //腳色對話
            case LearnSteps.Talk_1:
            case LearnSteps.Talk_2:
                //對話散布
                ShowDialog();
                //關閉螢幕
                CloseShield();
                break;
            //看左下角穿裝備
            case LearnSteps.DisplayGoToWearEquip:
                //關閉全域按鈕
                btn_Global.gameObject.SetActive(false);
                //關閉對話框
                CloseDialog();
                //開啟屏蔽箱
                OpenShield();
                break;
            //快速幫我穿上裝備
            case LearnSteps.GoToWearEquip:
                //開啟裝備界面
                panel_Equip.gameObject.SetActive(true);
                //開啟屏蔽箱
                OpenShield();
                break;
            case LearnSteps.FastEquipComplete:
                //開啟全域按鈕
                btn_Global.gameObject.SetActive(true);
                //關閉(裝備)屏蔽箱
                CloseShield();
                // Re-enters immediately, so the completed equipment step flows into Talk_3 without
                // another click.
                OnGlobalClick();
                break;
            case LearnSteps.Talk_3:
            case LearnSteps.Talk_4:
            case LearnSteps.Talk_5:
                //對話散布
                ShowDialog();
                break;
            case LearnSteps.LeaveEquip:
                //關閉全域按鈕
                btn_Global.gameObject.SetActive(false);
                //開啟屏蔽箱
                OpenShield();
                //載入技能提示
                LoadSkillPrompt();
                //關閉對話板
                CloseDialog();
                break;
            // The finger is parented to the stage rect at its top-right anchor, offset 40 right
            // and 50 up, and the shield is removed.
            case LearnSteps.DisplayStage:
                //關閉全域按鈕
                btn_Global.gameObject.SetActive(false);
                //啟動屏障、手指
                obj_Finger.SetActive(true);
                //手指指向關卡一
                SetFinger(panel_Map.GetStageRect(), 1, 1, 40, 50);
                //開啟螢幕
                CloseShield();
                //關閉對話板
                CloseDialog();
                break;
            case LearnSteps.Move2Point:
                //關閉全域按鈕
                btn_Global.gameObject.SetActive(false);
                //開啟移動
                panel_Fight.SetMoveEnabled(0, true);
                //開啟提示
                panel_Fight.SetShakeRemind(true);
                //關閉對話板
                CloseDialog();
                break;
            case LearnSteps.MoveFinish:
                //開啟全域按鈕
                btn_Global.gameObject.SetActive(true);
                //關閉提示
                panel_Fight.SetShakeRemind(false);
                // Moves straight on to Talk_9 without waiting for a click.
                OnGlobalClick();
                break;
            case LearnSteps.Talk_9:
            case LearnSteps.Talk_10:
                //啟動對話框
                ShowDialog();
                break;
            // ActualOperation(1) runs SceneToClass2. If a transition is still running the call is
            // dropped, but Steps has already advanced.
            case LearnSteps.DemoFight:
                //關閉全域按鈕
                btn_Global.gameObject.SetActive(false);
                //實際操作示範戰鬥
                ActualOperation(1);
                break;
            case LearnSteps.Talk_11:
                //啟動全域按鈕
                btn_Global.gameObject.SetActive(true);
                //啟動對話框
                ShowDialog();
                break;
            case LearnSteps.DemoStart:
                //關閉全域按鈕
                btn_Global.gameObject.SetActive(false);
                //示範開始戰鬥
                panel_Fight.DemoStart();
                //關閉對話板
                CloseDialog();
                break;
            case LearnSteps.StopRageBlinking:
                //開啟全域按鈕
                btn_Global.gameObject.SetActive(true);
                //停止閃紅
                panel_Fight.StopBlinking();
                //主角受傷
                panel_Fight.VirtualHurt(0, -20, -200);
                // The local HP image blinks between its own colour and 60% of it, right after the
                // scripted damage. StopRageBlinking has no number after an underscore, so its
                // dialog line index, 13, is passed explicitly.
                panel_Fight.StartBlinking(panel_Fight.panel_HUD.localHpImage, panel_Fight.panel_HUD.localHpImage.color * 3 / 5);
                //開啟對話框
                ShowDialog(13);
                break;
            case LearnSteps.StopHpBlinking:
                //關閉全域按鈕
                btn_Global.gameObject.SetActive(false);
                //停止技能說明
                panel_Fight.PopUpTextDisable();
                //停止閃紅
                panel_Fight.StopBlinking();
                //按鈕有反應
                panel_Fight.SetAllMoveEnabled(true);
                //主角推開
                panel_Fight.PushTarget(0, 12);
                //敵方推開
                panel_Fight.PushTarget(1, 6);
                //敵方收到攻擊
                panel_Fight.control[0].anim.BeenHit();
                //關閉對話框
                CloseDialog();
                break;
            case LearnSteps.StopSkillADiscription:
                //關閉全域按鈕
                btn_Global.gameObject.SetActive(false);
                //關閉技能說明
                panel_Fight.PopUpTextDisable();
                //關閉按鈕反應
                panel_Fight.SetAllMoveEnabled(false);
                //主角推開
                panel_Fight.PushTarget(0, 4);
                //敵方推開
                panel_Fight.PushTarget(1, 11);
                //主角受到攻擊
                panel_Fight.control[1].anim.BeenHit();
                //開啟新手技能示範
                panel_Fight.ShowDemoSkill();
                //關閉對話板
                CloseDialog();
                break;
            case LearnSteps.StopSkillBDiscription:
                //關閉全域按鈕
                btn_Global.gameObject.SetActive(false);
                //開啟按鈕反應
                panel_Fight.SetAllMoveEnabled(true);
                //關閉對話板
                CloseDialog();
                break;
            // Movement passes from index 0 to index 1 before index 1 is pushed by 21.
            case LearnSteps.Push:
                //關閉全域按鈕
                btn_Global.gameObject.SetActive(false);
                //關閉主角移動
                panel_Fight.SetMoveEnabled(0, false);
                //開啟敵方移動
                panel_Fight.SetMoveEnabled(1, true);
                //敵方推開
                panel_Fight.PushTarget(1, 21);
                //關閉對話板
                CloseDialog();
                break;
            //教學練習戰鬥
            case LearnSteps.ActualFight:
                //關閉全域按鈕
                btn_Global.gameObject.SetActive(false);
                //實際操作正式戰鬥
                ActualOperation(2);
                break;
            //結束教學前往主畫面
            case LearnSteps.Ending:
                // Ending leaves for the menu through the same coroutine as a confirmed skip.
                StartCoroutine(SceneToMenu());
                break;
        }
    }
    /// <summary>
    /// 顯示對話框
    /// </summary>
    /// <param name="Index"></param>
    public void ShowDialog(int ? Index=null)
    {
        string text = "new_learn_";
        if (!Index.HasValue)
        {
            // The key number is 10000 plus the digits after the first underscore of the step name,
            // so Talk_3 gives new_learn_10003. A name without an underscore is parsed whole, which
            // int.Parse rejects, so such steps must pass Index.
            text += (10000 + int.Parse(Steps.ToString().Substring(Steps.ToString().IndexOf("_") + 1)));
        }
        else
        {
            text += (10000 + Index.Value);
        }
        panel_Dialog.SetActive(true);
        // Showing a line also shows the teacher model and name plate; CloseDialog hides all three
        // together.
        actorTeacher.SetActive(true);
        txt_Dialog.text = Localization.ins().Get_Text(text);
        obj_NamePlate.SetActive(true);
    }
    /// <summary>
    /// 關閉對話框
    /// </summary>
    public void CloseDialog()
    {
        panel_Dialog.SetActive(false);
        actorTeacher.SetActive(false);
        obj_NamePlate.SetActive(false);
    }
    /// <summary>
    /// 啟動屏蔽箱
    /// </summary>
    /// <param name="z"></param>
    void OpenShield(float z = -1000)
    {
        // Every choice below reads the current Steps, so callers must advance it before calling.
        LearnSteps steps = Steps;
        panel_Shield.SetActive(true);
        // Each call resets the shield's anchored position to the origin at depth z, which is -1000
        // by default.
        panel_Shield.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, z);
        obj_Finger.SetActive(true);
        switch (steps)
        {
            case LearnSteps.DisplayGoToWearEquip:
                SetFinger(btn_Equip[1].transform,1,1,0,20);
                break;
            case LearnSteps.GoToWearEquip:
                SetFinger(btn_Dice[1].transform, 1, 1, 40, 40);
                break;
            case LearnSteps.LeaveEquip:
                SetFinger(btn_EquipClose[1].transform, 0, 0, -40, -20,1,true);
                break;
            case LearnSteps.EquipReturnMenu:
                SetFinger(obj_Map.transform, 0, 1, -50, -175,0,true);
                break;
            // For any other step the shield stays up without a finger.
            default:
                obj_Finger.SetActive(false);
                break;
        }
        // Each pair shows its element 1 only during its own step; in every other step it shows
        // element 0.
        SetButtonSwitch(btn_Equip, steps == LearnSteps.DisplayGoToWearEquip);
        SetButtonSwitch(btn_Dice, steps == LearnSteps.GoToWearEquip);
        SetButtonSwitch(btn_EquipClose, steps == LearnSteps.LeaveEquip);
        panel_SkillPrompt.SetActive(steps == LearnSteps.LeaveEquip);
        // The map object is visible for every step up to and including EquipReturnMenu and hidden
        // for every step after it.
        obj_Map.SetActive((int)steps <= (int)LearnSteps.EquipReturnMenu);
        //設置裝備撐開寬度
        if (steps == LearnSteps.DisplayGoToWearEquip)
        {
            // The content size fitter on the equip button's bar is switched on when the equipment
            // prompt first appears.
            btn_Equip[1].transform.Find("img_Bar").GetComponent<ContentSizeFitter>().enabled = true;
        }
    }
    /// <summary>
    /// 關閉屏蔽箱
    /// </summary>
    void CloseShield()
    {
        panel_Shield.SetActive(false);
    }
    /// <summary>
    /// 調整老師位置
    /// </summary>
    /// <param name="LR"></param>
    void SetTeacherPosition(byte LR = 0)
    {
        // LR 0 puts the teacher on the left, at anchor x 0.275 and turned to 160 degrees, with the
        // dialog board at 0.6. Any other LR mirrors this to 0.725, 200 degrees and 0.35.
        int Flag = LR == 0 ? -1 : 1;
        //導師模型
        pos_Teacher.GetComponent<RectTransform>().anchorMin = new Vector2(.5f + Flag * .225f, 0);
        pos_Teacher.GetComponent<RectTransform>().anchorMax = new Vector2(.5f + Flag * .225f, 0);
        pos_Teacher.GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 180 + Flag * 20, 0);
        pos_Teacher.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -100, -500);
        //對話框
        img_DialogBoard.GetComponent<RectTransform>().anchorMin = new Vector2(.475f - Flag * .125f, .225f);
        img_DialogBoard.GetComponent<RectTransform>().anchorMax = new Vector2(.475f - Flag * .125f, .225f);
        img_DialogBoard.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
    }
    /// <summary>
    /// 調整手指圖
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="anchorX"></param>
    /// <param name="anchorY"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="ArrowIndex"></param>
    /// <param name="isFlip"></param>
    void SetFinger(Transform parent, float anchorX, float anchorY, float x, float y,byte ArrowIndex=0, bool isFlip = false)
    {
        //設定手指的父物件
        obj_Finger.transform.SetParent(parent);
        //設定手指指向的圖片
        obj_Finger.transform.Find("Image").GetComponent<Image>().sprite = img_Arrow[(int)ArrowIndex];
        // Arrow 0 rotates the image to 225 degrees and the finger to 135. Any other index uses 315
        // and 45, and isFlip turns the finger 180 degrees about y.
        obj_Finger.transform.Find("Image").GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, ArrowIndex == 0 ? 225 : 315);
        //位置
        obj_Finger.GetComponent<RectTransform>().anchorMin = new Vector2(anchorX, anchorY);
        obj_Finger.GetComponent<RectTransform>().anchorMax = new Vector2(anchorX, anchorY);
        obj_Finger.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(x, y, 0);
        obj_Finger.GetComponent<RectTransform>().localEulerAngles = new Vector3(0, isFlip ? 180 : 0, ArrowIndex == 0 ? 135 : 45);
        // SetParent keeps the world transform by default, so the local scale is reset to one after
        // reparenting.
        obj_Finger.GetComponent<RectTransform>().localScale = Vector3.one;
    }
    /// <summary>
    /// 切換成指定按鈕顯示
    /// </summary>
    /// <param name="Obj"></param>
    /// <param name="isOpen"></param>
    void SetButtonSwitch(GameObject[] Obj,bool isOpen=true)
    {
        // isOpen true hides element 0 and shows element 1; false does the reverse.
        byte Flag = (byte)(isOpen ? 0 : 1);
        Obj[Flag].SetActive(false);
        Obj[1 - Flag].SetActive(true);
    }
    /// <summary>
    /// 裝飾技能提示
    /// </summary>
    void LoadSkillPrompt()
    {
        for (int i = 0; i < panel_SkillPrompt.transform.childCount; i++)
        {
            // Child i is filled from equipped skill i, so there must be at least as many equipped
            // skills as prompt children.
            InventorySys.SkillItem item = PlayerManager.ins().GetCurrentEquipSkills()[i];
            panel_SkillPrompt.transform.GetChild(i).Find("img_Icon").GetComponent<Image>().sprite = SpriteManager.ins().LoadSkillIcon(item.iconId,item.type);
            panel_SkillPrompt.transform.GetChild(i).Find("Text").GetComponent<Text>().text = Localization.ins().Get_Text("new_learn_" + item.type);
            // Types a, b and p each get their own text colour; other types keep the colour the
            // text already has.
            switch (item.type)
            {
                case ItemType.a:
                    panel_SkillPrompt.transform.GetChild(i).Find("Text").GetComponent<Text>().color = new Color(0, .25f, .5f);
                    break;
                case ItemType.b:
                    panel_SkillPrompt.transform.GetChild(i).Find("Text").GetComponent<Text>().color = new Color(.25f, 0, 0);
                    break;
                case ItemType.p:
                    panel_SkillPrompt.transform.GetChild(i).Find("Text").GetComponent<Text>().color = new Color(0, .25f, 0);
                    break;
            }
        }
    }
    #region Selective
    /// <summary>
    /// 跳過新手教學
    /// </summary>
    public void Skip()
    {
        WarningUI.Ins().BoxWarningMessage(Localization.ins().Get_Text("warn_rusureleavenovice"), WarningUI.ButtonsOption.OkCancel);
        // The skip happens only through ConfirmSkip, which runs when the warning box is confirmed.
        WarningUI.Ins().OnClickConfirm += ConfirmSkip;
    }
    void ConfirmSkip()
    {
        StartCoroutine(SceneToMenu());
    }
    /// <summary>
    /// 一鍵換技能
    /// </summary>
    public void FastEquipSkill()
    {
        var skills = PlayerManager.ins().skills;
        string[] arr = new string[5];
        for (int i = 0; i < arr.Length; i++)
        {
            // All five slots default to "0". Only the first three are searched, each taking the
            // skill of type 101 + i with the lowest id, so slot 0 takes type 101 and slot 2 takes
            // type 103.
            arr[i] = "0";
            if (i < 3)
            {
                var searchedSkills = skills.Where(skill => (int)skill.type == 101 + i).OrderBy(skill => skill.id).ToList();
                if (searchedSkills.Count > 0)
                    arr[i] = searchedSkills[0].id;
            }
        }
        panel_Equip.SetRandomSkill(arr);
        // The same set goes to the equip panel and to the server for the current skill group.
        SkillProtocol.GetIns().changeSkillsBySet(PlayerManager.ins().SkillGroupIndex, arr);
    }
    /// <summary>
    /// 快速離開裝備界面
    /// </summary>
    public void EquipReturnMenu()
    {
        // Moves one step on; from LeaveEquip this lands on EquipReturnMenu, which OpenShield then
        // uses to point the finger at the map.
        Steps++;
        //落版地圖置上
        obj_Map.transform.SetParent(panel_Shield.transform);
        // The map is moved under the shield as its first child, so it is drawn before the shield's
        // other children.
        obj_Map.transform.SetSiblingIndex(0);
        //關閉裝備界面
        panel_Equip.gameObject.SetActive(false);
        //打開螢幕
        OpenShield();
    }
    /// <summary>
    /// 切換地圖畫面(直接跳到關卡畫面)
    /// </summary>
    public void OpenMap()
    {
        // Acts only in EquipReturnMenu. The advance lands on Talk_6, whose line ShowDialog shows
        // as new_learn_10006.
        if (Steps == LearnSteps.EquipReturnMenu)
        {
            Steps++;
            btn_Global.gameObject.SetActive(true);
            actorTeacher.SetActive(true);
            panel_Map.SetMapType((byte)MapUI.FogType.Stage);
            panel_Town.SetActive(false);
            panel_Map.gameObject.SetActive(true);
            panel_Actor.gameObject.SetActive(false);
            ShowDialog();
            CloseShield();
        }
    }
    /// <summary>
    /// 打開敵人列表
    /// </summary>
    public void OpenEnemyList()
    {
        obj_Finger.SetActive(true);
        SetFinger(panel_Map.GetEnemyListRect(), 1, 1, -200, 50);
    }
    /// <summary>
    /// 打開敵人資料
    /// </summary>
    public void OpenEnemyData()
    {
        obj_Finger.SetActive(true);
        SetFinger(panel_Map.GetGoRect(), 1, 1, -50, 0);
    }
    #endregion
    #region Active Opertion
    /// <summary>
    /// 攻防戰鬥(移動->攻防->實戰)
    /// </summary>
    /// <param name="Index"></param>
    public void ActualOperation(int Index)
    {
        // A request is dropped while another transition is still running, and indexes other than 0
        // to 2 do nothing.
        if (coro_Class == null)
        {
            switch (Index)
            {
                case 0:
                    coro_Class = StartCoroutine(SceneToClass1());
                    break;
                case 1:
                    coro_Class = StartCoroutine(SceneToClass2());
                    break;
                case 2:
                    coro_Class = StartCoroutine(SceneToClass3());
                    break;
            }
        }
    }
    IEnumerator SceneToClass1()
    {
        btn_Skip.gameObject.SetActive(false);
        obj_Finger.SetActive(false);
        OptionSetting.ins().battleState = BattleState.Novice;
        SceneTransition.ins.FadeInBlack();
        // Panels are swapped only one second after the fade to black starts.
        yield return new WaitForSeconds(1);
        camera_Menu.gameObject.SetActive(false);
        panel_Map.gameObject.SetActive(false);
        panel_Fight.gameObject.SetActive(true);
        panel_Fight.Init();
        panel_Fight.Init_Move2Point();
        coro_Class = null;
    }
    IEnumerator SceneToClass2()
    {
        CloseDialog();
        SceneTransition.ins.FadeInBlack();
        yield return new WaitForSeconds(1);
        // Class2 and Class3 reuse the fight panel that is already open, replacing only its actors
        // before loading the demo or the full fight.
        panel_Fight.DestroyActor();
        panel_Fight.Init_Demo();
        coro_Class = null;
    }
    IEnumerator SceneToClass3()
    {
        CloseDialog();
        SceneTransition.ins.FadeInBlack();
        yield return new WaitForSeconds(1);
        panel_Fight.DestroyActor();
        panel_Fight.Init_Fight();
        coro_Class = null;
    }
    #endregion
    IEnumerator SceneToMenu()
    {
        btn_Skip.gameObject.SetActive(false);
        CloseDialog();
        SceneTransition.ins.FadeInBlack();
        yield return new WaitForSeconds(1);
        // Hands over to the menu with battle state PVE.
        OptionSetting.ins().LoadMenu(false, BattleState.PVE);
    }
}
