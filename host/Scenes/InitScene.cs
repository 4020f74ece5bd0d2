using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

namespace Host
{
    /// <summary>
    /// The scene "InitScene" (build index 1): the patch, the tables and the sign-in. Everything here sits under the root
    /// "OptionSetting", which OptionSetting keeps across scene loads: the patch and protocol managers, the player, the warnings,
    /// the scene transition, the sound, the login panel, the shops and the web view, and the event system. Beside it, the scene's
    /// camera.
    /// </summary>
    public static class InitScene
    {
        public static void Build()
        {
            GameObject patch;
            CheckUpdate check = BootObjects<CheckUpdate>(out patch);

            // The patch panel: its progress bars, the condition line and the button that goes on after a failure.
            check.panel_Patch = patch;
            check.sl_ItemProgressBar = Add<Slider>(patch.transform, "sl_ItemProgressBar");
            check.sl_MainProgressBar = Add<Slider>(patch.transform, "sl_MainProgressBar");
            check.btn_UpdateCondition = Add<UpdateConditionBtn>(patch.transform, "btn_UpdateCondition");
            check.btn_UpdateCondition.tx_Condition = Add<Text>(check.btn_UpdateCondition.transform, "tx_Condition");
            check.tx_Version = Add<TMPro.TextMeshProUGUI>(patch.transform, "tx_Version");
            check.btn_UpdatePatch = Node(patch.transform, "btn_UpdatePatch", false);
            check.btn_UpdatePatch.AddComponent<Button>().onClick.AddPersistentListener(check, "PatchCorrectWarning");

            // The scene's camera, before the create-role panel's fighters (the picker turns by the finger's place in its view).
            GameObject camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            camera.transform.position = new Vector3(0, 0, -10f);
        }

        /// <summary>
        /// The boot objects under "OptionSetting" with the patcher T on "Manager", whose parts go in the patch panel: CheckUpdate
        /// here; the skill test scene holds the same objects with its own patcher.
        /// </summary>
        internal static T BootObjects<T>(out GameObject patch) where T : Component
        {
            GameObject root = new GameObject("OptionSetting");
            OptionSetting option = root.AddComponent<OptionSetting>();
            Transform t = root.transform;

            // The managers: the patch (the patcher with its AssetLoader) and the protocols, which CheckUpdate enables once the
            // patch is done; the vote scores, the player, the clock.
            GameObject manager = Node(t, "Manager");
            T patcher = manager.AddComponent<T>();
            manager.AddComponent<AssetLoader>();
            manager.AddComponent<ProtocolManager>().enabled = false;
            manager.AddComponent<ExScoreManager>();
            manager.AddComponent<PlayerManager>();
            manager.AddComponent<MimicSysTime>();
            Add<EventSystem>(t, "EventSystem");

            Transform canvas = Add<Canvas>(t, "Canvas").transform;
            option.canvas = canvas.GetComponent<Canvas>();

            patch = Node(canvas, "panel_Patch");

            option.openIdSetting = LoginPanel(canvas);
            CreateRolePanel(canvas, manager.GetComponent<AssetLoader>(), patch.transform);
            option.sceneTransition = Add<SceneTransition>(canvas, "SceneTransition");
            option.sceneTransition.fadeCanvas = Add<CanvasGroup>(option.sceneTransition.transform, "fadeCanvas");
            LoadArenaPanel arenaPanel = option.sceneTransition.loadArenaPanel = Add<LoadArenaPanel>(option.sceneTransition.transform, "LoadArenaPanel", false);
            arenaPanel.btn_Cancel = Add<Button>(arenaPanel.transform, "btn_Cancel");
            arenaPanel.btn_Cancel.onClick.AddPersistentListener(arenaPanel, "OnClickCancel");
            WarningBox(Add<WarningUI>(canvas, "WarningUI"));
            ShopScreens.Build(t, canvas, option, manager.GetComponent<PlayerManager>());
            option.charLvUpUI = CharLevelUpPanel(canvas);
            // The pool of its stat rows, kept with it.
            Add<PathologicalGames.SpawnPool>(t, "LvAttributeLabel");
            option.camera_LevelUp = Add<Camera>(t, "camera_LevelUp", false);

            // The sound: one source per kind and a clip for each list the scenes pick from.
            option.setAudio = Add<SetAudioSwitch>(t, "SetAudio");
            option.setAudio.BGM_Menu = Clips("bgm_menu", 2);
            option.setAudio.BGM_Battle = Clips("bgm_battle", 2);
            option.setAudio.SFX_Menu = Clips("sfx_menu", 4);
            option.setAudio.SFX_Battle = Clips("sfx_battle", 4);
            option.setAudio.Talk_CountDown = Clips("talk_countdown", 4);
            option.setAudio.audioSource_SFX = new[] { Add<AudioSource>(option.setAudio.transform, "SFX_0"), Add<AudioSource>(option.setAudio.transform, "SFX_1") };
            option.setAudio.audioSource_Voices = new[] { Add<AudioSource>(option.setAudio.transform, "Voice_0"), Add<AudioSource>(option.setAudio.transform, "Voice_1") };

            option.LoadWeb = Add<LoadWeb>(t, "LoadWeb");
            option.LoadWeb.webView = Add<WebView>(option.LoadWeb.transform, "WebView");
            return patcher;
        }

