using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;

/// <summary>
/// Fight screen of the networked fight, twin of FightUI: the local fighter's B skill icons, the
/// one its rage affords lit, and the B button that fires it; the players' name banners (PVP and
/// ranked) and the emotes.
/// </summary>
public class UINetFight : MonoBehaviour
{
    public Transform panel_Skills;
    public Button btn_B;

    // 自身技能列表
    public CanvasGroup panel_Skills_Self;
    public GameObject bIconObject;
    private List<SkillBIcon> bIconList = new List<SkillBIcon>();
    private SkillBIcon lightUpSkill;

    public BattleNameUI PVPName;
    public BattleNameUI PVTName;
    public EmotionUI emotionUI;

    private NetPlayerController player;
    private List<InventorySys.SkillItem> skills = new List<InventorySys.SkillItem>();
    private InventorySys.SkillItem activeSkill;

    void OnDisable()
    {
        if (player != null)
        {
            player.hpNRage.OnRageVariety -= SkillCheck;
        }
    }

    // 打开面板
    public void Init(NetPlayerController player)
    {
        this.player = player;
        if (emotionUI)
        {
            emotionUI.gameObject.SetActive(true);
            emotionUI.Init(player);
        }
        skills = player.m_Setup.typeBSkills;
        if (skills.Count > 0)
        {
            // Cheapest first, so bIconList[i] belongs to skills[i] and SkillCheck scans down from
            // the dearest.
            skills.Sort((a, b) => Math.Abs(a.self_rc).CompareTo(Math.Abs(b.self_rc)));
            panel_Skills_Self.gameObject.SetActive(true);
            for (int i = 0; i < skills.Count; i++)
            {
                var skillBIcon = PoolManager.Pools["SkillBIcon"].Spawn(bIconObject, panel_Skills_Self.transform).GetComponent<SkillBIcon>();
                skillBIcon.icon.sprite = skills[i].iconSprite;
                bIconList.Add(skillBIcon);
            }
            player.hpNRage.OnRageVariety += SkillCheck;
        }
    }

    // 技能检测
    void SkillCheck()
    {
        // Lights the dearest skill the current rage affords and offers it on the B button.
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
                panel_Skills.gameObject.SetActive(true);
                return;
            }
        }
        activeSkill = null;
        if (lightUpSkill != null)
        {
            lightUpSkill.Reset();
            lightUpSkill = null;
        }
    }

    /// <summary>
    /// The B button: the lit skill is fired at the opponent.
    /// </summary>
    public void OnClickSkillB()
    {
        if (activeSkill == null)
            return;
        var skill = activeSkill;
        activeSkill = null;
        if (lightUpSkill != null)
        {
            lightUpSkill.Reset();
            lightUpSkill = null;
        }
        player.skill.DoActiveAttack(skill);
    }

    public void Reset()
    {
        panel_Skills.gameObject.SetActive(false);
    }
}
