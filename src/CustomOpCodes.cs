/*
 * Short-sized operation codes numbered from 1, so the other two are 2 and 3.
 */
using UnityEngine;

public enum CustomOpCodes : short
{
	requestStartGame = 1,
	gameServerMatchDetails,
	gameServerMatchCompletion
}
