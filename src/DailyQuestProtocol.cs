/*
 * Wraps the daily-quest, enemy-story, event-page and town completion-check server commands. Each
 * public method sends a request command paired with the response command it expects, and
 * onResponse routes incoming responses by that command to a matching handler. Handlers check the
 * Result, then push the parsed data into AchieveManager's DailyMission, the town panel or
 * WarningUI. create stores the one instance that GetIns returns, so create must run before any
 * GetIns caller.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

/// <summary>
/// Daily Quest Protocol
/// 
/// 先 send給server，得到 on 開頭的response，資料全在ISFSObject resp裡
/// </summary>
public class DailyQuestProtocol : BaseProtocol
{
	/// <summary>
	/// Set only by create; GetIns returns null until then.
	/// </summary>
	private static DailyQuestProtocol pIns = null;
	
	public DailyQuestProtocol(ProtocolManager pm) : base(pm) { }
	
	public static void create(ProtocolManager pm)
	{
		pIns = new DailyQuestProtocol(pm);
	}
	
	public static DailyQuestProtocol GetIns()
	{
		//用singleton取得實例. 可以同時間在很多地方呼叫method而實際只有一個instance.
		//這樣子instance中的變數才能只有一份記錄.
		return pIns;
	}
	

	/// <summary>
	/// Returns true when the command is one of the six listed and was dispatched, and false for any
	/// other command; the handlers' own outcomes never change the return value.
	/// </summary>
	public override bool onResponse(string cmd, Result rs, ISFSObject resp)
	{
		switch(cmd)
		{
		case "gdqz2c":
			onGetUserDailyQuest(rs, resp);
			break;
		case "gdrz2c":
			onGetDailyQuestReward(rs, resp);
			break;
		// Server-pushed progress update: unlike the other cases, the Result is not passed on, so
		// the handler runs whatever rs is.
		case "udqz2c":
			serverUpdateDailyQuest(resp);
			break;

		case "hesz2c":
			onHearEnemyStory(rs, resp);
			break;
		case "vepz2c":
			onViewEventPage(rs,resp);
			break;
		case "ccqz2c": /// 每日任務有針對城鎮事件檢查是否有已完成之任務
			onGetNewCompleteQuest(rs, resp);
			break;
		
		default :
			return false;
		}
		return true;
	}


	// *** Get User Daily Quest ***********
	
	public void getUserDailyQuest()
	{
		send("gdqc2z",
             "gdqz2c", 
		     SFSObject.NewInstance()
             );
	}
	
	/// <summary>
	/// Reads three parts of the "v" object in order: "t" holds ids of newly unlocked missions to
	/// enable, "b" holds reward entries whose "g" flag sets the received state for each string id,
	/// and "a" holds entries whose "p" value sets progress for mission index "t". Refresh runs once
	/// after all three, so the view reflects the whole batch.
	/// </summary>
	protected void onGetUserDailyQuest(Result rs, ISFSObject resp)
	{
		if (rs != Result.OK) {
			Debug.LogError("On Get User Daily Quest Result = " + rs);
			return;
		}
		ISFSObject ps = resp.GetSFSObject("v");
		//新解鎖的任務
		int[] unlockIds = ps.GetIntArray("t");
        for (int i = 0; i < unlockIds.Length; i++)
        {
            AchieveManager.ins().DailyMission.Mission.GetStruct(unlockIds[i]).SetEnabled(true);
        }
		//每日任務獎品清單
		ISFSArray sfsArr = ps.GetSFSArray("b");
		for (int i = 0; i < sfsArr.Size();i++)
		{
            ISFSObject pSfsObj = sfsArr.GetSFSObject(i);
            string id = pSfsObj.GetUtfString("i");
            long resetTime = pSfsObj.GetLong("t");
            System.DateTime resetDateTime = Util.ConvertToDateTime(resetTime);
            bool isGot = pSfsObj.GetBool("g");
            AchieveManager.ins().DailyMission.SetReceive(id, isGot);
		}
		//每日任務進度
		ISFSArray sfsCrrColumn = ps.GetSFSArray("a");
		for (int i = 0; i < sfsCrrColumn.Size(); i++)
		{
			ISFSObject pSfsObj = sfsCrrColumn.GetSFSObject(i);
			int index = pSfsObj.GetInt("t");
			int processValue = pSfsObj.GetInt("p");
			AchieveManager.ins().DailyMission.SetProgress(index, processValue);
		}
        AchieveManager.ins().DailyMission.Refresh();
	}
	
	// 接收Server推播資料
	protected void serverUpdateDailyQuest(ISFSObject resp)
	{
		// Applies a single progress value to mission index "t"; the update is dropped when
		// AchieveManager or that mission is missing.
		int index = resp.GetInt("t");
		int processValue = resp.GetInt("p");
        if (AchieveManager.ins() != null && AchieveManager.ins().DailyMission.Mission.GetStruct(index) != null)
        {
            AchieveManager.ins().DailyMission.Mission.GetStruct(index).SetProgress(processValue);
        }
	} 
	
	
	// *** Get Reward for daily Quest *******
	
	public void getDailyQuestReward(string id)
	{
		Debug.Log("on Get Daily Quest Reward id = " + id);
		
		// The reward is requested under key "i" by the mission's string id, the same id form that
		// the "b" entries carry.
		ISFSObject obj = SFSObject.NewInstance();
		obj.PutUtfString("i", id);
		send("gdrc2z",
		     "gdrz2c",
		     obj
		     );
	}
	
	protected void onGetDailyQuestReward(Result rs, ISFSObject resp)
	{
		Debug.Log("on Get Daily Quest Reward rs = " + rs);
		switch(rs)
		{
		case Result.OK :
			//獎勵處理
			PresentType present_type = (PresentType)resp.GetByte("t");
			ISFSObject present_data = resp.GetSFSObject("p");
			
			UserProtocol.GetIns().onGetPresentData(present_type, present_data);
            AchieveManager.ins().DailyMission.GetReward();
            AchieveManager.ins().DailyMission.Refresh();
			break;
		
		case Result.NOT_COMPLETE_QUEST :
			WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_Mission_NotReached, 2.5f);
			break;
		
		case Result.IS_GOT_REWARD : //重複領取獎勵
            WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_Reward_Received, 2.5f);
			break;
			
		// These two codes fall through to default, so they show the same system-error text as any
		// unlisted code, for 2.5 seconds.
		case Result.DAILY_QUEST_NO_REWARD :
		case Result.NO_THIS_DAILY_QUEST:    //無此任務
		default :
			WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_System_Error, 2.5f);
			break;
		}
	}
	
	// *** Hear enemy story *******
	
	public void hearEnemyStory(int enemyId)
	{
		
		ISFSObject obj = SFSObject.NewInstance();
		obj.PutInt("i", enemyId);
		send("hesc2z",
		     "hesz2c",
		     obj
		     );
	}
	
	/// <summary>
	/// Only failures have an effect, which is to log the code; OK does nothing further.
	/// </summary>
	protected void onHearEnemyStory(Result rs, ISFSObject resp)
	{
		switch (rs)
		{
		case Result.OK:
			break;
		
		case Result.NO_THIS_ENEMY:
		default:
			Debug.LogError("On Hear Enemy Story Result = " + rs);
			break;
		}
	}
	
	
	
	
	// *** View Event Page
	public void viewEventPage()
	{
		
		send("vepc2z",
             "vepz2c", 
             SFSObject.NewInstance()
             );
	}

	protected void onViewEventPage(Result rs, ISFSObject resp)
	{
		// Logs any non-OK result; the else branch returns with no other work.
		if( rs!= Result.OK)
			Debug.LogError("On View Event Page Result = " + rs);
		
		else
			return;
	}

	public void checkNewCompleteDailyQuest()
	{
		send("ccqc2z",
		     "ccqz2c", 
		     SFSObject.NewInstance()
		     );
	}
	
	protected void onGetNewCompleteQuest(Result rs, ISFSObject resp)
	{
		if (rs != Result.OK) {
			Debug.LogError("On Get New Complete Quest Result = " + rs);
			return;
		}
		// The flag "b" tells the town panel whether a daily quest has newly completed.
		bool newCompleteQuest = resp.GetBool("b");
		MenuUI.ins().panel_Town.CheckNewCompleteDailyQuest(newCompleteQuest);
	}

}
