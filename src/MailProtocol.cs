/*
 * Handles mail, mail attachments, customer reports and PVF log server commands. Public methods
 * send a request command along with its expected response command; onResponse looks the response
 * up in brd and dispatches to the matching handler. Handlers update the mail box panel,
 * ClientSaveDataManager or WarningUI, and attachments are granted through UserProtocol.
 * deletePVFLog stores the id it deletes so the response handler can choose between removing one
 * mail and clearing the tab.
 */
using UnityEngine;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

/// <summary>
/// Mail Protocol
/// </summary>
public class MailProtocol : BaseProtocol 
{
	/// <summary>
	/// Set by create; GetIns returns null before that.
	/// </summary>
	private static MailProtocol pIns = null;
	
	public MailProtocol(ProtocolManager pm) : base(pm) { }
	
	public static void create(ProtocolManager pm)
	{
		pIns = new MailProtocol(pm);
	}
	
	public static MailProtocol GetIns()
	{
		return pIns;
	}
	
	/// <summary>
	/// Maps each response command to the case number that onResponse switches on; the capacity of 7
	/// equals the entry count.
	/// </summary>
	private static readonly Dictionary<string, int> brd = new Dictionary<string, int>(7)
    {
        {"gumz2c", 0},
        {"gmpz2c", 1},
        {"wmpz2c", 2},
        {"chmz2c", 3},
        {"cdz2c", 4},
        {"gplz2c", 5},
        {"dplz2c", 6},
    };

    public override bool onResponse(string cmd, Result rs, ISFSObject resp)
	{
		int action;
        // A null command, or one missing from brd, returns false without dispatching.
        if (cmd != null && brd.TryGetValue(cmd, out action))
        {
            switch (action)
            {
                case 0: onGetUserMails(rs, resp); break;
                case 1: onGetMailPresent(rs, resp); break;
                case 2: onWriteMail(rs, resp); break;
                case 3: onCheckHaveNewMail(rs, resp); break;
                case 4: onContactDeveloper(rs, resp); break;
                case 5: onGetPVFLog(rs,resp);break;
                case 6: onDeletePVFLog(rs,resp);break;
                default: return false;
            }
            return true;
        }
        return false;
	}
	
	public void getUserMails()
	{
		send("gumc2z",
             "gumz2c", 
             SFSObject.NewInstance()
             );
	}
	
	protected void onGetUserMails(Result rs, ISFSObject resp)
	{
		if (rs != Result.OK) 
        {
            return;
        }
        // The panel is reset before the "e"/"a" entries are added as system mails, and LoadMails
        // runs once after all of them are received.
        MenuUI.ins().panelMailBox.ResetMailBox();
        ISFSObject ps = resp.GetSFSObject("e");
        ISFSArray sfsArr = ps.GetSFSArray("a");
        for (int i = 0; i < sfsArr.Size(); i++)
        {
            ISFSObject mailObj = sfsArr.GetSFSObject(i);
            Mail newMail = new  Mail(MailBoxUI.MailType.System, mailObj);
            MenuUI.ins().panelMailBox.ReciveMail(newMail);
        }
        MenuUI.ins().panelMailBox.LoadMails();
    }
	
	//****取得郵件 附加物***
	
	public void getMailPresent(long mailId)
	{
		ISFSObject obj = SFSObject.NewInstance();
		obj.PutLong("i", mailId);
		send("gmpc2z",
             "gmpz2c", 
             obj
             );
	}
	public void onGetMailPresent(Result rs, ISFSObject resp)
	{
		Debug.Log("onGetMailPresent : " + rs);
		switch(rs)
		{
		case Result.MAIL_NOT_HAVE_ITEM :
			WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_MailNotItem, WarningUI.ButtonsOption.OkOnly);
			break;
			
		case Result.NOT_HAVE_THIS_MAIL :
			WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_NoMail, WarningUI.ButtonsOption.OkOnly);
			break;

