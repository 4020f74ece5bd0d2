using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using UnityEngine;

/// <summary>A run of the game from the host's start (build index 0, or the skill test scene, and the scene builders), with its own save folder; disposing it
/// stops the server stand-ins.</summary>
public sealed class HostRun : IDisposable
{
    public readonly Host.Commands Commands;
    public readonly StringWriter Output = new StringWriter();

    readonly string dataPath = Path.Combine(Path.GetTempPath(), "sumo-test-" + Guid.NewGuid().ToString("N"));
    readonly Host.Options options;

    public HostRun(bool online = false, Action beforeStart = null, bool skillTest = false, bool arena = false, bool newAccount = false)
    {
        options = new Host.Options { Online = online, SkillTest = skillTest, Arena = arena, NewAccount = newAccount, DataPath = dataPath };
        NewProcess();
        Host.Program.Start(options);
        beforeStart?.Invoke();
        Commands = new Host.Commands(Output);
        Commands.Settle();
    }

    /// <summary>Quits and starts the game again on the same save folder, as the next launch on the same device.</summary>
    public void Relaunch()
    {
        Host.Program.Stop();
        NewProcess();
        Host.Program.Start(options);
        Commands.Settle();
    }

    /// <summary>The state a new process starts with, which earlier tests in this one changed: the language before the saved setting
    /// is read, no login server listed yet, the random numbers from their start, and the accelerometer not yet calibrated.</summary>
    public static void NewProcess()
    {
        UnityEngine.Random.InitState(1);
        typeof(GameBattleController).GetField("calibrationQuaternion", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Quaternion.identity);
        Localization.ins().LanguageSetting = "zho";
        typeof(LoginServerManager).GetField("pIns", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>Runs command lines as typed on the host's standard input.</summary>
    public void Run(params string[] lines) { foreach (string l in lines) Commands.Run(l); }

    /// <summary>A GET to the web API stand-in, as another device would send it.</summary>
    public static string Web(string pathAndQuery)
    {
        using (var http = new HttpClient())
            return http.GetStringAsync(Host.Servers.Web.BaseUrl + pathAndQuery).Result;
    }

    public void Dispose()
    {
        Host.Program.Stop();
        ProtocolManager.USE_SFS_SYSTEM = false;
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}
