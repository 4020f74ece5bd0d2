/*
 * Keeps one shared set of sprite caches, one dictionary per icon family, and answers lookups from
 * them. ReadAllIcons fills the caches in one pass: numbered series come through
 * AssetLoader.LoadSpritesFile, and single icons named in the TableManager tables come through
 * LoadNamedIcon; it then sets isPrepare. Clear replaces most caches with empty ones and resets the
 * flag. The Load* lookups pick a cache and sometimes build the key from an id with a prefix,
 * suffix or zero padding; most return the cached sprite or log the miss and return null, without
 * loading anything. LoadIconList is the exception and reads from Resources directly.
 */
using System.Collections.Generic;
using Dic = System.Collections.Generic.Dictionary<string, UnityEngine.Sprite>;
using UnityEngine;

public class SpriteManager
{
    /// <summary>
    /// Chooses which of the three chest caches a lookup reads. None means no state was given, which
    /// LoadChestPackage rejects for chests.
    /// </summary>
    public enum ChestState : byte
    {
        None,
        Close,
        Open,
        Mall,
    }
    /// <summary>
    /// Values are indices into the sprite array LoadIconList gets from Resources, so Gold = 12
    /// returns the thirteenth sprite of icon_list in the order Resources.LoadAll yields them.
    /// </summary>
    public enum IconListOption : int
    {
        Bonus               = 10,
        Gem                 = 11,
        Gold                = 12,
        Gem_Add             = 13,
        Gold_Add            = 14,
        Mission             = 15,
        Activity            = 16,
        Score               = 17,
        Fan                 = 18,
        Setting             = 19,
        Exp                 = 20,
        ExpString           = 21,
        RiceBall            = 22,
        Bonus_NoWhiteOutLine = 23,
    }

