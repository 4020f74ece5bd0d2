using System;

/// <summary>
/// The player's settings on this device, saved under "GameSetting".
/// </summary>
[Serializable]
public class InGameSetting
{
    public string Language;
    public int Money;
    public string secret;
    public bool musicSwitch;
    public bool sfxSwitch;
    public bool voiceSwitch;
    public bool jellyEffect;
    public bool mobileVibrate;
    public bool barrageSwitch;
    /// <summary>
    /// -1 none yet, 0 guest, else the AccountType signed in with.
    /// </summary>
    public int loginAccountType;
    public int InvEquipSlotAmount;
}

/// <summary>
/// The player's place in the menus, saved under "UserSetting".
/// </summary>
[Serializable]
public class UserSetting
{
    public int mapPosition;
    public DateTime dt_LastRead_TraditionalRule;
    public int selectPoliticianID;
    public int politicianUseCount;
}
