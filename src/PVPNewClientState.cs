/// <summary>
/// Another client lifecycle enum whose members match ClientState and PVPClientState one for one, so
/// a numeric cast between them keeps each state's name.
/// </summary>
public enum PVPNewClientState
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
