/*
 * Drives the in-battle skill and countdown overlay for one player. Init stores the PlayerControl,
 * sorts the player's type-B skills by rage cost and spawns one pooled icon per skill. It also
 * subscribes SkillCheck and DisCheck to the player's rage and distance events, and OnDisable
 * removes them again. SkillCheck picks the costliest affordable skill and lights its icon, and
 * DisCheck later works with that chosen skill when the distance event fires. The countdown
 * coroutines show the cover panel, step through timed numbers with audio, calibrate the
 * accelerometer and then hand control to whichever battle manager is present.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using PathologicalGames;

public class FightUI : MonoBehaviour
{
    public Transform panel_Cover;
    public Transform panel_Skills;
    public Button btn_B;
    public TMP_Text tx_CountDown;
    public Text tx_Notice;

    // 自身技能列表
    public CanvasGroup panel_Skills_Self;
    public GameObject bIconObject;
    /// <summary>
    /// Icons are added in the same order as the sorted skills list, so bIconList[i] is the icon for
    /// skills[i]; SkillCheck relies on this index match.
    /// </summary>
    private List<SkillBIcon> bIconList = new List<SkillBIcon>();
    /// <summary>
    /// The icon SkillCheck last lit, or null when no skill is affordable; it is kept so the
    /// previous icon can be reset when a different one lights up.
    /// </summary>
    private SkillBIcon lightUpSkill;

    /// <summary>
    /// Seconds per countdown step; both countdown coroutines and ShowNotice wait this long at each
    /// yield.
    /// </summary>
    private float countDownDelay = 0.8f;
    // 对方技能受击表示
    public CanvasGroup panel_Skills_Target;
    public Image img_TargetSkillBNotice;
    public Text tx_TargetSkillBNotice;

    // 己方发动技能表示
    public Image img_SkillBNotice;
    public Text tx_SkillBNotice;

    public BattleNameUI battleNameUI;
    public BattleNameUI PVTbattleNameUI;

    Sprite skillIcon;
    public EmotionUI emotionUI;

    private PlayerControl player;
    private WaitForSeconds waitCountDown;
    
    private List<InventorySys.SkillItem> skills = new List<InventorySys.SkillItem>();
    private InventorySys.SkillItem activeSkill;
    private BSkill activeBSkill;
    private bool optionOn;
    private List<BSkill> playerBSkills = new List<BSkill>();
    private InventorySys.SkillItem targetSkill;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        // Built once and reused by every yield. A coroutine started before Start runs would yield
        // a null reference, which waits only one frame.
        waitCountDown = new WaitForSeconds(countDownDelay);
    }

    void OnEnable()
    {
        if (player != null)
        {           
        }
    }

    void OnDisable()
    {
        if (player != null)
        {
            // Removing a handler that was never added is a no-op, so this holds even when Init
            // found no skills and subscribed nothing.
            player.hpNRage.OnRageVariety -= SkillCheck;
            player.movement.OnDisChange -= DisCheck;
        }
        emotionUI.gameObject.SetActive(false);
    }

    // 打开面板
    public void Init(PlayerControl player)
    {
        this.player = player;
        if (emotionUI)
        {
            emotionUI.Init(player);
        }
        // This is the player's own list, so the Sort below reorders player.data.typeBSkills in
        // place.
        skills = player.data.typeBSkills;
        if (skills.Count > 0)
        {
            // Sorts ascending by absolute rage cost; costs -50, 10 and 30 become the order 10, 30,
            // -50.
            skills.Sort((a, b) => Math.Abs(a.self_rc).CompareTo(Math.Abs(b.self_rc)));
            panel_Skills_Self.gameObject.SetActive(true);
            for (int i = 0; i < skills.Count; i++)
            {
                var skillBIcon = PoolManager.Pools["SkillBIcon"].Spawn(bIconObject, panel_Skills_Self.transform).GetComponent<SkillBIcon>();
                skillBIcon.icon.sprite = skills[i].iconSprite;
                bIconList.Add(skillBIcon);
            }
            // The events are subscribed only when there is at least one skill, because SkillCheck
            // indexes both skills and bIconList.
            player.hpNRage.OnRageVariety += SkillCheck;
            player.movement.OnDisChange += DisCheck;
        }

        // Only these offline or bot modes enter the READY state here; any other battle state
        // leaves the game state unchanged.
        switch (OptionSetting.ins().battleState)
        {
            case BattleState.PVE:
            case BattleState.PVF:
            case BattleState.PVG:
            case BattleState.PVGA:
            case BattleState.PVPBot:
            case BattleState.Novice:
                BattleSetup.ins().ChangeGameState(GAMESTATES.GAMESTATE_READY);
                break;
        }

    }

    // 鼠标点击
    void OnButtonClick(GameObject go)
    {
        if (go == btn_B.gameObject)
        {
            Debug.Log("!");
            // Spends the chosen skill: it hides the skill panel, clears activeSkill and then
            // passes the negated self_rc to the rage update.
            if (activeSkill != null)
            {
                panel_Skills.gameObject.SetActive(false);
                var a = activeSkill.self_rc;
                activeSkill = null;
                player.hpNRage.UpdateRgValues(-a);
            }
        }
    }

    // 对战开始倒数显示
    public IEnumerator CountDown(string currentPos)
    {
        // Each step waits countDownDelay and there are six waits in all, so at 0.8 seconds the
        // sequence takes about 4.8 seconds before PLAYING is entered.
        tx_CountDown.text = currentPos;
        OnPanelCover(true);
        yield return waitCountDown;
        yield return waitCountDown;
        OptionSetting.ins().setAudio.PlayCountDown(3);
        tx_CountDown.text = "三";
        tx_Notice.text = "Calibrating the accelerometer...";
        yield return waitCountDown;
        OptionSetting.ins().setAudio.PlayCountDown(2);
        tx_CountDown.text = "二";
        tx_Notice.text = string.Empty;
        yield return waitCountDown;
        OptionSetting.ins().setAudio.PlayCountDown(1);
        tx_CountDown.text = "一";
        tx_Notice.text = "Calibrating the accelerometer...";
        // Calibration runs on the last numbered step, before the fight starts, while the notice
        // text is shown.
        BattleSetup.ins().battleController.CalibrateAccelerometer();
        yield return waitCountDown;
        OptionSetting.ins().setAudio.PlayCountDown(0);
        tx_CountDown.text = "始め";
        tx_CountDown.color = Color.red;
        tx_Notice.text = string.Empty;
        yield return waitCountDown;
        tx_CountDown.text = string.Empty;
        // The game state switches to PLAYING before GameManagerAdv is told the fight started, and
        // the cover is hidden last.
        BattleSetup.ins().ChangeGameState(GAMESTATES.GAMESTATE_PLAYING);
        GameManagerAdv.ins().OnFightStart();
        OnPanelCover(false);
    }

    // 剑豪对局开始倒数显示
    public IEnumerator CountDownWithoutNumber(string name_1, string name_2, string rankName_1 = "", string rankName_2 = "")
    {
        OnPanelCover(true);
        OptionSetting.ins().setAudio.PlayCountDown(3);
        tx_CountDown.text = Localization.ins().Get_Text("3");
        // The PVT name panel is used only when the battle is a PVP bot match whose bot manager
        // reports PVT; every other case uses the normal panel with a VS line between the names.
        if (OptionSetting.ins().battleState == BattleState.PVPBot && BattleSetup.ins().msfPVPBotManager.pvpbotbattleState == BattleState.PVT)
        {
            PVTbattleNameUI.gameObject.SetActive(true);
            PVTbattleNameUI.SetPVTPlayer_One_Name(name_1, rankName_1);
            PVTbattleNameUI.SetPVTPlayer_Two_Name(name_2, rankName_2);
        }
        else
        {
            battleNameUI.gameObject.SetActive(true);
            battleNameUI.SetName(battleNameUI.tx_playOne, battleNameUI.tx_playOne_shadow, name_1);
            battleNameUI.SetName(battleNameUI.tx_vs, battleNameUI.tx_vs_shadow, "VS");
            battleNameUI.SetName(battleNameUI.tx_playtwo, battleNameUI.tx_playtwo_shadow, name_2);
        }
        yield return waitCountDown;
        OptionSetting.ins().setAudio.PlayCountDown(2);
        tx_CountDown.text = Localization.ins().Get_Text("2");
        yield return waitCountDown;
        OptionSetting.ins().setAudio.PlayCountDown(1);
        tx_CountDown.text = Localization.ins().Get_Text("1");
        yield return waitCountDown;
        OptionSetting.ins().setAudio.PlayCountDown(0);
        // In the novice flow the battle controller lives on NoviceUI's fight panel instead of on
        // BattleSetup.
        if (NoviceUI.ins() != null)
        {
            NoviceUI.ins().panel_Fight.battleController.CalibrateAccelerometer();
        }
        else
        {
            BattleSetup.ins().battleController.CalibrateAccelerometer();
        }
        tx_CountDown.text = "始め";
        tx_CountDown.color = Color.red;
        tx_Notice.text = string.Empty;
        if (OptionSetting.ins().battleState == BattleState.PVPBot && BattleSetup.ins().msfPVPBotManager.pvpbotbattleState == BattleState.PVT)
        {
            PVTbattleNameUI.gameObject.SetActive(false);
        }
        else
        {
            battleNameUI.gameObject.SetActive(false);
        }
        yield return waitCountDown;
        tx_CountDown.text = string.Empty;
        // Managers are checked in the order NoviceUI, GameManagerAdv, MSFPVPBotManager, and only
        // the first one present starts the fight. In the novice case both controls are readied,
        // the gyoji walks away and the player is made invincible, with no game state change here.
        if (NoviceUI.ins() != null)
        {
            NoviceUI.ins().panel_Fight.control[0].Ready();
            NoviceUI.ins().panel_Fight.control[1].Ready();
            NoviceUI.ins().panel_Fight.gyoji.leave();
            NoviceUI.ins().panel_Fight.PlayerInvincible();
        }
        else if (GameManagerAdv.ins() != null)
        {
            BattleSetup.ins().ChangeGameState(GAMESTATES.GAMESTATE_PLAYING);
            GameManagerAdv.ins().OnFightStart();
        }
        else if (MSFPVPBotManager.ins() != null)
        {
            BattleSetup.ins().ChangeGameState(GAMESTATES.GAMESTATE_PLAYING);
            MSFPVPBotManager.ins().OnFightStart();
        }
        OnPanelCover(false);
    }

    public void OnPanelCover(bool on)
    {
        if (on)
            panel_Cover.gameObject.SetActive(true);
        else
            panel_Cover.gameObject.SetActive(false);
    }

    // 发动Notice显示
    public IEnumerator ShowNotice(string tx)
    {
        // Shows the text for one countdown step, 0.8 seconds by default, and then clears it.
        tx_Notice.text = tx;
        yield return waitCountDown;
        tx_Notice.text = string.Empty;
    }

    // 技能检测
    void SkillCheck()
    {
        // Walks from the most expensive skill down, so the first affordable one wins. With costs
        // 10, 30 and 50 and rage 35, index 2 fails and index 1 matches, so skill 1 becomes active
        // with icon 1 lit.
        for (int i = skills.Count - 1; i >= 0; i--)
        {
            if (player.hpNRage.CurrentRg >= Math.Abs(skills[i].self_rc))
            {
                activeSkill = skills[i];
                if (lightUpSkill != bIconList[i] && lightUpSkill != null)
                {
                    lightUpSkill.Reset();
                }
                lightUpSkill = bIconList[i];
                lightUpSkill.LightUp();
                // A skill whose subproject is not 1 triggers the view at once and turns distance
                // detection off; subproject 1 turns detection on instead and leaves the trigger to
                // DisCheck.
                if (activeSkill.subproject != 1)
                {
                    player.movement.targetControl.TriggerView(activeSkill, false);
                    player.movement.startDetectDis = false;
                }
                else
                {
                    player.movement.startDetectDis = true;
                }
                return;
            }
        }
        // No skill is affordable, so the choice is cleared, any lit icon is reset and distance
        // detection stops.
        activeSkill = null;
        if (lightUpSkill != null)
        {
            lightUpSkill.Reset();
            lightUpSkill = null;
        }
        player.movement.startDetectDis = false;
    }

    void DisCheck(float dis)
    {
        // Beyond 4.5 units the active skill's trigger view is shown; at 4.5 or closer the field of
        // trigger is reset.
        if (dis > 4.5f)
        {
            player.movement.targetControl.TriggerView(activeSkill, false);
        }
        else
        {
            player.movement.targetControl.fieldOfTrigger.Reset();
        }
    }

    // 击中对方后显示对方技能信息
    public void BeenAttackSkillInfo(string skillID)
    {
        // Loads the skill by its ID and shows its name and icon on the target panel.
        targetSkill = SkillManager.ins().LoadSkill(skillID);
        panel_Skills_Target.gameObject.SetActive(true);
        tx_TargetSkillBNotice.text = targetSkill.name;
        img_TargetSkillBNotice.sprite = targetSkill.iconSprite;
    }

    // 初始化剑豪技能
    void SetBSkills(List<InventorySys.SkillItem> skillItems)
    {
        for (int i = 0; i < skillItems.Count; i++)
        {
            // Each item gets its own BSkill component on the player's GameObject, initialised from
            // that item and kept in playerBSkills.
            var skill = player.gameObject.AddComponent<BSkill>();
            skill.Init(skillItems[i]);
            playerBSkills.Add(skill);
        }
    }

    public void Reset()
    {
        panel_Skills.gameObject.SetActive(false);
    }
}
