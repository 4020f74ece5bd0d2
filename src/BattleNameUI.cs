/*
 * Fills battle name labels, writing each name into a main Text and its shadow Text so both always
 * match; the two SetPVTPlayer methods also set each player's rank and a win/loss line.
 */
using UnityEngine;
using UnityEngine.UI;
public class BattleNameUI : MonoBehaviour {

	public Text tx_playOne;
	public Text tx_playOne_shadow;
	public Text tx_vs;
	public Text tx_vs_shadow;
	public Text tx_playtwo;
	public Text tx_playtwo_shadow;

    public Text tx_cPlayOne;
    public Text tx_cPlayOne_shadow;
	public TMPro.TMP_Text tx_cPlayOneInfo;
    public TMPro.TMP_Text tx_cPlayOneRank;
    public Text tx_cPlayTwo;
    public Text tx_cPlayTwo_shadow;
    public TMPro.TMP_Text tx_cPlayTwoInfo;
    public TMPro.TMP_Text tx_cPlayTwoRank;

	/// <summary>
	/// Works for any label pair passed in, not only the fields declared above.
	/// </summary>
	public void SetName(Text txt_Name,Text txt_Bg,string name){
		txt_Name.text = name;
		txt_Bg.text = name;
	}

    public void SetPVTPlayer_One_Name(string name,string rankName,int winCount = 0,int loseCount = 0) {
        tx_cPlayOne.text = name;
        tx_cPlayOne_shadow.text = name;
        tx_cPlayOneRank.text = rankName;
		// No spaces are inserted: 3 wins and 1 loss give "3win1lose", and the default counts give
		// "0win0lose".
		tx_cPlayOneInfo.text = winCount.ToString() + "win" + loseCount.ToString() + "lose";
	}
    public void SetPVTPlayer_Two_Name(string name, string rankName, int winCount = 0, int loseCount = 0) {
        tx_cPlayTwo.text = name;
        tx_cPlayTwo_shadow.text = name;
        tx_cPlayTwoRank.text = rankName;
        tx_cPlayTwoInfo.text = winCount.ToString() + "win" + loseCount.ToString() + "lose";
    }

}
