using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The full game's menu hub (the town and its panels). One panel of PanelUI is open at a time and one
/// previous panel is remembered; the actor panel is shown beside the panels that leave room for it.
/// On start it asks the server for the player's skills, equipment and achievements, opens the panel
/// a battle asked to come back to, and once the costumes are worn clears the fade and shows the rank
/// notices.
/// </summary>
public class MenuUI : MonoBehaviour
{
    [Header("面板")]
    public TownUI panel_Town;
    public ActorUI panel_Actor;
    public EquipUI panel_Equip;
    public MapUI panel_Map;
    public PVPUI panel_PVP;
    public MailBoxUI panelMailBox;
    public SocialUI panel_Social;
    public FriendUI panel_Friend;
    public PersonalSetting panel_Setting;
    public MissionUI panel_Mission;
    public CharInfoUI panel_CharInfo;
    public ScrollRankInfo panel_ScrollRankInfo;
    public ChatUI panel_Chat;

    [Header("彈出")]
    public RankLevelUp panel_RankLevelUp;
    public SkillLevelUp panel_SkillLevelUp;

    public PanelUI PreviousPanel;
    public PanelUI OpenedPanel;

    [HideInInspector]
    public CharUI charUI;

    /// <summary>Set once the equipped costumes are on the actor model (PlayerManager.UserEquipAvatars).</summary>
    [HideInInspector]
    public bool WearComplete;

    // Singleton
    private static MenuUI pIns;

    /// <summary>Null outside the menu scene.</summary>
    public static MenuUI ins()
    {
        return pIns;
    }

    private void Awake()
    {
        pIns = this;

        // Started without the boot scene: load it, as MenuExUI does.
        if (GameObject.Find("OptionSetting") == null)
        {
            SceneManager.LoadSceneAsync((int)sceneType.LOAD);
        }
    }

    private void OnDestroy()
    {
        if (pIns == this)
            pIns = null;
    }

    private void Start()
    {
        Debug.Log("============================== MenuUI ==============================");

        // As in the tutorial, the owned and equipped lists are asked for anew; the replies fill the
        // inventory and put the costumes on the actor model.
        PlayerManager.ins().ClearAllData();
        UserProtocol.GetIns().getUserSkills();
        ItemProtocol.GetIns().getUserEquips();
        UserProtocol.GetIns().getUserAchievements();
        OptionSetting.ins().loadedInventory = true;
        // A server broadcast kept while signing in or fighting shows once the menu is open.
        WarningUI.Ins().DisplayServerBroadcast();

        StartCoroutine(IWaitingWearComplete());
    }

    /// <summary>
    /// The panel a battle asked to return to (OptionSetting.LoadMenu and the ranked client); without
    /// one the town stays open, as the scene starts. The map, social and mail panels clear their own
    /// flags once their data has arrived.
    /// </summary>
    void OpenStartPanel()
    {
        OptionSetting option = OptionSetting.ins();
        if (option.needToLoadPVT)
        {
            option.needToLoadPVT = false;
            OpenPanel(PanelUI.PVT);
        }
        else if (option.needToLoadStage)
            OpenPanel(PanelUI.Map);
        else if (option.needToLoadMail)
            OpenPanel(PanelUI.Mail);
        else if (option.needToLoadSocial)
        {
            OpenPanel(PanelUI.Social);
            // Back from a friend fight to the friends, from a global one to the global board.
            panel_Friend.ChangeTab((int)(option.battleState == BattleState.PVF ? FriendUI.FriendTab.Friend : FriendUI.FriendTab.Global));
        }
    }

    private IEnumerator IWaitingWearComplete()
    {
        // One frame later, so the panels have all started before one is switched.
        yield return null;
        OpenStartPanel();
        while (!WearComplete)
        {
            yield return null;
        }
        SceneTransition.ins.FadeOutClear(SceneTransition.ins.fadeCanvas);
        ShowRankNotice();
    }

    // ------------------------------------------------------------------------------------------
    // ===== 位階通知 ===== 位階通知 ===== 位階通知 ===== 位階通知 ===== 位階通知 =====
    // ------------------------------------------------------------------------------------------

    /// <summary>
    /// A rank that changed since the last notice is shown first; the rank chest follows when the
    /// pop-up closes.
    /// </summary>
    void ShowRankNotice()
    {
        panel_Actor.RefreshRankWater();
        if (PlayerManager.ins().IsVarietyRank)
        {
            panel_RankLevelUp.SetRankVariety((byte)PlayerManager.ins().PreviousRank, (byte)PlayerManager.ins().UserRankId);
            panel_RankLevelUp.OnClose += OpenRankChestReward;
            panel_RankLevelUp.gameObject.SetActive(true);
        }
        else
        {
            OpenRankChestReward();
        }
    }

    /// <summary>The reward of a promotion waits in the town until it is received.</summary>
    void OpenRankChestReward()
    {
        panel_Actor.RefreshRankWater();
        if (PlayerManager.ins().IsCanReceiveRankUpgradeReward)
        {
            panel_Town.panel_RankChestReward.gameObject.SetActive(true);
        }
    }

