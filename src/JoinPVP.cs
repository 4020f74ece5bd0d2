using UnityEngine;
using Barebones.MasterServer;
using Barebones.Utils;
using Barebones.Networking;

/// <summary>
/// Holds the same master server address and timeout fields as InitMGConnection. GetConnection
/// returns the shared Msf.Connection socket.
/// </summary>
public class JoinPVP : MonoBehaviour
{   
    [Tooltip("Address to the server")]
    public string MasterServerIp = "127.0.0.1";
    [Tooltip("Port of the server")]
    public int MasterServerPort = 5000;
    float ConnectToMasterTimeout = 5f;              //The timeout for when a client is connecting to the master server,       (seconds). If a timeout occured, the client will show a message and wait for 2 seconds before retrying.
    public float ConnectToGameServerTimeout = 30f;  // PVP
    float LogInTimeout = 5f;                        //The timeout before trying to log in as a guest as a client,              (seconds).
    float WaitingToConnectToMaster = 1f;            //Defines on how many seconds a client should wait before connecting to    (seconds). the master server. This is useful for servers, when the master server and the games sessions launcher server are hosted on the same machine, the launcher should wait for master server to load before connecting.
    float RequestedGameTimeout = 40f;               //The maximum time to wait for game server to be started, if requested     (seconds). client requested a new game and none are available.
    float WaitingBetweenGames = 2f;
    IClientSocket _connection;

    GenericUIList<GameInfoPacket> _items;
    PVPClientState state;
    string status;
    ConnectionToMaster conToMaster;
    public void StartPVP()
    {
    }

    IClientSocket GetConnection()
    {
        return Msf.Connection;
    }
}
