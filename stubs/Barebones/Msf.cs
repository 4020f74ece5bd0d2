// Stand-in for the master-server library's entry point (Barebones.MasterServer.Msf) and its client API, in the modified form the game
// was written against: Msf.Connection (the client's connection to the master), Msf.Client (Auth: guest login, LoggedIn, AccountInfo,
// LogOut; Matchmaker.FindGames; Rooms.GetAccess, which returns the game socket that joins the room once access is granted), Msf.Server
// (its own connection for game servers, and Profiles.FillProfileValues), Msf.Events (Fire, FireWithPromise, Subscribe), Msf.Args (the
// command line: -msfMasterIp, -msfMasterPort, -msfAssignedPort, -msfMachineIp, -msfGameBattleType, ...; defaults 127.0.0.1, 5000, 7777,
// 127.0.0.1) and Msf.Create.Logger; plus the packets (AccountInfoPacket, GameInfoPacket with SupportPlayers and GameBattleType,
// RoomAccessPacket), DialogBoxData and ConnectionToMaster. The client and server objects talk to a LocalMaster of this process
// (see Master.cs) through ClientSocket; a test may build a second player's client with new MsfClient(new ClientSocket()).
using System;
using System.Collections.Generic;
using Barebones.Logging;
using Barebones.Utils;
using Barebones.Networking;
using UnityEngine;

namespace Barebones.MasterServer
{
    public static class Msf
    {
        static Msf()
        {
            Reset();
            EngineLoop.Resetting += Reset;
        }

        static void Reset()
        {
            Connection = new ClientSocket();
            Client = new MsfClient(Connection);
            Server = new MsfServer(new ClientSocket());
            Events = new EventsChannel();
            Args = new MsfArgs();
        }

        public static ClientSocket Connection { get; private set; }
        public static MsfClient Client { get; private set; }
        public static MsfServer Server { get; private set; }
        public static EventsChannel Events { get; private set; }
        /// <summary>The command-line arguments; the host (or a test) may replace them.</summary>
        public static MsfArgs Args { get; set; }
        public static MsfCreate Create { get; } = new MsfCreate();

        public static class EventNames
        {
            public const string ShowLoading = "msf.showLoading";
            public const string ShowDialogBox = "msf.showDialogBox";
        }
    }

    public class MsfCreate
    {
        public BmLogger Logger(string name) => new BmLogger(name);
    }

    public class MsfArgs
    {
        readonly string[] args;

        public MsfArgs() : this(Environment.GetCommandLineArgs()) { }
        public MsfArgs(params string[] args) { this.args = args ?? new string[0]; }

        public string MasterIp => ExtractValue("-msfMasterIp", "127.0.0.1");
        public int MasterPort => ExtractValueInt("-msfMasterPort", 5000);
        public int AssignedPort => ExtractValueInt("-msfAssignedPort", 7777);
        public string MachineIp => ExtractValue("-msfMachineIp", "127.0.0.1");

        public bool IsProvided(string argName) => Array.IndexOf(args, argName) >= 0;

        public string ExtractValue(string argName, string defaultValue = null)
        {
            int i = Array.IndexOf(args, argName);
            return i >= 0 && i + 1 < args.Length ? args[i + 1] : defaultValue;
        }

        public int ExtractValueInt(string argName, int defaultValue = -1)
            => int.TryParse(ExtractValue(argName), out int value) ? value : defaultValue;
    }

    public class AccountInfoPacket
    {
        public string Username;
        public bool IsGuest;
    }

    public class GameInfoPacket
    {
        public int Id;
        public string Address;
        public int MaxPlayers;
        /// <summary>The places the room offers to players; the game joins only rooms with OnlinePlayers below it.</summary>
        public int SupportPlayers;
        public int OnlinePlayers;
        /// <summary>The kind of fight the room's arena runs (its -msfGameBattleType).</summary>
        public int GameBattleType;
        public bool IsPasswordProtected;
    }

    public class RoomAccessPacket
    {
        public int RoomId;
        public string RoomIp;
        public int RoomPort;
        public string Token;
    }

    public class DialogBoxData
    {
        public string Message;
        public static DialogBoxData CreateError(string error) => new DialogBoxData { Message = error };
    }

    /// <summary>Where the master server is, as set in the scene.</summary>
    public class ConnectionToMaster : MonoBehaviour
    {
        public string ServerIp = "127.0.0.1";
        public int ServerPort = 5000;
    }

    /// <summary>Named events between the game's parts (loading indicators, dialog boxes): every subscriber of the name gets them.</summary>
    public class EventsChannel
    {
        public delegate void EventHandler(object arg1, object arg2);

        public class Promise
        {
            public bool IsFinished { get; private set; }
            public event Action Finished;
            public void Finish()
            {
                if (IsFinished) return;
                IsFinished = true;
                Finished?.Invoke();
            }
        }

        readonly Dictionary<string, List<EventHandler>> subscribers = new Dictionary<string, List<EventHandler>>();

        public void Subscribe(string eventName, EventHandler handler)
        {
            if (!subscribers.TryGetValue(eventName, out List<EventHandler> list)) subscribers[eventName] = list = new List<EventHandler>();
            list.Add(handler);
        }

