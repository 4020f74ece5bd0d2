/*
 * Handles the account and reward messages for a logged-in user, as one protocol handler that a
 * ProtocolManager owns and reaches through a static instance. Each public request method packs an
 * ISFSObject, sends it under a request command, and names the reply command it expects. onResponse
 * maps each reply name to its handler. The handlers read the reply fields and push the values into
 * PlayerManager, AchieveManager, ClientSaveDataManager and the warning, reward and menu UIs.
 * Chest, achievement and present rewards all go through onGetChestReward or onGetPresentData, so
 * those two methods fill the reward panels.
 */
using System;
using Sfs2X.Entities.Data;
using UnityEngine;

public class UserProtocol : BaseProtocol
{
	/// <summary>
	/// Set by create and returned by GetIns; GetIns returns null until create has run.
	/// </summary>
	private static UserProtocol pIns;

	/// <summary>
	/// Last silver, point and bonus totals taken from a chest reward; each one is then copied to
	/// PlayerManager.
	/// </summary>
	private long silver;

	private int point;

	private int bonusPoint;

	private short score;

	public UserProtocol(ProtocolManager pm) : base(pm)
	{
	}

	/// <summary>
	/// Builds a new instance on each call, replacing any earlier one reachable through GetIns.
	/// </summary>
	public static void create(ProtocolManager pm)
	{
		UserProtocol.pIns = new UserProtocol(pm);
	}

	public static UserProtocol GetIns()
	{
		return UserProtocol.pIns;
	}

