using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The scene "Battle_v3" (build index 3): PvE, friend and bot fights. As the editor scene held it: the ring ("Environment &amp;
    /// Collider" with the "InnerRing" floor, whose collider is the ring's edge, the ground around it, the spawn points and the
    /// referee), the camera rig, BattleSetup with its two fight managers (switched off until BattleSetup picks one), the fight's
    /// canvas (GameUI with the HUD, fight, result and option panels) and the pools its pop-ups come from.
    /// </summary>
    public static class BattleScene
    {
        /// <summary>Radius of the ring (the outer ring of the enemy AI's territory): a fighter whose centre passes it is out.</summary>
        public const float RingRadius = 8.26f;

        public static void Build()
        {
            Pools();

            Transform[] playerPos, enemyPos;
            GyojiControlUI gyoji = Ring(out playerPos, out enemyPos);
            CameraController camera = CameraRig();
            TMP_Text time;
            Canvas(out time);

            GameObject setupObject = Node(null, "BattleSetup");
            setupObject.AddComponent<GameBattleController>();
            BattleSetup setup = setupObject.AddComponent<BattleSetup>();
            setup.camController = camera;
            setup.playerPos = playerPos;
            setup.enemyPos = enemyPos;
            setup.bossPos = new Transform[0];
            setup.localNetworkManager = Node(setupObject.transform, "LocalNetworkManager", false);

            Transform fighter = Resources.Load<GameObject>(Prefabs.FighterPath).transform;
            GameManagerAdv adv = Add<GameManagerAdv>(setupObject.transform, "GameManagerAdv", false);
            adv.actorPref = fighter;
            adv.gyoji = gyoji;
            adv.tx_Time = time;
            setup.gameManagerAdv = adv;
            MSFPVPBotManager bot = Add<MSFPVPBotManager>(setupObject.transform, "MSFPVPBotManager", false);
            bot.actorPref = fighter;
            bot.gyoji = gyoji;
            bot.tx_Time = time;
            setup.msfPVPBotManager = bot;
            // The managers make the player at run time; the scene leaves it empty.
            SceneWiring.LeaveEmpty(adv, "player");
            SceneWiring.LeaveEmpty(bot, "player");
        }

        /// <summary>The pools the fight's pop-ups, buff and skill icons come from.</summary>
        internal static void Pools()
        {
            foreach (string pool in new[] { "PopUpValue", "PopUpText", "LocalBuffUI", "TargetBuffUI", "SkillBIcon" })
                Add<SpawnPool>(null, pool).poolName = pool;
        }

        /// <summary>The ring on the ground, the spawn points facing each other across the centre, and the referee.</summary>
        internal static GyojiControlUI Ring(out Transform[] playerPos, out Transform[] enemyPos)
        {
            Transform env = Node(null, "Environment & Collider").transform;
            BoxCollider ground = Add<BoxCollider>(env, "Ground");
            ground.transform.localPosition = new Vector3(0, -1f, 0);
            ground.size = new Vector3(80f, 1f, 80f);
            BoxCollider ring = Add<BoxCollider>(env, "InnerRing");
            ring.transform.localPosition = new Vector3(0, -0.5f, 0);
            ring.size = new Vector3(RingRadius * 2, 1f, RingRadius * 2);

            playerPos = new[] { Node(env, "PlayerPos").transform };
            playerPos[0].localPosition = new Vector3(0, 1.4f, -3f);
            enemyPos = new[] { Node(env, "EnemyPos").transform };
            enemyPos[0].localPosition = new Vector3(0, 1.4f, 3f);
            enemyPos[0].localRotation = Quaternion.Euler(0, 180f, 0);

            GyojiControlUI gyoji = Add<GyojiControlUI>(Node(env, "Gyoji").transform, "gyoji");
            gyoji.animator = gyoji.gameObject.AddComponent<Animator>();
            return gyoji;
        }

        /// <summary>The camera rig that follows the fighters; its camera looks over the ring from the player's side.</summary>
        static CameraController CameraRig()
        {
            CameraController rig = Add<CameraController>(null, "CameraRig");
            Camera camera = Add<Camera>(rig.transform, "Main Camera");
            camera.tag = "MainCamera";
            camera.orthographic = true;
            camera.transform.localPosition = new Vector3(0, 0, -12f);
            return rig;
        }

        /// <summary>The fight's canvas: GameUI and its panels.</summary>
        internal static GameUI Canvas(out TMP_Text time)
        {
            GameObject root = Node(null, "Canvas_Game");
            Canvas canvas = root.AddComponent<Canvas>();
            root.AddComponent<CanvasScaler>();
            root.AddComponent<GraphicRaycaster>();
            GameUI ui = root.AddComponent<GameUI>();
            Transform t = root.transform;
            ui.gameCanvas = canvas;
            ui.camera2D = Add<Camera>(t, "camera2D", false);
            ui.joystick = Add<Joystick>(t, "joystick", false);
            ui.Panel_HUD = Hud(t);
            time = Tmp(ui.Panel_HUD.transform, "tx_Time");
            ui.Panel_Fight = Fight(t).transform;
            ui.Panel_Result = Result(t);
            ui.panel_ResultEx = ResultEx(t);
            ui.panel_PopUpValue = Node(t, "panel_PopUpValue");
            ui.panel_FOption = Option(t);
            return ui;
        }

        static HUDUI Hud(Transform parent)
        {
            HUDUI hud = Add<HUDUI>(parent, "Panel_HUD");
            Transform local = Node(hud.transform, "HUD_Local").transform, target = Node(hud.transform, "HUD_Target").transform;
            hud.obj_HUD = new[] { local.gameObject, target.gameObject };
            hud.localHp = Add<Slider>(local, "localHp");
            hud.localRage = Add<Slider>(local, "localRage");
            hud.localHpImage = Add<Image>(hud.localHp.transform, "Fill");
            hud.localRageImage = Add<Image>(hud.localRage.transform, "Fill");
            hud.tx_SelfCombo = Tmp(local, "tx_SelfCombo");
            hud.targetHp = Add<Slider>(target, "targetHp");
            hud.targetRage = Add<Slider>(target, "targetRage");
            hud.targetHpImage = Add<Image>(hud.targetHp.transform, "Fill");
            hud.targetRageImage = Add<Image>(hud.targetRage.transform, "Fill");
            hud.tx_TargetCombo = Tmp(target, "tx_TargetCombo");
            hud.img_BuffPrefab = Resources.Load<GameObject>(Prefabs.BuffPath);
            return hud;
        }

        static FightUI Fight(Transform parent)
        {
            FightUI fight = Add<FightUI>(parent, "Panel_Fight");
            Transform t = fight.transform;
            fight.panel_Cover = Node(t, "panel_Cover", false).transform;
            fight.panel_Skills = Node(t, "panel_Skills", false).transform;
            fight.tx_CountDown = Tmp(t, "tx_CountDown");
            fight.panel_Skills_Self = Add<CanvasGroup>(t, "panel_Skills_Self", false);
            fight.panel_Skills_Target = Add<CanvasGroup>(t, "panel_Skills_Target", false);
            fight.bIconObject = Resources.Load<GameObject>(Prefabs.SkillBIconPath);
            fight.battleNameUI = NamePlate(t, "battleNameUI");
            fight.PVTbattleNameUI = NamePlate(t, "PVTbattleNameUI");
            fight.emotionUI = Emotion(t, "emotionUI");
            return fight;
        }

        /// <summary>The emotes (switched off until the fight shows them): the button that opens or shuts the panel of the four.</summary>
        internal static EmotionUI Emotion(Transform parent, string name)
        {
            EmotionUI emotion = Add<EmotionUI>(parent, name, false);
            emotion.btn_Emotion = Btn(emotion.transform, "btn_Emotion");
            emotion.btn_Emotion.onClick.AddPersistentListener(emotion, "ActiveEmotion");
            emotion.panel_emotion = Node(emotion.transform, "panel_emotion", false);
            for (int i = 1; i <= 4; i++)
                Btn(emotion.panel_emotion.transform, "btn_Emotion" + i).onClick.AddPersistentListener(emotion, "SendEmotion", i);
            return emotion;
        }

        static BattleNameUI NamePlate(Transform parent, string name)
        {
            BattleNameUI plate = Add<BattleNameUI>(parent, name, false);
            foreach (string text in new[] { "tx_cPlayOneInfo", "tx_cPlayOneRank", "tx_cPlayTwoInfo", "tx_cPlayTwoRank" })
                typeof(BattleNameUI).GetField(text).SetValue(plate, Tmp(plate.transform, text));
            return plate;
        }

        static ResultUI Result(Transform parent)
        {
            ResultUI result = Add<ResultUI>(parent, "Panel_Result", false);
            Transform t = result.transform;
            result.tx_Result = Tmp(t, "tx_Result");
            // The stage fight's stars (five), its reward chest and the ways back (the map, the same fight again; the menu after PVP).
            result.panel_Score = Node(t, "panel_Score", false).transform;
            for (int i = 0; i < 5; i++)
                Add<Image>(result.panel_Score, "star" + i, false);
            result.btn_GetReward = Btn(t, "btn_GetReward");
            result.btn_GetReward.gameObject.SetActive(false);
            result.btn_GetReward.onClick.AddPersistentListener(result, "GetReward");
            result.btn_Map = Btn(t, "btn_Map");
            result.btn_Restart = Btn(t, "btn_Restart");
            result.btn_ToMenu = Btn(t, "btn_ToMenu");
            result.btn_ToMenu.gameObject.SetActive(false);
            result.btn_ToMenu.onClick.AddPersistentListener(result, "BackToMenu");
            return result;
        }

        /// <summary>The vote edition's result board: each side (player, opponent) has its symbol, name, tally and share; Confirm goes
        /// back to the menu.</summary>
        static ResultExUI ResultEx(Transform parent)
        {
            ResultExUI result = Add<ResultExUI>(parent, "panel_ResultEx", false);
            Transform t = result.transform;
            result.panel_Board = Node(t, "panel_Board").GetComponent<RectTransform>();
            Transform top = Node(result.panel_Board, "panel_Top").transform;
            Transform mid = Node(result.panel_Board, "panel_Mid").transform;
            Transform bottom = Node(result.panel_Board, "panel_Bottom").transform;
            result.panel_Top = top.gameObject;
            result.panel_Mid = mid.gameObject;
            result.panel_Bottom = bottom.gameObject;
            result.img_BgSymbol = Sides(i => Add<Image>(result.panel_Board, "img_BgSymbol" + i));
            result.obj_Result = Sides(i => Node(top, i == 0 ? "obj_Win" : "obj_Lose"));
            result.img_InfoBoard = Sides(i => Add<Image>(top, "img_InfoBoard" + i));
            result.img_Symbol = Sides(i => Add<Image>(result.img_InfoBoard[i].transform, "img_Symbol"));
            result.txt_Name = Sides(i => Add<Text>(result.img_InfoBoard[i].transform, "txt_Name"));
            result.txt_Content = Sides(i => Tmp(mid, "txt_Content" + i));
            result.sliderPercent = Add<Slider>(bottom, "sliderPercent");
            result.txt_Votes = Sides(i => Tmp(bottom, "txt_Votes" + i));
            result.img_Percent = Sides(i => Add<Image>(bottom, "img_Percent" + i));
            Btn(t, "btn_Confirm").onClick.AddPersistentListener(result, "Confirm");
            return result;
        }

        static FightOptionUI Option(Transform parent)
        {
            FightOptionUI option = Add<FightOptionUI>(parent, "panel_FOption");
            Transform t = option.transform;
            option.gameObject.AddComponent<Image>();
            option.txt_Energy = Tmp(t, "txt_Energy");
            option.txt_ReplyTime = Tmp(t, "txt_ReplyTime");
            option.btn_PauseResume = Btn(t, "btn_PauseResume");
            option.panel_Shield = Node(t, "panel_Shield", false);
            // Home goes back to the town, Map to the stage map (after asking while the fight runs); Next and Again fight on.
            option.btn_Home = Btn(t, "btn_Home");
            option.btn_Home.onClick.AddPersistentListener(option, "AskSureQuit", false);
            option.btn_Next = Btn(t, "btn_Next");
            option.btn_Next.onClick.AddPersistentListener(option, "PlayNext");
            option.btn_Again = Btn(t, "btn_Again");
            Add<Text>(option.btn_Again.transform, "txt_Energy");
            option.btn_Again.onClick.AddPersistentListener(option, "PlayAgain");
            option.btn_Map = Btn(t, "btn_Map");
            option.btn_Map.onClick.AddPersistentListener(option, "AskSureQuit", true);
            option.updateFund = Add<UpdateFund>(t, "updateFund");
            return option;
        }

        static T[] Sides<T>(System.Func<int, T> make) => Enumerable.Range(0, 2).Select(make).ToArray();

        static GameObject Node(Transform parent, string name, bool active = true) => InitScene.Node(parent, name, active);

        static T Add<T>(Transform parent, string name, bool active = true) where T : Component => InitScene.Add<T>(parent, name, active);

        static TMP_Text Tmp(Transform parent, string name) => Add<TextMeshProUGUI>(parent, name);

        static Button Btn(Transform parent, string name) => InitScene.Btn(parent, name);
    }
}
