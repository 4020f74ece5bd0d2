// Stand-in for UNet's connections (UnityEngine.Networking): NetworkServer, NetworkClient, NetworkConnection, ClientScene and
// PlayerController, run in one process. There are no sockets: a server listens on a port of this process (one server, as
// NetworkServer is static); a NetworkClient that connects to a loopback address ("localhost", "127.0.0.1") and that port gets a pair
// of linked connections, one on each side. Connecting, disconnecting and every message are delivered during the next frame, by a
// hidden runner object; a client connecting to a port nobody listens on gets a Disconnect with the Timeout error.
// Each client has its own connection; any number may join (another device's player is a NetworkClient of its own).
// The local client, whose players are isLocalPlayer, is the one the NetworkManager started (the phone's), until the phone leaves the
// match's scene (see NetworkManager.cs) or the client is shut down; a test may name another with ClientScene.localClient.
// Objects exist once: the server's object is also every client's object.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace UnityEngine.Networking
{
    public enum NetworkError { Ok, WrongHost, WrongConnection, WrongChannel, NoResources, BadMessage, Timeout, MessageToLong, WrongOperation, VersionMismatch, CRCMismatch, DNSFailure, UsageError }

    /// <summary>The hidden object whose Update delivers what the network stand-ins posted: an action posted in one frame runs in the
    /// next one, in the order posted.</summary>
    internal sealed class FrameRunner : MonoBehaviour
    {
        static FrameRunner current;
        static List<Action> queue = new List<Action>();

        static FrameRunner() { EngineLoop.Resetting += () => { queue = new List<Action>(); current = null; }; }

        public static void Post(Action action)
        {
            if (current == null)
            {
                var go = new GameObject("[network]") { hideFlags = HideFlags.HideAndDontSave };
                DontDestroyOnLoad(go);
                current = go.AddComponent<FrameRunner>();
            }
            queue.Add(action);
        }

        void Update()
        {
            List<Action> now = queue;
            queue = new List<Action>();
            foreach (Action a in now)
            {
                try { a(); }
                catch (Exception e) { EngineLoop.ReportException(e); }
            }
        }
    }

    public class PlayerController
    {
        public short playerControllerId = -1;
        public NetworkIdentity unetView;
        public GameObject gameObject;
        public PlayerController() { }
        internal PlayerController(GameObject go, short playerControllerId)
        {
            gameObject = go;
            unetView = go.GetComponent<NetworkIdentity>();
            this.playerControllerId = playerControllerId;
        }
        public bool IsValid => playerControllerId != -1;
        public override string ToString() => "ID=" + playerControllerId + " NetworkIdentity NetID=" + (unetView != null ? unetView.netId.ToString() : "null") + " Player=" + (gameObject != null ? gameObject.name : "null");
    }

    /// <summary>One end of a link between the server and a client. The server's end is in NetworkServer.connections; the client's
    /// end is NetworkClient.connection. Send delivers to the other end's handlers during the next frame.</summary>
    public class NetworkConnection
    {
        public int hostId = -1;
        public int connectionId = -1;
        public bool isReady;
        public string address;
        public float lastMessageTime;
        public NetworkError lastError;
        public bool isConnected { get; internal set; }
        public List<PlayerController> playerControllers { get; } = new List<PlayerController>();

        internal NetworkConnection peer;
        /// <summary>The client this end belongs to; null on the server's end.</summary>
        internal NetworkClient client;

        /// <summary>The client at the other end of the server's end of a link, or the owner of a client's end.</summary>
        internal NetworkClient Client => client ?? peer?.client;

        public virtual bool Send(short msgType, MessageBase msg)
        {
            if (!isConnected || peer == null)
            {
                Debug.LogError("NetworkConnection Send: connection " + connectionId + " is not connected");
                return false;
            }
            var writer = new NetworkWriter();
            msg.Serialize(writer);
            byte[] body = writer.ToArray();
            NetworkConnection to = peer;
            FrameRunner.Post(() => { if (to.isConnected) to.Deliver(msgType, body); });
            return true;
        }

        internal void Deliver(short msgType, byte[] body)
        {
            lastMessageTime = Time.time;
            var msg = new NetworkMessage { msgType = msgType, conn = this, reader = new NetworkReader(body) };
            if (client != null) client.Handle(msg);
            else NetworkServer.Handle(msg);
        }

        /// <summary>Closes the link at both ends. The server's Disconnect handler runs during the next frame; so does the client's
        /// when the server closed the link.</summary>
        public virtual void Disconnect()
        {
            if (!isConnected) return;
            bool byServer = client == null;
            NetworkConnection serverEnd = byServer ? this : peer;
            NetworkConnection clientEnd = byServer ? peer : this;
            serverEnd.isConnected = false;
            clientEnd.isConnected = false;
            serverEnd.isReady = false;
            clientEnd.isReady = false;
            FrameRunner.Post(() => NetworkServer.OnDisconnected(serverEnd));
            if (byServer) FrameRunner.Post(() => clientEnd.client.OnDisconnected(NetworkError.Ok));
            else clientEnd.client.RaiseDisconnected();
        }

        public override string ToString() => "hostId: " + hostId + " connectionId: " + connectionId + " isReady: " + isReady;
    }

    public class NetworkClient
    {
        static readonly List<NetworkClient> clients = new List<NetworkClient>();
        static NetworkClient() { EngineLoop.Resetting += () => clients.Clear(); }

        readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        NetworkConnection conn;
        bool connecting;

        /// <summary>Raised with the client's end once connected, and when the link closes (for the master server's game socket).</summary>
        internal event Action<NetworkClient> ConnectedEvent, DisconnectedEvent;

        public static List<NetworkClient> allClients => clients;
        public static bool active => clients.Count > 0;

        public string serverIp { get; private set; } = "";
        public int serverPort { get; private set; }
        public NetworkConnection connection => conn;
        public bool isConnected => conn != null && conn.isConnected;

        public NetworkClient() { clients.Add(this); }

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }
        public void UnregisterHandler(short msgType) { handlers.Remove(msgType); }

        public void Connect(string serverIp, int serverPort)
        {
            if (!clients.Contains(this)) clients.Add(this);
            this.serverIp = serverIp;
            this.serverPort = serverPort;
            connecting = true;
            FrameRunner.Post(Open);
        }

        void Open()
        {
            if (!connecting) return;
            connecting = false;
            if (!NetworkServer.Accept(this, serverIp, serverPort, out NetworkConnection serverEnd))
            {
                conn = new NetworkConnection { client = this, address = serverIp, lastError = NetworkError.Timeout };
                Debug.LogWarning("NetworkClient: no server at " + serverIp + ":" + serverPort);
                Handle(new NetworkMessage { msgType = MsgType.Disconnect, conn = conn, reader = new NetworkReader() });
                DisconnectedEvent?.Invoke(this);
                return;
            }
            conn = new NetworkConnection { client = this, connectionId = serverEnd.connectionId, address = serverIp, isConnected = true, peer = serverEnd };
            serverEnd.peer = conn;
            NetworkServer.OnConnected(serverEnd);
            if (isConnected)
            {
                Handle(new NetworkMessage { msgType = MsgType.Connect, conn = conn, reader = new NetworkReader() });
                ConnectedEvent?.Invoke(this);
            }
        }

        internal void OnDisconnected(NetworkError error)
        {
            conn.lastError = error;
            if (clients.Contains(this)) Handle(new NetworkMessage { msgType = MsgType.Disconnect, conn = conn, reader = new NetworkReader() });
            RaiseDisconnected();
        }
        internal void RaiseDisconnected() => DisconnectedEvent?.Invoke(this);

        internal void Handle(NetworkMessage msg)
        {
            if (handlers.TryGetValue(msg.msgType, out NetworkMessageDelegate h)) h(msg);
            else if (msg.msgType != MsgType.Connect && msg.msgType != MsgType.Disconnect)
                Debug.LogError("Unknown message ID " + msg.msgType + " connId:" + msg.conn.connectionId);
        }

        public bool Send(short msgType, MessageBase msg)
        {
            if (!isConnected) { Debug.LogError("NetworkClient Send when not connected to a server"); return false; }
            return conn.Send(msgType, msg);
        }

        public void Disconnect()
        {
            connecting = false;
            conn?.Disconnect();
        }

        /// <summary>Disconnects and forgets the client: it no longer counts for NetworkClient.active.</summary>
        public void Shutdown()
        {
            Disconnect();
            clients.Remove(this);
        }

        public static void ShutdownAll()
        {
            foreach (NetworkClient c in clients.ToList()) c.Shutdown();
        }
    }

    public sealed class NetworkServer
    {
        sealed class State
        {
            public bool listening;
            public int port;
            public int nextConnectionId = 1;
            public uint nextNetId = 1;
            public readonly List<NetworkConnection> connections = new List<NetworkConnection>();
            public readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
            public readonly Dictionary<NetworkInstanceId, NetworkIdentity> spawned = new Dictionary<NetworkInstanceId, NetworkIdentity>();
        }
        static State s = new State();
        static NetworkServer() { EngineLoop.Resetting += () => s = new State(); }

        public static bool active => s.listening;
        public static int listenPort => s.port;
        public static ReadOnlyCollection<NetworkConnection> connections => s.connections.AsReadOnly();
        internal static Dictionary<NetworkInstanceId, NetworkIdentity> Spawned => s.spawned;

        public static bool Listen(int serverPort) => Listen("127.0.0.1", serverPort);
        public static bool Listen(string ipAddress, int serverPort)
        {
            if (s.listening)
            {
                Debug.LogError("NetworkServer: already listening on port " + s.port);
                return false;
            }
            if (serverPort <= 0 || serverPort > 65535)
            {
                Debug.LogError("NetworkServer: cannot listen on port " + serverPort);
                return false;
            }
            s.listening = true;
            s.port = serverPort;
            return true;
        }

        /// <summary>Stops listening and closes every connection (the clients get their Disconnect); the objects the server spawned at run
        /// time are destroyed, scene objects are only unspawned.</summary>
        public static void Shutdown()
        {
            foreach (NetworkConnection c in s.connections.ToList())
            {
                if (!c.isConnected) continue;
                NetworkConnection clientEnd = c.peer;
                c.isConnected = false; c.isReady = false;
                clientEnd.isConnected = false; clientEnd.isReady = false;
                FrameRunner.Post(() => clientEnd.client.OnDisconnected(NetworkError.Ok));
            }
            foreach (NetworkIdentity id in s.spawned.Values.ToList())
            {
                if (id == null) continue;
                bool made = !id.sceneObject;
                id.Unspawn();
                if (made) Object.Destroy(id.gameObject);
            }
            s.spawned.Clear();
            s.connections.Clear();
            s.listening = false;
        }

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) { s.handlers[msgType] = handler; }
        public static void UnregisterHandler(short msgType) { s.handlers.Remove(msgType); }
        public static void ClearHandlers() { s.handlers.Clear(); }

        static bool IsLoopback(string ip) => ip == "localhost" || ip == "127.0.0.1" || ip == "::1";

        internal static bool Accept(NetworkClient client, string ip, int port, out NetworkConnection serverEnd)
        {
            serverEnd = null;
            if (!s.listening || port != s.port || !IsLoopback(ip)) return false;
            serverEnd = new NetworkConnection { connectionId = s.nextConnectionId++, hostId = 0, address = "127.0.0.1", isConnected = true };
            s.connections.Add(serverEnd);
            return true;
        }

        internal static void OnConnected(NetworkConnection conn) => Handle(new NetworkMessage { msgType = MsgType.Connect, conn = conn, reader = new NetworkReader() });

        internal static void OnDisconnected(NetworkConnection conn)
        {
            if (!s.connections.Remove(conn)) return;
            Handle(new NetworkMessage { msgType = MsgType.Disconnect, conn = conn, reader = new NetworkReader() });
        }

        internal static void Handle(NetworkMessage msg)
        {
            if (s.handlers.TryGetValue(msg.msgType, out NetworkMessageDelegate h)) { h(msg); return; }
            switch (msg.msgType)
            {
                case MsgType.Connect: break;
                case MsgType.Disconnect: DestroyPlayersForConnection(msg.conn); break;
                case MsgType.Ready: SetClientReady(msg.conn); break;
                default: Debug.LogError("Unknown message ID " + msg.msgType + " connId:" + msg.conn.connectionId); break;
            }
        }

        public static bool SendToAll(short msgType, MessageBase msg)
        {
            bool ok = true;
            foreach (NetworkConnection c in s.connections.ToList()) ok &= c.Send(msgType, msg);
            return ok;
        }

        /// <summary>Marks the server's end of a link ready; the objects already spawned then start on the client side too.</summary>
        public static void SetClientReady(NetworkConnection conn)
        {
            if (conn == null) return;
            conn.isReady = true;
            foreach (NetworkIdentity id in s.spawned.Values.ToList())
                if (id != null) id.StartOnClient();
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId)
            => s.spawned.TryGetValue(netId, out NetworkIdentity id) && id != null ? id.gameObject : null;

        /// <summary>Makes the object the player of the connection and spawns it. Its NetworkBehaviours get OnStartServer, then (a client
        /// being there) OnStartClient, and on the local client's connection OnStartLocalPlayer.</summary>
        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            if (conn == null || player == null)
            {
                Debug.LogError("AddPlayer: no connection or no player object");
                return false;
            }
            NetworkIdentity id = NetworkIdentity.Of(player);
            if (id == null)
            {
                Debug.LogError("AddPlayer: playerGameObject has no NetworkIdentity. Please add a NetworkIdentity to " + player);
                return false;
            }
            if (conn.playerControllers.Any(p => p.playerControllerId == playerControllerId && p.gameObject != null))
            {
                Debug.LogError("AddPlayer: playerControllerId of " + playerControllerId + " already in use.");
                return false;
            }
            var pc = new PlayerController(player, playerControllerId);
            conn.playerControllers.RemoveAll(p => p.playerControllerId == playerControllerId);
            conn.playerControllers.Add(pc);
            if (conn.peer != null)
            {
                conn.peer.playerControllers.RemoveAll(p => p.playerControllerId == playerControllerId);
                conn.peer.playerControllers.Add(pc);
            }
            id.connectionToClient = conn;
            id.playerControllerId = playerControllerId;
            Spawn(player);
            return true;
        }

        public static void Spawn(GameObject obj)
        {
            if (!s.listening)
            {
                Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server.");
                return;
            }
            NetworkIdentity id = NetworkIdentity.Of(obj);
            if (id == null)
            {
                Debug.LogError("SpawnObject " + obj + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj);
                return;
            }
            if (!id.netId.IsEmpty() && s.spawned.ContainsKey(id.netId)) return;
            id.SpawnOnServer(new NetworkInstanceId(s.nextNetId++));
            s.spawned[id.netId] = id;
            // An object the server made at run time is in the server's scene: the player's scene changes leave it.
            if (!id.sceneObject && obj.transform.parent == null) Object.DontDestroyOnLoad(obj);
            if (s.connections.Any(c => c.isReady)) id.StartOnClient();
        }

        /// <summary>Spawns the scene's objects that carry network behaviours (done when a server starts).</summary>
        public static bool SpawnObjects()
        {
            if (!s.listening) return false;
            foreach (NetworkBehaviour b in Object.FindObjectsOfType<NetworkBehaviour>())
            {
                NetworkIdentity id = NetworkIdentity.Of(b.gameObject);
                if (id.netId.IsEmpty() && !id.serverOnly) { id.sceneObject = true; Spawn(id.gameObject); }
            }
            foreach (NetworkIdentity id in Object.FindObjectsOfType<NetworkIdentity>())
                if (id.netId.IsEmpty()) { id.sceneObject = true; Spawn(id.gameObject); }
            return true;
        }

        public static void UnSpawn(GameObject obj)
        {
            NetworkIdentity id = obj != null ? obj.GetComponent<NetworkIdentity>() : null;
            if (id == null || id.netId.IsEmpty()) return;
            s.spawned.Remove(id.netId);
            RemoveFromOwner(id);
            id.Unspawn();
        }

        public static void Destroy(GameObject obj)
        {
            if (obj == null) return;
            UnSpawn(obj);
            Object.Destroy(obj);
        }

        public static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            foreach (PlayerController pc in conn.playerControllers.ToList())
                if (pc.gameObject != null) Destroy(pc.gameObject);
            conn.playerControllers.Clear();
            conn.peer?.playerControllers.Clear();
        }

        static void RemoveFromOwner(NetworkIdentity id)
        {
            NetworkConnection conn = id.connectionToClient;
            if (conn == null) return;
            conn.playerControllers.RemoveAll(p => p.gameObject == id.gameObject);
            conn.peer?.playerControllers.RemoveAll(p => p.gameObject == id.gameObject);
        }
    }

    /// <summary>The client side of spawning and players. ClientScene.localClient is the client whose players are local (see the top
    /// comment); readyConnection and localPlayers are that client's.</summary>
    public class ClientScene
    {
        static NetworkClient chosen;
        static ClientScene() { EngineLoop.Resetting += () => chosen = null; }

        sealed class AddPlayerMessage : MessageBase
        {
            public short playerControllerId;
            public override void Serialize(NetworkWriter writer) { writer.Write(playerControllerId); }
            public override void Deserialize(NetworkReader reader) { playerControllerId = reader.ReadInt16(); }
        }
        sealed class EmptyMessage : MessageBase { }

        /// <summary>The local client: the one the NetworkManager started or a test named, while it is open; else none.</summary>
        public static NetworkClient localClient
        {
            get { return chosen != null && NetworkClient.allClients.Contains(chosen) ? chosen : null; }
            set { chosen = value; }
        }

        public static NetworkConnection readyConnection
        {
            get { NetworkConnection c = localClient?.connection; return c != null && c.isReady ? c : null; }
        }
        public static bool ready => readyConnection != null;
        public static List<PlayerController> localPlayers => localClient?.connection?.playerControllers ?? new List<PlayerController>();

        internal static bool IsLocal(NetworkConnection serverEnd)
        {
            NetworkClient local = localClient;
            return local != null && serverEnd != null && serverEnd.Client == local;
        }

        /// <summary>Tells the server this client is ready (its OnServerReady runs during the next frame).</summary>
        public static bool Ready(NetworkConnection conn)
        {
            if (conn == null || !conn.isConnected)
            {
                Debug.LogError("Ready() called with invalid connection object: conn=" + conn);
                return false;
            }
            conn.isReady = true;
            return conn.Send(MsgType.Ready, new EmptyMessage());
        }

        public static bool AddPlayer(short playerControllerId) => AddPlayer(null, playerControllerId);

        /// <summary>Asks the server for a player on this connection (its OnServerAddPlayer runs during the next frame); a connection
        /// that is not ready yet is made ready first.</summary>
        public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId)
        {
            if (readyConn == null) readyConn = readyConnection;
            if (readyConn == null)
            {
                Debug.LogError("Must call AddPlayer() with a connection the first time to become ready.");
                return false;
            }
            if (!readyConn.isReady && !Ready(readyConn)) return false;
            return readyConn.Send(MsgType.AddPlayer, new AddPlayerMessage { playerControllerId = playerControllerId });
        }

        internal static short ReadPlayerControllerId(NetworkMessage msg) => msg.ReadMessage<AddPlayerMessage>().playerControllerId;

        public static GameObject FindLocalObject(NetworkInstanceId netId) => NetworkServer.FindLocalObject(netId);
    }
}
