/*
 * Holds the logged-in player's account, character, currency, rank and system state in one
 * MonoBehaviour that other code reaches through ins(). Callers push data in through bulk setters
 * such as AccountInfo, CharInfo and SystemInfo, and the currency and energy setters raise events
 * so the UI can react. Owned skills and avatars live in lists; the equip calls rebuild the
 * slot-ordered equipSkills and equipAvatars lists and drive the menu or novice UI and the avatar
 * models. Character level changes that come with a skill upgrade are staged by UpdateSkill and
 * applied later by CheckCharLvUp. Enemy politician skill sets are built from the enemy table by
 * SetPoliticianSkills.
 */
using UnityEngine;
using InventorySys;
using System.Collections.Generic;
using System.Globalization;

public class PlayerManager : MonoBehaviour
{
    private InGameSetting inGameSetting;

	public UIOpenChest uiOpenChest;
    public int UnlockSkillSlots { get; set;}
    public int UnlockAvatarSlots { get; set; }
    private int unlockItemSlots;

    /// <summary>
    /// Row from the rank table last fetched by GetRankIcon, keyed by column name.
    /// </summary>
    private Dictionary<string, string> _rank = new Dictionary<string, string>();
    private PlayerSkill playerSkill;

    /// <summary>
    /// All skills the player owns; lookups by id scan it in order and take the first match.
    /// </summary>
    public List<SkillItem> skills = new List<SkillItem>();
    private SkillItem ski;

    /// <summary>
    /// Equipped skills in slot order, five slots per group; an empty slot holds a default SkillItem
    /// so indexes stay aligned with the incoming slot list.
    /// </summary>
    public List<SkillItem> equipSkills = new List<SkillItem>();

    public List<AvatarItem> avatars = new List<AvatarItem>();
    /// <summary>
    /// Equipped avatars in slot order, with a default AvatarItem in an empty slot so
    /// UserEquipAvatars can compare entries by position.
    /// </summary>
    public List<AvatarItem> equipAvatars = new List<AvatarItem>();
    AvatarItem avi;
    private Dictionary<string, string> skillContent = new Dictionary<string, string>();
    /// <summary>
    /// Last skill-level table row read by the private UpdateSkill overload.
    /// </summary>
    private Dictionary<string, string> skillLvInfo = new Dictionary<string, string>();
    private Dictionary<string, string> avatarContent = new Dictionary<string, string>();

    #region 玩家信息
    private int userNum;
    private string charName = string.Empty;
    private string roleId = string.Empty;
    private string bodyId = string.Empty;
    private string friendCode;

    private byte userPermission;
    private bool bindFB;
    private bool bindGoogle;

    #region 角色信息
    private int gem; // 寶石
    private long bonus; // 贈點
    private long gold; // 金幣
    private short chaLevel;
    private long charExp;
    private short energyMax; // 體力最大值
    private short energyNow; // 體力目前值
    private string userIntro;

    //Rank
    private bool isCanReceiveRankUpgradeReward;
    private bool isCanReceiveRankDailyPay;

    private int pvf_Win;
    private int pvf_Lose;
    private int pve_Win;
    private int pve_Lose;
    private int pvp_Win;
    private int pvp_Lose;
    private int pvp_RecentWin;
    private int pvp_RecentLose;
    private int rankId;
    /// <summary>
    /// Rank held before the last change; 0 means no change is pending, which IsRankLevelUp and
    /// IsVarietyRank rely on.
    /// </summary>
    private int preRank;
    private int pvpScore;

    private int[] ranking;
    private int pvf_GetRewardCount;
    private int pvf_RefreshCount;
    #endregion

    #region 系统信息
    //SystemInfo
    private long serverTime;
    private long nextEnergyTime;
    private bool isHaveNewMail;
    private byte timeChestCount;
    private long nextAddTimeChest;
    private short fanChestCount;
    private byte fanChestGetCount;
    public byte rankGameWeek;
    #endregion

    #region 角色數值
    private int charHp;
    private float charSize;
    private float charMass;
    private float initMoveForce;
    #endregion

    /// <summary>
    /// Character level and exp staged by the public UpdateSkill overload and applied by
    /// CheckCharLvUp; both at 0 means nothing is staged.
    /// </summary>
    private short CharLevelTemp;
    private long CharExpTemp;

    /// <summary>
    /// Selects which block of five entries in equipSkills GetCurrentEquipSkills returns.
    /// </summary>
    private int skillGroupIndex;

    public int selectPoliticianID;
    #endregion

    public int buyPVFRewardTimes;
    public int challengeRank;
    public bool isPvTRegister;
    public int enemyPoliticianID;

    /// <summary>
    /// One skill list per enemy politician, at index p - 1 for p = 1 to 3, filled by
    /// SetPoliticianSkills.
    /// </summary>
    private List<List<SkillItem>> politicianSkills = new List<List<SkillItem>>();
    /// <summary>
    /// Scratch buffers that SetPoliticianSkills reuses for each politician and clears after each
    /// one.
    /// </summary>
    private List<string> pEquipSkills = new List<string>();
    private List<int> pEquipSkillsLv = new List<int>();

