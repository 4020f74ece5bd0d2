using UnityEngine;

/// <summary>
/// None is 0 and the default. Modes are numbered by position, so add new ones at the end.
/// </summary>
public enum BattleState
{
    None,
    PVE,
    PVF,
    PVG,
    PVGA,     //part of book
    PVPBot,
    Novice,
    UNet,
    PVT,      //Team fight
    PVRF,     //reversal field
    LocalNet,// Scene based battle that isn't pve
    PVA, //collect ticket
}
