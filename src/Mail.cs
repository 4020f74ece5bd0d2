/*
 * Holds the mailbox's data model and the panel that lists mails. Each Mail is built either from a
 * server mail record or from a returned-match log entry, and its type decides which tab shows it.
 * MailBoxUI keeps every received mail in myMailList. It filters that list by the selected tab into
 * currentMails and spawns one pooled MailObject row per mail that has not expired. Rows and the
 * detail panel set openMail before calling back into DeleteMail or OpenDetail, so openMail always
 * names the mail being acted on.
 */
using DG.Tweening;
using Sfs2X.Entities.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using PathologicalGames;
using TMPro;
using UnityEngine.EventSystems;

public class Mail
{
    public long mailId;
    public int senderUserNum;
    public MailObject mailObject;
    /// <summary>
    /// Rows show the new-mail marker only when this is 0; social mails are given 1 so they never
    /// show it.
    /// </summary>
    public byte state;
    public string title;               //메일 제목   
    public string content;             //메일 본문
    public PresentType itemType;             //첨부된 아이템 종류
    public string itemId;              //첨부된 아이템의 ID  (itemType=0일 경우 없음)
    public int amount;                 //첨부된 item의 수량
    public long lSend;                 //메일 발송 날짜
    public DateTime sendTime;          //메일 발송 날짜
    public long lEnd;                  //메일 사용기한
    public DateTime endTime;           //메일 사용기한
    /// <summary>
    /// Stays System unless the server record carries an attachment (Reward) or the social
    /// constructor sets Social.
    /// </summary>
    public MailBoxUI.MailType mailType = MailBoxUI.MailType.System;

    #region 이하 추가된 변수들
    public int winCount;
    public int loseCount;
    public bool isWin;

    public ItemType type;
    public string iconId;
    public Sprite iconSprite;
    #endregion

    public Mail() { }

    /// <summary>
    /// Reads the server's short keys. Colour markup in title and content is rewritten in place, and
    /// a failed rewrite is only logged. The attachment type then picks the icon: chest, avatar and
    /// skill look up their table row, while gold, ruby, energy and bonus use fixed sprites. ITEM,
    /// EMOTICONS, SKILLS_EXP and NONE leave iconSprite null.
    /// </summary>
    public Mail(MailBoxUI.MailType mailType, ISFSObject mail)
    {
        mailId = mail.GetLong("m");
        state = mail.GetByte("ms");
        title = Util.GetStringFromSFSObject(mail, "t");
        content = Util.GetStringFromSFSObject(mail, "c");
        itemType = (PresentType)mail.GetByte("it");
        itemId = mail.GetUtfString("ii");
        amount = mail.GetInt("ia");
        lSend = mail.GetLong("s");
        sendTime = Util.ConvertToDateTime(lSend);
        lEnd = mail.GetLong("e");
        endTime = Util.ConvertToDateTime(lEnd);

        if (!Localization.ins().SetColor(ref title)) //메일 타이틀
            Debug.LogError("Mail Title Change Error, Mail ID = " + mailId);

        if (!Localization.ins().SetColor(ref content)) //메일 내용
            Debug.LogError("Mail Content Change Error, Mail ID = " + mailId);



        // Any attachment moves the mail to the Reward tab, whatever it is.
        if (itemType != PresentType.NONE)
            this.mailType = MailBoxUI.MailType.Reward;

        senderUserNum = mail.GetInt("d");
        string senderName = Util.GetStringFromSFSObject(mail, "ds");

        Debug.Log("title " + title + ", itemType " + itemType + ", itemId " + itemId + ", endTime" + endTime);

        switch (itemType)
        {
            case PresentType.NONE:
                break;

            case PresentType.CHEST:
                // A null row raises a warning box and leaves type, iconId and iconSprite unset. A
                // row that lacks "icon_id_close" or "package" throws, and so does a non-numeric
                // "package".
                Dictionary<string, string> chest = TableManager.ins().get_Chest_Reward(itemId);
                if (chest != null)
                {
                    type = ItemType.None;
                    iconId = chest["icon_id_close"];
                    iconSprite = SpriteManager.ins().LoadChestPackage(iconId, int.Parse(chest["package"]), SpriteManager.ChestState.Close);
                }
                else
                {
                    WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_ChestData_Error, WarningUI.ButtonsOption.OkOnly);
                }
                break;

            case PresentType.AVATAR:
                Dictionary<string, string> avatar = TableManager.ins().get_Avatar_Data(itemId);
                if (avatar != null)
                {
                    // Enum.Parse throws if the table's "type" text is not an ItemType name.
                    type = (ItemType)Enum.Parse(typeof(ItemType), avatar["type"]);
                    iconId = avatar["icon_id"];
                    iconSprite = SpriteManager.ins().LoadAvatarIcon(iconId, type);
                }
                else
                {
                    WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_ItemData_Error, WarningUI.ButtonsOption.OkOnly);
                }
                break;