		case Result.SYSTEM_ERROR :
            WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_System_Error, WarningUI.ButtonsOption.OkOnly);
			break;
			
		case Result.OK :
			// The returned mail id selects the mode. -1 grants every present in the "ps" array and
			// clears the current tab; -2 clears the tab with no presents; any other id grants one
			// present from "t"/"p" and removes a single mail.
			long tmpMailId = resp.GetLong("i");
			if (tmpMailId == -1L)
			{
				// Without a "ps" key, the -1 case grants nothing and leaves the tab's mails in
				// place.
				if (resp.ContainsKey("ps"))
				{
					ISFSArray data = resp.GetSFSArray("ps");
					for (int i = 0; i < data.Size(); i++)
					{
						ISFSObject present = data.GetSFSObject(i);
						PresentType present_type = (PresentType)present.GetByte("t");
						ISFSObject present_data = present.GetSFSObject("p");
						UserProtocol.GetIns().onGetPresentData(present_type, present_data);
					}
                    MenuUI.ins().panelMailBox.DeleteTabMails();
                }
			}
			else if (tmpMailId == -2L)
			{
                MenuUI.ins().panelMailBox.DeleteTabMails();
            }
            else
			{
				PresentType present_type = (PresentType)resp.GetByte("t");
				ISFSObject present_data = resp.GetSFSObject("p");
				UserProtocol.GetIns().onGetPresentData(present_type, present_data);
                MenuUI.ins().panelMailBox.DeleteMail();
            }
			break;
		default :
			WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_System_Error, WarningUI.ButtonsOption.OkOnly);
			break;
		}
	}
	
	// ***** 發送郵件
	
	public void writeMailToUser(int targetUserNum,string title,string content)
	{
		
		ISFSObject obj = SFSObject.NewInstance();
		obj.PutInt("u", targetUserNum);
		// Title and content go through Util.PutStringToSFObject rather than a direct put, as does
		// the contact content below.
		Util.PutStringToSFObject(obj, "t", title);
		Util.PutStringToSFObject(obj, "c", content);
        send("wmpc2z",
             "wmpz2c", 
		     obj
             );
	}
	
	protected void onWriteMail(Result rs, ISFSObject resp)
	{
		// All results, CAN_NOT_SEND_SELF included, take no action.
		switch(rs)
		{
            case Result.OK :
			
			break;
			
            case Result.CAN_NOT_SEND_SELF :

			break;
    		
            default :
			break;
		}
	}
	
	// **** Check have new mail
	
	public void checkHaveNewMail()
	{
		send("chmc2z",
             "chmz2c", 
             SFSObject.NewInstance()
             );
	}
	
	protected void onCheckHaveNewMail(Result rs, ISFSObject resp)
	{
		if (rs != Result.OK) 
        {
            return;
        }
		
		bool got_new_mail = resp.GetBool("c");
		// The flag sets the town panel's new-item state for its Mail tab.
		MenuUI.ins().panel_Town.HaveNewSomething(TownUI.UnderTab.Mail, got_new_mail);
	}

	// ************* Contact developer 回報系統
	public void contactDeveloper(int type, string content)
	{
		ISFSObject obj = SFSObject.NewInstance();
		obj.PutInt("t", type);
		Util.PutStringToSFObject(obj, "c", content);
		send("cdc2z",
             "cdz2c", 
             obj
             );
	}
	
	protected void onContactDeveloper(Result rs, ISFSObject resp)
	{
		switch(rs)
		{
		case Result.OK:
			// On success, a localized thanks box shows, then the customer mail form is reset and
			// hidden.
			Debug.Log("Send mail success.");
			WarningUI.Ins().BoxWarningMessage(Localization.ins().Get_Text("thanksforthesubmit"), WarningUI.ButtonsOption.OkOnly);
			MenuUI.ins().panelMailBox.panel_CustomerMail.Reset();
			MenuUI.ins().panelMailBox.panel_CustomerMail.gameObject.SetActive(false);
			break;
			
		default:
			break;
		}
	}

	public void getPVFLog()
	{
		send("gplc2z",
		     "gplz2c", 
		     SFSObject.NewInstance()
		     );
	}

	protected void onGetPVFLog(Result rs, ISFSObject resp)
	{
		Debug.Log ("On Get PVF Log, Result = " + rs);
		if (rs != Result.OK) 
        {
            return;
        }
		
		// Each element of the inner "d" array is itself an array: index 0 holds a user number and
		// index 1 the object a Mail is built from.
		ISFSObject obj = resp.GetSFSObject("d");
		ISFSArray userNumArr = obj.GetSFSArray("d");
        ClientSaveDataManager save = ClientSaveDataManager.getIns();
        // Saved PVF data is cleared first and saved once after the loop, so it holds only this
        // response's user numbers.
        save.clearPVFDatas();
        for (int i = 0; i < userNumArr.Size(); i++)
        {
            ISFSArray userNumSfsArr=	userNumArr.GetSFSArray(i);
            int userNum = userNumSfsArr.GetInt(0);
            save.addPVFData(userNum);
            Mail newMail = new Mail(userNum, userNumSfsArr.GetSFSObject(1) );
            MenuUI.ins().panelMailBox.ReciveMail(newMail);
        }
        MenuUI.ins().panelMailBox.LoadMails();
        save.SavePVFDatas();
    }

	/// <summary>
	/// Holds the user number of the latest delete request; -1 makes the response clear the whole
	/// tab. A second request sent before the first response arrives overwrites it.
	/// </summary>
	private int deletingPVFLog;

	public void deletePVFLog(int userNum)
	{
		deletingPVFLog = userNum;
		ISFSObject obj = SFSObject.NewInstance();
		obj.PutInt("u", userNum);
		send("dplc2z",
		     "dplz2c", 
		     obj
		     );
	}

	protected void onDeletePVFLog(Result rs, ISFSObject resp)
	{
		Debug.Log ("On Delete PVF Log, Result = " + rs);
		switch(rs)
        {
            case Result.OK:
            // Which deletion happens depends on deletingPVFLog at response time; for example,
            // deletePVFLog(-1) followed by OK clears the tab.
            if (deletingPVFLog == -1) MenuUI.ins().panelMailBox.DeleteTabMails();
            else MenuUI.ins().panelMailBox.DeleteMail();
            break;
        
            // NO_THIS_PVF_LOG is ignored, while every other failure code shows a 2.5-second
            // system-error text.
            case Result.NO_THIS_PVF_LOG:
            break;
            
            default:
            WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_System_Error, 2.5f);
            break;
        }
    }
}
