// Stand-in for the game's SmartFox servers: the login zone and the game zone on one TCP port of 127.0.0.1,
// speaking the framing of the Sfs2X client stand-in (stubs/Sfs2X/Core/SFSPacket.cs).
// Login zone: a LoginRequest is answered with LOGIN and the extension response "gzl2c" {r, d{u, i, p, z, k}}
// pointing at this server's game zone. Game zone: a LoginRequest whose params carry the certify key {p: k}
// is answered with LOGIN (a wrong key with LOGIN_ERROR); each extension command is answered with {r, d}
// from the reply file sfs_replies.json, completed by the command's code in SmartFoxZone.cs.
// For tests and the host: SetReply overrides one command's reply, SetLoginError makes logins fail, ZoneFull
// makes the login zone answer CAN_NOT_FIND_EMPTY_ZONE, Requests records what clients sent, Push sends
// server messages (ssbz2c, udqz2c, ...) on demand (a pushed udqz2c {t, p} becomes the accounts' daily progress).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Util;

namespace Servers
{
    /// <summary>One message a client sent: a login (Command "login") or an extension command.</summary>
    public sealed class SfsRecord
    {
        public string Zone;
        public string User;
        public string Command;
        public string Password;
        public ISFSObject Params;

        public override string ToString()
        {
            return Zone + "/" + User + " " + Command + " " + (Params == null ? "{}" : Params.GetDump());
        }
    }

    public sealed partial class SmartFoxServer : IDisposable
    {
        public const string ReplyFileName = "sfs_replies.json";

        private readonly TcpListener listener;
        private readonly object state = new object();
        private readonly List<Session> sessions = new List<Session>();
        private readonly List<SfsRecord> records = new List<SfsRecord>();
        private readonly Dictionary<string, KeyValuePair<int, ISFSObject>> overrides = new Dictionary<string, KeyValuePair<int, ISFSObject>>();
        private readonly Dictionary<string, KeyValuePair<short, string>> loginErrors = new Dictionary<string, KeyValuePair<short, string>>();
        private readonly Dictionary<string, string> certifyKeys = new Dictionary<string, string>();
        private readonly SfsData data;
        private volatile bool stopped;

        private sealed class Session
        {
            public TcpClient Client;
            public NetworkStream Stream;
            public readonly object SendLock = new object();
            public string Zone;
            public string User;
            public SfsAccount Account;
        }

        private SmartFoxServer(int port, string replyFile)
        {
            data = new SfsData(File.ReadAllText(replyFile ?? FindReplyFile()));
            JsonElement zones = data.Root.GetProperty("zones");
            LoginZone = zones.GetProperty("login").GetString();
            GameZone = zones.GetProperty("game").GetString();
            NewAccountsHaveRole = data.Root.GetProperty("new_accounts_have_role").GetBoolean();
            InitZone();
            // Listens on the loopback address only, so only clients on this machine can connect;
            // SmartFoxServer 2X instead binds the addresses and ports set in its own
            // configuration.
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "SmartFoxServer accept" }.Start();
        }

        /// <summary>Starts the server on 127.0.0.1 (port 0 picks a free port), reading the given reply file or sfs_replies.json.</summary>
        public static SmartFoxServer Start(int port, string replyFile = null)
        {
            return new SmartFoxServer(port, replyFile);
        }

        public int Port { get; private set; }
        public string LoginZone { get; set; }
        public string GameZone { get; set; }
        /// <summary>Whether an account seen for the first time already has a character (else level 0: the create-role path).</summary>
        public bool NewAccountsHaveRole { get; set; }
        /// <summary>When set, the login zone answers gzl2c with CAN_NOT_FIND_EMPTY_ZONE.</summary>
        public bool ZoneFull { get; set; }
        /// <summary>Prints every request and reply to standard output.</summary>
        public bool Trace { get; set; }

        /// <summary>Every login and extension request received so far, in order.</summary>
        public SfsRecord[] Requests
        {
            get { lock (state) return records.ToArray(); }
        }

        public SfsRecord[] RequestsOf(string command)
        {
            return Requests.Where(r => r.Command == command).ToArray();
        }

        /// <summary>From now on, the command (request name, or "gzl2c" for the login zone) is answered with r and d as given.</summary>
        public void SetReply(string command, int r, ISFSObject d)
        {
            lock (state) overrides[command] = new KeyValuePair<int, ISFSObject>(r, d ?? SFSObject.NewInstance());
        }

