using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
/// <summary>
/// 系統警示訊息
/// </summary>
public class WarningUI : MonoBehaviour
{
    /// <summary>
    /// Each member's name, lowercased, is the lookup key for its localized text, so renaming a
    /// member changes the key it looks up.
    /// </summary>
    public enum WarningOption
    {
        /// <summary>
        /// 獲致獎勵
        /// </summary>
        Warn_FanChest_Receive,

        /// <summary>
        /// 請選擇寶箱
        /// </summary>
        Warn_ChestSelect_Error,

        /// <summary>
        /// 代幣不足
        /// </summary>
        Warn_FanLack,

        /// <summary>
        /// 正在解開寶箱
        /// </summary>
        Warn_TimeChest_Making,

        /// <summary>
        /// 正在解開裝備
        /// </summary>
        Warn_FanChest_Making,

        /// <summary>
        /// 目前沒有解開中之装备
        /// </summary>
        Warn_No_TimeChest,

        /// <summary>
        /// 系統異常
        /// </summary>
        Warn_System_Error,

        /// <summary>
        /// 背包內容與伺服器不符
        /// </summary>
        Warn_Data_NoSame,

        /// <summary>
        /// 對手不在線上
        /// </summary>
        Warn_OpponentsOffline,

        /// <summary>
        /// 無法挑戰自己
        /// </summary>
        Warn_SelfPK,

        /// <summary>
        /// 推薦獎勵已領過
        /// </summary>
        Warn_Rcm_Complete,

        /// <summary>
        /// 已經有推薦碼
        /// </summary>
        Warn_Have_Rcm,

        /// <summary>
        /// 不能推薦自己
        /// </summary>
        Warn_RcmSelf,

        /// <summary>
        /// 推薦碼不存在
        /// </summary>
        Warn_NotFindCode,

        /// <summary>
        /// 你已經有該好友
        /// </summary>
        Warn_Fri_Inv,

        /// <summary>
        /// 未開放時間
        /// </summary>
        Warn_NotOpenYet,

        /// <summary>
        /// 未開放競技系統
        /// </summary>
        Warn_NotOpenCompetition,

        /// <summary>
        /// 不能完全複製
        /// </summary>
        Warn_Copy,

        /// <summary>
        /// 技能欄位已滿
        /// </summary>
        Warn_SkillFull,

        /// <summary>
        /// 該成就尚未完成
        /// </summary>
        Warn_Ach_NotReached,

        /// <summary>
        /// 該活動任務尚未完成
        /// </summary>
        Warn_Mission_NotReached,

        /// <summary>
        /// 該獎勵已領過
        /// </summary>
        Warn_Reward_Received,

        /// <summary>
        /// 出界判負
        /// </summary>
        Warn_OutOfBounds_Lose,

        /// <summary>
        /// 尚未装备技能
        /// </summary>
        Warn_NoEquipSkill,

        /// <summary>
        /// 輸入新的姓名
        /// </summary>
        Warn_PlzEnterNewName,

        /// <summary>
        /// 改名成功
        /// </summary>
        Warn_RenameSuccess,

        /// <summary>
        /// 目前的語系是
        /// </summary>
        Warn_YourLanguageIs,

        /// <summary>
        /// 查無此玩家
        /// </summary>
        Warn_NoThisUser,

        /// <summary>
        /// 過期免刪除信件
        /// </summary>
        Warn_MailExpired,

        /// <summary>
        /// 已發送添加好友請求
        /// </summary>
        Warn_AddFriendFail,

        /// <summary>
        /// 查無該角色
        /// </summary>
        Warn_NotFindActor,

        /// <summary>
        /// teki PvP刷新資料還要冷卻中
        /// </summary>
        Warn_PvFRefreshCD,



        /// <summary>
        /// 對手的屬性不符合
        /// </summary>
        Warn_ConditionNotReach,

        /// <summary>
        /// 檔案更新出錯
        /// </summary>
        Warn_UpdateFile_Error,

        /// <summary>
        /// 發生連線問題
        /// </summary>
        Warn_Connect_Fail,

