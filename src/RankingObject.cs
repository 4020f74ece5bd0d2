/*
 * Fills one leaderboard row, either from separate values or from a RankingData entry. Both paths
 * show a place sprite only for positions within sprite_Pos and load the rank icon through the rank
 * table. Only the RankingData path also sets the rank background color and the profile icon.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RankingObject : MonoBehaviour {

    //init
    public Image img_Pos;
    public TMP_Text txt_Pos;
    public Image img_Pic;
    public Image img_RankBg;
    public Image img_Rank;
    public Text txt_Level;
    public Text txt_Name;
    public TMP_Text txt_Score;

    public void LoadContent(int pos, Sprite pic, int rank, int level, string name, long score)
    {
        // Example: with 3 place sprites, pos 2 shows sprite_Pos[1] and pos 4 hides the image.
        bool Posflag = pos <= MenuUI.ins().panel_Social.sprite_Pos.Length;
        img_Pos.gameObject.SetActive(Posflag);
        img_Pos.sprite = null;
        if (Posflag == true)
        {
            img_Pos.sprite = MenuUI.ins().panel_Social.sprite_Pos[pos - 1];
        }
        txt_Pos.text = pos.ToString();
        img_Pic.sprite = pic;
        string rankIcon = TableManager.ins().get_Rank_Data(rank.ToString())["icon_id"];
        img_Rank.sprite = SpriteManager.ins().LoadRankIcon(rankIcon);
        txt_Level.text = "Lv." + level;
        txt_Name.text = name;
        txt_Score.text = score.ToString();
    }
    public void LoadContent(RankingData ranking)
    {
        // Sorting is the position RankingBoardUI.Display assigns, starting at 1.
        bool Posflag = ranking.Sorting <= MenuUI.ins().panel_Social.sprite_Pos.Length;
        img_Pos.gameObject.SetActive(Posflag);
        img_Pos.sprite = null;
        if (Posflag == true)
        {
            img_Pos.sprite = MenuUI.ins().panel_Social.sprite_Pos[ranking.Sorting - 1];
        }
        txt_Pos.text = ranking.Sorting.ToString();
        img_Pic.sprite = SpriteManager.ins().LoadProfileIcon(ranking.Profile);
        string rankIcon = TableManager.ins().get_Rank_Data(ranking.Rank.ToString())["icon_id"];
        img_RankBg.color =
            FriendObject.CodeToColor(TableManager.ins().get_Rank_Data(ranking.Rank.ToString())["background_color"]);
        img_Rank.sprite = SpriteManager.ins().LoadRankIcon(rankIcon);
        txt_Level.text = "Lv." + ranking.Level;
        txt_Name.text = ranking.Name;
        txt_Score.text = ranking.Score;
    }
}
