/*
 * Builds a skill item, either from a server data object or from an explicit id, experience and
 * level, and fills its display and combat fields from two lookup tables. LoadTable reads a
 * per-skill row keyed by id and a per-level row keyed by id and level, and parses each string cell
 * into a typed field. Both loading constructors set id and lv before calling LoadTable, because
 * both lookups depend on them. The parameterless constructor loads nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace InventorySys
{
    [Serializable]
    public class SkillItem : Item
    {
        public int subproject;//子项目
        public float force;//影响
        public int atk;//攻击力
        public int self_rc;//自身消耗
        public int target_ra;//目标回复
        public float cd;//cd
        public float percent;//攻击附加力气
        public float force_defense;//防御吸收力气
        public float atk_defense;//防御吸收攻击
        public int number_atk;//攻击次数
        public byte ignore_weight;//忽视减速1开启0关闭
        public int angle;//洗浴技能读条中断判定角度
        public int direction;//0，当前方向攻击
        public float radius;//有效范围
        public byte fixed_direction;//固定方向
        public int target;//目标
        public string anim_id;//动画ID
        public string effect_id;//特效ID
        public byte play_position;//播放位置 0：不启用根据攻击目标的距离 1：0度 2：90度
        public int sound_id;//技能音效
        public int characteristic;//功能标签

        public string trigger;
        public float trigger_value;
        public int buff_id_1;
        public int buff_1_target;
        public float buff_1_remain;
        public string buff_1_effect_id;
        public int buff_id_2;
        public int buff_2_target;
        public float buff_2_remain;
        public string buff_2_effect_id;
        public int buff_id_3;
        public int buff_3_target;
        public float buff_3_remain;
        public string buff_3_effect_id;

        public long money;//变化金币


        public SkillItem()
        {
        }

        /// <summary>
        /// Id, level and experience come from keys i, l and e. The level arrives as a byte, so this
        /// path can only carry levels 0–255.
        /// </summary>
        public SkillItem(ISFSObject resp)
        {
            id = resp.GetUtfString("i");
            lv = resp.GetByte("l");
            exp = resp.GetLong("e");
            isNew = false;
            LoadTable();
        }

        /// <summary>
        /// With the defaults this gives a level-1 item with zero experience.
        /// </summary>
        public SkillItem(string id, long exp = 0L, int lv = 1)
        {
            this.id = id;
            this.lv = lv;
            this.exp = exp;
            LoadTable();
        }

        void LoadTable()
        {
            // A null row leaves name, icon, type and the other base fields unchanged, and loading
            // still goes on to the level row.
            Dictionary<string, string> skill_data = TableManager.ins().get_Skill_Data(id);
            if (skill_data != null)
            {
                name = skill_data["name"];
                iconId = skill_data["icon"];
                // Enum.Parse is case-sensitive and throws unless the cell holds an ItemType member
                // name or a number.
                type = (ItemType)Enum.Parse(typeof(ItemType), skill_data["type"]);
                // The icon load comes after type is set because the loader takes the type as an
                // argument.
                iconSprite = SpriteManager.ins().LoadSkillIcon(iconId, type);
                info = skill_data["info"];
                // Every freshly loaded skill starts unequipped.
                equip = 0;
                subproject = int.Parse(skill_data["subproject"]);
                anim_id = skill_data["anim_id"];
                effect_id = skill_data["effect_id"];
                play_position = byte.Parse(skill_data["play_position"]);

                // The table's quality column fills rarity.
                rarity = int.Parse(skill_data["quality"]);
                characteristic = int.Parse(skill_data["characteristic"]);
            }

            // The level is passed as text, so level 3 looks up key "3".
            Dictionary<string, string> skill_levelData = TableManager.ins().get_SkillLv_Data(id, lv.ToString());
            if (skill_levelData != null)
            {
                // The parses throw on empty or malformed cells, which aborts the constructor.
                force = float.Parse(skill_levelData["force"], CultureInfo.InvariantCulture);
                // Integer cells parse with the current culture. Float cells use the invariant
                // culture, so "1.5" reads the same under any locale.
                atk = int.Parse(skill_levelData["atk"]);
                self_rc = int.Parse(skill_levelData["self_rc"]);
                target_ra = int.Parse(skill_levelData["target_ra"]);
                cd = float.Parse(skill_levelData["cd"], CultureInfo.InvariantCulture);
                percent = float.Parse(skill_levelData["percent"], CultureInfo.InvariantCulture);
                force_defense = float.Parse(skill_levelData["force_defense"], CultureInfo.InvariantCulture);
                atk_defense = float.Parse(skill_levelData["atk_defense"], CultureInfo.InvariantCulture);
                number_atk = int.Parse(skill_levelData["number_atk"]);
                ignore_weight = byte.Parse(skill_levelData["ignore_weight"]);
                // Column names differ from field names here: round_angle, attack_direction and,
                // below, effective_range.
                angle = int.Parse(skill_levelData["round_angle"]);
                direction = int.Parse(skill_levelData["attack_direction"]);
                radius = float.Parse(skill_levelData["effective_range"], CultureInfo.InvariantCulture);
                fixed_direction = byte.Parse(skill_levelData["fixed_direction"]);
                target = int.Parse(skill_levelData["target"]);
                sound_id = int.Parse(skill_levelData["sound_id"]);

                // The trigger is kept as the raw cell text.
                trigger = skill_levelData["trigger"];
                trigger_value = float.Parse(skill_levelData["trigger_value"], CultureInfo.InvariantCulture);
                buff_id_1 = int.Parse(skill_levelData["buff_id_1"]);
                buff_1_target = int.Parse(skill_levelData["buff_1_target"]);
                buff_1_remain = float.Parse(skill_levelData["buff_1_remain"], CultureInfo.InvariantCulture);
                // Buff effect ids are read from the per-skill row, not the level row, unlike the
                // rest of the buff fields.
                buff_1_effect_id = skill_data["buff_1_effect_id"];
                buff_id_2 = int.Parse(skill_levelData["buff_id_2"]);
                buff_2_target = int.Parse(skill_levelData["buff_2_target"]);
                buff_2_remain = float.Parse(skill_levelData["buff_2_remain"], CultureInfo.InvariantCulture);
                buff_2_effect_id = skill_data["buff_2_effect_id"];
                buff_id_3 = int.Parse(skill_levelData["buff_id_3"]);
                buff_3_target = int.Parse(skill_levelData["buff_3_target"]);
                buff_3_remain = float.Parse(skill_levelData["buff_3_remain"], CultureInfo.InvariantCulture);
                buff_3_effect_id = skill_data["buff_3_effect_id"];

                // Money is parsed as a long, so values beyond the int range load intact.
                money = long.Parse(skill_levelData["money"]);
            }
        }
    }
}
