/*
 * Lists the kinds of account a player can sign in with.
 */
using UnityEngine;

 public enum AccountType
{
	MACHINE_ID,
	FACEBOOK,
	GOOGLE,
}
