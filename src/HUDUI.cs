/*
 * Drives the battle HUD for both fighters: names, rank icons, health and rage sliders, combo
 * counters, buff icons and an optional skill-info readout. Buff icons come from the "LocalBuffUI"
 * and "TargetBuffUI" pools. Once InitBuffUI has supplied both fighters' transforms, FixedUpdate
 * keeps each buff panel over its fighter on screen. InitSkillInfo subscribes to each fighter's
 * attack-info event, SkillInfo toggles whether those events update the text, and RemoveAllBuff
 * clears both pools and the blood overlay.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using PathologicalGames;

public partial class HUDUI : MonoBehaviour {
   
    GameObject skillBTag;

    public GameObject[] obj_HUD;

    [Header("Local")]
    public Text localName;
    public Image localRank;
    public Slider localHp;
    public Slider localRage;
    public Image localHpImage;
    public Image localRageImage;
    public Transform localBuffsPanel;
    public TMP_Text tx_SelfCombo;

    [Header("Target")]
    public Text targetName;
    public Image targetRank;
    public Slider targetHp;
    public Slider targetRage;

    public Image targetHpImage;
    public Image targetRageImage;
    public Transform targetBuffsPanel;
    public TMP_Text tx_TargetCombo;

    [Space(10)]
    public GameObject img_BuffPrefab;
    private int localBuffLimit = 6;
    private int targetBuffLimit = 6;

    public Text tx_SelfSkillInfo;
    public Text tx_TargetSkillInfo;

    public CanvasGroup img_Blood;

    private string selfPreSkillInfo = string.Empty;
    private string targetPreSkillInfo = string.Empty;

    public Transform player;
    public Transform target;
    private bool startFloatingOnPlayer;
    private RectTransform hudTectTransform;

    private bool showSkillInfo;

    void Start()
    {
        // In PVT modes the HUD starts 150 units higher; hudTectTransform is only set here in that
        // case, and HUDUIDown depends on it.
        if (OptionSetting.ins().battleState == BattleState.PVT || OptionSetting.ins().pvpbotBattleState == BattleState.PVT)
        {
            hudTectTransform = GetComponent<RectTransform>();
            hudTectTransform.localPosition = new Vector3(0, 150, 0);
        }
    }
    public void HUDUIDown()
    {
        // Tweens the HUD back to a local Y of 0 over one second.
        hudTectTransform.DOLocalMoveY(0, 1);
    }

    public void InitBuffUI(Transform player, Transform target)
    {
        this.player = player;
        this.target = target;
        // Turns on the follow logic in FixedUpdate; until this call FixedUpdate moves nothing.
        startFloatingOnPlayer = true;
    }

    // 跟随头像移动UI, BuffUI    
    void FixedUpdate()
    {
        if (startFloatingOnPlayer)
        {
            // A panel is moved only while its pool reports a nonzero Count. WorldToScreenPoint
            // maps the fighter's world position to pixel coordinates, and the panel's position
            // takes them directly.
            if (PoolManager.Pools["LocalBuffUI"].Count > 0)
            {
                playerScreenPos = Camera.main.WorldToScreenPoint(player.position);
                localBuffsPanel.position = playerScreenPos;
            }
            if (PoolManager.Pools["TargetBuffUI"].Count > 0)
            {
                TargetScreenPos = Camera.main.WorldToScreenPoint(target.position);
                targetBuffsPanel.position = TargetScreenPos;
            }
        }
    }

    void OnEnable()
    {
        // The prefab is loaded from Resources once and cached across later enables.
        if (skillBTag == null)
        {
            skillBTag = Resources.Load("Prefabs/FightUI/skillBTag") as GameObject;
        }
    }

    public void SetLocalName(string name)
    {
        localName.text = name;
    }

    public void SetTargetName(string name)
    {
        targetName.text = name;
    }

    public void SetLocalRank(Sprite rankIcon)
    {
        localRank.sprite = rankIcon;
    }

    public void SetTargetRank(Sprite rankIcon)
    {
        targetRank.sprite = rankIcon;
    }

    public void SetPlayersUI(bool local, string name, Sprite rankIcon)
    {
        if (local)
        {
            localName.text = name;
            localRank.sprite = rankIcon;
        }
        else
        {
            targetName.text = name;
            targetRank.sprite = rankIcon;
        }
    }

    public void SetLocalMaxHealth(int value)
    {
        // Setting the maximum also fills the bar, so a fighter starts at full health.
        localHp.maxValue = value;
        SetLocalHealth(value);
    }

    public void SetLocalHealth(float value)
    {
        localHp.value = value;
    }

    public void SetTargetMaxHealth(int value)
    {
        targetHp.maxValue = value;
        SetTargetHealth(value);
    }

    public void SetTargetHealth(float value)
    {
        targetHp.value = value;
    }

    public void SetLocalMaxRage(int value)
    {
        // Unlike health, setting the rage maximum leaves the current rage value as it was.
        localRage.maxValue = value;
    }

    public void SetLocalRage(int value)
    {
        localRage.value = value;
    }

    public void SetTargetMaxRage(int value)
    {
        targetRage.maxValue = value;
    }

    public void SetTargetRage(int value)
    {
        targetRage.value = value;
    }

    // Mark // Obstacle：障碍 
    // 添加自身Buff
    public void AddLocalBuff(Sprite buff, float remainTime)
    {
        // Each call spawns a new icon under the local panel; the true flag marks the local side,
        // while AddTargetBuff passes false.
        var tmpObstacle = PoolManager.Pools["LocalBuffUI"].Spawn(img_BuffPrefab.transform, localBuffsPanel).GetComponent<BuffUI>();
        tmpObstacle.Init(buff, remainTime, true);
    }

    // 添加对方Buff
    public void AddTargetBuff(Sprite buff, float remainTime)
    {
        var tmpObstacle = PoolManager.Pools["TargetBuffUI"].Spawn(img_BuffPrefab.transform, targetBuffsPanel).GetComponent<BuffUI>();
        tmpObstacle.Init(buff, remainTime, false);
    }

    #region Buff
    // 检查是否具有Buff
    public int CheckLocalBuffs()
    {
        // Returns the pool's Count, the same value FixedUpdate checks before moving the local
        // panel.
        return PoolManager.Pools["LocalBuffUI"].Count;
    }

    public int CheckTargetBuffs()
    {
        return PoolManager.Pools["TargetBuffUI"].Count;
    }
    #endregion

    // Mark // 我方Combo
    public void SetLocalCombo(int value)
    {
        // Zero or a negative combo hides the counter, while 3 shows "Combo 3".
        if (value > 0)
        {
            tx_SelfCombo.enabled = true;
            tx_SelfCombo.text = "Combo " + value;
        }
        else
        {
            tx_SelfCombo.enabled = false;
        }
    }

    // Mark // 对方Combo
    public void SetTargetCombo(int value , bool show = true)
    {
        // Visibility here follows only the show flag, so a value of 0 is still shown as "Combo 0"
        // when show is true.
        if (show)
        {
            tx_TargetCombo.enabled = true;
            tx_TargetCombo.text = "Combo " + value;
        }
        else
        {
            tx_TargetCombo.enabled = false;
        }
    }

    // Mark // 技能信息初始化
    public void InitSkillInfo()
    {
        // Routes each fighter's OnAttackInfo to the self or target handler, and states not listed
        // here subscribe nothing. Novice assumes NoviceUI exists; the other listed modes try
        // NoviceUI, then GameManagerAdv, and skip if neither exists.
        var battleState = OptionSetting.ins().battleState;
        switch (battleState)
        {
            case BattleState.Novice:
                {
                    NoviceUI.ins().panel_Fight.control[0].skill.OnAttackInfo += OnSelfAttackInfo;
                    NoviceUI.ins().panel_Fight.control[1].skill.OnAttackInfo += OnTargetAttackInfo;
                }
                break;
            case BattleState.PVE:
            case BattleState.PVF:
            case BattleState.PVG:
            case BattleState.PVGA:
                {
                    if (NoviceUI.ins() != null)
                    {
                        NoviceUI.ins().panel_Fight.control[0].skill.OnAttackInfo += OnSelfAttackInfo;
                        NoviceUI.ins().panel_Fight.control[1].skill.OnAttackInfo += OnTargetAttackInfo;
                    }
                    else if (GameManagerAdv.ins() != null)
                    {
                        GameManagerAdv.ins().player.GetComponent<PlayerControl>().skill.OnAttackInfo += OnSelfAttackInfo;
                        GameManagerAdv.ins().enemys[0].GetComponent<PlayerControl>().skill.OnAttackInfo += OnTargetAttackInfo;
                    }
                }
                break;
        }
    }

    public void SkillInfo()
    {
        // Turning the readout off blanks both texts but keeps the cached strings, so turning it on
        // again restores the last recorded skill info.
        showSkillInfo = !showSkillInfo;
        if (!showSkillInfo)
        {
            tx_SelfSkillInfo.text = string.Empty;
            tx_TargetSkillInfo.text = string.Empty;
        }
        else
        {
            tx_SelfSkillInfo.text = selfPreSkillInfo;
            tx_TargetSkillInfo.text = targetPreSkillInfo;
        }
    }

    private void OnSelfAttackInfo(InventorySys.SkillItem skill)
    {

        // The cache is updated only while the readout is on, so attacks made while it is off are
        // not recorded.
        if (showSkillInfo == true)
        {
            selfPreSkillInfo = "Skill \n"
                + " Name : " + skill.name + "\n"
                + " Type : " + skill.type + "\n"
                + " Lv : " + skill.lv + "\n"
                + " Atk : " + skill.atk + "\n"
                + " Force : " + skill.force + "\n"
                + " Self_RC : " + skill.self_rc + "\n"
                + " Target_RA : " + skill.target_ra + "\n"
                + " CD : " + skill.cd + "\n"
                + " Info : " + skill.info;
            tx_SelfSkillInfo.text = selfPreSkillInfo;
        }
 

    }

    private void OnTargetAttackInfo(InventorySys.SkillItem skill)
    {
        if (showSkillInfo == true)
        {
            // Holds the same fields as the self readout, but each line puts the value first and
            // the label second.
            targetPreSkillInfo = "Skill \n "
                + skill.name + " : Name\n"
                + skill.type + " : Type\n"
                + skill.lv + " : Lv\n"
                + skill.atk + " : Atk\n"
                + skill.force + " : Force\n"
                + skill.self_rc + " : Self_RC\n"
                + skill.target_ra + " : Target_RA\n"
                + skill.cd + " : CD\n"
                + skill.info + " : Info\n";
            tx_TargetSkillInfo.text = targetPreSkillInfo;
        }

    }

    // 重置游戏
    public void RemoveAllBuff()
    {      
        PoolManager.Pools["LocalBuffUI"].DespawnAll();
        PoolManager.Pools["TargetBuffUI"].DespawnAll();
        // Setting alpha to 0 hides the blood overlay without deactivating it.
        img_Blood.alpha = 0;
    }

}