            case PresentType.ITEM:
                break;

            case PresentType.EMOTICONS:
                break;

            case PresentType.GOLD:
                type = ItemType.None;
                iconSprite = SpriteManager.ins().LoadGoldIcon("gold_mall_00");
                break;

            case PresentType.ENERGY:
                type = ItemType.None;
                iconSprite = RewardTooltip.ins().Img_RiceBall;
                break;

            case PresentType.BONUS:
                type = ItemType.None;
                iconSprite = RewardTooltip.ins().Img_Bonus;
                break;

            case PresentType.RUBY:
                type = ItemType.None;
                iconSprite = SpriteManager.ins().LoadGemIcon("ruby_mall_00");
                break;

            case PresentType.SKILL:
                Dictionary<string, string> skill = TableManager.ins().get_Skill_Data(itemId);
                if (skill != null)
                {
                    type = (ItemType)Enum.Parse(typeof(ItemType), skill["type"]);
                    iconId = skill["icon"];
                    iconSprite = SpriteManager.ins().LoadSkillIcon(iconId, type);
                }
                else
                {
                    WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_ItemData_Error, WarningUI.ButtonsOption.OkOnly);
                }
                break;
            case PresentType.SKILLS_EXP:
                break;
        }
    }

    /// <summary>
    /// Builds a Social mail from a returned-match log entry. It expires 7 days after the entry's
    /// timestamp, so an entry stamped 10:00 on the 1st stays live until 10:00 on the 8th. It has no
    /// mailId or attachment.
    /// </summary>
    public Mail(int iUserNum, ISFSObject pvfData)
    {
        this.mailType = MailBoxUI.MailType.Social;
        this.senderUserNum = iUserNum;

        this.winCount = pvfData.GetInt("w");
        this.loseCount = pvfData.GetInt("l");
        this.state = 1;

        string senderName = Util.GetStringFromSFSObject(pvfData, "m");
        this.title = Localization.ins().Get_Text("pvfreturn_title", senderName);
        // A true "d" flag means a loss for this player.
        this.isWin = !pvfData.GetBool("d");

        long timestamp = pvfData.GetLong("t");
        this.endTime = Util.ConvertToDateTime(timestamp).AddDays(7);
        // The key is joined without a separator, giving "pvfreturn_wincontent" or
        // "pvfreturn_losecontent". A second line then adds the win and loss counts and the match
        // time as MM/dd HH:mm.
        this.content = Localization.ins().Get_Text("pvfreturn_" + (this.isWin ? "win" : "lose") + "content")
            + "\n" + Localization.ins().Get_Text("pvfresult", this.winCount.ToString(), this.loseCount.ToString(), Util.ConvertToDateTime(timestamp).ToString("MM/dd HH:mm"));
    }
}

public class MailBoxUI : MonoBehaviour
{
    public Transform tabContainer;
    public Transform content;
    public CustomerMailUI panel_CustomerMail;
    public GameObject mailPrefab;
    public GameObject btn_AllProcess;
    public Sprite[] img_Tab;
    public Sprite[] sprite_MailBoard;
    [HideInInspector]  public MailType mailTab;
    public MailObject openMail;
    public MailDetail panel_Detail;

    /// <summary>
    /// The ordinals double as child indexes in tabContainer, so the tab children must stay in this
    /// order.
    /// </summary>
    public enum MailType
    {
        Reward,
        System,
        Training,
        Social,
    }

    List<Mail> myMailList = new List<Mail>();
    List<Mail> currentMails = new List<Mail>();

    private MailObject mailObject;

    /// <summary>
    /// Clears every stored mail, so each reopening starts empty and refills from fresh server
    /// requests.
    /// </summary>
    private void OnDisable()
    {
        MenuUI.ins().panel_Town.gameObject.SetActive(true);
        ResetMailBox();
    }

    public void OnEnable()
    {
        // Forced so the Reward tab is restyled and reloaded even when mailTab already equals
        // Reward.
        ChangeTab(MailType.Reward,true);

        MenuUI.ins().panel_Town.gameObject.SetActive(false);
        MailProtocol.GetIns().getUserMails();

        // 소셜 메일을 받기 위하여 리턴 매치 확인 요청.
        MailProtocol.GetIns().getPVFLog();

        // 새 메일을 확인하였으므로 false.
        PlayerManager.ins().IsHaveNewMail = false;

        MenuUI.ins().panel_Town.HaveNewSomething(TownUI.UnderTab.Mail, false);
    }

