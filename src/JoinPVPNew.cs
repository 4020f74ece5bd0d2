/*
 * Joins a PVP room each time the component is enabled, using the master address taken from a
 * ConnectionToMaster found in the scene. If the master link is down, it connects; the Connected
 * event starts a guest login, and the LoggedIn event runs JoinGame. If already connected, it runs
 * JoinGame directly. RequestRooms asks the matchmaker for games and requests access to every game
 * that still has a free slot. OnPassReceived reports only failures.
 */
using UnityEngine;
using System.Collections;
using Barebones.MasterServer;
using Barebones.Utils;
using Barebones.Networking;
using System.Collections.Generic;

public class JoinPVPNew : MonoBehaviour {

    [Tooltip("Address to the server")]
    public string MasterServerIp = "127.0.0.1";
    [Tooltip("Port of the server")]
    public int MasterServerPort = 5000;
    float ConnectToMasterTimeout = 5f;              //The timeout for when a client is connecting to the master server,       (seconds). If a timeout occured, the client will show a message and wait for 2 seconds before retrying.
    public float ConnectToGameServerTimeout = 30f;  // PVP
    float LogInTimeout = 5f;                        //The timeout before trying to log in as a guest as a client,              (seconds).
    float WaitingToConnectToMaster = 1f;            //Defines on how many seconds a client should wait before connecting to    (seconds). the master server. This is useful for servers, when the master server and the games sessions launcher server are hosted on the same machine, the launcher should wait for master server to load before connecting.
    IClientSocket _connection;

    GenericUIList<GameInfoPacket> _items;    
    PVPClientState state;
    string status;
    ConnectionToMaster conToMaster;

    // Use this for initialization
    void OnEnable () {
        // Needs a ConnectionToMaster in the scene; its ServerIp and ServerPort replace the
        // inspector values.
        conToMaster = FindObjectOfType<ConnectionToMaster>();
        MasterServerIp = conToMaster.ServerIp;
        MasterServerPort = conToMaster.ServerPort;
        _connection = GetConnection();
        _connection.Connected += Connected;
        _connection.Disconnected += Disconnected;
        Msf.Client.Auth.LoggedIn += LoggedIn;        
        // An existing connection skips the login step and goes straight to joining.
        if (Msf.Connection.IsConnected == false)
        {
            Msf.Connection.Connect(MasterServerIp, MasterServerPort);
        }
        else
        {
            StartCoroutine(JoinGame());
        }
    }

    /// <summary>
    /// Removes the handlers added in OnEnable so a later enable doesn't register them twice and a
    /// disabled object isn't called.
    /// </summary>
    void OnDisable () {
        if (_connection != null)
        {
            _connection.Connected -= Connected;
            _connection.Disconnected -= Disconnected;
        }
        Msf.Client.Auth.LoggedIn -= LoggedIn;
    }

    /// <summary>
    /// Every Connected event starts a guest login; nothing here filters repeats.
    /// </summary>
    void Connected()
    {
        OnGuestAccessClick();
    }

    public void OnGuestAccessClick()
    {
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

    /// <summary>
    /// Each LoggedIn event starts another JoinGame coroutine.
    /// </summary>
    private void LoggedIn()
    {
        StartCoroutine(JoinGame());      
    }

    private void Disconnected()
    {
        Debug.Log("---Disconnected---");
    }

    IEnumerator JoinGame()
    {
        Debug.Log("---JoinGame---");
        // Waits a frame at a time until connected or until cancel is pressed; after a cancel,
        // RequestRooms only logs an error and returns.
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
        if (!_connection.IsConnected)
        {
            Logs.Error("Tried to request rooms, but no connection was set");
            return;
        }

        Debug.LogWarning("loadingPromise");              
        var loadingPromise = Msf.Events.FireWithPromise(Msf.EventNames.ShowLoading, "Retrieving Rooms list...");
        Debug.LogWarning("FindGames");
        Msf.Client.Matchmaker.FindGames((games) =>
        {
            loadingPromise.Finish();
            Debug.Log("FindGames(games count ) " + games.Count);

            // With no games, it loads the main scene synchronously and then shows the not-ready
            // warning.
            if (games.Count == 0)
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene((int)SceneList.Game_MainScene);
                WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_GSNotReady, WarningUI.ButtonsOption.OkOnly);
            }
            else
            {
                for (int i = 0; i < games.Count; i++)
                {
                    Debug.Log("games"+ i + "\n ,id " + games[i].Id
                                     + "\n ,ip " + games[i].Address
                                     + "\n ,Online " + games[i].OnlinePlayers
                                     + "\n ,Sup " + games[i].SupportPlayers
                                     + "\n ,Max " + games[i].MaxPlayers
                                     + "\n ,Key " + games[i].IsPasswordProtected
                                     );
                    // Access is requested for every room where OnlinePlayers < SupportPlayers, not
                    // only the first, so several requests can be in flight; for example, rooms at
                    // 1 of 2 and 0 of 2 both receive one.
                    if (games[i].OnlinePlayers < games[i].SupportPlayers)
                    {
                        Msf.Client.Rooms.GetAccess(games[i].Id, OnPassReceived);
                    }
                }
            }
        });
        Debug.LogWarning("RequestRooms done");
    }

    /// <summary>
    /// Only the failure case is handled, by showing an error dialog and logging the message.
    /// </summary>
    void OnPassReceived(RoomAccessPacket packet, string errorMessage)
    {
        if (packet == null)
        {
            Msf.Events.Fire(Msf.EventNames.ShowDialogBox, DialogBoxData.CreateError(errorMessage));
            Logs.Error(errorMessage);
            return;
        }
    }

    IClientSocket GetConnection()
    {
        return Msf.Connection;
    }
    #endregion
}