        /// <summary>The character's level-up: the image that takes the taps, the place of the actor's copy and the stat rows.</summary>
        static CharLevelUp CharLevelUpPanel(Transform canvas)
        {
            CharLevelUp up = Add<CharLevelUp>(canvas, "CharLevelUp", false);
            up.gameObject.AddComponent<Image>();
            up.actorPos = Node(up.transform, "actorPos").transform;
            up.panel_Detail = Node(up.transform, "panel_Detail").transform;
            up.prefab_Attr = Resources.Load<GameObject>(Prefabs.LevelAttributeLabel);
            return up;
        }

        /// <summary>The login panel: the two cover characters, the guest button, the terms box, and Start once signed in.</summary>
        static OpenIdSetting LoginPanel(Transform canvas)
        {
            OpenIdSetting login = Add<OpenIdSetting>(canvas, "OpenIdSetting");
            Transform t = login.transform;
            login.panel_Character = Node(t, "panel_Character");
            Add<Image>(login.panel_Character.transform, "character_One");
            Add<Image>(login.panel_Character.transform, "character_Two");
            login.panel_OpenId = Node(t, "panel_OpenId");
            Button guest = Add<Button>(login.panel_OpenId.transform, "btn_Guest");
            guest.onClick.AddPersistentListener(login, "GuestLogin");
            login.panel_Service = Add<HorizontalLayoutGroup>(login.panel_OpenId.transform, "panel_Service");
            login.img_Agree = Add<Image>(login.panel_Service.transform, "img_Agree");
            login.img_Agree.gameObject.AddComponent<Button>().onClick.AddPersistentListener(login, "AgreeService");
            Add<Button>(login.panel_Service.transform, "btn_Service").onClick.AddPersistentListener(login, "OpenService");
            login.sprite_Agree = new[] { Resources.Load<Sprite>("host/init/agree_off"), Resources.Load<Sprite>("host/init/agree_on") };
            login.panel_Logout = Node(t, "panel_Logout", false);
            login.tx_loginId = Add<Text>(login.panel_Logout.transform, "tx_loginId");
            Add<Button>(login.panel_Logout.transform, "btn_Logout").onClick.AddPersistentListener(login, "Logout");
            login.btn_Start = Node(t, "btn_Start", false);
            login.btn_Start.AddComponent<Button>().onClick.AddPersistentListener(login, "LoadMenu");
            return login;
        }

        /// <summary>The warnings: the fading line, and the box with its message and buttons (cancel, no, confirm, each with its
        /// "Text" label).</summary>
        static void WarningBox(WarningUI warning)
        {
            warning.WarningPanel = Node(warning.transform, "WarningPanel").transform;
            warning.tx_OnlyText = Add<Text>(warning.WarningPanel, "tx_OnlyText", false);
            warning.WarningBox = Node(warning.WarningPanel, "WarningBox", false).transform;
            warning.txt_BoxWarning = Add<TMPro.TextMeshProUGUI>(warning.WarningBox, "txt_BoxWarning");
            Transform buttons = Node(warning.WarningBox, "panel_Buttons").transform;
            warning.btn_Cancel = Add<Button>(buttons, "btn_Cancel");
            warning.btn_Negation = Add<Button>(buttons, "btn_Negation");
            warning.btn_Confirm = Add<Button>(buttons, "btn_Confirm");
            foreach (Button b in new[] { warning.btn_Cancel, warning.btn_Negation, warning.btn_Confirm })
            {
                b.gameObject.AddComponent<Image>();
                Add<Text>(b.transform, "Text");
            }
        }

        /// <summary>
        /// The create-role panel a new account gets in place of the patch panel: the three fighters (the body ids of the character
        /// table) set round the role selector, one step of its turn apart, the name field and the confirm button.
        /// </summary>
        static void CreateRolePanel(Transform canvas, AssetLoader loader, Transform updater)
        {
            CreateRoleUI create = Add<CreateRoleUI>(canvas, "panel_CreateActor", false);
            Transform t = create.transform;
            loader.panel_Updater = updater;
            loader.panel_CreateActor = t;
            create.roleSelector = Add<RoleSelector>(t, "RoleSelector");
            string[] bodies = { "b1_kappa_00001", "b1_kappa_00002", "b1_kappa_00003" };
            loader.actors = new GameObject[bodies.Length];
            for (int i = 0; i < bodies.Length; i++)
            {
                GameObject actor = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Game/Actor/" + bodies[i]), create.roleSelector.transform, false);
                actor.name = bodies[i];
                actor.transform.localRotation = Quaternion.Euler(0, -360f / bodies.Length * i, 0);
                loader.actors[i] = actor;
            }
            create.roleSelector.btn_RotateArea = Add<Button>(t, "btn_RotateArea");
            create.roleSelector.btn_RotateArea.gameObject.AddComponent<Image>();
            create.ipt_Name = Add<InputField>(t, "ipt_Name");
            Add<Button>(t, "btn_Confirm").onClick.AddPersistentListener(create, "CreateRole");
        }

        static AudioClip[] Clips(string name, int count)
        {
            var clips = new AudioClip[count];
            for (int i = 0; i < count; i++) clips[i] = Resources.Load<AudioClip>("host/audio/" + name + "_" + i);
            return clips;
        }

        internal static GameObject Node(Transform parent, string name, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        internal static T Add<T>(Transform parent, string name, bool active = true) where T : Component => Node(parent, name, active).AddComponent<T>();

        /// <summary>A button with its image and its label ("Text", a TextMeshPro text when tmp).</summary>
        internal static Button Btn(Transform parent, string name, bool tmp = false)
        {
            Button b = Add<Image>(parent, name).gameObject.AddComponent<Button>();
            if (tmp) Add<TMPro.TextMeshProUGUI>(b.transform, "Text");
            else Add<Text>(b.transform, "Text");
            return b;
        }
    }
}