    [EnumAction(typeof(MailType))]
    public void ChangeTab(int Index)
    {
        ChangeTab((MailType)Index);
    }
    /// <summary>
    /// Deselects the old tab and enlarges and highlights the new one, then reloads the list. With
    /// isForced and the same tab, the shrink is skipped, and the sprite is reset and set back to
    /// selected.
    /// </summary>
    public void ChangeTab(MailType Tab, bool isForced = false)
    {
        if (mailTab != Tab || isForced)
        {
            if (mailTab != Tab)
                tabContainer.GetChild((int)mailTab).GetComponent<RectTransform>().DOSizeDelta(new Vector2(150f, 75f), 0.25f);
            tabContainer.GetChild((int)mailTab).GetComponent<Image>().sprite = img_Tab[0];
            mailTab = Tab;
            tabContainer.GetChild((int)mailTab).GetComponent<RectTransform>().DOSizeDelta(new Vector2(200f, 85), 0.25f);
            tabContainer.GetChild((int)mailTab).GetComponent<Image>().sprite = img_Tab[1];
            // The bulk button appears only on System and Social. Its colour and label choose
            // receive for Reward and delete for the rest.
            btn_AllProcess.SetActive(mailTab == MailType.System || mailTab == MailType.Social);
            btn_AllProcess.GetComponent<Image>().color = (mailTab == MailType.Reward ? new Color(0f, 0.625f, 1f) : Color.red);
            btn_AllProcess.transform.Find("Text").GetComponent<Text>().text = Localization.ins().Get_Text("mailall" + (mailTab == MailType.Reward ? "receive" : "delete"));
            LoadMails();
        }
    }

    public void OpenCustomerMail()
    {
        panel_CustomerMail.gameObject.SetActive(true);
    }

    public void ReciveMail(Mail mail)
    {
        myMailList.Add(mail);
    }

    /// <summary>
    /// Returns every pooled row, then rebuilds the rows for the current tab, sorted latest expiry
    /// first. Expired mails stay in myMailList but get no row.
    /// </summary>
    public void LoadMails()
    {
        PoolManager.Pools["Mail"].DespawnAll();
        currentMails = myMailList.Where(mail => mail.mailType == mailTab).OrderByDescending(mail => mail.endTime).ToList();
        for(int i = 0; i < currentMails.Count; i++)
        {
            if(isMailLive(currentMails[i]))
            {
                MailObject mailObj = PoolManager.Pools["Mail"].Spawn(mailPrefab, content).GetComponent<MailObject>();
                mailObj.LoadContent(currentMails[i]);
                // Uses the mail's position in the sorted list, which also counts expired mails
                // that got no row.
                mailObj.transform.SetSiblingIndex(i);
            }
        }

        // Set by a Social row's revenge button, which saves the scroll offset first. The list
        // scrolls back to that offset, and the flag and height are cleared so later reloads don't
        // scroll.
        if (OptionSetting.ins().needToLoadMail)
        {
            content.GetComponent<RectTransform>().DOAnchorPos3D(new Vector3(0f, OptionSetting.ins().objectHeight), 0.5f);
            OptionSetting.ins().needToLoadMail = false;
            OptionSetting.ins().objectHeight = 0f;
        }
    }

    public void ReloadMails()
    {
        ResetMailBox();

        MailProtocol.GetIns().getUserMails();
        MailProtocol.GetIns().getPVFLog();
    }

    public void OpenDetail()
    {
        panel_Detail.Show(openMail);
    }

    /// <summary>
    /// Needs openMail to be set first. Removes the mail and despawns only its row, with no reload.
    /// </summary>
    public void DeleteMail()
    {
        myMailList.Remove(openMail.mail);
        PoolManager.Pools["Mail"].Despawn(openMail.transform);
    }

    public void DeleteTabMails()
    {
        myMailList.RemoveAll(mail => mail.mailType == mailTab);
        LoadMails();
    }

    /// <summary>
    /// 메일 전체 수령, 혹은 삭제
    /// </summary>
    public void MailAllProcessing()
    {
        switch (mailTab)
        {
            case MailType.Reward:
                MailProtocol.GetIns().getMailPresent(-1);
                break;
            case MailType.System:
                MailProtocol.GetIns().getMailPresent(-2);
                break;
            case MailType.Training:
                return;
            case MailType.Social:
                MailProtocol.GetIns().deletePVFLog(-1);
                break;
        }
    }

    public void ResetMailBox()
    {
        myMailList.Clear();
        PoolManager.Pools["Mail"].DespawnAll();
    }

    /// <summary>
    /// Does nothing while content holds exactly one child. Otherwise it sends -1 on the Reward tab
    /// and -2 on any other tab.
    /// </summary>
    public void GetAllItems()
    {
        if (content.childCount == 1)
            return;

        MailProtocol.GetIns().getMailPresent(mailTab == MailType.Reward ? -1 : -2);
    }

    /// <summary>
    /// A mail whose end time equals the current system time still counts as live.
    /// </summary>
    private bool isMailLive(Mail _mail)
    {
        return _mail.endTime >= MimicSysTime.ins().GetSysDate();
    }

    public void ClosePanel()
    {
        MenuUI.ins().OpenedPanel = PanelUI.Mail;
        MenuUI.ins().OpenPanel(PanelUI.Town);
    }
}
