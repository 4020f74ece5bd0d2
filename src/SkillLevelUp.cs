/*
 * Shows a skill level-up popup. SetSkill fills the name, the icon, the previous level and a full
 * experience bar; enabling the object drains the bar, then shows the new level with a scale pulse
 * and lists each changed attribute as its old value plus the difference. The second click on the
 * panel closes it and resets the attribute pool. It then hands back to the equipment panel's star
 * effect, cash refresh and character level-up check. SetSkill must run before the object is
 * enabled, since the animation's completion callback reads skillItem.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using DG.Tweening;

public class SkillLevelUp : MonoBehaviour, IPointerClickHandler
{
    public Animator skillLvUpAnim;                       // 得意技動畫
    public GameObject prefab_Attr;                       // 屬性的prefab
    public Transform panel_Container;                    // 技能屬性Panel
    #region 升級的技能詳細面板
    [Header("儲存格")]
    public Text     txt_Name;
    public Image    img_Icon;                           // 技能圖示
    public Slider    sld_Exp;                            // 經驗值量表
    public TMP_Text txt_Lv;                              // 技能等級
    #endregion
    private InventorySys.SkillItem skillItem;
    /// <summary>
    /// Clicks since the popup was enabled; reset in OnEnable.
    /// </summary>
    private byte Steps;

    /// <summary>
    /// Attribute snapshot built either from a live skill item or from the table row for a skill id
    /// and level, so two levels can be compared field by field. self_rc is stored as an absolute
    /// value in both paths.
    /// </summary>
    public struct InfoStruct
    {
        public  float   Force;
        public  int     Attack;
        public  int     SelfRC;
        public  int     TargetRA;
        public  float   CD;
        public  float   Percent;
        public float TriggerValue;

        public InfoStruct(InventorySys.SkillItem skillItem)
        {
            this.Force      = skillItem.force;
            this.Attack     = skillItem.atk;
            this.SelfRC     = Mathf.Abs(skillItem.self_rc);
            this.TargetRA   = skillItem.target_ra;
            this.CD         = skillItem.cd;
            this.Percent    = skillItem.percent;
            this.TriggerValue = skillItem.trigger_value;
        }
        public InfoStruct(string skillID, int Level)
        {
            Dictionary<string, string> skillData = TableManager.ins().get_SkillLv_Data(skillID, Level.ToString());

            this.Force      = float.Parse(skillData["force"]);
            this.Attack     = int.Parse(skillData["atk"]);
            this.SelfRC     = Mathf.Abs(int.Parse(skillData["self_rc"]));
            this.TargetRA   = int.Parse(skillData["target_ra"]);
            this.CD         = float.Parse(skillData["cd"]);
            this.Percent    = float.Parse(skillData["percent"]);
            this.TriggerValue = float.Parse(skillData["trigger_value"]);
        }
    }
    private void OnEnable()
    {     
        // After the one-second drain, the completion callback sets the new level text, builds the
        // attribute list, and appends a scale up to 1.4 and back to 1 on the same sequence.
        Sequence sAnim = DOTween.Sequence();
        sAnim.Append(sld_Exp.DOValue(0f, 1f));
        sAnim.OnComplete(() => { txt_Lv.text = skillItem.lv.ToString(); DisplayDetails(); sAnim.Append(txt_Lv.GetComponent<RectTransform>().DOScale(new Vector3(1.4f, 1.4f, 1.4f), 0.1f));
                                                                                           sAnim.Append(txt_Lv.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.5f));  });
        Steps = 0;
    }
    // UI
    public void SetSkill(InventorySys.SkillItem skill)
    {
        skillItem       = skill;

        txt_Name.text   = skillItem.name;
        img_Icon.sprite = skillItem.iconSprite;

        // Shows the level before the upgrade, lv − 1, so the animation can reveal the new level.
        txt_Lv.text     = (skillItem.lv - 1).ToString();                        // 技能等級
        sld_Exp.value   = 1f;
    }
   
    public void OnPointerClick(PointerEventData eventData)
    {
        // Closing happens on the second click and on any later one.
        Steps++;
        if(Steps >= 2)
        {
            Close();
        }
    }
    // 顯示技能詳細屬性
    void DisplayDetails()
    {
        AttributeManager AM         = GameCore.GetSystem<AttributeManager>();
        // The manager gets the row prefab and container before any rows are added.
        AM.Init(prefab_Attr, panel_Container);

        InfoStruct NOW              = new InfoStruct(skillItem);

        // Table row for the previous level; a level-1 skill looks up level 0.
        InfoStruct Old              = new InfoStruct(skillItem.id, skillItem.lv - 1);

        #region 強制力
        AddAttribute(Old.Force, NOW.Force, AttributeType.FORCE);
        #endregion
        #region 攻擊力
        AddAttribute(Old.Attack, NOW.Attack, AttributeType.ATK);
        #endregion
        #region 自我削減
        AddAttribute(Old.SelfRC, NOW.SelfRC, AttributeType.SELF_RC);
        #endregion
        #region 敵方削減
        AddAttribute(Old.TargetRA, NOW.TargetRA, AttributeType.TARGET_RA);
        #endregion
        #region 冷卻時間
        AddAttribute(Old.CD, NOW.CD, AttributeType.CD);
        #endregion
        #region 技能觸發機率
        AddAttribute(Old.Percent, NOW.Percent);
        #endregion
    }
    #region Used in DisplayDetails
    /// <summary>
    /// Adds a row only when the value changed, passing the old value and the signed change: attack
    /// 40 to 55 passes "40" and "15".
    /// </summary>
    void AddAttribute(int Old, int Now, AttributeType Type)
    {
        AttributeManager AM         = GameCore.GetSystem<AttributeManager>();
        if (Old != Now)
        {
            AM.AnimAttribute(Old.ToString(), (Now - Old).ToString(), Type);
        }
    }
    /// <summary>
    /// Float form with two decimals: a CD of 2.5 going to 2.2 passes "2.50" and "-0.30".
    /// </summary>
    void AddAttribute(float Old, float Now, AttributeType Type)
    {
        AttributeManager AM         = GameCore.GetSystem<AttributeManager>();
        if (Old != Now)
        {
            AM.AnimAttribute(Old.ToString("#0.00"), (Now - Old).ToString("#0.00"), Type);
        }
    }
    /// <summary>
    /// Formats both values as whole percents: 0.1 going to 0.15 passes "10%" and "5%".
    /// </summary>
    void AddAttribute(float Old, float Now)
    {
        AttributeManager AM = GameCore.GetSystem<AttributeManager>();
        if (Old != Now)
        {
            AM.AnimAttribute(Old.ToString("#0%"), (Now - Old).ToString("#0%"), AttributeType.PERCENT);
        }
    }
    #endregion
    /// <summary>
    /// Resets the attribute pool and hides the popup. It then reactivates the equipment panel's
    /// star effect before starting it, refreshes cash, and checks for a character level-up.
    /// </summary>
    public void Close()
    {
        GameCore.GetSystem<AttributeManager>().ResetAttrPool();     // 重置屬性池
        gameObject.SetActive(false);                                // 清除畫面
        MenuUI.ins().panel_Equip.expStarEffect.gameObject.SetActive(true);          // 重啟特效物件
        MenuUI.ins().panel_Equip.expStarEffect.StartEffect();       // 播放特效
        MenuUI.ins().panel_Equip.UpdateCash(true);
        PlayerManager.ins().CheckCharLvUp();
    }
}