    #region Obj
    /// <summary>
    /// Single instance returned by ins(). The caches are instance fields, so they live as long as
    /// this object.
    /// </summary>
    private static SpriteManager pIns = new SpriteManager();
    /// <summary>
    /// 临时的Dictionary，读取图标时指向对应的Dictionary
    /// </summary>
    private Dictionary<string, UnityEngine.Sprite> tempDictionary = new Dictionary<string, Sprite>();
    /// <summary>
    /// 排行榜名次
    /// </summary>
    private Dictionary<string, UnityEngine.Sprite> rank_IconDic = new Dictionary<string, Sprite>();
    /// <summary>
    /// 排行榜头像框
    /// </summary>
    private Dictionary<string, UnityEngine.Sprite> rankTab_IconDic = new Dictionary<string, Sprite>();
    /// <summary>
    /// Buff图标
    /// </summary>
    private Dictionary<string, UnityEngine.Sprite> buff_IconDic = new Dictionary<string, UnityEngine.Sprite>();
    private Sprite[] attr_icon;
    /// <summary>
    /// 升级属性
    /// </summary>
    private Dictionary<string, UnityEngine.Sprite> attr_IconDic = new Dictionary<string, Sprite>();
    /// <summary>
    /// 主界面中关卡的背景图标
    /// </summary>
    private Dictionary<string, UnityEngine.Sprite> stage_IconDic = new Dictionary<string, Sprite>();
    /// <summary>
    /// 动作图标dictionary
    /// </summary>
    private Dictionary<string, UnityEngine.Sprite> skill_IconDic_A = new Dictionary<string, Sprite>();
    /// <summary>
    /// 志向图标dictionary
    /// </summary>
    private Dictionary<string, UnityEngine.Sprite> skill_IconDic_B = new Dictionary<string, Sprite>();
    /// <summary>
    /// 个性图标dictionary
    /// </summary>
    private Dictionary<string, UnityEngine.Sprite> skill_IconDic_P = new Dictionary<string, Sprite>();
    /// <summary>
    /// 副资产dictionary
    /// </summary>
    private Dictionary<string, UnityEngine.Sprite> skill_IconDic_SubProject = new Dictionary<string, UnityEngine.Sprite>();
    /// <summary>
    /// 随机技能的图标
    /// </summary>
    private Sprite skill_Random;
    /// <summary>
    /// 头像dictionary
    /// </summary>
    private Dictionary<string, UnityEngine.Sprite> avatar_IconDic_Face = new Dictionary<string, Sprite>();
    /// <summary>
    /// Face, head, stripe and pants icons are kept apart by the type column of the avatar table, so
    /// one icon id can appear in more than one of these caches.
    /// </summary>
    private Dictionary<string, UnityEngine.Sprite> avatar_IconDic_Head = new Dictionary<string, Sprite>();
    private Dictionary<string, UnityEngine.Sprite> avatar_IconDic_Stripe = new Dictionary<string, Sprite>();
    private Dictionary<string, UnityEngine.Sprite> avatar_IconDic_Pants = new Dictionary<string, Sprite>();
    /// <summary>
    /// 飞行道具图标dic
    /// </summary>
    private Dictionary<string, UnityEngine.Sprite> tool_IconDic = new Dictionary<string, Sprite>();
    /// <summary>
    /// 宝箱闭合时的图标
    /// </summary>
    private Dictionary<string, UnityEngine.Sprite> chest_IconDic_Close = new Dictionary<string, Sprite>();
    /// <summary>
    /// 宝箱打开时的图标
    /// </summary>
    private Dictionary<string, UnityEngine.Sprite> chest_IconDic_Open = new Dictionary<string, Sprite>();
    /// <summary>
    /// 商城
    /// </summary>
    private Dictionary<string, UnityEngine.Sprite> chest_IconDic_Mall = new Dictionary<string, Sprite>();
    /// <summary>
    /// 礼物图标dictionary
    /// </summary>
    private Dictionary<string, UnityEngine.Sprite> gift_IconDic = new Dictionary<string, Sprite>();
    /// <summary>
    /// 宝石图标dictionary
    /// </summary>
    private Dictionary<string, UnityEngine.Sprite> mall_IconDic_Gem = new Dictionary<string, Sprite>();
    /// <summary>
    /// 金币图标dictionary
    /// </summary>
    private Dictionary<string, UnityEngine.Sprite> mall_IconDic_Gold = new Dictionary<string, Sprite>();
    /// <summary>
    /// 体力图标dictionary
    /// </summary>
    private Dictionary<string, UnityEngine.Sprite> mall_IconDic_Energy = new Dictionary<string, Sprite>();
    /// <summary>
    /// 代理头像图标dictionary
    /// </summary>
    private Dictionary<string, UnityEngine.Sprite> actorProxy_IconDic = new Dictionary<string, Sprite>();
    /// <summary>
    /// 固有图标
    /// </summary>
    private Dictionary<string, UnityEngine.Sprite> profile_IconDic = new Dictionary<string, Sprite>();

    /// <summary>
    /// LoadPoliticialSymbol(int) looks this cache up with "sumo_ex_character_symbol_" plus a
    /// two-digit number.
    /// </summary>
    private Dictionary<string, UnityEngine.Sprite> political_symbol_IconDic = new Dictionary<string, Sprite>();

    /// <summary>
    /// Same series with "_square" after each name; LoadPoliticialSymbolSquare adds that suffix to
    /// the id it receives.
    /// </summary>
    private Dictionary<string, UnityEngine.Sprite> political_symbol_Square_IconDic = new Dictionary<string, Sprite>();
    #endregion

    public static SpriteManager ins()
    {
        return pIns;
    }

    /// <summary>
    /// Becomes true only when ReadAllIcons reaches its end, and false again in Clear; if any load
    /// throws, it stays false.
    /// </summary>
    public bool isPrepare = false;

