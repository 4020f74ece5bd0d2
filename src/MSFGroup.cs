/*
 * Runs a two-player match for an ArenaPoint. When AddPlayer brings the count to the point's
 * maxPlayers, it places the players, aims them at each other, signals ready and starts GameLoop.
 * GameLoop waits for two client confirmations, then sends a 3-2-1 countdown. RoundPlaying polls
 * until one fighter is left and fires normal attacks at close range. A winner, set by
 * ReciveHpNOutState or by health, is reported with the round time. Reset stops every coroutine,
 * clears this state and resets the point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MSFGroup : MonoBehaviour {


    public List<NetPlayerController> players = new List<NetPlayerController>();

    public ArenaPoint point;
	public RingDetector detector;
	public Collider ringCollider;
	public float m_StartDelay = 2f;
	public float m_EndDelay = 2f;
	private float m_Second = 1f;
	private float m_ToReset = 3f;
	private WaitForSeconds m_TwoSecWait;
	private WaitForSeconds m_EndWait;
	private WaitForSeconds m_SecWait;
	private WaitForSeconds m_ToResetWait;
	public bool gameStart;
	private bool end = false;
	private bool playerFinished = false;
	public int clientPlayers = 0;
	private int numTanksLeft = 0;
	private bool hasWinner = false;


	private WaitForSeconds m_EightWait;


	private NetPlayerController winner;
	private NetPlayerController loser;
	private byte winMethod;
    private int ctimeStart = 0;
    private int ctime = 0;
    private int ctimeEnd = 0;
	
	private int gameBattleType;


	private float durationAmount = 0;
	private int collisionCount = 0;

	/// <summary>
	/// Cooldown length in seconds between close-range attacks; see DetectPlayersDistance.
	/// </summary>
	private int cd = 1;

	private bool ableDoNext = true;

	void Start () {
        
        // Waits are built once here, so changing m_StartDelay or m_EndDelay after Start does not
        // change them.
        m_TwoSecWait = new WaitForSeconds (m_StartDelay);
		m_EndWait = new WaitForSeconds (m_EndDelay);
		m_SecWait = new WaitForSeconds (m_Second);
		m_ToResetWait = new WaitForSeconds (m_ToReset);
		m_EightWait = new WaitForSeconds (8f);
		gameBattleType = SpawnArena.ins ().gameBattleType;
	}

    public void AddPlayer(NetPlayerController player)
    {

        players.Add(player);
        Debug.Log("---MSFGroup players count " + players.Count);
        // Uses equality, so only the join that reaches maxPlayers starts a match. Indices 0 and 1
        // below require maxPlayers of at least 2.
        if (players.Count == point.maxPlayers)
        {
            // ready timing
            for (int i = 0; i < players.Count; i++)
            {
                players[i].transform.localPosition = BattleSetup.ins().playerPos[i].localPosition;
                players[i].transform.localRotation = BattleSetup.ins().playerPos[i].localRotation;

                players[i].GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
                // The two assignments end with position free and rotation frozen.
                players[i].GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
            }

            players[0].target = players[1];
            players[1].target = players[0];

            MSFServerManager.ins().Ready(players);
            gameStart = true;
            StartCoroutine(GameLoop());
        }
    }
    public void RemovePlayer(NetPlayerController player)
    {
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i] == player)
            {
                players.Remove(players[i]);
            }
        }
    }
    private IEnumerator GameLoop()
    {
		// clientPlayers is public and zeroed only by Reset; this polls once per frame until it
		// reaches 2.
		while (clientPlayers < 2) {
			yield return null;
		}

		// Type 0 waits 1 s, starts the battle, then waits m_StartDelay (2 s by default). Type 1
		// waits 1 s, starts the battle, waits 8 s, then shows names. Any other type goes straight
		// to the countdown.
		if(SpawnArena.ins().gameBattleType == 0){
			yield return m_SecWait; 
			MSFServerManager.ins ().BattleStart (players);
			yield return m_TwoSecWait;  
		}else if(SpawnArena.ins().gameBattleType == 1){
			yield return m_SecWait; 

			MSFServerManager.ins ().BattleStart (players);
			yield return m_EightWait;  
			
			MSFServerManager.ins ().DisplayPVTName (players);
		}

		// Sends the countdown values 3, 2, 1, each followed by one second.
		MSFServerManager.ins().SendMsgToGroupPlayer(players,3);
		
		yield return m_SecWait; 
		
		MSFServerManager.ins().SendMsgToGroupPlayer(players,2);
		
		yield return m_SecWait; 
		
		MSFServerManager.ins().SendMsgToGroupPlayer(players,1);
		
		yield return m_SecWait; 

		yield return StartCoroutine (RoundStarting ());
		yield return StartCoroutine (RoundPlaying ());
	
		
		if ((MSFServerManager.ins()) == null) {
			Debug.Log ("MSFGroup MSFServerManager Null");
		}
		if (players == null) {
			Debug.Log ("MSFGroup players Null");
		}
		// RoundPlaying can end without a winner, for example when both players reach zero health.
		// Reset(true) then clears the group and the point without disconnecting players.
		if (winner == null) {
			Debug.Log ("winner == null");
			Reset (true);
			yield break;
		}
		
		yield return StartCoroutine (RoundCheckResult ());

		MSFServerManager.ins ().RoundResult (players, winner.gameID, ctime, winMethod);
		yield return StartCoroutine (RoundEnding ());

		if (end) {
			Debug.Log ("Point " + point.pointId + " Done");
		} else {
			Debug.Log ("Fight!!!");
			StartCoroutine (GameLoop ());
		}

		// FinishedGame waits m_ToReset (3 s), then Reset(false) makes the point disconnect both
		// clients.
		yield return StartCoroutine(FinishedGame());

	}

	private IEnumerator RoundStarting()
	{	
	
        ctimeStart = SpawnArena.ins().serverTime;

        MSFServerManager.ins().FightCountTime(players,true);
        Debug.Log("GameLoop RoundStarting!!!");
		MSFServerManager.ins().RoundStarting(players);
		yield return m_TwoSecWait;
	}
	
	
	private IEnumerator RoundPlaying()
	{
		MSFServerManager.ins().RoundPlaying (players);
        Debug.Log("GameLoop RoundPlaying!!!");
		while (!OnePlayerLeft ()) {
			DetectPlayersDistance ();
			yield return null;
		}
	}

	private IEnumerator RoundCheckResult()
	{
          
        ctimeEnd = SpawnArena.ins().serverTime;
        // Round time in server-time units, e.g. start 100 and end 145 give 45.
        ctime = ctimeEnd - ctimeStart;

        MSFServerManager.ins().FightCountTime(players, false);
        yield return null;
	}
	private IEnumerator RoundEnding()
	{
		yield return m_SecWait;
        end = true;
	}

    /// Round End
    private IEnumerator FinishedGame()
    {
        yield return m_ToResetWait;
		Reset(false);
	}
	
	private bool OnePlayerLeft()
	{
		// Once a winner is reported, this forces the count to 1 so RoundPlaying exits on its next
		// poll.
		if(hasWinner){
			numTanksLeft = 1;
		}else{
	
		
			numTanksLeft = 0;
			
			for(int i = 0; i < players.Count; i++)
			{
				if(players[i].hpNRage.m_ZeroHealthHappened == false)
					numTanksLeft ++;
			}
			
			// A winner is taken from health only when the list holds a single player; with two
			// players, winner comes from ReciveHpNOutState.
			if(players.Count == 1){
	
			   for(int i = 0;i<players.Count;i++){
					if(players[i].hpNRage.m_ZeroHealthHappened == false)
				      winner = players[i]; 
				}
			}
		}
		// Zero survivors also ends the round.
		return numTanksLeft <= 1;
	}

	public void ReciveHpNOutState(string gameId,byte winMethod){
        Debug.Log("ReciveHpNOutState 0 " + gameId +" , "+ players.Count);
		// The first report after the game starts decides the result; later reports are ignored
		// until Reset.
		if (hasWinner == true || gameStart == false)
			return;
        for (int j = 0; j < players.Count; j++)
        {
            Debug.Log("ReciveHpNOutState 1 " + players[j].gameID);
        }
        // Here gameId names the loser, and every other player in the list becomes winner.
        if (loser == null) {
            for (int i = 0; i < players.Count; i++) {
                if (gameId == players [i].gameID) {
                    loser = players [i];
                } else {
                    winner = players [i];
                }
            }
            hasWinner = true;
		} else {
			for(int i = 0; i < players.Count;i++){
				if (gameId == players [i].gameID) {
					winner = players [i];
				}
			}
			hasWinner = true;
		}

		this.winMethod = winMethod;
	}


      public void DetectPlayer(NetPlayerController player){
        // Reports the given player as the loser, with win method 1.
        ReciveHpNOutState(player.gameID, 1);
      }

	public void CheckNReset(){
		playerFinished = true;
	}

	public void Reset(bool noWinner = false){
        // Stops GameLoop and any nested round coroutine, so Reset is valid mid-round. When
        // FinishedGame calls it, FinishedGame stops too.
        StopAllCoroutines();
        Debug.Log("======= Reset ");
        playerFinished = false;
		gameStart = false;
		end = false;
		winner = null;
		loser = null;
		clientPlayers = 0;
        numTanksLeft = 0;
        hasWinner = false;

        players.Clear ();

		// noWinner becomes ArenaPoint's gameEnd: true skips disconnecting, false disconnects.
		point.Reset (noWinner);
	}


	private void DetectPlayersDistance(){
		if (players [0]) {
			if(!ableDoNext)
			{
				
				// Advances at 1/cd per second, so with cd = 1 attacks reopen after just over one
				// second, and with cd = 2 after two.
				durationAmount += (1.0f/cd) * Time.deltaTime;
				if(durationAmount>1){
					ableDoNext = true;
					durationAmount = 0;
				}
			}else{
                    if ((players[0] != null && players[1] != null))
                    {
                    // Within 3.5 units, one normal attack is sent for both players, and then the
                    // cooldown starts.
                    if (Vector3.Distance (players [0].transform.position, players [1].transform.position) <= 3.5f) {
							MSFServerManager.ins().DoNormalAttack(players);
	                    ableDoNext = false;
                        }
                    }
                    else {
                        Debug.Log("MSFGroup players = null");
                        // A destroyed player in either slot marks the match as ended.
                        end = true;
                    }
			}
		}
	}
}
