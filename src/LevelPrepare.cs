/*
 * Fills a pre-fight screen for one enemy from a level-data dictionary: names, skill attributes,
 * energy cost, a 3D actor preview and a collapsible info panel. Init is the entry point. It runs
 * FightConditionCheck, whose first failed rule becomes the warning text, and builds the actor from
 * avatarIds into eActor and allAvatarItems. OnEnable subscribes EnergyChangeColor to the player's
 * energy updates, and OnDisable unsubscribes, destroys the actor, clears the avatar list and
 * resets the attribute pool, so each enable is expected to pair with one Init. DisplayActorInfo
 * opens or closes the info panel, with or without a tween.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using InventorySys;

public class LevelPrepare : MonoBehaviour
{
    public Transform actorPos;
    public RotateObjectBYUI rotateObjByUI;
    public Text tx_Name;
    public Text tx_Lv;
    public Image img_Rank;
    public Text tx_StageName;
    public Text tx_SpecialSkillName;
    public Image img_SpecialSkill;
    public Text tx_SpecialSkillInfo;
    public Text tx_SpecialSkillValue;
    public Transform panel_Detail;
    public GameObject prefAttributeLabel;
    public GameObject obj_Warning;
    public Button btn_Go;
    public Text txt_Energy;
    [Header("Enemy故事")]
    public Sprite[] sprite_Book;
    public Image img_Book;
    public Transform panel_ActorInfo;
    public Text tx_ActorInfo;
    Dictionary<string, string> _eSkill=new Dictionary<string, string>();
    Dictionary<string, string> _levelInfo=new Dictionary<string, string>();
    public bool isEnabledGo = true;
    bool isOpenBook;
    /// <summary>
    /// Set only by Init and read by EnergyChangeColor, so before Init the cost is 0.
    /// </summary>
    public int energyCost { private set; get; }
    void OnEnable()
    {
        PlayerManager.ins().OnEnergyUpdate += EnergyChangeColor;
    }
    public void Init(Dictionary<string, object> levelInfo)
    {
        if (MenuUI.ins() != null)
        {
            tx_StageName.text = MenuUI.ins().panel_Map.selectStageName;
        }
        else if(NoviceUI.ins() != null)
        {
            tx_StageName.text = NoviceUI.ins().panel_Map.selectStageName;
        }
        tx_Name.text = levelInfo["ename"].ToString();
        tx_Lv.text = levelInfo["lv"].ToString();
        img_Rank.sprite = (Sprite)levelInfo["rankIcon"];
        tx_ActorInfo.text = levelInfo["info"].ToString();
        tx_ActorInfo.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        img_SpecialSkill.sprite = (Sprite)levelInfo["skillIcon"];
        _eSkill = (Dictionary<string, string>)levelInfo["skillData"];
        tx_SpecialSkillName.text = Localization.ins().Get_Text("name_" + _eSkill["id"]);
        tx_SpecialSkillInfo.text = Localization.ins().Get_Text("info_" + _eSkill["id"]);
        ItemType type = (ItemType)System.Enum.Parse(typeof(ItemType), _eSkill["type"]);
        energyCost = int.Parse(levelInfo["energyCost"].ToString());
        // Lacking stage stars takes priority and skips FightConditionCheck entirely. Otherwise the
        // result is the first failed rule, or null when every rule passes, which hides the warning
        // below.
        string fightCannotReason = ((bool)levelInfo["stage_starslack"]) == false ? FightConditionCheck((int)levelInfo["id"]) : Localization.ins().Get_Text("scorelack_cantfightstage");
        txt_Energy.text = energyCost.ToString();
        // Colors the cost once for the current energy, because the subscribed event only recolors
        // it on later updates.
        EnergyChangeColor(PlayerManager.ins().EnergyNow);
        obj_Warning.SetActive(!string.IsNullOrEmpty(fightCannotReason));

        if (!string.IsNullOrEmpty(fightCannotReason))
        {
            obj_Warning.transform.Find("Text").GetComponent<Text>().text = fightCannotReason;
        }
        AttributeManager attributeManager = GameCore.GetSystem<AttributeManager>();
        // The manager must get the label prefab and parent before any DisplayAttribute call. The
        // third argument runs 1 to 9 in call order, and 7 is skipped unless the skill type is p.
        attributeManager.Init(prefAttributeLabel, panel_Detail);
        attributeManager.DisplayAttribute(type.ToString(), AttributeType.TYPE, 1);
        attributeManager.DisplayAttribute(_eSkill["atk"], AttributeType.ATK, 2);
        attributeManager.DisplayAttribute(_eSkill["force"], AttributeType.FORCE, 3);
        // Shown as an absolute value, so "-15" displays as "15".
        attributeManager.DisplayAttribute(Mathf.Abs(int.Parse(_eSkill["self_rc"])).ToString(), AttributeType.SELF_RC, 4);
        attributeManager.DisplayAttribute(_eSkill["target_ra"], AttributeType.TARGET_RA, 5);
        attributeManager.DisplayAttribute(_eSkill["cd"], AttributeType.CD, 6);
        if ((ItemType)System.Enum.Parse(typeof(ItemType), _eSkill["type"]) == ItemType.p)
        {
            // The "#0%" format multiplies by 100, so 0.25 displays as "25%".
            attributeManager.DisplayAttribute((float.Parse(_eSkill["percent"])).ToString("#0%"), AttributeType.PERCENT, 7);
        }
        // One decimal place after scaling, so 0.125 displays as "12.5%".
        attributeManager.DisplayAttribute((float.Parse(_eSkill["force_defense"])).ToString("#0.0%"), AttributeType.FORCE_DEFENSE, 8);
        attributeManager.DisplayAttribute((float.Parse(_eSkill["atk_defense"])).ToString("#0.0%"), AttributeType.ATK_DEFENSE, 9);

        #region 角色
        // Needs at least five entries: index 0 names the base prefab under Prefabs/Game/Actor, and
        // 1 to 4 are the stripe, face, head and pants parts loaded onto it.
        avatarIds = (string[])levelInfo["avatarIds"];
        GameObject perfab = Resources.Load("Prefabs/Game/Actor/" + $"{avatarIds[0]}", typeof(GameObject)) as GameObject;
        eActor = Object.Instantiate(perfab);
        // Passing false keeps the prefab's local transform, then the position is zeroed so the
        // actor sits exactly at actorPos.
        eActor.transform.SetParent(actorPos, false);
        eActor.transform.localPosition = Vector3.zero;
        rotateObjByUI.ResetRot();
        rotateObjByUI.racialID = levelInfo["racial"].ToString();
        rotateObjByUI.enemyID = levelInfo["id"].ToString();
        AvatarItem stripeItem = new AvatarItem(ItemType.stripe, avatarIds[1]);
        AvatarItem faceItem = new AvatarItem(ItemType.face, avatarIds[2]);
        AvatarItem headItem = new AvatarItem(ItemType.head, avatarIds[3]);
        AvatarItem pantsItem = new AvatarItem(ItemType.pants, avatarIds[4]);
        // The list is emptied only in OnDisable.
        allAvatarItems.Add(stripeItem);
        allAvatarItems.Add(faceItem);
        allAvatarItems.Add(headItem);
        allAvatarItems.Add(pantsItem);
        for (int i = 0; i < allAvatarItems.Count; i++)
            AvatarManager.ins().LoadAvatar(eActor.transform, allAvatarItems[i]);
        
        _levelInfo = TableManager.ins().get_Level(levelInfo["lv"].ToString());
        float value = 1f;
        eActor.transform.localScale = new Vector3(value, value, value);
        // Replaces whatever controller the prefab had with the Sumo controller loaded from
        // Resources.
        eActor.GetComponent<Animator>().runtimeAnimatorController=Resources.Load("Prefabs/Game/Anim/Sumo",typeof(RuntimeAnimatorController)) as RuntimeAnimatorController;
        #endregion
        // Forcing true opens the panel at full size immediately, with no tween.
        DisplayActorInfo(true);
    }
    /// <summary>
    /// 出战数据检测
    /// </summary>
    /// <param name="ID">egg_enemy_神秘情报.ID</param>
    /// <returns></returns>
    private string FightConditionCheck(int ID)
    {
        Dictionary<string, string> ENEMY_INFO = TableManager.ins().get_Enemy(ID);
        if (PlayerManager.ins().CharLevel < int.Parse(ENEMY_INFO["appear_lv"]))
        {
            return Localization.ins().Get_Text("fight_lvtoolow", ENEMY_INFO["appear_lv"]);
        }
        // "0" means no level cap. For example, challenge_max "20" with character level 21 fails.
        if(ENEMY_INFO["challenge_max"]!="0") 
        if (PlayerManager.ins().CharLevel > int.Parse(ENEMY_INFO["challenge_max"]))
        {
            return Localization.ins().Get_Text("fight_lvover");
        }
        if (PlayerManager.ins().UserRankId < int.Parse(ENEMY_INFO["appear_class"]))
        {
            return Localization.ins().Get_Text("fight_ranktoolow", ENEMY_INFO["appear_class"]);
        }
        if (ENEMY_INFO["challenge_max_class"] != "0")
            if (PlayerManager.ins().UserRankId > int.Parse(ENEMY_INFO["challenge_max_class"]))
        {
            return Localization.ins().Get_Text("fight_rankover");
        }
        for (int i = 1; i <= 3; i++)
        {
            int targetID_Enemy = int.Parse(ENEMY_INFO["defeat_enemy_" + i + "_id"]);
            // An enemy id of 0 marks an unused prerequisite slot.
            if (targetID_Enemy != 0)
            {
                int num = int.Parse(ENEMY_INFO["number_enemy_" + i + "_id"]);
                // Reads star counts from whichever map panel exists, preferring MenuUI's, as Init
                // does for the stage name.
                if((MenuUI.ins() != null ? MenuUI.ins().panel_Map : NoviceUI.ins().panel_Map).EnemyStarNum(targetID_Enemy)<num)
                    return Localization.ins().Get_Text("fight_wrestlerscore", Localization.ins().Get_Text("abbreviation_stage_" + targetID_Enemy), Localization.ins().Get_Text("name_enemy_" + targetID_Enemy), num.ToString());
            }
        }
        if(PlayerManager.ins().skills.Count<int.Parse(ENEMY_INFO["skill_collection"]))
        {
            return Localization.ins().Get_Text("fight_skillcount_lack", ENEMY_INFO["skill_collection"]);
        }
        if (int.Parse(ENEMY_INFO["skill_limit"]) != 0)
        {
            int targetSkillType =int.Parse(ENEMY_INFO["skill_limit"]);
            List<SkillItem> currentEquipSkills = PlayerManager.ins().GetCurrentEquipSkills();
            // 检测技能类型
            if (targetSkillType >= 1 && targetSkillType <= 3)
            {
                for (int i = 0; i < currentEquipSkills.Count; i++)
                {
                    if ((int)(currentEquipSkills[i].type) != 100 + targetSkillType)
                    {
                        return Localization.ins().Get_Text("fight_skilltype", Localization.ins().Get_Text(((ItemType)(100 + targetSkillType)).ToString()));
                    }
                }
            }
        }
        if (ENEMY_INFO["skill_id"] != "0")
        {
            // 检测特定技能
            List<SkillItem> currentEquipSkills = PlayerManager.ins().GetCurrentEquipSkills();
            bool isSpecificSkillExists = false;
            for (int i = 0; i < currentEquipSkills.Count; i++)
            {
                // Skill ids are compared as strings against the table's skill_id.
                isSpecificSkillExists |= currentEquipSkills[i].id == ENEMY_INFO["skill_id"];
                if (isSpecificSkillExists)
                    break;
            }
            if (!isSpecificSkillExists)
                return Localization.ins().Get_Text("fight_specificskill", Localization.ins().Get_Text("name_" + ENEMY_INFO["skill_id"]));
        }
        return null;
    }

    void EnergyChangeColor(short value)
    {
        // Red when the current energy is below the cost. For example, energy 4 against cost 5 is
        // red, and energy 5 is white.
        txt_Energy.color = value < energyCost ? Color.red : Color.white;
    }


    /// <summary>
    /// A parameterless public entry that toggles the panel, suited to a UI button.
    /// </summary>
    public void DisplayActorInfo()
    {
        DisplayActorInfo(null);
    }
    /// <summary>
    /// With null, the open state flips and the size tweens over 0.5 seconds. With a value, that
    /// state is set and applied instantly.
    /// </summary>
    private void DisplayActorInfo(bool? isForced = null)
    {
        if (isForced != null)
        {
            isOpenBook = isForced.Value;
        }
        else
        {
            isOpenBook = !isOpenBook;
        }
        img_Book.sprite = sprite_Book[!isOpenBook ? 0 : 1];
        float targetHeight = 0;
        var rect = gameObject.GetComponent<RectTransform>().rect;
        targetHeight = rect.height;
        // Only the height changes. It is 0 when closed and 40% of this object's rect height when
        // open, so a 1000-unit screen opens to 400.
        var targetPos = new Vector2(0, !isOpenBook ? 0 : targetHeight*0.4f);
        if (isForced!=null)
        {
            panel_ActorInfo.GetComponent<RectTransform>().sizeDelta = targetPos;
        }
        else
        {
            // Pauses any running tween on this rect first, so a quick second toggle does not leave
            // an earlier tween running alongside the new one.
            panel_ActorInfo.GetComponent<RectTransform>().DOPause();
            panel_ActorInfo.GetComponent<RectTransform>().DOSizeDelta(targetPos, 0.5f);
        }
    }

    GameObject eActor;
    string[] avatarIds;
    void OnDisable()
    {
        PlayerManager.ins().OnEnergyUpdate -= EnergyChangeColor;
        // The actor instantiated in Init is destroyed here, and the attribute labels are returned
        // to the pool, so the next Init starts fresh.
        Destroy(eActor);
        allAvatarItems.Clear();
        GameCore.GetSystem<AttributeManager>().ResetAttrPool();
    }
    List<AvatarItem> allAvatarItems = new List<AvatarItem>();
}
