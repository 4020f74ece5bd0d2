/*
 * One pooled row in the mail list. LoadContent binds a Mail to the row, styles it by mail type and
 * shows the remaining time. The row subscribes to the system-time tick while enabled and refreshes
 * its countdown each tick. At zero it removes itself through MailBoxUI.DeleteMail, and its buttons
 * and clicks route to receive, revenge, delete or the detail panel by mail type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MailObject : MonoBehaviour, IPointerClickHandler
{
    [HideInInspector]  public Mail mail;
    public GameObject obj_NewMail;
    public Image img_Item;
    public GameObject obj_AmountBar;
    public Text txt_Amount;
    public GameObject obj_Content;
    public Text txt_Title;
    public Text txt_Content;
    public Text txt_RemainingTime;
    public Button btn_Receive;
    public Text txt_Receive;
    public Button btn_Delete;

    private DateTime dateTime;
    /// <summary>
    /// Set by getExistTime and later read by checkMailLiveTime, so the countdown check uses the
    /// values from the last display.
    /// </summary>
    private int existDay;
    private int existHour;
    private int existMinute;
    private int existSecond;

    private void OnDisable()
    {
        MimicSysTime.ins().OnTimeUpdate -= new MimicSysTime.UpdateTimeHandler(OnTimeUpdate);
    }

    private void OnEnable()
    {
        MimicSysTime.ins().OnTimeUpdate += new MimicSysTime.UpdateTimeHandler(OnTimeUpdate);
    }

    public void LoadContent(Mail _mail)
    {
        mail = _mail;
        // Back-reference so the Mail knows which row currently shows it; pooled rows overwrite it
        // when reused.
        mail.mailObject = this;

        GetComponent<Image>().sprite = MenuUI.ins().panelMailBox.sprite_MailBoard[mail.mailType == MailBoxUI.MailType.Reward ? 1 : 0];
        obj_NewMail.SetActive(mail.state == 0);
        img_Item.gameObject.SetActive(mail.mailType == MailBoxUI.MailType.Reward);
        img_Item.sprite = mail.iconSprite;
        obj_AmountBar.SetActive(mail.amount > 1);
        txt_Amount.text = "x " + mail.amount;
        // Reward rows start their text further right (0.3 against 0.18) to leave room for the item
        // icon.
        obj_Content.GetComponent<RectTransform>().anchorMin = new Vector2(mail.mailType == MailBoxUI.MailType.Reward ? 0.3f : 0.18f, 0.37f);
        txt_RemainingTime.GetComponent<RectTransform>().anchorMin = new Vector2(mail.mailType == MailBoxUI.MailType.Reward ? 0.3f : 0.18f, 0.17f);
        txt_Title.text = mail.title;
        txt_Content.text = mail.content;

        // Both buttons are hidden first so a reused pooled row keeps none from its previous mail.
        btn_Receive.gameObject.SetActive(false);
        btn_Delete.gameObject.SetActive(false);

        switch (mail.mailType)
        {
            case MailBoxUI.MailType.Reward:
                btn_Receive.gameObject.SetActive(true);
                txt_Receive.text = Localization.ins().Get_Text("receive");
                break;
            case MailBoxUI.MailType.System:
            case MailBoxUI.MailType.Training:
                btn_Delete.gameObject.SetActive(true);
                break;
            case MailBoxUI.MailType.Social:
                btn_Receive.gameObject.SetActive(true);
                txt_Receive.text = Localization.ins().Get_Text("revenge");
                btn_Delete.gameObject.SetActive(true);
                break;
        }
        displayEndTime();
    }

    public void GetItem()
    {
        MenuUI.ins().panelMailBox.openMail = this;
        switch (mail.mailType)
        {
            case MailBoxUI.MailType.Reward:
                MailProtocol.GetIns().getMailPresent(mail.mailId);
                break;
            case MailBoxUI.MailType.System:
            case MailBoxUI.MailType.Training:
                break;
            case MailBoxUI.MailType.Social:
                // Saves the list's scroll height so LoadMails can scroll back to it after the
                // match.
                OptionSetting.ins().needToLoadMail = true;
                OptionSetting.ins().objectHeight = MenuUI.ins().panelMailBox.content.GetComponent<RectTransform>().anchoredPosition3D.y;
                BuddiesProtocol.GetIns().startPVFWithBuddy(mail.senderUserNum, true, true);
                break;
        }
    }

    /// <summary>
    /// Reward mails have no delete action here. Social mails delete the sender's match log by the
    /// sender's user number, not by mailId.
    /// </summary>
    public void DeleteMail()
    {
        MenuUI.ins().panelMailBox.openMail = this;
        switch (mail.mailType)
        {
            case MailBoxUI.MailType.Reward:
                break;
            case MailBoxUI.MailType.System:
            case MailBoxUI.MailType.Training:
                MailProtocol.GetIns().getMailPresent(mail.mailId);
                break;
            case MailBoxUI.MailType.Social:
                MailProtocol.GetIns().deletePVFLog(mail.senderUserNum);
                break;
        }
    }

    /// <summary>
    /// Picks units by size. Two days five hours ten minutes gives days and hours ("02","05"). Three
    /// hours seven minutes gives hours and minutes. Four minutes nine seconds gives minutes and
    /// seconds ("04","09"), because seconds show only when days plus hours is zero.
    /// </summary>
    string getExistTime() {
        TimeSpan ExistTime = mail.endTime - MimicSysTime.ins().GetSysDate();
        existDay = ExistTime.Days;
        existHour = ExistTime.Hours;
        existMinute = ExistTime.Minutes;
        existSecond = ExistTime.Seconds;
        string timeString = string.Empty;

        if (ExistTime.Days > 0)
        {
            timeString += existDay.ToString("#00") + Localization.ins().Get_Text("day");
        }
        if ((ExistTime.Days + ExistTime.Hours) > 0)
        {
            timeString += existHour.ToString("00") + Localization.ins().Get_Text("hour");
        }
        if (ExistTime.Days == 0)
        {
            timeString += existMinute.ToString("00") + Localization.ins().Get_Text("minute");
        }
        if ((ExistTime.Days + ExistTime.Hours) == 0)
        {
            timeString += existSecond.ToString("00") + Localization.ins().Get_Text("second");
        }
        return timeString;
    }

    void displayEndTime()
    {
        txt_RemainingTime.text = Localization.ins().Get_Text("remaintime") + " : " + getExistTime();
    }

    int checkMailLiveTime() {
        // Rebuilds total seconds from the cached parts; for example 0 days, 0 hours, 1 minute and
        // 5 seconds gives 65.
        int remainSec = ((existDay * 24 + existHour) * 60 + existMinute) * 60 + existSecond;
        return remainSec;
    }

    void OnTimeUpdate(DateTime dt)
    {
        dateTime = dt;
        displayEndTime();
        // Zero or less sets this row as openMail so MailBoxUI.DeleteMail removes this mail and
        // despawns this row.
        if (checkMailLiveTime() <= 0)
        {
            MenuUI.ins().panelMailBox.openMail = this;
            MenuUI.ins().panelMailBox.DeleteMail();
        }
            
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        switch (mail.mailType)
        {
            case MailBoxUI.MailType.Reward:
            case MailBoxUI.MailType.System:
            case MailBoxUI.MailType.Training:
                MenuUI.ins().panelMailBox.openMail = this;
                MenuUI.ins().panelMailBox.OpenDetail();
                break;
            case MailBoxUI.MailType.Social:
                // Social rows open no detail panel; their buttons are the only actions.
                return;
        }
    }
}
