using Barebones.MasterServer;
using PathologicalGames;
using UnityEngine;
using UnityEngine.Networking;

namespace Host
{
    /// <summary>
    /// The scene "GamePlatform" (build index 6): the PvP arena server. NetGameServer starts the UNet server on Msf.Args.AssignedPort
    /// and its UnetGameRoom registers the room with the master (Msf.Args.MasterIp/MasterPort; ConnectionToMaster holds the same
    /// address). Each player who joins gets a "LocalNet/NetPlayer"; SpawnArena pairs them and places each pair on an arena point
    /// ("LocalNet/Point", from the "ArenaPoint" pool) whose MSFGroup runs the match and whose RingDetector reports ring-outs;
    /// MSFServerManager sends the match phases to the clients. BattleSetup holds the two start positions (the arena's side of it
    /// returns in Start).
    /// </summary>
    public static class GamePlatformScene
    {
        public static void Build()
        {
            var master = new GameObject("ConnectionToMaster").AddComponent<ConnectionToMaster>();
            master.ServerIp = Msf.Args.MasterIp;
            master.ServerPort = Msf.Args.MasterPort;

            var server = new GameObject("NetGameServer");
            UnetGameRoom room = server.AddComponent<UnetGameRoom>();
            NetGameServer manager = server.AddComponent<NetGameServer>();
            manager.GameRoom = room;
            // Players are spawned when the room lets them in (NetGameServer.OnPlayerJoined), not on the client's request.
            manager.autoCreatePlayer = false;

            Pool("ArenaPoint");
            SpawnArena arena = new GameObject("SpawnArena").AddComponent<SpawnArena>();
            arena.pointPref = Resources.Load<Transform>("LocalNet/Point");

            var managerObject = new GameObject("MSFServerManager");
            managerObject.AddComponent<NetworkIdentity>();
            MSFServerManager msf = managerObject.AddComponent<MSFServerManager>();
            // The server has no fight screen, referee or stage of its own, and no local player.
            SceneWiring.LeaveEmpty(msf, "localPlayer", "uiNetFight", "gyoji", "taipei");

            BattleSetupWithPositions();
        }

        /// <summary>BattleSetup with its game controller, the two start positions facing each other, the battle managers the
        /// scene keeps switched off, and the main camera with its controller.</summary>
        internal static BattleSetup BattleSetupWithPositions()
        {
            var go = new GameObject("BattleSetup");
            BattleSetup setup = go.AddComponent<BattleSetup>();
            go.AddComponent<GameBattleController>();
            setup.playerPos = new[] { Position(go.transform, "PlayerPos_0", -1.5f, 90f), Position(go.transform, "PlayerPos_1", 1.5f, -90f) };
            setup.gameManagerAdv = Inactive<GameManagerAdv>(go.transform, "GameManagerAdv");
            setup.msfPVPBotManager = Inactive<MSFPVPBotManager>(go.transform, "MSFPVPBotManager");
            setup.localNetworkManager = new GameObject("LocalNetworkManager");
            setup.localNetworkManager.transform.SetParent(go.transform, false);
            setup.localNetworkManager.SetActive(false);

            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            setup.camController = camera.AddComponent<CameraController>();
            return setup;
        }

        static Transform Position(Transform parent, string name, float x, float yaw)
        {
            var t = new GameObject(name).transform;
            t.SetParent(parent, false);
            t.localPosition = new Vector3(x, 0f, 0f);
            t.localRotation = Quaternion.Euler(0f, yaw, 0f);
            return t;
        }

        static T Inactive<T>(Transform parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.SetActive(false);
            return go.AddComponent<T>();
        }

        internal static void Pool(string name)
        {
            new GameObject(name).AddComponent<SpawnPool>().poolName = name;
        }
    }
}