    #region 委派
    public delegate void UpdateSkillHandler(string id);
    public event UpdateSkillHandler OnSkillUpdate;
    public delegate void UpdateAvatarHandler(string id);
    public event UpdateAvatarHandler OnAvatarUpdate;
    public delegate void UpdateGemHandler(int value);
    public event UpdateGemHandler OnGemUpdate;
    public delegate void UpdateGoldHandler(long value);
    public event UpdateGoldHandler OnGoldUpdate;
    public delegate void UpdateEnergyHandler(short value);
    public event UpdateEnergyHandler OnEnergyUpdate;
    public delegate void UpdateBonusHandler(long value);
    public event UpdateBonusHandler OnBonusUpdate;
    #endregion
    /// <summary>
    /// Cached instance returned by ins(); it is set either by Awake or by the first ins() scene
    /// search.
    /// </summary>
    private static PlayerManager pIns;

    /// <summary>
    /// Returns the cached instance and falls back to a scene search when Awake has not run yet; the
    /// result is null if the scene has no PlayerManager.
    /// </summary>
    public static PlayerManager ins()
    {
        if (pIns == null) pIns = FindObjectOfType((typeof(PlayerManager))) as PlayerManager;
		return pIns;	
	}
	
	void Awake(){

        // Overwrites any instance found earlier by ins(), so the most recently awakened component
        // is the one returned.
        pIns = this;

    }
    #region PlayerInfo

    public int UserNum
    {
        get
        {
            return userNum;
        }
        private set
        {
            userNum = value;
        }
    }

    public string FriendCode
    {
        get
        {
            return friendCode;
        }
        set
        {
            friendCode = value;
        }
    }

    /// <summary>
    /// The setter raises OnGemUpdate on every assignment, even when the value is unchanged; bonus,
    /// gold and energy follow the same pattern.
    /// </summary>
    public int UserGem
    {
        get
        {
            return gem;
        }
        set
        {
            gem = value;
            if (OnGemUpdate != null)
            {
                OnGemUpdate(gem);
            }
        }
    }

    public long UserBonus
    {
        get
        {
            return bonus;
        }
        set
        {
            bonus = value;
            if (OnBonusUpdate != null)
            {
                OnBonusUpdate(bonus);
            }
        }
    }

    public byte UserPermission
    {
        get
        {
            return userPermission;
        }
        set
        {
            userPermission = value;
        }
    }

    public bool BindFB
    {
        get
        {
            return bindFB;
        }
        set
        {
            bindFB = value;
        }
    }

    public bool BindGoogle
    {
        get
        {
            return bindGoogle;
        }
        set
        {
            bindGoogle = value;
        }
    }

    public short CharLevel
    {
        get
        {
            return chaLevel;
        }
        // Assigns only when the value differs, and it raises no event either way.
        set { if (value != chaLevel) { chaLevel = value; } }
    }
	
	public string CharName
	{
		get
		{
			return charName;
		}
		private set
		{
			charName = value;
		}
    }

    public string RoleId
    {
        get
        {
            return roleId;
        }
        private set
        {
            roleId = value;
        }
    }

    public string BodyId
    {
        get
        {
            return bodyId;
        }
        set
        {
            bodyId = value;
        }
    }

    /// <summary>
    /// Returns the second '_'-separated part of BodyId, so "a_b_c" gives "b"; a BodyId without '_',
    /// including an empty one, throws IndexOutOfRangeException.
    /// </summary>
    public string BodyEquipId()
    {
        return bodyId.Split('_')[1];
    }

    public long CharExp
    {
        get
        {
            return charExp;
        }
        set
        {
            charExp = value;
        }
    }

    public short EnergyMax
    {
        get
        {
            return energyMax;
        }

        private set
        {
            energyMax = value;
        }
    }

    public short EnergyNow
    {
        get
        {
            return energyNow;
        }
        set
        {
            energyNow = value;
            if (OnEnergyUpdate != null)
            {
                OnEnergyUpdate(energyNow);
            }
        }
    }

    public int PVF_Win
    {
        get
        {
            return pvf_Win;
        }

        private set
        {
            pvf_Win = value;
        }
    }

    public int PVF_Lose
    {
        get
        {
            return pvf_Lose;
        }

        private set
        {
            pvf_Lose = value;
        }
    }

    public int PVE_Win
    {
        get
        {
            return pve_Win;
        }

        private set
        {
            pve_Win = value;
        }
    }

    public int PVE_Lose
    {
        get
        {
            return pve_Lose;
        }

        private set
        {
            pve_Lose = value;
        }
    }

    public int PVP_Win
    {
        get
        {
            return pvp_Win;
        }

        private set
        {
            pvp_Win = value;
        }
    }

    public int PVP_Lose
    {
        get
        {
            return pvp_Lose;
        }

        private set
        {
            pvp_Lose = value;
        }
    }

    public int PVP_RecentWin
    {
        get { return pvp_RecentWin; }
        private set { pvp_RecentWin = value; }
    }

    public int PVP_RecentLose
    {
        get { return pvp_RecentLose; }
        private set { pvp_RecentLose = value; }
    }

