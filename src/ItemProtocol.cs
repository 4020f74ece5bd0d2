/*
 * Handles equipment (avatar) and item server commands. Public methods send a request paired with
 * its expected response, onResponse routes responses to handlers by command, and handlers update
 * PlayerManager, ClientSaveDataManager or WarningUI. The equip list handler rebuilds both the
 * saved avatar ids and the PlayerManager avatars, while the item list handler rebuilds the saved
 * item ids. create stores the single instance that GetIns returns.
 */
using UnityEngine;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

/// <summary>
/// Item Protocol
/// 
/// Login後進入room前要先取得
/// - Equip List
/// User info 收到後馬上取得
/// - Item List
/// </summary>
public class ItemProtocol : BaseProtocol 
{
	private static ItemProtocol pIns = null;
	
	public ItemProtocol(ProtocolManager pm) : base(pm) { }
	
	public static void create(ProtocolManager pm)
	{
		pIns = new ItemProtocol(pm);
	}
	
	public static ItemProtocol GetIns()
	{
		return pIns;
	}
	

	/// <summary>
	/// Returns false for any command not listed, so it is not treated as handled.
	/// </summary>
	public override bool onResponse(string cmd, Result rs, ISFSObject resp)
	{
		switch(cmd)
		{
		case "guez2c":
			onGetUserEquips(rs, resp);
			break;
		case "cuez2c":
			onChangeUsingEquip(rs, resp);
			break;
		case "gutz2c":
			onGetUserItems(rs, resp);
			break;
		case "uiz2c":
			onUseItem(rs, resp);
			break;
		case "chez2c":
			onCheckHaveNewAvatar(rs, resp);
			break;
		case "chiz2c":
			onCheckHaveNewItem(rs, resp);
			break;
		default :
			return false;
		}
		return true;
	}
	
	public void getUserEquips()
	{
		send("guec2z",
             "guez2c", 
             SFSObject.NewInstance()
             );
	}
	
	protected void onGetUserEquips(Result rs, ISFSObject resp)
	{
		// A failed result returns silently, leaving the current avatars and saved ids unchanged.
		if (rs != Result.OK)
        {
            return;
        }

        ISFSObject equip_json = resp.GetSFSObject("e");
        
        Debug.Log("------ get equip data ------");

        ISFSArray sfsArr4Avatar = equip_json.GetSFSArray("a");
        // The number of avatar entries becomes the unlocked slot count; for example, three entries
        // give UnlockAvatarSlots = 3.
        int slot_num = sfsArr4Avatar.Size();
        PlayerManager.ins().UnlockAvatarSlots = slot_num;
        ClientSaveDataManager save = ClientSaveDataManager.getIns();
        // Saved avatar ids are cleared first so the stored list matches only this response, and
        // SaveAvatars runs once after the loop.
        save.clearAvatars();
        for (int i=0; i<sfsArr4Avatar.Size(); i++)
        {
            ISFSObject avatarObj = sfsArr4Avatar.GetSFSObject(i);
            InventorySys.AvatarItem avatarItem = new InventorySys.AvatarItem(avatarObj);
            save.addAvatar(avatarItem.lid);
            PlayerManager.ins().AddAvatar(avatarItem);
        }
        save.SaveAvatars();

        // The "u" array of avatar ids goes to UserEquipAvatars, and only after every avatar has
        // been added to PlayerManager.
        long[] avatar_ids = equip_json.GetLongArray("u");
		PlayerManager.ins().UserEquipAvatars(avatar_ids);
    }
	
	
	
	// ============= Change Using Equip
	public void changeUsingEquip(long equipId, short pos = 0)
	{
		
		// Sends the equipment id together with a slot position, which is 0 when the caller gives
		// none.
		ISFSObject obj = SFSObject.NewInstance();
		obj.PutLong("e", equipId);
        obj.PutShort("p", pos);
		send("cuec2z",
		     "cuez2c",
		     obj
		     );
	}
	
	protected void onChangeUsingEquip(Result rs, ISFSObject resp)
	{
		Debug.Log("Change using equip : "+rs);
		switch(rs)
		{
		case Result.OK :
            long[] avatar_ids = resp.GetLongArray("u");
			PlayerManager.ins().UserEquipAvatars(avatar_ids);
			break;
			
		// Each known failure code shows its own OK-only warning box; any other code shows the
		// Warn_ChSkill_SysErr box.
		case Result.NO_THIS_EQUIP:
			WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_NoItem, WarningUI.ButtonsOption.OkOnly);
			break;
			
		case Result.IS_USING_EQUIP:
			WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_ItemUsed, WarningUI.ButtonsOption.OkOnly);
			break;
			
		case Result.NOT_USING_EQUIP:
			WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_NotUsed, WarningUI.ButtonsOption.OkOnly);
			break;
            
        case Result.NOT_SELF_BONE:
            WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_NotSelfItem, WarningUI.ButtonsOption.OkOnly);
            break;

        case Result.USING_INDEX_ERROR:
            WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_IndexError, WarningUI.ButtonsOption.OkOnly);
            break;
			
		default :
			WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_ChSkill_SysErr, WarningUI.ButtonsOption.OkOnly);
			break;
		}
	}
	
	// ============ Get User Item
	
	public void getUserItems()
	{
		send("gutc2z",
             "gutz2c", 
             SFSObject.NewInstance()
             );
	}
	
	protected void onGetUserItems(Result rs, ISFSObject resp)
	{
		if (rs != Result.OK) 
        {
            return;
        }

        ISFSObject item_json = resp.GetSFSObject("e");

        ISFSArray sfsArr = item_json.GetSFSArray("a");
        int cnt = sfsArr.Size();
        ClientSaveDataManager save = ClientSaveDataManager.getIns();
        // Saved item ids are cleared, then rebuilt from the "i" value of each "a" entry.
        save.clearItems();
        for (int i = 0; i < sfsArr.Size(); i++)
        {
            ISFSObject itemObj = sfsArr.GetSFSObject(i);
            long lid = itemObj.GetLong("i");
            int item_id = itemObj.GetInt("o");
            string slotNo = itemObj.GetUtfString("t");
            long count = itemObj.GetLong("c");
            int lv = itemObj.GetInt("a");
            save.addItem(lid);
        }

        long[] equip_ids = item_json.GetLongArray("u");
	}
	
	public void useItem(string item_id)
	{
		
		ISFSObject obj = SFSObject.NewInstance();
		obj.PutUtfString("i", item_id);
		send("uic2z",
		     "uiz2c",
		     obj
		     );
	}
	
	protected void onUseItem(Result rs, ISFSObject resp)
	{
		// Every result case, OK included, takes no action.
		switch(rs)
		{
		case Result.OK :
			
			break;
		
		case Result.ITEM_CAN_NOT_USE :
			
			break;
		
		case Result.NO_THIS_ITEM :
			
			break;
		default:
			break;
		}

	}

	// 2014.2.27 有無新裝備
	public void checkHaveNewAvatar()
	{
		send("chec2z",
             "chez2c",
             SFSObject.NewInstance()
             );
	}

	protected void onCheckHaveNewAvatar(Result rs, ISFSObject resp)
	{
		if (rs != Result.OK) 
        {
            return;
        }

        bool have = resp.GetBool("c");
	}

	// 2014.2.27 有無新物品
	public void checkHaveNewItem()
	{
		send("chic2z",
             "chiz2c",
             SFSObject.NewInstance()
             );
	}
	
	protected void onCheckHaveNewItem(Result rs, ISFSObject resp)
	{
		if (rs != Result.OK) 
        {
            return;
        }

        bool have = resp.GetBool("c");
    }
}