        /// <summary>As SetReply, with d written as typed JSON like the reply file.</summary>
        public void SetReply(string command, int r, string typedJson)
        {
            ISFSObject d;
            using (JsonDocument doc = JsonDocument.Parse(typedJson ?? "{}")) d = data.Obj(doc.RootElement);
            SetReply(command, r, d);
        }

        public void ClearReply(string command)
        {
            lock (state) overrides.Remove(command);
        }

        /// <summary>Logins of this user (in either zone) fail with LOGIN_ERROR errorCode = code.</summary>
        public void SetLoginError(string user, short code, string message = null)
        {
            lock (state) loginErrors[user] = new KeyValuePair<short, string>(code, message ?? "login error " + code);
        }

        public void ClearLoginError(string user)
        {
            lock (state) loginErrors.Remove(user);
        }

        /// <summary>Sends a server message {r, d} (d null: the reply file's "pushes" entry) to the game-zone sessions of
        /// the account, or of everyone when account is null. Returns the number of sessions reached.</summary>
        public int Push(string command, ISFSObject d = null, string account = null, int r = 0)
        {
            Session[] targets;
            lock (state)
            {
                if (d == null)
                {
                    JsonElement pushes = data.Root.GetProperty("pushes");
                    JsonElement p;
                    if (!pushes.TryGetProperty(command, out p)) throw new ArgumentException("no push payload for " + command);
                    d = data.Obj(p);
                }
                targets = sessions.Where(s => s.Account != null && (account == null || s.Account.Name == account)).ToArray();
                // The server pushes the daily progress it keeps, so the accounts reached now hold it.
                if (command == "udqz2c") foreach (Session s in targets) s.Account.DailyProgress[d.GetInt("t")] = d.GetInt("p");
                // A new rank: its reward and its daily pay wait to be taken, and the change to be seen.
                if (command == "nrcz2c")
                    foreach (Session s in targets)
                    {
                        s.Account.PreviousRank = s.Account.Rank;
                        s.Account.Rank = d.GetInt("r");
                        s.Account.RankRewardWaiting = true;
                        s.Account.DailyPayTaken = false;
                    }
            }
            foreach (Session s in targets) SendExt(s, command, r, d);
            return targets.Length;
        }

        public void Dispose()
        {
            stopped = true;
            listener.Stop();
            Session[] all;
            lock (state) all = sessions.ToArray();
            foreach (Session s in all)
            {
                try { s.Client.Close(); } catch (Exception) { }
            }
        }