    /* Methods */
    public void ReadAllIcons()
    {
        // Numbered series take a folder, a name prefix and a count. Their keys are whatever
        // AssetLoader produces, and the lookups below must use the same names.
        skill_Random = AssetLoader.ins().LoadSpriteFile("skill_random", "skill_01");

        skill_IconDic_A = AssetLoader.ins().LoadSpritesFile("a", "skill_a_", 50);
        skill_IconDic_B = AssetLoader.ins().LoadSpritesFile("b", "skill_b_", 70);
        skill_IconDic_P = AssetLoader.ins().LoadSpritesFile("p", "skill_p_", 50);
        skill_IconDic_SubProject = AssetLoader.ins().LoadSpritesFile("skill_subproject", "subproject_", 2);

        buff_IconDic = AssetLoader.ins().LoadSpritesFile("buff", "buff_icon_", 14, 0, true);

        // The symbol series is sized by the number of symbol ids in the table, not by a fixed
        // count, so both symbol caches grow with that table.
        int num = TableManager.ins().get_Symbol_ID_All().Count;

        political_symbol_IconDic = AssetLoader.ins().LoadSpritesFile("political_symbol", "sumo_ex_character_symbol_", num, digits: 2);
        political_symbol_Square_IconDic = AssetLoader.ins().LoadSpritesFile("political_symbol", "sumo_ex_character_symbol_", num, digits: 2,spriteEndName:"_square");

        // The caches below are keyed by the icon ids the tables name.
        TableManager table = TableManager.ins();
        foreach (string rankId in table.get_Rank_List())
        {
            Dictionary<string, string> rank = table.get_Rank_Data(rankId);
            // Ranks may share icon names; LoadNamedIcon keeps the first sprite for a name, so each
            // distinct name is loaded once.
            LoadNamedIcon(rank_IconDic, "rank", rank["icon_id"]);
            LoadNamedIcon(rankTab_IconDic, "rank_tab", rank["tab_icon"]);
            // Daily-pay icons of the ranks go into the same cache as the shop's gold items.
            LoadNamedIcon(mall_IconDic_Gold, "mall", rank["daily_pay_icon"]);
        }
        foreach (Dictionary<string, string> attr in table.get_Attribute_All())
            LoadNamedIcon(attr_IconDic, "attribute", attr["icon"]);
        foreach (Dictionary<string, string> stage in table.get_Stage_All())
            LoadNamedIcon(stage_IconDic, "stage", stage["2d_icon_id"]);
        foreach (Dictionary<string, string> avatar in table.get_Avatar_All())
        {
            // The type column is parsed as an integer ItemType. A non-numeric value throws, and
            // types other than the four clothing slots are skipped.
            switch ((ItemType)int.Parse(avatar["type"]))
            {
                case ItemType.face: LoadNamedIcon(avatar_IconDic_Face, "avatar", avatar["icon_id"]); break;
                case ItemType.head: LoadNamedIcon(avatar_IconDic_Head, "avatar", avatar["icon_id"]); break;
                case ItemType.stripe: LoadNamedIcon(avatar_IconDic_Stripe, "avatar", avatar["icon_id"]); break;
                case ItemType.pants: LoadNamedIcon(avatar_IconDic_Pants, "avatar", avatar["icon_id"]); break;
            }
        }
        foreach (Dictionary<string, string> chest in table.get_All_Chest_Reward())
        {
            // Package 1 is a chest with closed, open and shop pictures; package 2 a gift.
            if (chest["package"] == "2")
            {
                // Gift packages keep all three pictures in one cache, so LoadChestPackage finds
                // gifts by id alone, without a state.
                LoadNamedIcon(gift_IconDic, "gift", chest["icon_id_close"]);
                LoadNamedIcon(gift_IconDic, "gift", chest["icon_id_open"]);
                LoadNamedIcon(gift_IconDic, "gift", chest["icon_id_mall"]);
                continue;
            }
            LoadNamedIcon(chest_IconDic_Close, "chest", chest["icon_id_close"]);
            LoadNamedIcon(chest_IconDic_Open, "chest", chest["icon_id_open"]);
            LoadNamedIcon(chest_IconDic_Mall, "chest", chest["icon_id_mall"]);
        }
        // Fixed gold and gem icons, added whatever the tables list.
        LoadNamedIcon(mall_IconDic_Gold, "mall", "gold_mall_00");
        LoadNamedIcon(mall_IconDic_Gem, "mall", "ruby_mall_00");
        // Shop rows in any other display area add nothing here.
        foreach (Dictionary<string, string> mall in table.get_Mall_All())
        {
            // display_area 7 lists gold, 101 energy.
            if (mall["display_area"] == "7")
                LoadNamedIcon(mall_IconDic_Gold, "mall", mall["icon_id"]);
            else if (mall["display_area"] == "101")
                LoadNamedIcon(mall_IconDic_Energy, "mall", mall["icon_id"]);
        }
        // Keys carry the "proxy_" prefix, which LoadActorProxyIcon puts back in front of the id it
        // is given.
        foreach (Dictionary<string, string> character in table.get_Character_All())
            LoadNamedIcon(actorProxy_IconDic, "proxy", "proxy_" + character["id"]);
        // Profile pictures are head_0000 onward; only the default 0 is ever asked for.
        profile_IconDic = AssetLoader.ins().LoadSpritesFile("profile", "head_", 1, 4, true);
        isPrepare = true;
    }
    /// <summary>
    /// Adds the sprite of that name from iconui/folderName to the cache; "0" or empty means no icon.
    /// </summary>
    private void LoadNamedIcon(Dictionary<string, Sprite> cache, string folderName, string name)
    {
        // Names already cached are skipped, so a name listed many times is loaded once; the
        // loader's result is stored as it comes.
        if (string.IsNullOrEmpty(name) || name == "0" || cache.ContainsKey(name))
            return;
        cache.Add(name, AssetLoader.ins().LoadSpriteFile(folderName, name));
    }
    /// <summary>
    /// After this, lookups into the emptied caches log and return null until ReadAllIcons runs
    /// again.
    /// </summary>
    public void Clear()
    {
        isPrepare = false;
        tempDictionary = new Dictionary<string, UnityEngine.Sprite>();
        rank_IconDic = new Dictionary<string, UnityEngine.Sprite>();
        rankTab_IconDic = new Dictionary<string, UnityEngine.Sprite>();
        buff_IconDic = new Dictionary<string, UnityEngine.Sprite>();
        attr_icon = null;
        attr_IconDic = new Dictionary<string, UnityEngine.Sprite>();
        stage_IconDic = new Dictionary<string, UnityEngine.Sprite>();
        skill_Random = null;
        skill_IconDic_A = new Dictionary<string, UnityEngine.Sprite>();
        skill_IconDic_B = new Dictionary<string, UnityEngine.Sprite>();
        skill_IconDic_P = new Dictionary<string, UnityEngine.Sprite>();
        skill_IconDic_SubProject = new Dictionary<string, UnityEngine.Sprite>();

        avatar_IconDic_Face = new Dictionary<string, UnityEngine.Sprite>();
        avatar_IconDic_Head = new Dictionary<string, UnityEngine.Sprite>();
        avatar_IconDic_Stripe = new Dictionary<string, UnityEngine.Sprite>();
        avatar_IconDic_Pants = new Dictionary<string, UnityEngine.Sprite>();
        tool_IconDic = new Dictionary<string, UnityEngine.Sprite>();
        chest_IconDic_Close = new Dictionary<string, UnityEngine.Sprite>();
        chest_IconDic_Open = new Dictionary<string, UnityEngine.Sprite>();
        chest_IconDic_Mall = new Dictionary<string, UnityEngine.Sprite>();
        gift_IconDic = new Dictionary<string, UnityEngine.Sprite>();
        mall_IconDic_Gem = new Dictionary<string, UnityEngine.Sprite>();
        mall_IconDic_Gold = new Dictionary<string, UnityEngine.Sprite>();
        mall_IconDic_Energy = new Dictionary<string, UnityEngine.Sprite>();
        actorProxy_IconDic = new Dictionary<string, UnityEngine.Sprite>();
        profile_IconDic = new Dictionary<string, UnityEngine.Sprite>();
    }
    /// <summary>
    /// Takes the icon name as written in the icon_id column of the rank table; the int overload
    /// builds a name instead.
    /// </summary>
    public Sprite LoadRankIcon(string id)
    {

        if (rank_IconDic.ContainsKey(id))
        {
            return rank_IconDic[id];
        }
        else
        {
            Debug.LogError("Load Icon Error: not contain this id : " + id);
            return null;
        }
    }
    /// <summary>
    /// 读取排行榜名次图标
    /// </summary>
    /// <param name="id">表格ID</param>
    /// <returns></returns>
    public Sprite LoadRankIcon(int id)
    {

        // Id 3 gives "rank_icon_font_3_big", which is found only if the rank table lists that name
        // as an icon_id.
        string key = "rank_icon_font_" + id + "_big";
        if (rank_IconDic.ContainsKey(key))
        {
            return rank_IconDic[key];
        }
        else
        {
            Debug.LogError("Load Icon Error: not contain this id : " + key);
            return null;
        }
    }
    /// <summary>
    /// 读取排行榜名次框图标
    /// </summary>
    /// <param name="id">表格ID</param>
    /// <returns></returns>
    public Sprite LoadRankTabIcon(string id)
    {
        // Keyed by the tab_icon names from the rank table.
        if (rankTab_IconDic.ContainsKey(id))
        {
            return rankTab_IconDic[id];
        }
        else
        {
            Debug.LogError("Load Icon Error: not contain this id : " + id);
            return null;
        }
    }
    /// <summary>
    /// 读取Buff图标
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Sprite LoadBuffIcon(string id)
    {
        // tempDictionary is a scratch reference that each lookup points at the cache it needs
        // before testing the key.
        tempDictionary = buff_IconDic;
        if (tempDictionary.ContainsKey(id))
        {
            return tempDictionary[id];
        }
        else
        {
            Debug.Log("Load Icon Error: not contain this id : " + id);
            return null;
        }
    }
    /// <summary>
    /// 读取技能图标
    /// </summary>
    /// <param name="id">表格ID</param>
    /// <returns></returns>
    public Sprite LoadSkillIcon(string id,ItemType type)
    {
        // ItemType.None returns the single random-skill sprite without looking at id; a, b and p
        // select their numbered series.
        switch (type)
        {
                case ItemType.a:
                    tempDictionary = skill_IconDic_A;
                    break;
                case ItemType.b:
                    tempDictionary = skill_IconDic_B;
                    break;
                case ItemType.p:
                    tempDictionary = skill_IconDic_P;
                    break;
                case ItemType.None:
                    return skill_Random;
        }
        if (tempDictionary.ContainsKey(id))
        {
            return tempDictionary[id];
        }
        else
        {
            Debug.Log("Load Icon Error: not contain this id : " + id);
            return null;
        }
    }
    /// <summary>
    /// 读取副属性图标
    /// </summary>
    /// <param name="id">表格ID</param>
    /// <returns></returns>
    public Sprite LoadSkillSubProject(int id)
    {
        // The number is appended to "subproject_", so 1 looks up "subproject_1"; the miss message
        // logs only the number.
        tempDictionary = skill_IconDic_SubProject;
        if (tempDictionary.ContainsKey("subproject_" + id))
        {
            return tempDictionary["subproject_" + id];
        }
        else
        {
            Debug.Log("Load Icon Error: not contain this id : " + id);
            return null;
        }
    }
    /// <summary>
    /// 读取头像图标
    /// </summary>
    /// <param name="id">服装ID</param>
    /// <param name="type">服装类型</param>
    /// <returns></returns>
    public Sprite LoadAvatarIcon(string id, ItemType type)
    {
        // The type picks one of the four avatar caches, each keyed by the icon_id values of the
        // avatar table.
        switch (type)
        {
            case ItemType.face:
                tempDictionary = avatar_IconDic_Face;
                break;
            case ItemType.head:
                tempDictionary = avatar_IconDic_Head;
                break;
            case ItemType.stripe:
                tempDictionary = avatar_IconDic_Stripe;
                break;
            case ItemType.pants:
                tempDictionary = avatar_IconDic_Pants;
                break;
        }
        if (tempDictionary.ContainsKey(id))
        {
            return tempDictionary[id];
        }
        else
        {
            Debug.Log("Load Icon Error: not contain this id " + id);
            return null;
        }
    }
    /// <summary>
    /// 读取宝箱图片
    /// </summary>
    /// <param name="id">宝箱ID</param>
    /// <param name="state">状态</param>
    /// <returns></returns>
    public Sprite LoadChestPic(string id, ChestState state)
    {
        // Reads the chest caches directly and takes no package number, so ids that ReadAllIcons
        // filed as gifts are not found here.
        switch (state)
        {
            case ChestState.Close:
                tempDictionary = chest_IconDic_Close;
                break;
            case ChestState.Open:
                tempDictionary = chest_IconDic_Open;
                break;
            case ChestState.Mall:
                tempDictionary = chest_IconDic_Mall;
                break;
        }
        if (tempDictionary.ContainsKey(id))
        {
            return tempDictionary[id];
        }
        else
        {
            Debug.Log("Load Icon Error: not contain this id " + id + ", State = " + state);
            return null;
        }
    }
    /// <summary>
    /// 读取礼包图片
    /// </summary>
    /// <param name="id">奖励ID</param>
    /// <param name="package">奖励类型</param>
    /// <param name="state">宝箱状态</param>
    /// <returns></returns>
    public Sprite LoadChestPackage(string id, int package, ChestState state = ChestState.None)
    {
        // Reset so the result comes only from the cache chosen below, not from one set by an
        // earlier call.
        tempDictionary = null;
        switch (package)
        {
            // Package -1 gives the random-skill sprite and 0 gives no picture. Package 1 needs a
            // chest state and 2 uses the gift cache, matching ReadAllIcons, which sent every
            // package other than "2" to the chest caches.
            case -1:
                return skill_Random;  
            case 0:
                Debug.Log("Chest ID = " + id + ", Package = 0");
                return null;
            case 1:
                if (state == ChestState.None)
                {
                    Debug.Log("Chest ID = " + id + ", State = None");
                    return null;
                }
                switch (state)
                {
                    case ChestState.Close:
                        tempDictionary = chest_IconDic_Close;
                        break;
                    case ChestState.Open:
                        tempDictionary = chest_IconDic_Open;
                        break;
                    case ChestState.Mall:
                        tempDictionary = chest_IconDic_Mall;
                        break;
                }
                break;
            case 2:
                tempDictionary = gift_IconDic;
                break;
        }
        if (tempDictionary.ContainsKey(id))
        {
            return tempDictionary[id];
        }
        else
        {
            Debug.Log("Load Icon Error: not contain this id " + id);
            return null;
        }
    }
    /// <summary>
    /// 读取关卡图片
    /// </summary>
    /// <param name="id">关卡ID</param>
    /// <returns></returns>
    public Sprite LoadStageIcon(string id)
    {
        // Keyed by the 2d_icon_id values from the stage table.
        tempDictionary = stage_IconDic;
        if (tempDictionary.ContainsKey(id))
        {
            return tempDictionary[id];
        }
        else
        {
            Debug.Log("Load Icon Error: not contain this id : " + id);
            return null;
        }
    }
    /// <summary>
    /// 读取宝石图标
    /// </summary>
    /// <param name="id">表格ID</param>
    /// <returns></returns>
    public Sprite LoadGemIcon(string id)
    {
        // ReadAllIcons puts only "ruby_mall_00" into this cache.
        tempDictionary = mall_IconDic_Gem;
        if (tempDictionary.ContainsKey(id))
        {
            return tempDictionary[id];
        }
        else
        {
            Debug.Log("Load Icon Error: not contain this id : " + id);
            return null;
        }
    }
    /// <summary>
    /// 读取金币图标
    /// </summary>
    /// <param name="id">表格ID</param>
    /// <returns></returns>
    public Sprite LoadGoldIcon(string id)
    {
        // Holds the daily-pay icons of the ranks, "gold_mall_00" and the icons of gold shop items.
        tempDictionary = mall_IconDic_Gold;
        if (tempDictionary.ContainsKey(id))
        {
            return tempDictionary[id];
        }
        else
        {
            Debug.Log("Load Icon Error: not contain this id : " + id);
            return null;
        }
    }
    /// <summary>
    /// 读取体力图标
    /// </summary>
    /// <param name="id">表格ID</param>
    /// <returns></returns>
    public Sprite LoadEnergyIcon(string id)
    {
        // Holds the icons of shop items in display area 101.
        tempDictionary = mall_IconDic_Energy;
        if (tempDictionary.ContainsKey(id))
        {
            return tempDictionary[id];
        }
        else
        {
            Debug.Log("Load Icon Error: not contain this id : " + id);
            return null;
        }
    }
    /// <summary>
    /// 读取飞行道具图片
    /// </summary>
    /// <param name="id">表格ID</param>
    /// <returns></returns>
    public Sprite LoadToolIcon(string id)
    {
        tempDictionary = tool_IconDic;
        if (tempDictionary.ContainsKey(id))
        {
            return tempDictionary[id];
        }
        else
        {
            Debug.Log("Load Icon Error: not contain this id " + id);
            return null;
        }
    }