        public bool Fire(string eventName, object arg1 = null, object arg2 = null)
        {
            if (!subscribers.TryGetValue(eventName, out List<EventHandler> list) || list.Count == 0) return false;
            foreach (EventHandler h in list.ToArray()) h(arg1, arg2);
            return true;
        }

        /// <summary>Fires the event with a promise as its first argument; the caller finishes the promise when the work is done.</summary>
        public Promise FireWithPromise(string eventName, object arg = null)
        {
            var promise = new Promise();
            Fire(eventName, promise, arg);
            return promise;
        }
    }

    public class MsfClient
    {
        public MsfClient(ClientSocket connection)
        {
            Connection = connection;
            Auth = new MsfAuthClient(connection);
            Matchmaker = new MsfMatchmakerClient(connection);
            Rooms = new MsfRoomsClient(connection);
        }

        public ClientSocket Connection { get; }
        public MsfAuthClient Auth { get; }
        public MsfMatchmakerClient Matchmaker { get; }
        public MsfRoomsClient Rooms { get; }
    }

    public class MsfAuthClient
    {
        public delegate void LoginCallback(AccountInfoPacket accountInfo, string error);

        readonly ClientSocket connection;

        public MsfAuthClient(ClientSocket connection)
        {
            this.connection = connection;
            connection.Disconnected += () => { IsLoggedIn = false; AccountInfo = null; };
        }

        public event Action LoggedIn;
        public event Action LoggedOut;
        public bool IsLoggedIn { get; private set; }
        public bool IsNowLoggingIn { get; private set; }
        public AccountInfoPacket AccountInfo { get; private set; }

        public void LogInAsGuest(LoginCallback callback)
        {
            if (!connection.IsConnected) { callback(null, "Not connected to server"); return; }
            if (IsLoggedIn) { callback(null, "Already logged in"); return; }
            if (IsNowLoggingIn) { callback(null, "Login is already in progress"); return; }
            IsNowLoggingIn = true;
            connection.SendMessage(MsfOpCodes.LogIn, (status, response) =>
            {
                IsNowLoggingIn = false;
                if (status != ResponseStatus.Success)
                {
                    callback(null, response.AsString() ?? "Unknown error while logging in");
                    return;
                }
                AccountInfo = (AccountInfoPacket)((IncommingMessage)response).Data;
                IsLoggedIn = true;
                callback(AccountInfo, null);
                LoggedIn?.Invoke();
            });
        }

        public void LogOut()
        {
            if (!IsLoggedIn) return;
            connection.SendMessage(MsfOpCodes.LogOut, null);
            IsLoggedIn = false;
            AccountInfo = null;
            LoggedOut?.Invoke();
        }
    }

    public class MsfMatchmakerClient
    {
        public delegate void FindGamesCallback(List<GameInfoPacket> games);

        readonly ClientSocket connection;
        public MsfMatchmakerClient(ClientSocket connection) { this.connection = connection; }

        /// <summary>Lists the public rooms the master keeps; not connected or refused: an empty list.</summary>
        public void FindGames(FindGamesCallback callback)
        {
            if (!connection.IsConnected)
            {
                Logs.Error("Tried to find games, but not connected to the master server");
                callback(new List<GameInfoPacket>());
                return;
            }
            connection.SendMessage(MsfOpCodes.FindGames, (status, response) =>
            {
                if (status != ResponseStatus.Success)
                {
                    Logs.Error(response.AsString());
                    callback(new List<GameInfoPacket>());
                    return;
                }
                callback((List<GameInfoPacket>)((IncommingMessage)response).Data);
            });
        }
    }

    public class MsfRoomsClient
    {
        public delegate void RoomAccessCallback(RoomAccessPacket access, string error);

        readonly ClientSocket connection;
        public MsfRoomsClient(ClientSocket connection) { this.connection = connection; }

        /// <summary>Asks the master for a place in the room. The returned game socket joins the room's game server once the access
        /// arrives (callback with the packet), and stays unconnected when it is refused (callback with null and the error).</summary>
        public IClientSocket GetAccess(int roomId, RoomAccessCallback callback)
        {
            var socket = new GameServerSocket(connection == Msf.Connection);
            if (!connection.IsConnected)
            {
                callback(null, "Not connected");
                return socket;
            }
            connection.SendMessage(MsfOpCodes.GetRoomAccess, roomId, (status, response) =>
            {
                if (status != ResponseStatus.Success)
                {
                    callback(null, response.AsString() ?? "Unknown error");
                    return;
                }
                var access = (RoomAccessPacket)((IncommingMessage)response).Data;
                socket.Join(access);
                callback(access, null);
            });
            return socket;
        }
    }

    public class MsfServer
    {
        public MsfServer(ClientSocket connection)
        {
            Connection = connection;
            Profiles = new MsfProfilesServer(connection);
        }

        /// <summary>The game servers' own connection to the master (a room registers through it).</summary>
        public ClientSocket Connection { get; }
        public MsfProfilesServer Profiles { get; }
    }
}
