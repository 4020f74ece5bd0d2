using System.Collections.Generic;
using Barebones.MasterServer;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The scene "ClientPlatform" (build index 4, SceneList.Game_PVPScene): the player's side of a PvP or ranked match. The
    /// persistent InitMGConnection (with the search panel of SceneTransition) finds the arena's room and joins it; NetGameServer is
    /// the scene's UNet manager whose client does so (the arena's room is not in this scene), PlayerNetworkState watches the link,
    /// MSFServerManager plays the match phases the arena sends, with the referee, the round messages and the clock, and GameUI
    /// holds the HUD, the fight screen (UINetFight: B skills, name banners, emotes), the result board and the joystick. BattleSetup
    /// has the two start positions and the camera; ConnectionToMaster holds the master's address for JoinPVPNew.
    /// When the arena server runs in this process (the host's --arena), its server objects are kept, and a networked scene object
    /// exists once: the scene's UNet manager and MSFServerManager are the arena's (the player's client joins through the arena's
    /// manager, as the UNet host's local client), and the scene puts its fight screen, texts, referee and stand on that
    /// MSFServerManager instead of building a twin.
    /// </summary>
    public static class ClientPlatformScene
    {
        public static void Build()
        {
            var master = Node(null, "ConnectionToMaster").AddComponent<ConnectionToMaster>();
            master.ServerIp = Servers.PvpMasterIp;
            master.ServerPort = Servers.PvpMasterPort;

            MSFServerManager arena = Object.FindObjectOfType<MSFServerManager>();
            if (arena == null)
            {
                NetGameServer manager = Node(null, "NetGameServer").AddComponent<NetGameServer>();
                manager.autoCreatePlayer = false;
                SceneWiring.LeaveEmpty(manager, "GameRoom");
            }
            Node(null, "PlayerNetworkState").AddComponent<PlayerNetworkState>();

            foreach (string pool in new[] { "SkillBIcon", "LocalBuffUI", "TargetBuffUI", "PopUpValue" })
                GamePlatformScene.Pool(pool);

            GamePlatformScene.BattleSetupWithPositions();
            UINetFight fight = GameCanvas();

            GameObject managerObject = Node(null, "MSFServerManager");
            MSFServerManager msf = arena;
            if (msf == null)
            {
                managerObject.AddComponent<NetworkIdentity>();
                msf = managerObject.AddComponent<MSFServerManager>();
                SceneWiring.LeaveEmpty(msf, "localPlayer");
            }
            else
            {
                // The scene's side of the arena's object starts as a new scene object (no fighters of an earlier visit) and ends
                // with the scene: what the scene started on it (the clock, the banners) stops when the player leaves.
                msf.localPlayer = null;
                msf.clientPlayers = new List<NetPlayerController>();
                UnityAction<Scene> left = null;
                left = scene => { SceneManager.sceneUnloaded -= left; msf.StopAllCoroutines(); };
                SceneManager.sceneUnloaded += left;
            }
            msf.uiNetFight = fight;
            msf.m_MessageText = Tmp(managerObject.transform, "tx_Message");
            msf.tx_Time = Tmp(managerObject.transform, "tx_Time");
            msf.taipei = Node(null, "Taipei101").transform;
            // The referee turns with its stand (Rotate180).
            GameObject stand = Node(null, "Gyoji");
            msf.gyoji = Add<GyojiControlUI>(stand.transform, "gyoji");
            msf.gyoji.animator = msf.gyoji.gameObject.AddComponent<Animator>();
        }

        static UINetFight GameCanvas()
        {
            GameObject canvas = Node(null, "Canvas_Game");
            canvas.AddComponent<Canvas>();
            GameUI ui = canvas.AddComponent<GameUI>();
            Transform t = canvas.transform;

            ui.Panel_HUD = Add<HUDUI>(t, "Panel_HUD");
            ui.Panel_HUD.tx_SelfCombo = Tmp(ui.Panel_HUD.transform, "tx_SelfCombo");
            ui.Panel_HUD.tx_TargetCombo = Tmp(ui.Panel_HUD.transform, "tx_TargetCombo");
            ui.joystick = Add<Joystick>(t, "Joystick");

            GameObject panel = Node(t, "Panel_Fight");
            ui.Panel_Fight = panel.transform;
            UINetFight fight = panel.AddComponent<UINetFight>();
            fight.panel_Skills = Node(panel.transform, "panel_Skills").transform;
            fight.btn_B = Add<Button>(fight.panel_Skills, "btn_B");
            fight.btn_B.onClick.AddListener(fight.OnClickSkillB);
            fight.panel_Skills.gameObject.SetActive(false);
            fight.panel_Skills_Self = Add<CanvasGroup>(panel.transform, "panel_Skills_Self");
            fight.bIconObject = Node(panel.transform, "skillBTag");
            fight.bIconObject.AddComponent<SkillBIcon>();
            fight.bIconObject.SetActive(false);
            fight.PVPName = NameBanner(panel.transform, "PVPName");
            fight.PVTName = NameBanner(panel.transform, "PVTName");
            fight.emotionUI = BattleScene.Emotion(panel.transform, "EmotionUI");

            ui.panel_ResultEx = ResultBoard(t);
            return fight;
        }

        static BattleNameUI NameBanner(Transform parent, string name)
        {
            BattleNameUI banner = Add<BattleNameUI>(parent, name);
            Transform t = banner.transform;
            banner.tx_cPlayOneInfo = Tmp(t, "tx_cPlayOneInfo");
            banner.tx_cPlayOneRank = Tmp(t, "tx_cPlayOneRank");
            banner.tx_cPlayTwoInfo = Tmp(t, "tx_cPlayTwoInfo");
            banner.tx_cPlayTwoRank = Tmp(t, "tx_cPlayTwoRank");
            banner.gameObject.SetActive(false);
            return banner;
        }

        /// <summary>The result board: the two sides (player 0, opponent 1) with their symbols, names, wins and vote shares, and the
        /// button back to the menu.</summary>
        static ResultExUI ResultBoard(Transform parent)
        {
            ResultExUI board = Add<ResultExUI>(parent, "panel_ResultEx");
            Transform t = board.transform;
            board.img_BgSymbol = new[] { Add<Image>(t, "img_BgSymbol_0"), Add<Image>(t, "img_BgSymbol_1") };
            board.obj_Result = new[] { Node(t, "obj_Result_0"), Node(t, "obj_Result_1") };
            board.img_InfoBoard = new[] { Add<Image>(t, "img_InfoBoard_0"), Add<Image>(t, "img_InfoBoard_1") };
            board.img_Symbol = new[] { Add<Image>(t, "img_Symbol_0"), Add<Image>(t, "img_Symbol_1") };
            board.txt_Name = new[] { Add<Text>(t, "txt_Name_0"), Add<Text>(t, "txt_Name_1") };
            board.txt_Content = new[] { Tmp(t, "txt_Content_0"), Tmp(t, "txt_Content_1") };
            board.txt_Votes = new[] { Tmp(t, "txt_Votes_0"), Tmp(t, "txt_Votes_1") };
            board.img_Percent = new[] { Add<Image>(t, "img_Percent_0"), Add<Image>(t, "img_Percent_1") };
            InitScene.Btn(t, "btn_Confirm").onClick.AddPersistentListener(board, "Confirm");
            board.gameObject.SetActive(false);
            return board;
        }

        static GameObject Node(Transform parent, string name) => InitScene.Node(parent, name);

        static T Add<T>(Transform parent, string name) where T : Component => InitScene.Add<T>(parent, name);

        static TMP_Text Tmp(Transform parent, string name) => Add<TextMeshProUGUI>(parent, name);
    }
}
