// The host's part of the scenes and prefabs: what the Unity editor would hold, built in code with
// every field wired as the inspector would. Missing art is left blank.
using System;
using Galnefen.AssetManagement;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Action = VoRewired.Action;
using Axis = Galnefen.ToggleButtonGroup.Axis;
using Option = Galnefen.SettingsOptionView.OptionType;

namespace Galnefen.Example
{
    /// <summary>
    /// Builds every object the game's code expects to find, and sets each field directly on the
    /// component.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// StartScene is registered in Boot and also assigned as the main menu controller's
        /// startSceneName, so both places must use this one constant.
        /// </summary>
        public const string MainMenuScene = "MainMenu", StartScene = "Game";
        /// <summary>
        /// The keys under which Boot stores the prefabs in Addressables.assets. Toolbox and
        /// ErrorManager build their asset references from the same constants, so the strings only
        /// need to match each other.
        /// </summary>
        public const string AlertMenuGuid = "alert-menu", SettingsMenuGuid = "settings-menu", ErrorMenuGuid = "error-menu";

        /// <summary>A fresh engine holding the project's assets, with the main menu scene loaded.</summary>
        public static void Boot(int width = 1920, int height = 1080)
        {
            Engine.Reset();
            Screen.width = width;
            Screen.height = height;
            // Three sizes. Size fills only width and height.
            Screen.resolutions = new[] { Size(1280, 720), Size(1280, 1024), Size(1920, 1080) };
            Application.productName = "Galnefen Example";
            // Each Boot puts fresh keyboard and mouse controllers in place. Host's gamepad is not
            // replaced.
            ReInput.controllers.Keyboard = new Controller { type = ControllerType.Keyboard, hardwareName = "Keyboard" };
            ReInput.controllers.Mouse = new Controller { type = ControllerType.Mouse, hardwareName = "Mouse" };
            // scaleFactor is static, so without this reset a value from an earlier Boot would
            // carry over.
            RelativeCanvasScale.scaleFactor = 1f;

            var buildData = ScriptableObject.CreateInstance<BuildData>();
            buildData.buildVersion = "1.0.0";
            Resources.table["BuildData"] = buildData;
            // The prefabs are stored before any scene loads, so references created inside the
            // toolbox find their assets from the first frame.
            Addressables.assets[AlertMenuGuid] = AlertMenuPrefab();
            Addressables.assets[SettingsMenuGuid] = SettingsMenuPrefab();
            Addressables.assets[ErrorMenuGuid] = ErrorMenuPrefab();

            // Both builders must be registered before LoadScene, and each is paired with its scene
            // name.
            Engine.RegisterScene(MainMenuScene, BuildMainMenu);
            Engine.RegisterScene(StartScene, BuildStartScene);
            // (-1, -1) is just outside the bottom-left corner, so at start the pointer lies over
            // no UI.
            Input.mousePosition = new Vector3(-1f, -1f, 0f);
            SceneManager.LoadScene(MainMenuScene, LoadSceneMode.Single);
            // Three frames at 1/60 s run before Boot returns, so the first command meets a scene
            // that has already been stepped.
            for (int i = 0; i < 3; i++) Engine.Frame(1f / 60f);
        }

        static Resolution Size(int width, int height) => new Resolution { width = width, height = height };

        // Scenes //

        public static void BuildMainMenu()
        {
            // The toolbox and the event system go in first. The canvas is added last, once every
            // field under it has been wired.
            Engine.AddToScene(Toolbox());
            Engine.AddToScene(new GameObject("EventSystem", typeof(EventSystem)));

            GameObject canvas = CanvasRoot("MainMenuCanvas");
            canvas.AddComponent<GalnefenCanvas>();
            GameObject menu = Node("MainMenu", canvas.transform, 960, 540, 0, 0, typeof(MainMenuView), typeof(MainMenuController));
            var view = menu.GetComponent<MainMenuView>();
            // Every main menu button, including the error button below, is in this one vertical
            // group. They stand 80 px apart at x 960, from y 760 down to 360, in the order given.
            view.buttonGroup = Group("MainMenuButtons", menu.transform, Axis.Vertical);
            view.startButton = Button("Start", menu.transform, 960, 760, view.buttonGroup, "Start");
            view.settingsButton = Button("Settings", menu.transform, 960, 680, view.buttonGroup, "Settings");
            view.quitButton = Button("Quit", menu.transform, 960, 600, view.buttonGroup, "Quit");
            view.twitterButton = Button("Twitter", menu.transform, 960, 520, view.buttonGroup, "Twitter");
            view.discordButton = Button("Discord", menu.transform, 960, 440, view.buttonGroup, "Discord");
            // The version label starts empty.
            view.versionField = Label(menu.transform, "Version", "");

            var controller = menu.GetComponent<MainMenuController>();
            controller.view = view;
            controller.startSceneName = StartScene;
            // The error button is set on the controller, not the view, and sits lowest in the
            // column at y 360.
            controller.errorButton = Button("Error", menu.transform, 960, 360, view.buttonGroup, "Cause Error");
            Engine.AddToScene(canvas);
        }

