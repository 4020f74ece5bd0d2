/*
 * Drives the end-of-battle result panel. ShowPlayerGet shows the victory or defeat text. A win
 * with a reward shows the reward button, and its GetReward opens the chest. Closing the chest
 * raises the event that OnEnable subscribed to, which runs GameEnding to change the game state,
 * restore the camera and show the option panel, score stars and broadcast. Without a reward,
 * ShowPlayerGet shows the option panel and score directly. The map button returns to the menu, and
 * the restart button restarts the current stage and level.
 */
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;


public class ResultUI : MonoBehaviour
{
    public Transform panel_PlayerGet;
    public Button btn_Map;
    public Button btn_Restart;
    public Button btn_GetReward;

    public Text tx_ScoreBoard;
    public TMP_Text tx_Result;
    public Transform panel_Score;
    public byte Score = 0;

    [Header("PVP")]
    public Button btn_ToMenu;

    /// <summary>
    /// Read by ShowResult: 1 shows victory, 2 shows defeat, and any other value, including the
    /// default 0, shows a blank text.
    /// </summary>
    int isWin = 0;
    public int WinOrLose 
    {
        get { return isWin; } 
        set { isWin = value; }
    }

    public int resultAnimTime = 3;

    private void Awake()
    {
        EventTriggerListener.Get(btn_Map.gameObject).onClick = OnButtonClick;
        EventTriggerListener.Get(btn_Restart.gameObject).onClick = OnButtonClick;
    }

    void OnEnable()
    {
        if (NoviceUI.ins() == null)
        {
            // When no NoviceUI exists, the game canvas is switched to camera space and rendered by
            // camera2D.
            GameUI.ins().gameCanvas.renderMode = RenderMode.ScreenSpaceCamera;
            GameUI.ins().gameCanvas.worldCamera = GameUI.ins().camera2D;
            GameUI.ins().camera2D.gameObject.SetActive(true);
        }
        if (NoviceUI.ins() == null)
            Debug.Log("!!!???");
        // GameEnding runs once the reward chest is closed; the tutorial's teacher takes over instead.
        if (PlayerManager.ins() != null && NoviceUI.ins() == null)
            PlayerManager.ins().uiOpenChest.OnCloseChest += OnCloseChest;
    }

    void OnDisable()
    {
        // Removing the handler keeps a disabled panel from running GameEnding and stops handlers
        // stacking when the panel is enabled again. Removing a handler that was never added does
        // nothing.
        if (PlayerManager.ins() != null)
            PlayerManager.ins().uiOpenChest.OnCloseChest -= OnCloseChest;
    }

    private void OnButtonClick(GameObject go)
    {
        if(go == btn_Map.gameObject)
        {
            OptionSetting.ins().LoadMenu(true, BattleState.PVE);
        }
        if (go == btn_Restart.gameObject)
        {
            Resources.UnloadUnusedAssets();
            // Unused assets are released before the battle for the current stage and level is set
            // up again.
            OptionSetting.ins().CheckBattle(OptionSetting.ins().stageNum, OptionSetting.ins().levelNum);
        }
    }

    private void OnApplicationQuit()
    {
        OptionSetting.ins().LoadMenu(true, BattleState.PVE);
    }

    public void UpdateScoreBoard(int x,int y)
    {
        // The second argument is shown first: (3, 1) displays "1 : 3".
        tx_ScoreBoard.text = y + " : " + x;
    }

    public void ShowPlayerGet(bool? getReward = null)
    {
        // A null argument skips the result text and only shows the option panel.
        if (getReward == null)
        {
            GameUI.ins().panel_FOption.Show(1, true);
            return;
        }
        ShowResult(isWin);

        // The reward path stops here. The option panel, score and broadcast come later from
        // GameEnding, once the chest closes.
        if (isWin == 1 && getReward == true)
        {
            btn_GetReward.gameObject.SetActive(true);
            return;
        }

        GameUI.ins().panel_FOption.Show(1, true);
        switch (OptionSetting.ins().battleState)
        {
            case BattleState.None:
                break;
            case BattleState.PVE:
            case BattleState.PVF:
            case BattleState.PVG:
            case BattleState.PVGA:
            case BattleState.PVPBot:
                ShowScore();
                break;
            case BattleState.UNet:
                break;
            case BattleState.PVT:
                break;
            default:
                break;
        }
        WarningUI.Ins().DisplayServerBroadcast();
    } 

