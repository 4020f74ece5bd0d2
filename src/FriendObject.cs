/*
 * Fills one row of the friend list from a Friend record and the tab it sits in, then turns that
 * row's button clicks into buddy requests. LoadContent must run first, because it copies the
 * friend, tab, user number and online flag into the fields that every click handler reads. It sets
 * the texts, rank icon, rank color (parsed by CodeToColor), banner and tint. It then shows buttons
 * by passing a ButtonAssembly bit mask to ButtonAnalysis, which maps each bit to its GameObject
 * through ButtonObject. Deleting goes through a confirm dialog whose confirm event calls
 * DeleteFriend.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using static FriendUI;

public class FriendObject : MonoBehaviour
{
    /// <summary>
    /// Set by LoadContent and read by the fight, add and delete-prompt handlers.
    /// </summary>
    [HideInInspector]
    public Friend friend;
    /// <summary>
    /// Decides which request AddFriend and DeleteFriend send and which buttons LoadContent shows.
    /// </summary>
    public FriendTab tabType;
    [HideInInspector, Space]
    public int iUserNum;
    [HideInInspector]
    public bool bIsOnline;

    [Header("排行")]
    public GameObject panel_Ranking = null;
    public Image img_Pos = null;
    public TMPro.TMP_Text tx_Pos = null;

    [Header("交易")]
    public Image img_CupBoard = null;
    public Image img_SellItem = null;
    public Text txt_Price = null;
    public Image img_Currency = null;

    [Header("資訊")]
    public Text tx_ChaName = null; //顯示角色名稱
    public Text tx_ChaLevel = null; //顯示角色等級
    public Text tx_CountWin = null; //顯示勝利場次
    public Text txt_PVFWin;
    public Text txt_PVFLose;    //顯示戰敗次數

    [Header("位階＆頭像")]
    public Image img_RankBg = null;   //階級背景(顏色)
    public Image img_Rank = null;   //顯示他的練級
    public Image img_Profile = null;    //顯示他的頭像
    private string rankIconId;
    /// <summary>
    /// Tint for online players; non-special rows outside the Friend tab also always use it.
    /// </summary>
    private Color32 online = new Color32(255, 240, 125, 255);    //在線，白
    /// <summary>
    /// Tint for offline friends on the Friend tab, and the tint Reset applies.
    /// </summary>
    private Color32 offline = new Color32(210, 210, 210, 255);       //不在線，灰

    [Header("積分")]
    public GameObject panel_Score = null;     //積分面板
    public Text tx_Score = null;    //積分

    [Header("按鈕")]
    public GameObject addFriend   = null;
    public GameObject deleteFriend = null;
    public GameObject chat   = null;
    public GameObject fight = null;
    public GameObject btn_Empty = null;

    /// <summary>
    /// One bit per button, so one byte can name any set of buttons; All = 31 sets all five bits.
    /// ButtonAnalysis decodes only the powers of two from 1 to 16.
    /// </summary>
    private enum ButtonAssembly : byte
    {
        Nothing = 0,
        Add     = 1,
        Chat    = 1 << 1,
        Fight   = 1 << 2,
        Delete  = 1 << 3,
        Empty   = 1 << 4,
        All     = 31,
    }



    public void LoadContent(Friend _friend, FriendTab type)
    {
        friend = _friend;
        tabType = type;
        bIsOnline = _friend.bIsOnline;
        iUserNum = friend.iUserNum;

        img_Pos.gameObject.SetActive(type == FriendTab.Friend); //debug 暫定
        tx_Pos.gameObject.SetActive(type == FriendTab.Friend);
        if (type == FriendTab.Friend)
        {
            // iSorting indexes the position sprites, and past their end only the image is hidden.
            // For example, with three sprites iSorting 3 hides the image while tx_Pos still reads
            // "4", because the text is 1-based.
            if (_friend.iSorting < MenuUI.ins().panel_Social.sprite_Pos.Length)
                img_Pos.sprite = MenuUI.ins().panel_Social.sprite_Pos[_friend.iSorting];
            else
                img_Pos.gameObject.SetActive(false);//debug 暫定

            tx_Pos.text = (_friend.iSorting + 1).ToString();
        }

        bool search = (type == FriendTab.Friend);
        // The name's right anchor is 1 on the Friend tab and 2 elsewhere, so it spans wider on
        // tabs where the score and PVF lines are hidden.
        tx_ChaName.GetComponent<RectTransform>().anchorMax = new Vector2(search?1f:2f, 0.97f);
        tx_ChaName.text = friend.strChaName;
        tx_ChaLevel.text = "Lv." + friend.shChaLevel;
        // Cleared first so that special friends show no win count.
        tx_CountWin.text = null;
        if (!friend.isSpecial)
            tx_CountWin.text = Localization.ins().Get_Text("win",new string[] { }) + "：" + friend.iCountWin;
        // The PVF lines and the score panel appear only on the Friend tab; the flag named search
        // is true exactly there.
        txt_PVFWin.gameObject.SetActive(search);
        txt_PVFLose.gameObject.SetActive(search);
        if (search)
        {
            txt_PVFWin.text = Localization.ins().Get_Text("victory", new string[] { }) + " : " + friend.iPVFWin;
            txt_PVFLose.text = Localization.ins().Get_Text("defeat", new string[] { }) + " : " + friend.iPVFLose;
        }
        // The rank table is keyed by the rank number as a string and supplies both the icon id and
        // the background color code.
        rankIconId = TableManager.ins().get_Rank_Data(friend.iRank.ToString())["icon_id"];
        img_RankBg.color = CodeToColor(TableManager.ins().get_Rank_Data(friend.iRank.ToString())["background_color"]);
        img_Rank.sprite = SpriteManager.ins().LoadRankIcon(rankIconId);
        img_Profile.sprite = SpriteManager.ins().LoadProfileIcon(0);

        panel_Score.SetActive(search);
        tx_Score.text = friend.iScore.ToString();

        if (!friend.isSpecial)
        {
            GetComponent<Image>().sprite = MenuUI.ins().panel_Friend.sprite_NormalBanner;
            GetComponent<Image>().color = online;
            // Only the Friend tab tints by online state.
            if (tabType == FriendTab.Friend)
                GetComponent<Image>().color = friend.bIsOnline ? online : offline;
            GetComponent<UnityEngine.UI.Button>().enabled = true;
        }
        else
        {
            // Special rows get their own banner, white color and a disabled Button component.
            GetComponent<Image>().sprite = MenuUI.ins().panel_Friend.sprite_SpecialBanner;
            GetComponent<Image>().color = Color.white;
            GetComponent<UnityEngine.UI.Button>().enabled = false;
        }

        switch (tabType) {
        case FriendTab.Friend:
            ButtonAnalysis((byte)(ButtonAssembly.Fight | ButtonAssembly.Delete));
            break;
        case FriendTab.Request:
            ButtonAnalysis((byte)(ButtonAssembly.Add | ButtonAssembly.Delete));
            break;
        case FriendTab.Search:
            ButtonAnalysis((byte)(ButtonAssembly.Add));
            break;
        // Social passes no mask, so the buttons keep whatever visibility they had before.
        case FriendTab.Social:
            break;
        case FriendTab.Global:
            // Global rows offer Add only when bState is 0 and the friend isn't special; otherwise
            // Empty is shown with Fight instead of Add.
            if(_friend.bState == 0&&!_friend.isSpecial)
                ButtonAnalysis((byte)(ButtonAssembly.Fight | ButtonAssembly.Add));
            else
                ButtonAnalysis((byte)(ButtonAssembly.Fight | ButtonAssembly.Empty));
            break;
        }
    }

    //---字串轉Color---
    public static Color32 CodeToColor(string hexColor)
    {
        // Removes every '#' and reads the first six hex digits as red, green and blue with full
        // alpha; for example, "#FF8000" gives (255,128,0,255). Null, short or non-hex input throws
        // and returns black.
        try
        {
            hexColor = hexColor.Replace("#", string.Empty);
            byte[] bRGB = new byte[3];
            for (int x = 0; x < 3; x++)
                bRGB[x] = byte.Parse(hexColor.Substring(x * 2, 2), System.Globalization.NumberStyles.HexNumber);

            return new Color32(bRGB[0], bRGB[1], bRGB[2], 255);//Color
        }
        catch (Exception)
        {
            return Color.black;
        }
    }

    /// <summary>
    /// Walks from bit 16 (Empty) down to 1 (Add): a button is shown when the remainder is at least
    /// its bit, and the remainder modulo that bit then drops it. For Fight|Delete = 12, 16 is
    /// hidden, 8 is shown (4 left), 4 is shown (0 left), and 2 and 1 are hidden. All five buttons
    /// are set each call.
    /// </summary>
    private void ButtonAnalysis(int Assembly) 
    {
        for (int func = 1 << 4; func != 0; func >>= 1) 
        {
            GameObject Object = ButtonObject((ButtonAssembly)func);

            Object.SetActive(Assembly >= func);
            Assembly %= func;
        }
    }

    /// <summary>
    /// Returns null for Nothing or All; ButtonAnalysis passes only single bits, and all of them map
    /// here.
    /// </summary>
    private GameObject ButtonObject(ButtonAssembly Opt) 
    {
        switch (Opt) 
        {
        case ButtonAssembly.Add:
            return addFriend;
        case ButtonAssembly.Chat:
            return chat;
        case ButtonAssembly.Fight:
            return fight;
        case ButtonAssembly.Delete:
            return deleteFriend;
        case ButtonAssembly.Empty:
            return btn_Empty;
        }
        return null;
    }

    //----------[新增好友]---------
    // 想要增加某個 user 為好友
    public void AddFriend()
    {
        // 1. 選到這個 ugly bar...(在這個指令碼中叫作 FriendObject 的類別)
        // 2. 將案件送出，要求新增。
        MenuUI.ins().panel_Friend.SelectFriend = friend;
        // Request rows accept the pending invitation, and Search and Global rows send a new one;
        // other tabs only set SelectFriend.
        switch (tabType) {
        case FriendTab.Request:
            BuddiesProtocol.GetIns().acceptBuddy(iUserNum); //回應好友邀請
            break;
        case FriendTab.Search:
        case FriendTab.Global:
            BuddiesProtocol.GetIns().invitedBuddy(iUserNum);//送出好友邀請
            break;
        }
    }

    /// <summary>
    /// Special friends are fought as a fixed enemy by GetPVA_EnemyID, with the friend stored in
    /// OptionSetting first; other friends start a PVF match against their user number, passing
    /// isGlobal.
    /// </summary>
    public void FriendFight()
    {
        if (friend.isSpecial)
        {
            OptionSetting.ins().friendData = friend;
            BuddiesProtocol.GetIns().startPVFEnemy(friend.GetPVA_EnemyID);
        }
        else
        {
            BuddiesProtocol.GetIns().startPVFWithBuddy(friend.iUserNum, friend.isGlobal, false);
        }
    }
    //----------------------------------

    // 想要刪除某個已經在好友名單中的 user
    public void AskDeleteFriend()
    {
        // 1. 選到一個 ugly bar...
        // 2. 問你確定要刪除他嗎？
        // 2. 將案件送出，要求刪除。

        string Mes = string.Empty;
        // Only the Friend and Request tabs get prompt text; other tabs leave Mes empty.
        switch (tabType)
        {
        case FriendTab.Friend:
            // 刪除確定
          Mes = Localization.ins().Get_Text("suredelfri",new string[]{friend.strChaName});
            break;
        case FriendTab.Request:
            // 拒絕確定
          Mes =   Localization.ins().Get_Text("suredelfrirequest",new string[]{friend.strChaName});
            break;
        }
        MenuUI.ins().panel_Friend.SelectFriend = friend;
        WarningUI.Ins().BoxWarningMessage(Mes, WarningUI.ButtonsOption.OkCancel, true, 0, null);
        // On confirm, DeleteFriend uses this row's tabType and iUserNum.
        WarningUI.Ins().OnClickConfirm += new WarningUI.handlerOnClickConfirm(DeleteFriend);
    }

    public void DeleteFriend()
    {
        // The Friend tab removes the buddy and the Request tab declines the invitation; other tabs
        // send nothing.
        switch (tabType)
        {
        case FriendTab.Friend:
            // 刪除好友
            BuddiesProtocol.GetIns().deleteBuddy(iUserNum);
            break;
        case FriendTab.Request:
            // 拒絕好友請求
            BuddiesProtocol.GetIns().deniedBuddy(iUserNum);
            break;
        }

    }

    public void ShowFriendInfo()
    {
        MenuUI.ins().panel_CharInfo.ShowPanel(CharUI.friend, iUserNum);
    }

    /// <summary>
    /// Unity calls this in the editor when the component is added or reset; it hides four of the
    /// buttons, leaves btn_Empty as is, and applies the offline tint.
    /// </summary>
    private void Reset()    {
        addFriend.SetActive(false);
        deleteFriend.SetActive(false);
        chat.SetActive(false);
        fight.SetActive(false);
        GetComponent<Image>().color = offline;
    }

}
