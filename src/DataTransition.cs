/*
 * Turns a battle score into a star count using the stage star-rating table, picked by how many
 * battles the stage requires. A single shared instance is reached through ins(), and the chosen
 * rank and last star count stay in its fields between calls.
 */
using System.Collections.Generic;

public class DataTransition
{
    private static DataTransition pIns = new DataTransition();

    private int countBattles;   // 關卡中指定的戰鬥次數
    private int starScore;      // 移交的評價星數
    private List<string> stageIndex = new List<string>();
    private Dictionary<string, string> scoreContent = new Dictionary<string, string>();
    private string scoreRank = string.Empty;
    private int maxStars = 5;   // 最大評價星數

    public DataTransition()
    {
    }

    public static DataTransition ins()
    {
        return pIns;//獨立實體
    }

    /// <summary>
    /// FightServerData中回傳評分，進行星級評價
    /// </summary>
    /// <param name="_grade">FightServerData中回傳分數</param>
    /// <param name="_countBattles">目前關卡所需戰鬥次數</param>
    public int MatchTheGrade(short _grade, int _countBattles)
    {
        countBattles = _countBattles;

        // A zero grade returns 0 without reading the table or changing the stored fields.
        if (_grade != 0)
        {
            // With thresholds 1,3,5, the loop works as follows. A countBattles of 4 stops at 5 and
            // picks 3. A value of 3 also picks 3. A value of 7 never stops early, and the
            // last-threshold check leaves 5.
            stageIndex = TableManager.ins().get_Stage_Star_Rating_List();

            // index_0已固定為1，必定會回傳執行
            for (int i = 0; i < stageIndex.Count; i++)
            {
                // 當前目標戰鬥次數 > 對應表column_0
                if (countBattles < int.Parse(stageIndex[i]))
                {
                    // > 對應表column_X中最大column_0
                    scoreRank = stageIndex[i - 1];
                    break;
                }

                // > columm_或1以上的值，套用較大組 (例如：目標> 3，則套用3系列)
                if (countBattles >= int.Parse(stageIndex[stageIndex.Count-1]))
                    scoreRank = stageIndex[i];  // 系列中最大的column_0
            }

            // The first score_limit_i (i from 1 to 5) that the grade falls below gives
            // star_number_(i-1). With limits 100 and 200, a grade of 150 stops at i=2 and reads
            // star_number_1. A grade at or above all five limits gives 5 stars.
            scoreContent = TableManager.ins().get_Stage_Star_Rating(scoreRank);
            // 計算評價星星數
            for (int i = 1; i <= maxStars; i++)
            {
                // 評價成績 < 標準評價成績
                if (_grade < int.Parse(scoreContent["score_limit_"+i]))
                {
                    starScore = int.Parse(scoreContent["star_number_" +(i-1)]);
                    break;
                }

                // 成績t > 所有標準評價成績
                if (i == maxStars)
                    starScore = maxStars;
            }

            return starScore;
        }
        return 0;
    }
}