        /// <summary>The scene that Start loads; it holds the toolbox too, as every scene does.</summary>
        public static void BuildStartScene()
        {
            // Like the main menu, this scene holds its own toolbox and event system.
            Engine.AddToScene(Toolbox());
            Engine.AddToScene(new GameObject("EventSystem", typeof(EventSystem)));
            GameObject canvas = CanvasRoot("GameCanvas");
            Label(canvas.transform, "Title", "Game started");
            Engine.AddToScene(canvas);
        }

        /// <summary>
        /// Each manager's component is made on a new GameObject and assigned to the toolbox's
        /// prefab fields; none of these objects is added to the scene here.
        /// </summary>
        static GameObject Toolbox()
        {
            var toolbox = new GameObject("Toolbox", typeof(GalnefenToolbox));
            var box = toolbox.GetComponent<GalnefenToolbox>();

            var input = new GameObject("InputManager", typeof(GalnefenInput)).GetComponent<GalnefenInput>();
            input.logDebug = false;
            // Menu is the exit action here, and the same action closes the settings view.
            input.exitAction = Action.Menu;
            // One scheme maps confirm, cancel and the four Menu_ directions. Category_Left and
            // Category_Right are not in it; the settings view takes them as its leftAction and
            // rightAction.
            input.navigationSchemes = new[]
            {
                new GalnefenInput.NavigationScheme
                {
                    name = "Default", confirm = Action.Confirm, cancel = Action.Cancel,
                    left = Action.Menu_Left, right = Action.Menu_Right, up = Action.Menu_Up, down = Action.Menu_Down,
                },
            };
            box.inputManagerPrefab = input;
            box.platformManagerPrefab = new GameObject("PlatformManager", typeof(PlatformController)).GetComponent<PlatformController>();
            // This object carries both GameSettings and InitializeSettings.
            box.settingsPrefab = new GameObject("SettingsManager", typeof(GameSettings), typeof(InitializeSettings)).GetComponent<GameSettings>();
            var errors = new GameObject("ErrorManager", typeof(ErrorManager)).GetComponent<ErrorManager>();
            // The error menu is reached through a reference keyed by ErrorMenuGuid, which is the
            // key Boot stores ErrorMenuPrefab under.
            errors.errorMenuReference = new AssetReferenceErrorMenu(ErrorMenuGuid);
            box.errorManagerPrefab = errors;
            box.alertMenuReference = new AssetReferenceAlertMenu(AlertMenuGuid);
            box.settingsMenuReference = new AssetReferenceSettingsMenu(SettingsMenuGuid);
            return toolbox;
        }

        // Addressables prefabs //

        static GameObject AlertMenuPrefab()
        {
            GameObject root = CanvasRoot("AlertMenu");
            // The controller sits on the canvas root and the view on the AlertPanel child.
            var controller = root.AddComponent<AlertMenuController>();
            // Stays active while closed: Show fills the buttons before the view opens.
            var view = AddView<AlertMenuView>(Node("AlertPanel", root.transform, 960, 540, 900, 500), false);
            GameObject panel = view.gameObject;
            view.headerField = Label(panel.transform, "AlertHeader", "");
            view.contentField = Label(panel.transform, "AlertBody", "");
            view.timerField = Label(panel.transform, "AlertTimer", "");
            // A horizontal group whose focus cannot be dropped by hand. The pool below spawns its
            // buttons into this group at (960, 360).
            view.buttonGroup = Group("AlertButtons", panel.transform, Axis.Horizontal);
            view.buttonGroup.canManuallyLoseFocus = false;
            view.buttonPool = Pool("AlertButtonPool", panel.transform, 960, 360, view.buttonGroup);
            controller.view = view;
            return root;
        }

