using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The networked fighter's data, net twin of PlayerData. The owner's client sends its politician,
/// equipped skills and record (SendSetup); the server keeps them in SyncVars and the skills list
/// and has every client load the fighter from them: model, size, health, skills split by type,
/// defenses, skill and emote effects, HUD.
/// </summary>
public class NetPlayerSetup : NetworkBehaviour
{
    public struct SkillContent
    {
        public string id;
        public int lv;
    }

    public class SkillContentSyncClass : SyncListStruct<SkillContent>
    {
    }

    [HideInInspector]
    public NetPlayerController playerControl;

    // The equipped skills (id and level), written by the server.
    public SkillContentSyncClass skillContents = new SkillContentSyncClass();

    [SyncVar]
    public int politicianId;
    [SyncVar]
    public string rankName;
    [SyncVar]
    public int winCount;
    [SyncVar]
    public int loseCount;

    public int maxHealth = 1000;
    public int maxRage = 400;

    public List<InventorySys.SkillItem> typeASkills = new List<InventorySys.SkillItem>();
    public List<InventorySys.SkillItem> typeBSkills = new List<InventorySys.SkillItem>();
    public List<InventorySys.SkillItem> typePSkills = new List<InventorySys.SkillItem>();

    public float forceDef; //施力防禦
    public float atkDef; // 施壓防禦

    [HideInInspector]
    public List<Transform> effectPivots = new List<Transform>(); // 特效位置轉換點
    public Dictionary<string, GameObject> skillFX = new Dictionary<string, GameObject>();
    public Dictionary<int, GameObject> emotionFX = new Dictionary<int, GameObject>();

    private List<InventorySys.SkillItem> skills = new List<InventorySys.SkillItem>();
    private GameObject particlePrefab;
    private bool loaded;

    /// <summary>
    /// On the owner's client: the fighter chosen in the menu goes to the server.
    /// </summary>
    public void SendSetup()
    {
        PlayerManager pm = PlayerManager.ins();
        List<InventorySys.SkillItem> equip = pm.GetPoliticianEquipSkills();
        string[] ids = new string[equip.Count];
        int[] lvs = new int[equip.Count];
        for (int i = 0; i < equip.Count; i++)
        {
            ids[i] = equip[i].id;
            lvs[i] = equip[i].lv;
        }
        string rank = Localization.ins().Get_Text("name_rank_" + pm.UserRankId);
        CmdSetup(pm.selectPoliticianID, rank, pm.PVP_Win, pm.PVP_Lose, ids, lvs);
    }

    [Command]
    public void CmdSetup(int politicianId, string rankName, int winCount, int loseCount, string[] ids, int[] lvs)
    {
        this.politicianId = politicianId;
        this.rankName = rankName;
        this.winCount = winCount;
        this.loseCount = loseCount;
        skillContents.Clear();
        for (int i = 0; i < ids.Length; i++)
        {
            skillContents.Add(new SkillContent { id = ids[i], lv = lvs[i] });
        }
        RpcLoad();
    }

    /// <summary>
    /// A fighter that appears on a client after its setup was sent loads at once.
    /// </summary>
    public override void OnStartClient()
    {
        if (politicianId != 0)
            Load();
    }

    [ClientRpc]
    void RpcLoad()
    {
        Load();
    }

    /// <summary>
    /// Builds the fighter once, as PlayerData.SetData does for a politician. The owner's fighter
    /// then goes to the fight panel.
    /// </summary>
    void Load()
    {
        if (loaded)
            return;
        loaded = true;

        Dictionary<string, string> enemyData = TableManager.ins().get_Enemy(politicianId);
        transform.localScale = Vector3.one * float.Parse(enemyData["size_set_up"]);
        GetComponent<Rigidbody>().mass = float.Parse(enemyData["mass_set_up"]);
        maxHealth = int.Parse(enemyData["hp_set_up"]);
        maxRage = int.Parse(enemyData["rage_set_up"]);
        playerControl.hpNRage.maxHealth = maxHealth;
        playerControl.hpNRage.CurrentHp = maxHealth;

        BattleSetup.ins().InstantiateActor(politicianId.ToString(), transform, effectPivots);

        skills = new List<InventorySys.SkillItem>();
        for (int i = 0; i < skillContents.Count; i++)
        {
            SkillContent content = skillContents[i];
            skills.Add(SkillManager.ins().LoadSkill(content.id, content.lv.ToString()));
        }
        typeASkills = GetCertainSkills(ItemType.a);
        typeBSkills = GetCertainSkills(ItemType.b);
        typePSkills = GetCertainSkills(ItemType.p);

        // A skills supply force defense, B skills attack defense.
        for (int i = 0; i < typeASkills.Count; i++)
        {
            forceDef += typeASkills[i].force_defense;
        }
        for (int i = 0; i < typeBSkills.Count; i++)
        {
            atkDef += typeBSkills[i].atk_defense;
        }

        SetSkillEffect();
        SetEmotionEffect();
        SetHUD(enemyData["name"]);
        playerControl.voice.Init(politicianId.ToString(), isLocalPlayer);

        if (isLocalPlayer)
            playerControl.msfServerManager.SetLocalPlayer(playerControl);
    }

    List<InventorySys.SkillItem> GetCertainSkills(ItemType type)
    {
        List<InventorySys.SkillItem> temp = new List<InventorySys.SkillItem>();
        for (int j = 0; j < skills.Count; j++)
        {
            if (skills[j].type == type)
            {
                temp.Add(skills[j]);
            }
        }
        return temp;
    }

