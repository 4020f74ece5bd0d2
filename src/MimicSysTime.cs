/*
 * Keeps a clock aligned to the server by storing the gap between server time and the device clock
 * at Init. A one-second coroutine reads that adjusted time and raises a per-second event, plus
 * minute, hour and day events whenever that field differs from the previous tick. After the
 * events, each tick counts down the energy restore timer and shows it on the menu or PvE battle
 * UI. GetEnergyValue must run first to load the max, interval and refill amount; until then
 * maxEnergy stays 0. ResetTimeChestNext re-syncs sysTime and schedules the next time chest from
 * it.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class MimicSysTime : MonoBehaviour
{

    /// <summary>
    /// Server time minus device time at Init; adding it to DateTime.Now gives the server-aligned
    /// time.
    /// </summary>
    private TimeSpan localSpan;
    /// <summary>
    /// Server time in milliseconds, the same unit Init receives and TimeCorrection adds to.
    /// </summary>
    private long sysTime;
    /// <summary>
    /// DateTime form of sysTime; ticks do not move it, only TimeCorrection does.
    /// </summary>
    private DateTime dateTime;
    public delegate void UpdateTimeHandler(DateTime dt);
    public event UpdateTimeHandler OnTimeUpdate;
    public delegate void UpdateTimeHandler_Minute(DateTime dt);
    public event UpdateTimeHandler_Minute OnTimeUpdate_Minute;
    public delegate void UpdateTimeHandler_Hour(DateTime dt);
    public event UpdateTimeHandler_Hour OnTimeUpdate_Hour;
    public delegate void UpdateTimeHandler_Day(DateTime dt);
    public event UpdateTimeHandler_Day OnTimeUpdate_Day;
    private long gamePeriod;
    private long initTime;
    private int timer;

    /// <summary>
    /// Static, so a repeated Init stops the previous tick loop before starting another.
    /// </summary>
    private static Coroutine coroutine_Timer;

    private static MimicSysTime pIns;

    /// <summary> 下一個恢復體力時間 </summary>
    private long nextEnergyTime;

    private int h, m, s;

    private bool startTimer = true;
    private int maxEnergy;
    private int restoreTime;
    private int restoreValue;
    /// <summary>
    /// Seconds left until the next energy refill; CountEnergy lowers it once per tick.
    /// </summary>
    private int t;
    private long nextTimeChest;


    WaitForSeconds waitForSec;
    /// <summary>
    /// Finds the scene instance once and caches it; returns null if none exists.
    /// </summary>
    public static MimicSysTime ins()
    {
        if (pIns == null)
        {
            pIns = (MimicSysTime)FindObjectOfType(typeof(MimicSysTime));
        }
        return pIns;
    }

    public void Init(long serverTime, long nextEnergyTime)
    {
        waitForSec = new WaitForSeconds(1f);

        Debug.Log("lServerTime  , " + Util.ConvertToDateTime(serverTime));
        Debug.Log("lNextEnergyTime  , " + Util.ConvertToDateTime(nextEnergyTime));

        this.nextEnergyTime = nextEnergyTime;
        initTime = serverTime;
        sysTime = serverTime;
        dateTime = Util.ConvertToDateTime(sysTime);
        // Taken once here, so a later change to the device clock shifts every GetSysDate result.
        localSpan = dateTime - DateTime.Now;
        // Example: server 1,000,000 and next energy 1,045,000 give t = 45 seconds; otherwise t
        // keeps its earlier value.
        if (serverTime < nextEnergyTime)
        {
            t = (int)((nextEnergyTime - serverTime) * 0.001f);
        }
        
        if (coroutine_Timer != null)
            StopCoroutine(coroutine_Timer);
        
        coroutine_Timer = StartCoroutine(TimerTick());
    }

    public void TimeCorrection()
    {
        TimeSpan correction;
        DateTime now = DateTime.Now;
        // Example: if dateTime was set 90 seconds ago, correction is 90 s and sysTime grows by
        // 90,000.
        correction = now.Add(localSpan) - dateTime;
        sysTime += (long)correction.TotalMilliseconds;
        dateTime = dateTime.Add(correction);
        Debug.Log("original time is " + dateTime.Add(-correction).ToString("HH:mm:ss") + ", alter time is " + dateTime.ToString("HH:mm:ss"));
    }

    System.Collections.IEnumerator TimerTick()
    {
        // Starting one second back means the first tick raises a minute, hour or day event only if
        // that second crosses the boundary.
        DateTime dt_Previous = GetSysDate().AddSeconds(-1);
        while (true)
        {
            DateTime dt_Now = GetSysDate();
            if (OnTimeUpdate != null)
            {
                OnTimeUpdate(dt_Now);
            }
            if (dt_Previous.Minute != dt_Now.Minute)
            {
                if (OnTimeUpdate_Minute != null)
                {
                    OnTimeUpdate_Minute(dt_Now);
                }
            }
            if (dt_Previous.Hour != dt_Now.Hour)
            {
                if (OnTimeUpdate_Hour != null)
                {
                    OnTimeUpdate_Hour(dt_Now);
                }
            }
            if (dt_Previous.Day != dt_Now.Day)
            {
                if (OnTimeUpdate_Day != null)
                {
                    OnTimeUpdate_Day(dt_Now);
                }
            }
            CountEnergy();
            dt_Previous = dt_Now;
            // Reuses the WaitForSeconds made in Init, so Init must run before this loop starts.
            yield return waitForSec;
        }
    }

    public DateTime GetSysDate()
    {
        return DateTime.Now.Add(localSpan);
    }



    void CheckUpdateTime()
    {
        h = 24 - dateTime.Hour;
        m = 60 - dateTime.Minute;
        s = 60 - dateTime.Second;

        if (h == 1 && m == 1 && s == 1)
        {
        }
    }

    /// <summary>
    /// Reads the "value" entry of two server tables; int.Parse throws if either is not a whole
    /// number. Sets t to a full interval, replacing the value Init derived.
    /// </summary>
    public void GetEnergyValue()
    {
        Dictionary<string, string> dic_Energy_restore_time = TableManager.ins().get_Server_Ref_Data("energy_restore_time_s");
        Dictionary<string, string> dic_Energy_restore_value = TableManager.ins().get_Server_Ref_Data("energy_restore_value");

        maxEnergy = PlayerManager.ins().EnergyMax;
        restoreTime = int.Parse(dic_Energy_restore_time["value"]);
        restoreValue = int.Parse(dic_Energy_restore_value["value"]);
        t = restoreTime;
    }

    /// <summary>
    /// Shows t only while energy is below max, and 0 when full, in the Menu scene or in Battle_v3
    /// during PvE.
    /// </summary>
    void CountEnergy()
    {
        if (SceneTransition.ins.GetNowSceneName() == "Menu")
        {
            if (PlayerManager.ins().EnergyNow < maxEnergy)
            {
                MenuUI.ins().panel_Actor.DisplayEnergy(PlayerManager.ins().EnergyNow, maxEnergy, t);
            }
            else
            {
                MenuUI.ins().panel_Actor.DisplayEnergy(PlayerManager.ins().EnergyNow, maxEnergy, 0);
            }
        }
        else if (SceneTransition.ins.GetNowSceneName() == "Battle_v3" && OptionSetting.ins().battleState == BattleState.PVE)
        {
            if (PlayerManager.ins().EnergyNow < maxEnergy)
            {
                GameUI.ins().panel_FOption.DisplayRestoreEnergyTime(t);
            }
            else
            {
                GameUI.ins().panel_FOption.DisplayRestoreEnergyTime(0);
            }
        }

        // t runs from restoreTime down to -1, so with restoreTime 300 a refill comes every 301
        // ticks; the added restoreValue is not clamped to maxEnergy here.
        if (PlayerManager.ins().EnergyNow < maxEnergy)
        {
            t--;
            if (t < 0)
            {
                t = restoreTime;
                PlayerManager.ins().EnergyNow += (short)restoreValue;
            }
        }
    }

    public void ResetTimeChestNext()
    {
        Dictionary<string, string> dic_Time_Chest_Timer = TableManager.ins().get_Server_Ref_Data("time_chest_timer");
        // The table value gets ":00" appended, so "02:30" parses as 2 hours 30 minutes.
        TimeSpan ts = TimeSpan.Parse(dic_Time_Chest_Timer["value"] + ":00");
        // Brings sysTime up to the present before the next chest time is built from it.
        TimeCorrection();
        long localNow = sysTime;
        PlayerManager.ins().NextAddTimeChest = sysTime + (long)ts.TotalMilliseconds;
        DateTime next = Util.ConvertToDateTime(PlayerManager.ins().NextAddTimeChest);
        Debug.Log("Next Time Chest 「" + Util.ConvertToDateTime(localNow) + "」 + 「" + ts + "」 = 「" + next + "」");
    }
}
