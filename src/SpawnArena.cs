/*
 * Runs the server-side matchmaker and arena allocation as a scene-persistent singleton. Players
 * are recorded in totalPlayers and queued by matchID in one of three politiciansWaiting
 * dictionaries. MatchmakerCoroutine periodically pairs a queued player with another in the same
 * queue whose enemyID equals its userID. SearchPoint then places the pair in an idle pooled
 * ArenaPoint, or spawns a new one spaced along the x axis. Queue access is wrapped in locks on the
 * dictionaries themselves, and leaving or client checks remove players from the queues.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using PathologicalGames;
using UnityEngine.UI;
using Barebones.MasterServer;
using Barebones.Networking;

public class matchClass
{
    public Dictionary<uint, MatchWatingPlayer> playersWaiting = new Dictionary<uint, MatchWatingPlayer>();
    public List<MatchWatingPlayer> player = new List<MatchWatingPlayer>();

    //don't use
    public void AddPlayer(MatchWatingPlayer player)
    {
        playersWaiting.Add(player.UnetId, player);
        politicianType pt = (politicianType)(player.userID - 10001);
        politicianType pet = (politicianType)(player.enemyID - 10001);
    }

    public void removePlayer()
    {

    }

    //don't use
    public void GetSertainMatchLIst(politicianMatchType pmt)
    {
    }
}

public class SpawnArena : MonoBehaviour
{
    int playerAmount = 0;

    public int pointAmount = 0;

    public Text tx_pointAmount = null;

    int pointsDistance = 100;
    public Transform pointPref = null;
    public List<ArenaPoint> pointList = new List<ArenaPoint>();                                  //玩家列表

    /// <summary>
    /// Keyed by UnetId. It holds every player that has been queued, and it is the table
    /// FindMatchWatingPlayer searches by PeerId.
    /// </summary>
    protected Dictionary<uint, MatchWatingPlayer> totalPlayers = new Dictionary<uint, MatchWatingPlayer>();
    protected Dictionary<uint, MatchWatingPlayer> playersWaiting = new Dictionary<uint, MatchWatingPlayer>();      //队伍玩家列表    
    /// <summary>
    /// One queue per matchID, indexed directly by player.matchID. Start creates exactly three, so
    /// valid indices are 0 to 2.
    /// </summary>
    protected List<Dictionary<uint, MatchWatingPlayer>> politiciansWaiting = new List<Dictionary<uint, MatchWatingPlayer>>();


    public int serverTime = 0;

    public event Action<int> WaitingPlayersChanged;

    public Text tx_playerAmount = null;

    public Text tx_playersWaitingAmount = null;

    public Text tx_playersMatchAmount = null;

    /// <summary>
    /// 一場比賽幾個玩家
    /// </summary>
    public int PlayersPerMatch = 2;

    /// <summary>
    /// 每幾秒跑一次?
    /// </summary>
    public float PollFrequency = 2;

    /// <summary>
    /// 是否為好友對戰
    /// </summary>
    bool isFPVP = false;

    /// <summary>
    /// 進場戰鬥的人數紀錄 int,多人戰鬥與單人戰鬥
    /// </summary>
    public int gameBattleType = 0;


    public void test(int match)
    {
        switch (match)
        {
            case (int)politicianMatchType.AccMean:

                break;
            case (int)politicianMatchType.Mainstream:

                break;
        }
    }


    WaitForSeconds waitSec;
    int ix = 2;
    /// <summary>
    /// Holds the single live instance; Awake sets it and ins() falls back to a scene search.
    /// </summary>
    static SpawnArena pIns;

    public static SpawnArena ins()
    {
        if (pIns == null)
        {
            pIns = (SpawnArena)FindObjectOfType(typeof(SpawnArena));
        }
        return pIns;
    }

    /// <summary>
    /// The first instance claims pIns and persists across scene loads. Any later copy destroys its
    /// own GameObject, which keeps the matchmaker state in one place.
    /// </summary>
    void Awake()
    {
        if (pIns == null)
        {
            pIns = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            if (this != pIns)
            {
                DestroyObject(gameObject);
            }
        }
    }

    // Use this for initialization
    public void Start()
    {
        waitSec = new WaitForSeconds(1);
        Debug.Log("--- GameServer Initialize ---");
        if (Msf.Args.IsProvided("-msfGameBattleType"))//single 1 double 2
        {
            // -1 is used when the flag is present but its value cannot be read as an int.
            gameBattleType = Msf.Args.ExtractValueInt("-msfGameBattleType", -1);
            Debug.Log("gameBattleType : " + gameBattleType);
        }

        // The queues must exist before the coroutines start, because every matchmaking method
        // indexes politiciansWaiting by matchID.
        for (int i = 0; i < 3; i++)
        {
            politiciansWaiting.Add(new Dictionary<uint, MatchWatingPlayer>());
        }

        //一開始執行選人
        StartCoroutine(MatchmakerCoroutine());
        StartCoroutine(CountTime());
    }

    protected IEnumerator MatchmakerCoroutine()
    {
        float frequency = PollFrequency;

        while (true)
        {
            yield return new WaitForSeconds(frequency);

            bool started = TryToStartAPVTMatch();

            // After a successful match the next poll comes after 0.1 s, so a backlog drains
            // quickly. Otherwise it waits PollFrequency seconds again.
            frequency = !started ? PollFrequency : 100f / 1000f;
        }
    }

    private IEnumerator CountTime()
    {
        while (true)
        {
            yield return waitSec;
            // serverTime counts whole seconds since Start, reusing the cached one-second wait.
            serverTime++;
        }
    }

    #region player
    /// <summary>
    /// 1.登入server
    /// </summary>
    /// <param name="player"></param>
    public void OnPlayerJoined(NetPlayerController player)
    {
        playerAmount++;
        Debug.Log("OnPlayerJoined - player amount = " + playerAmount);
        MSFServerManager.ins().AddPlayer(player);
    }

    public void OnPlayerLeft(UnetMsfPlayer player = null)
    {
        Debug.Log("OnPlayerLeft !");
        playerAmount--;
        if (player == null)
        {
            Debug.Log("OnPlayerLeft - player = null......");
            return;
        }
        // Queue removal must come before the totalPlayers removal below, because
        // RemoveMatchmakerPlayer finds the player's matchID through totalPlayers.
        RemoveMatchmakerPlayer(player);
        MSFServerManager.ins().RemovePlayer(player);

        lock (totalPlayers)
        {
            for (int i = 0; i < totalPlayers.Count; i++)
            {
                uint user = totalPlayers.Keys.ElementAt(i);
                MatchWatingPlayer playerWaiting = totalPlayers[user];
                if (playerWaiting.Player.msfPlayer.PeerId == player.PeerId)
                {
                    totalPlayers.Remove(user);
                    break;
                }
            }
        }
    }
    #endregion
    /// <summary>
    /// Scans totalPlayers for the entry whose player has this PeerId. It returns that entry, or
    /// null once the last key has been compared without a match.
    /// </summary>
    public MatchWatingPlayer FindMatchWatingPlayer(int PeerId)
    {
        lock (totalPlayers)
        {
            for (int i = 0; i < totalPlayers.Count; i++)
            {
                findUser = totalPlayers.Keys.ElementAt(i);
                findPlayer = totalPlayers[findUser];
                if (findPlayer.Player.msfPlayer.PeerId == PeerId)
                {
                    hasfind = true;
                    break;
                }
                else if (i == totalPlayers.Count - 1)
                {
                    hasfind = false;
                    break;
                }
            }
        }
        if (hasfind == true)
            return findPlayer;
        else
            return null;
    }

    /// <summary>
    /// Scratch state for FindMatchWatingPlayer, kept as fields and overwritten by each search.
    /// </summary>
    uint findUser = 0;
    MatchWatingPlayer findPlayer = null;
    bool hasfind = false;
    #region Matchmaker
    #region match
    /// <summary>
    /// 增加玩家到 playersWaiting        
    /// </summary>
    public void AddMatchmakerPlayer(MatchWatingPlayer player)
    {
        //只有當totalPlayers資料裡面沒有這個玩家才做加入動作
        lock (totalPlayers)                                         //totalPlayers = 開server開始產生的所有玩家資料             
        {
            // Re-queuing an already known player keeps its first totalPlayers entry; only the
            // queue insert below runs again.
            if (!totalPlayers.ContainsKey(player.UnetId))
            {
                totalPlayers.Add(player.UnetId, player);
            }
        }

        var match = player.matchID;
        Debug.Log("player.ChallengeRank  " + match);
        // Queue membership is keyed by UnetId, so a duplicate add leaves a single entry.
        lock (politiciansWaiting[match])
        {
            if (!politiciansWaiting[match].ContainsKey(player.UnetId))
            {
                politiciansWaiting[match].Add(player.UnetId, player);
            }
        }

    }

    /// <summary>
    /// 移除指定玩家資料
    /// 1.以UI按鈕觸發
    /// </summary>
    /// <param name="unetId"></param>
    public void RemoveMatchmakerPlayer(uint unetId, RemoveMatchType rMatchType = RemoveMatchType.normal, int matchID = 0)
    {

        // Locking the specific queue serialises removal against matching, which also locks the
        // same dictionary.
        lock (politiciansWaiting[matchID])
        {
            if (politiciansWaiting[matchID].ContainsKey(unetId))
            {
                switch (rMatchType)
                {
                    case RemoveMatchType.bot:

                        break;
                    case RemoveMatchType.normal:

                        break;
                    case RemoveMatchType.pvbot:

                        break;
                    case RemoveMatchType.timer:

                        break;
                }
                politiciansWaiting[matchID].Remove(unetId);
                Debug.Log("------------------------RemoveMatchmakerPlayer---" + rMatchType.ToString() + "---------------------------");
            }
            else
            {
                Debug.Log("------------------------RemoveMatchmakerPlayer---??????-------------------------- - ");
            }
        }

    }

    /// <summary>
    /// 移除指定玩家資料
    /// 1.以UI按鈕觸發
    /// </summary>
    /// <param name="player"></param>
    public void RemoveMatchmakerPlayer(UnetMsfPlayer player)
    {
        // A player who leaves before sending its fighter was never queued.
        MatchWatingPlayer waiting = FindMatchWatingPlayer(player.PeerId);
        if (waiting == null)
            return;
        // The stored matchID picks which of the three queues to scan.
        var match = waiting.matchID;
        lock (politiciansWaiting[match])
        {
            for (int i = 0; i < politiciansWaiting[match].Count; i++)
            {
                uint unetId = politiciansWaiting[match].Keys.ElementAt(i);
                MatchWatingPlayer playerWaiting = politiciansWaiting[match][unetId];
                if (playerWaiting.Player.msfPlayer.PeerId == player.PeerId)
                {
                    politiciansWaiting[match].Remove(playerWaiting.Player.netId.Value);
                }
            }
        }
    }
    #endregion
    #region bot rule
    /// <summary>
    /// 檢查玩家是否在匹配狀態
    /// 客戶端呼叫
    /// </summary>
    /// <param name="netid"></param>
    /// <param name="matchID"></param>
    public void CheckIsInWaitingList(uint netid, int matchID)
    {
        // There are three outcomes. A queued player not yet matched is dequeued. A player known
        // only in totalPlayers is disconnected and forgotten. Anyone else is only logged.
        if (politiciansWaiting[matchID].ContainsKey(netid))
        {
            lock (politiciansWaiting[matchID])
            {
                if (politiciansWaiting[matchID][netid].isMatch == false)//沒有比賽才要踢出
                {
                    RemoveMatchmakerPlayer(netid, RemoveMatchType.pvbot, matchID);
                    Debug.Log("[ CheckFightWithBot ] RemoveMatchmakerPlayer...");
                }
                else
                {
                    Debug.Log("[ CheckFightWithBot ] Matching...");
                }
            }
        }
        else if (totalPlayers.ContainsKey(netid))
        {
            totalPlayers[netid].Player.connectionToClient.Disconnect();
            totalPlayers.Remove(netid);
        }
        else
        {
            Debug.Log("[ CheckIsInWaitingList ] not in playersWaiting");
        }
    }
    /// <summary>
    /// 檢查玩家是否在匹配狀態
    /// 客戶端呼叫
    /// </summary>
    /// <param name="netid"></param>
    /// <param name="matchID"></param>
    public void CheckFightWithBot(uint netid, int matchID)
    {
        if (politiciansWaiting[matchID].ContainsKey(netid))
        {
            lock (politiciansWaiting[matchID])
            {
                if (politiciansWaiting[matchID][netid].isMatch == false)//沒有比賽才要踢出
                {
                    // The player is handed over to bot play before being dequeued, and only while
                    // isMatch is still false.
                    MSFServerManager.ins().AbleToFightWithBot(politiciansWaiting[matchID][netid].Player);
                    RemoveMatchmakerPlayer(netid, RemoveMatchType.pvbot, matchID);
                    Debug.Log("[ CheckFightWithBot ] RemoveMatchmakerPlayer...");
                }
                else
                {
                    Debug.Log("[ CheckFightWithBot ] Matching...");
                }
            }
        }
        else if (totalPlayers.ContainsKey(netid))
        {
            Debug.Log("[ CheckFightWithBot ] in totalPlayers");
            totalPlayers.Remove(netid);
        }
        else
        {
            Debug.Log("[ CheckFightWithBot ] not in playersWaiting");
        }
    }
    #endregion
    #region matchmaker
    /// <summary>
    /// 一對一進場
    /// </summary>
    /// <returns></returns>
    private bool TryToStartAMatch()//match
    {
        // Pairs from playersWaiting by score instead of by enemy ID, requiring at least
        // PlayersPerMatch entries.
        if (playersWaiting.Count < PlayersPerMatch)
        {
            return false;
        }
        else
        {
            Debug.Log("Matchmaker " + playersWaiting.Count);
        }

        var usersInMatch = new List<MatchWatingPlayer>();
        int userAmount = 0;
        bool found = false;
        lock (playersWaiting)
        {
            while (true)
            {
                var playerInMatch = playersWaiting.Keys.LastOrDefault();

                var player = playersWaiting[playerInMatch];

                player.isMatch = true;
                RemoveMatchmakerPlayer(playerInMatch);
                usersInMatch.Add(player);
                userAmount++;
                for (int i = 1; i < playersWaiting.Count; i++)
                {
                    uint otherPlayerId = playersWaiting.Keys.ElementAt(i);

                    MatchWatingPlayer playerComparison = playersWaiting[otherPlayerId];
                    // A candidate is accepted when the absolute score gap is below the player's
                    // ScoreRangeSize. For example, scores 1200 and 1150 give 50, which passes a
                    // range of 60.
                    int diff = Math.Abs(playerComparison.UserScore - player.UserScore);

                    if (diff < player.ScoreRangeSize)
                    {
                        RemoveMatchmakerPlayer(otherPlayerId);
                        usersInMatch.Add(playerComparison);
                        userAmount++;
                        found = true;
                        break;
                    }
                    else
                    {
                        // When the last candidate fails, the player's window widens by
                        // ScoreRangeAdd, so later passes accept larger gaps.
                        if (i == playersWaiting.Count - 1)
                        {
                            player.ScoreRangeSize += player.ScoreRangeAdd;
                        }
                    }
                }
                if (userAmount >= PlayersPerMatch)
                    break;
            }
        }
        for (int i = 0; i < usersInMatch.Count; i++)
        {
            Debug.Log("User In Match " + found + " unetId: " + usersInMatch[i].UnetId + " rank: " + usersInMatch[i].UserScore);
        }
        if (usersInMatch.Count == PlayersPerMatch)
            StartMatch(usersInMatch);
        return true;
    }
    /// <summary>
    /// PVT進場
    /// </summary>
    /// <returns></returns>
    private bool TryToStartAPVTMatch()//match
    {
        // Checks queues in index order and stops at the first that yields a full pair. It returns
        // true after a match and false when no queue produces one.
        var usersInMatch = new List<MatchWatingPlayer>();
        int userAmount = 0;
        bool found = false;
        for (int i = 0; i < politiciansWaiting.Count; i++)
        {
            // A queue is tried only when it holds at least PlayersPerMatch players, 2 by default.
            if (politiciansWaiting[i].Count >= PlayersPerMatch)
            {
                lock (politiciansWaiting[i])
                {
                    // The first key in enumeration order becomes the anchor and is dequeued before
                    // the search, so it cannot match itself.
                    var playerInMatch = politiciansWaiting[i].Keys.FirstOrDefault();

                    var player = politiciansWaiting[i][playerInMatch];
                    player.isMatch = true;
                    RemoveMatchmakerPlayer(playerInMatch, RemoveMatchType.normal, i);
                    usersInMatch.Add(player);
                    userAmount++;
                    for (int j = 0; j < politiciansWaiting[i].Count; j++)
                    {
                        uint otherPlayerId = politiciansWaiting[i].Keys.ElementAt(j);

                        MatchWatingPlayer playerComparison = politiciansWaiting[i][otherPlayerId];

                        // A partner qualifies when its enemyID names the anchor's userID. The
                        // first such player found is taken.
                        if (player.userID == playerComparison.enemyID)
                        {
                            playerComparison.isMatch = true;
                            RemoveMatchmakerPlayer(otherPlayerId, RemoveMatchType.normal, i);
                            usersInMatch.Add(playerComparison);
                            userAmount++;
                            break;
                        }
                    }
                    // The break leaves the queue loop, so the return false below is skipped and
                    // the match starts.
                    if (usersInMatch.Count == PlayersPerMatch)
                    {
                        break;
                    }
                    else
                    {
                        //還是要配比對分數
                        player.isMatch = false;
                        // Without a partner, the anchor is unmarked and re-queued through
                        // AddMatchmakerPlayer into its own matchID queue.
                        usersInMatch.Remove(player);
                        AddMatchmakerPlayer(player);
                        userAmount--;
                    }
                }

            }
            // Reaching the last queue without a break means no queue produced a pair.
            if (i == politiciansWaiting.Count - 1)
            {
                return false;
            }
        }
        for (int i = 0; i < usersInMatch.Count; i++)
        {
            Debug.Log("User In Match " + found + " score: " + usersInMatch[i].UserScore + " challengeRank: " + usersInMatch[i].enemyID);
        }
        if (usersInMatch.Count == PlayersPerMatch)
            StartMatch(usersInMatch);
        return true;
    }
    #endregion
    #endregion
    #region start match
    private bool StartMatch(List<MatchWatingPlayer> usersInMatch)
    {
        SearchPoint(usersInMatch);        
        return true;
    }
    #endregion
    #region PCT
    void SearchPoint(List<MatchWatingPlayer> usersInMatch)
    {
        // A point is reused only if it has no players and its group has not started. Its group is
        // reset before the players are added.
        if (pointList.Count != 0)
        {
            for (var i = 0; i < pointList.Count; i++)
            {
                
                Debug.Log("point " + i + " Count " + pointList[i].players.Count);
                if (pointList[i].players.Count == 0  && (pointList[i].msfGroup.gameStart == false))
                {
                    pointList[i].msfGroup.Reset(false);
                    for (int j = 0; j < PlayersPerMatch; j++)
                    {
                        pointList[i].AddPlayer(usersInMatch[j].Player);
                    }
                    return;
                }
            }
            //沒點可以加,開新點
            ArenaPoint point = SpawnPoint();
            // All points are busy, so a new one is spawned. Only the first PlayersPerMatch entries
            // of usersInMatch are placed.
            for (int j = 0; j < PlayersPerMatch; j++)
            {
                point.AddPlayer(usersInMatch[j].Player);
            }

        }
        else//一個點都還沒開
        {
            ArenaPoint point = SpawnPoint();
            for (int j = 0; j < PlayersPerMatch; j++)
            {
                point.AddPlayer(usersInMatch[j].Player);
            }
        }
    }

    ArenaPoint SpawnPoint()
    {

        // The prefab is loaded from Resources on first need and cached in pointPref for later
        // spawns.
        if (pointPref == null)
        {
            pointPref = Resources.Load<Transform>("LocalNet/Point");
        }

        // Points come from the ArenaPoint pool, so a reused instance may still hold old players,
        // which is why the list is cleared below.
        Transform npc = PoolManager.Pools["ArenaPoint"].Spawn(pointPref);

        ArenaPoint point = npc.GetComponent<ArenaPoint>();
        if (point == null)
        {
            Debug.Log("pointPref == null");
        }

        point.players.Clear();
        // pointId is set before the add, so it equals the point's index in pointList.
        point.pointId = pointList.Count;

        // Points sit 100 units apart at height 5: the first at x = 100, the second at x = 200.
        point.transform.position = new Vector3(pointAmount * pointsDistance + pointsDistance, 5, 0);
        pointList.Add(point);
        pointAmount++;
        Debug.Log("Spawn Point!! Count " + pointAmount);
        return point;
    }

    public void RemovePlayerInPoint(NetPlayerController player)
    {
        // Every point whose pointId equals the player's is asked to remove the player.
        for (var i = 0; i < pointList.Count; i++)
        {
            if (pointList[i].pointId == player.pointId)
            {
                pointList[i].RemovePlayer(player);
            }
        }
    }
    #endregion
}