        /// <summary>
        /// 創建名字與職業
        /// </summary>
        Warn_CreateNameAndRole,

        /// <summary>
        /// 創角錯誤
        /// </summary>
        Warn_CreateName_Error,

        /// <summary>
        /// 請下載新版App
        /// </summary>
        Warn_PleaseUpdate,

        /// <summary>
        /// 檔案錯誤，請再重新登入一次
        /// </summary>
        Warn_FileError_Again,

        /// <summary>
        /// 沒有道具
        /// </summary>
        Warn_NoItem,

        /// <summary>
        /// 使用块子
        /// </summary>
        Warn_ItemUsed,

        /// <summary>
        /// 裝備不可用
        /// </summary>
        Warn_NotUsed,

        /// <summary>
        /// 索引錯误
        /// </summary>
        Warn_IndexError,

        /// <summary>
        /// 非自己的技能
        /// </summary>
        Warn_NotSelfItem,

        /// <summary>
        /// 角色學習與装备技能，系統識別不到
        /// </summary>
        Warn_ChSkill_SysErr,

        /// <summary>
        /// 请选择一场游戏
        /// </summary>
        Warn_GSNotReady,

        /// <summary>
        /// 没有寶箱資訊
        /// </summary>
        Warn_ChestData_Error,

        /// <summary>
        /// 沒有物品信息
        /// </summary>
        Warn_ItemData_Error,

        /// <summary>
        /// 無信件
        /// </summary>
        Warn_NoMail,

        /// <summary>
        /// 該信件並無道具
        /// </summary>
        Warn_MailNotItem,

        /// <summary>
        /// 輒證交易成功
        /// </summary>
        Warn_Pay_Error,



        /// <summary>
        /// 金幣不足
        /// </summary>
        Warn_Gold_Lack,

        /// <summary>
        /// 鑽石不足
        /// </summary>
        Warn_Gem_Lack,

        /// <summary>
        /// 以售罄
        /// </summary>
        Warn_SoldOut,

        /// <summary>
        /// 此系統尚未開放銷售
        /// </summary>
        Warn_SysNotSold,

        /// <summary>
        /// 擁有該外觀
        /// </summary>
        Warn_HaveAvatar,

        /// <summary>
        /// 该产品未开售
        /// </summary>
        Warn_NotSold,

        /// <summary>
        ///  武器類型不符
        /// </summary>
        Warn_ItemType_Error,





        /// <summary>
        /// 没有装备技能
        /// </summary>
        Warn_NoSkill,

        /// <summary>
        /// 尚未學習該技能
        /// </summary>
        Warn_NoHaveSkill,

        /// <summary>
        /// 达到武器强化上限
        /// </summary>
        Warn_LvUpperLimit,

        /// <summary>
        /// 經驗值不足，無法強化
        /// </summary>
        Warn_ExpLack_LvUp,

        /// <summary>
        /// 金幣不足，無法強化
        /// </summary>
        Warn_GoldLack_LvUp,




        /// <summary>
        /// 所选的站沒有挂敵人
        /// </summary>
        Warn_NoStage,

        /// <summary>
        /// 没有敵人
        /// </summary>
        Warn_NoEnemy,

        /// <summary>
        /// 代幣不足
        /// </summary>
        Warn_Riceball_Lack,

        /// <summary>
        /// 代幣不足
        /// </summary>
        Warn_StackStar_Lack,

        /// <summary>
        /// 最小值過低
        /// </summary>
        Warn_LvTooLow,

        /// <summary>
        /// 最大值過高
        /// </summary>
        Warn_LvTooHigh,

        /// <summary>
        /// 最小值過低
        /// </summary>
        Warn_RankTooLow,

        /// <summary>
        /// 最大值過高
        /// </summary>
        Warn_RankTooHigh,

        /// <summary>
        /// 不開放時間
        /// </summary>
        Warn_NotOpenTime,

        /// <summary>
        /// 對戰資訊不符合
        /// </summary>
        Warn_BattleData_NoSame,

