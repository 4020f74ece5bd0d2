/*
 * Builds SkillItem objects from table rows and keeps the list of equipped skill items in a single
 * static instance. Both LoadSkill overloads fetch string dictionaries from TableManager, parse
 * each field into the item and load its icon through SpriteManager. The two-argument form also
 * reads the per-level row. SetEquipSkills replaces the equipped list as a whole, and
 * GetCertainEquipSkills filters it by type on request.
 */
using System.Collections.Generic;
using System.Globalization;
using InventorySys;

public class SkillManager
{
    static SkillManager pIns = new SkillManager();
    /// <summary>
    /// Overwritten by every LoadSkill call, so it only reflects the most recent lookup.
    /// </summary>
    Dictionary<string, string> skillData = new Dictionary<string, string>();
    Dictionary<string, string> skillLvInfo = new Dictionary<string, string>();

    public List<Item> equipSkills = new List<Item>();

    public static SkillManager ins()
    {
        return pIns;
    }

    //讀Skill表+讀該技能的SpriteName
    public SkillItem LoadSkill(string id)
    {
        // A missing key throws KeyNotFoundException and a malformed number throws FormatException,
        // so the table row must carry every field read below.
        SkillItem skill = new SkillItem();

        skillData = TableManager.ins().get_Skill_Data(id);

        skill.id = skillData["id"];
        skill.name = skillData["name"];
        // Enum.Parse is case-sensitive here and accepts either a member name or a numeric string.
        skill.type = (ItemType)System.Enum.Parse(typeof(ItemType), skillData["type"]);
        skill.subproject = int.Parse(skillData["subproject"]);
        skill.iconId = skillData["icon"];
        skill.iconSprite = SpriteManager.ins().LoadSkillIcon(skill.iconId, skill.type);

        return skill;
    }

    public SkillItem LoadSkill(string id, string lv)
    {
        SkillItem skill = new SkillItem();

        skillData = TableManager.ins().get_Skill_Data(id);
        skillLvInfo = TableManager.ins().get_SkillLv_Data(id, lv); 

        //Skill
        skill.id = skillData["id"];
        // Level comes from the per-level row, while name, type, icon, animation, effect and sound
        // come from the base skill row.
        skill.lv = int.Parse(skillLvInfo["lv"]);
        skill.name = skillData["name"];
        skill.type = (ItemType)System.Enum.Parse(typeof(ItemType), skillData["type"]);
        skill.iconId = skillData["icon"];
        skill.iconSprite = SpriteManager.ins().LoadSkillIcon(skill.iconId, skill.type);
        skill.subproject = int.Parse(skillData["subproject"]);
        skill.anim_id = skillData["anim_id"];
        skill.effect_id = skillData["effect_id"];
        skill.play_position = byte.Parse(skillData["play_position"]);
        skill.sound_id = int.Parse(skillData["sound_id"]);

        //SkillLv
        skill.force = float.Parse(skillLvInfo["force"], CultureInfo.InvariantCulture);
        skill.atk = int.Parse(skillLvInfo["atk"]);
        skill.self_rc = int.Parse(skillLvInfo["self_rc"]);
        skill.target = int.Parse(skillLvInfo["target"]);
        skill.target_ra = int.Parse(skillLvInfo["target_ra"]);
        // Invariant culture makes a value such as "1.5" parse the same way on devices whose locale
        // uses a comma for decimals.
        skill.cd = float.Parse(skillLvInfo["cd"], CultureInfo.InvariantCulture);
        skill.percent = float.Parse(skillLvInfo["percent"], CultureInfo.InvariantCulture);
        skill.force_defense = float.Parse(skillLvInfo["force_defense"], CultureInfo.InvariantCulture);
        skill.atk_defense = float.Parse(skillLvInfo["atk_defense"], CultureInfo.InvariantCulture);
        skill.number_atk = int.Parse(skillLvInfo["number_atk"]);
        skill.ignore_weight = byte.Parse(skillLvInfo["ignore_weight"]);
        // The column names differ from the field names here: round_angle, attack_direction and
        // effective_range feed angle, direction and radius.
        skill.angle = int.Parse(skillLvInfo["round_angle"]);
        skill.direction = int.Parse(skillLvInfo["attack_direction"]);
        skill.radius = float.Parse(skillLvInfo["effective_range"], CultureInfo.InvariantCulture);
        skill.fixed_direction = byte.Parse(skillLvInfo["fixed_direction"]);
        skill.target = int.Parse(skillLvInfo["target"]);

        //觸發條件
        skill.trigger = skillLvInfo["trigger"];
        skill.trigger_value = float.Parse(skillLvInfo["trigger_value"], CultureInfo.InvariantCulture);

        //buff
        skill.buff_id_1 = int.Parse(skillLvInfo["buff_id_1"]);
        skill.buff_1_target = int.Parse(skillLvInfo["buff_1_target"]);
        skill.buff_1_remain = float.Parse(skillLvInfo["buff_1_remain"], CultureInfo.InvariantCulture);
        // Buff effect ids are read from the base skill row, so they are the same at every level,
        // while each buff's id, target and duration come from the level row.
        skill.buff_1_effect_id = skillData["buff_1_effect_id"];
        skill.buff_id_2 = int.Parse(skillLvInfo["buff_id_2"]);
        skill.buff_2_target = int.Parse(skillLvInfo["buff_2_target"]);
        skill.buff_2_remain = float.Parse(skillLvInfo["buff_2_remain"], CultureInfo.InvariantCulture);
        skill.buff_2_effect_id = skillData["buff_2_effect_id"];
        skill.buff_id_3 = int.Parse(skillLvInfo["buff_id_3"]);
        skill.buff_3_target = int.Parse(skillLvInfo["buff_3_target"]);
        skill.buff_3_remain = float.Parse(skillLvInfo["buff_3_remain"], CultureInfo.InvariantCulture);
        skill.buff_3_effect_id = skillData["buff_3_effect_id"];
         
        return skill;
    }

    public List<Item> GetAllEquipSkills()
    {
        return equipSkills;
    }

    public void SetEquipSkills(List<Item> items)
    {
        // Stores the caller's list itself, not a copy, and GetAllEquipSkills returns that same
        // list, so edits through either reference affect both.
        equipSkills = items;
    }

    //得到所需種類的謎樣樣正裝備內容
    public List<Item> GetCertainEquipSkills(ItemType type)
    {
        // Returns a new list on each call, empty when nothing matches, holding the same Item
        // references.
        List<Item> certainTypeItems = new List<Item>();
        for (int i = 0; i < equipSkills.Count; i++)
        {
            if (equipSkills[i].type == type)
                certainTypeItems.Add(equipSkills[i]);
        }
        return certainTypeItems;
    }
}
