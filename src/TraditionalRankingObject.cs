using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the ranked competition's ranking (pool "TraditionalRanking"), also used for the player's
/// own board. The win and streak bars are scaled against the ranking's countWinMax and
/// countWinContinueMax.
/// </summary>
public class TraditionalRankingObject : MonoBehaviour
{
    public Text txt_Ranking;
    public Text txt_Name;
    public Text txt_Win;
    public Text txt_WinContinue;
    public Text txt_WinRate;
    public RectTransform img_WinBar;
    public RectTransform img_WinContinueBar;
    [Header("我的排行 - 決賽")]
    public Text txt_RematchWin;
    public Text txt_RematchWinContinue;

    public void LoadContent(TraditionalRankingData data)
    {
        TraditionalRankingUI board = GetComponentInParent<TraditionalRankingUI>();
        txt_Ranking.text = data.ranking.ToString();
        txt_Name.text = data.name;
        txt_Win.text = data.countWin.ToString();
        txt_WinContinue.text = data.countWinContinue.ToString();
        txt_WinRate.text = data.winRate.ToString("#0.00%");
        SetBar(img_WinBar, data.countWin, board.countWinMax);
        SetBar(img_WinContinueBar, data.countWinContinue, board.countWinContinueMax);
    }

    /// <summary>The player's board: the preliminary row, with the rematch's wins and streak beside it.</summary>
    public void LoadMyContent(TraditionalRankingData preliminary, TraditionalRankingData rematch)
    {
        LoadContent(preliminary);
        txt_RematchWin.text = rematch.countWin.ToString();
        txt_RematchWinContinue.text = rematch.countWinContinue.ToString();
    }

    void SetBar(RectTransform bar, int value, int max)
    {
        // A value over the maximum fills the bar; a maximum of 0 leaves it empty.
        float rate = max > 0 ? Mathf.Clamp01((float)value / max) : 0f;
        bar.localScale = new Vector3(rate, 1f, 1f);
    }
}
