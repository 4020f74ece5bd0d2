// Stand-in for the master server of the master-server library (Barebones.MasterServer: IServer, ServerModuleBehaviour, AuthModule),
// run in this process: LocalMaster.Start(ip, port) opens a master at that address (the registry that ClientSocket.Connect looks in;
// the host starts it, with the arena, at the PvP master address of the login configuration). It keeps its clients (peers), the
// modules (its AuthModule, plus every ServerModuleBehaviour in the scene when it starts, initialized after their dependencies), the
// handlers they set per op code, the rooms that game servers register, the access tokens it grants to players and the players'
// profile values. Guest logins get the names "Guest-1", "Guest-2", ... Requests come from ClientSocket.SendMessage and are handled
// during the frame after they were sent.
using System;
using System.Collections.Generic;
using System.Linq;
using Barebones.Networking;
using UnityEngine;
using UnityEngine.Networking;

namespace Barebones.MasterServer
{
    public interface IServer
    {
        T GetModule<T>() where T : class;
        void SetHandler(short opCode, IncommingMessageHandler handler);
    }

    public class ServerModuleBehaviour : MonoBehaviour
    {
        [NonSerialized] internal readonly List<Type> Dependencies = new List<Type>();

        protected void AddDependency<T>() { if (!Dependencies.Contains(typeof(T))) Dependencies.Add(typeof(T)); }

        public virtual void Initialize(IServer server) { }
    }

    public class LoggedInUser
    {
        public string Username;
        public bool IsGuest;
        public IPeer Peer;
    }

    /// <summary>Signs clients in (guests only) and keeps who is signed in; a client that disconnects is signed out.</summary>
    public class AuthModule : ServerModuleBehaviour
    {
        [NonSerialized] readonly Dictionary<int, LoggedInUser> users = new Dictionary<int, LoggedInUser>();
        [NonSerialized] int guests;

        public ICollection<LoggedInUser> LoggedInUsers => users.Values;

        internal LoggedInUser UserOf(IPeer peer) => peer != null && users.TryGetValue(peer.Id, out LoggedInUser u) ? u : null;
        internal void PeerLeft(IPeer peer) => users.Remove(peer.Id);

        public override void Initialize(IServer server)
        {
            server.SetHandler(MsfOpCodes.LogIn, msg =>
            {
                if (users.ContainsKey(msg.Peer.Id))
                {
                    msg.Respond("Already logged in", ResponseStatus.Failed);
                    return;
                }
                var user = new LoggedInUser { Username = "Guest-" + ++guests, IsGuest = true, Peer = msg.Peer };
                users[msg.Peer.Id] = user;
                msg.Respond(new AccountInfoPacket { Username = user.Username, IsGuest = true }, ResponseStatus.Success);
            });
            server.SetHandler(MsfOpCodes.LogOut, msg =>
            {
                users.Remove(msg.Peer.Id);
                msg.Respond(ResponseStatus.Success);
            });
        }
    }

    internal static class MsfOpCodes
    {
        public const short LogIn = 32000, LogOut = 32001, FindGames = 32002, GetRoomAccess = 32003, RegisterRoom = 32004,
            DestroyRoom = 32005, ValidateRoomAccess = 32006, PlayerLeftRoom = 32007, FillProfile = 32008, UpdateProfile = 32009;
    }

    /// <summary>What a game server tells the master when it registers its room.</summary>
    internal sealed class RoomOptions
    {
        public string RoomIp;
        public int RoomPort, MaxPlayers, SupportPlayers, GameBattleType;
        public bool IsPublic;
    }

    internal sealed class RoomAccessCheck
    {
        public int RoomId;
        public string Token;
        public int PeerId;
    }

    internal sealed class ProfileValue
    {
        public string Username;
        public short Key;
        public string Value;
    }

    public sealed class LocalMaster : IServer
    {
        sealed class Peer : IPeer
        {
            public int Id { get; set; }
            public bool IsConnected { get; set; }
            public ClientSocket Socket;
        }

        sealed class Room
        {
            public int Id;
            public IPeer Owner;
            public RoomOptions Options;
            public readonly Dictionary<string, LoggedInUser> Tokens = new Dictionary<string, LoggedInUser>();
            public readonly HashSet<int> Players = new HashSet<int>();
        }

        static readonly Dictionary<string, LocalMaster> masters = new Dictionary<string, LocalMaster>();
        static LocalMaster() { EngineLoop.Resetting += () => masters.Clear(); }