    // ------------------------------------------------------------------------------------------
    // ===== 切換畫面 ===== 切換畫面 ===== 切換畫面 ===== 切換畫面 ===== 切換畫面 =====
    // ------------------------------------------------------------------------------------------

    [EnumAction(typeof(PanelUI))]
    public void OpenPanel(int index)
    {
        OpenPanel((PanelUI)index);
    }

    /// <summary>
    /// Closes the open panel and opens the given one. A tab above 0 also selects that tab of the new
    /// panel (EquipUI.TabType, SocialUI.SocialTab, MissionUI.MissionTab, MailBoxUI.MailType); 0
    /// keeps the panel's own first tab. Reopening the open panel reruns its OnDisable and OnEnable.
    /// </summary>
    public void OpenPanel(PanelUI panel, int tab = 0)
    {
        PreviousPanel = OpenedPanel;
        SetPanelActive(PreviousPanel, false);

        OpenedPanel = panel;
        panel_Actor.Display(ActorDisplay(OpenedPanel));
        SetPanelActive(OpenedPanel, true);

        if (tab > 0)
        {
            switch (OpenedPanel)
            {
                case PanelUI.Equip: panel_Equip.TabChange(tab); break;
                case PanelUI.Social: panel_Social.ShowPanel(tab); break;
                case PanelUI.Mission: panel_Mission.ChangeTab(tab); break;
                case PanelUI.Mail: panelMailBox.ChangeTab(tab); break;
            }
        }
    }

    /// <summary>
    /// Goes back one step only. Afterwards PreviousPanel and OpenedPanel have swapped.
    /// </summary>
    public void OpenPreviousPanel()
    {
        OpenPanel(PreviousPanel);
    }

    void SetPanelActive(PanelUI panel, bool isActive)
    {
        switch (panel)
        {
            case PanelUI.Town: panel_Town.gameObject.SetActive(isActive); break;
            case PanelUI.Actor: panel_Actor.gameObject.SetActive(isActive); break;
            case PanelUI.Equip: panel_Equip.gameObject.SetActive(isActive); break;
            case PanelUI.Map: panel_Map.gameObject.SetActive(isActive); break;
            case PanelUI.PVP: panel_PVP.gameObject.SetActive(isActive); break;
            case PanelUI.Mail: panelMailBox.gameObject.SetActive(isActive); break;
            case PanelUI.Social: panel_Social.gameObject.SetActive(isActive); break;
            case PanelUI.Setting: panel_Setting.gameObject.SetActive(isActive); break;
            case PanelUI.Shop: OptionSetting.ins().shopUI.gameObject.SetActive(isActive); break;
            case PanelUI.Mission: panel_Mission.gameObject.SetActive(isActive); break;
            // The ranked competition is opened over the PVP panel.
            case PanelUI.PVT:
                panel_PVP.gameObject.SetActive(isActive);
                panel_PVP.panel_Tradition.gameObject.SetActive(isActive);
                break;
        }
    }

    /// <summary>
    /// The town, equipment and PVP panels show the actor and its info board, the map only the board;
    /// the other panels cover the actor.
    /// </summary>
    ActorUI.DisplayOption ActorDisplay(PanelUI panel)
    {
        switch (panel)
        {
            case PanelUI.Town:
            case PanelUI.Actor:
            case PanelUI.Equip:
            case PanelUI.PVP:
                return ActorUI.DisplayOption.All;
            case PanelUI.Map:
                return ActorUI.DisplayOption.Info;
            default:
                return ActorUI.DisplayOption.None;
        }
    }

    // ------------------------------------------------------------------------------------------
    // ===== 角色 ===== 角色 ===== 角色 ===== 角色 ===== 角色 ===== 角色 ===== 角色 =====
    // ------------------------------------------------------------------------------------------

    /// <summary>Remembers whose character view is shown and opens the character info for it.</summary>
    public void LoadCharUI(CharUI target)
    {
        charUI = target;
        panel_CharInfo.ShowPanel(target);
    }

    /// <summary>The level-up pop-up of a skill that just gained a level.</summary>
    public void StartSkillLvUpEffect(InventorySys.SkillItem skill)
    {
        panel_SkillLevelUp.SetSkill(skill);
        panel_SkillLevelUp.gameObject.SetActive(true);
    }

    // ------------------------------------------------------------------------------------------
    // ===== 寶箱 ===== 寶箱 ===== 寶箱 ===== 寶箱 ===== 寶箱 ===== 寶箱 ===== 寶箱 =====
    // ------------------------------------------------------------------------------------------

    /// <summary>The town's time chest: the server opens one if one is waiting, and its reply shows it.</summary>
    public void OpenTimeChest()
    {
        UserProtocol.GetIns().OpenTimeChest();
    }

    /// <summary>The town's fan chest: the chest screen offers three closed chests of that id; the one picked goes to the
    /// server (UIOpenChest.ClickChest), whose reply fills it.</summary>
    public void OpenFanChest(string chestId)
    {
        PlayerManager.ins().uiOpenChest.Init(UIOpenChest.ChestType.FanChest);
        PlayerManager.ins().uiOpenChest.SetChestID(chestId);
        PlayerManager.ins().OpenChest();
    }
}
