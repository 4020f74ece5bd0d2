/*
 * Shows one mail in a detail panel and counts down its remaining time on each system-time tick. It
 * closes itself once that time runs out. Show subscribes to the tick and OnDisable unsubscribes;
 * removal works because delegates with the same target and method compare equal.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using static MailBoxUI;

public class MailDetail : MonoBehaviour {

    private MailObject openMail;
    public Text txt_Title;
    public Text txt_Content;
    public Text txt_Remaining;
    public GameObject obj_Item;
    public Image img_Item;
    public TMPro.TMP_Text txt_Amount;
    public GameObject obj_RemainingBar;
    public Text txt_Receive;
    private TimeSpan ExistTime;

    private void OnDisable()
    {
        MimicSysTime.ins().OnTimeUpdate -= new MimicSysTime.UpdateTimeHandler(ExistTimeUpdate);
    }

    public void Show(MailObject MailObj)
    {
        MimicSysTime.ins().OnTimeUpdate += new MimicSysTime.UpdateTimeHandler(ExistTimeUpdate);
        openMail = MailObj;
        Mail mail = openMail.mail;

        txt_Title.text = mail.title;
        txt_Content.text = mail.content + "\n";
        // The empty check runs after the assignment, so an empty body shows a localized "none" in
        // parentheses instead of a lone line break.
        if (string.IsNullOrEmpty(mail.content))
        {
            txt_Content.text = "(" + Localization.ins().Get_Text("none") + ")";
        }
        txt_Content.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;

        bool reward = mail.mailType == MailType.Reward;
        obj_Item.SetActive(reward);
        img_Item.sprite = mail.iconSprite;
        // The count shows only for more than one item, so a single item shows the icon alone.
        txt_Amount.gameObject.SetActive(mail.amount > 1);
        if (mail.amount > 1)
        {
            txt_Amount.text = "x" + mail.amount;
        }

        // Non-reward mails label the button delete, yet GetItem still sends getMailPresent. The
        // System and Training delete on a row sends the same request.
        txt_Receive.text = Localization.ins().Get_Text(mail.mailType == MailType.Reward ? "receive" : "delete");

        DisplayExistTime();
        gameObject.SetActive(true);
    }

    private void ExistTimeUpdate(DateTime dt)
    {
        DisplayExistTime();

        // The seconds are truncated to a whole number, so less than one second left already counts
        // as expired.
        if ((int)ExistTime.TotalSeconds <= 0)
        {
            
            WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_MailExpired, 2.5f);
            Close();
        }
    }

    /// <summary>
    /// Each unit shows once the total time reaches it. One day, two hours, three minutes and four
    /// seconds gives "01" day, "02" hour, "03" minute, "04" second. Thirty seconds shows seconds
    /// only. "#00" pads days to at least two digits.
    /// </summary>
    private void DisplayExistTime()
    {
        ExistTime = openMail.mail.endTime - MimicSysTime.ins().GetSysDate();
        // Toggled off and back on around the text change so the layout group lays the bar out
        // again.
        obj_RemainingBar.GetComponent<VerticalLayoutGroup>().enabled = false;

        string timeString = string.Empty;
        if ((int)ExistTime.TotalDays > 0)
        {
            timeString += ExistTime.Days.ToString("#00") + Localization.ins().Get_Text("day");
        }
        if ((int)ExistTime.TotalHours > 0)
        {
            timeString += ExistTime.Hours.ToString("00") + Localization.ins().Get_Text("hour");
        }
        if ((int)ExistTime.TotalMinutes > 0)
        {
            timeString += ExistTime.Minutes.ToString("00") + Localization.ins().Get_Text("minute");
        }
        if ((int)ExistTime.TotalSeconds > 0)
            timeString += ExistTime.Seconds.ToString("00") + Localization.ins().Get_Text("second");
        txt_Remaining.text = Localization.ins().Get_Text("remaintime") + " : " + timeString;

        obj_RemainingBar.GetComponent<VerticalLayoutGroup>().enabled = true;
    }

    /// <summary>
    /// Passes the mail to MailBoxUI.openMail so the mailbox can act on this mail later.
    /// </summary>
    public void GetItem()
    {
        MenuUI.ins().panelMailBox.openMail = openMail;
        MailProtocol.GetIns().getMailPresent(openMail.mail.mailId);
        Close();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
