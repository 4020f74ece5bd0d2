using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>The start: plays the engine's part. Loads build index 0, runs the frames, and reads commands from standard input, one a
    /// line, which stand in for the touch screen (see Commands).</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = Options.Parse(args);
            Start(options);
            var commands = new Commands(Console.Out);
            commands.Settle();
            string line;
            while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (!commands.Run(line)) break;
            }
            Stop();
            return 0;
        }

        public static void Start(Options options)
        {
            EngineLoop.Reset();
            string baseDir = AppContext.BaseDirectory;
            AssetRegistry.ResourcesFolder = Path.Combine(baseDir, "Resources");
            AssetRegistry.BundlesFolder = Path.Combine(baseDir, "Bundles");
            Application.persistentDataPath = options.DataPath;
            Application.temporaryCachePath = Path.Combine(options.DataPath, "cache");
            Directory.CreateDirectory(options.DataPath);
            ProtocolManager.USE_SFS_SYSTEM = options.Online;
            Weaver.Apply();
            Servers.Start(options);
            BuildList.Register();
            SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[host] scene " + scene.buildIndex + " \"" + scene.name + "\" loaded");
            if (options.Arena)
            {
                // The arena server and the player's game share this process: the arena scene is loaded first, as its own
                // process would run it, and its server objects are kept while the player's game boots and changes scenes. Its
                // view (BattleSetup with the start positions, the camera) is the player's scene's own; in one process a
                // networked scene object exists once, so the player's PvP scene uses the arena's (see ClientPlatformScene).
                SceneManager.LoadScene(BuildSettings.IndexOf("GamePlatform"));
                EngineLoop.Step();
                foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
                    if (root.GetComponent<BattleSetup>() == null && root.GetComponent<Camera>() == null) UnityEngine.Object.DontDestroyOnLoad(root);
            }
            SceneManager.LoadScene(options.SkillTest ? BuildSettings.IndexOf("SkillTest") : 0);
            EngineLoop.Step();
        }

        public static void Stop()
        {
            Servers.Stop();
        }
    }

    public sealed class Options
    {
        public bool Online, Arena, SkillTest, ServersRunning, NewAccount;
        /// <summary>The arena's game type (its launch argument -msfGameBattleType): 0 the PvP arena, 1 the ranked competition's.</summary>
        public int ArenaBattleType;
        public string DataPath = Path.Combine(Path.GetTempPath(), "sumo-host");

        public static Options Parse(string[] args)
        {
            var o = new Options();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--online": o.Online = true; break;
                    case "--arena": o.Arena = true; break;
                    case "--arena-pvt": o.Arena = true; o.ArenaBattleType = 1; break;
                    case "--skilltest": o.SkillTest = true; break;
                    case "--servers-running": o.ServersRunning = true; break;
                    case "--new-account": o.NewAccount = true; break;
                    case "--data": o.DataPath = args[++i]; break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); break;
                }
            }
            return o;
        }
    }
}
