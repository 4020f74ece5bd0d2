/*
 * PVP client connection lifecycle with the same members in the same order as ClientState, so
 * matching names share numeric values.
 */
using UnityEngine;

public enum PVPClientState
{
	Initial,
	ConnectingToMaster,
	ConnectedToMaster,
	FailedToConnectToMaster,
	LoggingIn,
	LoggedIn,
	FailedToLogIn,
	BetweenGames,
	RequestedGame,
	AssignedGame,
	FailedToGetGame,
	ConnectingToGameServer,
	ConnectedToGameServer,
	FailedToConnectToGameServer,
	GameStarted,
	GameEnded,
	DisconnectedFromGameServer,
	DisconnectedFromMaster,
	Stop
}
