/*
 * Builds the "Menu" scene in code by creating GameObject trees and assigning the panels' fields
 * directly. Build registers the row pools, builds both hubs under their own canvases, activates
 * only the hub that matches ProtocolManager.USE_SFS_SYSTEM, then runs Finish over each hub so
 * SceneWiring fills the remaining references and every empty TMP_Text field gets a text object.
 * The panel builders create named children through Node, Add and Btn, which are shared with
 * InitScene. They hook buttons with AddPersistentListener, passing a handler name and an optional
 * int, string or bool argument. Row prefabs come from Asset, which registers a build function
 * under "host/menu/prefab/<name>" and loads that path back. Order matters: pools come before the
 * hubs, and the town panel comes before the social panel, because the social panel finds the
 * town's social button by its path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The scene "Menu" (build index 2, SceneList.Game_MainScene). As the committed project's scene, it holds both menu hubs: the
    /// full game's MenuUI with its panels (root "Canvas_Menu") and the vote edition's MenuExUI (root "Canvas_MenuEx"). Only the hub
    /// of the edition that runs (ProtocolManager.USE_SFS_SYSTEM) is active, so the other one neither wakes nor answers its ins().
    /// Beside them are the pools the panels spawn their rows from.
    /// </summary>
    public static class MenuScene
    {
        /// <summary>
        /// The steps run in a fixed order: pools, then both hubs with their active state, then
        /// Finish on each hub, then the master connection. Finish comes after every panel builder,
        /// so the wiring sees the complete trees.
        /// </summary>
        public static void Build()
        {
            // The flag is read once here, so the two SetActive calls below always leave exactly
            // one hub active.
            bool fullGame = ProtocolManager.USE_SFS_SYSTEM;

            // The pools come first, so they are registered before a panel spawns from them.
            foreach (string pool in new[] { "Attribute", "Mail", "Friend", "RankingLabel", "TraditionalRanking", "Mission", "VotesRanking" })
                Pool(pool);

            // Both hubs are built whatever the flag says. SetActive follows straight after each
            // build, so the inactive hub is inactive before Finish and before the scene starts
            // running.
            GameObject menu = FullGameMenu();
            menu.SetActive(fullGame);
            GameObject menuEx = VoteEditionMenu();
            menuEx.SetActive(!fullGame);

            // Finish walks the transform tree and ignores active state, so the inactive hub is
            // wired too. Passing true marks these objects as scene objects for SceneWiring.Fill.
            // Prefabs are passed false in Asset.
            Finish(menu, true);
            Finish(menuEx, true);

            // The persistent link to the PvP master (it keeps itself from here on; a later copy removes itself).
            Add<InitMGConnection>(null, "InitMGConnection");
        }

        // ------------------------------------------------------------------------------------------
        // The full game: MenuUI and its panels. The town is open, the other panels are closed.
        // ------------------------------------------------------------------------------------------

        static GameObject FullGameMenu()
        {
            // A root node with no parent, turned into a UI canvas. The scaler and the raycaster
            // let the panels' buttons receive clicks.
            GameObject root = Node(null, "Canvas_Menu");
            root.AddComponent<Canvas>();
            root.AddComponent<CanvasScaler>();
            root.AddComponent<GraphicRaycaster>();
            // MenuUI sits on the canvas root itself. TownPanel receives it, so the town's buttons
            // can route OpenPanel and the chest handlers to it.
            MenuUI menu = root.AddComponent<MenuUI>();
            // The achievements and daily missions, which the menu's panels and replies read.
            root.AddComponent<AchieveManager>();
            // Every panel below is a direct child of this root. SocialPanel depends on that: it
            // finds "panel_Town/…" relative to this same transform.
            Transform t = root.transform;

            // The actor panel is the only panel, besides the town and the chat, that is built
            // active. The panels after it start closed.
            menu.panel_Actor = ActorPanel(t);
            menu.panel_Town = TownPanel(t, menu);
            menu.panel_Equip = EquipPanel(t);
            menu.panel_Map = MapPanel(t);
            menu.panel_PVP = PVPPanel(t);
            menu.panelMailBox = MailPanel(t);
            // The friend list is built inside the social panel's background. It reaches MenuUI's
            // panel_Friend field through the out parameter, so the menu and the social panel share
            // one FriendUI.
            menu.panel_Social = SocialPanel(t, out menu.panel_Friend);
            // The invitation page and its opener button both hang under the social panel, so they
            // show only while the social panel is open.
            InvitationPanel(menu.panel_Social.transform);
            menu.panel_Setting = SettingPanel(t);
            menu.panel_Mission = MissionPanel(t);
            // The rank page is built inside the character info panel and handed to MenuUI through
            // the out parameter, as the friend list is.
            menu.panel_CharInfo = CharInfoPanel(t, out menu.panel_ScrollRankInfo);
            menu.panel_Chat = ChatPanel(t);
            menu.panel_RankLevelUp = Add<RankLevelUp>(t, "panel_RankLevelUp", false);
            // RankLevelUp keeps the rank image's RectTransform, not the Image component itself.
            menu.panel_RankLevelUp.img_Rank = Add<Image>(menu.panel_RankLevelUp.transform, "img_Rank").rectTransform;
            menu.panel_SkillLevelUp = SkillLevelUpPanel(t);
            return root;
        }

        /// <summary>The player's model and info board, beside the town, equipment and PVP panels.</summary>
        public static ActorUI ActorPanel(Transform parent)
        {
            // Built active, unlike most panels, because it sits beside the town, which is also
            // open at start.
            ActorUI actor = Add<ActorUI>(parent, "panel_Actor");
            Transform t = actor.transform;
            actor.actorPos = Node(t, "actorPos").transform;
            // The rotate control turns actorPos, which is the same transform the actor panel
            // stores as its model's place. A drag on the button therefore turns whatever model is
            // placed there.
            RotateObjectBYUI rotate = Add<RotateObjectBYUI>(t, "btn_RotateActor");
            rotate.target = actor.actorPos;
            // The player's own model has no speech bubble.
            rotate.panel_Dialog = Prefabs.None<EnemyDialogUI>();
            // The panel stores the GameObject that holds the rotate component, not the component.
            actor.btn_RotateActor = rotate.gameObject;
            // Btn gives the button an Image and a child "Text" label, so this button and the
            // energy button below each carry a label the panel can reach.
            Button self = Btn(t, "btn_SelfInfo");
            self.onClick.AddPersistentListener(actor, "LoadSelfInfo");
            // A tap on the energy shows or hides its recovery time, hidden at first.
            Button energy = Btn(t, "btn_Energy");
            // The handler toggles the recovery time; the line at 378 sets the starting state off.
            energy.onClick.AddPersistentListener(actor, "DisplayRecoverTime");
            actor.tx_EnergyCond = Add<Text>(energy.transform, "tx_EnergyCond");
            actor.tx_EnergyRecoverTime = Add<Text>(energy.transform, "tx_EnergyRecoverTime");
            // Only the Text component is disabled; its GameObject stays active.
            actor.tx_EnergyRecoverTime.enabled = false;
            return actor;
        }

        /// <summary>
        /// Takes the MenuUI so that the chests and the panel buttons call the menu's handlers
        /// rather than TownUI's own.
        /// </summary>
        static TownUI TownPanel(Transform parent, MenuUI menu)
        {
            // Built active. It is the panel open at start.
            TownUI town = Add<TownUI>(parent, "panel_Town");
            Transform t = town.transform;
            // Tmp makes a TextMeshProUGUI, stored in the town's TMP_Text field.
            town.tx_Score = Tmp(t, "tx_Score");
            // Loads "host/menu/sprite_TimeChest_0" and "…_1". A sprite that isn't found leaves a
            // null entry, because Resources.Load returns null for a missing path.
            town.sprite_TimeChest = Sprites("sprite_TimeChest", 2);
            // The time chest and the fan chest open from their pictures; the fan chest's is the chest table's 50002.
            town.im_TimeChest = Add<Image>(t, "im_TimeChest");
            // The Button goes on the image's own GameObject, so the picture itself takes the tap,
            // and the tap goes to the menu.
            town.im_TimeChest.gameObject.AddComponent<Button>().onClick.AddPersistentListener(menu, "OpenTimeChest");
            town.im_FanChest = Add<Image>(t, "im_FanChest");
            // The chest id is passed as a string argument to OpenFanChest, not as an int.
            town.im_FanChest.gameObject.AddComponent<Button>().onClick.AddPersistentListener(menu, "OpenFanChest", "50002");

            // Under-buttons, in TownUI.UnderTab order, then the shop; each has its "Text" label.
            Transform under = Node(t, "panel_UnderButtons").transform;
            // The town keeps this container, and SocialPanel later finds "btn_Social" under it by
            // name.
            town.panel_UnderButtons = under;
            var underTabs = new[] { ("btn_Equip", PanelUI.Equip), ("btn_Social", PanelUI.Social), ("btn_Mail", PanelUI.Mail), ("btn_Shop", PanelUI.Shop) };
            town.img_Exclamation = new Image[3];
            for (int i = 0; i < underTabs.Length; i++)
            {
                // True asks Btn for a TextMeshPro "Text" label instead of a legacy Text.
                Button b = Btn(under, underTabs[i].Item1, true);
                // Every under-button calls the same MenuUI.OpenPanel; only the int argument
                // differs. For example, btn_Mail passes (int)PanelUI.Mail.
                b.onClick.AddPersistentListener(menu, "OpenPanel", (int)underTabs[i].Item2);
                // Each marker is created inactive as a child of its button, so it moves with the
                // button and stays hidden until the town turns it on.
                if (i < town.img_Exclamation.Length) town.img_Exclamation[i] = Add<Image>(b.transform, "img_Exclamation", false);
            }

            // This button opens the mission panel through the same OpenPanel route as the
            // under-buttons. It also gets its own red dot, stored as img_CanReceive.
            Button mission = Btn(t, "btn_DailyMission", true);
            mission.onClick.AddPersistentListener(menu, "OpenPanel", (int)PanelUI.Mission);
            // The town keeps the button's transform, not the Button.
            town.btn_DailyMission = mission.transform;
            town.img_CanReceive = Add<Image>(mission.transform, "img_CanReceive", false);
            // The bulletin button is built with a TMP label; only its transform is stored.
            town.btn_ActivityBulletin = Btn(t, "btn_ActivityBulletin", true).transform;

            // The town's places: the map, the arena and the settings.
            Btn(t, "btn_Map").onClick.AddPersistentListener(menu, "OpenPanel", (int)PanelUI.Map);
            // These three place buttons are not stored in fields; their listeners are the only
            // link to the menu.
            Btn(t, "btn_PVP").onClick.AddPersistentListener(menu, "OpenPanel", (int)PanelUI.PVP);
            Btn(t, "btn_Setting").onClick.AddPersistentListener(menu, "OpenPanel", (int)PanelUI.Setting);

            // This button gets a Canvas of its own, and the town stores its Image rather than the
            // Button.
            Button dailyPay = Btn(t, "btn_RankDailyPay");
            dailyPay.gameObject.AddComponent<Canvas>();
            // Unlike the other town buttons, this one calls a TownUI handler and not MenuUI.
            dailyPay.onClick.AddPersistentListener(town, "OpenRankDailyReceiveUI");
            town.btn_RankDailyPay = dailyPay.GetComponent<Image>();
            // panel_Gold is typed as a Canvas, so the Canvas component is the handle; the three
            // currency texts are its children.
            town.panel_Gold = Add<Canvas>(t, "panel_Gold");
            town.tx_Silver = Add<Text>(town.panel_Gold.transform, "tx_Silver");
            town.tx_Point = Add<Text>(town.panel_Gold.transform, "tx_Point");
            town.tx_Bonus = Add<Text>(town.panel_Gold.transform, "tx_Bonus");

            // Both reward pop-ups start inactive under the town.
            town.panel_RankChestReward = Add<RankChestRewardUI>(t, "panel_RankChestReward", false);
            // The receive button is added under the pop-up and calls the pop-up's own Receive.
            Btn(town.panel_RankChestReward.transform, "btn_Receive").onClick.AddPersistentListener(town.panel_RankChestReward, "Receive");
            town.panel_RankDailyPay = Add<RankDailyPayUI>(t, "panel_RankDailyPay", false);
            // The pay counts up on the gold panel's counter, which stays while the pop-up closes.
            town.panel_RankDailyPay.updateFund = Add<UpdateFund>(town.panel_Gold.transform, "updateFund");
            // The returned TownUI becomes menu.panel_Town, whose children SocialPanel later finds
            // by path.
            return town;
        }

        /// <summary>The equipment screen: the inventory, the equipped slots, the tooltip and the menus.</summary>
        public static EquipUI EquipPanel(Transform parent)
        {
            // The inventory sits on the panel itself, ahead of the screen: on the first opening its lists point at the player's
            // before the screen's OnEnable fills the slots from them.
            GameObject panel = Node(parent, "panel_Equip", false);
            // Both components share one GameObject, created inactive, so neither runs until the
            // panel is first opened. The Inventory is added first, as the comment above requires.
            InventorySys.Inventory inv = panel.AddComponent<InventorySys.Inventory>();
            // EquipUI's transform is the panel node itself, so every child below is created
            // directly under panel_Equip.
            EquipUI equip = panel.AddComponent<EquipUI>();
            // t is the panel node, so the equipment screen's children hang directly under it.
            Transform t = equip.transform;

            // The owned items scroll in a grid; the equipped row has five slots: a skill set holds five skills, the avatar set
            // four parts.
            inv.inventoryScrollRect = Add<ScrollRect>(t, "inventoryScrollRect");
            // The grid becomes the scroll view's content, so the owned items scroll inside
            // inventoryScrollRect.
            inv.SlotContainer = Add<GridLayoutGroup>(inv.inventoryScrollRect.transform, "SlotContainer").GetComponent<RectTransform>();
            inv.inventoryScrollRect.content = inv.SlotContainer;
            // The equipped row is a plain node beside the scroll view, so the equipped slots do
            // not scroll.
            inv.EquipContainer = Node(t, "EquipContainer").GetComponent<RectTransform>();
            // Two prefabs are used: Slot for the equipped row and Slot_Props for the inventory
            // grid and the tooltip's copy.
            GameObject slot = Resources.Load<GameObject>("Prefabs/Game/Inventory/Slot");
            // prefabSlot holds the same Slot prefab that is instantiated for the equipped row
            // below.
            inv.prefabSlot = slot;
            // Slot_Props is the prefab the grid's nine starting slots are made from.
            inv.prefabSlot_Props = Resources.Load<GameObject>("Prefabs/Game/Inventory/Slot_Props");
            // The grid holds three rows of three slots; the inventory adds slots past them as it needs.
            for (int i = 0; i < 9; i++)
                UnityEngine.Object.Instantiate(inv.prefabSlot_Props, inv.SlotContainer, false).name = "Slot" + i;
            // Five equipped slots, named Slot0 to Slot4 under EquipContainer.
            for (int i = 0; i < 5; i++)
            {
                // Instantiate with worldPositionStays false keeps each slot's local layout under
                // its new parent.
                Slot equipped = UnityEngine.Object.Instantiate(slot, inv.EquipContainer, false).GetComponent<Slot>();
                equipped.name = "Slot" + i;
                // Marking the field tells these slots apart from the grid's slots and the
                // tooltip's copy, which is marked Tooltip.
                equipped.Field = Slot.FieldType.Equip;
            }
            // EquipUI reaches the inventory through this field. It is the same component that was
            // added to the panel.
            equip.mainInv = inv;

            // The tooltip is built inactive under the panel, and the same instance is handed to
            // SlotFocus below.
            equip.toolTip = EquipTooltip(t);
            // SlotFocus sits on the grid, holding the tooltip and the scroll view it works with.
            SlotFocus focus = inv.SlotContainer.gameObject.AddComponent<SlotFocus>();
            focus.tooltip = equip.toolTip;
            // SlotFocus also receives the scroll view that holds the grid.
            focus.scroll = inv.inventoryScrollRect;

            // The sorting button opens the drop-down built on the next line; the drop-down's
            // options then call EquipUI.Sorting with their index.
            equip.btn_Sorting = Btn(t, "btn_Sorting");
            equip.btn_Sorting.onClick.AddPersistentListener(equip, "OpenSortingOption");
            // The drop-down gets one option per SortingType value. For example, with three values
            // it makes btn_Option0 to btn_Option2, calling Sorting(0), Sorting(1) and Sorting(2).
            equip.ddm_Sorting = Dropdown(t, "ddm_Sorting", equip, "Sorting", Enum.GetValues(typeof(InventorySys.Inventory.SortingType)).Length);
            // Buttons are indexed by the enum's int value, so the enum's values must run from 0
            // without gaps. A value at or past the option count would throw an index error here.
            foreach (InventorySys.Inventory.SortingType sorting in Enum.GetValues(typeof(InventorySys.Inventory.SortingType)))
                equip.ddm_Sorting.buttons[(int)sorting].transform.Find("Text").GetComponent<Text>().text = sorting.ToString();
            // The filter has five options, calling Filter(0) to Filter(4). Their labels are not
            // set here.
            equip.ddm_Filter = Dropdown(t, "ddm_Filter", equip, "Filter", 5);
            Btn(t, "btn_Filter").onClick.AddPersistentListener(equip, "OpenFilterOption");

            // Each tab name is paired with its TabType. The int of that value is what TabChange
            // receives.
            var tabs = new[] { ("tabAvatar", EquipUI.TabType.Avatar), ("tabSkill", EquipUI.TabType.Skill), ("tabTool", EquipUI.TabType.Tool), ("tabEmoticon", EquipUI.TabType.Emoticon) };
            // Select runs the lambda once per tab in array order, so tabButtons[0..3] follow the
            // order of the tabs array.
            Button[] tabButtons = tabs.Select(tab =>
            {
                Button b = Btn(t, tab.Item1);
                b.onClick.AddPersistentListener(equip, "TabChange", (int)tab.Item2);
                return b;
            }).ToArray();
            // These four assignments depend on the order of the tabs array: Avatar, Skill, Tool,
            // Emoticon.
            equip.tabAvatar = tabButtons[0];
            equip.tabSkill = tabButtons[1];
            equip.tabTool = tabButtons[2];
            equip.tabEmoticon = tabButtons[3];

            // The skill groups: one button per group of five, and the marker over the current one.
            equip.skillGroup = Node(t, "skillGroup");
            // Three group buttons, btn_Group0 to btn_Group2, call SkillGroupChange(0),
            // SkillGroupChange(1) and SkillGroupChange(2).
            for (int i = 0; i < 3; i++)
                Btn(equip.skillGroup.transform, "btn_Group" + i).onClick.AddPersistentListener(equip, "SkillGroupChange", i);
            // The group marker is a sibling of the group buttons, with a TMP "Text" child of its
            // own.
            equip.img_Group = Add<Image>(equip.skillGroup.transform, "img_Group");
            Tmp(equip.img_Group.transform, "Text");
            // The dice image holds a button that toggles the random panel through
            // SwitchRandomButton.
            equip.img_Dice = Add<Image>(t, "img_Dice");
            Btn(equip.img_Dice.transform, "btn_Dice").onClick.AddPersistentListener(equip, "SwitchRandomButton");
            // The random panel is built active, as a plain node under the equipment screen.
            equip.Panel_RandomContainer = Node(t, "Panel_RandomContainer");
            // A RectTransform is added to the node and sized 100 by 250.
            equip.Panel_RandomContainer.AddComponent<RectTransform>().sizeDelta = new Vector2(100f, 250f);
            // None is skipped, so each remaining RandomType gets a "btn_<name>" that passes its
            // int to SkillRandom.
            foreach (EquipUI.RandomType type in Enum.GetValues(typeof(EquipUI.RandomType)))
                if (type != EquipUI.RandomType.None)
                    Btn(equip.Panel_RandomContainer.transform, "btn_" + type).onClick.AddPersistentListener(equip, "SkillRandom", (int)type);

            // The stars that fly from a levelled skill to the actor's exp bar.
            equip.expStarEffect = Add<ExpEffect>(t, "expStarEffect", false);
            // The effect object is inactive and carries a ParticleSystem beside its ExpEffect.
            equip.expStarEffect.gameObject.AddComponent<ParticleSystem>();
            // The effect's duration is set to half a second.
            equip.expStarEffect.duration = 0.5f;
            // A separate UpdateFund for this screen, apart from the one under the town's gold
            // panel.
            equip.updateFund = Add<UpdateFund>(t, "updateFund");

            // Close is EquipUI's own handler, not the menu's OpenPanel route.
            Btn(t, "btn_Close").onClick.AddPersistentListener(equip, "Close");
            return equip;
        }

        /// <summary>The item's tooltip: its slot copy, the stats of a skill with their next-level gains, the sign of its trigger
        /// or status effect, the "?" panel, and the use, remove and level-up buttons.</summary>
        static InventorySys.Tooltip EquipTooltip(Transform parent)
        {
            // The tooltip starts inactive. SlotFocus and EquipUI both hold this same instance.
            InventorySys.Tooltip tip = Add<InventorySys.Tooltip>(parent, "toolTip", false);
            Transform t = tip.transform;
            // The tooltip's slot copy is a Slot_Props instance, the same prefab the inventory grid
            // uses.
            Slot tipSlot = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Game/Inventory/Slot_Props"), t, false).GetComponent<Slot>();
            tipSlot.name = "obj_Slot";
            // Field Tooltip tells this slot apart from the grid's slots and the equipped ones.
            tipSlot.Field = Slot.FieldType.Tooltip;
            // obj_Slot is non-public, so reflection sets it. If no such instance field exists,
            // GetField returns null and SetValue throws, stopping the scene build.
            typeof(InventorySys.Tooltip).GetField("obj_Slot", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(tip, tipSlot);
            // The tooltip, the level preparation and the character page all use the AttributeLabel
            // prefab.
            tip.prefab_Attribute = AttributeLabelPrefab();
            tip.btn_Close = Btn(t, "btn_Close");
            // DeactivateTooltip is called with 0 as its argument.
            tip.btn_Close.onClick.AddPersistentListener(tip, "DeactivateTooltip", 0);
            tip.btn_Doubts = Btn(t, "btn_Doubts");
            // The "?" button opens panel_Doubts, which is created inactive on the next line.
            tip.btn_Doubts.onClick.AddPersistentListener(tip, "ShowDoubts");
            tip.panel_Doubts = Add<InventorySys.TooltipDoubts>(t, "panel_Doubts", false).gameObject;
            tip.btn_LevelUp = Btn(t, "btn_LevelUp");
            // The three action buttons share one ButtonClick handler. The ButtonType int tells
            // them apart.
            tip.btn_LevelUp.onClick.AddPersistentListener(tip, "ButtonClick", (int)InventorySys.Tooltip.ButtonType.LevelUp);
            tip.btn_Equip = Btn(t, "btn_Equip");
            tip.btn_Equip.onClick.AddPersistentListener(tip, "ButtonClick", (int)InventorySys.Tooltip.ButtonType.Use);
            tip.btn_Remove = Btn(t, "btn_Remove");
            tip.btn_Remove.onClick.AddPersistentListener(tip, "ButtonClick", (int)InventorySys.Tooltip.ButtonType.Remove);
            // The trigger arcs are filled images.
            tip.panel_PictureSign = Node(t, "panel_PictureSign");
            Transform sign = tip.panel_PictureSign.transform;
            // Both direction panels are children of the schematic: the float one holds a
            // trigger-position image, and the fixed one holds a trigger position and a pointer.
            tip.panel_SkillTriggerSchematic = Node(sign, "panel_SkillTriggerSchematic");
            tip.panel_FloatDirection = Node(tip.panel_SkillTriggerSchematic.transform, "panel_FloatDirection");
            tip.obj_FloatTriggerPosition = Add<Image>(tip.panel_FloatDirection.transform, "obj_FloatTriggerPosition").gameObject;
            tip.panel_FixedDirection = Node(tip.panel_SkillTriggerSchematic.transform, "panel_FixedDirection");
            tip.obj_FixedTriggerPosition = Add<Image>(tip.panel_FixedDirection.transform, "obj_FixedTriggerPosition").gameObject;
            tip.obj_FixedPointer = Add<Image>(tip.panel_FixedDirection.transform, "obj_FixedPointer").gameObject;
            return tip;
        }

        /// <summary>A drop-down of option buttons, each calling the screen's handler with its index.</summary>
        static DropdownMenu Dropdown(Transform parent, string name, MonoBehaviour screen, string handler, int options)
        {
            // The menu object is active, and so is its options panel. The option buttons are its
            // children.
            DropdownMenu menu = Add<DropdownMenu>(parent, name);
            menu.panel_Options = Node(menu.transform, "panel_Options");
            // The buttons array is sized to the option count, so button i is btn_Option i.
            menu.buttons = new Button[options];
            for (int i = 0; i < options; i++)
            {
                menu.buttons[i] = Btn(menu.panel_Options.transform, "btn_Option" + i);
                // Each listener carries its own index i as its argument. Every option calls the
                // same handler, differing only by that index.
                menu.buttons[i].onClick.AddPersistentListener(screen, handler, i);
            }
            return menu;
        }

        /// <summary>The stage map, its quick list and the battle preparation.</summary>
        public static MapUI MapPanel(Transform parent)
        {
            // The map starts closed; MenuUI opens it through OpenPanel with PanelUI.Map.
            MapUI map = Add<MapUI>(parent, "panel_Map", false);
            Transform t = map.transform;
            // The stage content sits directly under the scroll view; it is not assigned as the
            // ScrollRect's content here.
            map.map_ScrollView = Add<ScrollRect>(t, "map_ScrollView");
            map.stage_Content = Node(map.map_ScrollView.transform, "stage_Content").transform;
            // The map's walking actor is an Animator on the stage content, with an Image on the
            // same object.
            map.mapActorAnim = Add<Animator>(map.stage_Content, "mapActor");
            map.mapActorAnim.gameObject.AddComponent<Image>();
            // mapActor is the same GameObject whose Animator is stored in mapActorAnim.
            map.mapActor = map.mapActorAnim.gameObject;
            // The stage button prefab is built by the registry from this lambda: an image button
            // with a TMP "Text" and a child "Image" that sizes itself with a ContentSizeFitter.
            map.prefab_Stage = Asset("Stage", () =>
            {
                GameObject stage = Node(null, "Stage");
                stage.AddComponent<Image>();
                stage.AddComponent<Button>();
                Tmp(stage.transform, "Text");
                Add<Image>(stage.transform, "Image").gameObject.AddComponent<ContentSizeFitter>();
                return stage;
            });
            // The quick list has its own container and prefab, separate from the stage buttons on
            // the map.
            map.panel_QuicklyStage = Node(t, "panel_QuicklyStage");
            map.quicklyStage_Container = Node(map.panel_QuicklyStage.transform, "quicklyStage_Container").transform;
            // A quick entry is an image button with a legacy "txt_Name" and a "Text" inside
            // "panel_Prompt".
            map.prefab_QuicklyStage = Asset("QuicklyStage", () =>
            {
                GameObject quick = Node(null, "QuicklyStage");
                quick.AddComponent<Image>();
                quick.AddComponent<Button>();
                Add<Text>(quick.transform, "txt_Name");
                Add<Text>(Node(quick.transform, "panel_Prompt").transform, "Text");
                return quick;
            });
            // The level selector starts closed and holds the level list and its warning.
            map.panel_LevelSelector = Node(t, "panel_LevelSelector", false).transform;
            map.levelListContent = Node(map.panel_LevelSelector, "levelListContent").GetComponent<RectTransform>();
            // The warning object starts inactive, with its text kept in txt_Warning.
            map.obj_Warning = Node(map.panel_LevelSelector, "obj_Warning", false);
            map.txt_Warning = Add<Text>(map.obj_Warning.transform, "txt_Warning");
            // One entry per garrison slot of a stage; LevelInfo reads its slot from the "(n)" of its name.
            for (int i = 1; i <= 12; i++)
            {
                // Each entry is a LevelInfo with an Image, laid out under levelListContent.
                LevelInfo level = Add<LevelInfo>(map.levelListContent, "Level (" + i + ")");
                level.gameObject.AddComponent<Image>();
                // score is a plain node; the stars go under it.
                level.score = Node(level.transform, "score").transform;
                // The star count comes from the new component's maxStar as it stands right after
                // AddComponent. If maxStar is 0, no stars are made.
                for (int star = 0; star < level.maxStar; star++)
                    Add<Image>(level.score, "star" + star, false);
            }
            // CloseLevelSelector is a MapUI handler, not a LevelInfo one.
            Btn(map.panel_LevelSelector, "btn_Close").onClick.AddPersistentListener(map, "CloseLevelSelector");

            // The preparation panel starts closed under the map and turns its own actor model.
            LevelPrepare prepare = Add<LevelPrepare>(t, "panel_LevelPrepare", false);
            prepare.actorPos = Node(prepare.transform, "actorPos").transform;
            // As on the actor panel, the rotate control's target is the panel's actorPos.
            prepare.rotateObjByUI = Add<RotateObjectBYUI>(prepare.transform, "rotateObjByUI");
            prepare.rotateObjByUI.target = prepare.actorPos;
            // The same AttributeLabel prefab as the tooltip, obtained through Asset again.
            prepare.prefAttributeLabel = AttributeLabelPrefab();
            // The warning is an inactive node with a "Text" child; only the node is stored.
            prepare.obj_Warning = Node(prepare.transform, "obj_Warning", false);
            Add<Text>(prepare.obj_Warning.transform, "Text");
            // sprite_Book loads "host/menu/sprite_Book_0" and "_1", for the book image's two
            // states.
            prepare.sprite_Book = Sprites("sprite_Book", 2);
            prepare.img_Book = Add<Image>(prepare.transform, "img_Book");
            // The book image gets a Button that shows the actor's info.
            prepare.img_Book.gameObject.AddComponent<Button>().onClick.AddPersistentListener(prepare, "DisplayActorInfo");
            prepare.btn_Go = Btn(prepare.transform, "btn_Go");
            // Go calls MapUI.ToBattle, not a LevelPrepare handler.
            prepare.btn_Go.onClick.AddPersistentListener(map, "ToBattle");
            // Closing the preparation panel also goes through MapUI.
            Btn(prepare.transform, "btn_Close").onClick.AddPersistentListener(map, "CloseBattlePrepare");
            // The map keeps the preparation component as panel_LevelPrepare.
            map.panel_LevelPrepare = prepare;

            // The map's own close button is added last, under the map panel.
            Btn(t, "btn_Close").onClick.AddPersistentListener(map, "ClosePanel");
            return map;
        }

        /// <summary>The PVP panel and the ranked competition over it.</summary>
        static PVPUI PVPPanel(Transform parent)
        {
            // The PVP panel starts closed and opens through the town's btn_PVP.
            PVPUI pvp = Add<PVPUI>(parent, "panel_PVP", false);
            Transform t = pvp.transform;
            // The tradition button opens the ranked competition panel built below.
            Btn(t, "btn_Tradition").onClick.AddPersistentListener(pvp, "OpenTradition");
            Btn(t, "btn_Close").onClick.AddPersistentListener(pvp, "ClosePanel");

            // The competition panel is a child of the PVP panel and starts closed.
            TraditionalUI tradition = Add<TraditionalUI>(t, "panel_Tradition", false);
            Transform tr = tradition.transform;
            // Two sprites for each of the register and fight boards.
            tradition.sprite_RegisterInfo = Sprites("sprite_RegisterInfo", 2);
            tradition.sprite_FightInfo = Sprites("sprite_FightInfo", 2);
            tradition.panel_Register = Node(tr, "panel_Register", false);
            // Two register boards, registerInfo0 and registerInfo1, each built from its own
            // children.
            tradition.registerInfo = new TraditionalUI.RegisterButtonClass[2];
            for (int i = 0; i < 2; i++)
            {
                Transform board = Node(tradition.panel_Register.transform, "registerInfo" + i).transform;
                // The initializer creates the children in the order listed. The board's own Image
                // goes on the board node.
                tradition.registerInfo[i] = new TraditionalUI.RegisterButtonClass
                {
                    img_Board = board.gameObject.AddComponent<Image>(),
                    txt_Title = Tmp(board, "txt_Title"),
                    btn_Rule = Btn(board, "btn_Rule"),
                    txt_BasicCondition = Add<Text>(board, "txt_BasicCondition"),
                    txt_Price = Add<Text>(board, "txt_Price"),
                    txt_RemainTime = Tmp(board, "txt_RemainTime"),
                    btn_Main = Btn(board, "btn_Main"),
                };
            }
            // The fight panel holds one main button; all of the challenge info is laid out inside
            // it.
            tradition.panel_Fight = Node(tr, "panel_Fight", false);
            Button main = Btn(tradition.panel_Fight.transform, "btn_Main");
            // The challenge info hangs under the main button, so a tap anywhere on it hits that
            // button.
            tradition.fightInfo = new TraditionalUI.ChallengeButtonClass
            {
                btn_Main = main,
                img_Board = Add<Image>(main.transform, "img_Board"),
                img_Paper = Node(main.transform, "img_Paper").GetComponent<RectTransform>(),
                txt_Rank = Add<Text>(main.transform, "txt_Rank"),
                txt_CostEnergy = Add<Text>(main.transform, "txt_CostEnergy"),
                txt_Progress = Tmp(main.transform, "txt_Progress"),
                btn_Rule = Btn(main.transform, "btn_Rule"),
            };
            // The progress text resizes to its content.
            tradition.fightInfo.txt_Progress.gameObject.AddComponent<ContentSizeFitter>();
            // The ranking panel is built inside the competition panel.
            tradition.panel_RankingUI = TraditionalRankingPanel(tr);
            // This listener calls SetActive(true) on the ranking panel's GameObject, so no handler
            // on TraditionalUI is involved.
            Btn(tr, "btn_Ranking").onClick.AddPersistentListener(tradition.panel_RankingUI.gameObject, "SetActive", true);
            // The dialog is a child of the competition panel, closed by its own Close.
            tradition.panel_Dialog = Add<TraditionalDialogueUI>(tr, "panel_Dialog", false);
            Btn(tradition.panel_Dialog.transform, "btn_Close").onClick.AddPersistentListener(tradition.panel_Dialog, "Close");
            // The rule panel holds two size fitters: the rule text and the rank-up rewards.
            tradition.panel_RankRule = Node(tr, "panel_RankRule", false);
            tradition.sizeFitter_RankRule = Add<ContentSizeFitter>(tradition.panel_RankRule.transform, "sizeFitter_RankRule");
            tradition.sizeFitter_RankUpReward = Add<ContentSizeFitter>(tradition.panel_RankRule.transform, "sizeFitter_RankUpReward");
            // panel_RankUpReward is the same transform as sizeFitter_RankUpReward, so reward rows
            // added there are sized by that fitter.
            tradition.panel_RankUpReward = tradition.sizeFitter_RankUpReward.transform;
            // A reward row holds an item image, a legacy name and a legacy value.
            tradition.prefab_RewardDetails = Asset("RewardDetails", () =>
            {
                GameObject row = Node(null, "RewardDetails");
                Add<Image>(row.transform, "img_Item");
                Add<Text>(row.transform, "txt_Name");
                Add<Text>(row.transform, "txt_Value");
                return row;
            });
            // The handler name is spelled as written here; a persistent listener by name only
            // finds a method with this exact name.
            Btn(tradition.panel_RankRule.transform, "btn_Close").onClick.AddPersistentListener(tradition, "CloseRuleUpRule");
            // The competition panel's own close button.
            Btn(tr, "btn_Close").onClick.AddPersistentListener(tradition, "Close");
            // PVPUI keeps the competition panel as panel_Tradition.
            pvp.panel_Tradition = tradition;
            return pvp;
        }

        static TraditionalRankingUI TraditionalRankingPanel(Transform parent)
        {
            // The ranking panel starts closed and opens through btn_Ranking.
            TraditionalRankingUI ranking = Add<TraditionalRankingUI>(parent, "panel_RankingUI", false);
            Transform t = ranking.transform;
            // The rank tabs are laid out in panel_RankContainer.
            ranking.panel_RankContainer = Node(t, "panel_RankContainer").transform;
            // A rank tab is an image holding a button with a TMP label.
            ranking.prefab_RankTab = Asset("RankLevelTab", () =>
            {
                GameObject tab = Node(null, "RankLevelTab");
                tab.AddComponent<Image>();
                Btn(tab.transform, "Button", true);
                return tab;
            });
            // The type tabs' container is stored as a RectTransform.
            ranking.panel_TypeTab = Node(t, "panel_TypeTab").GetComponent<RectTransform>();
            // Three type tabs. Casting i to RankingType names each one after the enum member for
            // 0, 1 or 2; an undefined value would give the number instead.
            ranking.btn_TypeTab = new Button[3];
            for (int i = 0; i < 3; i++)
            {
                ranking.btn_TypeTab[i] = Btn(ranking.panel_TypeTab, "btn_" + (TraditionalRankingUI.RankingType)i, true);
                // ChangeTab receives the same index the button was named from.
                ranking.btn_TypeTab[i].onClick.AddPersistentListener(ranking, "ChangeTab", i);
            }
            // The row container holds the ellipsis mark.
            ranking.panel_Container = Node(t, "panel_Container").transform;
            ranking.img_Ellipsis = Node(ranking.panel_Container, "img_Ellipsis").transform;
            // The row prefab is fetched once, then reused for the player's own board.
            ranking.prefab_TraditionalRanking = TraditionalRankingRow();
            // The player's own board is a copy of the row prefab placed on the panel, outside the
            // scrolled rows, and renamed.
            ranking.panel_MyBoard = UnityEngine.Object.Instantiate(ranking.prefab_TraditionalRanking, t, false).GetComponent<TraditionalRankingObject>();
            ranking.panel_MyBoard.name = "panel_MyBoard";
            // An information line and a help button complete the ranking panel.
            ranking.txt_Information = Tmp(t, "txt_Information");
            Btn(t, "btn_Help").onClick.AddPersistentListener(ranking, "OpenFieldExplanation");
            return ranking;
        }

        /// <summary>
        /// A ranking row is a bare TraditionalRankingObject. Its TMP_Text fields, if any, are
        /// filled by Finish when the registry builds it.
        /// </summary>
        static GameObject TraditionalRankingRow() => Asset("TraditionalRanking", () =>
        {
            // The row is created as a root object with no parent.
            TraditionalRankingObject row = Add<TraditionalRankingObject>(null, "TraditionalRanking");
            return row.gameObject;
        });

        /// <summary>The mail box: the four tabs, the mail rows (pool "Mail"), the detail and the customer mail.</summary>
        static MailBoxUI MailPanel(Transform parent)
        {
            // The mail box starts closed; the town's btn_Mail opens it.
            MailBoxUI box = Add<MailBoxUI>(parent, "panelMailBox", false);
            Transform t = box.transform;
            // Tabs are created in the tab container, one per MailType.
            box.tabContainer = Node(t, "tabContainer").transform;
            // One tab per MailType, named "tab_<name>", each passing its int to ChangeTab.
            foreach (MailBoxUI.MailType type in Enum.GetValues(typeof(MailBoxUI.MailType)))
                Btn(box.tabContainer, "tab_" + type).onClick.AddPersistentListener(box, "ChangeTab", (int)type);
            // Mail rows spawn into this content node.
            box.content = Node(t, "content").transform;
            // The row prefab is built by the registry, from MailRow.
            box.mailPrefab = MailRow();
            // The mail opened at run time.
            box.openMail = Prefabs.None<MailObject>();
            // The field holds the GameObject, so the listener is attached through GetComponent.
            box.btn_AllProcess = Btn(t, "btn_AllProcess").gameObject;
            box.btn_AllProcess.GetComponent<Button>().onClick.AddPersistentListener(box, "MailAllProcessing");
            // Two tab sprites and two board sprites, each pair loaded by index.
            box.img_Tab = Sprites("img_Tab", 2);
            box.sprite_MailBoard = Sprites("sprite_MailBoard", 2);
            Btn(t, "btn_CustomerMail").onClick.AddPersistentListener(box, "OpenCustomerMail");
            // Both sub-panels start inactive under the mail box.
            box.panel_CustomerMail = CustomerMailPanel(t);
            box.panel_Detail = MailDetailPanel(t);
            // ClosePanel is a MailBoxUI handler.
            Btn(t, "btn_Close").onClick.AddPersistentListener(box, "ClosePanel");
            return box;
        }

        /// <summary>A mail row: the board image, the new badge, the item icon with its amount bar, the title and text, the time left,
        /// and the receive (or revenge) and delete buttons.</summary>
        static GameObject MailRow() => Asset("MailObject", () =>
        {
            // The row is a root object, with its board Image on itself.
            MailObject row = Add<MailObject>(null, "MailObject");
            row.gameObject.AddComponent<Image>();
            Transform t = row.transform;
            // The new-mail badge is stored as a GameObject, not an Image.
            row.obj_NewMail = Add<Image>(t, "obj_NewMail").gameObject;
            row.img_Item = Add<Image>(t, "img_Item");
            // The amount bar sits inside the item icon, and the amount text inside the bar.
            row.obj_AmountBar = Add<Image>(row.img_Item.transform, "obj_AmountBar").gameObject;
            row.txt_Amount = Add<Text>(row.obj_AmountBar.transform, "txt_Amount");
            // Title and text share one content node.
            row.obj_Content = Node(t, "obj_Content");
            row.txt_Title = Add<Text>(row.obj_Content.transform, "txt_Title");
            row.txt_Content = Add<Text>(row.obj_Content.transform, "txt_Content");
            row.txt_RemainingTime = Add<Text>(t, "txt_RemainingTime");
            // The receive button calls the row's GetItem.
            row.btn_Receive = Btn(t, "btn_Receive");
            row.btn_Receive.onClick.AddPersistentListener(row, "GetItem");
            // The label is found by the name "Text" that Btn gives. Btn is called with tmp false,
            // so the child has a legacy Text. A TMP label would make GetComponent<Text> return
            // null.
            row.txt_Receive = row.btn_Receive.transform.Find("Text").GetComponent<Text>();
            // The delete button calls the row's DeleteMail.
            row.btn_Delete = Btn(t, "btn_Delete");
            row.btn_Delete.onClick.AddPersistentListener(row, "DeleteMail");
            return row.gameObject;
        });

        /// <summary>One mail opened: title, text, the item with its amount, the time left, receive (or delete) and close.</summary>
        static MailDetail MailDetailPanel(Transform parent)
        {
            // The detail panel is inactive, a child of the mail box.
            MailDetail detail = Add<MailDetail>(parent, "panel_Detail", false);
            Transform t = detail.transform;
            detail.txt_Title = Add<Text>(t, "txt_Title");
            // The content text lives inside a scroll view, so long mail scrolls.
            detail.txt_Content = Add<Text>(Add<ScrollRect>(t, "scroll_Content").transform, "txt_Content");
            // The item group holds the icon and a TMP amount.
            detail.obj_Item = Node(t, "obj_Item");
            detail.img_Item = Add<Image>(detail.obj_Item.transform, "img_Item");
            detail.txt_Amount = Tmp(detail.obj_Item.transform, "txt_Amount");
            // The remaining-time bar is a vertical layout holding its text.
            detail.obj_RemainingBar = Add<VerticalLayoutGroup>(t, "obj_RemainingBar").gameObject;
            detail.txt_Remaining = Add<Text>(detail.obj_RemainingBar.transform, "txt_Remaining");
            // The detail's receive button calls MailDetail.GetItem.
            Button receive = Btn(t, "btn_Receive");
            receive.onClick.AddPersistentListener(detail, "GetItem");
            // As in the row, the label comes from Btn's legacy "Text" child.
            detail.txt_Receive = receive.transform.Find("Text").GetComponent<Text>();
            Btn(t, "btn_Close").onClick.AddPersistentListener(detail, "Close");
            return detail;
        }

        /// <summary>The contact-developer form: one toggle per theme, the message, send and close.</summary>
        static CustomerMailUI CustomerMailPanel(Transform parent)
        {
            // The form starts inactive under the mail box and opens through btn_CustomerMail.
            CustomerMailUI form = Add<CustomerMailUI>(parent, "panel_CustomerMail", false);
            Transform t = form.transform;
            form.themeContainer = Node(t, "themeContainer").transform;
            // A ToggleGroup on the container.
            ToggleGroup themes = form.themeContainer.gameObject.AddComponent<ToggleGroup>();
            // Three toggles, theme0 to theme2, all in the same group, so turning one on turns the
            // others off.
            for (int i = 0; i < 3; i++) Add<Toggle>(form.themeContainer, "theme" + i).group = themes;
            // The message field is an InputField, despite its txt_ name.
            form.txt_Content = Add<InputField>(t, "txt_Content");
            // Confirm and Close are the form's own handlers.
            Btn(t, "btn_Confirm").onClick.AddPersistentListener(form, "Confirm");
            Btn(t, "btn_Close").onClick.AddPersistentListener(form, "Close");
            return form;
        }

        /// <summary>The social panel: the friends (FriendUI, pool "Friend"), the guild and the ranking board (pool "RankingLabel").</summary>
        static SocialUI SocialPanel(Transform parent, out FriendUI friendUI)
        {
            // The social panel starts closed and opens through the town's btn_Social.
            SocialUI social = Add<SocialUI>(parent, "panel_Social", false);
            Transform t = social.transform;
            // The tab pages live under obj_Bg: the friends, the guild and the ranking board.
            social.obj_Bg = Node(t, "obj_Bg");
            // Three position sprites.
            social.sprite_Pos = Sprites("sprite_Pos", 3);
            // Each tab is paired with its SocialTab value. The int of that value is what ShowPanel
            // receives.
            var tabs = new[] { ("btn_Friend", SocialUI.SocialTab.buddy), ("btn_Guild", SocialUI.SocialTab.guild), ("btn_Rank", SocialUI.SocialTab.rank) };
            Image[] tabImages = tabs.Select(tab =>
            {
                // Each tab button shows its page through ShowPanel.
                Button b = Btn(t, tab.Item1);
                b.onClick.AddPersistentListener(social, "ShowPanel", (int)tab.Item2);
                return b.GetComponent<Image>();
            }).ToArray();
            // The fields hold the tabs' Images, not their Buttons. Select's array order gives
            // Friend, Guild, Rank.
            social.btn_Friend = tabImages[0];
            social.btn_Guild = tabImages[1];
            social.btn_Rank = tabImages[2];

            // FriendPanel creates the friend page inside obj_Bg and returns it, also through the
            // out parameter, to MenuUI.
            friendUI = FriendPanel(social.obj_Bg.transform);
            // Opening the social panel from the town, or its friend tab, shows the friend list.
            social.btn_Friend.GetComponent<Button>().onClick.AddPersistentListener(friendUI, "ChangeTab", (int)FriendUI.FriendTab.Friend);
            // The path only resolves because TownPanel already built the town under the same
            // parent. Without it, Find returns null and the call throws.
            parent.Find("panel_Town/panel_UnderButtons/btn_Social").GetComponent<Button>().onClick.AddPersistentListener(friendUI, "ChangeTab", (int)FriendUI.FriendTab.Friend);
            // The social panel keeps the friend page as a GameObject.
            social.panel_Friend = friendUI.gameObject;
            // The guild page is an empty inactive node.
            social.panel_Guild = Node(social.obj_Bg.transform, "panel_Guild", false);
            // The ranking board is the third page, built inactive under obj_Bg.
            social.panel_Rank = RankingBoardPanel(social.obj_Bg.transform);
            // The social panel's close button calls ClosePanel.
            Btn(t, "btn_Close").onClick.AddPersistentListener(social, "ClosePanel");
            return social;
        }

        /// <summary>
        /// The friends: the tabs (FriendUI.Start wires them), the player's own board and the PvF board with its refresh and
        /// reward-times actions, the search bar, the scrolled list of rows (pool "Friend"), the share and request buttons with
        /// the request marker, the sliding request board, and the pay-to-refresh and buy-reward-times windows (closed).
        /// </summary>
        static FriendUI FriendPanel(Transform parent)
        {
            // The friend page starts inactive inside the social background.
            FriendUI friend = Add<FriendUI>(parent, "panel_Friend", false);
            Transform t = friend.transform;
            // One tab button per FriendUI.FriendTab after None, in the enum's order, each with its "Text" label.
            friend.panel_TabContainer = Node(t, "panel_TabContainer").transform;
            foreach (FriendUI.FriendTab tab in Enum.GetValues(typeof(FriendUI.FriendTab)))
                if (tab != FriendUI.FriendTab.None)
                    Btn(friend.panel_TabContainer, "tab_" + tab);
            // Two tab sprites.
            friend.sprite_Tab = Sprites("sprite_Tab", 2);
            // The friend row prefab is built by the registry, from FriendRow.
            friend.prefab_Friend = FriendRow();

            // The PvF board holds the friend-info node.
            friend.panel_PVFBoard = Node(t, "panel_PVFBoard");
            friend.panel_PVF_FriendInfo = Node(friend.panel_PVFBoard.transform, "panel_PVF_FriendInfo");
            // The rule panel starts closed; ShowPVFRule opens it.
            friend.panel_PVFRule = Node(t, "panel_PVFRule", false);
            // Close calls SetActive(false) on the rule panel's own GameObject, with no FriendUI
            // handler.
            Btn(friend.panel_PVFRule.transform, "btn_Close").onClick.AddPersistentListener(friend.panel_PVFRule, "SetActive", false);

            // The actions under the friend list: share the friend code, and open the requests (with the marker of waiting ones).
            friend.panel_FriendAction = Node(t, "panel_FriendAction");
            // Share calls FriendUI.ShareFriendFC.
            Btn(friend.panel_FriendAction.transform, "btn_Share").onClick.AddPersistentListener(friend, "ShareFriendFC");
            // The request button opens the request board.
            Button request = Btn(friend.panel_FriendAction.transform, "btn_Request");
            request.onClick.AddPersistentListener(friend, "ShowFriendRequest");
            // The marker is an inactive child of the request button, holding an Image.
            friend.img_HasRequest = Node(request.transform, "img_HasRequest", false);
            friend.img_HasRequest.AddComponent<Image>();

            // The global board's actions: the free or paid refresh, the rule, and buying reward times.
            friend.panel_PVFAction = Node(t, "panel_PVFAction");
            // action is the transform every global-board action hangs from.
            Transform action = friend.panel_PVFAction.transform;
            friend.panel_PVF_Refresh = Node(action, "panel_PVF_Refresh");
            // The board is a plain object, not a component. It is created here and shared between
            // the local variable and friend.pvf_ActionBoard, so the fields set through board land
            // on FriendUI.
            FriendUI.PVF_ActionBoard board = friend.pvf_ActionBoard = new FriendUI.PVF_ActionBoard();
            // The free refresh panel is open at start, and the paid one is closed. Both refresh
            // buttons call the same GlobalRefresh.
            board.panel_FreeRefresh = Node(friend.panel_PVF_Refresh.transform, "panel_FreeRefresh");
            board.btn_FreeRefresh = Btn(board.panel_FreeRefresh.transform, "btn_FreeRefresh");
            board.btn_FreeRefresh.onClick.AddPersistentListener(friend, "GlobalRefresh");
            board.txt_FreeCount = Tmp(board.panel_FreeRefresh.transform, "txt_FreeCount");
            board.img_FreeColddown = Add<Image>(board.panel_FreeRefresh.transform, "img_FreeColddown", false);
            // The paid refresh panel is inactive and holds the price, currency, cooldown and
            // sold-out shield.
            board.panel_PayRefresh = Node(friend.panel_PVF_Refresh.transform, "panel_PayRefresh", false);
            board.btn_PayRefresh = Btn(board.panel_PayRefresh.transform, "btn_PayRefresh");
            board.btn_PayRefresh.onClick.AddPersistentListener(friend, "GlobalRefresh");
            board.txt_Price = Add<Text>(board.btn_PayRefresh.transform, "txt_Price");
            board.img_Currency = Add<Image>(board.btn_PayRefresh.transform, "img_Currency");
            board.img_PayColddown = Add<Image>(board.panel_PayRefresh.transform, "img_PayColddown", false);
            board.panel_SoldShield = Node(board.panel_PayRefresh.transform, "panel_SoldShield", false);
            // The rule button opens the rule panel built above.
            Btn(action, "btn_Rule").onClick.AddPersistentListener(friend, "ShowPVFRule");
            friend.txt_PVFClearTime = Add<Text>(action, "txt_PVFClearTime");
            // Both fields hold the same Text, so the board's cooldown text and the page's clear
            // time are one object.
            board.txt_ClearColddown = friend.txt_PVFClearTime;
            // The buy node starts inactive under the action panel.
            board.panel_Buy = Node(action, "panel_Buy", false);

            // The refresh purchase window starts closed, with its own buy and close buttons.
            friend.globalPvFRefresh = Add<GlobalPVFRefresh>(t, "panel_GlobalPVFRefresh", false);
            Btn(friend.globalPvFRefresh.transform, "btn_Buy").onClick.AddPersistentListener(friend.globalPvFRefresh, "BuyRefresh");
            Btn(friend.globalPvFRefresh.transform, "btn_Close").onClick.AddPersistentListener(friend.globalPvFRefresh, "Close");
            friend.globalPvFBuyTimes = Add<GlobalBuyRewardTimesUI>(t, "panel_GlobalBuyRewardTimes", false);
            Btn(friend.globalPvFBuyTimes.transform, "btn_Buy").onClick.AddPersistentListener(friend.globalPvFBuyTimes, "OnClickBuy");
            Btn(friend.globalPvFBuyTimes.transform, "btn_Close").onClick.AddPersistentListener(friend.globalPvFBuyTimes, "Close");
            // Its loading shield starts inactive.
            friend.globalPvFBuyTimes.panel_Loading = Node(friend.globalPvFBuyTimes.transform, "panel_Loading", false);
            // panel_BuyRewardTimes is a button stored as a GameObject.
            board.panel_BuyRewardTimes = Btn(action, "panel_BuyRewardTimes").gameObject;
            // The tap calls SetActive(true) on the window directly.
            board.panel_BuyRewardTimes.GetComponent<Button>().onClick.AddPersistentListener(friend.globalPvFBuyTimes.gameObject, "SetActive", true);

            // The search bar: a code or a name, and the random recommendations.
            friend.panel_SearchBar = Node(t, "panel_SearchBar", false);
            friend.ipt_Search = Add<InputField>(friend.panel_SearchBar.transform, "ipt_Search");
            // Search and Recommend are FriendUI handlers; the typed text is held in ipt_Search.
            Btn(friend.panel_SearchBar.transform, "btn_Search").onClick.AddPersistentListener(friend, "Search");
            Btn(friend.panel_SearchBar.transform, "btn_Recommend").onClick.AddPersistentListener(friend, "Recommend");

            // The list scrolls: the rows' container is the content of the scroll view, under its viewport.
            ScrollRect list = Add<ScrollRect>(t, "panel_Friend");
            // Only vertical scrolling is on.
            list.horizontal = false;
            friend.panel_Friend = list.gameObject;
            // The container sits two levels down: scroll view, then Viewport, then container.
            friend.Obj_FriendContainer = Node(Node(list.transform, "Viewport").transform, "Obj_FriendContainer").transform;
            friend.Obj_FriendContainer.gameObject.AddComponent<VerticalLayoutGroup>();
            // The cast needs a RectTransform, which the layout group added on the line before
            // brings with it.
            list.content = (RectTransform)friend.Obj_FriendContainer;

            // The requests slide up over the list; a tap on the background closes them.
            friend.panel_Request = Node(t, "panel_Request", false);
            // The background button covers the request panel and closes it on tap.
            friend.btn_RequestBg = Btn(friend.panel_Request.transform, "btn_RequestBg");
            friend.btn_RequestBg.onClick.AddPersistentListener(friend, "CloseFirendRequest");
            // The request board holds the title and the container for request rows.
            friend.panel_RequestBoard = Node(friend.panel_Request.transform, "panel_RequestBoard");
            friend.txt_RequestTitle = Add<Text>(friend.panel_RequestBoard.transform, "txt_RequestTitle");
            friend.obj_RequestContainer = Node(friend.panel_RequestBoard.transform, "obj_RequestContainer").transform;
            return friend;
        }

        /// <summary>A row of the friend list: the banner (a tap shows the player's info), the rank and position, name, level and
        /// wins, the PvF record and score, and the add, delete, chat, fight and empty buttons.</summary>
        static GameObject FriendRow() => Asset("FriendObject", () =>
        {
            // The row itself takes taps, through its own Button, to show the player's info.
            FriendObject row = Add<FriendObject>(null, "FriendObject");
            row.gameObject.AddComponent<Image>();
            row.gameObject.AddComponent<Button>().onClick.AddPersistentListener(row, "ShowFriendInfo");
            Transform t = row.transform;
            // Each action is stored as a GameObject, and its Button is fetched back for the
            // listener.
            row.addFriend = Btn(t, "btn_Add").gameObject;
            row.addFriend.GetComponent<Button>().onClick.AddPersistentListener(row, "AddFriend");
            // Delete calls AskDeleteFriend.
            row.deleteFriend = Btn(t, "btn_Delete").gameObject;
            row.deleteFriend.GetComponent<Button>().onClick.AddPersistentListener(row, "AskDeleteFriend");
            // The chat button is stored without a persistent listener here.
            row.chat = Btn(t, "btn_Chat").gameObject;
            row.fight = Btn(t, "btn_Fight").gameObject;
            // The fight button calls FriendFight.
            row.fight.GetComponent<Button>().onClick.AddPersistentListener(row, "FriendFight");
            // The empty button is stored as a GameObject too.
            row.btn_Empty = Btn(t, "btn_Empty").gameObject;
            return row.gameObject;
        });

        static RankingBoardUI RankingBoardPanel(Transform parent)
        {
            // The ranking board starts closed inside the social background.
            RankingBoardUI board = Add<RankingBoardUI>(parent, "panel_Rank", false);
            Transform t = board.transform;
            // Two tab sprites.
            board.sprite_Tab = Sprites("sprite_Tab", 2);
            board.tabContainer = Node(t, "tabContainer").transform;
            // One tab per BoardTab, named "tab_<name>", each passing its int to ChangeTab.
            foreach (RankingBoardUI.BoardTab tab in Enum.GetValues(typeof(RankingBoardUI.BoardTab)))
                Btn(board.tabContainer, "tab_" + tab).onClick.AddPersistentListener(board, "ChangeTab", (int)tab);
            // The rows' container is a child of the scroll view.
            board.scrollRanking = Add<ScrollRect>(t, "scrollRanking");
            board.rankingContainer = Node(board.scrollRanking.transform, "rankingContainer").transform;
            // The rows' container grows with its rows and is the content the list scrolls. It hangs from the view's top (its anchors
            // and pivot at its top; the view's pivot too, as the stand-in measures a position from the parent's pivot), so its
            // position 0 is the list at its top.
            var content = (RectTransform)board.rankingContainer;
            // anchorMin (0,1) and anchorMax (1,1) stretch the container across the top edge; its
            // width follows the view.
            content.anchorMin = new Vector2(0, 1);
            content.anchorMax = Vector2.one;
            content.pivot = new Vector2(0.5f, 1);
            ((RectTransform)board.scrollRanking.transform).pivot = new Vector2(0.5f, 1);
            // The layout stacks the rows, and the fitter below makes the container as tall as
            // their preferred height.
            board.rankingContainer.gameObject.AddComponent<VerticalLayoutGroup>();
            // With PreferredSize, the container's height grows as rows are added, so the scroll
            // range follows the row count.
            board.rankingContainer.gameObject.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            // The same RectTransform that was anchored above becomes the ScrollRect's content.
            board.scrollRanking.content = content;
            // A ranking row is a bare RankingObject; Finish fills its empty TMP fields.
            board.prefab_Ranking = Asset("RankingObject", () => Add<RankingObject>(null, "RankingObject").gameObject);
            // Back2Top is a RankingBoardUI handler.
            Btn(t, "btn_Back2Top").onClick.AddPersistentListener(board, "Back2Top");
            return board;
        }

        /// <summary>The settings: one "btn_" + ButtonType switch or button per ButtonType in panel_Container.</summary>
        static PersonalSetting SettingPanel(Transform parent)
        {
            // The settings start closed; the town's btn_Setting opens them.
            PersonalSetting setting = Add<PersonalSetting>(parent, "panel_Setting", false);
            Transform t = setting.transform;
            setting.panel_Container = Node(t, "panel_Container").transform;
            // The setting buttons get no persistent listeners here.
            foreach (ButtonType type in Enum.GetValues(typeof(ButtonType)))
                Btn(setting.panel_Container, "btn_" + type);
            // Two sprites, for a switch's two states.
            setting.img_OpenClose = Sprites("img_OpenClose", 2);
            // The rename window starts closed, holding its input field and its confirm and close
            // buttons.
            setting.panel_Rename = Node(t, "panel_Rename", false);
            setting.ipt_NewName = Add<InputField>(setting.panel_Rename.transform, "ipt_NewName");
            Btn(setting.panel_Rename.transform, "btn_Confirm").onClick.AddPersistentListener(setting, "Rename");
            Btn(setting.panel_Rename.transform, "btn_Close").onClick.AddPersistentListener(setting, "CloseRenamePanel");
            // The credits are built inactive, under the settings.
            setting.panel_Credit = CreditRoll(t).gameObject;
            // The language panel starts closed, under the settings.
            LanguageUI language = Add<LanguageUI>(t, "panel_Language", false);
            // A language reel is a root button with a legacy "Text" label, made into a prefab.
            language.prefab_Reel = Asset("LanguageReel", () =>
            {
                Button reel = Btn(null, "LanguageReel");
                return reel.gameObject;
            });
            language.sprite_Reel = Sprites("sprite_Reel", 2);
            // The box, which is open at start, holds its close button. The check panel, which is
            // inactive, holds confirm and close.
            language.panel_Box = Node(language.transform, "panel_Box");
            Btn(language.panel_Box.transform, "btn_Close").onClick.AddPersistentListener(language, "Close");
            language.panel_Check = Node(language.transform, "panel_Check", false);
            Btn(language.panel_Check.transform, "btn_Confirm").onClick.AddPersistentListener(language, "Confirm");
            Btn(language.panel_Check.transform, "btn_Close").onClick.AddPersistentListener(language, "Close");
            // The settings keep the language panel's GameObject.
            setting.panel_Language = language.gameObject;
            // The settings' own close button calls ClosePanel.
            Btn(t, "btn_Close").onClick.AddPersistentListener(setting, "ClosePanel");
            return setting;
        }

        /// <summary>The credits: the credit image and two sponsor logos rolling up from below the bottom mark to above the top one.</summary>
        static Credit CreditRoll(Transform parent)
        {
            // The credits start inactive under the settings.
            Credit credit = Add<Credit>(parent, "panel_Credit", false);
            Transform t = credit.transform;
            // The top mark sits 640 above the panel's origin and the bottom mark 640 below, 1280
            // apart.
            credit.pos_Top = Node(t, "pos_Top").GetComponent<RectTransform>();
            credit.pos_Top.localPosition = new Vector3(0, 640);
            credit.pos_Bottom = Node(t, "pos_Bottom").GetComponent<RectTransform>();
            credit.pos_Bottom.localPosition = new Vector3(0, -640);
            // The credit image is sized 720 wide by 1600 tall.
            credit.img_Credit = Add<Image>(t, "img_Credit");
            credit.img_Credit.rectTransform.sizeDelta = new Vector2(720, 1600);
            // Each loaded sprite gets its own Image, named img_Sponsor_0 and img_Sponsor_1. A
            // missing sprite still gets an Image, with a null sprite.
            credit.img_Sponsor = Sprites("img_Sponsor", 2).Select((sprite, i) =>
            {
                Image logo = Add<Image>(t, "img_Sponsor_" + i);
                logo.sprite = sprite;
                return logo;
            }).ToArray();
            // Speed is non-public, so it is set by reflection to 300. If the field is renamed,
            // GetField returns null and SetValue throws during the build.
            typeof(Credit).GetField("Speed", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(credit, 300f);
            return credit;
        }

        /// <summary>The daily missions and achievements, rows from pool "Mission".</summary>
        static MissionUI MissionPanel(Transform parent)
        {
            // The mission panel starts closed; btn_DailyMission opens it.
            MissionUI mission = Add<MissionUI>(parent, "panel_Mission", false);
            Transform t = mission.transform;
            mission.img_Tab = new Image[2];
            foreach (MissionUI.MissionTab tab in Enum.GetValues(typeof(MissionUI.MissionTab)))
            {
                // Each tab is named "tab_<name>" and passes its int to ChangeTab.
                Button b = Btn(t, "tab_" + tab);
                b.onClick.AddPersistentListener(mission, "ChangeTab", (int)tab);
                mission.img_Tab[(int)tab] = b.GetComponent<Image>();
            }
            // Mission rows from the "Mission" pool go into this container.
            mission.panel_Container = Node(t, "panel_Container").transform;
            // An achievement row holds its progress panel, a progress marker inside it, and a
            // receive button calling RequestReward.
            mission.prefab_Achievement = Asset("AchievementObject", () =>
            {
                AchievementObject row = Add<AchievementObject>(null, "AchievementObject");
                row.panel_Progress = Node(row.transform, "panel_Progress").transform;
                row.pos_Progress = Add<Image>(row.panel_Progress, "pos_Progress").transform;
                Btn(row.transform, "btn_Receive").onClick.AddPersistentListener(row, "RequestReward");
                return row.gameObject;
            });
            // The mission panel closes through its own Close.
            Btn(t, "btn_Close").onClick.AddPersistentListener(mission, "Close");
            return mission;
        }

        /// <summary>
        /// The invitation code page over the social panel, opened by its btn_InvitationCode: the friend code, the milestone rewards
        /// (one "InvitationBonus" button per invitation achievement), the enter-a-code reward and the recommender's code.
        /// </summary>
        static InvitationCodeUI InvitationPanel(Transform parent)
        {
            // The page is inactive and sits inside the social panel.
            InvitationCodeUI invitation = Add<InvitationCodeUI>(parent, "panel_InvitationCode", false);
            Transform t = invitation.transform;
            // The opener button is added to the parent (the social panel), not to the closed page,
            // so it can be tapped while the page is hidden.
            Btn(parent, "btn_InvitationCode").onClick.AddPersistentListener(invitation.gameObject, "SetActive", true);
            // The bonus prefab is a BonusButton plus a legacy txt_InvitationNumber.
            invitation.prefab_Bonus = Asset("InvitationBonus", () =>
            {
                Button bonus = BonusButton(null, "InvitationBonus");
                Add<Text>(bonus.transform, "txt_InvitationNumber");
                return bonus.gameObject;
            });
            // The milestone rewards are laid out in BonusContainer.
            invitation.BonusContainer = Node(t, "BonusContainer");
            // The enter-a-code reward is a BonusButton on the page itself, not a prefab copy.
            invitation.obj_WriteBonus = BonusButton(t, "obj_WriteBonus").gameObject;
            // The slider node holds three plain children, PosStart, PosEnd and Progress, which
            // mark its track.
            invitation.slider_Invitation = Node(t, "slider_Invitation");
            foreach (string mark in new[] { "PosStart", "PosEnd", "Progress" })
                Node(invitation.slider_Invitation.transform, mark);
            // The code entry is a TMP input field, unlike the legacy fields elsewhere in the menu.
            invitation.txt_InputInvitationCode = Add<TMP_InputField>(t, "txt_InputInvitationCode");
            // Share, Copy and Enter each call an InvitationCodeUI handler.
            invitation.btn_Share = Btn(t, "btn_Share");
            invitation.btn_Share.onClick.AddPersistentListener(invitation, "Share");
            invitation.btn_Copy = Btn(t, "btn_Copy");
            invitation.btn_Copy.onClick.AddPersistentListener(invitation, "Copy");
            invitation.btn_Enter = Btn(t, "btn_Enter");
            invitation.btn_Enter.onClick.AddPersistentListener(invitation, "SetRecommend");
            // Close calls SetActive(false) on the page's GameObject directly.
            Btn(t, "btn_Close").onClick.AddPersistentListener(invitation.gameObject, "SetActive", false);
            return invitation;
        }

        /// <summary>A reward button of the invitation page, with the children InvitationCodeUI looks up.</summary>
        static Button BonusButton(Transform parent, string name)
        {
            // The button gets Btn's Image and legacy "Text", then the three children added below.
            Button bonus = Btn(parent, name);
            Add<Image>(bonus.transform, "img_Bonus");
            // img_Receive starts inactive.
            Add<Image>(bonus.transform, "img_Receive", false);
            Add<Text>(bonus.transform, "txt_BonusNumber");
            return bonus;
        }

        /// <summary>The character info: the character page (ScrollCharInfo) and the rank page (ScrollRankInfo).</summary>
        static CharInfoUI CharInfoPanel(Transform parent, out ScrollRankInfo rankInfo)
        {
            // The character info starts closed.
            CharInfoUI info = Add<CharInfoUI>(parent, "panel_CharInfo", false);
            Transform t = info.transform;
            // ChangePanel receives 0 for the character page and 1 for the rank page.
            info.tab_Char = Btn(t, "tab_Char");
            info.tab_Char.onClick.AddPersistentListener(info, "ChangePanel", 0);
            info.tab_Rank = Btn(t, "tab_Rank");
            info.tab_Rank.onClick.AddPersistentListener(info, "ChangePanel", 1);
            // The model's place is stored as a RectTransform.
            info.ActorPos = Node(t, "ActorPos").GetComponent<RectTransform>();
            info.btn_Rotate = Add<RotateObjectBYUI>(t, "btn_Rotate");
            // As on the actor panel, the model here has no speech bubble.
            info.btn_Rotate.panel_Dialog = Prefabs.None<EnemyDialogUI>();

            // The character page starts inactive.
            ScrollCharInfo character = Add<ScrollCharInfo>(t, "panel_Char", false);
            // Both label fields get the same AttributeLabel prefab.
            character.prefAttributeLabel = character.prefSkillAttributeLabel = AttributeLabelPrefab();
            info.panel_Char = character.gameObject;

            // The rank page starts inactive; the caller's out parameter holds it.
            rankInfo = Add<ScrollRankInfo>(t, "panel_Rank", false);
            rankInfo.Panel_RankTab_Container = Node(rankInfo.transform, "Panel_RankTab_Container").transform;
            // A rank tab is an image holding a legacy-label button.
            rankInfo.prefab_RankTab = Asset("RankTab", () =>
            {
                GameObject tab = Node(null, "RankTab");
                tab.AddComponent<Image>();
                Btn(tab.transform, "Button");
                return tab;
            });
            // Children 1-5 are the detail rows, 6 the "get" header, 7-8 its rows, 9 the "down" header, 10-11 its rows.
            rankInfo.Panel_Container = Node(rankInfo.transform, "Panel_Container").transform;
            // The header comes first, so it is child 0 and "rowN" ends up as child N. For example,
            // row6 is child 6, the "get" header.
            Node(rankInfo.Panel_Container, "header");
            for (int i = 1; i <= 11; i++)
            {
                Transform row = Node(rankInfo.Panel_Container, "row" + i).transform;
                // Rows 6 and 9 are headers: their Text goes on the row itself, and they get no
                // named children.
                if (i == 6 || i == 9)
                {
                    row.gameObject.AddComponent<Text>();
                    continue;
                }
                // Every non-header row has a txt_Name.
                Add<Text>(row, "txt_Name");
                // Rows 1 to 5 carry current and target values and a finish marker.
                if (i <= 5)
                {
                    Add<Text>(row, "txt_CurrentValue");
                    Add<Text>(row, "txt_TargetValue");
                    Node(row, "img_Finish");
                }
                else
                {
                    // Rows 7, 8, 10 and 11 carry a single txt_Value.
                    Add<Text>(row, "txt_Value");
                }
            }
            // The character info keeps the rank page's GameObject.
            info.panel_Rank = rankInfo.gameObject;
            Btn(t, "btn_Close").onClick.AddPersistentListener(info, "Close");
            return info;
        }

        /// <summary>The chat bar and its marquee for broadcasts and loop messages.</summary>
        static ChatUI ChatPanel(Transform parent)
        {
            // The chat bar is built active, like the town.
            ChatUI chat = Add<ChatUI>(parent, "panel_Chat");
            Transform t = chat.transform;
            chat.panel_Container = Node(t, "panel_Container").transform;
            // A chat message prefab is a single legacy Text.
            chat.prefab_Message = Asset("ChatMessage", () => Add<Text>(null, "ChatMessage").gameObject);
            chat.ipt_Message = Add<InputField>(t, "ipt_Message");
            chat.btn_Send = Btn(t, "btn_Send");
            // Send is the chat's own handler; the typed message is held in ipt_Message.
            chat.btn_Send.onClick.AddPersistentListener(chat, "Send");
            chat.tog_Broadcast = Add<Toggle>(t, "tog_Broadcast");
            // The broadcast toggle starts off.
            chat.tog_Broadcast.isOn = false;
            chat.broadcast = Add<BroadcastUI>(t, "broadcast");
            // The marquee panel starts inactive; the marquee inside it carries a Text.
            chat.broadcast.panel_Marquee = Node(chat.broadcast.transform, "panel_Marquee", false);
            chat.broadcast.marquee = Add<MarqueeUI>(chat.broadcast.panel_Marquee.transform, "marquee");
            chat.broadcast.marquee.gameObject.AddComponent<Text>();
            return chat;
        }

        static SkillLevelUp SkillLevelUpPanel(Transform parent)
        {
            // The skill level-up panel starts inactive.
            SkillLevelUp skill = Add<SkillLevelUp>(parent, "panel_SkillLevelUp", false);
            // Unlike the other label prefabs, which come from Asset, this one is loaded through
            // Prefabs.LevelAttributeLabel, like the InitScene level-up panel.
            skill.prefab_Attr = Resources.Load<GameObject>(Prefabs.LevelAttributeLabel);
            // The level text is a TMP text.
            skill.txt_Lv = Tmp(skill.transform, "txt_Lv");
            return skill;
        }

        /// <summary>
        /// Called by the tooltip, the level preparation and the character page. Each call registers
        /// the same path again and loads it.
        /// </summary>
        static GameObject AttributeLabelPrefab() => Asset("AttributeLabel", () => Add<AttributeLabel>(null, "AttributeLabel").gameObject);

        // ------------------------------------------------------------------------------------------
        // The vote edition: MenuExUI and its three panels (the carousel with the votes graph over it, the introduction, the
        // opponent choice). The hub opens the carousel itself; the panels start closed.
        // ------------------------------------------------------------------------------------------

        static GameObject VoteEditionMenu()
        {
            // The vote edition's own canvas root, built the same way as the full game's.
            GameObject root = Node(null, "Canvas_MenuEx");
            root.AddComponent<Canvas>();
            root.AddComponent<CanvasScaler>();
            root.AddComponent<GraphicRaycaster>();
            // MenuExUI sits on the root, and its three panels are direct children.
            MenuExUI menu = root.AddComponent<MenuExUI>();
            // All three panels start inactive.
            menu.panel_ChoosePolitician = ChoosePoliticianPanel(root.transform);
            menu.panel_Introduction = IntroductionPanel(root.transform);
            menu.panel_ChooseOpponent = ChooseOpponentPanel(root.transform);
            return root;
        }

        /// <summary>A horizontal scroll view whose content is the role container the carousel lays its roles in.</summary>
        static ScrollRect RoleScrollView(Transform parent, out Transform container)
        {
            // The scroll view carries an Image of its own.
            ScrollRect view = Add<ScrollRect>(parent, "scrollView");
            view.gameObject.AddComponent<Image>();
            // The view scrolls only horizontally, without inertia. Unrestricted movement lets the
            // content go past its bounds.
            view.vertical = false;
            view.inertia = false;
            view.movementType = ScrollRect.MovementType.Unrestricted;
            // The container is both the scroll content and the carousel's out parameter, so the
            // carousel and the view share one RectTransform.
            view.content = Node(view.transform, "panel_RoleContainer").GetComponent<RectTransform>();
            container = view.content;
            return view;
        }

        /// <summary>The politician carousel: the turn buttons, the two graphs, share and the download link.</summary>
        static ChoosePoliticianUI ChoosePoliticianPanel(Transform parent)
        {
            // The carousel starts inactive.
            ChoosePoliticianUI choose = Add<ChoosePoliticianUI>(parent, "panel_ChoosePolitician", false);
            Transform t = choose.transform;
            // A role slot is twice size_Role wide (the roles are scaled by 2): 500 apart.
            choose.size_Role = new Vector2(250f, 400f);
            // The out argument writes straight into the carousel's panel_RoleContainer field.
            choose.scrollView = RoleScrollView(t, out choose.panel_RoleContainer);
            // Both turn buttons call CycleLeftRight, passing the DirectionOption int.
            Btn(t, "btn_Left").onClick.AddPersistentListener(choose, "CycleLeftRight", (int)ChoosePoliticianUI.DirectionOption.Left);
            Btn(t, "btn_Right").onClick.AddPersistentListener(choose, "CycleLeftRight", (int)ChoosePoliticianUI.DirectionOption.Right);
            // Both graph buttons call OpenVotes, passing the VotesType int.
            Btn(t, "btn_Popularity").onClick.AddPersistentListener(choose, "OpenVotes", (int)VotesUI.VotesType.Popularity);
            Btn(t, "btn_FightResult").onClick.AddPersistentListener(choose, "OpenVotes", (int)VotesUI.VotesType.FightResult);
            // Share and Download_Sumo are ChoosePoliticianUI handlers.
            Btn(t, "btn_Share").onClick.AddPersistentListener(choose, "Share");
            Btn(t, "btn_Download").onClick.AddPersistentListener(choose, "Download_Sumo");
            // The votes graph is a child of the carousel panel.
            choose.panel_Votes = VotesPanel(t);
            return choose;
        }

        /// <summary>The votes graph over the carousel: a ranked row per politician from the "VotesRanking" pool, and the spinner
        /// shield while the counts load.</summary>
        static VotesUI VotesPanel(Transform parent)
        {
            // The votes graph starts inactive, inside the carousel.
            VotesUI votes = Add<VotesUI>(parent, "panel_Votes", false);
            Transform t = votes.transform;
            // Title, type and prompt texts.
            votes.txt_Title = Add<Text>(t, "txt_Title");
            votes.txt_Type = Add<Text>(t, "txt_Type");
            votes.txt_Prompt = Add<Text>(t, "txt_Prompt");
            // The ranking list scrolls only vertically.
            ScrollRect scroll = Add<ScrollRect>(t, "scroll_Politician");
            scroll.horizontal = false;
            Transform container = Node(scroll.transform, "panel_PoliticianContainer").transform;
            container.gameObject.AddComponent<VerticalLayoutGroup>();
            // The layout and the fitter make the container fit its rows.
            container.gameObject.AddComponent<ContentSizeFitter>();
            // The container becomes the scroll content.
            scroll.content = (RectTransform)container;
            votes.panel_PoliticianContainer = container;
            // The row prefab is built by the registry, from VotesRow.
            votes.prefab_Politician = VotesRow();
            // Medals for the first three, and the heart off and on.
            votes.sprite_Pos = Sprites("sprite_VotesPos", 3);
            // The heart sprites: off and on.
            votes.sprite_Favorite = Sprites("sprite_Favorite", 2);
            // The shield is an inactive Image, with its spinner image as a child.
            votes.panel_Shield = Node(t, "panel_Shield", false);
            votes.panel_Shield.AddComponent<Image>();
            votes.img_Circle = Add<Image>(votes.panel_Shield.transform, "img_Circle");
            // The graph closes through VotesUI.Close.
            Btn(t, "btn_Close").onClick.AddPersistentListener(votes, "Close");
            return votes;
        }

        /// <summary>A row of the graph: the medal and rank, the name on the party colour, the bars and the heart that votes.</summary>
        static GameObject VotesRow() => Asset("VotesObject", () =>
        {
            // The row is a root VotesObject.
            VotesObject row = Add<VotesObject>(null, "VotesObject");
            Transform t = row.transform;
            row.img_Pos = Add<Image>(t, "img_Pos");
            // The rank number sits inside the medal image.
            row.txt_Ranking = Tmp(row.img_Pos.transform, "txt_Ranking");
            row.img_NameBg = Add<Image>(t, "img_NameBg");
            // The name sits inside its background image.
            row.txt_Name = Tmp(row.img_NameBg.transform, "txt_Name");
            row.img_ContainerBoard = Add<Image>(t, "img_ContainerBoard");
            // The vote bars are stacked in a vertical layout inside the container board.
            row.panel_VotesContainer = Node(row.img_ContainerBoard.transform, "panel_VotesContainer").transform;
            row.panel_VotesContainer.gameObject.AddComponent<VerticalLayoutGroup>();
            // The slider prefab is loaded and its Slider taken. If the path is missing,
            // Resources.Load returns null and GetComponent throws when the registry builds the
            // row.
            row.prefab_Slider = Resources.Load<GameObject>("Prefabs/Game/SumoExUI/slider_Votes").GetComponent<Slider>();
            Button favorite = Btn(t, "btn_Favorite");
            // The heart votes through the row's VoteForHim.
            favorite.onClick.AddPersistentListener(row, "VoteForHim");
            row.btn_Favorite = favorite.gameObject;
            // img_Love sits inside the heart button.
            row.img_Love = Add<Image>(favorite.transform, "img_Love");
            return row.gameObject;
        });

        /// <summary>The chosen politician: his model (turned by a drag, with his speech bubble), party board and symbol, name, skill
        /// and story; back, on to the opponents, and the vote.</summary>
        static PoliticianIntroductionUI IntroductionPanel(Transform parent)
        {
            // The introduction starts inactive.
            PoliticianIntroductionUI intro = Add<PoliticianIntroductionUI>(parent, "panel_Introduction", false);
            Transform t = intro.transform;
            intro.actorPos = Node(t, "actorPos").transform;
            // This rotate control carries an Image, so it takes a drag over its own area.
            RotateObjectBYUI rotate = Add<RotateObjectBYUI>(t, "rotateObjByUI");
            rotate.gameObject.AddComponent<Image>();
            rotate.target = intro.actorPos;
            // Unlike the player's own model, the politician gets a real bubble: an inactive
            // EnemyDialogUI with an Animator and a text.
            EnemyDialogUI dialog = Add<EnemyDialogUI>(t, "panel_Dialog", false);
            dialog.anim = dialog.gameObject.AddComponent<Animator>();
            dialog.txt_Dialog = Add<Text>(dialog.transform, "txt_Dialog");
            // The bubble is handed to the rotate control, which can show it.
            rotate.panel_Dialog = dialog;
            intro.rotateObjByUI = rotate;

            // The info board holds the symbol, name, skill icon, skill texts and the story.
            intro.img_ActorInfoBoard = Add<Image>(t, "img_ActorInfoBoard");
            Transform board = intro.img_ActorInfoBoard.transform;
            intro.img_PoliticialSymbol = Add<Image>(board, "img_PoliticialSymbol");
            intro.txt_ActorName = Add<Text>(board, "txt_ActorName");
            intro.img_Skill = Add<Image>(board, "img_Skill");
            intro.txt_SkillName = Add<Text>(board, "txt_SkillName");
            intro.txt_SkillInfo = Add<Text>(board, "txt_SkillInfo");
            // The story scrolls vertically.
            ScrollRect story = Add<ScrollRect>(board, "scroll_PoliticianStory");
            story.horizontal = false;
            intro.txt_PoliticianStory = Add<Text>(story.transform, "txt_PoliticianStory");
            intro.rect_PoliticianStory = intro.txt_PoliticianStory.rectTransform;
            // The fitter sizes the story text, which is also the scroll content, so the scroll
            // range follows the story's length.
            intro.sizeFitter_Politician = intro.txt_PoliticianStory.gameObject.AddComponent<ContentSizeFitter>();
            // The story's RectTransform becomes the scroll content.
            story.content = intro.rect_PoliticianStory;

            // Cancel goes back; Confirm goes on to the opponents.
            Btn(t, "btn_Cancel").onClick.AddPersistentListener(intro, "Cancel");
            Btn(t, "btn_Confirm").onClick.AddPersistentListener(intro, "Confirm");
            Button vote = Btn(t, "btn_Vote");
            // The label is set on the button's "Text" child; true makes the search include
            // inactive children.
            vote.GetComponentInChildren<Text>(true).text = "投他一票";
            vote.onClick.AddPersistentListener(intro, "VoteForHim");
            // The vote button is stored as a GameObject.
            intro.btn_Vote = vote.gameObject;
            return intro;
        }

        /// <summary>The opponents (every politician but the chosen one, each with his fight button) and the two speech bubbles.</summary>
        static ChooseOpponentUI ChooseOpponentPanel(Transform parent)
        {
            // The opponent choice starts inactive.
            ChooseOpponentUI opponent = Add<ChooseOpponentUI>(parent, "panel_ChooseOpponent", false);
            Transform t = opponent.transform;
            // It reuses RoleScrollView, so it gets the same horizontal, unrestricted scroll as the
            // carousel.
            opponent.scrollView = RoleScrollView(t, out opponent.panel_RoleContainer);
            // Two bubbles: panel_Dialog0 and panel_Dialog1, each an inactive Image with a legacy
            // txt_Content.
            opponent.panel_Dialog = new RectTransform[2];
            opponent.txt_Content = new Text[2];
            for (int i = 0; i < 2; i++)
            {
                // The Image brings a RectTransform, which the cast needs.
                opponent.panel_Dialog[i] = (RectTransform)Add<Image>(t, "panel_Dialog" + i, false).transform;
                opponent.txt_Content[i] = Add<Text>(opponent.panel_Dialog[i], "txt_Content");
            }
            // The bubbles' start size is 101 by 70, their end size 570 by 200, with a resize
            // duration of 0.5.
            opponent.sizeStart = new Vector2(101f, 70f);
            opponent.sizeEnd = new Vector2(570f, 200f);
            opponent.resizeDuration = 0.5f;
            // Cancel is the opponent panel's own handler.
            Btn(t, "btn_Cancel").onClick.AddPersistentListener(opponent, "Cancel");
            return opponent;
        }

        // ------------------------------------------------------------------------------------------
        // Helpers
        // ------------------------------------------------------------------------------------------

        static GameObject Node(Transform parent, string name, bool active = true) => InitScene.Node(parent, name, active);

        /// <summary>
        /// Node, Add and Btn forward to InitScene, so both scenes make their nodes the same way.
        /// </summary>
        static T Add<T>(Transform parent, string name, bool active = true) where T : Component => InitScene.Add<T>(parent, name, active);

        /// <summary>
        /// Tmp always makes a TextMeshProUGUI, returned as the abstract TMP_Text the fields use.
        /// </summary>
        static TMP_Text Tmp(Transform parent, string name) => Add<TextMeshProUGUI>(parent, name);

        /// <summary>A button with its image and a "Text" label (TextMeshPro when tmp).</summary>
        static Button Btn(Transform parent, string name, bool tmp = false) => InitScene.Btn(parent, name, tmp);

        /// <summary>
        /// Sprites loads count sprites by index. For example, Sprites("sprite_Tab", 2) loads
        /// "host/menu/sprite_Tab_0" and "host/menu/sprite_Tab_1".
        /// </summary>
        static Sprite[] Sprites(string name, int count)
            => Enumerable.Range(0, count).Select(i => Resources.Load<Sprite>("host/menu/" + name + "_" + i)).ToArray();

        /// <summary>
        /// Each pool is a root object whose name and poolName are the same string.
        /// </summary>
        static void Pool(string name)
        {
            // Add with a null parent makes the pool a root object.
            SpawnPool pool = Add<SpawnPool>(null, name);
            pool.poolName = name;
        }

        /// <summary>A prefab asset of the menu, built once by the asset registry and wired as the editor would.</summary>
        static GameObject Asset(string name, Func<GameObject> build)
        {
            // Every menu prefab lives under "host/menu/prefab/", and the name passed in is its
            // last path part.
            string path = "host/menu/prefab/" + name;
            // The build function runs inside the registry's callback, whose argument is ignored.
            // Finish wires the fresh prefab with scene false, so it is treated as a prefab and not
            // a scene object.
            AssetRegistry.RegisterPrefab(path, _ =>
            {
                GameObject prefab = build();
                Finish(prefab, false);
                return prefab;
            });
            // The caller gets back whatever Resources.Load returns for the registered path.
            return Resources.Load<GameObject>(path);
        }

        /// <summary>
        /// Wires the built objects as the editor would, then gives each TextMeshPro field still empty (the wiring leaves the
        /// abstract TMP_Text alone) a text object named after the field, as the editor's text objects were.
        /// </summary>
        static void Finish(GameObject root, bool scene)
        {
            // The list is taken before FillTmp runs, so the text objects FillTmp adds are not
            // visited themselves.
            List<GameObject> all = Descendants(root.transform).Select(x => x.gameObject).ToList();
            // SceneWiring.Fill receives every object of the tree, the root included.
            SceneWiring.Fill(all, scene);
            // Only components from MenuUI's assembly are filled, so engine and UI components are
            // skipped; Transform is excluded explicitly.
            foreach (GameObject go in all)
                foreach (Component c in go.GetComponents<Component>())
                    if (!(c is Transform) && c.GetType().Assembly == typeof(MenuUI).Assembly)
                        FillTmp(c, go, 0);
        }

        /// <summary>
        /// Fills the empty TMP_Text fields of target, walking into serializable nested objects and
        /// arrays. Each new text object is created under owner, the GameObject of the component the
        /// walk started from.
        /// </summary>
        static void FillTmp(object target, GameObject owner, int depth)
        {
            // Depth counts nesting: the component is 0, and nested objects down to depth 3 are
            // visited, so a fourth level is ignored. A null target also returns.
            if (target == null || depth > 3) return;
            // The loop walks each base type up to MonoBehaviour or object. With DeclaredOnly,
            // every inherited field is read once, at its declaring type.
            for (Type type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
            {
                // Fields are taken by instance, public and non-public, declared on the current
                // level only.
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // The filter keeps fields that would be serialized: not NonSerialized, not
                    // readonly, and either public or marked SerializeField.
                    if (f.IsNotSerialized || f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))) continue;
                    // Fields hidden from the inspector are skipped even when they are serialized.
                    if (f.IsDefined(typeof(HideInInspector), true)) continue;
                    // Only fields typed exactly TMP_Text match. A field typed TextMeshProUGUI is
                    // left to SceneWiring.
                    if (f.FieldType == typeof(TMP_Text))
                    {
                        // An already set field is kept. An empty one gets a new TMP text named
                        // after the field, under owner. For example, an empty field named
                        // txt_Title gets a child "txt_Title".
                        if (f.GetValue(target) == null) f.SetValue(target, Tmp(owner.transform, f.Name));
                    }
                    else if (f.FieldType.IsArray && f.FieldType.GetElementType().IsDefined(typeof(SerializableAttribute), false) && !typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType.GetElementType()))
                    {
                        // A null array fails the pattern and is skipped. Each element of a
                        // non-null array is walked one level deeper, with the same owner.
                        if (f.GetValue(target) is Array items) foreach (object item in items) FillTmp(item, owner, depth + 1);
                    }
                    else if (!f.FieldType.IsValueType && f.FieldType.IsDefined(typeof(SerializableAttribute), false) && !typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) && f.FieldType != typeof(string))
                    {
                        // A nested serializable class that is not a Unity object or a string is
                        // walked one level deeper. A null value returns at the top of the call.
                        FillTmp(f.GetValue(target), owner, depth + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Yields t first, then each child's subtree in child order, so a parent always comes
        /// before its descendants.
        /// </summary>
        static IEnumerable<Transform> Descendants(Transform t)
        {
            // The root itself is part of the sequence, so Finish also fills the root's own
            // components.
            yield return t;
            // Children are read by index as the walk goes.
            for (int i = 0; i < t.childCount; i++)
                foreach (Transform d in Descendants(t.GetChild(i))) yield return d;
        }
    }
}
