/*
 * Runs a two-player networked match over Unity's UNet. Server-side methods loop over a player list
 * and send each player's connection a TargetRpc, and the matching client handler drives that
 * client's battle state, UI, camera, animation and sound. Players are tracked in two lists:
 * netPlayers on the server through AddPlayer, and clientPlayers on each client through
 * AddClientPlayer, which makes the two entries each other's target once exactly two remain. Ready,
 * RoundStarting and RoundResult set BattleSetup's game state to READY, PLAYING and END, and most
 * client handlers need localPlayer and localPlayer.target to be set already.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class MSFServerManager : NetworkBehaviour {
    public NetPlayerController localPlayer;
    /// <summary>
    /// Starts at -1, so after the first AddPlayer it is 0, the index of that player in netPlayers;
    /// RemovePlayer does not lower it.
    /// </summary>
    public int pi = -1;
    public List<NetPlayerController> netPlayers = new List<NetPlayerController>();
    /// <summary>
    /// Client-side list; entries whose objects have been destroyed compare equal to null under
    /// Unity's operator, so the loops below test or sweep them out.
    /// </summary>
    public List<NetPlayerController> clientPlayers = new List<NetPlayerController>();
    public int m_NumRoundsToWin = 5;            // The number of rounds a single player has to win to win the game
    public float m_StartDelay = 2f;             // The delay between the start of RoundStarting and RoundPlaying phases
    public float m_EndDelay = 2f;               // The delay between the end of RoundPlaying and RoundEnding phases

    public TMPro.TMP_Text m_MessageText;                // Reference to the overlay Text to display winning text, etc.

    private int m_RoundNumber;                          // Round number that is displayed on the screen
    /// <summary>
    /// The three WaitForSeconds objects are built once in Start from the float fields next to them,
    /// so changing those floats after Start does not change the waits.
    /// </summary>
    private WaitForSeconds m_SecWait;
    private float m_Second = 1;
    private WaitForSeconds m_HalfSecWait;
    private float m_HalfSecond = 0.5f;
    private WaitForSeconds m_SixHalfSecWait;
    private float m_SixHalfSecond = 6.5f;
    private ResultUI rui;
    public GyojiControlUI gyoji;

    public UINetFight uiNetFight;
    [Space(10)]
    public TMPro.TMP_Text tx_Time;
    /// <summary>
    /// Seconds counter shown in tx_Time; CountTime only ever raises it, and nothing here resets it
    /// between rounds.
    /// </summary>
    int ctime = 0;

    public bool isClientReady;

    //決めた対戦方式
    public int gameBattleType;

    //pvt 台北101trans
    public Transform taipei;
    /// <summary>
    /// Set by TargetRpcBattleStart for the client in position 1 and passed to CameraMovement to
    /// choose the stage rotation.
    /// </summary>
    bool needRotateHalfCircle = false;

    static MSFServerManager pIns;

    //server only
    public static MSFServerManager ins(){
		if (pIns == null) {
			pIns = (MSFServerManager)FindObjectOfType (typeof(MSFServerManager));
		}
		return pIns;
	}

    void Start()
    {
        m_SecWait = new WaitForSeconds(m_Second);
        m_HalfSecWait = new WaitForSeconds(m_HalfSecond);
        m_SixHalfSecWait = new WaitForSeconds(m_SixHalfSecond);

        //pvt
        if(OptionSetting.ins() && SceneTransition.ins.GetNowSceneIndex() == 4 &&  OptionSetting.ins().battleState == BattleState.PVT)
        {
            OptionSetting.ins().needToLoadPVT = true;
        }

    }

    private MSFGroup playerStaymsfGroup;
    /// <summary>
    /// Scans every spawn point, so if several share pointId the last one wins; if none matches, it
    /// returns whatever group an earlier call stored, or null before any match.
    /// </summary>
    public MSFGroup FindPlayerStayPoint(int pointId)
    {
        Debug.Log("FindPlayerStayPoint " + pointId);
        for (int i = 0; i < SpawnArena.ins().pointList.Count; i++)
        {
            if (pointId == SpawnArena.ins().pointList[i].pointId)
            {
                playerStaymsfGroup = SpawnArena.ins().pointList[i].msfGroup;
            }
        }
        return playerStaymsfGroup;
    }

    public void SetLocalPlayer(NetPlayerController player)
    {
        localPlayer = player;
        // Binds the fight panel's UINetFight to this player, so the player must be fully spawned
        // before this call.
        GameUI.ins().Panel_Fight.GetComponent<UINetFight>().Init(localPlayer);
    }

    public void AddPlayer(NetPlayerController player)
    {
        pi++;
        netPlayers.Add(player);
    }

    /// <summary>
    /// Every netPlayer whose netId matches is registered with SpawnArena as a waiting player with
    /// the given score, user and enemy role ids.
    /// </summary>
    public void CheckPlayerInfo(uint netId, int score,int userID,int enemyRoleID)
    {
        for (int i = 0; i < netPlayers.Count; i++)
        {
            if (netPlayers[i].netId.Value == netId)
            {
                SpawnArena.ins().AddMatchmakerPlayer(new MatchWatingPlayer(netPlayers[i], netId, score, userID, enemyRoleID, null,0));
            }
        }
    }

    public void AddClientPlayer(NetPlayerController player){
        Debug.Log("AddClientPlayer " + player.pointId);
        clientPlayers.Add(player);
        Debug.Log("clientPlayers count " + clientPlayers .Count);
        // With exactly two entries the players are paired at once; otherwise the sweep below first
        // removes destroyed entries.
        if (clientPlayers.Count == 2)
        {
            clientPlayers[0].target = clientPlayers[1];
            clientPlayers[1].target = clientPlayers[0];
        }else{
            // Walks backwards so RemoveAt does not skip entries, and pairs as soon as the count
            // reaches two; for example [A, null, B] keeps B at i=2, removes the null at i=1, and
            // then pairs A with B.
            for (int i = clientPlayers.Count - 1; i >= 0; i--)
            {
                if (clientPlayers[i] == null)
                    clientPlayers.RemoveAt(i);
                
                if (clientPlayers.Count == 2)
                {
                    clientPlayers[0].target = clientPlayers[1];
                    clientPlayers[1].target = clientPlayers[0];
                }
            }
        }

        // The camera follows every object tagged "Player", not only the entries in clientPlayers.
        GameObject[] player_In_Arr = GameObject.FindGameObjectsWithTag("Player");
        if (BattleSetup.ins().camController != null)
        {
            BattleSetup.ins().camController.SetTargets(player_In_Arr);
        }

        if (clientPlayers.Count == 2)
        {
            // Uses localPlayer, so SetLocalPlayer must have run before the second player arrives.
            localPlayer.TalkToPoint();
        }
    }

    public void RemovePlayer(UnetMsfPlayer player)
    {
        for (int i = 0; i < netPlayers.Count; i++)
        {
            // Matches on the MSF peer id, frees that player's spawn point through SpawnArena, and
            // then drops the player from netPlayers.
            if (netPlayers[i].msfPlayer.PeerId == player.PeerId)
            {
                SpawnArena.ins().RemovePlayerInPoint(netPlayers[i]);
                netPlayers.Remove(netPlayers[i]);
            }
        }
    }

    public void Ready(List<NetPlayerController> players){
        for (int i = 0; i < players.Count; i++)
        {
            // The list index becomes the player's position id; with two players, index 0 takes
            // position 0 and index 1 takes position 1.
            players[i].movement.NetworkposId = i;
            players[i].movement.enabled = true;
            NetworkProximityChecker npc = players[i].GetComponent<NetworkProximityChecker>();
            // Sets a visible range of 15 and clears forceHidden so each player's proximity checker
            // shows it to the other client.
            npc.visRange = 15;
            npc.forceHidden = false;
            TargetRpcReady(players[i].connectionToClient, i);
        }
    }

    [TargetRpc]
    void TargetRpcReady(NetworkConnection target, int pos){
        Debug.Log("---TargetRpcReady---");
        BattleSetup.ins().ChangeGameState(GAMESTATES.GAMESTATE_READY);
        // pos indexes BattleSetup.playerPos, so that array needs at least as many entries as the
        // list passed to Ready.
        localPlayer.transform.localPosition = BattleSetup.ins().playerPos[pos].localPosition;
        localPlayer.transform.localRotation = BattleSetup.ins().playerPos[pos].localRotation;
    }

    public void BattleStart(List<NetPlayerController> players){
        Debug.Log("BattleStart");
        for (int i = 0; i < players.Count; i++)
        {
            // Each client receives its list index as pos, and TargetRpcBattleStart uses it to
            // decide whether to mirror that client's view.
            TargetRpcBattleStart(players[i].connectionToClient, i);
        }
    }

    [TargetRpc]
    void TargetRpcBattleStart(NetworkConnection target, int pos){
        // Only when more than two entries exist does the backwards sweep drop destroyed ones and
        // re-pair the last two.
        if (clientPlayers.Count > 2)
        {
            for (int i = clientPlayers.Count - 1; i >= 0; i--)
            {
                if (clientPlayers[i] == null)
                    clientPlayers.RemoveAt(i);

                if (clientPlayers.Count == 2)
                {
                    clientPlayers[0].target = clientPlayers[1];
                    clientPlayers[1].target = clientPlayers[0];
                }
            }
        }

        if (clientPlayers.Count == 2)
        {
            for (int i = 0; i < clientPlayers.Count; i++)
            {
                // Target passive skills load only once exactly two players are paired.
                clientPlayers[i].m_Setup.LoadTargetPSkill();
            }
        }

        // The client in position 1 mirrors its view: the camera and referee turn 180 degrees, the
        // opponent's trigger field is reversed, movement input is reversed, and the taipei
        // transform is set to Euler(-90, 0, 0).
        if (pos > 0)
        {
            BattleSetup.ins().camController.CamYRotate(180);
            gyoji.Rotate180();
            localPlayer.target.fieldOfTrigger.ReverseField(180);
            localPlayer.movement.ReversePlayInput();
            taipei.rotation = Quaternion.Euler(-90, 0, 0);
            needRotateHalfCircle = true;
        }
        else
        {
            needRotateHalfCircle = false;
        }

        gyoji.Ready();

        for (int i = 0; i < clientPlayers.Count; i++)
        {
            // Clearing the constraints first and then applying FreezeRotation leaves position free
            // and rotation locked for every client player.
            clientPlayers[i].movement.rigid.constraints = RigidbodyConstraints.None;
            clientPlayers[i].movement.rigid.constraints = RigidbodyConstraints.FreezeRotation;
        }
        GameUI.ins().Panel_HUD.InitBuffUI(localPlayer.transform, localPlayer.target.transform);

        // Random.Range with int arguments excludes the maximum, so random is 1 or 2, and it is
        // passed as the "Ready" float value.
        int random = Random.Range(1,3);
        // Only UNet and PVT trigger the start protocol, close the searching panel and play the
        // ready animation; UNet shows the name banner, while PVT runs the stage camera move.
        switch (OptionSetting.ins().battleState)
        {
            case BattleState.UNet:
                StageProtocol.GetIns().startPVPBattle(localPlayer.target.userNum);
                SceneTransition.ins.CloseArenaSearchingPanel();
                StartCoroutine(DisplayName());
                localPlayer.anim.UpdateAnimationValues(AnimType.SetFloat, "Ready", 0, random);
                break;

            case BattleState.PVT:
                RankGameProtocol.GetIns().startRankGamePVP(localPlayer.target.userNum);
                SceneTransition.ins.CloseArenaSearchingPanel();
                StartCoroutine(CameraMovement(needRotateHalfCircle));
                localPlayer.anim.UpdateAnimationValues(AnimType.SetFloat, "Ready", 0, random);
                break;
        }
    }

    IEnumerator CameraMovement(bool needRotateHalfCircle)
    {
        // Waits one second, then lets the camera controller rotate around the stage, a half circle
        // when needRotateHalfCircle is true.
        yield return m_SecWait;
        BattleSetup.ins().camController.RotateAroundStage(needRotateHalfCircle);
        yield return m_SixHalfSecond;
    }


    IEnumerator DisplayName()
    {
        // After half a second, shows the local player's name on the left, "VS" in the middle, and
        // the opponent on the right.
        yield return m_HalfSecWait;

        uiNetFight.PVPName.gameObject.SetActive(true);
        uiNetFight.PVPName.SetName(uiNetFight.PVPName.tx_playOne,uiNetFight.PVPName.tx_playOne_shadow, localPlayer.Name);
        uiNetFight.PVPName.SetName(uiNetFight.PVPName.tx_vs, uiNetFight.PVPName.tx_vs_shadow, "VS");
        uiNetFight.PVPName.SetName(uiNetFight.PVPName.tx_playtwo,uiNetFight.PVPName.tx_playtwo_shadow, localPlayer.target.Name);
    }

    public void DisplayPVTName(List<NetPlayerController> players)
    {
        for (int i = 0; i < players.Count; i++)
        {
            TargetRpcDisplayPVTName(players[i].connectionToClient);
        }
    }

    [TargetRpc]
    void TargetRpcDisplayPVTName(NetworkConnection target)
    {
        uiNetFight.PVTName.gameObject.SetActive(true);
        uiNetFight.PVTName.SetPVTPlayer_One_Name(localPlayer.Name, localPlayer.m_Setup.rankName,localPlayer.m_Setup.winCount,localPlayer.m_Setup.loseCount);
        uiNetFight.PVTName.SetPVTPlayer_Two_Name(localPlayer.target.Name, localPlayer.target.m_Setup.rankName, localPlayer.target.m_Setup.winCount, localPlayer.target.m_Setup.loseCount);

        GameUI.ins().Panel_HUD.HUDUIDown();
    }

    public void RoundStarting(List<NetPlayerController> players){
        for (int i = 0; i < players.Count; i++)
        {
            TargetRpcRoundStarting(players[i].connectionToClient);
        }
    }

    [TargetRpc]
    void TargetRpcRoundStarting(NetworkConnection target){
        Debug.Log("---TargetRpcRoundStarting---");

        // As soon as the round starts reset the players and make sure they can't move.
        ResetAllPlayers();
        // Passing false disables all control, not only movement input.
        DisablePlayerControl(false);

        // Increment the round number and display text showing the players what round it is.
        m_RoundNumber++;
        // Countdown sound index 0 is played together with the start text.
        OptionSetting.ins().setAudio.PlayCountDown(0);
        SendMsg("始め");

        if (OptionSetting.ins().battleState == BattleState.UNet)
        {
            uiNetFight.PVPName.gameObject.SetActive(false);
        }
        else
        {
            uiNetFight.PVTName.gameObject.SetActive(false);
        }

        gyoji.leave();
        BattleSetup.ins().ChangeGameState(GAMESTATES.GAMESTATE_PLAYING);
        BattleSetup.ins().battleController.CalibrateAccelerometer();
        localPlayer.anim.UpdateAnimationValues(AnimType.SetBool, "Fight", 0, 0f, boolv: true);

        StartCoroutine(ClientRoundStartingFade());
    }

    private IEnumerator ClientRoundStartingFade()
    {
        // Initialise the timer to zero.
        float elapsedTime = 0f;
        // With the default m_StartDelay of 2 the fade lasts 1.5 s, and players are reset every
        // frame for the first half, here 0.75 s; if m_StartDelay is 0.5 or less the loop never
        // runs.
        float wait = m_StartDelay - 0.5f;

        while (elapsedTime < wait){
            elapsedTime += Time.deltaTime;

            if ((elapsedTime / wait) < 0.5f)
                ResetAllPlayers();

            // ... return until the next frame.
            yield return null;
        }
    }

    public void RoundPlaying(List<NetPlayerController> players){
        for (int i = 0; i < players.Count; i++)
        {
            TargetRpcRoundPlaying(players[i].connectionToClient);
        }
    }

    [TargetRpc]
    void TargetRpcRoundPlaying(NetworkConnection target){
        // Control is restored here, after the start delay the server keeps between RoundStarting
        // and RoundPlaying.
        Debug.Log("---TargetRpcRoundPlaying---");
        // Now the players are ready to move.
        EnablePlayerControl();

        // Clear the text from the screen.
        SendMsg(string.Empty);

    }

    public void RoundResult(List<NetPlayerController> players, string winnerId, int gameTime, byte winMethod)
    {
        float winnerHp = 0;
        float loserHp = 0;

        for (int i = 0; i < players.Count; i++)
        {
            // Any player whose gameID differs from winnerId counts as the loser; if none matches
            // winnerId, winnerHp stays 0.
            if (players[i].gameID == winnerId)
                winnerHp = players[i].hpNRage.healthPoint;
            else
                loserHp = players[i].hpNRage.healthPoint;
        }

        for (int i = 0; i < players.Count; i++){
            TargetRpcResult(players[i].connectionToClient, winnerId, winnerHp, loserHp, gameTime, winMethod);
        }
    }

    [TargetRpc]
    public void TargetRpcResult(NetworkConnection target, string winnerId, float winnerHp, float loserHp, int gameTime, byte winMethod){
        Debug.Log("---TargetRpcResult---");
        gyoji.comeBack();
        uiNetFight.emotionUI.gameObject.SetActive(false);
        // The winner is decided by comparing gameID strings: the winner's side plays ResultAction
        // 1 and the loser's side 2, and only the winning client writes a battle log; the target is
        // checked first because the opponent may already be destroyed.
        if (winnerId == localPlayer.gameID)
        {
            localPlayer.anim.ResultAction(1);
            if (localPlayer.target)
                localPlayer.target.anim.ResultAction(2);

            gyoji.LeftWin();
            GameUI.ins().panel_ResultEx.Show(1);
            StartCoroutine(ExScoreManager.GetIns().WriteBattleLog(PlayerManager.ins().selectPoliticianID, PlayerManager.ins().enemyPoliticianID, PlayerManager.ins().selectPoliticianID, 1));

            localPlayer.voice.Result(true);
            if (localPlayer.target)
                localPlayer.target.voice.Result(false);
        }
        else
        {
            localPlayer.anim.ResultAction(2);
            if (localPlayer.target)
                localPlayer.target.anim.ResultAction(1);

            gyoji.RightWin();
            GameUI.ins().panel_ResultEx.Show(2);

            localPlayer.voice.Result(false);
            if (localPlayer.target)
                localPlayer.target.voice.Result(true);
        }

        // Passing true blocks only movement input before the state moves to END.
        DisablePlayerControl(true);
        BattleSetup.ins().ChangeGameState(GAMESTATES.GAMESTATE_END);
    }

    /// <summary>
    /// Waits two seconds, then reports the outcome through the protocol that matches the current
    /// battle state; other states send nothing.
    /// </summary>
    IEnumerator WaitAndShowReward(int userNum, bool win, int selfHp, int targetHp, int time, byte winMethod=0)
    {
        yield return new WaitForSeconds(2);

        Debug.Log("-----GameID target . userNum : " + userNum);

        switch (OptionSetting.ins().battleState)
        {
            case BattleState.UNet:
                StageProtocol.GetIns().getPVPBattleResult(userNum, win, selfHp, targetHp, time,winMethod);
                break;

            case BattleState.PVT:
                RankGameProtocol.GetIns().endRankGamePVP(userNum, win, selfHp, targetHp, time,winMethod);
                break;
        }
    }

    public void FightCountTime(List<NetPlayerController> players, bool count)
    {
        for (int i = 0; i < players.Count; i++)
        {
            TargetRpcCountTime(players[i].connectionToClient, count);
        }
    }

    [TargetRpc]
    public void TargetRpcCountTime(NetworkConnection target, bool count)
    {
        // The coroutine is started by its name so that StopCoroutine with the same name can stop
        // it.
        if (count)
            StartCoroutine("CountTime");
        else
            StopCoroutine("CountTime");
    }

    /// <summary>
    /// Each pass shows ctime, waits a second, adds one and starts a fresh copy, so 0 is shown first
    /// and 1 a second later; it stops once the game state is END.
    /// </summary>
    IEnumerator CountTime()
    {
        if (BattleSetup.ins().GameState != GAMESTATES.GAMESTATE_END)
        {
            tx_Time.text = ctime.ToString();
            yield return m_SecWait;
            ctime++;
            StartCoroutine("CountTime");
        }
    }

    public void GameFinished(){
        // Sends the local player's spawn point id to the server, which looks up that point's group
        // and calls CheckNReset on it.
        CmdGameFinished(localPlayer.pointId);
    }

    [Command]
    void CmdGameFinished( int pointId){
        MSFGroup p = FindPlayerStayPoint(pointId);
        p.CheckNReset();
    }

    public void SendMsgToAllPlayer(string msg)
    {
        RpcSendMsg(msg);
    }

    public void SendMsgToCertainPlayer(NetPlayerController player, string msg)
    {
    }

    public void SendMsgToGroupPlayer(List<NetPlayerController> players,byte msg)
    {
        for(var i = 0; i < players.Count; i++)
        {
            // The same byte picks the countdown sound and, through ToString, the localization key;
            // for example 3 plays countdown 3 and shows the text for key "3".
            TargetRpcSendMsg(players[i].connectionToClient, msg);
        }
    }

    [ClientRpc]
    public void RpcSendMsg(string msg)
    {
        Debug.Log(msg);
    }

    [TargetRpc]
    public void TargetRpcSendMsg(NetworkConnection target,byte msg)
    {
        OptionSetting.ins().setAudio.PlayCountDown(msg);
        SendMsg(Localization.ins().Get_Text(msg.ToString()));
    }

    void ResetAllPlayers(){
        for (int i = 0; i < clientPlayers.Count; i++)
        {
            if (clientPlayers[i] != null)
                clientPlayers[i].Reset();
        }
    }

    void EnablePlayerControl(){
        for (int i = 0; i < clientPlayers.Count; i++)
        {
            if (clientPlayers[i] != null)
                clientPlayers[i].EnableControl();
        }
    }

    void DisablePlayerControl(bool onlyDisableMoveInput=false){
        for (int i = 0; i < clientPlayers.Count; i++)
        {
            if(clientPlayers[i] != null)
                clientPlayers[i].DisableControl(onlyDisableMoveInput);
        }
    }

    public void DoNormalAttack(List<NetPlayerController> players){
        for (int i = 0; i < players.Count; i++)
        {
            TargetRpcDoNormalAttack(players[i].connectionToClient);
        }
    }

    [TargetRpc]
    void TargetRpcDoNormalAttack(NetworkConnection target){
        // Each client adds BattleSetup.collisionRageAdd to its own rage and then fires its normal
        // skill.
        localPlayer.hpNRage.UpdateRgValues(BattleSetup.collisionRageAdd);
        localPlayer.skill.DoNormalSkill();
    }

    public void SendMsg(string msg)
    {
        // The shared overlay text; an empty string clears it.
        m_MessageText.text = msg;
    }

    [ClientRpc]
    public void RpcTry1(){
        Debug.Log(" from server!! ");
    }

    [TargetRpc]
    public void TargetRpcTry1(NetworkConnection target, int v)
    {
        Debug.Log(" He He He!! ");
    }

    //client only

    //----- Disconnects -----
    public void StopClient(){
        // StopClient, ClientDisconnect and KeyDisConnect all call NetGameServer's StopClient.
        NetGameServer.ins().StopClient();
    }

    public void ClientDisconnect(){
        NetGameServer.ins().StopClient();
    }

    [Command]
    void CmdClientDisconnect(uint netId)
    {
        localPlayer.connectionToClient.Disconnect();
    }

    public void CancelSearch()
    {
        // Does nothing when no local player has spawned yet.
        if (localPlayer == null)
        {
            return;
        }
        localPlayer.CancelSearch();
    }

    //戦うゲームボット
    public void AbleToFightWithBot(NetPlayerController player)
    {
        // The server tells this one client to fight a bot, and the client handles it by reporting
        // the game server as disconnected.
        TargetRpcFightWithBot(player.connectionToClient );
    }

    [TargetRpc]
    public void TargetRpcFightWithBot(NetworkConnection targetv)
    {        
        Debug.LogWarning("MSFServerManager TargetRpcFightWithBot");
        PlayerNetworkState.ins().GameServerDisconnected();
      
    }

    public void TryToFightBot()
    {
        // Without a local player, shows a 2.5 s warning and returns to the menu through the arena
        // panel instead of asking for a bot match.
        if (localPlayer == null)
        {
            Debug.LogWarning("MSFServerManager , TryToFightBot , localPlayer = null");
            WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_GSNotReady,2.5f);
            SceneTransition.ins.loadArenaPanel.ToMenu(RemoveMatchType.normal);
            
            return;
        }
        localPlayer.TryToFightBot();
    }

    public void KeyDisConnect()
    {
        NetGameServer.ins().StopClient();
    }

    void Disconnected()
    {
        Debug.Log("---Disconnected---");
    }
    //----- Disconnects END -----

    void UNetVersion()
    {
    }
}
