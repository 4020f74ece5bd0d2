using UnityEngine;
using UnityEngine.UI;

namespace InventorySys
{
    /// <summary>
    /// The "?" panel of the skill tooltip: what the skill's sign means (the trigger area of an
    /// active skill, the status effect of a passive one) and what the skill does.
    /// </summary>
    public class TooltipDoubts : MonoBehaviour
    {
        public Text txt_Title;
        public Text txt_Content;

        SkillItem skill;

        public SkillItem Skill
        {
            get { return skill; }
            set
            {
                skill = value;
                if (skill == null) return;
                txt_Title.text = Localization.ins().Get_Text(skill.type == ItemType.p ? "skillstatuseffect" : "skilltriggersign");
                txt_Content.text = Localization.ins().Get_Text("info_" + skill.id);
            }
        }
    }
}
