/*
 * Handles the stage and battle commands exchanged with the game server over SmartFox objects. Each
 * public request method builds an ISFSObject and sends it with its reply command name, and
 * onResponse routes that reply to the matching handler. The handlers read the result code and
 * payload, then update PlayerManager, the map panels, the result panel and warning dialogs. Stage
 * grades are cached in the two dictionaries between replies. Battle log data is reset when a
 * battle starts and sent back when its result is submitted, so start must come before result.
 */
using System.Collections.Generic;
using UnityEngine;
using Sfs2X.Entities.Data;

public class StageProtocol : BaseProtocol
{
	/// <summary>
	/// Set only by create; GetIns returns null until create has been called.
	/// </summary>
	private static StageProtocol pIns;

	private ResultUI rui;

	private long silver;

	private int point;

	private int bonusPoint;

	private short score;

	/// <summary>
	/// Scratch map for one stage's level grades; onGetUserStages replaces it with a new instance
	/// for each stage it reads.
	/// </summary>
	private Dictionary<int, short> levelScore = new Dictionary<int, short>();

	/// <summary>
	/// Stage id to (level id to grade) map, rebuilt from scratch on each successful stage reply and
	/// handed to the map panel.
	/// </summary>
	private Dictionary<int, Dictionary<int, short>> allStageScore = new Dictionary<int, Dictionary<int, short>>();

	public StageProtocol(ProtocolManager pm) : base(pm)
	{
	}

	public static void create(ProtocolManager pm)
	{
		pIns = new StageProtocol(pm);
	}

	public static StageProtocol GetIns()
	{
		return pIns;
	}

	/// <summary>
	/// Returns false for any command not listed here; true once the matching handler has run,
	/// whatever its result code.
	/// </summary>
	public override bool onResponse(string cmd, Result rs, ISFSObject resp)
	{
		switch (cmd)
		{
		case "gusz2c":
			onGetUserStages(rs, resp);
			break;
		case "sbz2c":
			onStartBattle(rs, resp);
			break;
		case "vbz2c":
			onGetBattleResult(rs, resp);
			break;
		case "spz2c":
			onStartPVPBattle(rs, resp);
			break;
		case "vpz2c":
			onGetPVPBattleResult(rs, resp);
			break;
		default:
			return false;
		}
		return true;
	}

	public void getUserStages()
	{
		// The reply comes back as "gusz2c", which onResponse routes to onGetUserStages; every
		// request below pairs its send name with a reply name in the same way.
		send("gusc2z", "gusz2c", SFSObject.NewInstance());
	}

	protected void onGetUserStages(Result rs, ISFSObject resp)
	{
		// On any failure the cached grades are left as they were.
		if (rs != 0)
		{
			return;
		}
		levelScore.Clear();
		allStageScore.Clear();
		ISFSObject stageData = resp.GetSFSObject("s");
		Debug.Log("------ get stage data ------");
		// Expected shape: resp "s" holds array "s" of stages, each with id "i" and array "s" of
		// levels {"i": level id, "s": grade}. For example stage 1 with levels (1,3) and (2,2)
		// becomes allStageScore[1] = {1:3, 2:2}.
		ISFSArray stages = stageData.GetSFSArray("s");
		for (int i = 0; i < stages.Size(); i++)
		{
			ISFSObject stage = stages.GetSFSObject(i);
			int stageId = stage.GetInt("i");
			ISFSArray levels = stage.GetSFSArray("s");
			levelScore = new Dictionary<int, short>();
			for (int j = 0; j < levels.Size(); j++)
			{
				ISFSObject level = levels.GetSFSObject(j);
				int levelId = level.GetInt("i");
				short grade = level.GetShort("s");
				levelScore.Add(levelId, grade);
			}
			allStageScore.Add(stageId, levelScore);
		}
		// MenuUI takes priority; if neither UI exists the grades are only cached.
		if (MenuUI.ins() != null)
		{
			MenuUI.ins().panel_Map.SetLevelGrade(allStageScore);
		}
		else if (NoviceUI.ins() != null)
		{
			NoviceUI.ins().panel_Map.SetLevelGrade(allStageScore);
		}
	}

	public void startBattle(int stageId, int enemyId)
	{
		ISFSObject data = SFSObject.NewInstance();
		data.PutInt("s", stageId);
		data.PutInt("e", enemyId);
		send("sbc2z", "sbz2c", data);
	}

