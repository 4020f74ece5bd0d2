/*
 * A UNET NetworkManager used by both the game server and its clients. Awake takes the listen port
 * from the launch arguments, finds the UnetGameRoom and subscribes to its join and leave events.
 * In the scene named GamePlatform, it starts the server after two seconds. When a player joins,
 * its profile is filled, a player object is spawned and handed to SpawnArena, and the player's
 * coins are written back to the profile on each change. Players who leave are passed to SpawnArena
 * as well.
 */
using Barebones.MasterServer;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

using Barebones.Logging;

public class NetGameServer : NetworkManager
{
    /// <summary>
    /// Returns the first instance registered in Awake, or finds one in the scene when none is
    /// registered yet.
    /// </summary>
    private static NetGameServer pIns; public static NetGameServer ins()
    {
        if (pIns == null) pIns = (NetGameServer)FindObjectOfType(typeof(NetGameServer));
        return pIns;
    }

    public UnetGameRoom GameRoom;

    public LogLevel LogLevel = LogLevel.Info;

    //BmLogger component that let's us output useful information and errors
    public BmLogger Logger = Msf.Create.Logger(typeof(NetGameServer).Name);

    private void Awake()
    {
        if (pIns == null)  pIns = this;        

        // The port has to be set here, before late calls StartServer.
        networkPort =Msf.Args.AssignedPort;

        Debug.Log(networkPort);

        if (GameRoom == null)
        {
            GameRoom = FindObjectOfType<UnetGameRoom>();
            // Returns before the join and leave handlers are attached and before the server start
            // is scheduled, so without a game room neither happens.
            if (GameRoom == null)
            {
                Debug.LogError("Game Room property is not set on NetworkManager");
                return;
            }
        }

        //Setting Logger's log level
        Logger.LogLevel = LogLevel;
        Logger.Info("NetGameServer + Awake");

        GameRoom.PlayerJoined += OnPlayerJoined;
        GameRoom.PlayerLeft += OnPlayerLeft;

        if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "GamePlatform")
        StartCoroutine(late());
    }

    /// <summary>
    /// Waits two seconds before StartServer.
    /// </summary>
    IEnumerator late()
    {
        Logger.Info("StartServer");
        yield return new WaitForSeconds(2);
        //Starting a server
        StartServer();
    }

    /// <summary>
    /// Runs the base disconnect handling first, then tells the game room which connection left.
    /// </summary>
    public override void OnServerDisconnect(NetworkConnection conn)
    {
        base.OnServerDisconnect(conn);
        //Event that will be called, when a client disconnects from the server
        GameRoom.ClientDisconnected(conn);
    }

    /// <summary>
    /// Readies the connection, and optionally adds player 0, only when there is no online scene or
    /// it equals the offline scene; otherwise OnClientSceneChanged does this after the scene load.
    /// </summary>
    public override void OnClientConnect(NetworkConnection conn)
    {
        Debug.Log("OnClientConnect");
        // always become ready.
        if (string.IsNullOrEmpty(onlineScene) || onlineScene == offlineScene)
        {
            if (autoCreatePlayer)
            {
                ClientScene.AddPlayer(0);
            }
            ClientScene.Ready(conn);
        }
    }

    public override void OnClientDisconnect(NetworkConnection conn)
    {
        Logger.Info("OnClientDisconnect");
    }

    /// <summary>
    /// Retries once a second, each time in a new coroutine, until MSFServerManager.ins() returns an
    /// instance, then runs the same readiness steps as OnClientConnect.
    /// </summary>
    IEnumerator WaitForClientReady(NetworkConnection conn)
    {
        if (!MSFServerManager.ins())
        {
            Logger.Info("Client is not ready...");
            yield return new WaitForSeconds(1);
            StartCoroutine(WaitForClientReady(conn));
        }
        else
        {
            Debug.Log("OnClientConnect");
            // always become ready.
            if (string.IsNullOrEmpty(onlineScene) || onlineScene == offlineScene)
            {
                if (autoCreatePlayer)
                {
                    ClientScene.AddPlayer(0);
                }
                ClientScene.Ready(conn);
            }
        }
    }

    public override void OnClientSceneChanged(NetworkConnection conn)
    {
        Debug.Log("OnClientSceneChanged");
        ClientScene.Ready(conn);
        if (!autoCreatePlayer)
        {
            return;
        }
        // A player is added when the list is empty or no controller still has a GameObject; for
        // example, one controller whose object was destroyed during the scene change leaves
        // foundPlayer false, so AddPlayer(0) runs.
        bool needsPlayer = ClientScene.localPlayers.Count == 0;
        bool foundPlayer = false;
        foreach (PlayerController controller in ClientScene.localPlayers)
        {
            if (controller.gameObject != null)
            {
                foundPlayer = true;
                break;
            }
        }
        if (!foundPlayer)
        {
            needsPlayer = true;
        }
        if (needsPlayer)
        {
            ClientScene.AddPlayer(0);
        }
    }

    void OnPlayerJoined(UnetMsfPlayer player)
    {
        // The coins value is the ObservableInt under key 777 of the new profile. Spawning
        // continues in the fill callback even when filling fails, in which case the player gets
        // whatever value the property holds.
        Logger.Info("OnPlayerJoined: player.Username = " + player.Username);
        //Creating a profile
        var profile = DemoPlayerProfiles.CreateProfileInServer(player.Username);

        //Getting coins property from profile
        var coinsProperty = profile.GetProperty<ObservableInt>(777);

        //Filling profile with values
        Msf.Server.Profiles.FillProfileValues(profile, delegate (bool successful, string error)
        {
            //Checking if successfull
            if (!successful)
                Logger.Error("Failed to retrieve profile values: " + error);
            //Creating a player object
            var playerObject = NetNetworkManager.SpawnPlayer(player.Connection, player.Username, "carrot", null);
            //Assigning player connection
            playerObject.msfPlayer = player;
            // Freezes both the rotation and the position of the spawned player's Rigidbody before
            // SpawnArena receives it.
            playerObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePosition;
            SpawnArena.ins().OnPlayerJoined(playerObject);

            //Assigning same coins
            playerObject.NetworkCoins = coinsProperty.Value;

            // Keeps the profile in step with the player object by setting the property on every
            // coin change.
            playerObject.CoinsChanged += () =>
            {
                //Every time coins change, setting coins to profile
                coinsProperty.Set(playerObject.Coins);
            };
        });
    }

    void OnPlayerLeft(UnetMsfPlayer player)
    {
        SpawnArena.ins().OnPlayerLeft(player);
    }
}