    public Sprite LoadAttributeIcon(string name)
    {
        // Keyed by the icon column of the attribute table, so the name passed must be that icon
        // name.
        tempDictionary = attr_IconDic;
        if (tempDictionary.ContainsKey(name))
        {
            return tempDictionary[name];
        }
        else
        {
            Debug.Log("Load Icon Error: not contain this id " + name);
            return null;
        }
    }

    /// <summary>
    /// 读取图标
    /// </summary>
    /// <param name="id">礼品ID</param>
    /// <returns></returns>
    public Sprite LoadIcon(string id)
    {
        return null;
    }
    /// <summary>
    /// 读取代理头像图标
    /// </summary>
    /// <param name="id">代理ID</param>
    /// <returns></returns>
    public Sprite LoadActorProxyIcon(string id)
    {
        // id is the bare character id; the prefix matches the keys ReadAllIcons stores.
        string proxyStr = "proxy_" + id;

        if (actorProxy_IconDic.ContainsKey(proxyStr))
        {
            return actorProxy_IconDic[proxyStr];
        }
        else
        {
            Debug.LogError("Load Icon Error: not contain this id : " + proxyStr);
            return null;
        }
    }
    /// <summary>
    /// 读取固有属性图标
    /// </summary>
    /// <param name="id">表格ID</param>
    /// <returns></returns>
    public Sprite LoadProfileIcon(int id)
    {
        // Pads to four digits, so 12 looks up "head_0012".
        string proxyStr = "head_" + id.ToString("0000");
        if (profile_IconDic.ContainsKey(proxyStr))
        {
            return profile_IconDic[proxyStr];
        }
        else
        {
            Debug.LogError("Load Icon Error: not contain this id : " + proxyStr);
            return null;
        }
    }

