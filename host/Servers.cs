using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Servers;

namespace Host
{
    /// <summary>Starts the server stand-ins the run needs on 127.0.0.1, at the ports the login configuration (_liinfo) names, unless
    /// told they already run: the web API always, the SmartFox login and zone server with --online.</summary>
    public static class Servers
    {
        public static WebApiServer Web { get; private set; }
        public static SmartFoxServer SmartFox { get; private set; }

        public static void Start(Options options)
        {
            Stop();
            if (options.ServersRunning) return;
            using (JsonDocument info = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Bundles", "defaultdata", "_liinfo", "_liinfo.json"))))
            {
                JsonElement root = info.RootElement;
                string whoami = root.GetProperty("WebSetting").EnumerateArray().First(e => e.GetProperty("name").GetString() == "whoami").GetProperty("url").GetString();
                Web = WebApiServer.Start(new Uri(whoami).Port);
                if (options.Online) SmartFox = SmartFoxServer.Start(root.GetProperty("SFS2XServer")[0].GetProperty("port").GetInt32());
            }
        }

        public static void Stop()
        {
            Web?.Dispose(); Web = null;
            SmartFox?.Dispose(); SmartFox = null;
        }
    }
}
