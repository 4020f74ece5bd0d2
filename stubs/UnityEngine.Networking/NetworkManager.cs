// Stand-in for UNet's NetworkManager (UnityEngine.Networking): starts the server (listening on networkPort in this process, see
// Transport.cs), a client (connecting to networkAddress:networkPort) or both (host), and turns the network events into its virtual
// callbacks, which the game overrides: OnServerConnect/Disconnect/Ready/AddPlayer/RemovePlayer, OnClientConnect/Disconnect,
// OnStartServer/Client/Host and the stops. The callbacks run during the frame after the event, from the network stand-in's runner.
// singleton is set by the base Awake (a subclass with its own Awake hides it, as in the engine) and by the first manager that starts
// a server or client. The online and offline scenes are kept but not loaded: the one process holds the arena and the players'
// scenes together, and the host builds them; so OnClientConnect is where a client gets ready. The client it starts is the local one
// (the phone's); once a scene is left while that client has a player, the phone has left the match (on a device its copies of the
// match's objects go with the scene), and the client is no longer the local one.
using System;
using UnityEngine.Networking.Match;

namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        static NetworkManager() { EngineLoop.Resetting += () => singleton = null; }

        public int networkPort = 7777;
        public string networkAddress = "localhost";
        public bool dontDestroyOnLoad = true;
        public bool autoCreatePlayer = true;
        public string onlineScene = "";
        public string offlineScene = "";
        public int maxConnections = 4;

        [NonSerialized] public NetworkClient client;
        [NonSerialized] public NetworkMatch matchMaker;
        [NonSerialized] public bool isNetworkActive;

        public int numPlayers
        {
            get
            {
                int n = 0;
                foreach (NetworkConnection c in NetworkServer.connections) n += c.playerControllers.Count;
                return n;
            }
        }

        void Awake()
        {
            if (singleton != null && singleton != this)
            {
                if (dontDestroyOnLoad)
                {
                    Debug.Log("Multiple NetworkManagers detected in the scene. Only one NetworkManager can exist at a time. The duplicate NetworkManager will not be used.");
                    Destroy(gameObject);
                    return;
                }
            }
            singleton = this;
            if (dontDestroyOnLoad) DontDestroyOnLoad(gameObject);
        }

        public bool StartServer()
        {
            if (singleton == null) singleton = this;
            if (!NetworkServer.Listen(networkPort))
            {
                Debug.LogError("StartServer listen failed.");
                return false;
            }
            NetworkServer.RegisterHandler(MsgType.Connect, m => OnServerConnect(m.conn));
            NetworkServer.RegisterHandler(MsgType.Disconnect, m => OnServerDisconnect(m.conn));
            NetworkServer.RegisterHandler(MsgType.Ready, m => OnServerReady(m.conn));
            NetworkServer.RegisterHandler(MsgType.AddPlayer, m => OnServerAddPlayer(m.conn, ClientScene.ReadPlayerControllerId(m)));
            NetworkServer.RegisterHandler(MsgType.RemovePlayer, m =>
            {
                short id = ClientScene.ReadPlayerControllerId(m);
                PlayerController pc = m.conn.playerControllers.Find(p => p.playerControllerId == id);
                if (pc != null) OnServerRemovePlayer(m.conn, pc);
            });
            isNetworkActive = true;
            OnStartServer();
            NetworkServer.SpawnObjects();
            return true;
        }

        public NetworkClient StartClient()
        {
            if (singleton == null) singleton = this;
            client = new NetworkClient();
            client.RegisterHandler(MsgType.Connect, m => OnClientConnect(m.conn));
            client.RegisterHandler(MsgType.Disconnect, m =>
            {
                if (m.conn.lastError != NetworkError.Ok) OnClientError(m.conn, (int)m.conn.lastError);
                OnClientDisconnect(m.conn);
            });
            ClientScene.localClient = client;
            SceneManagement.SceneManager.sceneUnloaded -= LeftScene;
            SceneManagement.SceneManager.sceneUnloaded += LeftScene;
            isNetworkActive = true;
            client.Connect(networkAddress, networkPort);
            OnStartClient(client);
            return client;
        }

        void LeftScene(SceneManagement.Scene scene)
        {
            if (client != null && ClientScene.localClient == client && ClientScene.localPlayers.Count > 0) ClientScene.localClient = null;
        }

        public NetworkClient StartHost()
        {
            if (!StartServer()) return null;
            OnStartHost();
            return StartClient();
        }

        public void StopServer()
        {
            if (!NetworkServer.active) return;
            OnStopServer();
            NetworkServer.Shutdown();
            isNetworkActive = client != null;
        }

        public void StopClient()
        {
            OnStopClient();
            if (client != null)
            {
                NetworkClient c = client;
                client = null;
                c.Shutdown();
            }
            isNetworkActive = NetworkServer.active;
        }

        public void StopHost()
        {
            OnStopHost();
            StopServer();
            StopClient();
        }

        public bool IsClientConnected() => client != null && client.isConnected;

        public virtual void OnServerConnect(NetworkConnection conn) { }
        public virtual void OnServerDisconnect(NetworkConnection conn) { NetworkServer.DestroyPlayersForConnection(conn); }
        public virtual void OnServerReady(NetworkConnection conn) { NetworkServer.SetClientReady(conn); }
        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object.");
        }
        public virtual void OnServerRemovePlayer(NetworkConnection conn, PlayerController player)
        {
            if (player.gameObject != null) NetworkServer.Destroy(player.gameObject);
        }
        public virtual void OnServerError(NetworkConnection conn, int errorCode) { }
        public virtual void OnServerSceneChanged(string sceneName) { }

        public virtual void OnClientConnect(NetworkConnection conn)
        {
            if (string.IsNullOrEmpty(onlineScene) || onlineScene == offlineScene)
            {
                ClientScene.Ready(conn);
                if (autoCreatePlayer) ClientScene.AddPlayer(conn, 0);
            }
        }
        public virtual void OnClientDisconnect(NetworkConnection conn) { StopClient(); }
        public virtual void OnClientError(NetworkConnection conn, int errorCode) { }
        public virtual void OnClientNotReady(NetworkConnection conn) { }
        public virtual void OnClientSceneChanged(NetworkConnection conn)
        {
            ClientScene.Ready(conn);
            if (autoCreatePlayer && conn.playerControllers.Count == 0) ClientScene.AddPlayer(conn, 0);
        }

        public virtual void OnStartHost() { }
        public virtual void OnStartServer() { }
        public virtual void OnStartClient(NetworkClient client) { }
        public virtual void OnStopServer() { }
        public virtual void OnStopClient() { }
        public virtual void OnStopHost() { }
    }
}
