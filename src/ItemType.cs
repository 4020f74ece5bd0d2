/*
 * Item categories grouped by hundreds: wearables below 100, skill kinds in the 100s, tools at 200,
 * emoticons and UFPS items in the 300s.
 */
using UnityEngine;

public enum ItemType
{
	None = -1,
	Avatar = 0,
	head = 1,
	face = 2,
	stripe = 3,
	pants = 4,
	Pad = 5,
	Backpack = 6,
	Skill = 100,
	a = 101,
	b = 102,
	p = 103,
	Tool = 200,
	Emoticon=300,
	UFPS_Grenade=301,
	UFPS_Weapon=302,
	UFPS_Ammo=303,
}
