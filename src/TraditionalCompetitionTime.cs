using System;
using System.Collections.Generic;

/// <summary>
/// The ranked competition's weekly timetable (TraditionalUI.TC_Time), from the server_ref rows
/// competition_sign_up_week/_time and competition_start_week/_time and the server clock. Weekdays
/// count 1 (Monday) to 7 (Sunday); a competition week starts on Monday at 00:00. Registration runs
/// from the week's start to the sign-up time, the games from the start time to Sunday 00:00 (week 1
/// of the cycle is the preliminary, week 2 the rematch), and the results settle at the next Monday
/// 00:00. The first hour of a week is the transition: the last week is still being settled.
/// </summary>
[Serializable]
public class TraditionalCompetitionTime
{
    /// <summary>The day the games end: Sunday at 00:00.</summary>
    const int OverWeek = 7;
    static readonly TimeSpan TransitionLength = TimeSpan.FromHours(1);

    static DateTime Now { get { return MimicSysTime.ins().GetSysDate(); } }

    static DateTime ServerRefTime(string weekKey, string timeKey)
    {
        Dictionary<string, string> week = TableManager.ins().get_Server_Ref_Data(weekKey);
        Dictionary<string, string> time = TableManager.ins().get_Server_Ref_Data(timeKey);
        return ComputingDateTime(int.Parse(week["value"]), TimeSpan.Parse(time["value"]));
    }

    /// <summary>Monday 00:00 of the week holding the server's now.</summary>
    static DateTime WeekStart
    {
        get
        {
            DateTime now = Now;
            return now.Date.AddDays(-(((int)now.DayOfWeek + 6) % 7));
        }
    }

    /// <summary>That weekday (1 Monday to 7 Sunday) and time in the current competition week.</summary>
    public static DateTime ComputingDateTime(int weekday, TimeSpan time)
    {
        return WeekStart.AddDays(weekday - 1) + time;
    }

    /// <summary>The games begin.</summary>
    public DateTime StartTime { get { return ServerRefTime("competition_start_week", "competition_start_time"); } }

    /// <summary>The results are settled: the next week's start.</summary>
    public DateTime SettleTime { get { return WeekStart.AddDays(7); } }

    /// <summary>The games end.</summary>
    public DateTime EndTime()
    {
        return ComputingDateTime(OverWeek, TimeSpan.Zero);
    }

    /// <summary>
    /// The weeks left in the two-week cycle after this one: 1 in the preliminary week, 0 in the
    /// rematch week.
    /// </summary>
    public int ChallengeJump { get { return PlayerManager.ins().RankGameWeek == 1 ? 1 : 0; } }

    /// <summary>The sign-up deadline the given number of weeks from now (0 this week).</summary>
    public DateTime RegisterEndTime(int jump)
    {
        return ServerRefTime("competition_sign_up_week", "competition_sign_up_time").AddDays(7 * jump);
    }

    /// <summary>
    /// 0 closed (no competition week), 1 registration and waiting for the games, 2 the preliminary
    /// games, 3 the rematch games, 4 waiting to settle.
    /// </summary>
    public int CompetitionState()
    {
        int week = PlayerManager.ins().RankGameWeek;
        if (week != 1 && week != 2)
            return 0;
        DateTime now = Now;
        if (now < StartTime)
            return 1;
        if (now < EndTime())
            return week == 1 ? 2 : 3;
        return 4;
    }

    public bool IsTransitionPeriod()
    {
        return Now - WeekStart < TransitionLength;
    }

    /// <summary>
    /// The cycle's last sign-up deadline has not passed (the deadline itself still counts): in the
    /// preliminary week the games may be entered up to the next week's deadline, as the entry boards
    /// (RegisterEndTime(ChallengeJump)) and the open registration shown during the games tell.
    /// </summary>
    public bool IsDuringTheRegister()
    {
        return CompetitionState() != 0 && Now <= RegisterEndTime(ChallengeJump);
    }

    public bool IsDuringTheGame()
    {
        int state = CompetitionState();
        return state == 2 || state == 3;
    }
}