        /// <summary>
        /// 該帳號已經創角了
        /// </summary>
        Warn_HaveRole,

        /// <summary>
        /// 該帳號已經有該角色名稱了
        /// </summary>
        Warn_HaveName,

        /// <summary>
        /// 沒有輸入任何名稱
        /// </summary>
        Warn_NameIsEmpty,

        /// <summary>
        /// 技能不足
        /// </summary>
        Warn_SkillCount_Lack,

        /// <summary>
        /// 沒有拿到道具
        /// </summary>
        Warn_NotHave_Item,

        /// <summary>
        /// 前一關未完成
        /// </summary>
        Warn_PreStage_NotClear,

        /// <summary>
        /// 前一小關未完成
        /// </summary>
        Warn_PreEnemy_NotClear,

        /// <summary>
        /// 伺服器線路無人
        /// </summary>
        Warn_GSZoneFull,

        /// <summary>
        /// 警示連線中斷需要重登
        /// </summary>
        Warn_Disconnected,

        /// <summary>
        /// 武勛值不足
        /// </summary>
        Warn_QuestWordTooLow,

        /// <summary>
        /// 確認離開遊戲?
        /// </summary>
        Warn_QuitGame,

        /// <summary>
        /// 確認更換角色名稱?
        /// </summary>
        Warn_RUSureRename,

        /// <summary>
        /// 角色名稱未輸入
        /// </summary>
        Warn_RenameIsEmpty,

        /// <summary>
        /// 角色名稱已改過
        /// </summary>
        Warn_NameChanged,

        /// <summary>
        /// 確認離開新手指引?
        /// </summary>
        Warn_RUSureLeaveNovice,

        /// <summary>
        /// 刷新助陣次數已用盡
        /// </summary>
        Warn_RefreshTimesIsMax,

        /// <summary>
        /// 刷新助陣時間未到
        /// </summary>
        Warn_RefreshIsColddown,

        /// <summary>
        /// 需要更新補丁
        /// </summary>
        Warn_UpdatePatch,


        /// <summary>
        /// 需要输入你要说的话
        /// </summary>
        Warn_PlzEnterWhatSay
    }


    /// <summary>
    /// 按鈕的選項
    /// OkOnly 只有一個確定按鈕
    /// OkCancel 有確定和取消
    /// YesNoCancel 是否和取消
    /// </summary>
    public enum ButtonsOption
    {
        /// <summary>
        /// The numbers are compared in ShowBoxMessage to decide which buttons show, so they must
        /// stay 1, 2 and 3 in this order.
        /// </summary>
        OkOnly = 1,
        OkCancel = 2,
        YesNoCancel = 3
    }

    #region 回调方法

    /// <summary>
    /// Neither delegate takes arguments, so callers keep any state they need in the handler they
    /// subscribe.
    /// </summary>
    public delegate void handlerOnClickConfirm();

    public delegate void handlerOnClickCancel();

    #endregion

    /// <summary>
    /// Set only in Start, so Ins() returns null to any caller that runs before this component's
    /// Start, including other objects' Awake.
    /// </summary>
    private static WarningUI pIns;
    /// <summary>
    /// ok或Yes回傳
    /// </summary>
    public event handlerOnClickConfirm OnClickConfirm;

    /// <summary>
    /// Cancel或No回傳
    /// </summary>
    public event handlerOnClickCancel OnClickCancel;

    /// <summary>
    /// 單純文字警示視窗
    /// </summary>
    public Transform WarningPanel;
    public Text tx_OnlyText;

    /// <summary>
    /// 互動視窗
    /// </summary>
    public Transform WarningBox;
    public Text tx_BoxWarning;
    public TMP_Text txt_BoxWarning;

    /// <summary>
    /// 確定與取消按鈕
    /// </summary>
    public Button btn_Confirm;
    public Button btn_Cancel;
    public Button btn_Negation;

    /// <summary>
    /// 总是開啟
    /// </summary>
    private bool alwaysOn = false;

    /// <summary>
    /// 警告类型
    /// </summary>
    public WarningType warningType;

