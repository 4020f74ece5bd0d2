// Stand-in for the game's web API host (the pages WebSettings names: exUserVote, exSetUserVote,
// exAllLog, exWriteLog, whoami, tokenverify, privacy, event, friendshare), served over HTTP on
// 127.0.0.1 at /<name>. Votes and battle logs are kept in memory, and in a JSON file when a path is given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace Servers
{
    /// <summary>One exWriteLog call: the two politicians, the winner's id and the verify result.</summary>
    public class BattleLog
    {
        public int P1 { get; set; }
        public int P2 { get; set; }
        public int Winner { get; set; }
        public int Result { get; set; }
    }

    public sealed class WebApiServer : IDisposable
    {
        class Store
        {
            public Dictionary<string, int> Votes { get; set; } = new Dictionary<string, int>();
            public List<BattleLog> Logs { get; set; } = new List<BattleLog>();
        }

        readonly HttpListener listener;
        readonly Thread thread;
        readonly string dataPath;
        readonly object gate = new object();
        Store store = new Store();

        public int Port { get; }
        public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

        /// <summary>Port 0 picks a free port. dataPath, if set, is a JSON file loaded now and rewritten on each change.</summary>
        public static WebApiServer Start(int port, string dataPath = null)
        {
            return new WebApiServer(port, dataPath);
        }

        WebApiServer(int port, string dataPath)
        {
            this.dataPath = dataPath;
            if (dataPath != null && File.Exists(dataPath))
                store = JsonSerializer.Deserialize<Store>(File.ReadAllText(dataPath)) ?? new Store();
            for (int attempt = 0; ; attempt++)
            {
                int p = port != 0 ? port : FreePort();
                var l = new HttpListener();
                l.Prefixes.Add("http://127.0.0.1:" + p + "/");
                try
                {
                    l.Start();
                    listener = l;
                    Port = p;
                    break;
                }
                catch (HttpListenerException)
                {
                    l.Close();
                    if (port != 0 || attempt >= 10) throw;
                }
            }
            thread = new Thread(Serve) { IsBackground = true, Name = "WebApiServer" };
            thread.Start();
        }

        static int FreePort()
        {
            var t = new TcpListener(IPAddress.Loopback, 0);
            t.Start();
            int p = ((IPEndPoint)t.LocalEndpoint).Port;
            t.Stop();
            return p;
        }

        /// <summary>A copy of the stored votes, user id → candidate id.</summary>
        public Dictionary<string, int> Votes
        {
            get { lock (gate) return new Dictionary<string, int>(store.Votes); }
        }

        /// <summary>A copy of the stored battle logs, oldest first.</summary>
        public List<BattleLog> Logs
        {
            get { lock (gate) return new List<BattleLog>(store.Logs); }
        }

        public void Clear()
        {
            lock (gate)
            {
                store = new Store();
                Save();
            }
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(ctx));
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            var q = ctx.Request.QueryString;
            string name = ctx.Request.Url.AbsolutePath.Trim('/');
            int status = 200;
            string type = "text/plain";
            string body;
            try
            {
                switch (name)
                {
                    case "exUserVote":
                        lock (gate)
                        {
                            int vote;
                            store.Votes.TryGetValue(q["User"] ?? "", out vote);
                            body = vote.ToString();
                        }
                        break;
                    case "exSetUserVote":
                        lock (gate)
                        {
                            store.Votes[q["User"] ?? ""] = int.Parse(q["Vote"]);
                            Save();
                        }
                        body = "ok";
                        break;
                    case "exWriteLog":
                        lock (gate)
                        {
                            store.Logs.Add(new BattleLog { P1 = int.Parse(q["p1"]), P2 = int.Parse(q["p2"]), Winner = int.Parse(q["w"]), Result = int.Parse(q["r"]) });
                            Save();
                        }
                        body = "ok";
                        break;
                    case "exAllLog":
                        type = "application/json";
                        body = AllLog();
                        break;
                    case "whoami":
                        body = ctx.Request.RemoteEndPoint.Address.ToString();
                        break;
                    case "tokenverify":
                        body = q["token"] ?? "";
                        break;
                    case "privacy":
                    case "event":
                    case "friendshare":
                        type = "text/html";
                        body = "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + name + "</title></head><body><h1>" + name + "</h1></body></html>";
                        break;
                    default:
                        status = 404;
                        body = "not found";
                        break;
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentNullException || e is OverflowException)
            {
                status = 400;
                body = "bad request";
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = type + "; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// vote: users per candidate (0 = no vote is left out). data: per (winner Id, loser TargetPlayer)
        /// the number of logs won; a log whose winner is neither player is left out.
        /// </summary>
        string AllLog()
        {
            lock (gate)
            {
                var vote = store.Votes.Values.Where(v => v != 0).GroupBy(v => v).OrderBy(g => g.Key)
                    .Select(g => new { Id = g.Key, VoteCount = g.Count() });
                var data = store.Logs.Where(l => l.Winner == l.P1 || l.Winner == l.P2)
                    .GroupBy(l => (Id: l.Winner, TargetPlayer: l.Winner == l.P1 ? l.P2 : l.P1))
                    .OrderBy(g => g.Key.Id).ThenBy(g => g.Key.TargetPlayer)
                    .Select(g => new { g.Key.Id, g.Key.TargetPlayer, WinCount = g.Count() });
                return JsonSerializer.Serialize(new { vote, data });
            }
        }

        void Save()
        {
            if (dataPath != null)
                File.WriteAllText(dataPath, JsonSerializer.Serialize(store));
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch (Exception) { }
        }
    }
}