        static GameObject SettingsMenuPrefab()
        {
            GameObject root = CanvasRoot("SettingsMenu");
            var controller = root.AddComponent<SettingsMenuController>();
            GameObject panel = Node("SettingsPanel", root.transform, 960, 540, 1800, 1000);
            // The panel starts inactive, and AddView is called with true, so the panel is active
            // only while the view is open.
            panel.SetActive(false);
            var view = AddView<SettingsMenuView>(panel, true);
            // Category_Left and Category_Right switch categories, and Menu closes the view.
            view.leftAction = Action.Category_Left;
            view.rightAction = Action.Category_Right;
            view.closeAction = Action.Menu;

            // The headers share a plain ToggleGroup, not a ToggleButtonGroup. They are
            // Toggle-behaviour buttons 400 px apart at x 760 and 1160.
            var headers = Node("CategoryHeaders", panel.transform, 960, 980, 0, 0, typeof(ToggleGroup)).GetComponent<ToggleGroup>();
            var graphicsHeader = Button("GraphicsHeader", headers.transform, 760, 980, headers, "Graphics", ToggleButton.Behavior.Toggle);
            var audioHeader = Button("AudioHeader", headers.transform, 1160, 980, headers, "Audio", ToggleButton.Behavior.Toggle);
            controller.view = view;
            // The categories are listed graphics first, then audio, the same left-to-right order
            // as their headers.
            controller.categories = new[] { GraphicsCategory(panel.transform, graphicsHeader), AudioCategory(panel.transform, audioHeader) };

            // A Custom row with an empty key and no option group. Its inner group holds the four
            // buttons below, 200 px apart from x 660 to 1260 at y 200.
            SettingsOptionView changes = OptionRow("ChangesRow", panel.transform, 200, null, Option.Custom, "", "");
            view.backButton = Button("Back", changes.transform, 660, 200, changes.group, "Back");
            view.cancelChangesButton = Button("CancelChanges", changes.transform, 860, 200, changes.group, "Cancel Changes");
            view.applyChangesButton = Button("ApplyChanges", changes.transform, 1060, 200, changes.group, "Apply");
            view.applyDefaultsButton = Button("ApplyDefaults", changes.transform, 1260, 200, changes.group, "Defaults");
            view.applyOptionGroup = changes;
            return root;
        }

        static SettingsCategoryController GraphicsCategory(Transform panel, ToggleButton header)
        {
            var controller = Category<GraphicsCategoryController, GraphicsCategoryView>("Graphics", panel, header, "graphics");
            var view = controller.graphicsView;
            Transform rows = view.transform;

            // Rows stand at y 800, 700 and 600 under the view. Each row's key comes from the
            // graphics view's own key fields, except for the resolution row, which has none.
            SettingsOptionView mode = OptionRow("DisplayMode", rows, 800, view.optionGroup, Option.IntToggleList, view.displayModeKey, "Display Mode");
            // The three toggles below are created in the order Windowed, Borderless, Fullscreen.
            // The offset is Windowed's int value in DisplayMode.
            mode.intOffset = (int)DisplayMode.Windowed;
            // Set to false for this row's group only; the other rows keep their groups' default.
            mode.group.onLoseFocusTurnOffAll = false;
            Button("Windowed", mode.transform, 760, 800, mode.group, "Windowed", ToggleButton.Behavior.Toggle);
            Button("Borderless", mode.transform, 960, 800, mode.group, "Borderless", ToggleButton.Behavior.Toggle);
            Button("Fullscreen", mode.transform, 1160, 800, mode.group, "Fullscreen", ToggleButton.Behavior.Toggle);
            view.displayModeOption = mode;

            SettingsOptionView resolution = OptionRow("Resolution", rows, 700, view.optionGroup, Option.Custom, "", "Resolution");
            var dropdown = Button<DropdownToggleButton>("ResolutionDropdown", resolution.transform, 1160, 700, resolution.group, "", ToggleButton.Behavior.Toggle);
            // The dropdown's label is the child that Button created. Passing true lets
            // GetComponentInChildren find it even while inactive.
            dropdown.textField = dropdown.gameObject.GetComponentInChildren<TMP_Text>(true);
            // The choices box is a child of the rows, not of the dropdown, at (1160, 480), and it
            // starts inactive.
            dropdown.choiceView = Choices("ResolutionChoices", rows);
            view.resolutionOption = resolution;
            view.resolutionDropdown = dropdown;

            SettingsOptionView scale = OptionRow("UIScale", rows, 600, view.optionGroup, Option.FloatSlider, view.uiScaleKey, "UI Scale");
            // UI scale runs from 0.5 to 2, shown with one decimal.
            view.uiSlider = SliderButton("UIScaleSlider", scale, 0.5f, 2f);
            return controller;
        }