    /// <summary>
    /// 單例
    /// </summary>
    public static WarningUI Ins()
    {
        return pIns;
    }

    /// <summary>
    /// Only Confirm and Cancel get a listener here; btn_Negation has none from this script.
    /// </summary>
    void Awake()
    {
        btn_Confirm.onClick.AddListener(Confirm);
        btn_Cancel.onClick.AddListener(Cancel);
    }

    void Start()
    {
        // If more than one WarningUI starts, the last one to run Start is the one Ins() returns.
        pIns = this;
    }


    /// <summary>
    /// 字串警試訊息
    /// </summary>
    public void TextWarningMessage(string _msg, float duration = 2.5f)
    {
        tx_OnlyText.text = _msg;

        ShowTextMessage(duration);
    }

    /// <summary>
    /// 字串警試訊息
    /// </summary>
    public void TextWarningMessage(WarningOption Opt, float duration = 2.5f)
    {
        // Falls back to the raw enum name when the key has no text, so a missing entry still shows
        // something readable.
        string _msg = Localization.ins().Get_Text(Opt.ToString().ToLower());
        tx_OnlyText.text = string.IsNullOrEmpty(_msg) ? Opt.ToString() : _msg;

        ShowTextMessage(duration);
    }

    /// <summary>
    /// 啟動字串警示訊息
    /// </summary>
    void ShowTextMessage(float duration)
    {
        // Moves the panel back to zero, undoing any z offset a box message set through dis.
        WarningPanel.GetComponent<RectTransform>().localPosition = Vector3.zero;

        // Pauses a fade still running from an earlier message before the new text is shown.
        tx_OnlyText.DOPause();
        tx_OnlyText.gameObject.SetActive(true);

        // Restores full alpha, because the previous fade left it at 0 and the new text would
        // otherwise be invisible.
        tx_OnlyText.color = new Color32(255, 210, 0, 255);
        // InExpo keeps the text almost opaque for most of the duration, then drops quickly. With
        // the 2.5 s default, it is still mostly visible at about 2 s.
        tx_OnlyText.DOFade(0, duration).SetEase(Ease.InExpo).OnComplete(() =>
        {
            tx_OnlyText.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// 設置警示視窗訊息
    /// 訊息, 按鈕數量, 確認按鈕左右交換
    /// </summary>
    public void BoxWarningMessage(
        string msg,
        ButtonsOption Btn = ButtonsOption.OkOnly,
        bool isReverse = false,
        int dis = 0,
        string[] btnText = null)
    {
        // This overload always shows a box that closes when a button is clicked.
        this.alwaysOn = false;
        txt_BoxWarning.text = msg;

        ShowBoxMessage(Btn, isReverse, dis, btnText);
    }

    /// <summary>
    /// 設置警示視窗訊息
    /// 訊息, 按鈕數量, 確認按鈕左右交換
    /// </summary>
    public void BoxWarningMessage(
        WarningOption Opt,
        ButtonsOption Btn = ButtonsOption.OkOnly,
        bool isReverse = false,
        int dis = 0, bool fromRes = false,
        bool alwaysOn = false,
        string[] btnText = null)
    {
        // Stored for Reset to read; while true, clicking a button runs the handlers but keeps the
        // box open and subscribed.
        this.alwaysOn = alwaysOn;
        if (!fromRes)
        {
            // Unlike the text path, there is no fallback to the enum name here, so a missing key
            // shows whatever Get_Text returns.
            txt_BoxWarning.text = Localization.ins().Get_Text(Opt.ToString().ToLower());
        }
        else
        {
            txt_BoxWarning.text = Localization.ins().Get_ResText(Opt.ToString().ToLower());
        }

        ShowBoxMessage(Btn, isReverse, dis, btnText);
    }

    /// <summary>
    /// 啟動警示視窗訊息
    /// </summary>
    void ShowBoxMessage(ButtonsOption Btn, bool isReverse, int dis, string[] btnText = null)
    {
        // Labels are reset on every call so custom text from a previous dialog does not carry
        // over.
        btn_Confirm.transform.Find("Text").GetComponent<Text>().text = Btn == ButtonsOption.YesNoCancel ? "是" : "確定";
        btn_Negation.transform.Find("Text").GetComponent<Text>().text = "否";
        btn_Cancel.transform.Find("Text").GetComponent<Text>().text = "取消";

        // Order is confirm, cancel, negation. A longer array than three leaves the negation label
        // at its default, because only a length of exactly 3 sets it.
        if (btnText != null)
        {
            if (btnText.Length >= 1)
            {
                btn_Confirm.transform.Find("Text").GetComponent<Text>().text = btnText[0];
            }
            if (btnText.Length >= 2)
            {
                btn_Cancel.transform.Find("Text").GetComponent<Text>().text = btnText[1];
            }
            if (btnText.Length == 3)
            {
                btn_Negation.transform.Find("Text").GetComponent<Text>().text = btnText[2];
            }
        }


        // OkOnly shows confirm only, OkCancel adds cancel, and YesNoCancel shows all three.
        btn_Confirm.gameObject.SetActive((int)Btn >= 1);
        btn_Negation.gameObject.SetActive((int)Btn >= 3);
        btn_Cancel.gameObject.SetActive((int)Btn >= 2);

        // By default the order is cancel, negation, confirm, with confirm last. isReverse puts
        // confirm first and cancel last, and negation always stays in the middle.
        btn_Confirm.transform.SetSiblingIndex(isReverse ? 0 : 2);
        btn_Negation.transform.SetSiblingIndex(isReverse ? 1 : 1);
        btn_Cancel.transform.SetSiblingIndex(isReverse ? 2 : 0);

        WarningBox.gameObject.SetActive(true);

        // dis is only written to the z of the panel's local position; ShowTextMessage sets it back
        // to zero.
        WarningPanel.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, dis);

    }

    /// <summary>
    /// Sumo舊版的連結
    /// </summary>
    public void DirectToSumoInstallLink()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.sumo");
    }

    /// <summary>
    /// SumoEx新版的連結
    /// </summary>
    public void DirectToSumoEXInstallLink()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.sumoex");
    }

