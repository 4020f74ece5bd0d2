/*
 * Drives the in-battle panel that serves both as the pause menu and as the end-of-battle menu.
 * Show slides the panel up and sets its buttons by battle mode and by Index (0 pauses the game, 1
 * shows retry, next-level and energy controls); Close slides it back and resumes time. AskSureQuit
 * and Return2Menu act only while isActive is set by Show, and PlayNext ends in Return2Menu.
 * PlayAgain instead restarts the current stage and level through CheckBattle after an energy
 * check.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FightOptionUI : MonoBehaviour
{
    public GameObject panel_Shield;
    public Button btn_PauseResume;
    public Sprite img_Pause, img_Resume;
    [Space(10)]
    public Button btn_Home, btn_Next, btn_Again, btn_Map;
    public GameObject panel_Energy;
    public TMP_Text txt_Energy;
    public TMP_Text txt_ReplyTime;
    [Space(10)]
    public UpdateFund updateFund;

    /// <summary>
    /// 选项是否开启
    /// </summary>
    bool isActive = false;
    /// <summary>
    /// 返回Menu后是否继续选项菜单
    /// </summary>
    bool isOpenStage = false;
    /// <summary>
    /// 防重复单击
    /// </summary>
    bool isOnClick = false;
    /// <summary>
    /// 再次挑战时消耗体力
    /// </summary>
    private int energyCost;
    /// <summary>
    /// Level found by Show for the next button; 0 means no later level qualifies.
    /// </summary>
    private int nextLevel;

    /// <summary>
    /// Cleared when a PVE or Novice battle is being left or retried; PlayAgain and the quit prompt
    /// check it.
    /// </summary>
    private bool isEnabled = true;

    private void Start()
    {
        updateFund.Init(UpdateFund.Field.Energy, txt_Energy);
        txt_Energy.text = PlayerManager.ins().EnergyNow.ToString();

        btn_PauseResume.onClick.AddListener(OnClickPauseResume);
    }

    private void OnDisable()
    {
        // Pairs with the subscription made in Show for Index 1.
        PlayerManager.ins().OnEnergyUpdate -= OnEnergyUpdate;
    }

    /// <summary>
    /// 动画效果
    /// </summary>
    private void OnClickPauseResume()
    {
        // The toggle runs first, so the state checked below is the new one: after resuming the
        // button shrinks and fades, after pausing it grows to 1.5 and turns opaque.
        GameUI.ins().GamePauseResume();
        if (BattleSetup.ins().GameState == GAMESTATES.GAMESTATE_PLAYING)
        {
            // SetUpdate(true) runs tweens on unscaled time, so they still play while timeScale is
            // 0.
            btn_PauseResume.transform.DOScale(Vector3.one * 1f, 0.25f).SetUpdate(true);
            btn_PauseResume.image.DOColor(new Color(1f, 1f, 1f, 0.5f), 0.25f).SetUpdate(true);
            btn_PauseResume.GetComponent<RectTransform>().DOAnchorPosY(80.0f, 0.25f).SetUpdate(true);
        }
        else if (BattleSetup.ins().GameState == GAMESTATES.GAMESTATE_PAUSING)
        {
            btn_PauseResume.transform.DOScale(Vector3.one * 1.5f, 0.25f).SetUpdate(true);
            btn_PauseResume.image.DOColor(new Color(1f, 1f, 1f, 1f), 0.25f).SetUpdate(true);
            btn_PauseResume.GetComponent<RectTransform>().DOAnchorPosY(100f, 0.25f).SetUpdate(true);
        }
    }

    public void Show(byte Index = 0, bool immediateDisplay = false)
    {
        // The panel rests at anchored y 0 when closed and is raised by its own height to show;
        // Close moves it back to zero.
        float height = gameObject.GetComponent<RectTransform>().sizeDelta.y;
        if (immediateDisplay)
        {
            gameObject.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, height, 0);
        }
        else
        {
            gameObject.GetComponent<RectTransform>().DOAnchorPos3D(new Vector3(0, height, 0), 0.3f).SetUpdate(true);
        }
        isActive = true;

        switch (OptionSetting.ins().battleState)
        {
            case BattleState.PVE:
            case BattleState.Novice:
                {
                    btn_Next.gameObject.SetActive(false);
                    // Index 1 is the result view: only then are the retry, energy and next-level
                    // controls set up.
                    btn_Again.gameObject.SetActive(Index == 1);
                    if (Index == 1)
                    {
                        PlayerManager.ins().OnEnergyUpdate += OnEnergyUpdate;
                        var stageData = TableManager.ins().get_Stage(OptionSetting.ins().stageNum);
                        // The cost comes from the stage row's column for the current level, for
                        // example tired_3 for level 3.
                        energyCost = int.Parse(stageData["tired_" + OptionSetting.ins().levelNum]);
                        btn_Again.transform.Find("txt_Energy").GetComponent<Text>().text = energyCost.ToString();

                        // Called directly so the counter and cost colour are correct before any
                        // energy change arrives.
                        OnEnergyUpdate(PlayerManager.ins().EnergyNow);

                        nextLevel = OptionSetting.ins().levelNum;
                        // Scans later garrison columns: a missing column ends the search with 0,
                        // an empty or 0 enemy id is skipped, and the first enemy whose s_id_1 is
                        // not 0 is taken. Example: from level 2, if garrison_3 holds 0 and
                        // garrison_4 names an enemy with a non-zero s_id_1, nextLevel becomes 4.
                        while (true)
                        {
                            nextLevel++;
                            var enemyKey = "garrison_" + nextLevel + "_enemy_id";
                            if (!stageData.ContainsKey(enemyKey))
                            {
                                nextLevel = 0;
                                break;
                            };
                            if (stageData[enemyKey] != "0" && !string.IsNullOrEmpty(stageData[enemyKey]))
                            {
                                var enemyID = int.Parse(stageData[enemyKey]);
                                var enemyData = TableManager.ins().get_Enemy(enemyID);
                                if (enemyData["s_id_1"] != "0") break;
                            };
                        };
                        btn_Next.gameObject.SetActive(nextLevel != 0);
                    };
                    panel_Energy.SetActive(Index == 1);
                    break;
                }
            case BattleState.PVF:
            case BattleState.PVG:
            case BattleState.PVGA:
            case BattleState.PVPBot:
            case BattleState.UNet:
            case BattleState.PVT:
                {
                    // These modes make the panel background transparent and offer only the map
                    // button, relabelled as leave.
                    gameObject.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
                    btn_Next.gameObject.SetActive(false);
                    btn_Again.gameObject.SetActive(false);
                    btn_Home.gameObject.SetActive(false);
                    btn_Map.transform.Find("Text").GetComponent<Text>().text = Localization.ins().Get_Text("leave");
                    break;
                }
        }

        // Without a shield panel, Index 0 neither shows the pause controls nor stops time.
        if (panel_Shield != null)
        {
            panel_Shield.gameObject.SetActive(Index == 0);
            btn_PauseResume.gameObject.SetActive(Index == 0);
            if (Index == 0)
                btn_PauseResume.image.sprite = img_Resume;

            if (Index == 0)
                Time.timeScale = 0.0f;
        }
    }

    /// <summary>
    /// 倒计时回复体力
    /// </summary>
    /// <param name="second"></param>
    public void DisplayRestoreEnergyTime(int second)
    {
        TimeSpan t = TimeSpan.FromSeconds(second);
        // TotalMinutes is used rather than Minutes so times over an hour keep counting: 3725
        // seconds show as 62:05.
        txt_ReplyTime.text = string.Format("{0:00}:{1:00}", (int)t.TotalMinutes, t.Seconds);
    }

    /// <summary>
    /// 体力变化
    /// </summary>
    /// <param name="value"></param>
    private void OnEnergyUpdate(short value)
    {
        updateFund.CountToValue(UpdateFund.Field.Energy, value, 0.5f, 20f, true);
        // Red means current energy is below the retry cost, the same test PlayAgain applies.
        btn_Again.transform.Find("txt_Energy").GetComponent<Text>().color = value < energyCost ? Color.red : Color.yellow;
    }

    public void Close()
    {
        gameObject.GetComponent<RectTransform>().DOAnchorPos3D(Vector3.zero, 0.3f).SetUpdate(true);
        isActive = false;

        if (panel_Shield != null)
            panel_Shield.gameObject.SetActive(false);
        btn_PauseResume.gameObject.SetActive(OptionSetting.ins().battleState == BattleState.PVE);
        btn_PauseResume.image.sprite = img_Pause;

        // Undoes the freeze that Show applies for Index 0.
        Time.timeScale = 1.0f;
    }

    /// <summary>
    /// 点击返回
    /// </summary>
    /// <param name="isOpenStage"></param>
    public void AskSureQuit(bool isOpenStage)
    {
        if (isActive)
        {
            this.isOpenStage = isOpenStage;
            // Once the battle is ending or already heading to the menu, no confirmation is asked.
            if (BattleSetup.ins().GameState == GAMESTATES.GAMESTATE_TOMENU || BattleSetup.ins().GameState == GAMESTATES.GAMESTATE_END)
            {
                Return2Menu();
            }
            else if (isEnabled && !isOnClick)
            {
                WarningUI.Ins().BoxWarningMessage(Localization.ins().Get_Text("whetherquitfight"), WarningUI.ButtonsOption.OkCancel);
                // Return2Menu runs only if the player confirms, and it checks isActive again at
                // that point.
                WarningUI.Ins().OnClickConfirm += Return2Menu;
            }
        }
    }

    /// <summary>
    /// 立刻返回
    /// </summary>
    public void Return2Menu()
    {
        if (isActive)
        {
            // Captured before the switch so LoadMenu receives the mode this battle ran in.
            var battleState = OptionSetting.ins().battleState;
            switch (battleState)
            {
                case BattleState.PVE:
                case BattleState.Novice:
                    {
                        // Blocks PlayAgain and further quit prompts while leaving.
                        isEnabled = false;
                        GameManagerAdv.ins().ShutUp();
                        GameManagerAdv.ins().player.GetComponent<PlayerControl>().movement.enabled = false;
                        for (int i = 0; i < GameManagerAdv.ins().enemys.Count; i++)
                        {
                            GameManagerAdv.ins().enemys[i].GetComponent<PlayerControl>().movement.enabled = false;
                        }
                        Time.timeScale = 1.0f;
                        break;
                    }
                case BattleState.PVF:
                case BattleState.PVG:
                case BattleState.PVGA:
                    {
                        // These modes always return with the stage view open, overriding the flag
                        // from AskSureQuit.
                        isOpenStage = true;
                        GameManagerAdv.ins().ShutUp();
                        GameManagerAdv.ins().player.GetComponent<PlayerControl>().movement.enabled = false;
                        for (int i = 0; i < GameManagerAdv.ins().enemys.Count; i++)
                        {
                            GameManagerAdv.ins().enemys[i].GetComponent<PlayerControl>().movement.enabled = false;
                        }
                        break;
                    }
                case BattleState.PVPBot:
                    isOpenStage = true;
                    MSFPVPBotManager.ins().ShutUp();
                    break;
                case BattleState.UNet:
                case BattleState.PVT:
                    // Networked modes only disconnect here; no game manager is shut down in this
                    // branch.
                    MSFServerManager.ins().ClientDisconnect();
                    break;
            }

            // isOpenStage is the value passed to AskSureQuit unless PlayNext or one of the modes
            // above set it to true.
            OptionSetting.ins().LoadMenu(isOpenStage, battleState);
        }
    }

    /// <summary>
    /// 挑战下一关
    /// </summary>
    public void PlayNext()
    {
        GameManagerAdv.ins().ShutUp();
        isOpenStage = true;

        OptionSetting.ins().isShowEnemyInfo = true;
        // With no next level found, levelNum is left unchanged and the stage view reopens on the
        // current level.
        if (nextLevel != 0)
        {
            OptionSetting.ins().levelNum = nextLevel;
        }

        // Return2Menu does nothing unless the panel is shown, so this relies on Show having run.
        Return2Menu();
    }

    /// <summary>
    /// 再次挑战
    /// </summary>
    public void PlayAgain()
    {
        if (isEnabled && !isOnClick)
        {
            // Too little energy opens the energy panel instead of starting the battle.
            if (PlayerManager.ins().EnergyNow < energyCost)
            {
                OptionSetting.ins().energyUI.Open();
            }
            else
            {
                GameManagerAdv.ins().ShutUp();
                isEnabled = false;

                // Frees memory from the finished battle before loading the same stage and level
                // again.
                GC.Collect();
                Resources.UnloadUnusedAssets();

                OptionSetting.ins().CheckBattle(OptionSetting.ins().stageNum, OptionSetting.ins().levelNum);
            }
        }
    }
}
