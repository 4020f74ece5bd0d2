/*
 * Fetches and submits vote and head-to-head battle statistics through HTTP GET requests and caches
 * the results in dictionaries for lookups. The most recently constructed instance is exposed
 * through GetIns. RequestUserVote stores the user ID that RequestSaveUserVote later sends, so it
 * needs to run before SetUserVote. RequestLog rebuilds both caches and marks loading complete only
 * when the request succeeds. ClientAlterVotes adjusts the cached counts locally instead of
 * reloading them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class ExScoreManager : MonoBehaviour
{
    static private ExScoreManager pIns;
    static public ExScoreManager GetIns() { return pIns; }
    public bool isLoadComplete { get; private set; }
    public int iUserVote { get; private set; }
    private Dictionary<int, int> pVotesData;
    private Dictionary<int, Dictionary<int, int>> pBattleLog;
    string UserId = string.Empty;

    public ExScoreManager()
    {
        // The static reference is set in the constructor, so each new instance replaces it.
        pIns = this;
    }

    public IEnumerator RequestUserVote(string userid)
    {
        UserId = userid;
        // The vote is reset before the request, so a failed or unparsable response leaves 0, which
        // ClientAlterVotes treats as no vote.
        iUserVote = 0;
        UnityWebRequest www = UnityWebRequest.Get(WebSettings.GetWebUrl("exUserVote") + "?User=" + UserId);

        yield return www.Send();
        if (www.isNetworkError)
        {
            Debug.Log(www.error);
        }
        else
        {
            try
            {
                // The response body is expected to be a plain integer; a parse failure is logged
                // and the vote stays 0.
                iUserVote = int.Parse(www.downloadHandler.text);
            }
            catch (System.Exception e)
            {
                Debug.Log(e.ToString());
            }
        }
    }

    public void SetUserVote(int candidateId)
    {
        // The vote is stored before the coroutine starts because the save URL is built from
        // iUserVote.
        iUserVote = candidateId;
        StartCoroutine(RequestSaveUserVote());
        WarningUI.Ins().TextWarningMessage("感謝您投下這神聖的一票，\n支持我繼續努力下去。", 3.0f);
    }

    IEnumerator RequestSaveUserVote()
    {
        UnityWebRequest www = UnityWebRequest.Get(WebSettings.GetWebUrl("exSetUserVote") + "?User=" + UserId + "&Vote=" + iUserVote);

        yield return www.Send();
        if (www.isNetworkError)
        {
            Debug.Log(www.error);
        }
    }

    public void RequestLog()
    {
        isLoadComplete = false;
        StartCoroutine(ReadAllLog());
    }

    IEnumerator ReadAllLog()
    {
        // Both caches are replaced before the request, so after a network error the getters see
        // empty dictionaries and isLoadComplete stays false.
        pVotesData = new Dictionary<int, int>();
        pBattleLog = new Dictionary<int, Dictionary<int, int>>();

        UnityWebRequest www = UnityWebRequest.Get(WebSettings.GetWebUrl("exAllLog"));

        yield return www.Send();
        if (www.isNetworkError)
        {
            Debug.Log(www.error);
        }
        else
        {
            AllBattleLogs allBattleLogs = JsonUtility.FromJson<AllBattleLogs>(www.downloadHandler.text);

            foreach (CandidateVoteCount candidateVoteCount in allBattleLogs.vote)
            {
                pVotesData[candidateVoteCount.Id] = candidateVoteCount.VoteCount;
            }
            foreach (CandidateDatas candidateDatas in allBattleLogs.data)
            {
                if (!pBattleLog.ContainsKey(candidateDatas.Id))
                    pBattleLog[candidateDatas.Id] = new Dictionary<int, int>();
                // Entries are keyed by Id, then TargetPlayer, giving WinCount; a repeated pair
                // overwrites the earlier count.
                pBattleLog[candidateDatas.Id][candidateDatas.TargetPlayer] = candidateDatas.WinCount;
            }

            isLoadComplete = true;
        }
    }
    
    public IEnumerator WriteBattleLog(int player1, int player2, int winner, int verifyResult)
    {
        UnityWebRequest www = UnityWebRequest.Get(WebSettings.GetWebUrl("exWriteLog") + "?p1=" + player1 + "&p2=" + player2 + "&w=" + winner + "&r=" + verifyResult);

        yield return www.Send();
        if (www.isNetworkError)
        {
            Debug.Log(www.error);
        }
    }

    public int GetVoteCount(int candidateId)
    {
        // Unknown ids are inserted with 0. This needs ReadAllLog to have created the dictionary
        // first.
        if (!pVotesData.ContainsKey(candidateId))
            pVotesData[candidateId] = 0;
        return pVotesData[candidateId];
    }

    public int GetBattleLog(int winner, int loser)
    {
        // Here winner maps to the record's Id and loser to its TargetPlayer; missing levels are
        // created with 0.
        if (!pBattleLog.ContainsKey(winner))
            pBattleLog[winner] = new Dictionary<int, int>();
        if (!pBattleLog[winner].ContainsKey(loser))
            pBattleLog[winner][loser] = 0;
        return pBattleLog[winner][loser];
    }

    // 「統計數字更動」不重新讀檔，而是於相關操作時即時變更數字。
    public void ClientAlterVotes(int actorID)
    {
        // Moves the user's vote: the previous choice loses one only if its count is above zero,
        // and the new actor gains one only if it is already cached. For example, switching from 3
        // (10 votes) to 5 (4 votes) gives 9 and 5. iUserVote itself is not changed here.
        if (iUserVote != 0 && pVotesData.ContainsKey(iUserVote) && pVotesData[iUserVote] > 0)
            pVotesData[iUserVote] = pVotesData[iUserVote] - 1;
        if (pVotesData.ContainsKey(actorID))
            pVotesData[actorID] = pVotesData[actorID] + 1;
    }
}

/// <summary>
/// These shapes are filled by JsonUtility, so their field names must match the JSON keys.
/// </summary>
[System.Serializable]
public class AllBattleLogs
{
    public List<CandidateVoteCount> vote;
    public List<CandidateDatas> data;
}

[System.Serializable]
public class CandidateVoteCount
{
    public int Id;
    public int VoteCount;
}

[System.Serializable]
public class CandidateDatas
{
    public int Id;
    public int TargetPlayer;
    public int WinCount;
}