    public float RecentWinRate
    {
        get
        {
            // Returns the recent PVP win ratio only once enough recent games exist. The minimum
            // comes from the current rank's probability_limit and is raised to 1, so the division
            // below never divides by zero. Example: a limit of 10 with 6 wins and 3 losses gives 9
            // games and returns 0; 7 wins and 3 losses give 10 games and return 0.7.
            TableManager table = TableManager.ins();

            // PVP總場次必須超過機率計算最低場次才計算
            Dictionary<string, string> rankdata = table.get_Rank_Data("" + UserRankId);
            // Throws KeyNotFoundException if the row lacks the column and FormatException if its
            // value is not an integer.
            int rankPlayCountMin = int.Parse(rankdata["probability_limit"]);

            if (rankPlayCountMin < 1)
            {
                rankPlayCountMin = 1;
            }

            int totalPlayCount = PVP_RecentWin + PVP_RecentLose;
            if (totalPlayCount < rankPlayCountMin)
            {
                return 0;
            }

            // Adding 0.0f forces float division; integer division would give 0 for any ratio below
            // 1.
            return (PVP_RecentWin + 0.0f) / totalPlayCount;
        }
    }

    /// <summary>
    /// Returns the same array that was passed to Ranking, so any change to it is seen on both
    /// sides.
    /// </summary>
    public int[] MyRanking
    {
        get { return ranking; }
        private set { ranking = value; }
    }

    public int PVF_GetRewardCount
    {
        get { return pvf_GetRewardCount; }
        private set { pvf_GetRewardCount = value; }
    }

    public int PVF_RefreshCount
    {
        get { return pvf_RefreshCount; }
        private set { pvf_RefreshCount = value; }
    }

    public void SetPVFGetRewardCount(int count) {
        PVF_GetRewardCount = count;
    }

    public void SetGlobalPVFRefreshCount(int count)
    {
        PVF_RefreshCount = count;
    }
        
    public string UserIntro
    {
        get
        {
            return userIntro;
        }

        private set
        {
            userIntro = value;
        }
    }

    public int UserRankId
    {
        get { return rankId; }

        private set
        {
            rankId = value;
        }
    }

    public int PreviousRank
    {
        get
        {
            return preRank;
        }
    }

    public int PVPScore
    {
        get { return pvpScore; }
        set { pvpScore = value; }
    }

    public long UserGold
    {
        get
        {
            return gold;
        }
        set
        {
            gold = value;
            if (OnGoldUpdate != null)
            {
                OnGoldUpdate(gold);
            }
        }
    }

    public int CharHp
    {
        get
        {
            return charHp;
        }
        set
        {
            charHp = value;
        }
    }

    public float CharSize
    {
        get
        {
            return charSize;
        }
        set
        {
            charSize = value;
        }
    }

    public float CharMass
    {
        get
        {
            return charMass;
        }
        set
        {
            charMass = value;
        }
    }

    public int ChallengeRank
    {
        get { return challengeRank; }
        set { challengeRank = value; }
    }

    /// <summary>
    /// True only when a previous rank is recorded and the current rank id is higher; preRank 3 with
    /// rank 5 gives true, and preRank 0 always gives false.
    /// </summary>
    public bool IsRankLevelUp
    {
        get
        {
            if (preRank == 0)
                return false;
            else
                return (UserRankId > preRank);
        }
    }

    /// <summary>
    /// Reports whether a rank change is pending; setting it to false clears preRank, while setting
    /// it to true changes nothing.
    /// </summary>
    public bool IsVarietyRank
    {
        get
        {
            return (preRank != 0);
        }
        set
        {
            if (!value)
                preRank = 0;
        }
    }

    public bool IsCanReceiveRankUpgradeReward
    {
        get { return isCanReceiveRankUpgradeReward; }
        set { isCanReceiveRankUpgradeReward = value; }
    }

    public bool IsCanReceiveRankDailyPay
    {
        get { return isCanReceiveRankDailyPay; }
        set { isCanReceiveRankDailyPay = value; }
    }
    #endregion

    #region SystemInfo

    public long ServerTime
    {
        get { return serverTime; }
        set { serverTime = value; }
    }

    public long NextEnergyTime
    {
        get { return nextEnergyTime; }
        set { nextEnergyTime = value; }
    }

    public bool IsHaveNewMail
    {
        get { return isHaveNewMail; }
        set { isHaveNewMail = value; }
    }

    public byte TimeChestCount
    {
        get { return timeChestCount; }
        set { timeChestCount = value; }
    }

    public long NextAddTimeChest
    {
        get { return nextAddTimeChest; }
        set { nextAddTimeChest = value; }
    }

    public short FanChestCount
    {
        get { return fanChestCount; }
        set { fanChestCount = value; }
    }

    public byte FanChestGetCount
    {
        get { return fanChestGetCount; }
        set { fanChestGetCount = value; }
    }

    public byte RankGameWeek
    {
        get { return rankGameWeek; }
        set { rankGameWeek = value; }
    }

    #endregion

    #region 角色Skill

    public int SkillGroupIndex {
        get { return skillGroupIndex; }
        set { skillGroupIndex = value; }
    }

    #endregion

    #region 對戰角色ID

    /// <summary>
    /// Recomputed on each read from the two public politician ids, so it follows whatever values
    /// they hold at that moment.
    /// </summary>
    public int MatchID {
        get { return selectPoliticianID + enemyPoliticianID - 20003; }
    }

    #endregion

    #region Basic

