/*
 * Custom operation codes; the single member, GetOnlineCount, has value zero.
 */
using UnityEngine;

public enum MyCustomOpCodes
{
	GetOnlineCount,
}