    /// <summary>
    /// 關閉警示視窗
    /// </summary>
    void CloseBox()
    {
        WarningBox.gameObject.SetActive(false);
    }

    /// <summary>
    /// 重置對話訊息
    /// </summary>
    public void Reset()
    {
        // Runs after every button click. Callers must subscribe again for each dialog, because the
        // handlers are dropped here.
        if (!alwaysOn)
        {
            OnClickConfirm = null; // 清除确认按钮监听器
            OnClickCancel = null; // 清除取消按钮监听器
            WarningBox.gameObject.SetActive(false);

            // Only cancel is hidden. The next ShowBoxMessage sets every button's visibility again
            // anyway.
            btn_Cancel.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Ok按鈕觸發
    /// </summary>
    public void Confirm()
    {
        // The handler runs after Reset, so a handler that opens another box keeps that box open
        // and keeps its new subscriptions.
        handlerOnClickConfirm handler = OnClickConfirm;
        Reset();
        if (handler != null)
        {
            handler(); // 執行确认事件
        }
    }

    /// <summary>
    /// Cancel按鈕觸發
    /// </summary>
    public void Cancel()
    {
        handlerOnClickCancel handler = OnClickCancel;
        Reset();
        if (handler != null)
        {
            handler();
        }
    }

    /// <summary>
    /// 播放訊息
    /// </summary>
    public void DisplayServerBroadcast()
    {
        // An empty string means nothing is queued; the message waits here until this is called.
        if (!string.IsNullOrEmpty(BroadcastMessage))
        {
            BoxWarningMessage(
                BroadcastMessage,
                ButtonsOption.OkOnly);
            BroadcastMessage = string.Empty; // 顯示後清空，避免重複顯示
        }
    }

    /// <summary>
    /// 保存服务器广播消息，用于登录完成后显示
    /// </summary>
    public string BroadcastMessage = string.Empty;
}