    //設置帳號基本訊息
    public void AccountInfo(int userNum, string friendCode, int userPoint, int bonusPoint, byte userPermission, string fb_id, string google_id)
    {
        // Gem and bonus go through their properties, so OnGemUpdate and OnBonusUpdate fire during
        // this call.
        UserNum = userNum;
        FriendCode = friendCode;
        UserGem = userPoint;
        UserBonus = bonusPoint;
        UserPermission = userPermission;
        UnityEngine.Debug.LogError("=== fb_id === " + fb_id );

        // Each binding flag depends only on whether the id equals string.Empty; a null id compares
        // unequal and so counts as bound.
        if (fb_id == string.Empty)
        {
            BindFB = false;
        }
        else
        {
            BindFB = true;
        }

        if (google_id == string.Empty)
        {
            bindGoogle = false;
        }
        else
        {
            bindGoogle = true;
        }
    }

    //設置幣別資訊
    public void UpdateCash(long gold, int gem, int? bonus = null)
    {
        UserGold = gold;
        UserGem = gem;
        // Bonus is optional; when it is omitted, the stored bonus stays as it is and OnBonusUpdate
        // does not fire.
        if (bonus != null)
        {
            UserBonus = (int)bonus;
        }
    }
    public void UpdateGold(long gold)
    {
        UserGold = gold;
    }
    public void UpdateGem(int gem)
    {
        UserGem = gem;
    }
    public void UpdateBonus(int bonus)
    {
        UserBonus = bonus;
    }

    //設置體力資訊
    public void UpdateEnergy(short energy)
    {
        EnergyNow = energy;
    }


    //更新玩家段位
    public void UpdateRank(byte newRank)
    {
        // The old rank has to be saved before the overwrite, or IsRankLevelUp would end up
        // comparing the new rank with itself.
        preRank = UserRankId; //儲存舊段位
        UserRankId = newRank; //刷新玩家當前段位
    }

    //設置角色資訊
    public void CharInfo(short shChaLevel, string strChaName, short shBoneId, long lChaExp, int iRank, int score, long lSilver, short shEnergyNow, short shEnergyMax, int iPVF_Win, int iPVF_Lose, int iPVE_Win, int iPVE_Lose, int iPVP_Win, int iPVP_Lose, int iPVP_RecentWin, int iPVP_RecentLose, string strChaIntro, int challengeRank, int previousRank, bool isCanReceiveRankUpgradeReward, bool isCanReceiveRankDailyPay)
    {
        CharLevel = shChaLevel;
        CharName = strChaName;
        CharExp = lChaExp;
        UserRankId = iRank;
        PVPScore = score;
        UserGold = lSilver;
        EnergyNow = shEnergyNow;
        EnergyMax = shEnergyMax;
        // Runs after EnergyNow and EnergyMax are assigned, so anything it reads from them is
        // already the new value.
        GetComponent<MimicSysTime>().GetEnergyValue();
        PVF_Win = iPVF_Win;
        PVF_Lose = iPVF_Lose;
        PVE_Win = iPVE_Win;
        PVE_Lose = iPVE_Lose;
        PVP_Win = iPVP_Win;
        PVP_Lose = iPVP_Lose;
        PVP_RecentWin = iPVP_RecentWin;
        PVP_RecentLose = iPVP_RecentLose;
        UserIntro = strChaIntro;
        RoleId = shBoneId.ToString();
        // Uses the RoleId set on the previous line, so these two assignments must stay in this
        // order.
        BodyId = TableManager.ins().get_Characater(RoleId)["body_id"];
        ChallengeRank = challengeRank;
        // Written to the field because PreviousRank has no setter; a nonzero value marks a pending
        // rank change.
        preRank = previousRank;
        IsCanReceiveRankUpgradeReward = isCanReceiveRankUpgradeReward;
        IsCanReceiveRankDailyPay = isCanReceiveRankDailyPay;
    }

    public void PVE_Win_Add()
    {
        PVE_Win += 1;
    }

    public void PVE_Lose_Add()
    {
        PVE_Lose += 1;
    }

    public void PVP_Win_Reset(int value)
    {
        PVP_Win = value;
    }

    public void PVP_Lose_Reset(int value)
    {
        PVP_Lose = value;
    }

    public void PVP_RecentWin_Add()
    {
        PVP_RecentWin += 1;
    }

    public void PVP_RecentLose_Add()
    {
        PVP_RecentLose += 1;
    }

    public void ChangeName(string newName)
    {
        CharName = newName;
    }

    public void Ranking(int[] ranking)
    {
        MyRanking = ranking;
    }

    //設定系統訊息
    public void SystemInfo(long lServerTime, long lNextEnergyTime, bool bIsHaveNewMail, byte btTimeChestCount, long lNextAddTimeChest, short shFanChestCount, byte btFanChestGetCount, byte btRankGameWeek)
    {
        ServerTime = lServerTime;
        NextEnergyTime = lNextEnergyTime;
        IsHaveNewMail = bIsHaveNewMail;
        TimeChestCount = btTimeChestCount;
        NextAddTimeChest = lNextAddTimeChest;
        FanChestCount = shFanChestCount;
        FanChestGetCount = btFanChestGetCount;
        RankGameWeek = btRankGameWeek;
        // Runs after ServerTime and NextEnergyTime are assigned, so it receives the new values.
        GetComponent<MimicSysTime>().Init(ServerTime, NextEnergyTime);

        Debug.Log("Time Chest Next : " + Util.ConvertToDateTime(NextAddTimeChest));
    }