    void SetHUD(string name)
    {
        if (isLocalPlayer)
        {
            GameUI.ins().Panel_HUD.SetLocalName(name);
            GameUI.ins().Panel_HUD.SetLocalMaxHealth(maxHealth);
            GameUI.ins().Panel_HUD.SetLocalMaxRage(maxRage);
        }
        else
        {
            GameUI.ins().Panel_HUD.SetTargetName(name);
            GameUI.ins().Panel_HUD.SetTargetMaxHealth(maxHealth);
            GameUI.ins().Panel_HUD.SetTargetMaxRage(maxRage);
        }
    }

    /// <summary>
    /// A and B skills get one inactive effect per effect id; P skills load the buff effects that
    /// play on this fighter (those on the target wait for LoadTargetPSkill).
    /// </summary>
    void SetSkillEffect()
    {
        for (int i = 0; i < skills.Count; i++)
        {
            if (skills[i].id == null || skills[i].effect_id == null || skills[i].id == "0")
            {
                continue;
            }

            if (skills[i].type != ItemType.p)
            {
                if (skillFX.ContainsKey(skills[i].effect_id))
                {
                    continue;
                }
                particlePrefab = EffectManager.ins().LoadEffect(skills[i].effect_id);
                if (particlePrefab)
                {
                    InstantiateFX(particlePrefab, this, skills[i].play_position, skills[i].effect_id);
                }
                else
                {
                    skillFX.Add(skills[i].effect_id, null);
                    Debug.Log("Cant find effect - skill id : " + skills[i].id + " ,effect id " + skills[i].effect_id);
                }
            }
            else
            {
                LoadPSkill(skills[i].buff_1_effect_id, skills[i].play_position, skills[i].buff_1_target, false);
                LoadPSkill(skills[i].buff_2_effect_id, skills[i].play_position, skills[i].buff_2_target, false);
                LoadPSkill(skills[i].buff_3_effect_id, skills[i].play_position, skills[i].buff_3_target, false);
            }
        }
    }

    /// <summary>
    /// Once the fighters are paired: the buff effects of this fighter's P skills that play on the
    /// target are placed on it.
    /// </summary>
    public void LoadTargetPSkill()
    {
        for (int i = 0; i < typePSkills.Count; i++)
        {
            LoadPSkill(typePSkills[i].buff_1_effect_id, typePSkills[i].play_position, typePSkills[i].buff_1_target, true);
            LoadPSkill(typePSkills[i].buff_2_effect_id, typePSkills[i].play_position, typePSkills[i].buff_2_target, true);
            LoadPSkill(typePSkills[i].buff_3_effect_id, typePSkills[i].play_position, typePSkills[i].buff_3_target, true);
        }
    }

    /// <summary>
    /// buffTarget 0 loads nothing and 2 is the target's; the rest play on this fighter. onTarget
    /// picks which of the two kinds this call loads.
    /// </summary>
    void LoadPSkill(string effectId, int pos, int buffTarget, bool onTarget)
    {
        if (string.IsNullOrEmpty(effectId) || effectId == "0" || buffTarget == 0 || (buffTarget == 2) != onTarget)
            return;
        NetPlayerSetup owner = onTarget ? playerControl.target.m_Setup : this;
        if (owner.skillFX.ContainsKey(effectId))
            return;
        particlePrefab = EffectManager.ins().LoadEffect(effectId);
        if (particlePrefab)
            InstantiateFX(particlePrefab, owner, pos, effectId);
    }

    /// <summary>
    /// pos must index the owner's effectPivots. The effect is stored inactive under effectId in the
    /// owner's skillFX.
    /// </summary>
    void InstantiateFX(GameObject particlePrefab, NetPlayerSetup owner, int pos, string effectId)
    {
        GameObject particleIns = (GameObject)MonoBehaviour.Instantiate(particlePrefab, owner.effectPivots[pos], false);
        EffectManager.ins().SettingSFX(effectId, ref particleIns);
        particleIns.SetActive(false);
        owner.skillFX.Add(effectId, particleIns);
    }

    /// <summary>
    /// Switching off and on again restarts the effect even while it is already playing.
    /// </summary>
    public void PlaySkillFX(string effectId)
    {
        GameObject fx;
        if (effectId == null || !skillFX.TryGetValue(effectId, out fx) || fx == null)
        {
            Debug.LogError("------ PlaySkillFX no effect " + effectId);
            return;
        }
        fx.SetActive(false);
        fx.SetActive(true);
    }

    /// <summary>
    /// Loads fx_emot_10001 to fx_emot_10004 under keys 1 to 4.
    /// </summary>
    void SetEmotionEffect()
    {
        for (int i = 1; i < 5; i++)
        {
            particlePrefab = Resources.Load<GameObject>("Prefabs/Game/Effect/fx_emot_" + (10000 + i));
            if (particlePrefab)
            {
                GameObject particleIns = (GameObject)MonoBehaviour.Instantiate(particlePrefab, effectPivots[1], false);
                particleIns.SetActive(false);
                emotionFX.Add(i, particleIns);
            }
            else
            {
                Debug.Log("Cant find effect emotion " + i);
            }
        }
    }

    /// <summary>
    /// Valid ids are 1 to 4.
    /// </summary>
    public void PlayEmotionFX(int effectId)
    {
        if (!emotionFX.ContainsKey(effectId) || emotionFX[effectId] == null)
        {
            Debug.LogError("------ PlayEmotionFX no effect " + effectId);
            return;
        }
        emotionFX[effectId].SetActive(false);
        emotionFX[effectId].SetActive(true);
    }
}
