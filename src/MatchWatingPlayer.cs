using Barebones.Networking;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class, that represents a <see cref="IPeer"/> that is waiting for a match.
/// Matchmaker will pair <see cref="IPeer"/>'s that have similair <see cref="UserScore"/>
/// </summary>
public class MatchWatingPlayer : MonoBehaviour
{
    public readonly Barebones.Networking.IPeer Peer;
	public NetPlayerController Player;
    public bool isMatch;

    protected Dictionary<string, string> Properties;
	// 範圍
	
	public int ScoreRangeSize = 100;
		public int ScoreRangeAdd = 50;

		/// <summary>
		/// matchID is symmetric in userID and enemyID, so both sides of a pairing get the same
		/// value. For example, 10001 and 10005 give 10001 + 10005 - 20003 = 3.
		/// </summary>
		public MatchWatingPlayer(NetPlayerController player,uint unetId,int userScore,int userID,int enemyID, Dictionary<string, string> properties = null, int rankRange = 0)
    {
        UnetId = unetId;
        UserScore = userScore;
        this.userID = userID;
        this.enemyID = enemyID;
        matchID = userID+enemyID-20003;
        Player = player;
        
        // A null argument becomes an empty dictionary, so SetProperty and GetProperty never touch
        // a null Properties.
        Properties = properties != null ? properties : new Dictionary<string, string>();
    

    }

    public uint UnetId { get; set; }

    /// <summary>
    /// Client's user score. This can be ELO
    /// </summary>
    public int UserScore { get; set; }

	public int userID { get; set; }

	public int enemyID { get; set; }

	public int matchID {get;set;}
    /// <summary>
    /// Set a game property
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public void SetProperty(string key, string value)
    {
        Properties[key] = value;
    }

    /// <summary>
    /// Get a game property
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public string GetProperty(string key)
    {
        string value;

        // A missing key leaves value at its default, so GetProperty returns null rather than
        // throwing.
        Properties.TryGetValue(key, out value);

        return value;
    }
}