        private static string FindReplyFile()
        {
            string beside = Path.Combine(AppContext.BaseDirectory, ReplyFileName);
            if (File.Exists(beside)) return beside;
            for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string inTree = Path.Combine(dir.FullName, "stubs", "Servers", ReplyFileName);
                if (File.Exists(inTree)) return inTree;
            }
            throw new FileNotFoundException("reply file not found", ReplyFileName);
        }

        private void Accept()
        {
            while (!stopped)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                client.NoDelay = true;
                Session s = new Session { Client = client, Stream = client.GetStream() };
                lock (state) sessions.Add(s);
                new Thread(() => Serve(s)) { IsBackground = true, Name = "SmartFoxServer session" }.Start();
            }
        }

        private void Serve(Session s)
        {
            try
            {
                while (!stopped)
                {
                    ISFSObject m = SFSPacket.Read(s.Stream);
                    if (m == null) break;
                    try
                    {
                        if (m.GetUtfString("a") == "login") Login(s, m);
                        else if (m.GetUtfString("a") == "ext") Extension(s, m.GetUtfString("c"), m.GetSFSObject("p") ?? SFSObject.NewInstance());
                    }
                    finally
                    {
                        ISFSObject ack = SFSObject.NewInstance();
                        ack.PutUtfString("a", "ack");
                        ack.PutInt("n", m.ContainsKey("n") ? m.GetInt("n") : 0);
                        Send(s, ack);
                    }
                }
            }
            catch (Exception e)
            {
                if (!stopped && Trace) Console.WriteLine("[sfs] session ended: " + e.Message);
            }
            lock (state) sessions.Remove(s);
            try { s.Client.Close(); } catch (Exception) { }
        }

        private void Login(Session s, ISFSObject m)
        {
            string user = m.GetUtfString("u");
            string zone = m.GetUtfString("z");
            ISFSObject p = m.GetSFSObject("p") ?? SFSObject.NewInstance();
            KeyValuePair<short, string> error;
            bool failed;
            lock (state)
            {
                records.Add(new SfsRecord { Zone = zone, User = user, Command = "login", Password = m.GetUtfString("w"), Params = p });
                failed = loginErrors.TryGetValue(user, out error);
            }
            if (Trace) Console.WriteLine("[sfs] login " + user + " to " + zone + " " + p.GetDump());
            if (!failed && zone != LoginZone && zone != GameZone)
            {
                failed = true;
                error = new KeyValuePair<short, string>(1, "no zone " + zone);
            }
            if (!failed && zone == GameZone)
            {
                string key;
                lock (state) certifyKeys.TryGetValue(user, out key);
                if (key == null || key != p.GetUtfString("p"))
                {
                    failed = true;
                    error = new KeyValuePair<short, string>(3, "certify key mismatch");
                }
            }
            if (failed)
            {
                ISFSObject e = SFSObject.NewInstance();
                e.PutUtfString("a", "loginError");
                e.PutShort("c", error.Key);
                e.PutUtfString("m", error.Value);
                Send(s, e);
                return;
            }

            s.Zone = zone;
            s.User = user;
            ISFSObject ok = SFSObject.NewInstance();
            ok.PutUtfString("a", "login");
            ok.PutUtfString("u", user);
            ok.PutUtfString("z", zone);
            ok.PutSFSObject("p", SFSObject.NewInstance());
            if (zone == GameZone)
            {
                lock (state) s.Account = AccountFor(user);
                Send(s, ok);
                return;
            }
            Send(s, ok);
            SendZoneData(s, user);
        }

        /// <summary>The login zone's answer: where the game zone is, and the key to log in there.</summary>
        private void SendZoneData(Session s, string user)
        {
            int r;
            ISFSObject d;
            lock (state)
            {
                AccountFor(user);
                KeyValuePair<int, ISFSObject> o;
                if (overrides.TryGetValue("gzl2c", out o))
                {
                    r = o.Key;
                    d = o.Value;
                }
                else if (ZoneFull)
                {
                    r = Code("CAN_NOT_FIND_EMPTY_ZONE");
                    d = SFSObject.NewInstance();
                }
                else
                {
                    string key = Guid.NewGuid().ToString("N");
                    certifyKeys[user] = key;
                    r = Code("OK");
                    d = SFSObject.NewInstance();
                    d.PutUtfString("u", user);
                    d.PutUtfString("i", "127.0.0.1");
                    d.PutInt("p", Port);
                    d.PutUtfString("z", GameZone);
                    d.PutUtfString("k", key);
                }
            }
            SendExt(s, "gzl2c", r, d);
        }

        private void Extension(Session s, string cmd, ISFSObject p)
        {
            string reply;
            int r;
            ISFSObject d;
            lock (state)
            {
                records.Add(new SfsRecord { Zone = s.Zone, User = s.User, Command = cmd, Params = p });
                if (Trace) Console.WriteLine("[sfs] " + s.User + " " + cmd + " " + p.GetDump());
                if (s.Account == null)
                {
                    if (Trace) Console.WriteLine("[sfs] " + cmd + " ignored: not logged in to " + GameZone);
                    return;
                }
                JsonElement entry;
                bool known = data.Root.GetProperty("commands").TryGetProperty(cmd, out entry);
                reply = known && entry.GetProperty("reply").ValueKind == JsonValueKind.String ? entry.GetProperty("reply").GetString() : null;
                KeyValuePair<int, ISFSObject> o;
                if (overrides.TryGetValue(cmd, out o))
                {
                    r = o.Key;
                    d = o.Value;
                    reply = reply ?? cmd;
                }
                else
                {
                    if (reply == null)
                    {
                        if (Trace && !known) Console.WriteLine("[sfs] no reply for unknown command " + cmd);
                        return;
                    }
                    Call c = new Call { Account = s.Account, Params = p, Entry = entry, R = data.Result(entry.GetProperty("r")), D = data.Obj(entry.GetProperty("d")) };
                    Action<Call> code;
                    try
                    {
                        if (commands.TryGetValue(cmd, out code)) code(c);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("[sfs] " + cmd + " failed: " + e.Message);
                        c.R = Code("SYSTEM_ERROR");
                        c.D = SFSObject.NewInstance();
                    }
                    r = c.R;
                    d = c.D;
                }
                d = SFSObject.NewFromBinaryData(d.ToBinary());
            }
            SendExt(s, reply, r, d);
        }

        private void SendExt(Session s, string cmd, int r, ISFSObject d)
        {
            ISFSObject body = SFSObject.NewInstance();
            body.PutInt("r", r);
            body.PutSFSObject("d", d);
            ISFSObject m = SFSObject.NewInstance();
            m.PutUtfString("a", "ext");
            m.PutUtfString("c", cmd);
            m.PutSFSObject("p", body);
            if (Trace) Console.WriteLine("[sfs] -> " + cmd + " r=" + r + " " + d.GetDump());
            Send(s, m);
        }

        private void Send(Session s, ISFSObject m)
        {
            try
            {
                lock (s.SendLock) SFSPacket.Write(s.Stream, m);
            }
            catch (Exception e)
            {
                if (Trace) Console.WriteLine("[sfs] send failed: " + e.Message);
            }
        }

        private int Code(string name)
        {
            return data.Root.GetProperty("results").GetProperty(name).GetInt32();
        }
    }

    /// <summary>The reply file: ids, typed values (see its "_about"), result names.</summary>
    internal sealed class SfsData
    {
        public readonly JsonElement Root;

        public SfsData(string json)
        {
            Root = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }).RootElement;
        }

        /// <summary>"@name" becomes ids.name; anything else stays.</summary>
        public JsonElement Resolve(JsonElement v)
        {
            if (v.ValueKind == JsonValueKind.String && v.GetString().StartsWith("@"))
            {
                JsonElement id;
                if (!Root.GetProperty("ids").TryGetProperty(v.GetString().Substring(1), out id))
                    throw new KeyNotFoundException("reply file: no id " + v.GetString());
                return id;
            }
            return v;
        }

        /// <summary>The properties of an object, without the '_' comments.</summary>
        public IEnumerable<JsonProperty> Entries(JsonElement o)
        {
            return o.EnumerateObject().Where(p => !p.Name.StartsWith("_"));
        }

        /// <summary>A text that may be "@name" (as the keys of "chests" and "mall.prices").</summary>
        public string Id(string text)
        {
            return text.StartsWith("@") ? Str(Root.GetProperty("ids").GetProperty(text.Substring(1))) : text;
        }

        public string Str(JsonElement v)
        {
            v = Resolve(v);
            return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
        }

        public long Long(JsonElement v)
        {
            v = Resolve(v);
            if (v.ValueKind == JsonValueKind.String)
            {
                string s = v.GetString();
                return s.StartsWith("$now") ? Time(s) : long.Parse(s);
            }
            return v.GetInt64();
        }

        public int Int(JsonElement v) { return checked((int)Long(v)); }

        public int Num(JsonElement parent, string name, int otherwise = 0)
        {
            JsonElement v;
            return parent.TryGetProperty(name, out v) ? Int(v) : otherwise;
        }

        public string Text(JsonElement parent, string name)
        {
            JsonElement v;
            return parent.TryGetProperty(name, out v) && v.ValueKind != JsonValueKind.Null ? Str(v) : null;
        }

        public int Result(JsonElement r)
        {
            return r.ValueKind == JsonValueKind.String ? Root.GetProperty("results").GetProperty(r.GetString()).GetInt32() : r.GetInt32();
        }

        /// <summary>How far the server's clock is from the machine's (SmartFoxServer.Now).</summary>
        public static TimeSpan Shift;

        /// <summary>"$now", "$now+3d", "$now-1h", "$now+30m", "$now+10s": milliseconds since 1970 (UTC).</summary>
        public static long Time(string s)
        {
            long now = DateTimeOffset.UtcNow.Add(Shift).ToUnixTimeMilliseconds();
            if (s == "$now") return now;
            char unit = s[s.Length - 1];
            long n = long.Parse(s.Substring(5, s.Length - 6));
            long ms = unit == 'd' ? 86400000L : unit == 'h' ? 3600000L : unit == 'm' ? 60000L : unit == 's' ? 1000L : throw new FormatException(s);
            return s[4] == '-' ? now - n * ms : now + n * ms;
        }

        /// <summary>A typed JSON object as a new SFSObject; keys starting with '_' are comments.</summary>
        public SFSObject Obj(JsonElement o)
        {
            SFSObject result = new SFSObject();
            foreach (JsonProperty p in Resolve(o).EnumerateObject())
            {
                if (p.Name.StartsWith("_")) continue;
                int colon = p.Name.IndexOf(':');
                string key = colon < 0 ? p.Name : p.Name.Substring(0, colon);
                result.Put(key, Wrap(colon < 0 ? null : p.Name.Substring(colon + 1), p.Value));
            }
            return result;
        }

        private SFSDataWrapper Wrap(string type, JsonElement v)
        {
            v = Resolve(v);
            switch (type ?? Infer(v))
            {
                case "null": return new SFSDataWrapper(SFSDataType.NULL, null);
                case "bool": return new SFSDataWrapper(SFSDataType.BOOL, v.GetBoolean());
                case "byte": return new SFSDataWrapper(SFSDataType.BYTE, checked((byte)Long(v)));
                case "short": return new SFSDataWrapper(SFSDataType.SHORT, checked((short)Long(v)));
                case "int": return new SFSDataWrapper(SFSDataType.INT, Int(v));
                case "long": return new SFSDataWrapper(SFSDataType.LONG, Long(v));
                case "float": return new SFSDataWrapper(SFSDataType.FLOAT, (float)v.GetDouble());
                case "double": return new SFSDataWrapper(SFSDataType.DOUBLE, v.GetDouble());
                case "utf": return new SFSDataWrapper(SFSDataType.UTF_STRING, Str(v));
                case "bytes": return new SFSDataWrapper(SFSDataType.BYTE_ARRAY, new ByteArray(Encoding.UTF8.GetBytes(Str(v))));
                case "bool[]": return new SFSDataWrapper(SFSDataType.BOOL_ARRAY, Items(v).Select(x => x.GetBoolean()).ToArray());
                case "short[]": return new SFSDataWrapper(SFSDataType.SHORT_ARRAY, Items(v).Select(x => checked((short)Long(x))).ToArray());
                case "int[]": return new SFSDataWrapper(SFSDataType.INT_ARRAY, Items(v).Select(Int).ToArray());
                case "long[]": return new SFSDataWrapper(SFSDataType.LONG_ARRAY, Items(v).Select(Long).ToArray());
                case "float[]": return new SFSDataWrapper(SFSDataType.FLOAT_ARRAY, Items(v).Select(x => (float)x.GetDouble()).ToArray());
                case "double[]": return new SFSDataWrapper(SFSDataType.DOUBLE_ARRAY, Items(v).Select(x => x.GetDouble()).ToArray());
                case "utf[]": return new SFSDataWrapper(SFSDataType.UTF_STRING_ARRAY, Items(v).Select(Str).ToArray());
                case "obj": return new SFSDataWrapper(SFSDataType.SFS_OBJECT, Obj(v));
                case "objs":
                    {
                        SFSArray a = new SFSArray();
                        foreach (JsonElement x in Items(v)) a.AddSFSObject(Obj(x));
                        return new SFSDataWrapper(SFSDataType.SFS_ARRAY, a);
                    }
                case "arr":
                    {
                        SFSArray a = new SFSArray();
                        foreach (JsonElement x in Items(v))
                        {
                            JsonProperty one = x.ValueKind == JsonValueKind.Object ? x.EnumerateObject().SingleOrDefault() : default(JsonProperty);
                            a.Add(x.ValueKind == JsonValueKind.Object && x.EnumerateObject().Count() == 1 ? Wrap(one.Name, one.Value) : Wrap(null, x));
                        }
                        return new SFSDataWrapper(SFSDataType.SFS_ARRAY, a);
                    }
                default:
                    throw new FormatException("reply file: unknown type " + type);
            }
        }

        private IEnumerable<JsonElement> Items(JsonElement v)
        {
            return v.EnumerateArray().Select(Resolve);
        }

        private string Infer(JsonElement v)
        {
            switch (v.ValueKind)
            {
                case JsonValueKind.String: return "utf";
                case JsonValueKind.True:
                case JsonValueKind.False: return "bool";
                case JsonValueKind.Object: return "obj";
                case JsonValueKind.Null: return "null";
                case JsonValueKind.Number:
                    int i;
                    long l;
                    return v.TryGetInt32(out i) ? "int" : v.TryGetInt64(out l) ? "long" : "double";
                default:
                    List<string> kinds = Items(v).Select(Infer).Distinct().ToList();
                    if (kinds.Count == 1 && kinds[0] == "utf") return "utf[]";
                    if (kinds.Count == 1 && kinds[0] == "int") return "int[]";
                    if (kinds.Count == 1 && kinds[0] == "obj") return "objs";
                    return "arr";
            }
        }
    }
}
