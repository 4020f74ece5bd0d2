// Stand-in for the master-server library's UNet room parts, which the game names without a namespace: UnetGameRoom and UnetMsfPlayer.
// The arena's UnetGameRoom registers its room with the master (through Msf.Server.Connection, at Msf.Args.MasterIp/MasterPort) once
// the UNet server is active, on the address Msf.Args.MachineIp and the server's port; it offers MaxPlayers places (SupportPlayers, when
// 0, is MaxPlayers) and its GameBattleType (-msfGameBattleType when given). A player's game socket (Rooms.cs) sends the access token
// after connecting; the room checks it with the master and raises PlayerJoined with the player's connection, name and master peer
// id. ClientDisconnected (called by the game's NetworkManager) drops the player, tells the master and raises PlayerLeft.
using System;
using System.Collections.Generic;
using Barebones.MasterServer;
using Barebones.Networking;
using UnityEngine;
using UnityEngine.Networking;

public class UnetMsfPlayer
{
    public UnetMsfPlayer(NetworkConnection connection, string username, int peerId)
    {
        Connection = connection;
        Username = username;
        PeerId = peerId;
    }

    public NetworkConnection Connection { get; }
    public string Username { get; }
    public int PeerId { get; }
}

public class UnetGameRoom : MonoBehaviour
{
    public int MaxPlayers = 10;
    public int SupportPlayers;
    public int GameBattleType;
    public bool IsPublic = true;

    public event Action<UnetMsfPlayer> PlayerJoined;
    public event Action<UnetMsfPlayer> PlayerLeft;

    [NonSerialized] int roomId = -1;
    [NonSerialized] bool registering;
    [NonSerialized] ClientSocket link;
    [NonSerialized] readonly Dictionary<NetworkConnection, UnetMsfPlayer> players = new Dictionary<NetworkConnection, UnetMsfPlayer>();

    public int RoomId => roomId;
    public bool IsRegistered => roomId >= 0;

    void Start()
    {
        if (Msf.Args.IsProvided("-msfGameBattleType")) GameBattleType = Msf.Args.ExtractValueInt("-msfGameBattleType", GameBattleType);
    }

    void Update()
    {
        if (!NetworkServer.active)
        {
            if (IsRegistered) Unregister();
            return;
        }
        if (link != Msf.Server.Connection)
        {
            link = Msf.Server.Connection;
            link.Disconnected += () => { roomId = -1; registering = false; };
        }
        if (!link.IsConnected)
        {
            if (!link.IsConnecting) link.Connect(Msf.Args.MasterIp, Msf.Args.MasterPort);
            return;
        }
        if (!IsRegistered && !registering) Register();
    }

    void Register()
    {
        registering = true;
        NetworkServer.RegisterHandler(AccessTokenMessage.Type, OnAccessToken);
        var options = new RoomOptions
        {
            RoomIp = Msf.Args.MachineIp,
            RoomPort = NetworkServer.listenPort,
            MaxPlayers = MaxPlayers,
            SupportPlayers = SupportPlayers > 0 ? SupportPlayers : MaxPlayers,
            GameBattleType = GameBattleType,
            IsPublic = IsPublic
        };
        link.SendMessage(MsfOpCodes.RegisterRoom, options, (status, response) =>
        {
            registering = false;
            if (status != ResponseStatus.Success)
            {
                Debug.LogError("Failed to register the room: " + response.AsString());
                return;
            }
            roomId = response.AsInt();
            Debug.Log("Room " + roomId + " registered at " + options.RoomIp + ":" + options.RoomPort);
        });
    }

    void Unregister()
    {
        if (IsRegistered && link != null && link.IsConnected) link.SendMessage(MsfOpCodes.DestroyRoom, roomId, null);
        roomId = -1;
    }

    void OnDestroy() => Unregister();

    void OnAccessToken(NetworkMessage netMsg)
    {
        NetworkConnection conn = netMsg.conn;
        string token = netMsg.ReadMessage<AccessTokenMessage>().Token;
        if (!IsRegistered)
        {
            conn.Disconnect();
            return;
        }
        link.SendMessage(MsfOpCodes.ValidateRoomAccess, new RoomAccessCheck { RoomId = roomId, Token = token }, (status, response) =>
        {
            if (status != ResponseStatus.Success)
            {
                Debug.LogError("Player's access token refused: " + response.AsString());
                conn.Disconnect();
                return;
            }
            var user = (LoggedInUser)((IncommingMessage)response).Data;
            if (!conn.isConnected)
            {
                link.SendMessage(MsfOpCodes.PlayerLeftRoom, new RoomAccessCheck { RoomId = roomId, PeerId = user.Peer.Id }, null);
                return;
            }
            var player = new UnetMsfPlayer(conn, user.Username, user.Peer.Id);
            players[conn] = player;
            PlayerJoined?.Invoke(player);
        });
    }

    public void ClientDisconnected(NetworkConnection connection)
    {
        if (connection == null || !players.TryGetValue(connection, out UnetMsfPlayer player)) return;
        players.Remove(connection);
        if (IsRegistered && link.IsConnected)
            link.SendMessage(MsfOpCodes.PlayerLeftRoom, new RoomAccessCheck { RoomId = roomId, PeerId = player.PeerId }, null);
        PlayerLeft?.Invoke(player);
    }
}