	/// <summary>
	/// Returns true only for the reply commands listed here, each of which matches the second
	/// argument of a send below; any other command returns false, so the caller knows it was not
	/// handled here.
	/// </summary>
	public override bool onResponse(string cmd, Result rs, ISFSObject resp)
	{
		string text = cmd;
		switch (text)
		{
		case "guiz2c":
			this.onGetUserInfo(rs, resp);
			return true;
		case "crz2c":
			this.onCreateRole(rs, resp);
			return true;
		case "otcz2c":
			this.onGetTimeChest(rs, resp);
			return true;
		case "ofz2c":
			this.onGetFanChest(rs, resp);
			return true;
		case "gaz2c":
			this.onGetUserAchievements(rs, resp);
			return true;
		case "garz2c":
			this.onGetAchieveReward(rs, resp);
			return true;
		case "boiz2c":
			this.onBindOpenId(rs, resp);
			return true;
		case "cfz2c":
			this.onCompleteFreshmanQuest(rs, resp);
			return true;
		case "ccnz2c":
			this.onChangeCharacterName(rs, resp);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Sends the avatar, buddy, item, skill and PVF lists from the client save data as arrays. The
	/// reply arrives as the get-user-info command and goes to onGetUserInfo.
	/// </summary>
	public void getUserInfo()
	{
		ClientSaveDataManager ins = ClientSaveDataManager.getIns();
		Debug.Log("??????? 1 ");
		ISFSObject iSFSObject = SFSObject.NewInstance();
		iSFSObject.PutLongArray("a", ins.getAvatars().datas.ToArray());
		iSFSObject.PutIntArray("b", ins.getBuddies().datas.ToArray());
		iSFSObject.PutLongArray("i", ins.getItems().datas.ToArray());
		iSFSObject.PutUtfStringArray("s", ins.getSkills().datas.ToArray());
		iSFSObject.PutIntArray("p", ins.getPVFDatas().datas.ToArray());
		base.send("guic2z", "guiz2c", iSFSObject);
	}

	/// <summary>
	/// Any result other than OK opens the OpenId panel and reads nothing. On OK, a character level
	/// above zero means a character exists. Its account, character, ranking and system data are
	/// then handed to PlayerManager and the OpenId panel is closed. A level of zero or below loads
	/// the create-role panel. In every path the parent starts pinging the server at the end.
	/// </summary>
	protected void onGetUserInfo(Result rs, ISFSObject resp)
	{
		Debug.Log("On Get User Info Result = " + rs);
		if (rs != Result.OK)
		{
			OptionSetting.ins().openIdSetting.OpenIdPanel(true);
		}
		else
		{
			// The account fields under "u" are read before the level check, so they are logged in
			// both the character and create-role cases.
			ISFSObject userObj = resp.GetSFSObject("u");
			int userNum = userObj.GetInt("n");
			string userFriendCode = Util.FormatFriendCode(userObj.GetLong("f"));
			int userPoint = userObj.GetInt("p");
			int userBonusPoint = userObj.GetInt("bp");
			byte permission = userObj.GetByte("ap");
			string accountExtra1 = userObj.GetUtfString("af");
			string accountExtra2 = userObj.GetUtfString("ag");
			short charLevel = userObj.GetShort("l");
			Debug.Log("shChaLevel   " + charLevel);
			if (charLevel > 0)
			{
				string charName = Util.GetStringFromSFSObject(userObj, "cn");
				short boneId = userObj.GetShort("b");
				long charExp = userObj.GetLong("e");
				int rankValue = userObj.GetInt("r");
				int scoreValue = userObj.GetInt("s");
				long silverValue = userObj.GetLong("v");
				long referrerCode = userObj.GetLong("rc");
				string referrerFriendCode = Util.FormatFriendCode(referrerCode);
				short energyNow = userObj.GetShort("en");
				short energyMax = userObj.GetShort("em");
				int countWinF = userObj.GetInt("cwf");
				int countLoseF = userObj.GetInt("clf");
				int countWinE = userObj.GetInt("cwe");
				int countLoseE = userObj.GetInt("cle");
				int countWin = userObj.GetInt("cw");
				int countLose = userObj.GetInt("cl");
				int countWinR = userObj.GetInt("cwr");
				int countLoseR = userObj.GetInt("clr");
				int guildId = userObj.GetInt("g");
				// The guild name is read only when the guild id is positive; otherwise it stays
				// empty.
				string guildName = string.Empty;
				if (guildId > 0)
				{
					guildName = Util.GetStringFromSFSObject(userObj, "gn");
				}
				byte guildPosition = userObj.GetByte("gp");
				string charIntro = Util.GetStringFromSFSObject(userObj, "i");
				ISFSObject systemObj = resp.GetSFSObject("o");
				long serverTime = systemObj.GetLong("n");
				// The server time goes to Util.initTimeDist as soon as it is read, before the
				// managers below receive any data.
				Util.initTimeDist(serverTime);
				long systemE = systemObj.GetLong("e");
				bool systemU = systemObj.GetBool("u");
				byte userT = userObj.GetByte("t");
				long systemT = systemObj.GetLong("t");
				short fanCount = userObj.GetShort("fc");
				byte fanGet = userObj.GetByte("fg");
				long systemF = systemObj.GetLong("f");
				int systemR = systemObj.GetInt("r");
				bool systemD = systemObj.GetBool("d");
				bool systemP = systemObj.GetBool("p");
				int stage = systemObj.GetInt("s");
				// The ranked-competition week is stage / 2 + 1: stages 0 and 1 give week 1, stages 2
				// and 3 give week 2.
				byte rankGameWeek = (byte)(stage / 2 + 1);
				// The value under "o" is passed to CharInfo only when the "c" flag is true;
				// otherwise 0 is passed in its place.
				bool hasO = systemObj.GetBool("c");
				int systemO = systemObj.GetInt("o");
				int systemM = systemObj.GetInt("m");
				// AccountInfo and CharInfo are called before Ranking and SystemInfo, and in that
				// order.
				PlayerManager.ins().AccountInfo(userNum, userFriendCode, userPoint, userBonusPoint, permission, accountExtra1, accountExtra2);
				PlayerManager.ins().CharInfo(charLevel, charName, boneId, charExp, rankValue, scoreValue, silverValue, energyNow, energyMax, countWinF, countLoseF, countWinE, countLoseE, countWin, countLose, countWinR, countLoseR, charIntro, systemR, (!hasO) ? 0 : systemO, systemD, systemP);
				int[] rankList = userObj.GetIntArray("rl");
				PlayerManager.ins().Ranking(rankList);
				PlayerManager.ins().SystemInfo(serverTime, systemE, systemU, userT, systemT, fanCount, fanGet, rankGameWeek);
				OptionSetting.ins().openIdSetting.OpenIdPanel(false);
			}
			else if (rs == Result.SYSTEM_ERROR)
			{
				WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_System_Error, WarningUI.ButtonsOption.OkOnly, false, 0, false, false, null);
			}
			else
			{
				AssetLoader.ins().LoadCreateRolePanel();
			}
			Debug.Log("UserNum = " + userNum + " , User Point = " + userPoint + " , Permission = " + permission + " , FriendCode = " + userFriendCode);
		}
		this.pParent.startPingServer();
	}

	/// <summary>
	/// The name goes through Util.PutStringToSFObject rather than PutUtfString, so it is written
	/// the same way as in changeCharacterName.
	/// </summary>
	public void createRole(string roleName, short boneId)
	{
		ISFSObject iSFSObject = SFSObject.NewInstance();
		Util.PutStringToSFObject(iSFSObject, "n", roleName);
		iSFSObject.PutShort("b", boneId);
		base.send("crc2z", "crz2c", iSFSObject);
	}

	/// <summary>
	/// An OK reply goes straight to onGetUserInfo, so the reply to role creation has to carry the
	/// same fields as a user-info reply. SYSTEM_ERROR and any unlisted result fall through to the
	/// system-error box after the switch.
	/// </summary>
	protected void onCreateRole(Result rs, ISFSObject resp)
	{
		Debug.Log("rs: " + rs);
		switch (rs)
		{
		case Result.OK:
			this.onGetUserInfo(rs, resp);
			return;
		case Result.SYSTEM_ERROR:
			break;
		case Result.NAME_IS_EMPTY:
			WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_NameIsEmpty, WarningUI.ButtonsOption.OkOnly, false, 0, false, false, null);
			return;
		default:
			if (rs == Result.IS_HAVE_ROLE)
			{
				WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_HaveRole, WarningUI.ButtonsOption.OkOnly, false, 0, false, false, null);
				return;
			}
			if (rs == Result.NAME_DUPLICATE)
			{
				WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_HaveName, WarningUI.ButtonsOption.OkOnly, false, 0, false, false, null);
				return;
			}
			break;
		}
		WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_System_Error, WarningUI.ButtonsOption.OkOnly, false, 0, false, false, null);
	}

	/// <summary>
	/// These skill methods only forward to SkillProtocol.
	/// </summary>
	public void getUserSkills()
	{
		SkillProtocol.GetIns().getUserSkills();
	}

	/// <summary>
	/// The short form uses skill set 0. For example, changeUsingSkill(3) sends set 0, index 3 and
	/// skill "0". A call with two ints, such as changeUsingSkill(1, 2), binds to the
	/// three-parameter overload, because 2 is not a string. That call gives set 1, index 2 and
	/// skill "0".
	/// </summary>
	public void changeUsingSkill(int index, string skillId = "0")
	{
		SkillProtocol.GetIns().changeUsingSkill(0, index, skillId);
	}

	public void changeUsingSkill(int set, int index, string skillId = "0")
	{
		SkillProtocol.GetIns().changeUsingSkill(set, index, skillId);
	}

	public void skillLevelUp(string skillId)
	{
		SkillProtocol.GetIns().skillLevelUp(skillId);
	}

	/// <summary>
	/// The request carries no fields; the server decides whether a time chest is available.
	/// </summary>
	public void OpenTimeChest()
	{
		ISFSObject iSFSObject = SFSObject.NewInstance();
		base.send("otcc2z", "otcz2c", iSFSObject);
	}

	/// <summary>
	/// On OK the local time-chest count drops by one and the chest panel is set to the time-chest
	/// type. This happens before the rewards under "cd" are applied with the panel opened.
	/// </summary>
	protected void onGetTimeChest(Result rs, ISFSObject resp)
	{
		if (rs == Result.TIME_CHEST_NOT_ENOUGH)
		{
			Debug.Log("目前無時間寶箱可開");
			WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_No_TimeChest, 2.5f);
		}
		else if (rs == Result.OK)
		{
			PlayerManager ins = PlayerManager.ins();
			ins.TimeChestCount--;
			PlayerManager.ins().uiOpenChest.Init(UIOpenChest.ChestType.TimeChest);
			this.onGetChestReward(resp.GetSFSObject("cd"), true, false, false);
		}
		else
		{
			WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_System_Error, 2.5f);
		}
	}

	/// <summary>
	/// selectChest is the index of the fan chest picked by the player; the server rejects a bad
	/// index with SELECT_CHEST_IDX_ERR.
	/// </summary>
	public void OpenFanChest(byte selectChest)
	{
		ISFSObject iSFSObject = SFSObject.NewInstance();
		iSFSObject.PutByte("c", selectChest);
		base.send("ofc2z", "ofz2c", iSFSObject);
	}

	/// <summary>
	/// On OK the count of fan chests taken goes up by one and the stored fan chest count is reset
	/// to 0. The rewards under "cd" are then shown. SYSTEM_ERROR and any unlisted result fall
	/// through to the system-error text after the switch.
	/// </summary>
	protected void onGetFanChest(Result rs, ISFSObject resp)
	{
		Debug.Log("開啟寶箱");
		switch (rs)
		{
		case Result.OK:
		{
			PlayerManager ins = PlayerManager.ins();
			ins.FanChestGetCount++;
			PlayerManager.ins().FanChestCount = 0;
			string[] utfStringArray = resp.GetUtfStringArray("c");
			this.onGetChestReward(resp.GetSFSObject("cd"), true, false, false);
			return;
		}
		case Result.SYSTEM_ERROR:
			break;
		case Result.TODAY_CHEST_IS_FULL:
			Debug.Log("24小時內領取團扇寶箱數量已達上限");
			WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_FanChest_Receive, 2.5f);
			return;
		case Result.SELECT_CHEST_IDX_ERR:
			Debug.Log("選取的寶箱有錯");
			WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_ChestSelect_Error, 2.5f);
			return;
		case Result.FAN_NOT_ENOUGH:
			Debug.Log("累積的團扇不足以開寶箱");
			WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_FanLack, 2.5f);
			return;
		case Result.FAN_CHEST_CDING:
			Debug.Log("目前團扇寶箱正在CD中");
			WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_FanChest_Making, 2.5f);
			return;
		}
		WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_System_Error, 2.5f);
	}

	/// <summary>
	/// Applies one chest reward object. Each reward kind is handled only when its key is present.
	/// Open controls whether the chest panel opens at the end. isSimplify sends display to
	/// RewardTooltip instead of the chest panel. isSkipShow suppresses display of skills, avatars
	/// and currencies but still updates PlayerManager.
	/// </summary>
	public void onGetChestReward(ISFSObject resp, bool Open = true, bool isSimplify = false, bool isSkipShow = false)
	{
		ClientSaveDataManager ins = ClientSaveDataManager.getIns();
		string chestId = resp.GetUtfString("ci");
		// The chest id always goes to the chest panel, and also to the tooltip when isSimplify is
		// set.
		PlayerManager.ins().uiOpenChest.SetChestID(chestId);
		if (isSimplify)
		{
			RewardTooltip.ins().SetChestID(chestId);
		}
		if (resp.ContainsKey("k"))
		{
			ISFSArray skillArray = resp.GetSFSArray("k");
			for (int i = 0; i < skillArray.Size(); i++)
			{
				ISFSObject skillObj = skillArray.GetSFSObject(i);
				InventorySys.SkillItem skillItem = new InventorySys.SkillItem(skillObj);
				InventorySys.SkillItem ownedSkill = PlayerManager.ins().FindCertainSkill(skillItem.id);
				Debug.Log(skillItem.id + " get exp " + skillItem.exp);
				// For a skill already owned, the chest panel gets the old experience. The tooltip
				// gets the gain, computed before PlayerManager.UpdateSkill stores the new total.
				// For example, 120 held and 150 received shows a gain of 30.
				if (ownedSkill != null)
				{
					if (!isSkipShow)
					{
						if (!isSimplify)
						{
							PlayerManager.ins().uiOpenChest.UpdateSkill(skillItem.id, ownedSkill.exp, false);
						}
						else
						{
							RewardTooltip.ins().AddReward(RewardTooltip.RewardType.Skill, skillItem.id, skillItem.exp - ownedSkill.exp);
						}
					}
					PlayerManager.ins().UpdateSkill(skillItem.id, skillItem.exp);
				}
				else
				{
					Debug.Log("Bag Not Find「" + skillItem.id + "」, learn new skill.");
					if (!isSkipShow)
					{
						if (!isSimplify)
						{
							PlayerManager.ins().uiOpenChest.UpdateSkill(skillItem.id, skillItem.exp, true);
						}
						else
						{
							RewardTooltip.ins().AddReward(RewardTooltip.RewardType.Skill, skillItem.id, skillItem.exp);
						}
					}
					// A skill not yet owned shows its full experience as the gain. It is marked
					// new in the chest panel, recorded in the client save data and saved at once.
					PlayerManager.ins().UpdateSkill(skillItem.id, skillItem.exp);
					ClientSaveDataManager.getIns().addSkill(skillItem.id);
					ClientSaveDataManager.getIns().SaveSkills();
				}
			}
		}
		if (resp.ContainsKey("as"))
		{
			ISFSArray avatarArray = resp.GetSFSArray("as");
			for (int j = 0; j < avatarArray.Size(); j++)
			{
				ISFSObject avatarObj = avatarArray.GetSFSObject(j);
				InventorySys.AvatarItem avatarItem = new InventorySys.AvatarItem(avatarObj);
				// Each avatar's lid is added to the client save data as well as to PlayerManager.
				ins.addAvatar(avatarItem.lid);
				if (!isSkipShow)
				{
					if (!isSimplify)
					{
						PlayerManager.ins().uiOpenChest.UpdateAvatar(avatarItem.lid, avatarItem.iOwner, avatarItem.id, avatarItem.lCreateDate);
					}
					else
					{
						RewardTooltip.ins().AddReward(RewardTooltip.RewardType.Avatar, avatarItem.id, 1L);
					}
				}
				PlayerManager.ins().AddAvatar(avatarItem);
				Debug.Log(string.Concat(new object[]
				{
					"Get new equip ",
					avatarItem.id,
					" on ",
					avatarItem.lCreateDate,
					" , id = ",
					avatarItem.lid
				}));
			}
		}
		if (resp.ContainsKey("is"))
		{
			ISFSArray itemArray = resp.GetSFSArray("is");
			for (int k = 0; k < itemArray.Size(); k++)
			{
				ISFSObject itemObj = itemArray.GetSFSObject(k);
				long itemId = itemObj.GetLong("i");
				int itemOwner = itemObj.GetInt("o");
				string itemType = itemObj.GetUtfString("t");
				long itemCreateDate = itemObj.GetLong("c");
				int itemAmount = itemObj.GetInt("a");
				PlayerManager.ins().uiOpenChest.UpdateItem();
			}
		}
		// Each currency block reads a gained amount for display (for example "gv") and a new total
		// for storage (for example "v"). The panel and tooltip show the gain, while PlayerManager
		// receives the total.
		if (resp.ContainsKey("v"))
		{
			int gainedSilver = resp.GetInt("gv");
			this.silver = resp.GetLong("v");
			Debug.Log("now silver = " + this.silver);
			if (!isSkipShow)
			{
				if (!isSimplify)
				{
					PlayerManager.ins().uiOpenChest.SetGold(gainedSilver);
				}
				else
				{
					RewardTooltip.ins().AddReward(RewardTooltip.RewardType.Gold, string.Empty, gainedSilver);
				}
			}
			PlayerManager.ins().UserGold = this.silver;
		}
		if (resp.ContainsKey("p"))
		{
			int gainedPoint = resp.GetInt("gp");
			this.point = resp.GetInt("p");
			Debug.Log("now point = " + this.point);
			if (!isSkipShow)
			{
				if (!isSimplify)
				{
					PlayerManager.ins().uiOpenChest.SetGem(new int?(gainedPoint));
				}
				else
				{
					RewardTooltip.ins().AddReward(RewardTooltip.RewardType.Gem, string.Empty, gainedPoint);
				}
			}
			PlayerManager.ins().UserGem = this.point;
		}
		if (resp.ContainsKey("bp"))
		{
			int gainedBonus = resp.GetInt("gbp");
			this.bonusPoint = resp.GetInt("bp");
			Debug.Log("now bonus point = " + this.bonusPoint);
			if (!isSkipShow)
			{
				if (!isSimplify)
				{
					PlayerManager.ins().uiOpenChest.SetBonus(new int?(gainedBonus));
				}
				else
				{
					RewardTooltip.ins().AddReward(RewardTooltip.RewardType.Bonus, string.Empty, gainedBonus);
				}
			}
			PlayerManager.ins().UserBonus = this.bonusPoint;
		}
		// Energy is read as short values and stored directly into PlayerManager.EnergyNow, not
		// through a field of this class.
		if (resp.ContainsKey("e"))
		{
			short gainedEnergy = resp.GetShort("ge");
			short energy = resp.GetShort("e");
			Debug.Log("now energy point = " + energy);
			if (!isSkipShow)
			{
				if (!isSimplify)
				{
					PlayerManager.ins().uiOpenChest.SetEnergy(gainedEnergy);
				}
				else
				{
					RewardTooltip.ins().AddReward(RewardTooltip.RewardType.Energy, string.Empty, gainedEnergy);
				}
			}
			PlayerManager.ins().EnergyNow = energy;
		}
		// "exp" is the new total experience. When "lv" is also present, that level replaces the
		// current one and energy is raised to its maximum if below it. ComputingAddExp then gets
		// the level and total, and its result is shown as the experience gained.
		if (resp.ContainsKey("exp"))
		{
			long totalExp = resp.GetLong("exp");
			short charLevel = PlayerManager.ins().CharLevel;
			if (resp.ContainsKey("lv"))
			{
				charLevel = resp.GetShort("lv");
				if (PlayerManager.ins().EnergyNow < PlayerManager.ins().EnergyMax)
				{
					PlayerManager.ins().EnergyNow = PlayerManager.ins().EnergyMax;
				}
			}
			long addedExp = PlayerManager.ins().ComputingAddExp(charLevel, totalExp);
			if (!isSimplify)
			{
				PlayerManager.ins().uiOpenChest.SetExp(new long?(addedExp));
				PlayerManager.ins().uiOpenChest.SetNowLvExp(new short?(charLevel), totalExp);
			}
			else
			{
				RewardTooltip.ins().AddReward(RewardTooltip.RewardType.Exp, string.Empty, addedExp);
			}
		}
		// The chest panel opens only when Open is true. This lets onGetPresentData apply several
		// chests with Open false and open the panel once. In simplified mode the tooltip is shown
		// instead.
		if (!isSkipShow)
		{
			if (!isSimplify)
			{
				if (Open)
				{
					PlayerManager.ins().OpenChest();
				}
			}
			else
			{
				RewardTooltip.ins().Show();
			}
		}
		Debug.Log("============> user get chest on id " + chestId + " <============");
	}

	public void getUserAchievements()
	{
		ISFSObject iSFSObject = SFSObject.NewInstance();
		base.send("gac2z", "gaz2c", iSFSObject);
	}

	/// <summary>
	/// Results other than OK are ignored. Array "a" sets the received flag for each achievement id,
	/// and array "b" sets progress for each progress type. Refresh runs once after both arrays are
	/// applied.
	/// </summary>
	protected void onGetUserAchievements(Result rs, ISFSObject resp)
	{
		if (rs != Result.OK)
		{
			return;
		}
		ISFSObject data = resp.GetSFSObject("v");
		ISFSArray achieveArray = data.GetSFSArray("a");
		int i;
		for (i = 0; i < achieveArray.Size(); i++)
		{
			ISFSObject achieveObj = achieveArray.GetSFSObject(i);
			string achieveId = achieveObj.GetUtfString("i");
			long achieveTime = achieveObj.GetLong("t");
			DateTime dateTime = Util.ConvertToDateTime(achieveTime);
			bool received = achieveObj.GetBool("g");
			AchieveManager.ins().Achievement.SetReceive(achieveId, received);
		}
		ISFSArray progressArray = data.GetSFSArray("b");
		for (int j = 0; j < progressArray.Size(); j++)
		{
			ISFSObject progressObj = progressArray.GetSFSObject(j);
			int progressType = progressObj.GetInt("t");
			int progress = progressObj.GetInt("p");
			AchieveManager.ins().Achievement.SetProgress(progressType, progress);
		}
		AchieveManager.ins().Achievement.Refresh();
	}

	public void completeFreshmanQuest()
	{
		ISFSObject iSFSObject = SFSObject.NewInstance();
		base.send("cfc2z", "cfz2c", iSFSObject);
	}

	/// <summary>
	/// Handles the freshman quest through the achievement with the fixed id below. On OK, any
	/// completed achievements under "c" update their received flags before the reward is requested.
	/// On IS_GOT_ACHIEVE, the reward is requested only if the mission is not yet received;
	/// otherwise the teacher returns at once. SYSTEM_ERROR and other results do nothing.
	/// </summary>
	protected void onCompleteFreshmanQuest(Result rs, ISFSObject resp)
	{
		string achieveId = "achievement_10002";
		Debug.Log("Complete Freshman Quest Result = " + rs);
		if (rs != Result.IS_GOT_ACHIEVE)
		{
			if (rs != Result.SYSTEM_ERROR)
			{
				if (rs == Result.OK)
				{
					if (resp.ContainsKey("c"))
					{
						ISFSArray achieveArray = resp.GetSFSArray("c");
						for (int i = 0; i < achieveArray.Size(); i++)
						{
							ISFSObject achieveObj = achieveArray.GetSFSObject(i);
							string completedId = achieveObj.GetUtfString("i");
							long achieveTime = achieveObj.GetLong("t");
							DateTime dateTime = Util.ConvertToDateTime(achieveTime);
							bool received = achieveObj.GetBool("g");
							AchieveManager.ins().Achievement.SetReceive(completedId, received);
						}
					}
					AchieveManager.ins().Achievement.RequestReward(achieveId);
					// TeacherComeBack is attached to both the chest panel close event and the
					// tooltip confirm event, because the reward may be shown by either one.
					PlayerManager.ins().uiOpenChest.OnCloseChest += NoviceUI.ins().panel_Fight.TeacherComeBack;
					RewardTooltip.ins().OnClickConfirm += NoviceUI.ins().panel_Fight.TeacherComeBack;
				}
			}
		}
		else
		{
			// The mission is looked up in group 12 under the same achievement id used for the
			// reward request.
			AchieveManager.MissionManager.MissionStruct.ItemInfo mission = AchieveManager.ins().Achievement.GetMission(12, achieveId);
			Debug.Log("The Achieve " + achieveId + " Receive Reward Is " + mission.IsReceive);
			if (!mission.IsReceive)
			{
				AchieveManager.ins().Achievement.RequestReward(achieveId);
				PlayerManager.ins().uiOpenChest.OnCloseChest += NoviceUI.ins().panel_Fight.TeacherComeBack;
				RewardTooltip.ins().OnClickConfirm += NoviceUI.ins().panel_Fight.TeacherComeBack;
			}
			else
			{
				NoviceUI.ins().panel_Fight.TeacherComeBack();
			}
		}
	}

	public void getAchieveReward(string achieveId)
	{
		Debug.Log("getAchieveReward id = " + achieveId + ";");
		ISFSObject iSFSObject = SFSObject.NewInstance();
		iSFSObject.PutUtfString("i", achieveId);
		base.send("garc2z", "garz2c", iSFSObject);
	}

	/// <summary>
	/// NOT_COMPLETE_ACHIEVE and IS_GOT_REWARD each show a short text warning, and any other failure
	/// returns silently. On OK the present is applied first, then the achievement is marked
	/// rewarded and refreshed.
	/// </summary>
	protected void onGetAchieveReward(Result rs, ISFSObject resp)
	{
		Debug.Log("onGetAchieveReward rs = " + rs);
		if (rs != Result.OK)
		{
			if (rs != Result.NOT_COMPLETE_ACHIEVE)
			{
				if (rs != Result.IS_GOT_REWARD)
				{
					return;
				}
				WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_Reward_Received, 2.5f);
				return;
			}
			WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_Ach_NotReached, 2.5f);
		}
		else
		{
			PresentType presentType = (PresentType)resp.GetByte("t");
			ISFSObject presentData = resp.GetSFSObject("p");
			this.onGetPresentData(presentType, presentData);
			AchieveManager.ins().Achievement.GetReward();
			AchieveManager.ins().Achievement.Refresh();
		}
	}

	/// <summary>
	/// Applies one present by its type and adds each gain to RewardTooltip. The tooltip is shown at
	/// the end for every type except NONE and CHEST. CHEST uses the chest panel instead: every
	/// chest object under "cds" is applied with Open false, and the panel is opened once after the
	/// loop.
	/// </summary>
	public void onGetPresentData(PresentType presentType, ISFSObject presentData)
	{
		ClientSaveDataManager ins = ClientSaveDataManager.getIns();
		switch (presentType)
		{
		case PresentType.SKILL:
		{
			InventorySys.SkillItem skillItem = new InventorySys.SkillItem(presentData.GetSFSObject("sk"));
			InventorySys.SkillItem ownedSkill = PlayerManager.ins().FindCertainSkill(skillItem.id);
			long gainedExp = 0L;
			if (ownedSkill != null)
			{
				// The gain is the received total minus the owned total, such as 200 minus 150
				// giving 50. A skill missing from the owned list is logged and shows a gain of 0.
				gainedExp = skillItem.exp - ownedSkill.exp;
			}
			else
			{
				Debug.LogWarning("獲得招式「" + skillItem.id + "」，但清單裡找不到該技能");
			}
			PlayerManager.ins().UpdateSkillExp(skillItem);
			RewardTooltip.ins().AddReward(RewardTooltip.RewardType.Skill, skillItem.id, gainedExp);
			break;
		}
		case PresentType.SKILLS_EXP:
		{
			ISFSArray skillArray = presentData.GetSFSArray("k");
			for (int i = 0; i < skillArray.Size(); i++)
			{
				InventorySys.SkillItem skillItem = new InventorySys.SkillItem(skillArray.GetSFSObject(i));
				InventorySys.SkillItem ownedSkill = PlayerManager.ins().FindCertainSkill(skillItem.id);
				long gainedExp = 0L;
				if (ownedSkill != null)
				{
					gainedExp = skillItem.exp - ownedSkill.exp;
				}
				else
				{
					Debug.LogWarning("獲得招式「" + skillItem.id + "」，但清單裡找不到該技能");
				}
				PlayerManager.ins().UpdateSkillExp(skillItem);
				RewardTooltip.ins().AddReward(RewardTooltip.RewardType.Skill, skillItem.id, gainedExp);
			}
			break;
		}
		case PresentType.CHEST:
		{
			ISFSArray chestArray = presentData.GetSFSArray("cds");
			PlayerManager.ins().uiOpenChest.Init(UIOpenChest.ChestType.TimeChest);
			for (int j = 0; j < chestArray.Size(); j++)
			{
				this.onGetChestReward(chestArray.GetSFSObject(j), false, false, false);
			}
			PlayerManager.ins().OpenChest();
			break;
		}
		case PresentType.AVATAR:
			// An avatar present carrying "gg" is paid as gold, added to the tooltip under the
			// avatar type with the id "gold", and the stored gold is updated. Without "gg", the
			// avatar under "eq" is added to both PlayerManager and the client save data.
			if (presentData.ContainsKey("gg"))
			{
				int gainedGold = presentData.GetInt("gg");
				long gold = presentData.GetLong("g");
				RewardTooltip.ins().AddReward(RewardTooltip.RewardType.Avatar, "gold", gainedGold);
				PlayerManager.ins().UpdateGold(gold);
			}
			else
			{
				InventorySys.AvatarItem avatarItem = new InventorySys.AvatarItem(presentData.GetSFSObject("eq"));
				PlayerManager.ins().AddAvatar(avatarItem);
				ins.addAvatar(avatarItem.lid);
				RewardTooltip.ins().AddReward(RewardTooltip.RewardType.Avatar, avatarItem.id, 1L);
			}
			break;
		case PresentType.ITEM:
		{
			ISFSObject itemObj = presentData.GetSFSObject("it");
			long itemId = itemObj.GetLong("i");
			int itemOwner = itemObj.GetInt("o");
			string itemType = itemObj.GetUtfString("t");
			long itemCreateDate = itemObj.GetLong("c");
			int itemAmount = itemObj.GetInt("a");
			break;
		}
		case PresentType.GOLD:
		{
			int gainedGold = presentData.GetInt("gg");
			long gold = presentData.GetLong("g");
			RewardTooltip.ins().AddReward(RewardTooltip.RewardType.Gold, string.Empty, gainedGold);
			PlayerManager.ins().UpdateGold(gold);
			break;
		}
		case PresentType.ENERGY:
		{
			short gainedEnergy = presentData.GetShort("ge");
			short energy = presentData.GetShort("e");
			RewardTooltip.ins().AddReward(RewardTooltip.RewardType.Energy, string.Empty, gainedEnergy);
			PlayerManager.ins().UpdateEnergy(energy);
			break;
		}
		case PresentType.BONUS:
		{
			int gainedBonus = presentData.GetInt("gb");
			int bonus = presentData.GetInt("b");
			RewardTooltip.ins().AddReward(RewardTooltip.RewardType.Bonus, string.Empty, gainedBonus);
			PlayerManager.ins().UpdateBonus(bonus);
			break;
		}
		// Ruby is shown in the tooltip as the gem reward type and stored through UpdateGem.
		case PresentType.RUBY:
		{
			int gainedRuby = presentData.GetInt("gr");
			int ruby = presentData.GetInt("r");
			RewardTooltip.ins().AddReward(RewardTooltip.RewardType.Gem, string.Empty, gainedRuby);
			PlayerManager.ins().UpdateGem(ruby);
			break;
		}
		}
		if (presentType != PresentType.NONE && presentType != PresentType.CHEST)
		{
			RewardTooltip.ins().Show();
		}
	}

	/// <summary>
	/// The account type is sent as its int value under "y", and the reply echoes it back under the
	/// same key.
	/// </summary>
	public void bindOpenId(AccountType accountType, string openId)
	{
		ISFSObject iSFSObject = SFSObject.NewInstance();
		iSFSObject.PutInt("y", (int)accountType);
		iSFSObject.PutUtfString("i", openId);
		base.send("boic2z", "boiz2c", iSFSObject);
	}

	/// <summary>
	/// On OK, FACEBOOK switches the Facebook setting, and any other account type switches the
	/// Google setting. The two known binding conflicts show their own message boxes. SYSTEM_ERROR
	/// and unlisted results fall through to the system-error box.
	/// </summary>
	protected void onBindOpenId(Result rs, ISFSObject resp)
	{
		switch (rs)
		{
		case Result.OK:
		{
			AccountType accountType = (AccountType)resp.GetInt("y");
			string openId = resp.GetUtfString("i");
			if (accountType == AccountType.FACEBOOK)
			{
				MenuUI.ins().panel_Setting.ChangeOpenIDSwitch(ButtonType.Facebook);
			}
			else
			{
				MenuUI.ins().panel_Setting.ChangeOpenIDSwitch(ButtonType.Google);
			}
			return;
		}
		case Result.SYSTEM_ERROR:
			break;
		default:
			if (rs == Result.OPENID_ALREADY_USED)
			{
				WarningUI.Ins().BoxWarningMessage("此OpenID 已綁定其他帳號", WarningUI.ButtonsOption.OkOnly, false, 0, null);
				return;
			}
			if (rs == Result.ACCOUNT_ALREADY_BINDED)
			{
				WarningUI.Ins().BoxWarningMessage("此帳號已綁定過", WarningUI.ButtonsOption.OkOnly, false, 0, null);
				return;
			}
			break;
		}
		WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_System_Error, WarningUI.ButtonsOption.OkOnly, false, 0, false, false, null);
	}

	public void changeCharacterName(string newName)
	{
		ISFSObject iSFSObject = SFSObject.NewInstance();
		Util.PutStringToSFObject(iSFSObject, "n", newName);
		base.send("ccnc2z", "ccnz2c", iSFSObject);
	}

	/// <summary>
	/// OK reports success to the settings panel. NAME_IS_EMPTY and NAME_IS_ALREADY_CHANGED each
	/// open their own message box, and any other result shows the system-error text for 2.5
	/// seconds.
	/// </summary>
	protected void onChangeCharacterName(Result rs, ISFSObject resp)
	{
		Debug.Log("Change Character Name Result = " + rs);
		if (rs != Result.OK)
		{
			if (rs != Result.NAME_IS_EMPTY)
			{
				if (rs != Result.NAME_IS_ALREADY_CHANGED)
				{
					WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_System_Error, 2.5f);
					return;
				}
				WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_NameChanged, WarningUI.ButtonsOption.OkOnly, false, 0, false, false, null);
			}
			else
			{
				WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_RenameIsEmpty, WarningUI.ButtonsOption.OkOnly, false, 0, false, false, null);
			}
		}
		else
		{
			MenuUI.ins().panel_Setting.RenameSuccess();
		}
	}
}
