/*
 * Contract for a skill: run it, and reset its damage from a float multiplier.
 */
using UnityEngine;

public interface ISkill  {

	void Do();
	
	 void ResetDamage( float _multiValue);

 
}
