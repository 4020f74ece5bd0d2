/*
 * Keeps five client-side lists in memory: avatar ids, buddy numbers, item ids, skill ids and PVF
 * entries. Each list is stored under its own SaveDataSystem key. A single lazily created instance
 * loads every list when it is constructed, and it creates and saves an empty list for any key with
 * no save. The add and clear methods change only memory, so a caller must call the matching Save
 * method to persist a change.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClientSaveDataManager
{
	/// <summary>
	/// Each constant is the save key for one list; loading and saving a list both use the same key.
	/// </summary>
	public const string AVATARS_CLIENT_DATA_SAVE = "AvatarClientData";
	public const string BUDDIES_CLIENT_DATA_SAVE = "BuddiesClientData";
	public const string ITEMS_CLIENT_DATA_SAVE = "ItemsClientData";
	public const string SKILLS_CLIENT_DATA_SAVE = "SkillsClientData";
	public const string PVFDATA_CLIENT_DATA_SAVE = "PVFDataClientData";
    static ClientSaveDataManager pIns;

    AvatarsClientData pAvatars;
    BuddiesClientData pBuddies;
    ItemsClientData pItems;
    SkillsClientData pSkills;
    PVFDataClientData pPVFDatas;

    public ClientSaveDataManager()
    {
        if (SaveDataSystem.DoesSaveGameExist(AVATARS_CLIENT_DATA_SAVE))
        {
            // The "as" cast gives null instead of throwing when the stored object is of another
            // type.
            pAvatars = SaveDataSystem.LoadGame(AVATARS_CLIENT_DATA_SAVE) as AvatarsClientData;
        }
        else
        {
            // A missing save gets an empty list that is written at once, so the next launch takes
            // the load path.
            pAvatars = new AvatarsClientData();
            pAvatars.datas = new List<long>();
            SaveAvatars();
        }

        if (SaveDataSystem.DoesSaveGameExist(BUDDIES_CLIENT_DATA_SAVE))
        {
            pBuddies = SaveDataSystem.LoadGame(BUDDIES_CLIENT_DATA_SAVE) as BuddiesClientData;
        }
        else
        {
            pBuddies = new BuddiesClientData();
            pBuddies.datas = new List<int>();
            SaveBuddies();
        }

        if (SaveDataSystem.DoesSaveGameExist(ITEMS_CLIENT_DATA_SAVE))
        {
            pItems = SaveDataSystem.LoadGame(ITEMS_CLIENT_DATA_SAVE) as ItemsClientData;
        }
        else
        {
            pItems = new ItemsClientData();
            pItems.datas = new List<long>();
            SaveItems();
        }

        if (SaveDataSystem.DoesSaveGameExist(SKILLS_CLIENT_DATA_SAVE))
        {
            pSkills = SaveDataSystem.LoadGame(SKILLS_CLIENT_DATA_SAVE) as SkillsClientData;
        }
        else
        {
            pSkills = new SkillsClientData();
            pSkills.datas = new List<string>();
            SaveSkills();
        }

        if (SaveDataSystem.DoesSaveGameExist(PVFDATA_CLIENT_DATA_SAVE))
        {
            pPVFDatas = SaveDataSystem.LoadGame(PVFDATA_CLIENT_DATA_SAVE) as PVFDataClientData;
        }
        else
        {
            pPVFDatas = new PVFDataClientData();
            pPVFDatas.datas = new List<int>();
            SavePVFDatas();
        }
    }

    /// <summary>
    /// The first call runs the constructor, which reads or writes all five saves before returning.
    /// </summary>
    public static ClientSaveDataManager getIns()
    {
        if (pIns == null)
        {
            pIns = new ClientSaveDataManager();
        }

        return pIns;
    }

	#region save to file:
    /// <summary>
    /// Each Save method writes the whole object under its key, replacing the previous save.
    /// </summary>
    public void SaveAvatars()
    {
      SaveDataSystem.SaveData(pAvatars, AVATARS_CLIENT_DATA_SAVE);
    }

    public void SaveBuddies()
    {
      SaveDataSystem.SaveData(pBuddies, BUDDIES_CLIENT_DATA_SAVE);
    }

    public void SaveItems()
    {
      SaveDataSystem.SaveData(pItems, ITEMS_CLIENT_DATA_SAVE);
    }

    public void SaveSkills()
    {
      SaveDataSystem.SaveData(pSkills, SKILLS_CLIENT_DATA_SAVE);
    }

    public void SavePVFDatas()
    {
      SaveDataSystem.SaveData(pPVFDatas, PVFDATA_CLIENT_DATA_SAVE);
    }
	#endregion

	#region clear
    /// <summary>
    /// The clear methods do not save, so the cleared state persists only after the matching Save
    /// method runs.
    /// </summary>
    public void clearAvatars()
    {
        pAvatars.datas.Clear();
    }

    public void clearBuddies()
    {
        pBuddies.datas.Clear();
    }

    public void clearItems()
    {
        pItems.datas.Clear();
    }

    public void clearSkills()
    {
        pSkills.datas.Clear();
    }

    public void clearPVFDatas()
    {
        pPVFDatas.datas.Clear();
    }

	#endregion

	#region get and add
    public AvatarsClientData getAvatars()
    {
        return pAvatars;
    }

    public BuddiesClientData getBuddies()
    {
        return pBuddies;
    }

    public ItemsClientData getItems()
    {
        return pItems;
    }

    public SkillsClientData getSkills()
    {
        return pSkills;
    }

    public PVFDataClientData getPVFDatas()
    {
        return pPVFDatas;
    }

    /// <summary>
    /// The add methods do not check for duplicates, so the same id can appear more than once.
    /// </summary>
    public void addAvatar(long id)
    {
        pAvatars.datas.Add(id);
    }

    public void addBuddy(int userNum)
    {
        pBuddies.datas.Add(userNum);
    }

    public void addItem(long id)
    {
        pItems.datas.Add(id);
    }

    public void addSkill(string id)
    {
        pSkills.datas.Add(id);
    }

    public void addPVFData(int user)
    {
        pPVFDatas.datas.Add(user);
    }

    public void removeSkill(string id)
    {
       
    }

	#endregion

}
