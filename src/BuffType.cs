/*
 * Lists buff and status-effect kinds; None sits mid-list at value 11, not at zero.
 */
using UnityEngine;

public enum BuffType
{
	hp,
	rage,
	atk,
	feeling,
	force,
	mass,
	friction,
	elasticity,
	giddy,
	retaliate,
	speed,
	None,
	Critical,
	Miss,
	Faint,
	Sleep,
	Freeze,
	Poison,
	Burn,
	Bleed
}
