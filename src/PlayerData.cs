/***********************************
該腳本在人物player生成的時候，設定相關的初始資料
***********************************/
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 將player數值化
/// </summary>
public class PlayerData : MonoBehaviour 
{
	/// <summary>
	/// For non-player fighters, the first SetData overload parses this as an int and uses it as the
	/// enemy table key.
	/// </summary>
	public string id;
    public string racial;//角色的種族
    public string name;  //角色的名字
    public int lv;      //角色的lv
    public int exp;     //角色的exp

    public int actorid; //表裡的id

    public int maxHealth = 1000;       //最大血量    
    public float healthRegainSpeed = 1; //體力恢復速度
    public int maxRage = 400;          //怒氣最大值
    public float rageRegain = 1f;      //怒氣增加數值
    public float rageRegainSpeed = 1f;  //體力恢復速度
    public float moveForce = 6f;       //跑步速度
    public float moveVariation = 1f;	// 跑步速度浮動
    public float healthRegain;      //恢復血量
    public float mass;               //角色的質量
    /// <summary>
    /// These are scratch references shared by every loading method, so they only hold the most
    /// recently loaded prefab and the most recent instance.
    /// </summary>
    private GameObject particlePrefab;
    private GameObject particleIns;
    [HideInInspector]
    public PlayerControl playerControl;

    /// <summary>
    /// ReviseAttack, ReviseForce and GetCertainEquipSkills work on this list, which is the caller's
    /// list object itself and not a copy.
    /// </summary>
    List<InventorySys.SkillItem> equipSkills = new List<InventorySys.SkillItem>();

	public List<InventorySys.SkillItem> typeASkills = new List<InventorySys.SkillItem>();
    public List<InventorySys.SkillItem> typeBSkills = new List<InventorySys.SkillItem>();
    public List<InventorySys.SkillItem> typePSkills = new List<InventorySys.SkillItem>();

    public float comboTime = 3f;

    private Sprite rankIcon;
    public Image img_Identify;
    public Image img_Rank;

    public string rankName;

    /// <summary>
    /// Maps an effect id to a hidden effect instance under a fighter's pivot. A null value marks an
    /// A or B skill effect that failed to load. LoadPSkill may add entries to the opponent's
    /// dictionary instead of this one.
    /// </summary>
    public Dictionary<string, GameObject> skillFX = new Dictionary<string, GameObject>();
    /// <summary>
    /// Keys 1 to 4 are filled by SetEmotionEffect, each holding a hidden instance under pivot 1.
    /// </summary>
    public Dictionary<int, GameObject> emotionFX = new Dictionary<int, GameObject>();

    public float forceDef; //施力防禦
    public float atkDef; // 施壓防禦

