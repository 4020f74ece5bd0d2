/*
 * Keeps one persistent client link to the master server, logs in as a guest, and then finds and
 * joins a PVP game room. Start reads the address from OptionSetting and, when not yet connected,
 * begins a chain of State_ methods: wait, connect under a timeout, and after the Connected event
 * wait one second and log in under a timeout. Connect failures and disconnects wait two seconds
 * and restart from State_Init, while login failures retry the login itself. StartPointPVP loads
 * the arena and runs JoinGame, then RequestRooms, which picks a room and asks for access. If the
 * link or login isn't ready, it sets reconnectToFight so State_LoggedIn repeats the call. The
 * fields backgroundEnumerator and retryWait hold the running timeout and retry coroutines, so each
 * state can stop them before starting its own.
 */
using Barebones.MasterServer;
using Barebones.Networking;
using Barebones.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class InitMGConnection : MonoBehaviour
{
    [Tooltip("Address to the server")]
    public string MasterServerIp = "127.0.0.1";
    [Tooltip("Port of the server")]
    public int MasterServerPort = 5000;
    float ConnectToMasterTimeout = 5f;              //The timeout for when a client is connecting to the master server,       (seconds). If a timeout occured, the client will show a message and wait for 2 seconds before retrying.
    public float ConnectToGameServerTimeout = 30f;  // PVP
    float LogInTimeout = 5f;                        //The timeout before trying to log in as a guest as a client,              (seconds).
    float WaitingToConnectToMaster = 1f;            //Defines on how many seconds a client should wait before connecting to    (seconds). the master server. This is useful for servers, when the master server and the games sessions launcher server are hosted on the same machine, the launcher should wait for master server to load before connecting.
    float RequestedGameTimeout = 40f;               //The maximum time to wait for game server to be started, if requested     (seconds). client requested a new game and none are available.
    float WaitingBetweenGames = 2f;
    ConnectGSState connState = ConnectGSState.disconnected;

    /// <summary>
    /// Same object as Msf.Connection (see GetConnection); Start subscribes to its Connected and
    /// Disconnected events.
    /// </summary>
    IClientSocket _connection;

    GenericUIList<GameInfoPacket> _items;    

    PVPClientState state;
    string status;
    [HideInInspector] public IClientSocket gameSocket;
    /// <summary>
    /// Returns the instance Awake kept, or searches the scene for one when Awake hasn't run yet.
    /// </summary>
    private static InitMGConnection pIns; public static InitMGConnection ins()
    {
        if (pIns == null) pIns = (InitMGConnection)FindObjectOfType(typeof(InitMGConnection));
        return pIns;
    }

    bool reconnectToFight;
    BattleState battleState;

    private void Awake()
    {
        // The first instance survives scene loads; any later copy destroys its own GameObject so
        // only one drives the master connection.
        if (pIns == null)
        {
            pIns = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            if (this != pIns)
                Destroy(gameObject);
        }
    }

    /// <summary>
    /// Held as an IEnumerator so StopCoroutine can cancel exactly this timeout when the awaited
    /// event arrives first; null when none runs.
    /// </summary>
    IEnumerator backgroundEnumerator;

    /// <summary>
    /// Holds the queued delayed retry so a new disconnect or failure can cancel it before queuing
    /// another, keeping at most one retry pending.
    /// </summary>
    Coroutine retryWait;

    private void StopRetryWait()
    {
        if (retryWait != null)
        {
            StopCoroutine(retryWait);
            retryWait = null;
        }
    }

    void StopBackgroundEnumerator()
    {
        if (backgroundEnumerator != null)
        {
            StopCoroutine(backgroundEnumerator);
            backgroundEnumerator = null;
        }
    }

    /// <summary>
    /// Set to 0 for UNet and 1 for PVT, then compared with each room's GameBattleType in
    /// RequestRooms; for other battle states it keeps its last value.
    /// </summary>
    int saveBattleType;

    /// <summary>
    /// True from the first Connected event until Disconnected, so a repeated Connected event for
    /// the same connection doesn't start a second login chain.
    /// </summary>
    bool startConnectServer = false;
    /// <summary>
    /// The inspector address is overwritten by OptionSetting before any connect, and the state
    /// chain starts only when the master link is down.
    /// </summary>
    void Start()
    {
        MasterServerIp = OptionSetting.ins().PvpMasterIP;
        MasterServerPort = OptionSetting.ins().PvpMasterPort;
        _connection = GetConnection();
        _connection.Connected += Connected;
        _connection.Disconnected += Disconnected;

        Msf.Client.Auth.LoggedIn += LoggedIn;

        // PVP
        if (!Msf.Connection.IsConnected)
        {
            State_Init();
        }           
        // PVP End
    }

    /// <summary>
    /// Stops the pending timeout so its failure callback can't fire while disabled, and clears
    /// reconnectToFight so a later login won't start a fight.
    /// </summary>
    private void OnDisable()
    {
        //シーン切り替えで、処理が残り潰れるときがあるので対応
        StopBackgroundEnumerator();
        StopCoroutine("CoroutineUtils.StartWaiting");       

        status = null;

        reconnectToFight = false;        
    }

    void Connected()
    {
        if (startConnectServer)
        {
            //斷線重連會重複觸發
            return;
        }
        startConnectServer = true;
        State_ConnectedToMaster();
    }

    void Disconnected()
    {
        State_DisconnectedFromMaster();
        // Reset after the retry is queued so the Connected event of the next connection is
        // accepted again.
        startConnectServer = false;
        if (SceneTransition.ins.GetNowSceneIndex() == (int)SceneList.Game_PVPScene)
        {
            
        }
    }

    private void LoggedIn()
    {
        Debug.Log("-----LoggedIn-----");
    }

    #region Status

    void State_Init()
    {
        // Waits WaitingToConnectToMaster (1 s), with the tick callback writing a countdown into
        // status, then connects; stored in retryWait so a disconnect can cancel it.
        retryWait = StartCoroutine(CoroutineUtils.StartWaiting(WaitingToConnectToMaster, () =>
        {
            State_ConnectingToMaster();
        }, 1, (time) =>
        {
            status = "Waiting " + (time) + "s";
        }));
    }

    void State_ConnectingToMaster()
    {
        // The timeout starts before Connect: if no Connected event has arrived to stop it within
        // ConnectToMasterTimeout (5 s), the attempt is reported as failed, and that path queues a
        // retry.
        backgroundEnumerator = CoroutineUtils.StartWaiting(ConnectToMasterTimeout, () =>
        {
            State_FailedToConnectToMaster("Timed out");
        }, 1, (time) =>
        {
            status = MasterServerIp + ":" + MasterServerPort + " " + time;
        }, true);
        StartCoroutine(backgroundEnumerator);
        Msf.Connection.Connect(MasterServerIp, MasterServerPort);
    }

    void State_DisconnectedFromMaster()
    {
        StopBackgroundEnumerator();
        StopRetryWait();
        status = string.Empty;

        // Example of the cycle: disconnect at 0 s, State_Init at 2 s, Connect at 3 s, and if there
        // is no reply, the timeout fails it at 8 s and the next State_Init runs at 10 s.
        retryWait = StartCoroutine(CoroutineUtils.StartWaiting(2, () =>
        {
            State_Init();
        }));
    }

    void State_FailedToConnectToMaster(string error)
    {
        StopBackgroundEnumerator();
        StopRetryWait();

        status = error;
        Debug.LogError("Status FailedToConnectToMaster : " + error);

        retryWait = StartCoroutine(CoroutineUtils.StartWaiting(2, () =>
        {
            State_Init();
        }));
    }

    void State_ConnectedToMaster()
    {
        // Stops the connect timeout; the one-second delay before login is not stored, so
        // StopRetryWait can't cancel it.
        StopBackgroundEnumerator();
        status = string.Format("at \"{0}:{1}\"", MasterServerIp, MasterServerPort);

        StartCoroutine(CoroutineUtils.StartWaiting(1, () =>
        {
            State_LoggingIn();
        }));
    }
    public void State_LoggingIn()
    {                
        status = string.Empty;

        // Runs LogInTimeout (5 s) alongside the guest login; whichever reports first, the timeout
        // or a failed callback, leads to State_FailedToLogIn, which stops the timeout.
        backgroundEnumerator = CoroutineUtils.StartWaiting(LogInTimeout, () =>
        {
            State_FailedToLogIn("Timed out");
        }, 1, (time) =>
        {
            status = string.Format("Trying to log in {0}s", time);
        }, true);
        StartCoroutine(backgroundEnumerator);

        // On success, the name passed on is read from Msf.Client.Auth.AccountInfo rather than from
        // the callback's accountInfo.
        Msf.Client.Auth.LogInAsGuest((accountInfo, loginError) =>
        {
            // A null account info means the login failed.
            if (accountInfo == null)
                State_FailedToLogIn(loginError);
            else
                State_LoggedIn(Msf.Client.Auth.AccountInfo.Username);
        });
    }

    void State_FailedToLogIn(string loginError)
    {
        StopBackgroundEnumerator();
        status = loginError;

        // Login is retried every 3 s on the existing connection without reconnecting; this delay
        // is not kept in retryWait.
        StartCoroutine(CoroutineUtils.StartWaiting(3, () =>
        {
            State_LoggingIn();
        }));
    }

    void State_LoggedIn(string username)
    {
        StopBackgroundEnumerator();
        status = string.Format("Logged in: {0}", username);

        // Completes a StartPointPVP call that arrived before login, using the battleState saved
        // then; the flag is cleared first so it runs once per request.
        if (reconnectToFight)
        {
            reconnectToFight = false;
            StartPointPVP(battleState);           
        }
    }
    #endregion

    public void StartPointPVP(BattleState battleState)
    {
        this.battleState = battleState;
        // battleState is stored before this check so the deferred call from State_LoggedIn uses
        // the same value; when not ready, the user is warned, and for PVT the PVT panel is moved
        // back in.
        if (Msf.Connection.IsConnected && Msf.Client.Auth.IsLoggedIn)
        {
            OptionSetting.ins().LoadArena(battleState);
            StartCoroutine(JoinGame());
        }
        else
        {
            reconnectToFight = true;
            WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_GSNotReady, WarningUI.ButtonsOption.OkOnly);
            Debug.LogError("OUT ,ms " + Msf.Connection.IsConnected + " , mslog " + Msf.Client.Auth.IsLoggedIn);
            if (OptionSetting.ins().battleState == BattleState.PVT)
            {
                MenuUI.ins().panel_PVP.PVTUIMoveIn(); //這邊需要離開房間的淡入
            }
        }
    }

    IEnumerator JoinGame()
    {
        Debug.Log("---JoinGame---");
        // Polls once per frame until the link is up or the arena panel's cancel is pressed; a
        // cancel falls through to RequestRooms, whose not-connected branch returns to the main
        // scene.
        while (!_connection.IsConnected)
        {
            if (SceneTransition.ins && SceneTransition.ins.loadArenaPanel.isPressCancel)
                break;
            yield return null;
        }
        RequestRooms();
    }
    #region Rooms
    protected virtual void RequestRooms()
    {
        // Without a link, it loads the main scene, warns, closes the searching panel and stops.
        if (!_connection.IsConnected)
        {
            SceneManager.LoadSceneAsync((int)SceneList.Game_MainScene);
            WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_Connect_Fail, WarningUI.ButtonsOption.OkOnly);
            SceneTransition.ins.CloseArenaSearchingPanel();
            Logs.Error("Tried to request rooms, but no connection was set");
            return;
        }

        Debug.LogWarning("loadingPromise");
        var loadingPromise = Msf.Events.FireWithPromise(Msf.EventNames.ShowLoading, "Retrieving Rooms list...");
        Msf.Client.Matchmaker.FindGames((games) =>
        {
            loadingPromise.Finish();
            Debug.Log("FindGames(games count ) " + games.Count);

            if (games.Count == 0)
            {
                BackToMenu(WarningUI.WarningOption.Warn_GSNotReady);
            }
            else
            {
                // Sorts rooms by OnlinePlayers, ascending, so the emptiest rooms are tried first;
                // for example, rooms holding 3 and 1 players are visited as 1 then 3.
                games.Sort(delegate (GameInfoPacket a, GameInfoPacket b)
                {
                    return a.OnlinePlayers.CompareTo(b.OnlinePlayers);
                });
                for (int j = 0; j < games.Count; j++)
                {
                    if (games[j].OnlinePlayers < games[j].SupportPlayers)
                    {
                        // Once a non-full room is found, the pending timeout and status are
                        // cleared even when its battle type turns out not to match.
                        StopBackgroundEnumerator();
                        StopCoroutine("CoroutineUtils.StartWaiting");
                        status = string.Empty;
                        if (battleState == BattleState.UNet)
                        {
                            saveBattleType = 0;
                        }
                        else if (battleState == BattleState.PVT)
                        {
                            saveBattleType = 1;
                        }
                        Debug.Log("Access Game " + games[j].GameBattleType + " , " + saveBattleType);
                        if (games[j].GameBattleType == saveBattleType)
                        {
                            // Keeps the socket returned by GetAccess in gameSocket; the access
                            // result is delivered to OnPassReceived.
                            gameSocket = Msf.Client.Rooms.GetAccess(games[j].Id, OnPassReceived);
                            break;
                        }
                    }
                    // Reached only when the loop hits the last room without a break, so a match at
                    // the last index breaks first and shows no warning; for example, with
                    // saveBattleType 0 and two rooms of type 1, neither matches and j == 1 shows
                    // the zone-full warning.
                    if (j == games.Count - 1)
                    {
                        BackToMenu(WarningUI.WarningOption.Warn_GSZoneFull);
                    }
                }
            }
        });
        Debug.LogWarning("RequestRooms done");
    }

    private void GameDisconnected()
    {
        Debug.Log("-----GameDisconnected-----");
    }
    #endregion

    public void OnGuestAccessClick()
    {
        Debug.Log("Load PVP - JoinPVP - OnGuestAccessClick");

        var loadingPromise = Msf.Events.FireWithPromise(Msf.EventNames.ShowLoading, "Logging in");

        Msf.Client.Auth.LogInAsGuest((accInfo, error) =>
        {
            loadingPromise.Finish();

            if (accInfo == null)
            {
                Msf.Events.Fire(Msf.EventNames.ShowDialogBox, DialogBoxData.CreateError(error));
                Logs.Error(error);
                return;
            }
        });
    }

    public void BackToMenu(WarningUI.WarningOption wop, bool toMenuScene = false)
    {
        WarningUI.Ins().BoxWarningMessage(wop, WarningUI.ButtonsOption.OkOnly);
        if (toMenuScene)
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync((int)SceneList.Game_MainScene);
        SceneTransition.ins.CloseArenaSearchingPanel();
    }

    /// <summary>
    /// On failure, it drops both the client connection and the master connection and returns to the
    /// menu; the Disconnected handler then queues a reconnect. A successful packet needs no action
    /// here.
    /// </summary>
    void OnPassReceived(RoomAccessPacket packet, string errorMessage)
    {
        if (packet == null)
        {
            Msf.Events.Fire(Msf.EventNames.ShowDialogBox, DialogBoxData.CreateError(errorMessage));
            Logs.Error(errorMessage);
            Msf.Client.Connection.Disconnect();
            Msf.Connection.Disconnect();
            BackToMenu(WarningUI.WarningOption.Warn_GSNotReady);
            return;
        }
    }

    IClientSocket GetConnection()
    {
        return Msf.Connection;
    }


    #region 強制斷線
    /// <summary>
    /// Drops the master link if present, shows a 2.5 s warning and sends the arena panel back to
    /// the menu as a cancel.
    /// </summary>
    public void ForceDisconnect()
    {
        if (Msf.Connection != null)
        {
            Msf.Connection.Disconnect();
        }

        WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_GSNotReady, 2.5f);
        SceneTransition.ins.loadArenaPanel.ToMenu(RemoveMatchType.cancel);
    }

    /// <summary>
    /// Disconnects the client connection, logs out and then disconnects the master link.
    /// </summary>
    public void DisconnectAll()
    {
        Msf.Client.Connection.Disconnect();
        Msf.Client.Auth.LogOut();
        Msf.Connection.Disconnect();
    }
    #endregion
}