        readonly Dictionary<short, IncommingMessageHandler> handlers = new Dictionary<short, IncommingMessageHandler>();
        readonly List<ServerModuleBehaviour> modules = new List<ServerModuleBehaviour>();
        readonly Dictionary<int, Peer> peers = new Dictionary<int, Peer>();
        readonly Dictionary<int, Room> rooms = new Dictionary<int, Room>();
        readonly Dictionary<string, Dictionary<short, string>> profiles = new Dictionary<string, Dictionary<short, string>>();
        GameObject holder;
        int nextPeerId = 1, nextRoomId = 1;

        public string Ip { get; }
        public int Port { get; }
        public bool IsRunning => masters.TryGetValue(Key(Ip, Port), out LocalMaster m) && m == this;

        LocalMaster(string ip, int port) { Ip = ip; Port = port; }

        static string Key(string ip, int port) => (ip == "localhost" ? "127.0.0.1" : ip) + ":" + port;

        public static LocalMaster At(string ip, int port) => masters.TryGetValue(Key(ip, port), out LocalMaster m) ? m : null;

        /// <summary>Opens a master at the address: its AuthModule and the scene's modules are initialized, its handlers set.</summary>
        public static LocalMaster Start(string ip, int port)
        {
            if (At(ip, port) != null) throw new InvalidOperationException("A master server already runs at " + Key(ip, port));
            var m = new LocalMaster(ip, port);
            masters[Key(ip, port)] = m;
            m.holder = new GameObject("[master " + Key(ip, port) + "]") { hideFlags = HideFlags.HideAndDontSave };
            UnityEngine.Object.DontDestroyOnLoad(m.holder);
            m.modules.AddRange(UnityEngine.Object.FindObjectsOfType<ServerModuleBehaviour>());
            if (!m.modules.OfType<AuthModule>().Any()) m.modules.Add(m.holder.AddComponent<AuthModule>());
            m.SetHandler(MsfOpCodes.FindGames, m.FindGames);
            m.SetHandler(MsfOpCodes.GetRoomAccess, m.GetRoomAccess);
            m.SetHandler(MsfOpCodes.RegisterRoom, m.RegisterRoom);
            m.SetHandler(MsfOpCodes.DestroyRoom, m.DestroyRoom);
            m.SetHandler(MsfOpCodes.ValidateRoomAccess, m.ValidateRoomAccess);
            m.SetHandler(MsfOpCodes.PlayerLeftRoom, m.PlayerLeftRoom);
            m.SetHandler(MsfOpCodes.FillProfile, m.FillProfile);
            m.SetHandler(MsfOpCodes.UpdateProfile, m.UpdateProfile);
            m.InitializeModules();
            Debug.Log("Master server started at " + Key(ip, port));
            return m;
        }

        void InitializeModules()
        {
            var done = new List<ServerModuleBehaviour>();
            bool progress = true;
            while (progress)
            {
                progress = false;
                foreach (ServerModuleBehaviour module in modules.Except(done).ToList())
                {
                    if (!module.Dependencies.All(d => done.Any(x => d.IsInstanceOfType(x)))) continue;
                    module.Initialize(this);
                    done.Add(module);
                    progress = true;
                }
            }
            foreach (ServerModuleBehaviour module in modules.Except(done))
                Debug.LogError("Master server: module " + module.GetType().Name + " lacks a dependency (" + string.Join(", ", module.Dependencies.Select(d => d.Name)) + ")");
        }

        /// <summary>Closes the master: its clients are disconnected during the next frame and its rooms are gone.</summary>
        public void Stop()
        {
            if (!IsRunning) return;
            masters.Remove(Key(Ip, Port));
            foreach (Peer p in peers.Values.ToList())
            {
                p.IsConnected = false;
                ClientSocket socket = p.Socket;
                FrameRunner.Post(socket.Dropped);
            }
            peers.Clear();
            rooms.Clear();
            if (holder != null) UnityEngine.Object.Destroy(holder);
        }

        public T GetModule<T>() where T : class => modules.OfType<T>().FirstOrDefault();
        public void SetHandler(short opCode, IncommingMessageHandler handler) { handlers[opCode] = handler; }

        internal IPeer Accept(ClientSocket socket)
        {
            var p = new Peer { Id = nextPeerId++, IsConnected = true, Socket = socket };
            peers[p.Id] = p;
            return p;
        }

        internal void Drop(IPeer peer)
        {
            if (peer == null || !peers.Remove(peer.Id)) return;
            ((Peer)peer).IsConnected = false;
            GetModule<AuthModule>()?.PeerLeft(peer);
            foreach (Room r in rooms.Values.Where(r => r.Owner == peer).ToList()) rooms.Remove(r.Id);
        }

