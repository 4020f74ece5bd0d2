/*
 * Fills one row of a votes board from a VotesData: rank badge, name, colours, a height set by its
 * bar count, and one slider per bar. Sliders already under the container are hidden and reused,
 * and more are instantiated from a Resources prefab when the row needs them. In Popularity mode
 * the bars show each count's share of sum beside a favourite button; in FightResult mode they show
 * raw counts. VoteForHim changes the user's vote through ExScoreManager using the data kept from
 * the last LoadContent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class VotesObject : MonoBehaviour
{
    [Serializable]
    public class VotesSlider
    {
        public Slider slider;
        public Image img_Bg;
        public TMPro.TMP_Text txt;
        /// <summary>
        /// Clears the slider's value-changed listeners, then looks up a "Fill Area" child with its
        /// first child's Image, and a "txt_Votes" text; a slider without these children throws
        /// here.
        /// </summary>
        public VotesSlider(Slider sld)
        {
            slider = sld;
            slider.onValueChanged.RemoveAllListeners();

            img_Bg = slider.transform.Find("Fill Area").GetChild(0).GetComponent<Image>();
            
            txt = slider.transform.Find("txt_Votes").GetComponent<TMPro.TMP_Text>();
        }
        public void SetText(string content)
        {
            txt.text = content;
        }
    }


    public Image img_Pos;
    public TMPro.TMP_Text txt_Ranking;
    public Image img_NameBg;
    public TMPro.TMP_Text txt_Name;

    [Space(10)]
    public Slider prefab_Slider;
    public Transform panel_VotesContainer;
    public Image img_ContainerBoard;

    public GameObject btn_Favorite;
    public Image img_Love;

    private VotesData data;

    public void LoadContent(VotesUI.VotesType type, VotesData data, float sum,float max)
    {
        this.data = data;

        // Rank 1 up to the number of position sprites gets a badge, so rank 1 shows sprite_Pos[0].
        bool isRanking = data.Ranking <= MenuExUI.ins().panel_ChoosePolitician.panel_Votes.sprite_Pos.Length;
        img_Pos.gameObject.SetActive(isRanking);
        if (isRanking)
        {
            img_Pos.sprite = MenuExUI.ins().panel_ChoosePolitician.panel_Votes.sprite_Pos[data.Ranking - 1];
        }

        txt_Ranking.text = "" + data.Ranking;
        img_NameBg.color = data.Color_NameBg;
        txt_Name.text = data.Name;
        img_ContainerBoard.color = new Color(data.Color_NameBg.r, data.Color_NameBg.g, data.Color_NameBg.b, 0.3f);

        // Three bars give 10 + 45 × 3 = 145; a single bar gives 55, which is raised to 100.
        float height = 10 + 45 * data.RowCount;
        if (height < 100) height = 100;
        gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(0, height);

        switch (type)
        {
            case VotesUI.VotesType.Popularity:
                panel_VotesContainer.GetComponent<RectTransform>().offsetMax = new Vector2(-90, 0);
                btn_Favorite.SetActive(true);
                // sprite_Favorite[1] marks the actor the user currently votes for, and [0] marks
                // every other actor.
                img_Love.sprite = MenuExUI.ins().panel_ChoosePolitician.panel_Votes.sprite_Favorite[data.ActorID == ExScoreManager.GetIns().iUserVote ? 1 : 0];
                break;
            case VotesUI.VotesType.FightResult:
                panel_VotesContainer.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
                btn_Favorite.SetActive(false);
                break;
        }
        
        //創建好Slider之後隱藏，以方便重複使用
        for (int i = 0; i < panel_VotesContainer.childCount; i++)
        {
            panel_VotesContainer.GetChild(i).gameObject.SetActive(false);
        }
        //每個Slider代表物件對於不同物件的投票數
        for (int i = 0; i < data.RowCount; i++)
        {
            VotesSlider slider;
            // Sliders created here stay under the container and are reused by later loads.
            if (i >= panel_VotesContainer.childCount)//創建Slider
            {
                GameObject pref = Resources.Load("Prefabs/Game/SumoExUI/slider_Votes", typeof(GameObject)) as GameObject;
                slider = new VotesSlider(Instantiate(pref, panel_VotesContainer, false).GetComponent<Slider>());
            }
            else //重複使用Slider
            {
                slider = new VotesSlider(panel_VotesContainer.GetChild(i).GetComponent<Slider>());
            }
            slider.slider.gameObject.SetActive(true);
            // Every bar in the row is measured against the same max passed in by the caller.
            slider.slider.maxValue = max;
            slider.slider.value = data.VotesInfo[i].Value;
            slider.img_Bg.color = data.VotesInfo[i].Color_Bg;

            switch (type)
            {
                case VotesUI.VotesType.Popularity:
                    // sum is the total over every actor, so the text shows this actor's share of
                    // all votes (0 while nobody has voted).
                    slider.SetText((sum > 0 ? data.VotesInfo[i].Value / sum : 0).ToString("#0.00%"));
                    break;

                case VotesUI.VotesType.FightResult:
                    // Fight results show the plain vote count.
                    slider.SetText(data.VotesInfo[i].Value.ToString());
                    break;
            }
        }
    }

    public void VoteForHim()
    {
        // Voting again for the actor already chosen only shows a warning.
        if (data.ActorID == ExScoreManager.GetIns().iUserVote)
        {
            WarningUI.Ins().TextWarningMessage("你已經很愛他了，不能再多了...", 2.5f);
            return;
        }

        ExScoreManager.GetIns().ClientAlterVotes(data.ActorID);
        ExScoreManager.GetIns().SetUserVote(data.ActorID);
        // The votes panel reorganizes only after the new vote has been recorded.
        MenuExUI.ins().panel_ChoosePolitician.panel_Votes.OrganizeData();
    }
}