        /// <summary>Audio runs through the base category controller and view.</summary>
        static SettingsCategoryController AudioCategory(Transform panel, ToggleButton header)
        {
            var controller = Category<SettingsCategoryController, SettingsCategoryView>("Audio", panel, header, "audio");
            var view = controller.view;
            Transform rows = view.transform;
            // Three sliders from 0 to 1, keyed masterLevel, sfxLevel and musicLevel, in rows at y
            // 800, 700 and 600.
            SliderButton("MasterSlider", OptionRow("MasterLevel", rows, 800, view.optionGroup, Option.FloatSlider, "masterLevel", "Master"), 0f, 1f);
            SliderButton("SfxSlider", OptionRow("SfxLevel", rows, 700, view.optionGroup, Option.FloatSlider, "sfxLevel", "Effects"), 0f, 1f);
            SliderButton("MusicSlider", OptionRow("MusicLevel", rows, 600, view.optionGroup, Option.FloatSlider, "musicLevel", "Music"), 0f, 1f);

            return controller;
        }

        /// <summary>A category's controller over a child view holding a vertical option group.</summary>
        static TController Category<TController, TView>(string name, Transform panel, ToggleButton header, string key)
            where TController : SettingsCategoryController where TView : SettingsCategoryView
        {
            // The controller node sits under the panel and the view node under the controller,
            // both at the centre with zero size. The header toggle and key are what tie a category
            // to its place in the panel.
            var controller = Node(name + "Category", panel, 960, 540, 0, 0, typeof(TController)).GetComponent<TController>();
            var view = Node(name + "View", controller.transform, 960, 540, 0, 0, typeof(TView)).GetComponent<TView>();
            view.optionGroup = Group(name + "Options", view.transform, Axis.Vertical);
            controller.view = view;
            controller.headerToggle = header;
            controller.categoryKey = key;
            return controller;
        }

        static GameObject ErrorMenuPrefab()
        {
            GameObject root = CanvasRoot("ErrorMenu");
            var controller = root.AddComponent<ErrorDisplayController>();
            // Two views are built alike. The portrait view is deactivated, so the landscape view
            // is the one active at start.
            controller.landscapeView = ErrorView("LandscapeView", root.transform);
            controller.portraitView = ErrorView("PortraitView", root.transform);
            controller.portraitView.gameObject.SetActive(false);
            return root;
        }

        static ErrorDisplayView ErrorView(string name, Transform parent)
        {
            // ScrollRect is on the same object as the view. Its vertical scrollbar is 20 × 900 at
            // x 1840, near the right edge.
            GameObject go = Node(name, parent, 960, 540, 1800, 1000, typeof(ErrorDisplayView), typeof(ScrollRect));
            var view = go.GetComponent<ErrorDisplayView>();
            view.errorField = Label(go.transform, name + "Error", "");
            view.stackField = Label(go.transform, name + "Stack", "");
            view.scrollRect = go.GetComponent<ScrollRect>();
            view.scrollRect.verticalScrollbar = Node(name + "Scrollbar", go.transform, 1840, 540, 20, 900, typeof(Scrollbar)).GetComponent<Scrollbar>();
            view.buttonGroup = Group(name + "Buttons", go.transform, Axis.Horizontal);
            // Three buttons at y 100, at x 760, 960 and 1160, in the view's horizontal group.
            view.emailButton = Button(name + "Email", go.transform, 760, 100, view.buttonGroup, "Email");
            view.copyButton = Button(name + "Copy", go.transform, 960, 100, view.buttonGroup, "Copy");
            view.quitButton = Button(name + "Quit", go.transform, 1160, 100, view.buttonGroup, "Quit");
            return view;
        }

