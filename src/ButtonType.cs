/*
 * Identifies settings buttons by byte values 1 to 14, so no member equals the default zero.
 */
using UnityEngine;

public enum ButtonType : byte
{
    Music = 1,
    SFX = 2,
	Voice=3,
    JellyEffect = 4,
	VibrateEffect = 5,
	Barrage=6,
    Facebook = 7,
    Google = 8,
    ChangeName = 9,
    Language = 10,
	Novice=11,
	Credit=12,
    Privacy=13, 
    LogOut=14,
}
