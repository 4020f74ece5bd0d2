/*
 * Loads the game's CSV data tables into one shared TableManager and serves rows from them.
 * ReadTables first reads the saved GameSetting to pick a language, passes it to Localization and
 * reads that language's text column, then creates one CSVReader per table. ReadLocalTables
 * separately reads a fixed zho column. The getters return whole tables as row lists, key-to-row
 * dictionaries or index lists, or single rows by string key or by a number turned into a
 * zero-based list position. Many getters also park their result in the shared _content,
 * _dictionaryContent or _index fields, so each call overwrites what the previous one left there;
 * getters need ReadTables (or ReadLocalTables) to have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class TableManager
{
    // 敵人配置表
    private CSVReader _enemy_se;

    // 翻譯表
    private CSVReader _symbol_id;

	//角色表
	private CSVReader _character;
	
	//關卡等級表
	private CSVReader _level;
	
	//關卡總表
	private CSVReader _stage;
	
	//敵人表
	private CSVReader _enemy;
	
	//技能表
	private CSVReader _skills;
	
	//特效表
	private CSVReader _effects;

	//角色技能表
	private CSVReader _chrse;

	//頭像表
	private CSVReader _avatars;

	//狀態表
	private CSVReader _status_effects;

	//暴擊率表
	private CSVReader _crit_rate;

	//暴擊傷害表
	private CSVReader _crit_damage;

	private CSVReader _stage_star_rating;

    // 當地語言包
    private CSVReader _resText;

	//多國語言表
    private CSVReader _localText;

	private CSVReader _skill_lv;

	private CSVReader _skill_group_id;

	private CSVReader _base_value;

	private CSVReader _server_ref;

	private CSVReader _mall;

	private CSVReader _chest_reward;

	private CSVReader _ai;

	private CSVReader _attribute;

	private CSVReader _achievement;

	private CSVReader _dailymission;

	private CSVReader _language_system;

	private CSVReader _color;

	private CSVReader _simulation_ai;

	private CSVReader _pvf_ai_value_friend;

	private CSVReader _pvf_ai_value;

	private CSVReader _pvf_enemy;

	private CSVReader _pvp_substitute_ai_value;

	//段位表
	private CSVReader _rank;

	private CSVReader _ranking_score;

	private CSVReader _rank_prompt_message_id;

    //讀取本地語言時用
    public string language = string.Empty;

	/// <summary>
	/// ins() hands out this single instance, created when the class is first used; the constructor
	/// is public, so any instance built with new has its own readers, empty until it reads its own
	/// tables.
	/// </summary>
	private static TableManager pIns = new TableManager();
	/// <summary>
	/// Shared scratch fields.
	/// </summary>
	private static List<Dictionary<string, string>> _content = new List<Dictionary<string, string>>();
	/// <summary>
	/// Static like _content, so every TableManager instance shares it, whereas _index on the line
	/// below belongs to each instance.
	/// </summary>
	private static Dictionary<string, Dictionary<string, string>> _dictionaryContent 
		= new Dictionary<string, Dictionary<string, string>>(); 
	private List<string> _index = new List<string>();

	private CSVReader skills;
	private CSVReader avatars;
	private CSVReader tools;

    private InGameSetting languagesetting;

	public TableManager()
    {
    }
    
    public static TableManager ins()
    {
        return pIns;
    }

    public void ReadLocalTables()
    {
        // Reads the zho column regardless of the saved language setting, and is the only step that
        // fills _resText. The flag is true here where ReadTables passes false for its own language
        // column.
        _resText = new CSVReader();
        _resText.ReadSingleColumn("defaultdata/language/","zho",true);
    }

    //讀入所有Table
    public void ReadTables() {
        // The saved object must be an InGameSetting: the as cast gives null for anything else, and
        // the log line below then dereferences it.
        languagesetting = SaveDataSystem.LoadGame("GameSetting") as InGameSetting;
        UnityEngine.Debug.Log("Language setting " + languagesetting.Language);
        // Set before the language column is read, so Localization and _localText use the same
        // language.
        Localization.ins().LanguageSetting = languagesetting.Language;

        _localText = new CSVReader();//多国翻译
        _localText.ReadSingleColumn ("defaultdata/language/",languagesetting.Language,false);

		// Each table gets a new CSVReader, so calling ReadTables again replaces every loaded table
		// rather than adding to it. Resource names mostly match the field names, but _skills reads
		// _skill and _effects reads _effect.
		_character = new CSVReader();
		_character.ReadAllTable ("_character");

		_level = new CSVReader();
		_level.ReadAllTable ("_level");

		_stage = new CSVReader();
		_stage.ReadAllTable ("_stage");

		_enemy = new CSVReader();
		_enemy.ReadAllTable ("_enemy");

		_enemy_se = new CSVReader();
		_enemy_se.ReadAllTable ("_enemy_se");
		
		_skills = new CSVReader();
		_skills.ReadAllTable ("_skill");
		
		_effects = new CSVReader();
		_effects.ReadAllTable ("_effect");

		_chrse = new CSVReader();
		_chrse.ReadAllTable ("_chrse");

		_avatars = new CSVReader();
		_avatars.ReadAllTable ("_avatars");

		_symbol_id = new CSVReader();
		_symbol_id.ReadAllTable ("_symbol_id");

		_crit_rate = new CSVReader();
		_crit_rate.ReadAllTable ("_crit_rate");

		_crit_damage = new CSVReader();
		_crit_damage.ReadAllTable ("_crit_damage");

		_ai = new CSVReader();
		_ai.ReadAllTable ("_ai");

		_attribute = new CSVReader();
		_attribute.ReadAllTable ("_attribute");

		_simulation_ai = new CSVReader();
		_simulation_ai.ReadAllTable ("_simulation_ai");

		_pvf_ai_value_friend = new CSVReader();
		_pvf_ai_value_friend.ReadAllTable ("_pvf_ai_value_friend");

		_pvf_ai_value = new CSVReader();
		_pvf_ai_value.ReadAllTable ("_pvf_ai_value");

		_pvf_enemy = new CSVReader();
		_pvf_enemy.ReadAllTable ("_pvf_enemy");

		_pvp_substitute_ai_value = new CSVReader();
		_pvp_substitute_ai_value.ReadAllTable ("_pvp_substitute_ai_value");

		_stage_star_rating = new CSVReader();
		_stage_star_rating.ReadAllTable ("_stage_star_rating");

		_status_effects = new CSVReader();
		_status_effects.ReadAllTable ("_status_effects");

		// Only _skill_lv uses ReadAllTableWithTwoIndex; get_SkillLv_Data and get_Skill_LvUpper
		// look its rows up by skill id and level joined into one string.
		_skill_lv = new CSVReader();
		_skill_lv.ReadAllTableWithTwoIndex ("_skill_lv");

		_server_ref = new CSVReader();
		_server_ref.ReadAllTable ("_server_ref");

		_mall = new CSVReader();
		_mall.ReadAllTable ("_mall");

		_chest_reward = new CSVReader();
		_chest_reward.ReadAllTable ("_chest_reward");

		_skill_group_id = new CSVReader();
		_skill_group_id.ReadAllTable ("_skill_group_id");

		_base_value = new CSVReader();
		_base_value.ReadAllTable ("_base_value");

		_achievement = new CSVReader ();
		_achievement.ReadAllTable ("_achievement");

		_dailymission = new CSVReader ();
		_dailymission.ReadAllTable ("_dailymission");

		_language_system = new CSVReader ();
		_language_system.ReadAllTable ("_language_system");

		_color = new CSVReader ();
		_color.ReadAllTable ("_color");

		_rank = new CSVReader ();
		_rank.ReadAllTable ("_rank");

		_ranking_score = new CSVReader ();
		_ranking_score.ReadAllTable ("_ranking_score");

		_rank_prompt_message_id = new CSVReader ();
		_rank_prompt_message_id.ReadAllTable ("_rank_prompt_message_id");
    }

	//獲取角色表
	public List<Dictionary<string,string>> get_Character_All ()
	{
		_content = _character.GetListTableData();
		return _content;
	}

	//根據Key獲取角色表資料
	public Dictionary<string,string> get_Characater (string roleId)
	{
		// Indexer lookup: an unknown roleId throws KeyNotFoundException, as does every getter here
		// that indexes a key without first checking ContainsKey or TryGetValue.
		_dictionaryContent = _character.GetDictionaryTableData();
		return _dictionaryContent[roleId];
	}

	//根據Key獲取關卡等級表資料
	public Dictionary<string,string> get_Level (string level)
	{
		_dictionaryContent = _level.GetDictionaryTableData();
		return _dictionaryContent[level];
	}

	//獲取當地語言包
    public Dictionary<string, string> get_ResLocalization_Content()
    {
        // Needs ReadLocalTables to have run; ReadTables does not fill _resText.
        return _resText.GetSingleColumnData();
    }

    //獲取多國語言
    public Dictionary<string, string> get_Localization_Content()
    {
        return _localText.GetSingleColumnData();
    }

	//獲取敵人表
	public List<Dictionary<string,string>> get_Enemy_All ()
	{
		return _enemy.GetListTableData();
	}
	
	//根據Index獲取敵人表資料
	public Dictionary<string,string> get_Enemy (int enemyId)
	{
		// The position is enemyId minus 10001, so 10001 gives row 0 and 10005 gives row 4. This
		// relies on the rows being stored in id order from 10001 with no gaps; ids below 10001 or
		// past the end throw ArgumentOutOfRangeException.
		_content = _enemy.GetListTableData();
		return _content [enemyId -10001];
	}

	//獲取敵人配置表
	public List<Dictionary<string,string>> get_EnemySE_All ()
	{
		return _enemy_se.GetListTableData();
	}

	//根據關卡類型獲取關卡總表資料
	public List<Dictionary<string,string>> get_Stage_TypeOf (byte Type)
	{		
		// Keeps rows whose stage_enabled parses to 1 and sorts them by the numeric sequence column
		// ascending, ties keeping table order. Type must be one get_Stage_Filter accepts, since a
		// null list makes Where throw; a non-numeric cell makes int.Parse throw.
		List<Dictionary<string,string>> Stage = get_Stage_Filter(Type);
		var list = Stage.Where(stage => int.Parse(stage["stage_enabled"]) == 1)
			.OrderBy(stage => int.Parse(stage["sequence"])).ToList();
		return _content = list;
	}

	/// <summary>
	/// Maps a type code to stage rows: 1 to 99 match stage_type exactly; 101 matches types 1 and 3
	/// (101-100 and 101-98), and 102 matches types 2 and 4. Any other value, including 0 and 100,
	/// returns null.
	/// </summary>
	private List<Dictionary<string,string>> get_Stage_Filter (byte Type)
	{		
		List<Dictionary<string,string>> _dictionaryStageTypeOf = null;

		if (Type > 0 && Type < 100)
		{
			_dictionaryStageTypeOf = _stage.GetListTableData()
				.Where(stage => int.Parse(stage["stage_type"]) == Type)
				.ToList();
		}
		else if (Type == 101 || Type == 102)
		{
			_dictionaryStageTypeOf = _stage.GetListTableData()
				.Where(stage => int.Parse(stage["stage_type"]) == (Type - 100) || int.Parse(stage["stage_type"]) == (Type - 98))
				.ToList();
		}

		return _dictionaryStageTypeOf;
	}

	public List<Dictionary<string,string>> get_Stage_All ()
	{
		return _stage.GetListTableData();
	}

	//根據Key獲取關卡總表資料
	public Dictionary<string,string> get_Stage (string stageID)
	{
		_dictionaryContent = _stage.GetDictionaryTableData();
		return _dictionaryContent[stageID];
	}

	/// <summary>
	/// Overload by position: stageNum is 1-based, so 1 gives the first row in table order, not the
	/// row whose id is 1.
	/// </summary>
	public Dictionary<string,string> get_Stage (int stageNum)
	{
		_content = _stage.GetListTableData();
		return _content[stageNum-1];
	}

	//根據Key獲取狀態表資料 10001 ~ 10999
	public Dictionary<string,string> get_Status_Effect (int statusId)
	{
		// Same offset as get_Enemy: 10003 gives row 2, so the rows must run in order from 10001.
		_content = _status_effects.GetListTableData();
		return _content[statusId -10001];
	}

	/// <summary>
	/// Returns the rank ids of the rank table, in table order.
	/// </summary>
	public List<string> get_Rank_List() {
		_index = _rank.GetTableIndex();
		return _index;
	}

	public Dictionary<string, string> get_Rank_Data(string rankId)
    {
		_dictionaryContent = _rank.GetDictionaryTableData();
		return _dictionaryContent[rankId];
    }

	public Dictionary<string, Dictionary<string,string>> get_Ranking_Score()
	{
		return _ranking_score.GetDictionaryTableData();
	}

	public Dictionary<string, Dictionary<string, string>> get_Rank_Prompt_Message_ID() 
	{
		return _rank_prompt_message_id.GetDictionaryTableData();
	}

	public Dictionary<string, Dictionary<string,string>> get_Symbol_ID_All() 
	{
		return _symbol_id.GetDictionaryTableData();
	}

	//根據id取得翻譯
	public Dictionary<string,string> get_Symbol_ID (string id) 
	{
		_dictionaryContent = _symbol_id.GetDictionaryTableData();
		// Unlike most keyed getters, a missing id logs an error and returns null instead of
		// throwing, so callers must check for null.
		if(_dictionaryContent.ContainsKey(id))
		{
			return _dictionaryContent[id];
		}
		else
		{
			UnityEngine.Debug.LogError("Not Find Symbol, ID = " + id);
			return null;
		}
	}

	//根據equip_amount取得Crit_Rate資料
	public Dictionary<string,string> get_Crit_Rate (int equipAamount)
	{
		// An equip amount of 1 gives the first row; 0 or less throws ArgumentOutOfRangeException.
		_content = _crit_rate.GetListTableData();
		return _content[equipAamount -1];
	}

	//根據comboLv取得Crit_Damage資料
	public Dictionary<string,string> get_Crit_Damage (int comboLv)
	{
		// A comboLv of 1 gives the first row; 0 or less throws.
		_content = _crit_damage.GetListTableData();
		return _content[comboLv -1];
	}

	//根據ai_Id 取得ai資料
	public Dictionary<string,string> get_ai (string aiId) {

		_dictionaryContent = _ai.GetDictionaryTableData();
		return _dictionaryContent[aiId];
	}

	public List<Dictionary<string,string>> get_Simulation_Ai() {

		try
		{
			// Any exception, such as the NullReferenceException raised when ReadTables has not
			// created _simulation_ai, is caught and becomes a null return.
			_content = _simulation_ai.GetListTableData();

			return _content;
		}
		catch(Exception)
		{
			return null;
		}
	}

	public Dictionary<string, Dictionary<string,string>> get_PVF_AI_Value_All() {
		
		// The PVF getters read _pvf_ai_value_friend, while the PVG AI Value getters below read
		// _pvf_ai_value and the PVG Enemy getters read _pvf_enemy.
		_dictionaryContent = _pvf_ai_value_friend.GetDictionaryTableData();
		
		return _dictionaryContent;
	}
	
	//根據ID 取得 PVF AI Value 数值
	public Dictionary<string,string> get_PVF_AI_Value (string ID) {
		
		_dictionaryContent = _pvf_ai_value_friend.GetDictionaryTableData();
		return _dictionaryContent[ID];
	}


	public Dictionary<string, Dictionary<string,string>> get_PVG_AI_Value_All() {
		
		_dictionaryContent = _pvf_ai_value.GetDictionaryTableData();
		
		return _dictionaryContent;
	}
	
	//根據ID 取得 PVG AI Value 数值
	public Dictionary<string,string> get_PVG_AI_Value (string ID) {
		
		_dictionaryContent = _pvf_ai_value.GetDictionaryTableData();
		return _dictionaryContent[ID];
	}
	
	//取得多人敵方資訊
	public Dictionary<string, Dictionary<string,string>> get_PVG_Enemy_All() {
		
		_dictionaryContent = _pvf_enemy.GetDictionaryTableData();
		
		return _dictionaryContent;
	}
	
	//根據ID 取得 PVG ENEMY 數值
	public Dictionary<string,string> get_PVG_Enemy (string ID) {
		
		_dictionaryContent = _pvf_enemy.GetDictionaryTableData();
		return _dictionaryContent[ID];
	}

	//取得PVP替補AI 全部数值
	public Dictionary<string, Dictionary<string,string>> get_PVP_Substitute_Ai_Value_All() {
		
		_dictionaryContent = _pvp_substitute_ai_value.GetDictionaryTableData();
		
		return _dictionaryContent;
	}
	
	//根據ID 取得 PVP替補AI 數值
	public Dictionary<string,string> get_PVP_Substitute_Ai_Value (string ID) {
		
		_dictionaryContent = _pvp_substitute_ai_value.GetDictionaryTableData();
		return _dictionaryContent[ID];
	}

	//根據Key獲取角色屬性
	public Dictionary<string,string> get_Attribute (string id) {
		
		_dictionaryContent = _attribute.GetDictionaryTableData();
		return _dictionaryContent[id];
	}

	public List<Dictionary<string,string>> get_Attribute_All () {
		return _attribute.GetListTableData();
	}

	//取得 stage_star_rating Index
	public List<string> get_Stage_Star_Rating_List() {
		_index = _stage_star_rating.GetTableIndex();
		
		return _index;
	}

	//根據勝負數 獲取 stage_star_rating
	public Dictionary<string,string> get_Stage_Star_Rating (string winLoseAmount) {
		_dictionaryContent = _stage_star_rating.GetDictionaryTableData();
		return _dictionaryContent[winLoseAmount];
	}

	//根據ID 取得 Server_Ref
	public Dictionary<string,string> get_Server_Ref_Data(string id) {
		
		_dictionaryContent = _server_ref.GetDictionaryTableData();
		return _dictionaryContent[id];
	}

	//獲取商城表
	public List<Dictionary<string,string>> get_Mall_All ()
	{
		try
		{
			// Same catch-all as get_Simulation_Ai: any failure returns null instead of throwing.
			_content = _mall.GetListTableData();
			return _content;
		}
		catch(Exception)
		{
			return null;
		}
	}
	
	//獲取商城表Index
	public List<string> get_Mall_List() {
		_index = _mall.GetTableIndex();
		
		return _index;
	}
	
	//根據ID 取得商城資料
	public Dictionary<string,string> get_Mall (string id) {
		_dictionaryContent = _mall.GetDictionaryTableData();
		return _dictionaryContent[id];
	}

	public List<string> get_Chest_Reward_List ()
	{
		_index = _chest_reward.GetTableIndex();
		return _index;
	}

	public Dictionary<string,string> get_Chest_Reward (string id)
	{
		_dictionaryContent = _chest_reward.GetDictionaryTableData();
		return _dictionaryContent[id];
	}

	public List<Dictionary<string,string>> get_All_Chest_Reward ()
	{
		_content = _chest_reward.GetListTableData();
		return _content;
	}

	//根據技能ID取得技能表資料
	public Dictionary<string,string> get_Skill_Data (string skillId)
	{
		_dictionaryContent = _skills.GetDictionaryTableData();
		// TryGetValue only tests presence, and the row is then fetched again by the indexer. A
		// missing id logs an error and yields null.
		if(_dictionaryContent.TryGetValue(skillId, out _))
		{
			return _dictionaryContent[skillId];
		}
		else
		{
			UnityEngine.Debug.LogError("No such SkillID " + skillId);
			return null;
		}
	}
	
	//根據SkillId取得技能強化清單
	public Dictionary<string,string> get_SkillLv_Data (string skillId, string lv)
	{
		_dictionaryContent = _skill_lv.GetDictionaryTableData();
		// The key is skillId followed directly by lv, so "300" and "2" give "3002"; an absent
		// combination throws KeyNotFoundException.
		return _dictionaryContent[skillId+lv];
	}
	
	//根據技能ID取得該技能最高等級
	public int get_Skill_LvUpper(string skillID)
    {
		// Probes skillID+"1", skillID+"2" and so on until a key is missing, then returns the last
		// level found. With rows 3001 to 3003 for skill 300, probes 1 to 3 succeed, 4 fails, and 4
		// minus one gives 3; with no level 1 row the result is 0, and a gap in the levels stops
		// the count.
		int currentLvUpperIndex = 0;
		_dictionaryContent = _skill_lv.GetDictionaryTableData();
		while(_dictionaryContent.ContainsKey(skillID + (++currentLvUpperIndex).ToString()));
		return --currentLvUpperIndex;
	}
	
	//取的特效Table
	public Dictionary<string, Dictionary<string,string>> get_Effect ()
	{
		_dictionaryContent = _effects.GetDictionaryTableData();
		return _dictionaryContent;
	}

	//獲取角色技能表
	public List<Dictionary<string,string>> get_Chrse ()
	{
		_content = _chrse.GetListTableData();
		return _content;
	}

	//獲取技能Index
	public List<string> get_Skill_List ()
	{
		_index = _skills.GetTableIndex();
		return _index;
	}
	
	//根據Key讀頭像資料
	public Dictionary<string,string> get_Avatar_Data (string avatarId)
	{
		_dictionaryContent = _avatars.GetDictionaryTableData();
		return _dictionaryContent[avatarId];
	}

	public List<Dictionary<string,string>> get_Avatar_All ()
	{
		return _avatars.GetListTableData();
	}

	public List<string> get_Owned_Avatar_list ()
    {
        // Reads the avatars field, a reader separate from the _avatars table that ReadTables
        // loads; the Owned tool getters below likewise read tools.
        _index = avatars.GetTableIndex();
        return _index;
    }

    public Dictionary<string, string> get_Owned_Avatar(string avatarId)
    {
        _dictionaryContent = avatars.GetDictionaryTableData();
        return _dictionaryContent[avatarId];
    }

	public List<string> get_Owned_Tool_list ()
    {
        _index = tools.GetTableIndex();
        return _index;
    }

    public Dictionary<string, string> get_Owned_Tool(string itemId)
    {
        _dictionaryContent = tools.GetDictionaryTableData();
        return _dictionaryContent[itemId];
    }

	//根據技能ID取得技能組
	public Dictionary<string,string> get_Skill_Group_Data (string skill_group_id)
	{
		_dictionaryContent = _skill_group_id.GetDictionaryTableData();
		return _dictionaryContent[skill_group_id];
	}

	public Dictionary<string, Dictionary<string, string>> get_Base_Value_All()
    {
		return _base_value.GetDictionaryTableData();
    }

	//取得所有成就
	public Dictionary<string, Dictionary<string,string>> get_AchievementAll() 
	{
		return _achievement.GetDictionaryTableData();
	}
	public Dictionary<string, string> get_Achievement(string achievement_id)
	{
		_dictionaryContent = _achievement.GetDictionaryTableData();
		return _dictionaryContent[achievement_id];
	}
	/// <summary>
	/// Builds a new dictionary of the achievements whose condition_type cell equals the argument
	/// exactly (ordinal comparison). Every row needs that column or the lookup throws. Row
	/// dictionaries are added as they are, not copied, and an unmatched type gives an empty
	/// dictionary.
	/// </summary>
	public Dictionary<string, Dictionary<string, string>> get_AchievementFilter(string condition_type) 
	{
		_dictionaryContent = _achievement.GetDictionaryTableData();
		Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();
		var list = _dictionaryContent.Keys;
		foreach (string item in list)
        {
			if(_dictionaryContent[item]["condition_type"] == condition_type)
            {
				dictionary.Add(item, _dictionaryContent[item]);
            }
        }
		return dictionary;
	}
	//取得所有每日任務
	public Dictionary<string, Dictionary<string,string>> get_DailyMissionAll() 
	{
		return _dailymission.GetDictionaryTableData();
	}

	public List<Dictionary<string,string>> get_Language_System_List() {

		_content = _language_system.GetListTableData();
		return _content;
	}

	public Dictionary<string, Dictionary<string,string>> get_Color() {
		
		_dictionaryContent = _color.GetDictionaryTableData();
		return _dictionaryContent;
	}

	/****************************************************未完成的Table****************************************************/

	//取得遊戲BattleMap
	public string[] Get_battle_Map()
    {
        // Returns null on every call, and GetItemInfo below does the same whatever _id is, so
        // callers must handle a null array.
        return null;
    }

    //取得物品資訊
    public string[] GetItemInfo(int _id)
    {
        return null;
    }


    //取得人物服裝資訊
    public void GetClothInfo()
    {
    }

    //取得NPC資訊
    public void GetNPCInfo()
    {
    }

    //取得NPC對話內容
    public void GetNpcDialogueList(string npcId)
    {
    }

    //取得NPC商店列表
    public void GetNpcShopList(string npcId)
    {
    }

    //取得按扭Icon
    public void GetButtonIcon(string btnName)
    {
    }


    //取得地圖資訊
    public void GetMapInfo()
    {
    }
}