	/// <summary>
	/// Sets up a fighter from a body id and a level string. The level table row supplies scale,
	/// mass, health and rage, and skill, effect, avatar and HUD setup follow. playerControl and its
	/// hpNRage, movement and voice must already be set, as PlayerControl.SetUp does.
	/// </summary>
	public void SetData(string boneID, string name, string lv, string rankId, List<InventorySys.SkillItem> skills, Transform actor, List<InventorySys.AvatarItem> avatars, float comboTime = 3f,  float atk_Revise = 1.0f,  float force_Revise = 1.0f)
    {
		List<Dictionary<string,string>> character_all = TableManager.ins ().get_Character_All ();
		// Finds the first character row whose body_id matches; if no row matches, racial keeps its
		// previous value.
		for (int i = 0; i < character_all.Count; i++)
        {
			if (boneID == character_all[i]["body_id"])
            {
				racial = character_all [i] ["id"];
				break;
			}
		}

        this.name = name;
        // The level row is kept in _levelInfo; the parse calls throw if a column is missing or not
        // numeric.
        _levelInfo = TableManager.ins().get_Level(lv);
        // Scale is uniform: a size of 1.2 gives a localScale of (1.2, 1.2, 1.2).
        float size = float.Parse(_levelInfo["size"]);
        this.transform.localScale= new Vector3(size, size, size);

        float mass = float.Parse(_levelInfo["mass"]);
        this.GetComponent<Rigidbody>().mass = mass;

        this.maxHealth = int.Parse(_levelInfo["hp"]);
        // Non-player fighters take the enemy table's hp_set_up instead of the level health when it
        // is not 0. Any exception from parsing id or from the lookup is swallowed, which leaves
        // the level health in place.
        if (!playerControl.isPlayer)
        {
            try
            {
                Dictionary<string, string> enemyData = TableManager.ins().get_Enemy(int.Parse(id));
                if (int.Parse(enemyData["hp_set_up"]) != 0)
                    this.maxHealth = int.Parse(enemyData["hp_set_up"]);
            }
            catch (Exception)
            {
            }
        }

        this.maxRage = int.Parse(_levelInfo["rage_value"]);
        // Current health is filled to the final maximum, after any enemy override has been
        // applied.
        this.playerControl.hpNRage.maxHealth = maxHealth;
		playerControl.hpNRage.CurrentHp = maxHealth;
        this.comboTime = comboTime;

        // The skills are stored first because the revise calls scale atk and force in place on
        // these same item objects. For example, atk 150 with atk_Revise 1.5 becomes 225.
        this.SetEquipSkills(skills);
		ReviseAttack (atk_Revise);
		ReviseForce (force_Revise);

        if (playerControl.gameObject.GetComponent<ActorAI>() != null)
        {
            playerControl.gameObject.GetComponent<ActorAI>().SetBSkills(skills);
        }

        // The lists are split by type after the revision, so the typed lists hold the already
        // revised items.
        typeASkills = this.GetCertainEquipSkills(ItemType.a);
        typeBSkills = this.GetCertainEquipSkills(ItemType.b);
        typePSkills = this.GetCertainEquipSkills(ItemType.p);

        // The defences are added onto the fields' current values rather than summed from zero.
        for (int i = 0; i < typeASkills.Count; i++)
        {
            forceDef += typeASkills[i].force_defense;
        }

        for (int i = 0; i < typeBSkills.Count; i++)
        {
            atkDef += typeBSkills[i].atk_defense;
        }

        this.SetSkillEffect(skills);
        this.SetEmotionEffect();
        this.SetEquipAvatar(actor, avatars);
        this.SetPlayerInfo(playerControl.isPlayer, name, lv, rankId);

        playerControl.voice.Init(racial, playerControl.isPlayer);
    }

    /// <summary>
    /// name:名稱   lv:等級   symbol_id:政治符號id
    /// </summary>
    public void SetData(string enemyID, List<InventorySys.SkillItem> skills, Transform actor, float comboTime = 3f, float atk_Revise = 1.0f, float force_Revise = 1.0f)
    {
		// Enemy overload: every stat comes from the enemy table row for enemyID, which must parse
		// as an int. There is no level lookup and no avatar setup.
		Dictionary<string, string> enemyData = TableManager.ins ().get_Enemy (int.Parse (enemyID));
        this.name = enemyData["name"];
        string lv = enemyData["lv"];
        string symbol = enemyData["symbol_id"];

        // The values are taken straight from the set_up columns, with no zero check on hp_set_up.
        this.transform.localScale = Vector3.one * float.Parse(enemyData["size_set_up"]);
        this.gameObject.GetComponent<Rigidbody>().mass = float.Parse(enemyData["mass_set_up"]);
        this.maxHealth = int.Parse(enemyData["hp_set_up"]);
        this.maxRage = int.Parse(enemyData["rage_set_up"]);
        this.playerControl.hpNRage.maxHealth = maxHealth;
		playerControl.hpNRage.CurrentHp = maxHealth;
        this.comboTime = comboTime;

        equipSkills = skills;
		ReviseAttack (atk_Revise);
		ReviseForce (force_Revise);

        if (this.GetComponent<ActorAI>() != null)
        {
            this.GetComponent<ActorAI>().SetBSkills(skills);
        }

        typeASkills = this.GetCertainEquipSkills(ItemType.a);
        typeBSkills = this.GetCertainEquipSkills(ItemType.b);
        typePSkills = this.GetCertainEquipSkills(ItemType.p);

        for (int i = 0; i < typeASkills.Count; i++)
        {
            forceDef += typeASkills[i].force_defense;
        }

        for (int i = 0; i < typeBSkills.Count; i++)
        {
            atkDef += typeBSkills[i].atk_defense;
        }

        this.SetSkillEffect(skills);
        this.SetEmotionEffect();
        this.SetPoliticalInfo(this.playerControl.isPlayer, name, lv, symbol);

        // The voice is keyed by enemyID here, where the other overload uses racial.
        playerControl.voice.Init(enemyID, playerControl.isPlayer);
    }

