using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;

/// <summary>
/// The daily missions and achievements (MenuUI.panel_Mission, PanelUI.Mission): one AchievementObject
/// row per visible item of the open tab, from AchieveManager, redrawn whenever that manager refreshes.
/// </summary>
public class MissionUI : MonoBehaviour
{
    /// <summary>
    /// Values match the tab buttons' order and the int given to ChangeTab(int).
    /// </summary>
    public enum MissionTab
    {
        DailyMission,
        Achievement,
    }

    public string PoolName = "Mission";

    public Image[] img_Tab;
    public Transform panel_Container;
    public GameObject prefab_Achievement;

    [HideInInspector]
    public MissionTab missionTab;

    private void OnEnable()
    {
        AchieveManager.ins().DailyMission.OnRefresh += Display;
        AchieveManager.ins().Achievement.OnRefresh += Display;
        ChangeTab(missionTab, true);
    }

    private void OnDisable()
    {
        AchieveManager.ins().DailyMission.OnRefresh -= Display;
        AchieveManager.ins().Achievement.OnRefresh -= Display;
    }

    [EnumAction(typeof(MissionTab))]
    public void ChangeTab(int Index)
    {
        ChangeTab((MissionTab)Index);
    }

    public void ChangeTab(MissionTab tab, bool isForced = false)
    {
        if (tab != missionTab || isForced)
        {
            missionTab = tab;
            for (int i = 0; i < img_Tab.Length; i++)
                img_Tab[i].color = (i == (int)missionTab) ? Color.white : Color.gray;
            // The list shows what is known at once; the daily missions' progress is asked again and
            // the reply redraws it.
            Display();
            if (missionTab == MissionTab.DailyMission)
                DailyQuestProtocol.GetIns().getUserDailyQuest();
        }
    }

    AchieveManager.MissionManager Manager()
    {
        return missionTab == MissionTab.DailyMission ? AchieveManager.ins().DailyMission : AchieveManager.ins().Achievement;
    }

    /// <summary>
    /// Lists the open tab's items, theme by theme in type order and by demand inside a theme. Themes
    /// not enabled and items not visible or not enabled are left out.
    /// </summary>
    public void Display()
    {
        PoolManager.Pools[PoolName].DespawnAll();
        AchieveManager.MissionManager manager = Manager();
        List<int> types = new List<int>(manager.Mission.GetKeys());
        types.Sort();
        int index = 0;
        for (int t = 0; t < types.Count; t++)
        {
            AchieveManager.MissionManager.MissionStruct.ThemeStruct theme = manager.GetThemeStruct(types[t]);
            if (!theme.IsEnabled)
                continue;
            List<AchieveManager.MissionManager.MissionStruct.ItemInfo> items = theme.GetAll();
            for (int i = 0; i < items.Count; i++)
            {
                if (!items[i].IsVisible || !items[i].IsEnabled)
                    continue;
                AchievementObject row = PoolManager.Pools[PoolName].Spawn(prefab_Achievement, panel_Container).GetComponent<AchievementObject>();
                row.transform.SetSiblingIndex(index++);
                row.LoadContent(items[i], theme.Progress);
            }
        }
    }

    public void Close()
    {
        MenuUI.ins().OpenedPanel = PanelUI.Mission;
        MenuUI.ins().OpenPanel(PanelUI.Town);
    }
}
