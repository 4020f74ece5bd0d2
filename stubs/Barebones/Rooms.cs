// Stand-in for the game socket that the master-server library's Rooms.GetAccess returns (Barebones.MasterServer.GameServerSocket): the
// player's connection to a room's game server, UNet underneath. It joins with the access the master granted: a UNet client connects
// to the room's address and sends the access token, which the room (UnetGameRoom, UnetRoom.cs) checks. The game's own socket (asked
// through Msf.Client) connects with the NetworkManager's client, started anew for each match as the phone's local client; another
// device's (an MsfClient of its own) gets a client of its own.
using System;
using Barebones.Networking;
using UnityEngine;
using UnityEngine.Networking;

namespace Barebones.MasterServer
{
    internal sealed class AccessTokenMessage : MessageBase
    {
        public const short Type = 32100;
        public string Token;
        public override void Serialize(NetworkWriter writer) { writer.Write(Token); }
        public override void Deserialize(NetworkReader reader) { Token = reader.ReadString(); }
    }

    /// <summary>A player's connection to a room's game server (UNet underneath).</summary>
    public class GameServerSocket : IClientSocket
    {
        NetworkClient client;
        NetworkManager manager;
        string token;
        readonly bool own;

        /// <param name="own">Whether the socket is the game's own (through Msf.Client), which joins with the NetworkManager's client.</param>
        internal GameServerSocket(bool own) { this.own = own; }

        public bool IsConnected => client != null && client.isConnected;
        public bool IsConnecting { get; private set; }
        public string ConnectionIp { get; private set; }
        public int ConnectionPort { get; private set; }
        public event Action Connected;
        public event Action Disconnected;

        internal void Join(RoomAccessPacket access)
        {
            token = access.Token;
            Connect(access.RoomIp, access.RoomPort);
        }

        public IClientSocket Connect(string ip, int port)
        {
            Disconnect();
            ConnectionIp = ip;
            ConnectionPort = port;
            IsConnecting = true;
            NetworkManager m = NetworkManager.singleton;
            if (m != null && own)
            {
                manager = m;
                if (m.client != null) m.StopClient();
                m.networkAddress = ip;
                m.networkPort = port;
                client = m.StartClient();
            }
            else
            {
                client = new NetworkClient();
                client.Connect(ip, port);
            }
            client.ConnectedEvent += c =>
            {
                IsConnecting = false;
                if (token != null) c.Send(AccessTokenMessage.Type, new AccessTokenMessage { Token = token });
                Connected?.Invoke();
            };
            client.DisconnectedEvent += c =>
            {
                IsConnecting = false;
                Disconnected?.Invoke();
            };
            return this;
        }

        public void Disconnect()
        {
            if (client == null) return;
            NetworkClient c = client;
            client = null;
            if (manager != null && manager.client == c) manager.StopClient();
            else c.Shutdown();
            manager = null;
        }
    }
}