	/// <summary>
	/// Preloads one hidden effect instance per distinct effect id so PlaySkillFX can restart it
	/// later. A and B skills use effect_id on this fighter. P skills load up to three buff effects,
	/// any of which may be placed on the opponent.
	/// </summary>
	void SetSkillEffect(List<InventorySys.SkillItem> skills)
    {
        for (int i = 0; i < skills.Count; i++)
        {
			if (skills [i].id == null || skills[i].effect_id == null || skills [i].id == "0")
            {
				continue;
			}

            if (skills[i].type != ItemType.p)
            {
				// Skills that share an effect id share one instance, so later skills with the same
				// id are skipped.
				if (skillFX.ContainsKey (skills [i].effect_id))
				{
					continue;
				}

                particlePrefab = EffectManager.ins().LoadEffect(skills[i].effect_id);
                byte pos = skills[i].play_position;

                if (particlePrefab)
                {
                    InstantiateFX(particlePrefab, playerControl, pos, skills[i].effect_id);
				}
				else
				{
					// Storing null marks the id as tried: later skills with the same id skip the
					// load, and PlaySkillFX logs an error instead of playing.
					skillFX.Add (skills[i].effect_id, null);
					Debug.Log("Cant find effect - skill id : " + skills[i].id + " ,effect id " + skills[i].effect_id);
                }
			}
			else
			{
                // P effects are checked in LoadPSkill, and a buff effect id already loaded on the
                // same actor reuses the first object.
                if (skills[i].buff_1_effect_id != "0")
                    LoadPSkill(skills[i].buff_1_effect_id, skills[i].play_position, skills[i].buff_1_target);

                if (skills[i].buff_2_effect_id != "0")
                    LoadPSkill(skills[i].buff_2_effect_id, skills[i].play_position, skills[i].buff_2_target);

                if (skills[i].buff_3_effect_id != "0")
                    LoadPSkill(skills[i].buff_3_effect_id, skills[i].play_position, skills[i].buff_3_target);
			}
        }
    }

    /// <summary>
    /// A buffTarget of 0 loads nothing. A value of 2 places the effect on the opponent's pivot and
    /// records it in the opponent's skillFX; any other value places it on this fighter. An id
    /// already present in the chosen dictionary is not loaded again.
    /// </summary>
    void LoadPSkill(string effectId, int pos, int buffTarget)
    {
        particlePrefab = EffectManager.ins().LoadEffect(effectId);
        if (particlePrefab && buffTarget != 0)
        {
            if (buffTarget == 2)
            {
                // If no opponent is assigned yet, the target buff effect is skipped.
                if (playerControl.targetControl != null && !playerControl.targetControl.data.skillFX.ContainsKey(effectId))
                    InstantiateFX(particlePrefab, playerControl.targetControl, pos, effectId);
            }
            else if (!playerControl.data.skillFX.ContainsKey(effectId))
                InstantiateFX(particlePrefab, playerControl, pos, effectId);
        }
    }

    /// <summary>
    /// Creates an instance that is shown at once and is not recorded in skillFX, so PlaySkillFX
    /// cannot replay it.
    /// </summary>
    void InstantiateRankFX(GameObject particlePrefab, PlayerControl playerControl, int pos, string effectId)
    {
        particleIns = (GameObject)MonoBehaviour.Instantiate(particlePrefab, playerControl.effectPivots[pos], false);
        particleIns.SetActive(true);
    }

    /// <summary>
    /// Parents the instance to the chosen fighter's pivot, keeping the prefab's local pose, lets
    /// EffectManager adjust it by id, hides it and records it in that fighter's skillFX.
    /// Dictionary.Add throws on a duplicate key, which is why the callers check ContainsKey first.
    /// </summary>
    void InstantiateFX(GameObject particlePrefab, PlayerControl playerControl, int pos, string effectId)
    {
        particleIns = (GameObject)MonoBehaviour.Instantiate(particlePrefab, playerControl.effectPivots[pos], false);
        EffectManager.ins().SettingSFX(effectId, ref particleIns);
        particleIns.SetActive(false);
        playerControl.data.skillFX.Add(effectId, particleIns);
    }

    /// <summary>
    /// 拿取該玩家的可用技能，來自InventorySys.SkillItem
    /// </summary>
    /// <returns>InventorySys.SkillItem列表</returns>
    public List<InventorySys.SkillItem> GetAllEquipSkills()
    {
        // Returns the stored list itself, so callers see and can change the same items.
        return equipSkills;
    }

    public void SetEquipSkills(List<InventorySys.SkillItem> items)
    {
        equipSkills = items;
    }

