/*
 * Tracks a game server's progress through master connection, registration, waiting for clients,
 * play, and stop.
 */
using UnityEngine;

public enum GameServerState
{
	Initial,
	ConnectingToMaster,
	ConnectedToMaster,
	FailedToConnectToMaster,
	Registering,
	Registered,
	FailedToRegister,
	WaitingForClients,
	GameStarted,
	GameEnded,
	DisconnectedFromMaster,
	Stop
}
