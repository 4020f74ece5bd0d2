// Stand-in for UNet's networked objects (UnityEngine.Networking): NetworkIdentity, NetworkBehaviour (the state flags, the start
// callbacks, SyncVar dirty bits, and the weaver's command/RPC registry and senders that hand-written weaver code calls) and
// NetworkProximityChecker. One process holds every side, so an object exists once: isServer is true once the active server spawned
// it, isClient once a ready client started it, isLocalPlayer when it is the player of the local client (ClientScene.localClient, see
// Transport.cs). SendCommandInternal, SendRPCInternal and SendTargetRPCInternal read the message the weaver code wrote (size, type,
// method hash, netId, arguments) and run the registered method on the object at once, as a [Command] or [ClientRpc] runs where it
// is called (the host's weaver lets a [TargetRpc] run only for the local client, and so does SendTargetRPCInternal). SyncVars are
// plain fields: SetSyncVar sets the field and its dirty bit, and nothing copies them elsewhere. NetworkProximityChecker's forceHidden
// keeps another client's object from starting on the local client (its OnStartClient) until the server shows it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace UnityEngine.Networking
{
    [DisallowMultipleComponent]
    public sealed class NetworkIdentity : MonoBehaviour
    {
        public bool serverOnly;
        public bool localPlayerAuthority;

        [NonSerialized] NetworkInstanceId id;
        [NonSerialized] bool onServer;
        [NonSerialized] bool clientStarted;
        [NonSerialized] internal bool sceneObject;
        [NonSerialized] NetworkConnection owner;
        [NonSerialized] short controllerId = -1;

        public NetworkInstanceId netId => id;
        public bool isServer => onServer && NetworkServer.active;
        public bool isClient => clientStarted;
        public bool isLocalPlayer => clientStarted && controllerId >= 0 && ClientScene.IsLocal(owner);
        /// <summary>The owner's client for a player with localPlayerAuthority, else the server.</summary>
        public bool hasAuthority => localPlayerAuthority && owner != null ? isLocalPlayer : isServer;
        public NetworkConnection connectionToClient { get { return owner; } internal set { owner = value; } }
        public NetworkConnection connectionToServer => clientStarted && owner != null ? owner.peer : null;
        public short playerControllerId { get { return controllerId; } internal set { controllerId = value; } }
        public ReadOnlyCollection<NetworkConnection> observers => NetworkServer.connections.Where(c => c.isReady).ToList().AsReadOnly();

        /// <summary>The object's identity; an object with network behaviours gets one if it lacks it (their RequireComponent).</summary>
        internal static NetworkIdentity Of(GameObject go)
        {
            if (go == null) return null;
            NetworkIdentity found = go.GetComponent<NetworkIdentity>();
            if (found == null && go.GetComponent<NetworkBehaviour>() != null) found = go.AddComponent<NetworkIdentity>();
            return found;
        }

        NetworkBehaviour[] Behaviours() => GetComponents<NetworkBehaviour>();

        static void Call(NetworkBehaviour b, Action<NetworkBehaviour> callback)
        {
            try { callback(b); }
            catch (Exception e) { EngineLoop.ReportException(e); }
        }

        internal void SpawnOnServer(NetworkInstanceId netId)
        {
            id = netId;
            onServer = true;
            foreach (NetworkBehaviour b in Behaviours()) Call(b, x => x.OnStartServer());
        }

        /// <summary>Hidden from the local client: another client's object that its proximity checker hides.</summary>
        bool HiddenFromLocal()
        {
            NetworkProximityChecker checker = GetComponent<NetworkProximityChecker>();
            return checker != null && checker.forceHidden && !(owner != null && ClientScene.IsLocal(owner));
        }

        internal void StartOnClient()
        {
            if (clientStarted || !NetworkClient.active || HiddenFromLocal()) return;
            clientStarted = true;
            foreach (NetworkBehaviour b in Behaviours()) Call(b, x => x.OnStartClient());
            if (isLocalPlayer) foreach (NetworkBehaviour b in Behaviours()) Call(b, x => x.OnStartLocalPlayer());
            if (hasAuthority) foreach (NetworkBehaviour b in Behaviours()) Call(b, x => x.OnStartAuthority());
        }

        internal void Unspawn()
        {
            foreach (NetworkBehaviour b in Behaviours()) Call(b, x => x.OnNetworkDestroy());
            id = NetworkInstanceId.Zero;
            onServer = false;
            clientStarted = false;
            owner = null;
            controllerId = -1;
        }

        void OnDestroy()
        {
            if (!id.IsEmpty() && NetworkServer.Spawned.TryGetValue(id, out NetworkIdentity found) && ReferenceEquals(found, this))
                NetworkServer.Spawned.Remove(id);
        }
    }

    [RequireComponent(typeof(NetworkIdentity))]
    public class NetworkBehaviour : MonoBehaviour
    {
        public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

        sealed class Invoker { public Type type; public CmdDelegate call; }
        static readonly Dictionary<int, Invoker> commands = new Dictionary<int, Invoker>();
        static readonly Dictionary<int, Invoker> rpcs = new Dictionary<int, Invoker>();

        [NonSerialized] uint dirtyBits;
        [NonSerialized] NetworkIdentity identity;

        NetworkIdentity Identity => identity != null ? identity : (identity = NetworkIdentity.Of(gameObject));

        public bool isServer => Identity.isServer;
        public bool isClient => Identity.isClient;
        public bool isLocalPlayer => Identity.isLocalPlayer;
        public bool hasAuthority => Identity.hasAuthority;
        public bool localPlayerAuthority => Identity.localPlayerAuthority;
        public NetworkInstanceId netId => Identity.netId;
        public NetworkConnection connectionToClient => Identity.connectionToClient;
        public NetworkConnection connectionToServer => Identity.connectionToServer;
        public short playerControllerId => Identity.playerControllerId;

        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStartAuthority() { }
        public virtual void OnNetworkDestroy() { }
        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) => false;
        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }
        public virtual int GetNetworkChannel() => Channels.DefaultReliable;
        public virtual float GetNetworkSendInterval() => 0.1f;

        protected uint syncVarDirtyBits => dirtyBits;
        public void SetDirtyBit(uint dirtyBit) { dirtyBits |= dirtyBit; }
        public void ClearAllDirtyBits() { dirtyBits = 0; }

        protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
        {
            if (EqualityComparer<T>.Default.Equals(value, fieldValue)) return;
            SetDirtyBit(dirtyBit);
            fieldValue = value;
        }

        protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func) { commands[cmdHash] = new Invoker { type = invokeClass, call = func }; }
        protected static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func) { rpcs[cmdHash] = new Invoker { type = invokeClass, call = func }; }

        /// <summary>A command from this client's object: the server (in this process) runs it at once.</summary>
        protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
        {
            if (!isLocalPlayer && !hasAuthority)
            {
                Debug.LogWarning("Trying to send command for object without authority.");
                return;
            }
            NetworkConnection toServer = connectionToServer;
            if (!NetworkServer.active || toServer == null || !toServer.isConnected)
            {
                Debug.LogError("Send command attempted with no client running [client=" + toServer + "].");
                return;
            }
            Run(commands, MsgType.Command, writer, cmdName);
        }

        /// <summary>An RPC to the clients: every client shares this object, so it runs once, at once, when a client is ready.</summary>
        protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
        {
            if (!isServer)
            {
                Debug.LogWarning("ClientRpc call on un-spawned object");
                return;
            }
            if (!NetworkServer.connections.Any(c => c.isReady)) return;
            Run(rpcs, MsgType.Rpc, writer, rpcName);
        }

        /// <summary>An RPC to one client: runs at once when that connection is open.</summary>
        protected void SendTargetRPCInternal(NetworkConnection conn, NetworkWriter writer, int channelId, string rpcName)
        {
            if (!isServer)
            {
                Debug.LogWarning("TargetRpc call on un-spawned object");
                return;
            }
            if (conn == null || !conn.isConnected)
            {
                Debug.LogWarning("TargetRpc " + rpcName + " to a closed connection");
                return;
            }
            if (!ClientScene.IsLocal(conn)) return;
            Run(rpcs, MsgType.Rpc, writer, rpcName);
        }

        static void Run(Dictionary<int, Invoker> table, short expectedType, NetworkWriter writer, string name)
        {
            var reader = new NetworkReader(writer.ToArray());
            reader.ReadUInt16();
            short msgType = reader.ReadInt16();
            int hash = (int)reader.ReadPackedUInt32();
            NetworkInstanceId target = reader.ReadNetworkId();
            if (msgType != expectedType || !table.TryGetValue(hash, out Invoker invoker))
            {
                Debug.LogError("Found no receiver for incoming " + name + " [" + hash + "] (message type " + msgType + ")");
                return;
            }
            GameObject go = NetworkServer.FindLocalObject(target);
            if (go == null)
            {
                Debug.LogWarning("Did not find target for " + name + " message for " + target);
                return;
            }
            NetworkBehaviour behaviour = go.GetComponents<NetworkBehaviour>().FirstOrDefault(b => invoker.type.IsInstanceOfType(b));
            if (behaviour == null)
            {
                Debug.LogError("Found no behaviour of " + invoker.type.Name + " for " + name + " on " + go.name);
                return;
            }
            invoker.call(behaviour, reader);
        }
    }

    /// <summary>Visibility. forceHidden hides another client's object from the local client; once the server clears it, the object
    /// starts there during the next frame. Range is not checked: one process shows the rest to every client.</summary>
    public class NetworkProximityChecker : NetworkBehaviour
    {
        public enum CheckMethod { Physics3D, Physics2D }
        public int visRange = 10;
        public float visUpdateInterval = 1f;
        public CheckMethod checkMethod = CheckMethod.Physics3D;
        public bool forceHidden;

        void Update()
        {
            if (!forceHidden && !netId.IsEmpty() && ClientScene.ready) NetworkIdentity.Of(gameObject).StartOnClient();
        }
    }
}
