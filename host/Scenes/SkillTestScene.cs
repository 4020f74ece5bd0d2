using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The scene "SkillTest" (build index 7), which runs on its own. As the editor scene held it: the boot objects under
    /// "OptionSetting" as InitScene holds them, with SkillLoader patching in place of CheckUpdate and the fights' battle state (PVE,
    /// which the enemy's ActorAI reads) set on OptionSetting; the ring, the fight's canvas and pools as the battle scene holds them, and
    /// its BattleSetup (switched off) for the fight's state; the camera rig that follows the fighters; SkillTestManager, switched off
    /// until the patch is done, with the fighter prefab and the spawn points; and the test panel (SkillTestUI): the force and mass sliders with their input fields, the enemy's mode and the
    /// view dropdowns, Fight/Reset and the counter-attack button.
    /// </summary>
    public static class SkillTestScene
    {
        public static void Build()
        {
            GameObject patch;
            SkillLoader loader = InitScene.BootObjects<SkillLoader>(out patch);
            loader.transform.root.GetComponent<OptionSetting>().battleState = BattleState.PVE;
            loader.panel_Patch = patch;
            loader.sl_ItemProgressBar = Add<Slider>(patch.transform, "sl_ItemProgressBar");
            loader.sl_MainProgressBar = Add<Slider>(patch.transform, "sl_MainProgressBar");
            loader.btn_UpdateCondition = Add<UpdateConditionBtn>(patch.transform, "btn_UpdateCondition");
            loader.btn_UpdateCondition.tx_Condition = Add<Text>(loader.btn_UpdateCondition.transform, "tx_Condition");
            loader.tx_GameVersion = Add<Text>(patch.transform, "tx_GameVersion");

            BattleScene.Pools();
            Transform[] playerPos, enemyPos;
            BattleScene.Ring(out playerPos, out enemyPos);
            TMP_Text time;
            BattleScene.Canvas(out time);

            // The fight's state (BattleSetup.GameState), switched off: its start would set up the battle scene's own fight.
            BattleSetup setup = Add<BattleSetup>(null, "BattleSetup");
            setup.enabled = false;
            SceneWiring.LeaveEmpty(setup, "gameManagerAdv", "msfPVPBotManager", "camController");

            SkillTestManager manager = Add<SkillTestManager>(null, "SkillTestManager", false);
            manager.camControl = CameraRig();
            manager.actorPref = Resources.Load<GameObject>(Prefabs.FighterPath).transform;
            manager.pPos = playerPos;
            manager.ePos = enemyPos;
            manager.resetPoint = playerPos[0];
            // The manager makes the player at run time; the scene leaves it empty.
            SceneWiring.LeaveEmpty(manager, "player");
            loader.skillManager = manager;

            TestPanel(playerPos[0].parent);
        }

        /// <summary>The camera rig that follows the fighters (CameraSemiController); its camera looks over the ring from the player's
        /// side.</summary>
        static CameraSemiController CameraRig()
        {
            CameraSemiController rig = Add<CameraSemiController>(null, "CameraRig");
            Camera camera = Add<Camera>(rig.transform, "Main Camera");
            camera.tag = "MainCamera";
            camera.orthographic = true;
            camera.transform.localPosition = new Vector3(0, 0, -12f);
            return rig;
        }

        /// <summary>
        /// The test panel: force (the counter-attack's push) and the enemy's mass, each a slider with the input field that shows and
        /// sets it; the enemy passive or active; the side or the top-down view, which puts up the walls of the top-down view (tdLimit,
        /// around the ring); Fight/Reset with its label, and the counter-attack.
        /// </summary>
        static SkillTestUI TestPanel(Transform environment)
        {
            GameObject root = InitScene.Node(null, "Canvas_SkillTest");
            root.AddComponent<Canvas>();
            root.AddComponent<CanvasScaler>();
            root.AddComponent<GraphicRaycaster>();
            SkillTestUI ui = root.AddComponent<SkillTestUI>();
            Transform t = root.transform;

            ui.slider_Force = SliderWithInput(t, "slider_Force", "input_ForceValue", 0f, 30f, 10f, out ui.input_ForceValue);
            ui.slider_Mass = SliderWithInput(t, "slider_Mass", "input_MassValue", 0.5f, 5f, 1f, out ui.input_MassValue);
            ui.dropdownAP = Choice(t, "dropdownAP", "Passive", "Active");
            ui.dropdownView = Choice(t, "dropdownView", "Side", "Top Down");

            ui.btn_Reset = Btn(t, "btn_Reset");
            ui.tx_ResetNFight = Add<Text>(ui.btn_Reset.transform, "tx_ResetNFight");
            ui.tx_ResetNFight.text = "Fight";
            ui.btn_Skill = Btn(t, "btn_Skill");
            Add<Text>(ui.btn_Skill.transform, "Text").text = "Counter Attack";

            ui.tdLimit = InitScene.Node(environment, "tdLimit", false);
            return ui;
        }

        static Slider SliderWithInput(Transform parent, string name, string inputName, float min, float max, float value, out InputField input)
        {
            Slider slider = Add<Slider>(parent, name);
            slider.minValue = min;
            slider.maxValue = max;
            slider.value = value;
            input = Add<InputField>(parent, inputName);
            input.textComponent = Add<Text>(input.transform, "Text");
            input.text = value.ToString();
            return slider;
        }

        static Dropdown Choice(Transform parent, string name, params string[] options)
        {
            Dropdown dropdown = Add<Dropdown>(parent, name);
            dropdown.captionText = Add<Text>(dropdown.transform, "Label");
            dropdown.AddOptions(new List<string>(options));
            return dropdown;
        }

        static Button Btn(Transform parent, string name)
        {
            Button button = Add<Button>(parent, name);
            button.gameObject.AddComponent<Image>();
            return button;
        }

        static T Add<T>(Transform parent, string name, bool active = true) where T : Component => InitScene.Add<T>(parent, name, active);
    }
}