    /// <summary>
    /// 读取固有属性图标
    /// </summary>
    /// <param name="id">表格ID</param>
    /// <returns></returns>
    public Sprite LoadProfileIcon(string id)
    {
        // Takes the full sprite name, such as "head_0000".
        if (profile_IconDic.ContainsKey(id))
        {
            return profile_IconDic[id];
        }
        else
        {
            Debug.LogError("Load Icon Error: not contain this id : " + id);
            return null;
        }
    }

    public Sprite LoadIconList(int index)
    {
        // The whole icon_list sheet is loaded from Resources on every call and indexed directly;
        // an index past its end throws IndexOutOfRangeException.
        var iconList = Resources.LoadAll<Sprite>("Prefabs/Game/IconUI/icon_list");
        return iconList[index];
    }
    public Sprite LoadIconList(IconListOption index)
    {
        return LoadIconList((int)index);
    }
    public Sprite LoadPoliticialSymbol(int id)
    {
        // Two-digit padding: 7 becomes "sumo_ex_character_symbol_07", while numbers from 100 keep
        // all their digits.
        string proxyStr = "sumo_ex_character_symbol_" + id.ToString("00");
        if (political_symbol_IconDic.ContainsKey(proxyStr))
        {
            return political_symbol_IconDic[proxyStr];
        }
        else
        {
            Debug.LogError("Load Icon Error: not contain this id : " + proxyStr);
            return null;
        }
    }
    public Sprite LoadPoliticialSymbol(string id)
    {
        // Takes the full sprite name, not a number.
        if (political_symbol_IconDic.ContainsKey(id))
        {
            return political_symbol_IconDic[id];
        }
        else
        {
            Debug.LogError("Load Icon Error: not contain this id : " + id);
            return null;
        }
    }
    public Sprite LoadPoliticialSymbolSquare(string id)
    {
        // id is the plain symbol name, and the suffix is added here, so
        // "sumo_ex_character_symbol_07" becomes "sumo_ex_character_symbol_07_square".
        id += "_square";
        if (political_symbol_Square_IconDic.ContainsKey(id))
        {
            return political_symbol_Square_IconDic[id];
        }
        else
        {
            Debug.LogError("Load Icon Error: not contain this id : " + id);
            return null;
        }
    }
}
