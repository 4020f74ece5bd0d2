/*
 * Handles the client side of skill messages. Public methods send short-keyed SFSObject requests,
 * each paired with a response command, and onResponse routes every reply to a protected handler.
 * The handlers push results into PlayerManager and the equip or town menus, and the full skill
 * load also rewrites the locally saved skill list. create sets the static instance that GetIns
 * returns. Several failure results are matched but take no action.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using System;
using InventorySys;

public class SkillProtocol : BaseProtocol
{

	private static SkillProtocol pIns = null;

	public SkillProtocol(ProtocolManager pm) : base(pm)
	{

	}

	public static void create(ProtocolManager pm)
	{
		pIns = new SkillProtocol(pm);
	}

	public static SkillProtocol GetIns()
	{
		return pIns;
	}

	/// <summary>
	/// Returns true for this class's response commands and false for anything else.
	/// </summary>
	public override bool onResponse(string cmd, Result rs, ISFSObject resp)
	{
		switch(cmd)
		{
			// * Get user skills
			case "gukz2c":
			
				onGetUserSkills(rs, resp);
			
			break;

			// * Change Using
			case "cukz2c":
				
				onChangeUsingSkill(rs, resp);

			break;

			// * Skill lv up
			case "sluz2c":

				onSkillLevelUp(rs, resp);

			break;

			// * Skill change (skill group)
			case "cnsz2c":

				onChangeNowSkillSet(rs, resp);

			break;

			// * have unread new skill
			case "chsz2c":

				onCheckHaveNewSkill(rs, resp);

			break;

			// * change skill to new
			case "skbz2c":

				onChangeSkillsBySet(rs, resp);

			break;

			default:
				return false;
		}
		return true;
	}

	public void getUserSkills()
	{
		send("gukc2z", "gukz2c", SFSObject.NewInstance());
	}

	/// <summary>
	/// Unlocked slots equal the size of the "s" array, so six entries give six slots. The local
	/// save is cleared, refilled with every skill id and saved once, so it holds exactly the
	/// server's list. The group index "n" is set before the equipped ids "u" are applied.
	/// </summary>
	protected void onGetUserSkills(Result rs, ISFSObject resp)
	{
		if(rs != Result.SUCCESS) return;

		ISFSObject k = resp.GetSFSObject("k");

		// 氣球數
		ISFSArray userSkills = k.GetSFSArray("s");
		int l = userSkills.Size();
		Debug.Log("maxSpace " + l);
		PlayerManager.ins().UnlockSkillSlots = l;
		

		// 存下來的技能
		ClientSaveDataManager cdm = ClientSaveDataManager.getIns();
		cdm.clearSkills();

		// 玩家已裝備的技能， 要一起讀進來
		for(int i = 0; i < userSkills.Size(); i++)
		{
			ISFSObject skilldata = userSkills.GetSFSObject(i);
			SkillItem item = new SkillItem(skilldata);
			cdm.addSkill(item.id);
			PlayerManager.ins().UserSkill(item);
		}

		cdm.SaveSkills();

		// 使用中技能
		string[] us = k.GetUtfStringArray("u");
		PlayerManager.ins().SkillGroupIndex = k.GetByte("n");
		PlayerManager.ins().UserEquipSkills(us);
	}

	/// <summary>
	/// Set and slot index go out as "t" and "i"; skillId defaults to "0" when omitted.
	/// </summary>
	public void changeUsingSkill(int set, int index, string skillId = "0")
	{
		ISFSObject param = SFSObject.NewInstance();
		param.PutInt("t", set);
		param.PutInt("i", index);
		param.PutUtfString("s", skillId);
		send("cukc2z", "cukz2c", param);
	}

	/// <summary>
	/// Only success changes state, replacing the equipped list with the returned "u" array; every
	/// failure result is ignored.
	/// </summary>
	protected void onChangeUsingSkill(Result rs, ISFSObject resp)
	{
		Debug.Log("Change using skill " + rs);
		switch(rs)
		{
			case Result.SUCCESS:
				string[] us = resp.GetUtfStringArray("u");
				byte group = resp.GetByte("n");

				PlayerManager.ins().UserEquipSkills(us);
			break;

			case Result.NOT_HAVE_THIS_SKILL:
			
			break;

			case Result.DUPLICATE_USING_SKILL:
			
			break;

			case Result.USING_INDEX_ERROR:
			
			break;

			default:
			
			break;
		}

	}

	public void skillLevelUp(string skillId)
	{
		ISFSObject param = SFSObject.NewInstance();
		param.PutUtfString("s", skillId);
		Debug.Log("skill lv up " + skillId);
		send("sluc2z", "sluz2c", param);
	}

	/// <summary>
	/// On success, energy refills to the maximum only when the returned level differs from
	/// CharLevel and energy is below the maximum. That comparison reads CharLevel before
	/// UpdateSkill receives the new level. Gold is then replaced with "g". Failures show box
	/// warnings.
	/// </summary>
	protected void onSkillLevelUp(Result rs, ISFSObject resp)
	{
		Debug.Log("Skill level up : " + rs);

		switch(rs)
		{
			case Result.SUCCESS:

				ISFSObject us = resp.GetSFSObject("s");
				SkillItem item = new SkillItem(us);

				short charLev = resp.GetShort("l");
				long charExp = resp.GetLong("e");
				long newGold = resp.GetLong("g");

				Debug.Log("charLev " + charLev + " charExp " + charExp);
				// Energy refresh for level up
				if(PlayerManager.ins().CharLevel != charLev &&
					PlayerManager.ins().EnergyNow < PlayerManager.ins().EnergyMax)
				{
					PlayerManager.ins().EnergyNow = PlayerManager.ins().EnergyMax;
				}
				PlayerManager.ins().UpdateSkill(charLev, charExp, item.id, (byte)item.lv, item.exp);
				
				PlayerManager.ins().UpdateGold(newGold);

			break;

			case Result.NOT_HAVE_THIS_SKILL:
				WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_NoHaveSkill);
			break;

			case Result.IS_MAX_LEVEL:
				WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_LvUpperLimit);
			break;

			case Result.EXP_NOT_ENOUGH:
				WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_ExpLack_LvUp);
			break;

			case Result.SILVER_NOT_ENOUGH:
				WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_GoldLack_LvUp);
			break;

			default:
				WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_System_Error);
			break;
		}
	}

	public void changeNowSkillSet(int set)
	{
		ISFSObject param = SFSObject.NewInstance();
		param.PutInt("s", set);
		send("cnsc2z", "cnsz2c", param);
	}

	/// <summary>
	/// Success stores the returned index "s" and redraws the equip panel's skill group.
	/// USING_INDEX_ERROR is silent, and other results warn.
	/// </summary>
	protected void onChangeNowSkillSet(Result rs, ISFSObject resp)
	{
		switch(rs)
		{
			case Result.SUCCESS:
				PlayerManager.ins().SkillGroupIndex = resp.GetInt("s");
				MenuUI.ins().panel_Equip.SkillGroupDisplay();

			break;

			case Result.USING_INDEX_ERROR:
			break;

			default:
				WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_System_Error);
			break;

		}
	}

	public void checkHaveNewSkill()
	{
		send("chsc2z", "chsz2c", SFSObject.NewInstance());
	}

	/// <summary>
	/// The "c" flag sets or clears the new-item marker on the Equip tab.
	/// </summary>
	protected void onCheckHaveNewSkill(Result rs, ISFSObject resp)
	{
		if(rs != Result.SUCCESS)
			return;
		
		bool isHave = resp.GetBool("c");
		MenuUI.ins().panel_Town.HaveNewSomething(TownUI.UnderTab.Equip, isHave);
	}

	/// <summary>
	/// set is cast to a byte before sending, so 257 would go out as 1.
	/// </summary>
	public void changeSkillsBySet(int set, string[] skills)
	{
		ISFSObject param = SFSObject.NewInstance();
		param.PutByte("s", (byte)set);
		param.PutUtfStringArray("k", skills);
		send("skbc2z", "skbz2c", param);
	}

	/// <summary>
	/// Every listed failure returns silently. On success MenuUI is preferred; if only NoviceUI
	/// exists it equips the skill and also gets a global click. If neither exists, or the result is
	/// unlisted, nothing happens.
	/// </summary>
	protected void onChangeSkillsBySet(Result rs, ISFSObject resp)
	{
		Debug.Log("On Change Random Skill : " + rs);
		switch(rs)
		{
			case Result.USING_INDEX_ERROR:
			return;

			case Result.NOT_HAVE_THIS_SKILL:
			return;

			case Result.DUPLICATE_USING_SKILL:
			return;

			case Result.SYSTEM_ERROR:
			return;

			case Result.SUCCESS:
				if(MenuUI.ins() != null)
				{
					MenuUI.ins().panel_Equip.EquipRandomSkill();
				}
				else if(NoviceUI.ins() != null)
				{
					NoviceUI.ins().panel_Equip.EquipRandomSkill();
					NoviceUI.ins().OnGlobalClick();
				}
			return;
		}
	}

}
