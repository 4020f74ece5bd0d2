/*
 * Holds one player or opponent entry for friend and versus lists, built either from a server data
 * object or from a local enemy table row. Each constructor fills a different subset of fields and
 * leaves the rest at their defaults. SetPVFRecord adds the win and loss counts afterwards.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;
public class Friend
{
    public int iUserNum;
    public int iSorting;
    public string strChaName;
    public short shChaLevel;
    public int iRank;
    public int iScore;
    public int iCountWin;
    public bool bIsOnline;//0 : offline, 1 : online
    public int iSkillNum;
    public string strFriendCode;
    public byte bState; //1:Alreay friend, 2 : invited, 3 : request, 4 : no state

    //PVA
    public int iPVFWin;
    public int iPVFLose;
    //PVG
    public bool isGlobal;
    public short shBoneId;
    public string[] skills;
    public byte[] skillsLv;
    public string[] avatars;
    public bool isSpecial;
    public Friend() { 
    
    }
    /// <summary>
    /// Reads a flat entry whose fields sit directly under short keys. The state and the global flag
    /// come from the caller, and the state is 0 by default.
    /// </summary>
    public Friend(ISFSObject data, byte states = 0, bool IsGlobal = false)
    {
        iUserNum = data.GetInt("u");
        strChaName = Util.GetStringFromSFSObject(data, "n");
        shChaLevel = data.GetShort("l");
        iRank = data.GetInt("r");
        iScore = data.GetInt("s");
        iCountWin = data.GetInt("w");
        bIsOnline = data.GetBool("o");
        iSkillNum = data.GetInt("k");
        strFriendCode = Util.FormatFriendCode(data.GetLong("f"));

        bState = states;
        isGlobal = IsGlobal;
    }
    public Friend(ISFSObject resp, bool IsGlobal)
    {
        isGlobal = IsGlobal;
        // This form expects its fields nested under "d". Unlike the flat form, it also reads a
        // body id and the skill, avatar and skill level arrays, but not the online flag, win count
        // or friend code.
        ISFSObject data = resp.GetSFSObject("d");
        iUserNum = data.GetInt("u");
        strChaName = Util.GetStringFromSFSObject(data, "n");
        shChaLevel = data.GetShort("l");
        iRank = data.GetInt("r");
        iScore = data.GetInt("s");
        shBoneId = data.GetShort("b");
        //技能
        ISFSArray array1 = data.GetSFSArray("sa");
        // The result always holds five skill slots, four avatar parts and five skill levels, each
        // read by index from its incoming array.
        skills = new string[5];
        for (int i = 0; i < skills.Length; i++)
        {
            skills[i] = Util.GetStringFromSFSArray(array1, i);
        }
        //外型
        ISFSArray array2 = data.GetSFSArray("aa");
        avatars = new string[4];

        for (int i = 0; i < avatars.Length; i++)
        {
            avatars[i] = Util.GetStringFromSFSArray(array2, i);
        }
        //技能等級
        ISFSArray array3 = data.GetSFSArray("sal");
        skillsLv = new byte[5];

        for (int i = 0; i < skillsLv.Length; i++)
        {
            skillsLv[i] = array3.GetByte(i);
        }
    }

    public Friend(string enemyID)
    {
        isSpecial = true;
        isGlobal = true;
        Dictionary<string, string> dataArray = TableManager.ins().get_PVG_Enemy(enemyID);
        // The user number drops the first character of the id, so an id such as f12 gives 12, and
        // GetPVA_EnemyID rebuilds f12 from it.
        iUserNum = int.Parse(enemyID.Substring(1));
        strChaName = Localization.ins().Get_Text("name_pvf_enemy_" + enemyID);
        shChaLevel = short.Parse(dataArray["lv"]);
        iRank = int.Parse(dataArray["rank"]);
        iScore = 0;
    }

    public string GetPVA_EnemyID
    {
        get { return "f" + iUserNum; }
    }
    public void SetPVFRecord(int win, int lose)
    {
        iPVFWin = win;
        iPVFLose = lose;
    }
}
