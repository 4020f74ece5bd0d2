/*
 * Runs the client's two-step connection to a SmartFox backend. A login server is contacted first
 * to learn which zone server to use and with which certify key; the zone server is then logged
 * into and carries all game traffic. Callers go through sendToZone, which queues any request that
 * names a response command, starts the zone lookup or connection when needed, and sends at once
 * when the zone login is complete; OnLoginZone flushes whatever was queued in the meantime.
 * FixedUpdate pumps both clients' events and drives the ping timer. Each zone response is matched
 * to a queued request, then offered to the registered protocol objects in order, and only those no
 * protocol claims reach the chat, broadcast and system handlers here.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Logging;
using UnityEngine.Networking;

public class ProtocolManager : MonoBehaviour {

    /// <summary>
    /// Master switch for server traffic: when false, sendToZone and ConnectLoginServer return at
    /// once and Init takes the web-only branch. Being static, it applies to every instance.
    /// </summary>
    public static bool USE_SFS_SYSTEM = false;//打包Alpha Test的時候 這個要關掉

    /// <summary>
    /// Singleton reference set in the constructor; GetIns returns null until an instance has been
    /// constructed, and a later instance replaces an earlier one.
    /// </summary>
    private static ProtocolManager pIns = null;

    public AccountType eAccountType;
    /// <summary>
    /// Address reported to the login server in the "i" field; LoginLoginServer fills it before each
    /// login request.
    /// </summary>
    private string strClientIP;
    private SmartFox pLoginSFS;
    /// <summary>
    /// Login server picked by LoginServerManager; its zone name is used in sendLoginRequest, and it
    /// is marked with state -1 when connecting to it fails.
    /// </summary>
    private ServerInfo pLoginServer;
    private SmartFox pZoneSFS;
    /// <summary>
    /// Zone server taken from the login server's reply. Null means no zone data yet, which makes
    /// sendToZone start a lookup; it is reset to null when connecting to it fails.
    /// </summary>
    private ServerInfo pZoneServer;
    /// <summary>
    /// Requests that expect a response, in send order, each with sent and answered flags. The list
    /// is emptied only as a whole, once every entry has been answered.
    /// </summary>
    private ArrayList pRequests;
    /// <summary>
    /// Protocol handlers in the order each zone response is offered to them; the first whose
    /// onResponse returns true consumes it.
    /// </summary>
    private ArrayList pProtocols;
    /// <summary>
    /// Set once by startPingServer; while true, FixedUpdate pings the zone every eight minutes.
    /// </summary>
    private bool bPingServer;
    /// <summary>
    /// True while a zone-data lookup through the login server is under way; cleared when the gzl2c
    /// reply arrives or the open id password cannot be fetched.
    /// </summary>
    private bool bRequestingZoneData;
    private DateTime dtNextPingServerTime;
    public string strUserID = "userid";
    public string strUserPwd = "userpwd";
    /// <summary>
    /// Account and key for the zone login. Init seeds the account with the user id, and
    /// onGetZoneData overwrites both with the login server's reply.
    /// </summary>
    private string strZoneAccount = string.Empty;
    private string strZoneCertifyKey = string.Empty;

    /// <summary>
    /// Publishes the singleton, creates the protocol singletons with this manager as owner,
    /// registers them in pProtocols, and builds both SmartFox clients so their listeners exist
    /// before any connect.
    /// </summary>
    public ProtocolManager()
    {
        pIns = this;

        Debug.Log("Pre Setting");

        pRequests = new ArrayList();

		BattleLogSystem.create();

        UserProtocol.create(this);
        StageProtocol.create(this);
        SkillProtocol.create(this);
        ItemProtocol.create(this);
        MailProtocol.create(this);
        BuddiesProtocol.create(this);
        MallProtocol.create(this);
        DailyQuestProtocol.create(this);
        RankGameProtocol.create(this);

        // Registration order is dispatch order in onExtensionResponse: a command that UserProtocol
        // claims never reaches the handlers registered after it.
        pProtocols = new ArrayList();
        this.pProtocols.Add(UserProtocol.GetIns());
        this.pProtocols.Add(StageProtocol.GetIns());
        this.pProtocols.Add(SkillProtocol.GetIns());
        this.pProtocols.Add(ItemProtocol.GetIns());
        this.pProtocols.Add(MailProtocol.GetIns());
        this.pProtocols.Add(BuddiesProtocol.GetIns());
        this.pProtocols.Add(MallProtocol.GetIns());
        this.pProtocols.Add(DailyQuestProtocol.GetIns());
        this.pProtocols.Add(RankGameProtocol.GetIns());

        initSFSLogin();
        initSFSZone();
    }

    public static ProtocolManager GetIns()
    {
        return pIns;
    }


    /// <summary>
    /// Disabling the component drops both connections. The client objects are kept, and
    /// initSFSLogin or initSFSZone replaces them on the next connect.
    /// </summary>
    void OnDisable()
    {
        Logout();
    }

    public void Logout()
    {
        if (this.pZoneSFS != null && this.pZoneSFS.IsConnected)
        {
            this.pZoneSFS.Disconnect();
        }

        if (this.pLoginSFS != null && this.pLoginSFS.IsConnected)
        {
            this.pLoginSFS.Disconnect();
        }
    }

    /// <summary>
    /// Replaces the login client with a new one carrying three listeners. It runs before every
    /// login connect, so each connection gets its own fresh client.
    /// </summary>
    private void initSFSLogin()
    {
        this.pLoginSFS = new SmartFox(true);
        this.pLoginSFS.AddEventListener(SFSEvent.CONNECTION, this.OnConnectLoginServer);
        this.pLoginSFS.AddEventListener(SFSEvent.LOGIN_ERROR, this.OnLoginServerError);
        this.pLoginSFS.AddEventListener(SFSEvent.EXTENSION_RESPONSE, this.OnLoginServerResponse);
    }

    private void initSFSZone()
    {
        this.pZoneSFS = new SmartFox(true);
        this.pZoneSFS.AddEventListener(SFSEvent.CONNECTION, this.OnConnectZoneServer);
        this.pZoneSFS.AddEventListener(SFSEvent.LOGIN, this.OnLoginZone);
        this.pZoneSFS.AddEventListener(SFSEvent.LOGIN_ERROR, this.OnLoginZoneError);
        this.pZoneSFS.AddEventListener(SFSEvent.EXTENSION_RESPONSE, this.onExtensionResponse);
    }

    /// <summary>
    /// With the server system on, stores the credentials that sendLoginRequest and GetOpenIdPwd
    /// read later, then asks UserProtocol for user info. With it off, only the web vote request
    /// runs and the id panel is closed.
    /// </summary>
    public void Init(string id, string pwd, AccountType accountType = AccountType.MACHINE_ID)
    {
        if (USE_SFS_SYSTEM == true)
        {
            this.strUserID = id;
            this.strUserPwd = pwd;
            this.eAccountType = accountType;
            this.strZoneAccount = id;

            UserProtocol.GetIns().getUserInfo();
        }
        else
        {
            StartCoroutine(ExScoreManager.GetIns().RequestUserVote(id));
            OptionSetting.ins().openIdSetting.OpenIdPanel(false);
        }
    }

	/// <summary>
	/// SmartFox events reach the handlers on this thread through ProcessEvents, so connection,
	/// login and response handling all advance in step with FixedUpdate.
	/// </summary>
	private void FixedUpdate()
	{
        if (this.pLoginSFS != null) this.pLoginSFS.ProcessEvents();

        if (this.pZoneSFS != null)
        {
            this.pZoneSFS.ProcessEvents();

            // Entries are removed only when every one has a response, so a single pending request
            // keeps all the answered ones in the list.
            if (pRequests.Count > 0 && allRequestIsDone()) this.pRequests.Clear();
        }

        if (bPingServer)
        {
            // CompareTo is negative once the due time has passed. The next due time is set before
            // pinging, so a ping is attempted at most once per eight minutes.
            int c = dtNextPingServerTime.CompareTo(System.DateTime.Now);
            if (c < 0)
            {
                dtNextPingServerTime = System.DateTime.Now.AddMinutes(8);
                pingZoneServer();
            }
        }
	}

    /// <summary>
    /// Returns true for an empty list; FixedUpdate checks Count first.
    /// </summary>
    private bool allRequestIsDone()
    {
        foreach (BaseRequest br in pRequests)
        {
            if (!br.IsGetResponse())
                return false;
        }

        return true;
    }


    /// <summary>
    /// Starts a zone-data lookup. It is called from sendToZone, after a failed zone connect and
    /// after a zone login error.
    /// </summary>
    private void RequestZoneData()
    {
        // A lookup already under way on a live login connection is left to finish.
        if (bRequestingZoneData && pLoginSFS != null && (pLoginSFS.IsConnected || pLoginSFS.IsConnecting)) return;
        bRequestingZoneData = true;

        // If the login server is still connected, only the login step is repeated; otherwise the
        // full connect runs and logs in from OnConnectLoginServer.
        if (pLoginSFS != null && pLoginSFS.IsConnected)
        {
            StartCoroutine(LoginLoginServer());
        }
        else
        {
            ConnectLoginServer();
        }
    }

    /// <summary>
    /// If LoginServerManager returns no server, no connection is attempted and bRequestingZoneData
    /// stays true. The guard in RequestZoneData still lets the next call through, because the login
    /// client is then neither connected nor connecting.
    /// </summary>
    private void ConnectLoginServer()
    {
        if (USE_SFS_SYSTEM == false) return;

        this.pLoginServer = LoginServerManager.GetInstance().getFavorableServer();
        if (pLoginServer != null)
        {
            initSFSLogin();
            this.pLoginSFS.Connect(this.pLoginServer.getServerHost(), this.pLoginServer.getPort());
        }
    }

    /// <summary>
    /// On failure, the server is marked with state -1 and ConnectLoginServer asks for a favorable
    /// server again. Retries go on until a connect succeeds or no server is returned.
    /// </summary>
    private void OnConnectLoginServer(BaseEvent evt) 
    {
        bool success = (bool)evt.Params["success"];

        if (success)
        {
            Debug.Log("Connect to Login server [" + this.pLoginServer.getSFSZone() + "] (" + this.pLoginServer.getServerHost() + " / " + this.pLoginServer.getPort() + ") success !");
            StartCoroutine(LoginLoginServer());
        }
        else
        {
            this.pLoginServer.setState(-1);
            string errorMessage = (string)evt.Params["errorMessage"];
            Debug.Log("Connect to Login server [" + this.pLoginServer.getSFSZone() + "] (" + this.pLoginServer.getServerHost() + " / " + this.pLoginServer.getPort() + ") error : " + success + " (error : <" + errorMessage + ">)");
            ConnectLoginServer();
        }
    }

    /// <summary>
    /// Runs after each login-server connect. It resolves the client address, then logs in with the
    /// stored password for machine id accounts, or with a password fetched from tokenverify for
    /// other account types.
    /// </summary>
    private IEnumerator LoginLoginServer()
    {
        // This is the fallback address. The whoami body replaces it on success, and on a network
        // error the login goes on with this address.
        strClientIP = Network.player.externalIP;

        Debug.Log("Ready to get Client ip.UserID = " + strUserID);

        UnityWebRequest www = UnityWebRequest.Get(WebSettings.GetWebUrl("whoami"));
        yield return www.Send();

        // Only a network error keeps the fallback; a reply with an HTTP error status still takes
        // this branch, and its body becomes strClientIP.
        if (www.isNetworkError)
        {
            Debug.Log(www.error);
        }
        else
        {
            strClientIP = www.downloadHandler.text;
        }
        Debug.Log("Get client ip : " + strClientIP);
        Debug.Log("LoginLoginServer! ACType " + (int) eAccountType + " ,ID " + strUserID);

        if(eAccountType != AccountType.MACHINE_ID)
        {
            StartCoroutine(GetOpenIdPwd());
        }
        else
        {
            sendLoginRequest(strUserPwd);
        }
    }

    /// <summary>
    /// Exchanges the token stored in strUserPwd for the login password. A network failure clears
    /// bRequestingZoneData, so the next RequestZoneData runs LoginLoginServer again on the
    /// still-open login connection.
    /// </summary>
    private IEnumerator GetOpenIdPwd()
    {
        string openIdPwd = string.Empty;

        Debug.Log("Ready to get open id password.");

        UnityWebRequest www = UnityWebRequest.Get(WebSettings.GetWebUrl("tokenverify") + "?user=" + strUserID +"&type=" + (int)eAccountType + "&token=" + strUserPwd);
        yield return www.Send();

        if (www.isNetworkError)
        {
            Debug.Log(www.error);
            bRequestingZoneData = false;
        }
        else
        {
            openIdPwd = www.downloadHandler.text;
            Debug.Log("Get open id password.");
            sendLoginRequest(openIdPwd);            
        }     
    }

    /// <summary>
    /// The login name is the user id, and the credential travels in the parameters: "t" is the
    /// account type, "p" the password and "i" the client address; "a" is always 0.
    /// </summary>
    private void sendLoginRequest(string loginPwd)
    {
        Debug.Log("User login ip is " + strClientIP);
        
        ISFSObject param = new SFSObject();
        param.PutInt("a", 0);
        param.PutInt("t", (int) eAccountType);
        param.PutUtfString("p", loginPwd);
        param.PutUtfString("i", strClientIP);

        Debug.Log("Send login request to login server.");
        this.pLoginSFS.Send(new LoginRequest(this.strUserID, "", this.pLoginServer.getSFSZone(), param));
    }

    /// <summary>
    /// Disconnects the login client and only logs the message for the error code; codes not listed
    /// fall through to the generic message.
    /// </summary>
    private void OnLoginServerError(BaseEvent evt)
    {
        Debug.Log("Login error! " + (string)evt.Params["errorMessage"]);
        this.pLoginSFS.Disconnect();
        switch (int.Parse(evt.Params["errorCode"].ToString()))
        {
            case 1:
                /// error (1) 登入伺服器指向錯誤，請聯絡管理員
                Debug.Log("登入伺服器指向錯誤，請聯絡管理員");
                break;
            case 2:
                /// error (2) 無此帳號，請確認登入的方式是否正確
                Debug.Log("無此帳號，請確認登入的方式是否正確");
                break;
            case 3:
                /// error (3) 密碼錯誤
                Debug.Log("密碼錯誤");
                break;
            case 4:
                /// error (4) 帳號已被鎖定，解鎖請聯絡管理員
                Debug.Log("帳號已被鎖定，解鎖請聯絡管理員");
                break;
            case 7:
                /// error (7) 目前登入伺服器人數已滿，請稍候再試
                Debug.Log("目前登入伺服器人數已滿，請稍候再試");
                break;
            case 11:
                /// error (11) IP已被鎖定，解鎖請聯絡管理員
                Debug.Log("IP已被鎖定，解鎖請聯絡管理員");
                break;
            default:
                Debug.Log("系統錯誤，請稍候再試");
                break;
        }
    }


    /// <summary>
    /// Only gzl2c is handled; any other command from the login server is ignored. The lookup flag
    /// is cleared whatever the result, and results other than OK and CAN_NOT_FIND_EMPTY_ZONE end
    /// here without queued requests being sent.
    /// </summary>
    private void OnLoginServerResponse(BaseEvent evt)
    {
        string cmd = (string)evt.Params["cmd"];
        ISFSObject resp = (SFSObject)evt.Params["params"];
        int rsCode = resp.GetInt("r");
        Result rs = (Result)rsCode;

        if (cmd == "gzl2c")
        {
            bRequestingZoneData = false;
            if (rs == Result.OK)
            {
                ISFSObject reqObj = resp.GetSFSObject("d");
                onGetZoneData(reqObj);
            }else if(rs == Result.CAN_NOT_FIND_EMPTY_ZONE)
            {
                Debug.Log("目前全伺服器人數已滿，請稍候再試");
                WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_GSZoneFull,
                                                 WarningUI.ButtonsOption.OkOnly, false);
            }
        }
    }


    /// <summary>
    /// Each field must be present and non-empty, and the port non-zero. If one is missing, the
    /// method returns silently, leaving the login connection open and pZoneServer unchanged.
    /// </summary>
    private void onGetZoneData(ISFSObject resp)
    {
        string account = resp.GetUtfString("u");
        if (account == null || account == string.Empty) return;

        string ip = resp.GetUtfString("i");
        if (ip == null || ip == string.Empty) return;

        int port = resp.GetInt("p");
        if (port == 0) return;

        string zoneName = resp.GetUtfString("z");
        if (zoneName == null || zoneName == string.Empty) return;

        string certifyKey = resp.GetUtfString("k");
        if (certifyKey == null || certifyKey == string.Empty) return;

        Debug.Log("GetZoneData! + zoneIP " + ip + ",port " + port);

        this.pZoneServer = new ServerInfo(ip, port, zoneName);
        this.strZoneCertifyKey = certifyKey;
        this.strZoneAccount = account;

        // The login server is no longer needed once zone data is stored. The zone is connected
        // only if requests are waiting; otherwise the next sendToZone connects it, since
        // pZoneServer is now set.
        this.pLoginSFS.Disconnect();

        if (this.pRequests.Count > 0) this.ConnectZoneServer();
    }

    /// <summary>
    /// Rebuilds the zone client before connecting, so OnLoginZone flushes pRequests over the new
    /// connection.
    /// </summary>
    private void ConnectZoneServer()
    {
        initSFSZone();
        this.pZoneSFS.Connect(this.pZoneServer.getServerHost(), this.pZoneServer.getPort());
    }

    /// <summary>
    /// A failed connect discards the zone data and fetches new data from the login server. Queued
    /// requests stay in place, and onGetZoneData connects for them again.
    /// </summary>
    private void OnConnectZoneServer(BaseEvent evt) 
    {
		bool success = (bool)evt.Params["success"];
		string errorMessage = (string)evt.Params["errorMessage"];

		if (success)
		{
			Debug.Log("Connect to Zone server [" + this.pZoneServer.getSFSZone() + "] (" + this.pZoneServer.getServerHost() + " / " + this.pZoneServer.getPort() + ") success !");
			this.loginZoneServer();
		}
		else
		{
			Debug.Log("Connect to Zone server [" + this.pZoneServer.getSFSZone() + "] (" + this.pZoneServer.getServerHost() + " / " + this.pZoneServer.getPort() + ") error : " + success + " (error : <" + errorMessage + ">)");
			pZoneServer = null;
            RequestZoneData();
        }
    }

    /// <summary>
    /// The zone login uses the account name and certify key from the login server's reply, not the
    /// user's own credentials.
    /// </summary>
    private void loginZoneServer()
    {
        ISFSObject param = SFSObject.NewInstance();
        param.PutUtfString("p", this.strZoneCertifyKey);

        this.pZoneSFS.Send(new LoginRequest(this.strZoneAccount, "", this.pZoneServer.getSFSZone(), param));
    }

    /// <summary>
    /// Sends each queued request not yet marked as sent, in list order, and marks it. Requests
    /// already sent on an earlier connection are not sent again.
    /// </summary>
    private void OnLoginZone(BaseEvent evt)
    {
        foreach (BaseRequest request in this.pRequests)
        {
            if (!request.IsSended())
            {
                this.pZoneSFS.Send(new ExtensionRequest(request.GetCommand(), request.GetRequestData()));
                request.setSendState(true);
            }
        }
    }

    /// <summary>
    /// A zone login error starts a new zone-data lookup, which ends in a fresh zone connection if
    /// requests are waiting.
    /// </summary>
    private void OnLoginZoneError(BaseEvent evt)
    {
        RequestZoneData();
    }


    /// <summary>
    /// Routes a request by connection state. Example: on the first call with no zone data, the
    /// request is queued and a lookup starts; onGetZoneData then connects, and OnLoginZone sends
    /// it. Once logged in (MySelf set), requests go out at once. While connecting, or connected but
    /// not yet logged in, the request only waits in the queue.
    /// </summary>
    public void sendToZone(string cmd, string resCmd, ISFSObject param)
    {
        if (USE_SFS_SYSTEM == false) return;

        BaseRequest request = new BaseRequest();
        request.SetRequest(cmd, resCmd, param);
        // A null resCmd means no reply is expected. Such a request is not queued, so it is sent
        // only if the zone login is already complete.
        if (resCmd != null) this.pRequests.Add(request);

        if (this.pZoneServer == null)
        {
            RequestZoneData();
            return;
        }

        if (this.pZoneSFS != null && this.pZoneSFS.IsConnected && this.pZoneSFS.MySelf != null)
        {
            this.pZoneSFS.Send(new ExtensionRequest(cmd, request.GetRequestData()));
            request.setSendState(true);
        }else if (this.pZoneSFS == null || !(this.pZoneSFS.IsConnected || this.pZoneSFS.IsConnecting))
        {
            ConnectZoneServer();
        }
    }

    /// <summary>
    /// Marks the first sent, unanswered request whose response command matches, searching in list
    /// order, then offers the response to each protocol. Example: with two ping requests
    /// outstanding, one reply marks only the earlier one.
    /// </summary>
    private void onExtensionResponse(BaseEvent evt)
    {
        string cmd = (string)evt.Params["cmd"];
        ISFSObject resp = (SFSObject)evt.Params["params"];
        int rsCode = resp.GetInt("r");
        Result rs = (Result)rsCode;
        ISFSObject reqObj = resp.GetSFSObject("d");

        foreach (BaseRequest request in this.pRequests)
        {
            if (request.IsSended() && !request.IsGetResponse() && cmd.Equals(request.GetResponseCommand()))
            {
                request.setGetResponseState(true);
                break;
            }
        }

        bool blDeal = false;
        foreach (BaseProtocol protocol in this.pProtocols)
        {
            blDeal = protocol.onResponse(cmd, rs, reqObj);
            if (blDeal) break;
        }
        // Commands that no protocol claimed are handled here; unknown ones are only logged.
        if(!blDeal)
        {
            switch (cmd)
            {
                case "glmz2c":
                    onGetLastPublicMsgs(reqObj);
                    break;
                case "gpmz2c":
                    onGetPublicMessage(reqObj);
                    break;
                case "pmz2c":
                    onSendPublicMessage(rs, reqObj);
                    break;
                case "cmd":
                    onGetCommand(rs, reqObj);
                    break;
                case "ping":
                    onPingZoneSuccess();
                    break;
                case "ssbz2c":
                    onGetServerBroadcast(reqObj);
                    break;
                case "ulmz2c":
                    onGetLoopMessages(reqObj);
                    break;
                case "almz2c":
                    onLoopMessageAdd(reqObj);
                    break;
                case "rlmz2c":
                    onLoopMessageRemove(reqObj);
                    break;
                case "elmz2c":
                    onLoopMessageEdit(reqObj);
                    break;
                case "sdcz2c":
                    onServerDeleteChar();
                    break;
                default:
                    Debug.LogWarning("!!!!! Get unchecked command by [" + cmd + "]");
                    break;
            }
        }
    }

	/// <summary>
	/// Wraps the text in a "cmd" field and sends it under the cmd command, expecting a reply of the
	/// same name, which goes to onGetCommand.
	/// </summary>
	public void sendCommand(string cmd)
	{
        ISFSObject data = new SFSObject();
        data.PutUtfString("cmd", cmd);
        sendToZone("cmd", "cmd", data);
    }

    protected void onGetCommand(Result rs, ISFSObject resp)
    {
    }


    /// <summary>
    /// Only the first call has an effect. Setting the due time to now makes FixedUpdate send the
    /// first ping on its next check.
    /// </summary>
    public void startPingServer()
    {
        if (bPingServer == false)
        {
            this.dtNextPingServerTime = System.DateTime.Now;
            bPingServer = true;
        }
    }

    /// <summary>
    /// A ping expects a "ping" reply, so it is queued. While the zone is down, it also triggers the
    /// reconnect path in sendToZone.
    /// </summary>
    public void pingZoneServer()
    {
        sendToZone("ping", "ping", new SFSObject());
    }

    protected void onPingZoneSuccess()
    {

    }


    /// <summary>
    /// The message is always stored on WarningUI. It is shown at once in the menu, shown in battle
    /// only when the game state is TOMENU or END, and otherwise only stored.
    /// </summary>
    protected void onGetServerBroadcast(ISFSObject resp)
    {
        string msg = Util.GetStringFromSFSObject(resp, "m");
        Debug.LogWarning("!!!!! Server broadcast : " + msg);
		WarningUI.Ins().BroadcastMessage = msg;
        if (MenuUI.ins() != null)
        {
            WarningUI.Ins().DisplayServerBroadcast();
        }
        else if (GameManagerAdv.ins() != null)
        {
            if (BattleSetup.ins().GameState == GAMESTATES.GAMESTATE_TOMENU || BattleSetup.ins().GameState == GAMESTATES.GAMESTATE_END)
                WarningUI.Ins().DisplayServerBroadcast();
        }
    }


    /// <summary>
    /// Requests recent public messages; the glmz2c reply goes to onGetLastPublicMsgs.
    /// </summary>
    public void getLastPublicMsgs()
    {
        this.sendToZone("glmc2z", "glmz2c", SFSObject.NewInstance());
    }


    /// <summary>
    /// Channel 0 adds a system message without a name, 1 a normal message and 2 a broadcast message
    /// with the sender's name; any other channel number is skipped. These messages go to the static
    /// ChatManager, not the menu panel.
    /// </summary>
    protected void onGetLastPublicMsgs(ISFSObject resp)
    {
        ISFSArray msgList = resp.GetSFSArray("a");

        for (int i = 0; i < msgList.Size(); ++i)
        {
            ISFSObject msg = msgList.GetSFSObject(i);
            int channel = msg.GetInt("c");
            string name = Util.GetStringFromSFSObject(msg, "n");
            string message = Util.GetStringFromSFSObject(msg, "m");

            switch (channel)
            {
                case 0:
                    ChatManager.StaticAddMessage(ChatManager.MessageType.System, message);
                    break;
                case 1:
                    ChatManager.StaticAddMessage(ChatManager.MessageType.Normal, message, name);                
                    break;
                case 2:
                    ChatManager.StaticAddMessage(ChatManager.MessageType.Broadcast, message, name);
                    break;
            }
        }
    }

    /// <summary>
    /// Channel defaults to 1, which the handlers map to normal messages. The pmz2c reply carries
    /// the result and, on success, the new gem count.
    /// </summary>
    public void sendPublicMessage(string msg, int channel = 1)
    {
        ISFSObject data = SFSObject.NewInstance();
        data.PutInt("c", channel);
        Util.PutStringToSFObject(data, "m", msg);

        this.sendToZone("pmc2z", "pmz2c", data);
    }


    /// <summary>
    /// Reports success or failure to the menu chat panel first, so a MenuUI instance must exist
    /// here. Every failure except POINT_NOT_ENOUGH shows the system-error warning.
    /// </summary>
    protected void onSendPublicMessage(Result rs, ISFSObject resp)
    {
        MenuUI.ins().panel_Chat.MessageReturn(rs == Result.OK);
        switch (rs)
        {
            case Result.CHANNEL_FAIL:
            case Result.CAN_NOT_FIND_EMPTY_ZONE:
            case Result.SYSTEM_PENDING:
            case Result.SYSTEM_ERROR:
                WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_System_Error);
                break;
            case Result.POINT_NOT_ENOUGH:
                WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_Gem_Lack);
                break;
            case Result.OK:          //點大聲公之後 同步玩家鑽石數量
                     if(resp.ContainsKey("p"))
                    {
                        int userGem = resp.GetInt("p");
                        PlayerManager.ins().UserGem = userGem;
                    }
               break;
            default:
                WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_System_Error);
                break;
        }
    }


    /// <summary>
    /// A live message goes to the menu chat panel when the menu exists, otherwise to the static
    /// ChatManager, using the same channel mapping as onGetLastPublicMsgs.
    /// </summary>
    protected void onGetPublicMessage(ISFSObject resp)
    {
        int channel = resp.GetInt("c");
        string name = Util.GetStringFromSFSObject(resp, "n");
        string message = Util.GetStringFromSFSObject(resp, "m");

        if (MenuUI.ins() != null)
        {
            switch (channel)
            {
                case 0:
                    MenuUI.ins().panel_Chat.AddMessage(ChatManager.MessageType.System, message);
                    break;
                case 1:
                    MenuUI.ins().panel_Chat.AddMessage(ChatManager.MessageType.Normal, message, name);
                    break;
                case 2:
                    MenuUI.ins().panel_Chat.AddMessage(ChatManager.MessageType.Broadcast, message, name);
                    break;
            }
        }
        else
        {
            switch (channel)
            {
                case 0:
                    ChatManager.StaticAddMessage(ChatManager.MessageType.System, message);
                    break;
                case 1:
                    ChatManager.StaticAddMessage(ChatManager.MessageType.Normal, message, name);
                    break;
                case 2:
                    ChatManager.StaticAddMessage(ChatManager.MessageType.Broadcast, message, name);
                    break;
            }
        }
    }


    public void getLoopMessages() 
    {
        this.sendToZone("ulmc2z", "ulmz2c", SFSObject.NewInstance());
    }

    /// <summary>
    /// Each entry is added as a Publish message keyed by its id "i" and carrying its end time "e",
    /// to the menu panel if the menu exists, otherwise to ChatManager.
    /// </summary>
    protected void onGetLoopMessages(ISFSObject resp)
    {
        ISFSArray msgList = resp.GetSFSArray("s");
        for (int i = 0; i < msgList.Size(); ++i)
        {
            ISFSObject msg = msgList.GetSFSObject(i);
            int id = msg.GetInt("i");
            string message = Util.GetStringFromSFSObject(msg, "m");
            DateTime s_time = Util.ConvertToDateTime(msg.GetLong("s"));
            DateTime e_time = Util.ConvertToDateTime(msg.GetLong("e"));
            int playCount = msg.GetInt("p");

            if (MenuUI.ins() != null)
            {
                MenuUI.ins().panel_Chat.AddMessage(ChatManager.MessageType.Publish, message, null, id, e_time);
            }
            else
            {
                ChatManager.StaticAddMessage(ChatManager.MessageType.Publish, message, null, id, e_time);
            }
        }
    }

    /// <summary>
    /// A single loop message arrives under "l" and is routed the same way as in onGetLoopMessages.
    /// </summary>
    protected void onLoopMessageAdd(ISFSObject resp)
    {
        ISFSObject msg = resp.GetSFSObject("l");

        int id = msg.GetInt("i");
        string message = Util.GetStringFromSFSObject(msg, "m");
        DateTime s_time = Util.ConvertToDateTime(msg.GetLong("s"));
        DateTime e_time = Util.ConvertToDateTime(msg.GetLong("e"));
        int playCount = msg.GetInt("p");

        if (MenuUI.ins() != null)
        {
            MenuUI.ins().panel_Chat.AddMessage(ChatManager.MessageType.Publish, message, null, id, e_time);
        }
        else
        {
            ChatManager.StaticAddMessage(ChatManager.MessageType.Publish, message, null, id, e_time);
        }
    }

    /// <summary>
    /// Removes the message by id from ChatManager only.
    /// </summary>
    protected void onLoopMessageRemove(ISFSObject resp)
    {
        int id = resp.GetInt("i");
        ChatManager.RemovePublishMessage(id);
    }

    /// <summary>
    /// An edit is a removal by id followed by onLoopMessageAdd with the same response. That call
    /// reads the same "l" object, so the message comes back with its new text and end time.
    /// </summary>
    protected void onLoopMessageEdit(ISFSObject resp)
    {
        ISFSObject msg = resp.GetSFSObject("l");
        int id = msg.GetInt("i");
        ChatManager.RemovePublishMessage(id);
        this.onLoopMessageAdd(resp);
    }

    /// <summary>
    /// Shown when the server reports the character deleted; the text asks the player to restart the
    /// game.
    /// </summary>
    protected void onServerDeleteChar()
    {
        WarningUI.Ins().TextWarningMessage("您的角色已被系統刪除，請重新開啟遊戲。", 2.5f);//告诉玩家你的角色数据没了 请重新登录
    }
}