    /// <summary>
    /// Scales atk on A skills in place and truncates toward zero: atk 101 times 1.5 is 151.5,
    /// stored as 151. A factor of 1 leaves the values unchanged.
    /// </summary>
    private void ReviseAttack(float value)
    {
        for (int j = 0; j < equipSkills.Count; j++)
        {
            if (equipSkills[j].type == ItemType.a)
            {
                equipSkills[j].atk = (int)(equipSkills[j].atk * value);
            }
        }
    }

    /// <summary>
    /// Does the same for force on B skills: force 80 times 0.75 gives 60.
    /// </summary>
    private void ReviseForce(float value)
    {
        for (int j = 0; j < equipSkills.Count; j++)
        {
            if (equipSkills[j].type == ItemType.b)
            {
                equipSkills[j].force = (int)(equipSkills[j].force * value);
            }
        }
    }

    /// <summary>
    /// 撈取指定型態的技能 ex: a,b,p
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    List<InventorySys.SkillItem> GetCertainEquipSkills(ItemType type)
    {
        // Builds a new list in equipSkills order, which is empty when nothing matches.
        List<InventorySys.SkillItem> temp = new List<InventorySys.SkillItem>();
        for (int j = 0; j < equipSkills.Count; j++)
        {
            if (equipSkills[j].type == type)
            {
                temp.Add(equipSkills[j]);
            }
        }
        return temp;
    }

	public void SetEquipAvatar(Transform actor, List<InventorySys.AvatarItem> avatars)
    {
		for (int i = 0; i < avatars.Count; i++)
        {
            AvatarManager.ins().LoadAvatar(actor, avatars[i]);
        }
    }

    public void SetPlayerIndicator(Color color)
    {
        img_Identify.color = color;
    }

    /// <summary>
    /// Fills one side of the HUD, the indicator colour, the rank sprite and the rank aura, then
    /// enables health and rage handling and copies moveForce to movement. The branch reads
    /// playerControl.isPlayer, and an object named Teacher also fills the local side.
    /// </summary>
    public void SetPlayerInfo(bool isPlayer, string name, string lv, string rankId)
    {
		_rank = TableManager.ins ().get_Rank_Data (rankId);
        // The localisation key is name_rank_ followed by the id, so rank 3 reads name_rank_3.
        this.rankName = Localization.ins().Get_Text("name_rank_" + rankId);
		string rankIconId = _rank ["icon_id"];
		this.rankIcon = SpriteManager.ins().LoadRankIcon(rankIconId);

		if (playerControl.isPlayer || (playerControl.gameObject.name == "Teacher"))
        {
            GameUI.ins().Panel_HUD.SetLocalName(name);
            GameUI.ins().Panel_HUD.SetLocalRank(rankIcon);
            GameUI.ins().Panel_HUD.SetLocalMaxHealth(maxHealth);
            GameUI.ins().Panel_HUD.SetLocalMaxRage(maxRage);
            this.SetPlayerIndicator(new Color(0.2f, 0.9f, 0f, 0.4f));
        }
        else
        {
            GameUI.ins().Panel_HUD.SetTargetName(name);
            GameUI.ins().Panel_HUD.SetTargetRank(rankIcon);
            GameUI.ins().Panel_HUD.SetTargetMaxHealth(maxHealth);
            GameUI.ins().Panel_HUD.SetTargetMaxRage(maxRage);
            this.SetPlayerIndicator(new Color(0, 0, 0, 0.4f));
        }

        this.img_Rank.sprite = rankIcon;

        // Rank id "1" gets no aura. Any other rank attaches the effects_id effect at pivot 7, so
        // effectPivots needs at least eight entries.
        if (rankId != "1")
        {
			/// player RANK EFFECT 
			particlePrefab = EffectManager.ins().LoadEffect(_rank["effects_id"]);
			InstantiateRankFX(particlePrefab, playerControl, 7, _rank["effects_id"]);
        }
        
        playerControl.hpNRage.enabled = true;

        //移動速度
        this.playerControl.movement.moveForce = this.moveForce;
    }

