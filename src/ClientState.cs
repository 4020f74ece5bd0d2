/*
 * Tracks a client's progress through master login, game-server assignment and connection, play,
 * and disconnection or stop.
 */
using UnityEngine;

public enum ClientState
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
