/*
 * Holds references to the battle scene's UI panels, cameras and joystick, and exposes the most
 * recently awakened instance through a static accessor. GamePauseResume toggles the battle between
 * playing and pausing.
 */
using UnityEngine;
using UnityEngine.UI;


// HUD : 右下角的小Menu菜单
// Panel_Fight :技能菜单栏
// 调用的控件ui
public class GameUI : MonoBehaviour {

    public Transform playerSkillRecoderContent;
    public Transform targetSkillRecoderContent;
    public GameObject grabTimer;    

    [Space(10)]
    public HUDUI Panel_HUD;
    public Transform Panel_Fight;
    public ResultUI Panel_Result;
    public ResultExUI panel_ResultEx;
    public GameObject panel_PopUpValue;
    public FightOptionUI panel_FOption;
    public Canvas gameCanvas;
    public Camera camera2D;
    public Joystick joystick;

    private static GameUI pIns;
    public static GameUI ins(){
        return pIns;
    }
    void Awake(){
        // Each Awake overwrites the static, so ins() returns null until an instance has awakened
        // and then returns the latest one.
        pIns = this;
    }
	// Use this for initialization
	void Start () {
	
	}

    public void Replay() { }

    public void GamePauseResume()
    {
        // Only PLAYING and PAUSING swap; any other game state is left as it is.
        if (BattleSetup.ins().GameState == GAMESTATES.GAMESTATE_PLAYING)
        {
            BattleSetup.ins().ChangeGameState(GAMESTATES.GAMESTATE_PAUSING);
        }
        else if (BattleSetup.ins().GameState == GAMESTATES.GAMESTATE_PAUSING)
        {
            BattleSetup.ins().ChangeGameState(GAMESTATES.GAMESTATE_PLAYING);
        }
         
    }
}
