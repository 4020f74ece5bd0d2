 /*
  * Names the four ways an animator parameter can be set.
  */
 using UnityEngine;
 
 public enum AnimType
{
	Trigger,
	SetInt,
	SetFloat,
	SetBool,
}
