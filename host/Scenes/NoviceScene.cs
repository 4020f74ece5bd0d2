using System.Linq;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The scene "Novice" (build index 5): the tutorial. As the editor scene held it: the tutorial's canvas (root "Canvas_Novice":
    /// NoviceUI with the AchieveManager beside it, a town with its equipment and map buttons, the player's actor panel, the
    /// equipment and map panels of the menu, the teacher's place, the dialog and name plate, the global button, the shield with the
    /// copies of the buttons the finger points at and the skill prompts, the finger and the skip button), the town's camera, and
    /// the fight (root "panel_Fight", switched off until the first lesson: NoviceFight over the ring with the lesson's arrow, the
    /// fight's setup, the camera rig and the fight's canvas). Beside them are the pools the panels and pop-ups spawn from.
    /// </summary>
    public static class NoviceScene
    {
        /// <summary>The points the first lesson's arrow leads the player through, on the ring's floor (local to the ring).</summary>
        public static readonly Vector3[] ArrowPoints = { new Vector3(0, 0.5f, 2f), new Vector3(4f, 0.5f, -1f), new Vector3(-4f, 0.5f, -1f) };

        public static void Build()
        {
            BattleScene.Pools();
            Add<SpawnPool>(null, "Attribute").poolName = "Attribute";

            NoviceFight fight = FightPanel(out Camera fightCamera, out GameUI game);

            Camera menuCamera = Add<Camera>(null, "Camera_Menu");
            menuCamera.transform.localPosition = new Vector3(0, 0, -10f);

            GameObject root = Node(null, "Canvas_Novice");
            root.AddComponent<Canvas>();
            root.AddComponent<CanvasScaler>();
            root.AddComponent<GraphicRaycaster>();
            NoviceUI novice = root.AddComponent<NoviceUI>();
            // The achievements, which the skip button and the lesson's reward read.
            root.AddComponent<AchieveManager>();
            Transform t = root.transform;
            novice.camera_Menu = menuCamera;
            novice.camera_Fight = fightCamera;
            novice.canvas_Fight = (RectTransform)game.transform;
            novice.panel_Fight = fight;
            // The teacher is made from the tables when the tutorial starts.
            SceneWiring.LeaveEmpty(novice, "actorTeacher");

            // The town: its equipment button (the first of the pair the finger points at) and the map.
            GameObject town = Node(t, "panel_Town");
            novice.panel_Town = town;
            Button equip = EquipButton(town.transform);
            Button map = Btn(town.transform, "btn_Map");
            map.onClick.AddPersistentListener(novice, "OpenMap");
            novice.obj_Map = map.gameObject;

            novice.panel_Actor = MenuScene.ActorPanel(t);
            novice.panel_Equip = MenuScene.EquipPanel(t);
            // The slot list's scroll-to-slot reads the menu's equipment panel; the tutorial's copy goes without it.
            Object.DestroyImmediate(novice.panel_Equip.mainInv.SlotContainer.GetComponent<SlotFocus>());
            novice.panel_Map = MapPanel(t, novice);

            novice.pos_Teacher = Node(t, "pos_Teacher").transform;
            novice.panel_Dialog = Node(t, "panel_Dialog", false);
            novice.img_DialogBoard = Add<Image>(novice.panel_Dialog.transform, "img_DialogBoard").gameObject;
            novice.txt_Dialog = Add<Text>(novice.img_DialogBoard.transform, "txt_Dialog");
            novice.obj_NamePlate = Node(t, "obj_NamePlate", false);
            novice.obj_NamePlate.AddComponent<Image>();
            Add<Text>(novice.obj_NamePlate.transform, "Text");

            // The screen-wide button that moves the dialog on.
            novice.btn_Global = Btn(t, "btn_Global");
            novice.btn_Global.gameObject.SetActive(false);
            novice.btn_Global.onClick.AddPersistentListener(novice, "OnGlobalClick");

            // The shield: the copies of the buttons the finger points at, over a backdrop, and the skill prompts.
            novice.panel_Shield = Node(t, "panel_Shield", false);
            novice.panel_Shield.AddComponent<Image>();
            Transform shield = novice.panel_Shield.transform;
            Button equipCopy = EquipButton(shield);
            equipCopy.onClick.AddPersistentListener(novice, "OnGlobalClick");
            Button diceCopy = Btn(shield, "btn_Dice");
            diceCopy.onClick.AddPersistentListener(novice, "FastEquipSkill");
            Button closeCopy = Btn(shield, "btn_Close");
            closeCopy.onClick.AddPersistentListener(novice, "EquipReturnMenu");
            novice.btn_Equip = new[] { equip.gameObject, equipCopy.gameObject };
            novice.btn_Dice = new[] { novice.panel_Equip.img_Dice.transform.Find("btn_Dice").gameObject, diceCopy.gameObject };
            novice.btn_EquipClose = new[] { novice.panel_Equip.transform.Find("btn_Close").gameObject, closeCopy.gameObject };
            foreach (GameObject copy in new[] { equipCopy.gameObject, diceCopy.gameObject, closeCopy.gameObject }) copy.SetActive(false);
            // One prompt per skill type the quick equip puts on: A, B and P.
            novice.panel_SkillPrompt = Node(shield, "panel_SkillPrompt", false);
            for (int i = 0; i < 3; i++)
            {
                Transform prompt = Node(novice.panel_SkillPrompt.transform, "prompt" + i).transform;
                Add<Image>(prompt, "img_Icon");
                Add<Text>(prompt, "Text");
            }

            novice.obj_Finger = Node(t, "obj_Finger", false);
            Add<Image>(novice.obj_Finger.transform, "Image");
            // The finger's two arrows: pointing down-left and down-right.
            novice.img_Arrow = Enumerable.Range(0, 2).Select(i => Resources.Load<Sprite>("host/novice/img_Arrow_" + i)).ToArray();

            novice.btn_Skip = Btn(t, "btn_Skip");
            novice.btn_Skip.gameObject.SetActive(false);
            novice.btn_Skip.onClick.AddPersistentListener(novice, "Skip");
        }

        /// <summary>The town's equipment button, whose bar the shield's copy stretches to its label.</summary>
        static Button EquipButton(Transform parent)
        {
            Button button = Btn(parent, "btn_Equip");
            Add<Image>(button.transform, "img_Bar").gameObject.AddComponent<ContentSizeFitter>().enabled = false;
            return button;
        }

        /// <summary>
        /// The menu's map panel with the stage's enemy list (one "Level (n)" row per garrison slot) and, on the battle preparation,
        /// the go button that starts the first lesson instead of a battle.
        /// </summary>
        static MapUI MapPanel(Transform parent, NoviceUI novice)
        {
            MapUI map = MenuScene.MapPanel(parent);
            LevelPrepare prepare = map.panel_LevelPrepare;
            prepare.btn_Go.onClick = new Button.ButtonClickedEvent();
            prepare.btn_Go.onClick.AddPersistentListener(novice, "ActualOperation", 0);
            return map;
        }

        // ------------------------------------------------------------------------------------------
        // The fight: NoviceFight over the ring, switched off until the first lesson.
        // ------------------------------------------------------------------------------------------

        static NoviceFight FightPanel(out Camera camera, out GameUI game)
        {
            NoviceFight fight = Add<NoviceFight>(null, "panel_Fight", false);
            Transform t = fight.transform;

            GyojiControlUI gyoji = BattleScene.Ring(out Transform[] playerPos, out Transform[] enemyPos);
            Transform ring = gyoji.transform.parent.parent;
            ring.SetParent(t, false);
            fight.gyoji = gyoji;
            fight.Pos = new[] { playerPos[0], enemyPos[0] };

            // The first lesson's arrow: a trigger on the floor that the player walks into.
            NoviceArrow arrow = Add<NoviceArrow>(ring, "Arrow");
            SphereCollider mark = arrow.gameObject.AddComponent<SphereCollider>();
            mark.isTrigger = true;
            mark.radius = 1f;
            arrow.Position = ArrowPoints;
            fight.Arrow = arrow;

            // The rig that follows the fighters.
            CameraController rig = Add<CameraController>(t, "CameraRig");
            camera = Add<Camera>(rig.transform, "Main Camera");
            camera.tag = "MainCamera";
            camera.orthographic = true;
            camera.transform.localPosition = new Vector3(0, 0, -12f);
            fight.cameraController = rig;

            game = BattleScene.Canvas(out TMP_Text time);
            game.transform.SetParent(t, false);
            fight.mainCanvas = game.gameCanvas;
            fight.panel_Game = game;
            fight.panel_HUD = game.Panel_HUD;
            fight.panel_Fight = game.Panel_Fight.GetComponent<FightUI>();
            fight.panel_Result = game.Panel_Result;
            fight.obj_Phone = Add<Image>(game.transform, "obj_Phone").gameObject;
            fight.obj_ShakeRemind = Add<Text>(game.transform, "obj_ShakeRemind").gameObject;

            // The fight's setup: the referee's calls and the stage; its manager starts the fight's clock.
            GameObject setupObject = Node(t, "BattleSetup");
            fight.battleController = setupObject.AddComponent<GameBattleController>();
            BattleSetup setup = setupObject.AddComponent<BattleSetup>();
            setup.camController = rig;
            setup.playerPos = playerPos;
            setup.enemyPos = enemyPos;
            setup.bossPos = new Transform[0];
            GameManagerAdv adv = Add<GameManagerAdv>(setupObject.transform, "GameManagerAdv", false);
            adv.actorPref = Resources.Load<GameObject>(Prefabs.FighterPath).transform;
            adv.gyoji = gyoji;
            adv.tx_Time = time;
            setup.gameManagerAdv = adv;
            // The tutorial has no bot fight and no network; its fighters are made by NoviceFight.
            SceneWiring.LeaveEmpty(setup, "msfPVPBotManager", "localNetworkManager");
            SceneWiring.LeaveEmpty(adv, "player");

            fight.prefab_Fight = Resources.Load<GameObject>(Prefabs.FighterPath);
            return fight;
        }

        // ------------------------------------------------------------------------------------------
        // Helpers
        // ------------------------------------------------------------------------------------------

        static GameObject Node(Transform parent, string name, bool active = true) => InitScene.Node(parent, name, active);

        static T Add<T>(Transform parent, string name, bool active = true) where T : Component => InitScene.Add<T>(parent, name, active);

        static Button Btn(Transform parent, string name) => InitScene.Btn(parent, name);
    }
}
