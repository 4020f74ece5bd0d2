using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Barebones.MasterServer;
using Servers;

namespace Host
{
    /// <summary>Starts the server stand-ins the run needs on 127.0.0.1, at the ports the login configuration (_liinfo) names, unless
    /// told they already run: the web API always, the SmartFox login and zone server with --online. With --arena, the PvP master
    /// (in this process, so always) at the PVPServer address, and the arena's launch arguments (Msf.Args) pointing at it.</summary>
    public static class Servers
    {
        public static WebApiServer Web { get; private set; }
        public static SmartFoxServer SmartFox { get; private set; }
        public static LocalMaster Master { get; private set; }
        /// <summary>The PvP master's address (_liinfo PVPServer), which the scenes' ConnectionToMaster hold.</summary>
        public static string PvpMasterIp { get; private set; } = "127.0.0.1";
        public static int PvpMasterPort { get; private set; }

        /// <summary>The arena server's UNet port.</summary>
        public const int ArenaPort = 7777;

        public static void Start(Options options)
        {
            Stop();
            using (JsonDocument info = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Bundles", "defaultdata", "_liinfo", "_liinfo.json"))))
            {
                JsonElement root = info.RootElement;
                JsonElement pvp = root.GetProperty("PVPServer")[0];
                PvpMasterIp = pvp.GetProperty("ip").GetString();
                PvpMasterPort = pvp.GetProperty("port").GetInt32();
                if (options.Arena)
                {
                    Master = LocalMaster.Start(PvpMasterIp, PvpMasterPort);
                    Msf.Args = new MsfArgs("-msfMasterIp", PvpMasterIp, "-msfMasterPort", PvpMasterPort.ToString(), "-msfAssignedPort", ArenaPort.ToString(),
                        "-msfGameBattleType", options.ArenaBattleType.ToString());
                }
                if (options.ServersRunning) return;
                string whoami = root.GetProperty("WebSetting").EnumerateArray().First(e => e.GetProperty("name").GetString() == "whoami").GetProperty("url").GetString();
                Web = WhenFree(() => WebApiServer.Start(new Uri(whoami).Port));
                int sfsPort = root.GetProperty("SFS2XServer")[0].GetProperty("port").GetInt32();
                if (options.Online) SmartFox = WhenFree(() => SmartFoxServer.Start(sfsPort));
                if (options.Online && options.NewAccount) SmartFox.NewAccountsHaveRole = false;
            }
        }

        /// <summary>Starts a server at its port, waiting while another run on this machine still holds the port.</summary>
        static T WhenFree<T>(Func<T> start)
        {
            DateTime giveUp = DateTime.UtcNow.AddMinutes(2);
            while (true)
            {
                try { return start(); }
                catch (Exception e) when ((e is System.Net.HttpListenerException || e is System.Net.Sockets.SocketException) && DateTime.UtcNow < giveUp)
                {
                    System.Threading.Thread.Sleep(250);
                }
            }
        }

        public static void Stop()
        {
            Master?.Stop(); Master = null;
            Web?.Dispose(); Web = null;
            SmartFox?.Dispose(); SmartFox = null;
        }
    }
}
