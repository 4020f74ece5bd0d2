/*
 * Handles the client side of ranked-game messages. Each public method packs short-keyed parameters
 * into an SFSObject and sends them with a request command and a response command name. onResponse
 * routes the matching response command to a protected handler. The handlers read the reply, update
 * the PlayerManager singleton, and drive the menu, result or warning panels. One static instance
 * is kept, set by create and returned by GetIns. A match runs through start and end: the start
 * handler initialises the battle log that endRankGamePVP later sends back.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

public class RankGameProtocol : BaseProtocol
{
	/// <summary>
	/// The result panel is fetched again on every end-of-match response, so both the reward path
	/// and the error branches use the current GameUI panel.
	/// </summary>
	private ResultUI rui;

	/// <summary>
	/// Set by create; a later create call replaces it, and GetIns returns null until create has
	/// run.
	/// </summary>
	private static RankGameProtocol pIns = null;

	public RankGameProtocol(ProtocolManager pm) : base(pm)
	{

	}

	public static void create(ProtocolManager pm)
	{
		pIns = new RankGameProtocol(pm);
	}

	public static RankGameProtocol GetIns()
	{
		return pIns;
	}

	/// <summary>
	/// Returns true when cmd is one of this class's response commands and false for any other,
	/// which is then left unhandled here.
	/// </summary>
	public override bool onResponse(string cmd, Result rs, ISFSObject resp)
	{
		switch(cmd)
		{
			case "gurz2c":
				onGetUserRankGameStatus(rs, resp);
			break;

			case "rrgz2c":
				onRegRankGame(rs, resp);
			break;

			case "srgz2c":
				onStartRankGamePVP(rs, resp);
			break;

			case "ergz2c":
				onEndRankGamePVP(rs, resp);
			break;

			case "grgz2c":
				onGetRankingList(rs, resp);
			break;

			case "gruz2c":
				onGetRankUpgradeReward(rs, resp);
			break;

			case "grdz2c":
				onGetRankDailyPay(rs, resp);
			break;

			case "nrcz2c":
				onGetServerNotifyRankChange(resp);
			break;

			case "crnz2c":
				onCloseRankChangeNote(rs, resp);
			break;

			default:
				return false;
		}

		return true;
	}

	public void getUserRankGameStatus()
	{
		send("gurc2z", "gurz2c", SFSObject.NewInstance());
	}

	/// <summary>
	/// Reads wins, losses, combo, current streak and one more id from the nested "d" object and
	/// passes them unchanged to the traditional PvP panel.
	/// </summary>
	protected void onGetUserRankGameStatus(Result rs, ISFSObject resp)
	{
		ISFSObject data = resp.GetSFSObject("d");
		int win = data.GetInt("w");
		int lose = data.GetInt("l");
		int comb = data.GetInt("c");
		int currentWinContinue = data.GetInt("t");
		int graveID = data.GetInt("m");
		MenuUI.ins().panel_PVP.panel_Tradition.OnGetTraditionalData(win, lose, comb, currentWinContinue, graveID);
	}

	/// <summary>
	/// rank goes out as "r" and is 0 when the caller passes nothing.
	/// </summary>
	public void registerRankGame(int rank = 0)
	{
		ISFSObject param = SFSObject.NewInstance();
		param.PutInt("r", rank);
		send("rrgc2z", "rrgz2c", param);
	}

	/// <summary>
	/// On success the server's new silver balance under "s" replaces the player's gold before the
	/// panel hears that registration worked. Skill-count, level and silver shortages show a box
	/// warning. Win-count, win-rate and score shortfalls show a condition-not-reached text. Every
	/// other result shows the generic system-error text.
	/// </summary>
	protected void onRegRankGame(Result rs, ISFSObject resp)
	{

		Debug.Log("On Register Rank Game Result = " + rs);

		switch(rs)
		{
			case Result.SUCCESS:
				long newSilver = resp.GetLong("s");
				PlayerManager.ins().UpdateGold(newSilver);
				MenuUI.ins().panel_PVP.panel_Tradition.RegisterSuccess();
			break;

			case Result.NOT_AVAILABLE_TIME:
				WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_System_Error);
			break;

			case Result.SKILL_COUNT_NOT_ENOUGH:
				WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_SkillCount_Lack);
			break;

			case Result.LEVEL_TOO_LOW:
				WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_LvTooLow);
			break;

			case Result.STAGE_NOT_CLEAR:
				WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_System_Error);
			break;

			case Result.ENEMY_NOT_CLEAR:
				WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_System_Error);
			break;

			case Result.ALREADY_REGISTER:
				WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_System_Error);
			break;

			case Result.SILVER_NOT_ENOUGH:
				WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_Gold_Lack);
			break;

			case Result.COUNT_WIN_NOT_ENOUGH:
				WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_ConditionNotReach);
			break;

			case Result.WIN_RATE_NOT_ENOUGH:
				WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_ConditionNotReach);
			break;

			case Result.SCORE_TOO_LOW:
				WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_ConditionNotReach);
			break;

			case Result.RANK_ERROR:
				WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_System_Error);
			break;

			case Result.NO_NEED_REGISTER:
				WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_System_Error);
			break;

			default:
				WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_System_Error);
			break;
		}
	}

	public void startRankGamePVP(int targetUserNum)
	{
		ISFSObject param = SFSObject.NewInstance();
		param.PutInt("t", targetUserNum);
		send("srgc2z", "srgz2c", param);
	}

	/// <summary>
	/// On success it initialises the battle log and replaces current energy with the server's "e"
	/// value, then sets a bot from the reply only when "d" is present. Every failure shows a fixed
	/// text message and then calls LoadMenu to leave the match.
	/// </summary>
	protected void onStartRankGamePVP(Result rs, ISFSObject resp)
	{
		switch(rs)
		{
			case Result.SUCCESS:
				// Initialised here so that endRankGamePVP can attach GetAllLog's contents to the
				// result.
				BattleLogSystem.GetIns().init(); // Battle Log

				short nowEnergy = resp.GetShort("e");
				PlayerManager.ins().EnergyNow = nowEnergy;
				if(resp.ContainsKey("d"))
				{
					// Opponent data becomes the bot for this match
					ISFSObject enemyData = resp.GetSFSObject("d");
					Friend boss	= new Friend(resp, false);
					MSFPVPBotManager.ins().SetBotData(boss);
				}
			break;

			case Result.NOT_AVAILABLE_TIME:
				WarningUI.Ins().TextWarningMessage("目前非正式賽開賽時間");
				OptionSetting.ins().LoadMenu();
			break;

			case Result.NOT_REGISTER:
				WarningUI.Ins().TextWarningMessage("未選擇過要挑戰哪個位階");
				OptionSetting.ins().LoadMenu();
			break;

			case Result.NO_THIS_USER:
				WarningUI.Ins().TextWarningMessage("無此玩家");
				OptionSetting.ins().LoadMenu();
			break;

			case Result.ENERGY_NOT_ENOUGH:
				WarningUI.Ins().TextWarningMessage("體力不足");
				OptionSetting.ins().LoadMenu();
			break;

			case Result.NOT_SAME_RANK_GAME:
				WarningUI.Ins().TextWarningMessage("對方並非挑戰同位階");
				OptionSetting.ins().LoadMenu();
			break;

			case Result.PVP_PLAYER_NOT_FOUND:
				WarningUI.Ins().TextWarningMessage("無能力相近的對手");
				OptionSetting.ins().LoadMenu();
			break;

			case Result.RANK_IS_UP:
				WarningUI.Ins().TextWarningMessage("已晉升成要挑戰的位階，不需繼續參賽");
				OptionSetting.ins().LoadMenu();
			break;

			default:
				WarningUI.Ins().TextWarningMessage("system error");
				OptionSetting.ins().LoadMenu();
			break;
		}
	}

	/// <summary>
	/// "a" holds the opponent number, and the nested object "b" holds the winner, both HP values,
	/// game time, win method and the battle log. The winner is the player's own UserNum when isWin
	/// is true, else targetUserNum. For example, player 1001 losing to 2002 sends 2002. HP, time
	/// and method default to 0.
	/// </summary>
	public void endRankGamePVP(int targetUserNum, bool isWin, int selfHP = 0, int enemyHP = 0, int gameTime = 0, byte winMethod = 0)
	{
		ISFSObject param = SFSObject.NewInstance();
		param.PutInt("a", targetUserNum);

		ISFSObject resData = SFSObject.NewInstance();
		resData.PutInt("w", isWin ? PlayerManager.ins().UserNum : targetUserNum);
		resData.PutInt("h1", selfHP);
		resData.PutInt("h2", enemyHP);
		resData.PutInt("t", gameTime);
		resData.PutByte("m", winMethod);
		resData.PutSFSObject("l", BattleLogSystem.GetIns().GetAllLog());
		param.PutSFSObject("b", resData);

		send("ergc2z", "ergz2c", param);
	}

	/// <summary>
	/// SUCCESS and PVP_LOSE share one path and differ only in WinOrLose (1 for success, 2 for
	/// loss). That path applies an optional rank-up, starts the chest at the server's level and
	/// copies exp and level into the "cd" chest data. It then stores bonus points and shows the
	/// rewards. Other results warn and enable only the back-to-menu button.
	/// </summary>
	protected void onEndRankGamePVP(Result rs, ISFSObject resp)
	{
		rui = GameUI.ins().Panel_Result;

		switch(rs)
		{
			case Result.SUCCESS:
			case Result.PVP_LOSE:
				int winnerNum = resp.GetInt("w");
				int winnerCombo = resp.GetInt("wc");
				int loserCombo = resp.GetInt("lc");
				short ChestLv = resp.GetShort("c");

				// 是否晉升成功
				bool isRankUpgrade;
				// "cr" is optional; when true the rank id goes up by one (3 becomes 4) and the
				// upgrade reward becomes claimable.
				if(resp.ContainsKey("cr"))
				{
					isRankUpgrade = resp.GetBool("cr");
					if(isRankUpgrade)
					{
						PlayerManager.ins().UpdateRank((byte)(PlayerManager.ins().UserRankId + 1));
						PlayerManager.ins().IsCanReceiveRankUpgradeReward = true;
					}
				}

				rui.WinOrLose = (rs == Result.SUCCESS) ? 1 : 2;
				PlayerManager.ins().uiOpenChest.Init((byte)ChestLv);

				// 經驗值會更新，獲得的經驗值才有顯示
				long exp;
				short lv;
				// Exp and level are written into the "cd" object that onGetChestReward receives
				// below, so this path reads "cd" whenever "e" is present.
				if(resp.ContainsKey("e"))
				{
					exp = resp.GetLong("e");
					resp.GetSFSObject("cd").PutLong("exp", exp);
					lv = PlayerManager.ins().CharLevel;

					// A new level "l" also refills energy to the maximum, but only when it is
					// below it.
					if(resp.ContainsKey("l"))
					{
						lv = resp.GetShort("l");
						resp.GetSFSObject("cd").PutShort("lv", lv);
						if(PlayerManager.ins().EnergyNow < PlayerManager.ins().EnergyMax)
						{
							PlayerManager.ins().EnergyNow = PlayerManager.ins().EnergyMax;
						}
					}
				}

				int bonusPoint, point;
				// UserBonus takes the "bp" value.
				if(resp.ContainsKey("bp") && resp.ContainsKey("bpc"))
				{
					bonusPoint = resp.GetInt("bpc");
					point = resp.GetInt("bp");
					PlayerManager.ins().UserBonus = point;
				}

				// ShowPlayerGet(true) runs either way; the branch only decides whether the chest
				// rewards are processed first.
				if(resp.ContainsKey("cd"))
				{
					UserProtocol.GetIns().onGetChestReward(resp.GetSFSObject("cd"), false, false, false);
					rui.ShowPlayerGet(true);
				}
				else
				{
					Debug.Log("No Chest");
					rui.ShowPlayerGet(true);
				}
			break;

			case Result.PVP_DATA_NOT_MATCH:
				int diffVal = resp.GetInt("n");
				WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_Data_NoSame);
				rui.ActiveToMenuBtn();
			break;

			case Result.CAN_NOT_PVP_SELF:
				WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_SelfPK);
				rui.ActiveToMenuBtn();
			break;

			case Result.PVP_PLAYER_NOT_FOUND:
				WarningUI.Ins().TextWarningMessage("找不到可對戰的角色");
				rui.ActiveToMenuBtn();
			break;

			default:
				WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_System_Error);
				rui.ActiveToMenuBtn();
			break;
		}
	}

	/// <summary>
	/// rank and batch go out as "r" and "b", with batch defaulting to 0.
	/// </summary>
	public void getRankingList(int rank, int batch = 0)
	{
		ISFSObject param = SFSObject.NewInstance();
		param.PutInt("r", rank);
		param.PutInt("b", batch);
		send("grgc2z", "grgz2c", param);
	}

	/// <summary>
	/// A failed reply leaves the panel untouched. When "s" is present it is the player's own
	/// ranking. The "sf" data is shown under the player's own name, and "ss" supplies the second
	/// entry, falling back to the same "sf" data when absent.
	/// </summary>
	protected void onGetRankingList(Result rs, ISFSObject resp)
	{
		if(rs != Result.SUCCESS)
			return;

		// 獲取個人排名
		if(resp.ContainsKey("s"))
		{
			int myRanking = resp.GetInt("s");
			ISFSObject data = resp.GetSFSObject("sf");
			ISFSObject data2 = data;
			if(resp.ContainsKey("ss"))
			{
				data2 = resp.GetSFSObject("ss");
			}

			TraditionalRankingData d = new TraditionalRankingData(myRanking, data);
			d.name = PlayerManager.ins().CharName;

			TraditionalRankingData d2 = new TraditionalRankingData(myRanking, data2);
			

			MenuUI.ins().panel_PVP.panel_Tradition.panel_RankingUI .myRanking = myRanking;
			MenuUI.ins().panel_PVP.panel_Tradition.panel_RankingUI .DisplayMyScore(d, d2);
		}

		// 獲取排名清單
		int listCount = resp.GetInt("l");
		ISFSArray data_array = resp.GetSFSArray("a");
		// Entries are ranked by array position, i + 1, except the last, which takes the "l" value.
		// For example, three entries with "l" = 57 become ranks 1, 2 and 57.
		for(int i = 0; i < data_array.Size(); i++)
		{
			ISFSObject r = data_array.GetSFSObject(i);
			int[] ints = r.GetIntArray("i");
			float[] floats = r.GetFloatArray("f");
			TraditionalRankingData d = new TraditionalRankingData((i + 1), r);
			if(i == data_array.Size() - 1)
				d.ranking = listCount;
			MenuUI.ins().panel_PVP.panel_Tradition.panel_RankingUI.AddRanking(d);
		}

		// Display
		MenuUI.ins().panel_PVP.panel_Tradition.panel_RankingUI.Display();
	}

	// Server notify rank change
	protected void onGetServerNotifyRankChange(ISFSObject resp)
	{
		// Sets the rank straight to the server's id, cast to byte, and marks both the upgrade
		// reward and the daily pay as claimable; no Result is checked.
		int rankId = resp.GetInt("r");
		PlayerManager.ins().UpdateRank((byte)rankId);
		PlayerManager.ins().IsCanReceiveRankUpgradeReward = true;
		PlayerManager.ins().IsCanReceiveRankDailyPay = true;
	}

	public void closeRankChangeNotice()
	{
		send("crnc2z", "crnz2c", SFSObject.NewInstance());
	}

	/// <summary>
	/// Only success clears IsVarietyRank; a failure logs and leaves the flag set.
	/// </summary>
	protected void onCloseRankChangeNote(Result rs, ISFSObject resp)
	{
		if(rs != Result.SUCCESS)
		{
			Debug.LogError("On close rank notice Result = " + rs);
			return;
		}
		
		PlayerManager.ins().IsVarietyRank = false;
	}

	public void getRankUpgradeReward()
	{
		send("gruc2z", "gruz2c", SFSObject.NewInstance());
	}

	/// <summary>
	/// The reward panel is hidden before the result is checked, so it closes even on failure. On
	/// success the claim flag clears and the "cd" chest opens as a time chest.
	/// </summary>
	protected void onGetRankUpgradeReward(Result rs, ISFSObject resp)
	{
		Debug.Log("On Get Rank Upgrade Reward Result = " + rs);
		MenuUI.ins().panel_Town.panel_RankChestReward.gameObject.SetActive(false);
		if(rs != Result.SUCCESS) return;

		// 可領取假 
		PlayerManager.ins().IsCanReceiveRankUpgradeReward = false;

		// Get Chest
		ISFSObject chestData = resp.GetSFSObject("cd");
		PlayerManager.ins().uiOpenChest.Init(UIOpenChest.ChestType.TimeChest);
		UserProtocol.GetIns().onGetChestReward(chestData, true, false, false);
	}

	public void getRankDailyPay()
	{
		send("grdc2z", "grdz2c", SFSObject.NewInstance());
	}

	/// <summary>
	/// On success the "v" gem count goes to the panel and the daily flag clears.
	/// </summary>
	public void onGetRankDailyPay(Result rs, ISFSObject resp)
	{
		Debug.Log("On Get Rank Daily Pay Result = " + rs);
		switch(rs)
		{
			// 0 success
			case Result.SUCCESS:
				int gemValue = resp.GetInt("gv");
				long gemCount = resp.GetLong("v");

				PlayerManager.ins().IsCanReceiveRankDailyPay = false;
				MenuUI.ins().panel_Town.panel_RankDailyPay.OnReceive(gemCount);
			break;

			// same day get the reward
			case Result.DUPLICATE_DAILY_PAY:
				// This case also clears the flag and hides the button. The default case below only
				// closes the panel and warns, leaving the flag as it was.
				PlayerManager.ins().IsCanReceiveRankDailyPay = false;
				MenuUI.ins().panel_Town.btn_RankDailyPay.gameObject.SetActive(false);
				MenuUI.ins().panel_Town.panel_RankDailyPay.Close();
				WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_System_Error);
			break;

			// other error
			default:
				MenuUI.ins().panel_Town.panel_RankDailyPay.Close();
				WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_System_Error);
			break;
		}
	}

}