    #endregion

    /// <summary>
    /// Returns the first owned skill with the given id, or null when none matches.
    /// </summary>
    public SkillItem FindCertainSkill(string skillId)
    {
        for(int i=0;i<skills.Count;i++)
        {
            if(skills[i].id == skillId)
            {
                return skills[i];
            }
        }
        return null;
    }

    public Sprite GetRankIcon()
    {
        Debug.Log("rank id " + rankId);
        // Turns rankId into a string key for the table lookup; a missing icon_id column throws
        // KeyNotFoundException.
        _rank = TableManager.ins().get_Rank_Data(rankId + "");
        string path = _rank["icon_id"];
        SpriteManager.ins().LoadRankIcon(path);
        return SpriteManager.ins().LoadRankIcon(path);
    }

    public int InvEquipSlot
    {

        get
        {
            // Reloads the saved setting on every read and caches it in inGameSetting, which the
            // setter writes back. Setting the property before any read leaves inGameSetting null,
            // so the setter throws.
            inGameSetting = SaveDataSystem.LoadGame("GameSetting") as InGameSetting;
            return inGameSetting.InvEquipSlotAmount;
        }
        set
        {
            inGameSetting.InvEquipSlotAmount = value;
            SaveDataSystem.SaveData(inGameSetting, "GameSetting");
        }
    }

    #region Serverlogics
    public void UserSkill(SkillItem ski)
    {
        skills.Add(ski);
    }

    /// <summary>
    /// Copies the incoming exp into the owned skill with the same id and refreshes its inventory
    /// entry. If no id matches, the incoming item is appended on the last pass of the loop. An
    /// empty list gets the item added first, so the loop then finds it by id.
    /// </summary>
    public void UpdateSkillExp(SkillItem ski)
    {
        if (skills.Count == 0)
        {
            UserSkill(ski);
        }
        for (int i = 0; i < skills.Count; i++)
        {
            if (skills[i].id == ski.id)
            {
                skills[i].exp = ski.exp;
                // The inventory refresh is skipped when the equip panel has no main inventory yet.
                if (MenuUI.ins().panel_Equip.mainInv != null)
                {
                    MenuUI.ins().panel_Equip.mainInv.UpdateSkill(skills[i]);
                }
                break;
            }

            if (i == skills.Count - 1)
            {
                UserSkill(ski);
                if (MenuUI.ins().panel_Equip.mainInv != null)
                {
                    MenuUI.ins().panel_Equip.mainInv.UpdateSkill(skills[i]);
                }
            }
        }
    }

