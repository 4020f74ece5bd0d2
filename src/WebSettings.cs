/*
 * Keeps a static table from page keys to web addresses. SetWebUrls fills fixed defaults and takes
 * the vote and log endpoints from a private-test host or the public host, depending on a flag on
 * CheckUpdate.ins(). Each entry in the given list can then override or add a key, and GetWebUrl
 * reads the table.
 */
using System.Collections.Generic;

public class WebSettings
{
    /// <summary>
    /// Keys that SetWebUrls fills with defaults. Names supplied in the list can add keys beyond
    /// these.
    /// </summary>
    public const string EVENT_PAGE = "event";
    public const string BUDDY_SHARE_PAGE = "friendshare";
    public const string WHOAMI_PAGE = "whoami";
    public const string PRIVACY_PAGE = "privacy";
    public const string TOKEN_VERIFY = "tokenverify";//驗證token
    public const string EX_GET_USER_VOTE = "exUserVote";
    public const string EX_SAVE_USER_VOTE = "exSetUserVote";
    public const string EX_READ_ALL_LOG = "exAllLog";
    public const string EX_WRITE_LOG = "exWriteLog";

    /// <summary>
    /// Must run before GetWebUrl. A later call overwrites these keys but keeps any other key set by
    /// an earlier list.
    /// </summary>
    public static void SetWebUrls(List<webSetting> urls)
    {
        pWebUrls[EVENT_PAGE] = "https://www.gamestudio.example/sumo/event.php";
        pWebUrls[WHOAMI_PAGE] = "https://www.gamestudio.example/whoami.php";
        pWebUrls[PRIVACY_PAGE] = "https://www.gamestudio.example/privacy.php";
        pWebUrls[TOKEN_VERIFY] = "https://www.gamestudio.example/tokenVerify.php";
        pWebUrls[BUDDY_SHARE_PAGE] = "https://www.gamestudio.example/sumoex/friendshareEx.php";
        if (CheckUpdate.ins().privateTest == true)
        {
            pWebUrls[EX_GET_USER_VOTE]="http://10.1.1.82/sumo/ex/GetUserVote.php";
            pWebUrls[EX_SAVE_USER_VOTE] = "http://10.1.1.82/sumo/ex/SaveUserVote.php";
            pWebUrls[EX_READ_ALL_LOG] = "http://10.1.1.82/sumo/ex/ReadAllLog.php";
            pWebUrls[EX_WRITE_LOG] = "http://10.1.1.82/sumo/ex/WriteBattleLog.php";
        }
        else
        {
            pWebUrls[EX_GET_USER_VOTE] = "https://www.gamestudio.example/sumoex/GetUserVote.php";
            pWebUrls[EX_SAVE_USER_VOTE] = "https://www.gamestudio.example/sumoex/SaveUserVote.php";
            pWebUrls[EX_READ_ALL_LOG] = "https://www.gamestudio.example/sumoex/ReadAllLog.php";
            pWebUrls[EX_WRITE_LOG] = "https://www.gamestudio.example/sumoex/WriteBattleLog.php";
        }
        if (urls != null)
        {
            foreach (webSetting s in urls)
            {
                // When names repeat, the entry later in the list wins.
                pWebUrls[s.name] = s.url;
            }
        }
    }

    public static string GetWebUrl(string name)
    {
        // The dictionary indexer throws KeyNotFoundException for a key that was never set.
        return pWebUrls[name];
    }

    private static Dictionary<string, string> pWebUrls = new Dictionary<string, string>();
}