    public void GetReward()
    {
        btn_GetReward.gameObject.SetActive(false);
        // The camera controller stays off while the chest is open and is turned back on in
        // GameEnding.
        BattleSetup.ins().camController.gameObject.SetActive(false);
        PlayerManager.ins().OpenChest();
        switch (OptionSetting.ins().battleState)
        {
            case BattleState.PVE:
            case BattleState.PVF:
            case BattleState.PVG:
            case BattleState.PVGA:
            case BattleState.Novice:
                GameManagerAdv.ins().ShutUp();
                break;
            case BattleState.PVPBot:
                MSFPVPBotManager.ins().ShutUp();
                break;
            case BattleState.UNet:
                break;
            case BattleState.PVT:
                break;
            default:
                break;
        }
    }

    public void ShowResult(int playerWin)
    {
        if (playerWin == 1)
        {
            tx_Result.text = Localization.ins().Get_Text("victory");
            tx_Result.color = Color.red;
        }
        else if (playerWin == 2)
        {
            tx_Result.text = Localization.ins().Get_Text("defeat");
            tx_Result.color = Color.black;
        }
        else
        {
            tx_Result.text = " ";
        }
    }

    void OnCloseChest()
    {
        GameEnding();
    }

    void GameEnding()
    {
        // The game state changes to the to-menu state whatever the battle type. UNet and PVT then
        // skip the manager shout and the score stars.
        BattleSetup.ins().ChangeGameState(GAMESTATES.GAMESTATE_TOMENU);
        switch (OptionSetting.ins().battleState)
        {
            case BattleState.PVE:
            case BattleState.PVF:
            case BattleState.PVG:
            case BattleState.PVGA:
            case BattleState.Novice:
                GameManagerAdv.ins().ResultShouting();
                BattleSetup.ins().camController.gameObject.SetActive(true);
                GameUI.ins().panel_FOption.Show(1, true);
                ShowScore();
                WarningUI.Ins().DisplayServerBroadcast();
                break;
            case BattleState.PVPBot:
                MSFPVPBotManager.ins().ResultShouting();
                BattleSetup.ins().camController.gameObject.SetActive(true);
                GameUI.ins().panel_FOption.Show(1, true);
                ShowScore();
                WarningUI.Ins().DisplayServerBroadcast();
                break;
            case BattleState.UNet:
                BattleSetup.ins().camController.gameObject.SetActive(true);
                GameUI.ins().panel_FOption.Show(1, true);
                WarningUI.Ins().DisplayServerBroadcast();
                break;
            case BattleState.PVT:
                BattleSetup.ins().camController.gameObject.SetActive(true);
                GameUI.ins().panel_FOption.Show(1, true);
                WarningUI.Ins().DisplayServerBroadcast();
                break;
            default:
                break;
        }
    }

    public void BackToMenu()
    {
        MSFServerManager.ins().ClientDisconnect();
        SceneTransition.ins.FadeInBlack();
        // Scene build index 2 is loaded asynchronously after the client disconnects and the fade
        // starts.
        SceneManager.LoadSceneAsync(2);
    }

    public void ActiveToMenuBtn()
    {
        btn_ToMenu.gameObject.SetActive(true);
    }

    void ShowScore()
    {
        panel_Score.gameObject.SetActive(true);
        // There are five star slots: the first Score children are shown and the rest are hidden.
        // Score 3 lights children 0 to 2, and any Score of 5 or more lights all five. panel_Score
        // needs at least five children.
        for (int index = 0; index < 5; index++)
        {
            if (index < Score)
                panel_Score.GetChild(index).gameObject.SetActive(true);
            else
                panel_Score.GetChild(index).gameObject.SetActive(false);
        }
    }
}