    /// <summary>
    /// The level change is detected before the assignment, because afterwards CharLevel would
    /// already equal chaLevel.
    /// </summary>
    public void UpdateCharLv(short chaLevel, long chaExp)
    {
        bool isLvUp = false;

        if (CharLevel != chaLevel)
        {
            isLvUp = true;
        }

        CharLevel = chaLevel;
        CharExp = chaExp;

        //顯示角色升級面板動畫
        if (isLvUp)
        {
            OptionSetting.ins().charLvUpUI.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Rebuilds equipSkills with one entry per incoming id, in the same order. Both "0" and ids the
    /// player does not own become default SkillItems, so slot positions stay aligned. Skills that
    /// are found get equip set to 1.
    /// </summary>
    public void UserEquipSkills(string[] aUsingSkills)
    {
        equipSkills.Clear();
        for (int i = 0; i < aUsingSkills.Length; i++)
        {
            if (aUsingSkills[i] == "0")
            {
                equipSkills.Add(new SkillItem());
            }
            else
            {
                var find = false;
                for (int j = 0; j < skills.Count; j++)
                {
                    if(skills[j].id == aUsingSkills[i])
                    {
                        skills[j].equip = 1;
                        equipSkills.Add(skills[j]);
                        find = true;
                        break;
                    }
                }
                if(!find)
                    equipSkills.Add(new SkillItem());
            }
        }

        // The UI refresh runs only when the menu exists and its equip panel is active.
        if (MenuUI.ins() != null && MenuUI.ins().panel_Equip.gameObject.activeSelf)
        {
            MenuUI.ins().panel_Equip.mainInv.UpdateEquipState();
            MenuUI.ins().panel_Equip.mainInv.ReloadCurrentEquip();
            MenuUI.ins().panel_Equip.RefreshEffectInfo();
        }
    }
    /// <summary>
    /// Updates the exp of an owned skill and raises OnSkillUpdate. An unknown id instead adds a new
    /// SkillItem built from the id, the exp and 1, and raises no event.
    /// </summary>
    public void UpdateSkill(string skillID, long skillExp)
    {
        bool check = false;

        for (int i = 0; i < skills.Count; i++)
        {
            if (skills[i].id == skillID)
            {
                skills[i].exp = skillExp;

                if (OnSkillUpdate != null)
                {
                    OnSkillUpdate(skillID);
                }

                check = true;
                break;
            }
        }

        if (check == false)
        {
            UserSkill(new SkillItem(skillID, skillExp,1)); //升級成功後 增加新技能(因為會消耗其他技能)
        }
    }

    /// <summary>
    /// Sets the level and exp, then reloads every stat of the owned skill from the skill-level
    /// table row for that id and level. It then refreshes the inventory entry and plays the menu's
    /// level-up effect. An id that is not owned does nothing.
    /// </summary>
    void UpdateSkill(string skillID, byte skillLevel, long skillExp)
    {
        for (int i = 0; i < skills.Count; i++)
        {
            if (skills[i].id == skillID)
            {
                skills[i].lv = skillLevel;
                skills[i].exp = skillExp;

                skillLvInfo = TableManager.ins().get_SkillLv_Data(skillID.ToString(), skillLevel.ToString());
                // Floats are parsed with the invariant culture so a '.' decimal separator works
                // under any device locale; the int.Parse calls use the current culture.
                skills[i].force = float.Parse(skillLvInfo["force"], CultureInfo.InvariantCulture);
                skills[i].atk = int.Parse(skillLvInfo["atk"]);
                skills[i].self_rc = int.Parse(skillLvInfo["self_rc"]);
                skills[i].target = int.Parse(skillLvInfo["target"]);
                skills[i].target_ra = int.Parse(skillLvInfo["target_ra"]);
                skills[i].cd = float.Parse(skillLvInfo["cd"], CultureInfo.InvariantCulture);
                skills[i].percent = float.Parse(skillLvInfo["percent"], CultureInfo.InvariantCulture);
                skills[i].angle = int.Parse(skillLvInfo["round_angle"]);
                skills[i].direction = int.Parse(skillLvInfo["attack_direction"]);
                skills[i].radius = int.Parse(skillLvInfo["effective_range"]);
                skills[i].trigger = skillLvInfo["trigger"];
                skills[i].trigger_value = float.Parse(skillLvInfo["trigger_value"], CultureInfo.InvariantCulture);

                skills[i].buff_id_1 = int.Parse(skillLvInfo["buff_id_1"]);
                skills[i].buff_1_target = int.Parse(skillLvInfo["buff_1_target"]);
                skills[i].buff_1_remain = float.Parse(skillLvInfo["buff_1_remain"], CultureInfo.InvariantCulture);

                skills[i].buff_id_2 = int.Parse(skillLvInfo["buff_id_2"]);
                skills[i].buff_2_target = int.Parse(skillLvInfo["buff_2_target"]);
                skills[i].buff_2_remain = float.Parse(skillLvInfo["buff_2_remain"], CultureInfo.InvariantCulture);

                skills[i].buff_id_3 = int.Parse(skillLvInfo["buff_id_3"]);
                skills[i].buff_3_target = int.Parse(skillLvInfo["buff_3_target"]);
                skills[i].buff_3_remain = float.Parse(skillLvInfo["buff_3_remain"], CultureInfo.InvariantCulture);

                MenuUI.ins().panel_Equip.mainInv.UpdateSkill(skills[i]);
                MenuUI.ins().StartSkillLvUpEffect(skills[i]);
                break;
            }
        }
    }

    /// <summary>
    /// Stages the character level and exp for CheckCharLvUp instead of applying them, and applies
    /// the skill change right away only when skillID is given.
    /// </summary>
    public void UpdateSkill(short charLv, long charExp, string skillID = null, byte skillLevel = 0, long skillExp = 0)
    {
        CharLevelTemp = charLv;
        CharExpTemp = charExp;

        if (skillID != null)
        {
            UpdateSkill(skillID, skillLevel, skillExp);
        }
    }

    public void CheckCharLvUp()
    {
        // Runs only when something is staged. The panel gets the old CharExp, the staged exp and a
        // level-changed flag before UpdateCharLv overwrites them. The temps are then zeroed, so a
        // second call does nothing. Example: level 4 with level 5 staged passes true and then
        // opens the level-up UI.
        if (CharLevelTemp != 0 || CharExpTemp != 0)
        {
            MenuUI.ins().panel_Actor.SetSkillLevelUpData(CharExp, CharExpTemp, (CharLevel == CharLevelTemp) ? false : true);
            UpdateCharLv(CharLevelTemp, CharExpTemp);
            CharLevelTemp = 0;
            CharExpTemp = 0;
        }
    }

    /// <summary>
    /// Appends the avatar and raises OnAvatarUpdate with its id.
    /// </summary>
    public void AddAvatar(AvatarItem avi)
    {
        avatars.Add(avi);
        if (OnAvatarUpdate != null)
        {
            OnAvatarUpdate(avi.id);
        }
    }

    /// <summary>
    /// Linear search by id; an empty list returns false.
    /// </summary>
    public bool ContainAvatar(string id)
    {
        for (int i = 0; i < avatars.Count; i++)
        {
            if (avatars[i].id == id)
            {
                return true;
            }

            if (i == avatars.Count - 1)
            {
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Pads equipAvatars with default items up to usingEquips.Length - 1 entries, then compares
    /// each slot with the lid at the same index in usingEquips. A slot whose lid differs is
    /// swapped: the old avatar is unequipped and its model removed, then the new one is equipped
    /// and loaded, and the entry is replaced at the same index. Example: six incoming lids and an
    /// empty list give five slots, indexes 0 to 4.
    /// </summary>
    public void UserEquipAvatars(long[] usingEquips)
    {
        if (equipAvatars.Count < usingEquips.Length - 1)
        {
            for (int i = equipAvatars.Count; i < usingEquips.Length - 1; i++)
            {
                equipAvatars.Add(new AvatarItem());
            }
        }

        // The menu branch also updates the inventory slot visuals and reloads the equip view when
        // that panel is open; the novice branch only swaps models and sets its flag.
        if (MenuUI.ins() != null)
        {
            Transform actorBone = MenuUI.ins().panel_Actor.actorObject.transform;
            EquipUI panel = MenuUI.ins().panel_Equip;
            Tooltip toolTip = MenuUI.ins().panel_Equip.toolTip;
            bool equipActive = MenuUI.ins().panel_Equip.gameObject.activeSelf;
            toolTip.DeactivateTooltip(0);

            for (int i = 0; i < equipAvatars.Count; i++)
            {
                if (equipAvatars[i].lid != usingEquips[i])
                {
                    short pos = 0;
                    if (equipAvatars[i] != null && equipAvatars[i].lid != 0)
                    {
                        for (short j = 0; j < avatars.Count; j++)
                        {
                            if (avatars[j].lid == equipAvatars[i].lid)
                            {
                                pos = j;
                                break;
                            }
                        }

                        avatars[pos].equip = 0;

                        if (equipActive)
                        {
                            getOffsetSlot(avatars[pos]).Equip(false);
                        }

                        AvatarManager.ins().RemoveAvatar(actorBone, avatars[pos]);
                    }

                    // Removing the entry and reinserting at i keeps the indexes of later slots
                    // unchanged.
                    equipAvatars.Remove(equipAvatars[i]);

                    if (usingEquips[i] != 0)
                    {
                        for (short j = 0; j < avatars.Count; j++)
                        {
                            if (avatars[j].lid == usingEquips[i])
                            {
                                pos = j;
                                break;
                            }
                        }

                        avatars[pos].equip = 1;

                        if (equipActive)
                        {
                            getOffsetSlot(avatars[pos]).Equip(true);
                        }

                        AvatarManager.ins().LoadAvatar(actorBone, avatars[pos]);
                    }
                    // A lid of 0 stores a fresh default AvatarItem, so the slot keeps its
                    // position.
                    equipAvatars.Insert(i, usingEquips[i] != 0 ? avatars[pos] : new AvatarItem());
                }
            }

            if (equipActive)
            {
                panel.mainInv.ReloadCurrentEquip();
            }

            // Tells the menu that the wear update has finished.
            MenuUI.ins().WearComplete = true;
        }
        else if (NoviceUI.ins() != null)
        {
            Transform actorBone = NoviceUI.ins().panel_Actor.actorObject.transform;
            EquipUI panel = NoviceUI.ins().panel_Equip;

            for (int i = 0; i < equipAvatars.Count; i++)
            {
                if (equipAvatars[i].lid != usingEquips[i])
                {
                    short pos = 0;
                    if (equipAvatars[i] != null && equipAvatars[i].lid != 0)
                    {
                        for (short j = 0; j < avatars.Count; j++)
                        {
                            if (avatars[j].lid == equipAvatars[i].lid)
                            {
                                pos = j;
                                break;
                            }
                        }

                        avatars[pos].equip = 0;
                        AvatarManager.ins().RemoveAvatar(actorBone, avatars[pos]);
                    }

                    equipAvatars.Remove(equipAvatars[i]);

                    if (usingEquips[i] != 0)
                    {
                        for (short j = 0; j < avatars.Count; j++)
                        {
                            if (avatars[j].lid == usingEquips[i])
                            {
                                pos = j;
                                break;
                            }
                        }

                        avatars[pos].equip = 1;
                        AvatarManager.ins().LoadAvatar(actorBone, avatars[pos]);
                    }
                    equipAvatars.Insert(i, usingEquips[i] != 0 ? avatars[pos] : new AvatarItem());
                }
            }

            // Tells the novice UI that the wear update has finished.
            NoviceUI.ins().isWear = true;
        }
    }

    /// <summary>
    /// Scans the equip inventory's slot children for the one holding this exact avatar object. If
    /// none matches, the last child's slot is returned; the result is null only when the container
    /// has no children.
    /// </summary>
    private Slot getOffsetSlot(AvatarItem avatar)
    {
        Inventory inv = MenuUI.ins().panel_Equip.mainInv;

        Slot slot = null;
        for (int i = 0; i < inv.SlotContainer.childCount; i++)
        {
            slot = inv.SlotContainer.GetChild(i).GetComponent<Slot>();

            if (slot.avatarItem == avatar)
                break;
        }

        return slot;
    }

    /// <summary> 登出時清除裝備快取
    /// </summary>
    public void ClearAllData()
    {
        // Only the four item lists are cleared; the character, currency and rank fields keep their
        // values.
        avatars.Clear();
        equipAvatars.Clear();
        skills.Clear();
        equipSkills.Clear();
    }
    #endregion

    /// <summary>
    /// Callers read these by position: name, level, exp, current energy and max energy, each boxed
    /// as object.
    /// </summary>
    public object[] ActorInfo()
    {
        object[] param = new object[5]{
                                         CharName,
                                         CharLevel,
                                         CharExp,
                                         EnergyNow,
                                         EnergyMax
                                       };
        return param;
    }

    /// <summary>
    /// Position order is PVP wins, PVP losses, then the intro text.
    /// </summary>
    public object[] SelfInfo()
    {
        object[] param = new object[3]{ 
                                        PVP_Win,
                                        PVP_Lose,
                                        UserIntro
                                      };
        return param;
    }

    /// <summary>
    /// Always returns an empty array.
    /// </summary>
    public object[] MailInfo()
    {
        object[] param = new object[]{
                                     };
        return param;
    }

    #region SkillSystem
    /// <summary>
    /// Returns the live list, so edits by the caller change the player's equipped skills.
    /// </summary>
    public List<SkillItem> GetAllEquipSkills()
    {
        return equipSkills;
    }

    /// <summary>
    /// Skill slots of all groups together (five per group).
    /// </summary>
    public int GetPassiveGroupCount()
    {
        // Returns the raw slot count; with five slots per group, 15 slots mean three groups.
        return equipSkills.Count;
    }

    /// <summary>
    /// Copies the five entries of the selected group; skillGroupIndex 2 reads indexes 10 to 14. It
    /// throws ArgumentOutOfRangeException when equipSkills has fewer than 5 * (skillGroupIndex + 1)
    /// entries.
    /// </summary>
    public List<SkillItem> GetCurrentEquipSkills()
    {
        List<SkillItem> ski = new List<SkillItem>();
        for (int i = 0; i < 5; i++)
        {
            ski.Add(equipSkills[5 * skillGroupIndex + i]);
        }
        return ski;
    }
    #endregion

    #region BoneSystem

    /// <summary>
    /// Returns the live list, so changes made by the caller affect the stored equip state.
    /// </summary>
    public List<AvatarItem> GetAllEquipAvatars()
    {
        return equipAvatars;
    }

    #endregion
    #region OpenChest

    /// <summary>
    /// Only activates the chest UI object, which requires uiOpenChest to be assigned.
    /// </summary>
    public void OpenChest()
    {
        this.uiOpenChest.gameObject.SetActive (true);	
	}
	#endregion

    /// <summary>
    /// Returns the exp gained from the current CharLevel and charExp up to a new level and exp, by
    /// adding the table exp of each level in between. A new level below CharLevel returns 0.
    /// Example: CharLevel 3 with 40 exp, newLv 5 with 10 exp, and table entries of 200 for level 4
    /// and 150 for level 3 give 10 + 200 + 150 - 40 = 320.
    /// </summary>
    public long ComputingAddExp(short newLv, long newExp)
    {
        while (newLv != CharLevel)
        {
            if (newLv < CharLevel)
            {
                return 0;
            }
            else
            {
                // Stops at level 1 so the lookup never asks for level 0.
                if (newLv == 1)
                    break;

                // newLv is decremented before the lookup, so the exp of each level from newLv - 1
                // down to CharLevel is added.
                newExp += long.Parse(TableManager.ins().get_Level((newLv -= 1).ToString())["exp"]);
            }
        }
        return newExp - charExp;
    }

    #region 政治家設定

    /// <summary>
    /// Rebuilds politicianSkills from enemy rows 10001 to 10003, reading skill ids s_id_1 to s_id_5
    /// and levels s_1_lv to s_5_lv from each row. The buffers are cleared after each politician so
    /// their entries do not carry over.
    /// </summary>
    public void SetPoliticianSkills()
    {
        // Reset first so a repeated call replaces the lists instead of appending to them.
        politicianSkills = new List<List<SkillItem>>();
        pEquipSkillsLv = new List<int>();
        for (int p = 1; p <= 3; p++)
        {
            for (int i = 1; i <= 5; i++)
            {
                var param = "s_id_" + i;
                pEquipSkills.Add(TableManager.ins().get_Enemy(10000 + p)[param]);
                // Throws FormatException if a level column is not an integer.
                pEquipSkillsLv.Add(int.Parse(TableManager.ins().get_Enemy(10000+p)["s_" + i + "_lv"]));
            }
            PoliticianEquipSkills(p, pEquipSkills, pEquipSkillsLv);
            pEquipSkills.Clear();
            pEquipSkillsLv.Clear();
        }
    }
    
    /// <summary>
    /// Appends a new list and fills the one at index p - 1, so calls must pass p = 1, 2, 3 in
    /// order, starting from an empty politicianSkills. A "0" id becomes a default SkillItem; any
    /// other id becomes a SkillItem built from the id, 0 and the table level.
    /// </summary>
    public void PoliticianEquipSkills(int p, List<string> aUsingSkills, List<int> aUsingSkillsLv)
    {
        politicianSkills.Add(new List<SkillItem>());
        for (int i = 0; i < aUsingSkills.Count; i++)
        {
            if (aUsingSkills[i] == "0")
            {
                politicianSkills[(p-1)].Add(new SkillItem());
            }
            else
            {
                politicianSkills[(p - 1)].Add(new SkillItem(aUsingSkills[i], 0, aUsingSkillsLv[i]));
            }
        }
    } 

    /// <summary>
    /// Maps selectPoliticianID 10001 to 10003 onto indexes 0 to 2; any other id, or a call before
    /// SetPoliticianSkills, throws ArgumentOutOfRangeException.
    /// </summary>
    public List<SkillItem> GetPoliticianEquipSkills()
    {
        return politicianSkills[selectPoliticianID - 10001];
    }
    #endregion
}
