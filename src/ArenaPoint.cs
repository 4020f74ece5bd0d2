/*
 * Holds the players at one arena slot. Each joined player is parented to this transform, and joins
 * and leaves are passed on to its MSFGroup, which runs the match. Reset clears the roster when the
 * last player leaves or when the group resets. Outside game end, it first disconnects each
 * remaining client.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArenaPoint : MonoBehaviour {

    public int pointId;
    public int rank;
    public MSFGroup msfGroup;
    public int maxPlayers = 2;
    public int pi = -1;
    public List<NetPlayerController> players = new List<NetPlayerController>();

	void Start () 
    {
	}
	public void AddPlayer(NetPlayerController player)
    {
        // pi starts at -1 and Reset puts it back there, so the first join makes it 0 and the
        // second makes it 1.
        pi++;
        Debug.Log("point id " + pointId + " + " + pi);

        players.Add(player);

        player.NetworkpointId = pointId;

        if (player != null)
        {
            player.transform.SetParent(transform, true);
            // Zero local position parks the player at the point's origin until MSFGroup moves a
            // full roster onto the BattleSetup spots.
            player.transform.localPosition = Vector3.zero;
        }
        msfGroup.AddPlayer(player);
	}
    public void RemovePlayer(NetPlayerController player)
    {
        for (int i = 0; i < players.Count; i++)
        {
            if(players[i]==player)
            {
                players.Remove(players[i]);
                msfGroup.RemovePlayer(player);
            }
        }
        if (players.Count == 0)
            Reset();
	}
    public void Reset(bool gameEnd = false)
    {
        pi = -1;
        rank = -1;

        // With gameEnd true, the list is emptied without disconnecting anyone; MSFGroup passes
        // true when a round ends without a winner.
        if(gameEnd)
        {
            Debug.Log("player count " + players.Count);
            players.Clear();
            return;
        }

        for (int i = 0; i < players.Count; i++)
        {
            if (players[i])
                players[i].connectionToClient.Disconnect();
        }
        Debug.Log("player count " + players.Count);
        players.Clear();
	}    
}