	protected void onStartBattle(Result rs, ISFSObject resp)
	{
		// Any failure re-enables the prepare panel's go button so the player can try again; on
		// success it stays as it was.
		if (rs != 0)
		{
			MenuUI.ins().panel_Map.panel_LevelPrepare.isEnabledGo = true;
		}
		switch (rs)
		{
		case Result.NO_THIS_STAGE:
			Debug.Log("無此場館");
			WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_NoStage, WarningUI.ButtonsOption.OkOnly, false);
			break;
		case Result.NO_THIS_ENEMY:
			Debug.Log("無此敵人");
			WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_NoEnemy, WarningUI.ButtonsOption.OkOnly, false);
			break;
		case Result.ENERGY_NOT_ENOUGH:
			Debug.Log("體力不足");
			// Low energy opens the energy window instead of a warning box.
			OptionSetting.ins().energyUI.Open();
			break;
		case Result.BEFORE_STAR_NOT_ENOUGH:
			Debug.Log("前置關卡累積星數不足");
			WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_StackStar_Lack, WarningUI.ButtonsOption.OkOnly, false);
			break;
		case Result.LEVEL_TOO_LOW:
			Debug.Log("等級過低");
			WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_LvTooLow, WarningUI.ButtonsOption.OkOnly, false);
			break;
		case Result.LEVEL_TOO_HIGH:
			Debug.Log("等級過高");
			WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_LvTooHigh, WarningUI.ButtonsOption.OkOnly, false);
			break;
		case Result.RANK_TOO_LOW:
			Debug.Log("位階過低");
			WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_RankTooLow, WarningUI.ButtonsOption.OkOnly, false);
			break;
		case Result.RANK_TOO_HIGH:
			Debug.Log("位階過高");
			WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_RankTooHigh, WarningUI.ButtonsOption.OkOnly, false);
			break;
		case Result.NOT_OPEN_TIME:
			Debug.Log("非開啟時間");
			WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_NotOpenTime, WarningUI.ButtonsOption.OkOnly, false);
			break;
		case Result.SKILL_COUNT_NOT_ENOUGH:
			Debug.Log("擁有的技能數量不足");
			WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_SkillCount_Lack, WarningUI.ButtonsOption.OkOnly, false);
			break;
		case Result.NOT_HAVE_EVENT_ITEM:
			Debug.Log("未持有指定道具");
			WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_NotHave_Item, WarningUI.ButtonsOption.OkOnly, false);
			break;
		case Result.STAGE_NOT_CLEAR:
			Debug.Log("前置場館未完成通關");
			WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_PreStage_NotClear, WarningUI.ButtonsOption.OkOnly, false);
			break;
		case Result.ENEMY_NOT_CLEAR:
			Debug.Log("尚未戰勝指定力士");
			WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_PreEnemy_NotClear, WarningUI.ButtonsOption.OkOnly, false);
			break;
		// These codes and any unlisted one only write a log line and show no dialog.
		case Result.BATTLE_DATA_NOT_MATCH:
		case Result.SYSTEM_ERROR:
		default:
			Debug.Log(Localization.ins().Get_Text("warn_system_error"));
			break;
		case 0:
		{
			// Battle log is initialised before the battle loads; getBattleResult later sends its
			// GetAllLog for verification.
			BattleLogSystem.GetIns().init();
			short energy = resp.GetShort("e");
			PlayerManager.ins().EnergyNow = energy;
			OptionSetting.ins().LoadBattle();
			break;
		}
		}
	}

	/// <summary>
	/// Sends the battle outcome as "b" with win flag, both HP values, time, win method and the full
	/// battle log; the optional values default to zero.
	/// </summary>
	public void getBattleResult(int stageId, int enemyId, bool isWin, int selfHP = 0, int enemyHP = 0, int gameTime = 0, byte winMethod = 0)
	{
		Debug.Log("----------getBattleResult");
		ISFSObject data = SFSObject.NewInstance();
		data.PutInt("s", stageId);
		data.PutInt("e", enemyId);
		ISFSObject battle = SFSObject.NewInstance();
		battle.PutBool("w", isWin);
		battle.PutInt("h1", selfHP);
		battle.PutInt("h2", enemyHP);
		battle.PutInt("t", gameTime);
		battle.PutByte("m", winMethod);
		battle.PutSFSObject("l", BattleLogSystem.GetIns().GetAllLog());
		data.PutSFSObject("b", battle);
		send("vbc2z", "vbz2c", data);
	}

	protected void onGetBattleResult(Result rs, ISFSObject resp)
	{
		Debug.Log("On Get Battle Result = " + rs + "~~~~~");
		// Result panel is looked up on every reply, so GameUI must exist when this arrives.
		rui = GameUI.ins().Panel_Result;
		if (rs == Result.BATTLE_DATA_NOT_MATCH)
		{
			WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_BattleData_NoSame, WarningUI.ButtonsOption.OkOnly, false);
			return;
		}
		if (rs == Result.NO_THIS_STAGE)
		{
			WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_NoStage, WarningUI.ButtonsOption.OkOnly, false);
			return;
		}
		if (rs == Result.NO_THIS_ENEMY)
		{
			WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_NoEnemy, WarningUI.ButtonsOption.OkOnly, false);
			return;
		}
		if (rs != 0)
		{
			WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_System_Error, WarningUI.ButtonsOption.OkOnly, false);
			return;
		}
		if (resp.ContainsKey("st"))
		{
			// Star score is cast to byte for the panel and chest UI, while the full short is added
			// to FanChestCount.
			score = resp.GetShort("st");
			rui.Score = (byte)score;
			PlayerManager.ins().uiOpenChest.Init((byte)score);
			Debug.Log("PlayerManager.ins().FanChestCount update");
			PlayerManager.ins().FanChestCount += score;
			Debug.Log("verification battle : star " + score);
		}
		if (resp.ContainsKey("nk"))
		{
			// A new skill entry needs "ne" alongside "nk"; the skill is added and saved on the
			// client at once.
			string skillName = resp.GetUtfString("nk");
			int skillExp = resp.GetInt("ne");
			PlayerManager.ins().uiOpenChest.UpdateSkill(skillName, skillExp, true);
			ClientSaveDataManager.getIns().addSkill(skillName);
			ClientSaveDataManager.getIns().SaveSkills();
			Debug.Log("learn new skill " + skillName);
		}
		if (resp.ContainsKey("e"))
		{
			long exp = resp.GetLong("e");
			// Experience and, on level up, the new level are written into the "cd" object so
			// onGetChestReward processes them together with the chest.
			resp.GetSFSObject("cd").PutLong("exp", exp);
			short num = PlayerManager.ins().CharLevel;
			if (resp.ContainsKey("l"))
			{
				num = resp.GetShort("l");
				resp.GetSFSObject("cd").PutShort("lv", num);
				// Levelling up refills energy to the maximum, but energy already at or above the
				// maximum is left untouched.
				if (PlayerManager.ins().EnergyNow < PlayerManager.ins().EnergyMax)
				{
					PlayerManager.ins().EnergyNow = PlayerManager.ins().EnergyMax;
				}
			}
		}
		// Presence of "cd" decides the outcome here: with it the result is counted as a PVE win,
		// without it as a loss.
		if (resp.ContainsKey("cd"))
		{
			UserProtocol.GetIns().onGetChestReward(resp.GetSFSObject("cd"), false, false, false);
			Debug.Log("GetChest !!!!!");
			rui.ShowPlayerGet(true);
			PlayerManager.ins().PVE_Win_Add();
		}
		else
		{
			rui.ShowPlayerGet(false);
			PlayerManager.ins().PVE_Lose_Add();
		}
	}

	public void startPVPBattle(int targetUserNum)
	{
		ISFSObject data = SFSObject.NewInstance();
		data.PutInt("t", targetUserNum);
		send("spc2z", "spz2c", data);
	}

	/// <summary>
	/// Every failure code shows a short warning and returns to the menu in PVE state.
	/// </summary>
	protected void onStartPVPBattle(Result rs, ISFSObject resp)
	{
		switch (rs)
		{
		case Result.PVP_PLAYER_NOT_FOUND:
			Debug.Log("找不到可對戰的角色");
			WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_System_Error, 2.5f);
			OptionSetting.ins().LoadMenu(false, BattleState.PVE);
			break;
		case Result.SYSTEM_ERROR:
		default:
		{
			Debug.Log("系統錯誤");
			WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_System_Error, 2.5f);
			OptionSetting.ins().LoadMenu(false, BattleState.PVE);
			break;
		}
		case 0:
		{
			BattleLogSystem.GetIns().init();
			short energy = resp.GetShort("e");
			PlayerManager.ins().EnergyNow = energy;
			// When "d" is present the whole reply is turned into a Friend and stored as the bot
			// opponent.
			if (resp.ContainsKey("d"))
			{
				Friend bot = new Friend(resp, false);
				MSFPVPBotManager.ins().SetBotData(bot);
			}
			break;
		}
		}
	}

	public void getPVPBattleResult(int targetUserNum, bool isWin, int selfHP = 0, int enemyHP = 0, int gameTime = 0, byte winMethod = 0)
	{
		ISFSObject data = SFSObject.NewInstance();
		data.PutInt("a", targetUserNum);
		ISFSObject battle = SFSObject.NewInstance();
		// "w" holds the winner's user number, not a flag: for own number 100 and target 200, a
		// loss sends 200 and a win sends 100.
		battle.PutInt("w", (!isWin) ? targetUserNum : PlayerManager.ins().UserNum);
		battle.PutInt("h1", selfHP);
		battle.PutInt("h2", enemyHP);
		battle.PutInt("t", gameTime);
		battle.PutByte("m", winMethod);
		battle.PutSFSObject("l", BattleLogSystem.GetIns().GetAllLog());
		data.PutSFSObject("b", battle);
		send("vpc2z", "vpz2c", data);
		Debug.Log("getPVPBattleResult win? " + isWin + " , target is " + targetUserNum);
	}

	protected void onGetPVPBattleResult(Result rs, ISFSObject resp)
	{
		rui = GameUI.ins().Panel_Result;
		Debug.Log("onGetPVPBattleResult rs = " + rs);
		// Each non-success code shows a timed warning and enables the result panel's back-to-menu
		// button.
		switch (rs)
		{
		case Result.PVP_DATA_NOT_MATCH:
		{
			WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_Data_NoSame, 2.5f);
			rui.ActiveToMenuBtn();
			break;
		}
		case Result.INTERRUPT_VERIFY_PVP:
		{
			WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_OpponentsOffline, 2.5f);
			rui.ActiveToMenuBtn();
			break;
		}
		case Result.CAN_NOT_PVP_SELF:
			WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_SelfPK, 2.5f);
			rui.ActiveToMenuBtn();
			break;
		case Result.PVP_PLAYER_NOT_FOUND:
			Debug.Log("找不到可對戰的角色");
			WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_System_Error, 2.5f);
			rui.ActiveToMenuBtn();
			break;
		case 0:
		{
			// In this win branch "w" is the win count and "l" later means the new level; in the
			// lose branch "l" is the lose count.
			int pvpScore = resp.GetInt("s");
			int winCount = resp.GetInt("w");
			short stars = resp.GetShort("c");
			rui.WinOrLose = 1;
			// Score change is taken before PVPScore is overwritten: old 1000 and new 1025 give a
			// change of 25; reversing the two lines would always give 0.
			PlayerManager.ins().uiOpenChest.Init((byte)stars, pvpScore - PlayerManager.ins().PVPScore);
			PlayerManager.ins().PVPScore = pvpScore;
			PlayerManager.ins().PVP_Win_Reset(winCount);
			PlayerManager.ins().PVP_RecentWin_Add();
			// Same experience and level merge into "cd" as in onGetBattleResult, including the
			// energy refill on level up.
			if (resp.ContainsKey("e"))
			{
				long exp = resp.GetLong("e");
				resp.GetSFSObject("cd").PutLong("exp", exp);
				short level = PlayerManager.ins().CharLevel;
				if (resp.ContainsKey("l"))
				{
					level = resp.GetShort("l");
					resp.GetSFSObject("cd").PutShort("lv", level);
					if (PlayerManager.ins().EnergyNow < PlayerManager.ins().EnergyMax)
					{
						PlayerManager.ins().EnergyNow = PlayerManager.ins().EnergyMax;
					}
				}
			}
			// A win shows the reward display whether or not a chest came back.
			if (resp.ContainsKey("cd"))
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
		}
		// A loss only updates score, counters and the result panel; no experience or chest data is
		// read.
		case Result.PVP_LOSE:
		{
			int pvpScore = resp.GetInt("s");
			int loseCount = resp.GetInt("l");
			short stars = resp.GetShort("c");
			rui.WinOrLose = 2;
			rui.ShowPlayerGet(false);
			Debug.Log("Result.PVP_LOSE score " + stars);
			PlayerManager.ins().uiOpenChest.Init((byte)stars, pvpScore - PlayerManager.ins().PVPScore);
			PlayerManager.ins().PVPScore = pvpScore;
			PlayerManager.ins().PVP_Lose_Reset(loseCount);
			PlayerManager.ins().PVP_RecentLose_Add();
			break;
		}
		case Result.SYSTEM_ERROR:
		default:
			Debug.Log("系統錯誤");
			WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_System_Error, 2.5f);
			rui.ActiveToMenuBtn();
			break;
		}
	}
}
