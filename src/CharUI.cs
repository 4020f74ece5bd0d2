 /*
  * Distinguishes whose character a UI shows: the player's own, a friend's, or an NPC's.
  */
 using UnityEngine;
 
 public enum CharUI
{
	self,
	friend,
	npc
}
