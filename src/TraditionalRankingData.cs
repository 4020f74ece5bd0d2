using Sfs2X.Entities.Data;

/// <summary>
/// One row of the ranked competition's ranking (grgz2c). The row's int array "i" holds the user
/// number, wins, losses and best win streak, its float array "f" the win rate; the name, if sent,
/// is the string "n".
/// </summary>
public class TraditionalRankingData
{
    public int ranking;
    public string name;
    public int userNum;
    public int countWin;
    public int countLose;
    public int countWinContinue;
    public float winRate;

    public TraditionalRankingData(int ranking, ISFSObject row)
    {
        this.ranking = ranking;
        name = Util.GetStringFromSFSObject(row, "n");
        int[] ints = row.GetIntArray("i");
        float[] floats = row.GetFloatArray("f");
        // Missing entries stay 0.
        if (ints != null)
        {
            if (ints.Length > 0) userNum = ints[0];
            if (ints.Length > 1) countWin = ints[1];
            if (ints.Length > 2) countLose = ints[2];
            if (ints.Length > 3) countWinContinue = ints[3];
        }
        if (floats != null && floats.Length > 0)
            winRate = floats[0];
    }
}