        // Parts, shared with the tests //

        /// <summary>A box on the canvas centred at (x, y) in screen pixels.</summary>
        public static GameObject Node(string name, Transform parent, float x, float y, float width, float height, params Type[] components)
        {
            // RectTransform always comes first, followed by the requested components, so every
            // node is a UI box.
            var types = new Type[components.Length + 1];
            types[0] = typeof(RectTransform);
            components.CopyTo(types, 1);
            var go = new GameObject(name, types);
            var rect = (RectTransform)go.transform;
            // Position and size are set before parenting. Unity's SetParent keeps the world
            // position by default, so x and y are screen pixels whatever the parent is: Node("A",
            // null, 960, 540, 0, 0) sits at the centre of a 1920 × 1080 screen.
            rect.position = new Vector3(x, y, 0f);
            rect.sizeDelta = new Vector2(width, height);
            if (parent != null) go.transform.SetParent(parent);
            return go;
        }

        /// <summary>
        /// A full 1920 × 1080 canvas centred at (960, 540), carrying Canvas, CanvasScaler,
        /// GraphicRaycaster and RelativeCanvasScale.
        /// </summary>
        public static GameObject CanvasRoot(string name) =>
            Node(name, null, 960, 540, 1920, 1080, typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster), typeof(RelativeCanvasScale));

        public static TMP_Text Label(Transform parent, string name, string text)
        {
            // A label takes its parent's position and has zero size. raycastTarget is false so
            // labels never catch pointer hits meant for the buttons under them.
            Vector3 at = parent.position;
            var label = Node(name, parent, at.x, at.y, 0, 0, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
            label.raycastTarget = false;
            label.text = text;
            return label;
        }

        public static ToggleButtonGroup Group(string name, Transform parent, Axis axis)
        {
            // A group sits at its parent's position with zero size and serves only as a container.
            var group = Node(name, parent, parent.position.x, parent.position.y, 0, 0, typeof(ToggleButtonGroup)).GetComponent<ToggleButtonGroup>();
            group.axis = axis;
            return group;
        }

        /// <summary>
        /// Without a behaviour argument, a plain Button-behaviour ToggleButton is made.
        /// </summary>
        public static ToggleButton Button(string name, Transform parent, float x, float y, ToggleGroup group, string text,
            ToggleButton.Behavior behavior = ToggleButton.Behavior.Button) =>
            Button<ToggleButton>(name, parent, x, y, group, text, behavior);

        public static T Button<T>(string name, Transform parent, float x, float y, ToggleGroup group, string text, ToggleButton.Behavior behavior)
            where T : ToggleButton
        {
            // Every button is 180 × 60 with an Image, and its label child is named after it plus
            // "Label".
            var button = Node(name, parent, x, y, 180, 60, typeof(Image), typeof(T)).GetComponent<T>();
            button.group = group;
            button.behavior = behavior;
            Label(button.transform, name + "Label", text);
            return button;
        }

        public static T AddView<T>(GameObject go, bool activeOnlyWhileOpen) where T : OpenCloseView
        {
            // The Animator, with one SignalAnimationComplete behaviour, is added before the view
            // component.
            go.AddComponent<Animator>().behaviours.Add(ScriptableObject.CreateInstance<SignalAnimationComplete>());
            var view = go.AddComponent<T>();
            // One flag sets both activateOnOpen and deactivateOnClose. The alert passes false, and
            // settings passes true.
            view.activateOnOpen = activeOnlyWhileOpen;
            view.deactivateOnClose = activeOnlyWhileOpen;
            return view;
        }

        /// <summary>A pool whose prefab is an inactive button template held inside the pool.</summary>
        public static PrefabPool Pool(string name, Transform parent, float x, float y, ToggleGroup group)
        {
            var pool = Node(name, parent, x, y, 900, 180, typeof(PrefabPool)).GetComponent<PrefabPool>();
            // The template is a child of the pool but is never in PrefabPool's instance list.
            // Spawn therefore never hands the template out itself; it copies it, and each copy is
            // activated on spawn.
            GameObject template = Button(name + "Button", pool.transform, x, y, group, "").gameObject;
            template.SetActive(false);
            pool.prefab = template;
            return pool;
        }

        /// <summary>A settings row: its own toggle in the category's option group, and an inner
        /// group for the controls that follow.</summary>
        public static SettingsOptionView OptionRow(string name, Transform parent, float y, ToggleGroup optionGroup, Option type, string key, string title)
        {
            // The row is itself a Button-behaviour ToggleButton in the category's option group. It
            // is 1600 × 80 at x 960, with its title label and an inner horizontal group for its
            // controls.
            GameObject row = Node(name, parent, 960, y, 1600, 80, typeof(Image), typeof(ToggleButton), typeof(SettingsOptionView));
            var rowToggle = row.GetComponent<ToggleButton>();
            rowToggle.group = optionGroup;
            rowToggle.behavior = ToggleButton.Behavior.Button;
            Label(row.transform, name + "Title", title);
            var option = row.GetComponent<SettingsOptionView>();
            option.optionType = type;
            option.optionKey = key;
            option.group = Group(name + "Controls", row.transform, Axis.Horizontal);
            return option;
        }

        public static SliderToggleButton SliderButton(string name, SettingsOptionView row, float min, float max)
        {
            // The row's inner group is switched to ToggleOnSelect whenever a slider is put in it.
            row.group.toggleBehavior = ToggleButtonGroup.ToggleBehavior.ToggleOnSelect;
            // The slider sits 200 px right of the row's centre, so a row at (960, 600) gets its
            // slider at (1160, 600).
            Vector3 at = row.transform.position + new Vector3(200f, 0f, 0f);
            var slider = Node(name, row.transform, at.x, at.y, 400, 60, typeof(Image), typeof(SliderToggleButton), typeof(Slider))
                .GetComponent<SliderToggleButton>();
            slider.group = row.group;
            slider.slider = slider.GetComponent<Slider>();
            slider.labelField = Label(slider.transform, name + "Value", "");
            // The handle area covers the slider's whole 400 × 60 rect, and the handle inside it is
            // 20 × 40.
            slider.handleContainer = (RectTransform)Node(name + "HandleArea", slider.transform, at.x, at.y, 400, 60).transform;
            slider.handleSizeRect = (RectTransform)Node(name + "Handle", slider.handleContainer, at.x, at.y, 20, 40).transform;
            slider.decimalPlaces = 1;
            slider.minValue = min;
            slider.maxValue = max;
            slider.sliderBehavior = SliderToggleButton.SliderBehavior.Floats;
            return slider;
        }

        public static DropdownToggleButtonChoices Choices(string name, Transform parent)
        {
            // A 400 × 360 box at (1160, 480) carrying the choices, a ScrollRect and
            // ScrollToSelected. It starts inactive.
            GameObject go = Node(name, parent, 1160, 480, 400, 360, typeof(DropdownToggleButtonChoices), typeof(ScrollRect), typeof(ScrollToSelected));
            go.SetActive(false);
            var choices = go.GetComponent<DropdownToggleButtonChoices>();
            choices.buttonGroup = Group(name + "Group", go.transform, Axis.Vertical);
            choices.buttonPool = Pool(name + "Pool", go.transform, 1160, 480, choices.buttonGroup);
            // Cancel is a plain UI Button, not a ToggleButton, placed below the list at y 320.
            choices.cancelButton = Node(name + "Cancel", go.transform, 1160, 320, 180, 60, typeof(Image), typeof(Button)).GetComponent<Button>();
            var scroll = go.GetComponent<ScrollRect>();
            // The viewport is the box itself and the content is the pool. Spawned choice buttons
            // are direct children of the pool, which meets SnapTo's requirement that its target be
            // a direct child of the content.
            scroll.viewport = (RectTransform)go.transform;
            scroll.content = (RectTransform)choices.buttonPool.transform;
            choices.scrollHelper = go.GetComponent<ScrollToSelected>();
            choices.scrollHelper.scrollRect = scroll;
            return choices;
        }
    }
}