        internal void Receive(IPeer from, short opCode, object data, ResponseCallback callback)
        {
            if (from == null || !from.IsConnected || !peers.ContainsKey(from.Id))
            {
                callback?.Invoke(ResponseStatus.NotConnected, new IncommingMessage(opCode, from, "Not connected", ResponseStatus.NotConnected, null));
                return;
            }
            var msg = new IncommingMessage(opCode, from, data, ResponseStatus.Default, callback);
            if (handlers.TryGetValue(opCode, out IncommingMessageHandler handler)) handler(msg);
            else msg.Respond("No handler for op code " + opCode, ResponseStatus.NotHandled);
        }

        /// <summary>
        /// IsPasswordProtected is always false here because RoomOptions carries no password, unlike
        /// the library, whose room options take a password and mark the room as protected when one
        /// is set.
        /// </summary>
        GameInfoPacket Describe(Room r) => new GameInfoPacket
        {
            Id = r.Id,
            Address = r.Options.RoomIp + ":" + r.Options.RoomPort,
            MaxPlayers = r.Options.MaxPlayers,
            SupportPlayers = r.Options.SupportPlayers,
            OnlinePlayers = r.Players.Count,
            GameBattleType = r.Options.GameBattleType,
            IsPasswordProtected = false
        };

        void FindGames(IIncommingMessage msg)
        {
            msg.Respond(rooms.Values.Where(r => r.Options.IsPublic).Select(Describe).ToList(), ResponseStatus.Success);
        }

        void RegisterRoom(IIncommingMessage msg)
        {
            var room = new Room { Id = nextRoomId++, Owner = msg.Peer, Options = (RoomOptions)((IncommingMessage)msg).Data };
            rooms[room.Id] = room;
            msg.Respond(room.Id, ResponseStatus.Success);
        }

        void DestroyRoom(IIncommingMessage msg)
        {
            int id = msg.AsInt();
            if (rooms.TryGetValue(id, out Room r) && r.Owner == msg.Peer) rooms.Remove(id);
            msg.Respond(ResponseStatus.Success);
        }

        /// <summary>A signed-in player gets a one-use token for a room that has a free place (tokens not yet used count as taken).</summary>
        void GetRoomAccess(IIncommingMessage msg)
        {
            LoggedInUser user = GetModule<AuthModule>()?.UserOf(msg.Peer);
            if (user == null) { msg.Respond("Unauthorized", ResponseStatus.Unauthorized); return; }
            if (!rooms.TryGetValue(msg.AsInt(), out Room r)) { msg.Respond("Room does not exist", ResponseStatus.Failed); return; }
            if (r.Players.Count + r.Tokens.Count >= r.Options.MaxPlayers) { msg.Respond("Room is full", ResponseStatus.Failed); return; }
            string token = Guid.NewGuid().ToString("N");
            // A token in this stub never expires. It leaves the room only when ValidateRoomAccess
            // uses it, or when the room itself is removed, so it holds a place until then. The
            // library's rooms instead drop accesses that are not confirmed within a timeout.
            r.Tokens[token] = user;
            msg.Respond(new RoomAccessPacket { RoomId = r.Id, RoomIp = r.Options.RoomIp, RoomPort = r.Options.RoomPort, Token = token }, ResponseStatus.Success);
        }

        void ValidateRoomAccess(IIncommingMessage msg)
        {
            var check = (RoomAccessCheck)((IncommingMessage)msg).Data;
            if (!rooms.TryGetValue(check.RoomId, out Room r) || r.Owner != msg.Peer || !r.Tokens.TryGetValue(check.Token ?? "", out LoggedInUser user))
            {
                msg.Respond("Invalid access token", ResponseStatus.Unauthorized);
                return;
            }
            r.Tokens.Remove(check.Token);
            r.Players.Add(user.Peer.Id);
            msg.Respond(new LoggedInUser { Username = user.Username, IsGuest = user.IsGuest, Peer = user.Peer }, ResponseStatus.Success);
        }

        void PlayerLeftRoom(IIncommingMessage msg)
        {
            var check = (RoomAccessCheck)((IncommingMessage)msg).Data;
            if (rooms.TryGetValue(check.RoomId, out Room r) && r.Owner == msg.Peer) r.Players.Remove(check.PeerId);
            msg.Respond(ResponseStatus.Success);
        }

        void FillProfile(IIncommingMessage msg)
        {
            string user = msg.AsString() ?? "";
            msg.Respond(profiles.TryGetValue(user, out var values) ? new Dictionary<short, string>(values) : new Dictionary<short, string>(), ResponseStatus.Success);
        }

        void UpdateProfile(IIncommingMessage msg)
        {
            var v = (ProfileValue)((IncommingMessage)msg).Data;
            if (!profiles.TryGetValue(v.Username, out var values)) profiles[v.Username] = values = new Dictionary<short, string>();
            values[v.Key] = v.Value;
            msg.Respond(ResponseStatus.Success);
        }
    }
}
