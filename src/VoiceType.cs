/// <summary>
/// The status column of _enemy_se: when a fighter's line is spoken.
/// </summary>
public enum VoiceType : byte
{
    /// <summary>
    /// 被選擇
    /// </summary>
    select = 1,
    /// <summary>
    /// 對話
    /// </summary>
    dialog = 2,
    askill = 3,
    bskill = 4,
    pskill = 5,
    /// <summary>
    /// 被P技能打中
    /// </summary>
    becastp = 6,
    win = 7,
    lose = 8,
    /// <summary>
    /// 升級
    /// </summary>
    takebyeff3 = 9,
    /// <summary>
    /// 嘲諷
    /// </summary>
    banter = 10,
}
