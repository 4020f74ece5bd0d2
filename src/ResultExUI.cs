/*
 * Shows a match result for the player's politician, index 0, against the opponent, index 1. Show
 * hides every panel and starts two coroutines. One pops the board in after a one-second delay. The
 * other requests the score log, spins a loading circle until ExScoreManager reports it loaded,
 * then fills the panels. Display reads both sides' accumulated win counts, adds the current match
 * to the winner and renders names, symbols, colors, counts and shares. It may then offer to cast
 * the user's vote; Confirm returns to the menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using PathologicalGames;

public class ResultExUI : MonoBehaviour
{
    public RectTransform     panel_Board;
    [Header("Shield")]
    public GameObject        img_Circle;
    [Header("Bg")]
    public Image[]           img_BgSymbol;
    [Header("Top")]
    public GameObject        panel_Top;
    public GameObject[]      obj_Result;
    public Image[]           img_InfoBoard;
    public Image[]           img_Symbol;
    public Text[]            txt_Name;
    [Header("Mid")]
    public GameObject        panel_Mid;
    public TMP_Text[]        txt_Content;
    [Header("Bottom")]
    public GameObject        panel_Bottom;
    public Slider            sliderPercent;
    public TMP_Text[]        txt_Votes;
    public Image[]           img_Percent;


    float timer = 0;
    private float durationShow = 1.0f;

    public void Show(int win)
    {
        gameObject.SetActive(true);
        panel_Board.gameObject.SetActive(false);
        // Cleared so the previous result's symbols do not show while the new data loads.
        img_BgSymbol[0].sprite = null;
        img_BgSymbol[1].sprite = null;
        panel_Top.SetActive(false);
        panel_Mid.SetActive(false);
        panel_Bottom.SetActive(false);

        StartCoroutine(IDurationShow());
        // Shifts the argument down by one, so Show(1) makes side 0 the winner and Show(0) makes
        // side 1 the winner.
        StartCoroutine(IWaitingDataReturn(win-1));

        OptionSetting.ins().SelectPoliticianID = PlayerManager.ins().selectPoliticianID;
    }

    IEnumerator IDurationShow()
    {
        timer = durationShow;
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            yield return null;
        }
        panel_Board.gameObject.SetActive(true);
        panel_Board.localScale = Vector3.one * 0.25f;
        // Grows the board from a quarter size to full over half a second, overshooting slightly
        // before settling.
        panel_Board.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack, 1f);
    }

    IEnumerator IWaitingDataReturn(int win)
    {
        ExScoreManager.GetIns().RequestLog();
        img_Circle.gameObject.SetActive(true);
        while (!ExScoreManager.GetIns().isLoadComplete)
        {
            img_Circle.transform.Rotate(new Vector3(0, 0, -5));
            yield return null;
        }

        img_Circle.gameObject.SetActive(false);
        Display(win);

        // The vote offer appears only when the use count is exactly 3 and ExScoreManager reports
        // no user vote (0).
        if (OptionSetting.ins().PoliticianUseCount == 3 && ExScoreManager.GetIns().iUserVote == 0)
        {
            var name = TableManager.ins().get_Enemy(PlayerManager.ins().selectPoliticianID)["name"];
            var prompt = "<size=48>投他一票</size>\n您是否要投給"+ name + "一票，\n以提升他的民調人氣。\n <color=#ff0000ff><size=24>註：角色介紹頁面中進行更改投票對象。</size></color>";
            WarningUI.Ins().BoxWarningMessage(prompt, WarningUI.ButtonsOption.OkCancel, false, 0, new[] { "投他一票", "我不要" });
            // VoteForHim runs only if the player presses the confirm button of this box.
            WarningUI.Ins().OnClickConfirm += VoteForHim;
        }
    }

    void Display(int win)
    {
        int MyPoliticianID = PlayerManager.ins().selectPoliticianID;
        int EmemyPoliticianID = PlayerManager.ins().enemyPoliticianID;
        int[] MyBattleLog = { MyPoliticianID, EmemyPoliticianID };
        int[] log = new int[2];

        panel_Top.SetActive(true);
        panel_Mid.SetActive(true);
        panel_Bottom.SetActive(true);

        obj_Result[0].SetActive(win == 1);
        obj_Result[1].SetActive(win == 0);

        log[0] = ExScoreManager.GetIns().GetBattleLog(MyBattleLog[0], MyBattleLog[1]);
        log[1] = ExScoreManager.GetIns().GetBattleLog(MyBattleLog[1], MyBattleLog[0]);
        // The +1 counts the match just played, which the loaded log does not yet include.
        sliderPercent.maxValue = log[0] + log[1] + 1;
        // The slider fills with side 0's share: logs 3 and 5 with side 0 winning give value 4 of
        // 9.
        sliderPercent.value = log[0] + (win == 0 ? 1 : 0);

        var table = TableManager.ins().get_Symbol_ID_All();
        for (int i = 0; i < 2; i++)
        {
            var enemy = TableManager.ins().get_Enemy(MyBattleLog[i]);
            var symbol_id = enemy["symbol_id"];
            var color = PoliticianIntroductionUI.StringToColor32(table[symbol_id]["background_color"]);
            var icon_id = table[symbol_id]["icon_id"];

            img_BgSymbol[i].sprite = SpriteManager.ins().LoadPoliticialSymbolSquare(icon_id);
            // The info board takes a lightened symbol color, while the percent bar below keeps the
            // plain color.
            img_InfoBoard[i].color = PoliticianIntroductionUI.ColorLighten(color, 63);
            txt_Name[i].text = enemy["name"];
            img_Symbol[i].sprite = SpriteManager.ins().LoadPoliticialSymbol(icon_id);

            txt_Content[i].text = "累積勝場數\n" + log[i] + (i == win ? "<color=#ff0000ff> + 1</color>" : string.Empty);
            // Integer wins over the float maximum give a fraction, which the percent format
            // multiplies by 100: 4/9 shows 44.44%.
            txt_Votes[i].text = ((log[i] + (i == win ? 1 : 0)) / sliderPercent.maxValue).ToString("#0.00%");
            img_Percent[i].color = color;
        }
    }

    private void VoteForHim()
    {
        ExScoreManager.GetIns().SetUserVote(PlayerManager.ins().selectPoliticianID);
    }

    public void Confirm()
    {
        if (MSFPVPBotManager.ins() != null)
        {
            // Silences the bot, if one exists, before the scene changes.
            MSFPVPBotManager.ins().ShutUp();
        }
        OptionSetting.ins().LoadMenu(false, BattleState.PVE);
    }
}