    /// <summary>
    /// Does the same HUD and aura setup as SetPlayerInfo, driven by a symbol table row instead of a
    /// rank row, and has no Teacher case.
    /// </summary>
    public void SetPoliticalInfo(bool isPlayer, string name, string lv, string political)
    {
        Dictionary<string, string> symbol = TableManager.ins().get_Symbol_ID(political);

        this.rankIcon = SpriteManager.ins().LoadPoliticialSymbol(symbol["icon_id"]);
        if (playerControl.isPlayer)
        {
            GameUI.ins().Panel_HUD.SetLocalName(name);
            GameUI.ins().Panel_HUD.SetLocalRank(rankIcon);
            GameUI.ins().Panel_HUD.SetLocalMaxHealth(maxHealth);
            GameUI.ins().Panel_HUD.SetLocalMaxRage(maxRage);
            this.SetPlayerIndicator(new Color(0.2f, 0.9f, 0f, 0.4f));
        }
        else
        {
            GameUI.ins().Panel_HUD.SetTargetName(name);
            GameUI.ins().Panel_HUD.SetTargetRank(rankIcon);
            GameUI.ins().Panel_HUD.SetTargetMaxHealth(maxHealth);
            GameUI.ins().Panel_HUD.SetTargetMaxRage(maxRage);
            this.SetPlayerIndicator(new Color(0, 0, 0, 0.4f));
        }

        this.img_Rank.sprite = rankIcon;

        string effectId = symbol["effects_id"];
        // Unlike the rank version, an empty or "0" effect id skips the aura.
        if (!string.IsNullOrEmpty(effectId) && !string.Equals(effectId, "0"))
        {
            /// player RANK EFFECT 
            particlePrefab = EffectManager.ins().LoadEffect(effectId);
            InstantiateRankFX(particlePrefab, playerControl, 7, effectId);
        }
        playerControl.hpNRage.enabled = true;

        //移動速度
        this.playerControl.movement.moveForce = this.moveForce;
    }


    /// <summary>
    /// Turning the effect off before turning it on makes an effect that is already active go
    /// through disable and enable again, so it restarts instead of carrying on.
    /// </summary>
    public void PlaySkillFX(string effectId)
    {
        if (effectId == null)
        {
            Debug.LogError("------ PlaySkillFX wrong id " + effectId);
            return;
        }

        // An id that was never preloaded makes the dictionary indexer throw before this check
        // runs, so only ids stored as null reach this log.
        if (skillFX[effectId] == null)
        {
            Debug.LogError("------ PlaySkillFX no effect " + effectId);
            return;
        }
		skillFX[effectId].SetActive(false);
        skillFX[effectId].SetActive (true);
	}

	/// <summary>
	/// Returns the stored instance, which is null for an effect that failed to load, and logs every
	/// lookup.
	/// </summary>
	public GameObject GetSkillFXObject(string effectId)
	{
        Debug.Log("effectId " + effectId);
		return skillFX [effectId];
	}

    /// <summary>
    /// Loads the prefabs fx_emot_10001 to fx_emot_10004 from Resources and stores one hidden
    /// instance of each under pivot 1, keyed 1 to 4 in emotionFX. A missing prefab adds null to
    /// emfx and gets no emotionFX key.
    /// </summary>
    void SetEmotionEffect()
    {
        int emotionId = 10000;

        for (int i = 1; i < 5; i++)
        {
            // emotionId is set back to 10000 at the end of each pass, so this gives 10000 plus i,
            // for example 10003 on the third pass, rather than a running sum.
            emotionId += i;
            particlePrefab = Resources.Load<GameObject>("Prefabs/Game/Effect/fx_emot_" + emotionId);
            if (particlePrefab)
            {
                particleIns = (GameObject)MonoBehaviour.Instantiate(particlePrefab, playerControl.effectPivots[1], false);
                particleIns.SetActive(false);
                emotionFX.Add(i, particleIns);
            }
            else
            {
                emfx.Add(null);
                Debug.Log("Cant find effect emotion " + i );
            }
            emotionId = 10000;
        }
    }
    public List<GameObject> emfx = new List<GameObject>();

    /// <summary>
    /// Restarts emotion effect 1 to 4 the same way PlaySkillFX restarts skill effects. An id of 0,
    /// an unknown key or a null entry logs an error and returns.
    /// </summary>
    public void PlayEmotionFX(int effectId)
    {
        if (effectId == 0)
        {
            Debug.LogError("------ PlayEmotionFX wrong id " + effectId);
            return;
        }

        if (!emotionFX.ContainsKey(effectId) || emotionFX[effectId] == null)
        {
            Debug.LogError("------ PlayEmotionFX no effect " + effectId);
            return;
        }
        emotionFX[effectId].SetActive(false);
        emotionFX[effectId].SetActive(true);
    }

    //嵌入数据
    /// <summary>
    /// 不要改 key!!
    /// </summary>
    Dictionary<string, string> _levelInfo = new Dictionary<string, string>();
    /// <summary>
    /// 不要改 key!!
    /// </summary>
    Dictionary<string, string> _rank = new Dictionary<string, string>();
}
