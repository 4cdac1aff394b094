/*
 * Builds the game's whole scene in code under one root that stays inactive until everything is
 * wired, so no component's Awake or OnEnable runs against half-built references. Build makes the
 * shared objects and views with Add and Part, storing cross-references by hand, and hands the
 * larger sections to BuildSound, BuildRoomList, BuildPaintView and BuildRewindViews. Fill then
 * gives every serialized reference still null a value by reflection, WireButtons adds the
 * remaining click listeners, and only then is the root activated. All helpers rely on sceneRoot,
 * which Build must set before its first Add.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TeldaVel.DrawingAndColoring.Logic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The host's part: builds the game's one scene, as the scene file would hold it. Every view, node and
/// shared object the components reference through their serialized fields is made here; what is not
/// wired by hand is filled by <see cref="Fill"/>: a shared game object already in the scene, else a new
/// child part of that type.
/// </summary>
public static class DrawGameScene
{
    /// <summary>
    /// Default parent for Add and the search scope of Fill, Make and WireButtons; Build replaces it
    /// on each call.
    /// </summary>
    private static Transform sceneRoot;

    /// <summary>Builds the scene under an inactive root, wires it, then activates it as a scene load does.</summary>
    public static GameStateController Build()
    {
        var root = new GameObject("Scene");
        // While this root is inactive, components added anywhere below it get their Awake deferred
        // until the root is activated at the end of Build.
        root.SetActive(false);
        sceneRoot = root.transform;

        var mainCamera = Add<Camera>("Main Camera");
        // The tag lets Camera.main find this camera.
        mainCamera.gameObject.tag = "MainCamera";
        mainCamera.orthographic = true;
        var eventSystem = Add<EventSystem>("EventSystem");

        var controller = Add<GameStateController>("GameStateController");
        Add<UserInfo>("UserInfo");
        Add<RoomDataPersistentCache>("RoomDataPersistentCache");
        BuildSound();

        var background = Add<FloatingBackground>("FloatingBackground");
        background.canvasGroup = background.gameObject.AddComponent<CanvasGroup>();
        background.mainCamera = mainCamera;

        var logo = Add<LogoSceneController>("LogoScene");
        controller.logoController = logo;

        var transition = Add<UIViewTransitionManager>("UIViewTransitionManager");
        transition.eventSystem = eventSystem;
        transition.background = background;
        var alert = Add<SimpleAlertView>("SimpleAlertView", false);
        alert.canvasGroup = alert.gameObject.AddComponent<CanvasGroup>();
        transition.alertView = alert;
        // The connecting spinner turns clockwise, a turn every two seconds, and shows while required.
        var connection = Add<ConnectionCircle>("ConnectionCircle");
        var spinner = Part<RotatingCircle>(connection, "Circle");
        spinner.cachedTransform = (RectTransform)spinner.transform;
        spinner.rotatingSpeed = -180f;
        // Starts hidden; ConnectionCircle turns it on and off through its require count.
        spinner.gameObject.SetActive(false);
        connection.circle = spinner.gameObject;
        Add<DialogMasks>("DialogMasks");
        // The dialog's buttons carry their labels: a hidden button's label is off screen with it.
        var dialog = Add<ErrorDialog>("ErrorDialog", false);
        // The assignment inside the call stores the new "Yes" button on the dialog and also makes
        // it the parent of the label created around it.
        dialog.yesText = Part<TextMeshProUGUI>(dialog.yesButton = Part<Button>(dialog, "Yes"), "Text");
        dialog.noText = Part<TextMeshProUGUI>(dialog.noButton = Part<Button>(dialog, "No"), "Text");

        // Start menu, with its start button and the privacy bar's links.
        var startMenu = Add<CanvasGroup>("StartMenu", false);
        transition.startMenu = startMenu;
        controller.startMenuView = startMenu.gameObject;
        controller.startMenuStartGameButton = Part<Button>(startMenu, "StartButton");
        Wire(controller.startMenuStartGameButton, transition.TransitionFromStartMenuToRoomList);
        controller.launchingTextRoot = new GameObject("Launching");
        controller.launchingTextRoot.transform.SetParent(startMenu.transform, false);
        // Part takes a component, so the plain GameObject is passed through its Transform.
        controller.launchingText = Part<TextMeshProUGUI>(controller.launchingTextRoot.GetComponent<Transform>(), "LaunchingText");
        // Parented under the start menu, so the bar appears and disappears with that view.
        var privacyBar = Add<PrivacyBar>("PrivacyBar", true, startMenu.transform);
        privacyBar.text = Part<TextMeshProUGUI>(privacyBar, "Text");
        // The TMP link tags carry the ids "user" and "privacy" that mark the two clickable spans
        // of the sentence.
        privacyBar.text.text = "我已阅读并同意<link=\"user\">《用户协议》</link>和<link=\"privacy\">《隐私政策》</link>";
        privacyBar.userWindow = Add<AgreementWindows>("UserAgreement", false);
        privacyBar.privacyWindow = Add<AgreementWindows>("PrivacyAgreement", false);
        transition.ageTipsWindow = Add<AgeTipsWindow>("AgeTipsWindow", true, startMenu.transform);
        controller.privacyWindow = Add<FirstPrivacyWindow>("FirstPrivacyWindow", false);

        BuildRoomList(transition);
        var settings = Add<RoomSettingsView>("RoomSettings", false);
        transition.roomSettings = settings.gameObject.AddComponent<CanvasGroup>();
        foreach (var name in new[] { "paintTimeNode", "dictionaryNode", "roundNode", "loopNode", "publicNode" })
        {
            var node = Part<RoomSettingsNode>(settings, name);
            // Each loop name must equal a public field of RoomSettingsView: GetField returns null
            // for any other name, and the SetValue call on null then throws.
            typeof(RoomSettingsView).GetField(name).SetValue(settings, node);
            // The assign callback stores the new button on the node after its listener is added.
            Wire(Part<Button>(node, "Left"), node.OnLeftClicked, b => node.leftButton = b);
            Wire(Part<Button>(node, "Right"), node.OnRightClicked, b => node.rightButton = b);
        }

        var chat = Add<ChatView>("ChatView", false);
        transition.chatView = chat;
        controller.chatView = chat;

        var timingClock = Add<TimingClock>("TimingClock", false);
        var waiting = Add<UserWaitingView>("UserWaitingView", false);
        // Sixteen slots, named "Waiting0" through "Waiting15", one per player of a full room.
        waiting.nodes = Nodes<UserWaitingNode>(waiting.transform, "Waiting", 16);

        var readyList = Add<ReadyListView>("ReadyListView", false);
        transition.readyList = readyList;
        readyList.timingClock = timingClock;
        readyList.layout = Part<GridLayoutGroup>(readyList, "Heads");
        // The heads are children of the grid layout, so it arranges them.
        readyList.headNodes = Nodes<ReadyListNode>(readyList.layout.transform, "Head", 16);
        foreach (var node in readyList.headNodes)
        {
            // Each head keeps a reference back to the view that owns it.
            node.parentView = readyList;
        }

        BuildPaintView(controller, transition);
        BuildRewindViews(controller, transition);

        // The pool of render textures for rewinds (one per player of a full room), and the
        // blank placeholder pictures for dropped players.
        controller.rtPool = Enumerable.Range(0, 16).Select(_ => new RenderTexture(256, 256, 0)).ToList();
        // Rendered into when a player's own texture is unavailable, alongside the four blank
        // sprites below named "Fallback0" to "Fallback3".
        controller.fallbackRT = new RenderTexture(256, 256, 0);
        controller.fallbackTextures = Enumerable.Range(0, 4).Select(i => BlankSprite("Fallback" + i)).ToArray();

        // Runs after all hand wiring, so it fills only fields still null and keeps every value set
        // above.
        Fill();
        WireButtons();
        // Activation runs Awake, OnEnable and later Start on the whole hierarchy at once, as
        // loading the scene would.
        root.SetActive(true);
        return controller;
    }

    /// <summary>The buttons of the views, each calling the handler its view offers.</summary>
    private static void WireButtons()
    {
        // Searches inactive objects too; First throws if no such component exists under the root.
        T Find<T>() where T : Component => sceneRoot.GetComponentsInChildren<T>(true).First();
        var dialog = Find<ErrorDialog>();
        Wire(dialog.yesButton, dialog.OnYesClicked);
        Wire(dialog.noButton, dialog.OnNoClicked);
        var ready = Find<ReadyListView>();
        Wire(Part<Button>(ready, "Ready"), ready.OnReadyButtonClicked);
        Wire(Part<Button>(ready, "Kick"), ready.OnKickButtonClicked);
        Wire(Part<Button>(ready, "Settings"), ready.OnSettingsButtonClicked);
        Wire(Part<Button>(ready, "Copy"), ready.OnCopyClicked);
        Wire(Part<Button>(ready, "Back"), ready.OnBackButtonClicked);
        foreach (var head in ready.headNodes)
        {
            // The Button is added to the head's own object, so the whole head is clickable.
            Wire(head.gameObject.AddComponent<Button>(), head.OnClick);
        }

        foreach (var node in Find<RewindView>().rewindNodes)
        {
            // Each rewind entry gets its own Report button, bound to that entry's handler.
            Wire(Part<Button>(node, "Report"), node.OnReportClicked);
        }

        var report = Find<ReportWindowView>();
        Wire(Part<Button>(report, "Report"), report.OnReportButtonClicked);
        Wire(Part<Button>(report, "Close"), report.OnCloseButtonClicked);
        var chat = Find<ChatView>();
        Wire(Part<Button>(chat, "Send"), chat.OnSendClicked);
        var search = Find<SearchRoomView>();
        Wire(Part<Button>(search, "Confirm"), search.OnConfirmClicked);
        Wire(Part<Button>(search, "Close"), search.OnCloseClicked);
        var privacy = Find<FirstPrivacyWindow>();
        Wire(Part<Button>(privacy, "Confirm"), privacy.OnConfirmClicked);
        // Both agreement windows made in Build get their own Close button here.
        foreach (var window in sceneRoot.GetComponentsInChildren<AgreementWindows>(true))
        {
            Wire(Part<Button>(window, "Close"), window.OnCloseClicked);
        }

        var settings = Find<RoomSettingsView>();
        Wire(Part<Button>(settings, "Confirm"), settings.OnConfirmClicked);
        Wire(Part<Button>(settings, "Cancel"), settings.OnCancelClicked);
        var answer = Find<PaintAnswerView>();
        Wire(Part<Button>(answer, "Confirm"), answer.OnConfirmInput);
    }

    private static void BuildSound()
    {
        var sound = Add<SoundController>("SoundController");
        // Enum.GetNames lists names in the order of the enum's values, so each list entry is a
        // child AudioSource named after its enum member.
        var musics = Enum.GetNames(typeof(SoundController.MusicType)).Select(n => Part<AudioSource>(sound, n)).ToList();
        var clips = Enum.GetNames(typeof(SoundController.SoundType)).Select(n => Part<AudioSource>(sound, n)).ToList();
        // The tracks loop and start silent and off: the controller turns one on as it fades in. The
        // sounds play once, when asked.
        foreach (var music in musics)
        {
            // A silent stereo clip of 44100 * 120 = 5,292,000 samples per channel at 44100 Hz,
            // that is two minutes of looping track.
            music.clip = AudioClip.Create(music.name, 44100 * 120, 2, 44100, false);
            music.loop = true;
            music.volume = 0;
            music.enabled = false;
        }
        foreach (var clip in clips)
        {
            // One-second mono clip: 44100 samples at 44100 Hz.
            clip.clip = AudioClip.Create(clip.name, 44100, 1, 44100, false);
            clip.playOnAwake = false;
        }
        // The field names must match SoundController's own fields; Set throws if none has that
        // name.
        Set(sound, "musics", musics);
        Set(sound, "soundClips", clips);
        // The scene's volumes: at the code's default of 0 no music could ever be heard.
        Set(sound, "musicVolume", 1f);
        Set(sound, "soundVolume", 1f);
    }

    private static void BuildRoomList(UIViewTransitionManager transition)
    {
        var roomList = Add<RoomListView>("RoomList", false);
        // The transition manager fades this view through the CanvasGroup added here.
        transition.roomList = roomList.gameObject.AddComponent<CanvasGroup>();
        roomList.transitionManager = transition;
        // The scene's refresh period: at the code's default of 0 the list would be fetched every frame.
        roomList.autoRefreshTime = 10f;
        roomList.emptyAlert = Part<TextMeshProUGUI>(roomList, "EmptyAlert");
        roomList.emptyAlert.text = "还没有房间，创建一个吧";
        // The three paging buttons share one handler and differ only in the offset passed: 0, -1
        // or 1.
        Wire(roomList.refreshButton = Part<Button>(roomList, "Refresh"), () => roomList.TryToRefresh(0));
        Wire(roomList.prevButton = Part<Button>(roomList, "Prev"), () => roomList.TryToRefresh(-1));
        Wire(roomList.nextButton = Part<Button>(roomList, "Next"), () => roomList.TryToRefresh(1));
        Wire(roomList.randomJoinButton = Part<Button>(roomList, "RandomJoin"), roomList.TryRandomStartGame);
        Wire(roomList.createButton = Part<Button>(roomList, "Create"), roomList.TryCreateRoom);
        Wire(Part<Button>(roomList, "Search"), roomList.OnSearchButtonClicked);
        Wire(Part<Button>(roomList, "Back"), roomList.QuitToStartMenu);
        // Ten rows named "Room0" to "Room9", converted to an array for the field's type.
        roomList.roomListNodes = Nodes<RoomListNode>(roomList.transform, "Room", 10).ToArray();
        foreach (var node in roomList.roomListNodes)
        {
            node.roomListView = roomList;
            // The Button sits on the row's own object, so the whole row is the click target.
            Wire(node.selfButton = node.gameObject.AddComponent<Button>(), node.OnSelfButtonClicked);
        }

        var search = Add<SearchRoomView>("SearchRoomView", false);
        // The search view reports back to the list it was opened from.
        search.roomListView = roomList;
    }

    private static void BuildPaintView(GameStateController controller, UIViewTransitionManager transition)
    {
        var paintView = Add<PaintView>("PaintView", false);
        transition.paintView = paintView;
        controller.paintView = paintView;

        // The drawing world (strokes, screenshot camera, fallback picture) is world space beside the
        // UI, so drawings are rendered for the rewind while the paint view is hidden. The drawing
        // root's first child takes the player's strokes.
        paintView.root = Part<Transform>(sceneRoot, "DrawingRoot");
        // Created before any other child of the drawing root, so it is that root's first child;
        // the line pool added below comes after it.
        var shapes = Part<Transform>(paintView.root, "Shapes");
        // Parented at the scene root, outside every UI view, so hiding the paint view leaves it
        // running.
        paintView.screenShotCamera = Part<Camera>(sceneRoot, "ScreenShotCamera");
        // The screenshot camera sees only the restored strokes and the fallback picture (layer 8), on
        // white, over the -5..5 square the paint data spans.
        paintView.screenShotCamera.orthographic = true;
        // A disabled camera draws nothing on its own each frame but still renders when its Render
        // method is called.
        paintView.screenShotCamera.enabled = false;
        paintView.screenShotCamera.clearFlags = CameraClearFlags.SolidColor;
        paintView.screenShotCamera.backgroundColor = Color.white;
        // 1 << 8 = 256, a mask holding layer 8 alone.
        paintView.screenShotCamera.cullingMask = 1 << 8;
        // Index 0 is the pen material and index 1 the marker; the tools made below follow the same
        // order.
        paintView.lineMaterials = new[] { new Material(Shader.Find("Pen")), new Material(Shader.Find("Marker")) };
        paintView.poolPenLine = Part<LineRendererPool>(paintView.root, "LinePool");
        // The inactive template sits on layer 8 so lines cloned from it are seen by the screenshot
        // camera, and draws in local space so lines move with their parent.
        var template = Part<LineRenderer>(paintView.poolPenLine, "Template");
        template.gameObject.SetActive(false);
        template.gameObject.layer = 8;
        template.useWorldSpace = false;
        template.sharedMaterial = paintView.lineMaterials[0];
        // The pool's template field is set by reflection by name.
        Set(paintView.poolPenLine, "template", template);
        // Hidden and on layer 8, so only the screenshot camera can show it once it is enabled.
        paintView.fallback2DRenderer = Part<SpriteRenderer>(sceneRoot, "Fallback");
        paintView.fallback2DRenderer.enabled = false;
        paintView.fallback2DRenderer.gameObject.layer = 8;

        var manager = Add<GameManager>("DrawingManager");
        manager.shapesContainer = shapes;
        // The ColorManager lives on the manager's object and is shared with the paint canvas.
        manager.colorManager = manager.gameObject.AddComponent<ColorManager>();
        controller.drawManager = manager;

        var canvas = Add<PaintCanvas>("PaintCanvas", false, paintView.transform);
        paintView.paintCanvas = canvas;
        canvas.manager = manager;
        canvas.colorManager = manager.colorManager;
        // The UIEvents component is added to the manager's object, not to the canvas.
        canvas.uiEvents = manager.gameObject.AddComponent<UIEvents>();
        // Tool "Pen0" gets the pen material and "Pen1" the marker, one tool per material.
        canvas.pens = paintView.lineMaterials.Select((m, i) =>
        {
            var tool = Part<Tool>(canvas, "Pen" + i);
            tool.material = m;
            return tool;
        }).ToList();
        // Three stroke widths, 0.05, 0.1 and 0.2, as children "Size0" to "Size2".
        canvas.sizes = new[] { 0.05f, 0.1f, 0.2f }.Select((w, i) =>
        {
            var size = Part<ThicknessSize>(canvas, "Size" + i);
            size.value = w;
            return size;
        }).ToList();
        Wire(Part<Button>(canvas, "Confirm"), () => canvas.SendPaintToServer(true));
        canvas.alertView = Add<PaintAlert>("PaintAlert", false, paintView.transform);
        canvas.alertView.canvasGroup = canvas.alertView.gameObject.AddComponent<CanvasGroup>();

        paintView.answerView = Add<PaintAnswerView>("PaintAnswerView", false, paintView.transform);
        paintView.answerView.rt = new RenderTexture(256, 256, 0);
        var select = paintView.selectWordView = Add<SelectWordView>("SelectWordView", false, paintView.transform);
        select.wordButtons = new List<Button>();
        select.wordTexts = new List<TextMeshProUGUI>();
        for (int i = 0; i < 3; i++)
        {
            // The copy is needed because a for loop's variable is shared by every lambda: without
            // it each of the three buttons would call OnWordClicked(3) once the loop ends.
            int index = i;
            var button = Part<Button>(select, "Word" + i);
            Wire(button, () => select.OnWordClicked(index));
            select.wordButtons.Add(button);
            select.wordTexts.Add(Part<TextMeshProUGUI>(button, "Text"));
        }
    }

    private static void BuildRewindViews(GameStateController controller, UIViewTransitionManager transition)
    {
        var report = Add<ReportWindowView>("ReportWindowView", false);
        report.rtTemplate = new RenderTexture(256, 256, 0);
        // Each toggle is named after the label it shows; the first one becomes the default.
        report.allToggles = new[] { "其他", "色情", "广告", "辱骂" }.Select(label =>
        {
            var toggle = Part<Toggle>(report, label);
            Part<TextMeshProUGUI>(toggle, "Label").text = label;
            return toggle;
        }).ToArray();
        report.defaultToggle = report.allToggles[0];

        var rewind = Add<RewindView>("RewindView", false);
        transition.rewindView = rewind;
        rewind.scrollRect = Part<ScrollRect>(rewind, "Scroll");
        // The sixteen entries are made as direct children of the scroll rect.
        rewind.rewindNodes = Nodes<RewindNode>(rewind.scrollRect.transform, "Entry", 16);
        foreach (var node in rewind.rewindNodes)
        {
            node.thisTransform = (RectTransform)node.transform;
            node.canvasGroup = node.gameObject.AddComponent<CanvasGroup>();
            node.reportWindow = report;
            // Hidden until the rewind fills them: it fills the first hidden entry.
            node.gameObject.SetActive(false);
        }

        var rate = Add<RewindRateView>("RewindRateView", false);
        transition.rewindRateView = rate;
        rate.votingIcons = Enumerable.Range(0, 16).Select(i => Part<Image>(rate, "Vote" + i)).ToList();
        // The assign callback adds an Image to the button's object and stores that Image as the
        // view's vote button.
        Wire(Part<Button>(rate, "VoteUpButton"), () => rate.OnVoteClicked(true), b => rate.voteUpButton = b.gameObject.AddComponent<Image>());
        Wire(Part<Button>(rate, "VoteDownButton"), () => rate.OnVoteClicked(false), b => rate.voteDownButton = b.gameObject.AddComponent<Image>());

        var choose = Add<RewindChooseView>("RewindChooseView", false);
        transition.rewindChooseView = choose;
        choose.layout = Part<GridLayoutGroup>(choose, "Paints");
        choose.paintToggles = choose.layout.gameObject.AddComponent<ToggleGroup>();
        // With switch-off allowed, the group lets every toggle be off while keeping at most one
        // on.
        choose.paintToggles.allowSwitchOff = true;
        choose.paints = Nodes<RewindChooseNode>(choose.layout.transform, "Paint", 16);
        foreach (var node in choose.paints)
        {
            node.interactionButton = node.gameObject.AddComponent<Toggle>();
            node.interactionButton.group = choose.paintToggles;
            // Each node's handler listens to its own toggle's value changes.
            node.interactionButton.onValueChanged.AddListener(node.OnToggleValueChanged);
        }
        Wire(choose.rewardButton = Part<Button>(choose, "Reward"), choose.OnConfirmButtonClicked);

        var rank = Add<RewindRankView>("RewindRankView", false);
        transition.rewindRankView = rank;
        var list = Part<Transform>(rank, "Ranks");
        // Four fixed slots "No1" to "No4" share the "Ranks" parent with the sixteen rank nodes.
        rank.number1 = Part<Transform>(list, "No1");
        rank.number2 = Part<Transform>(list, "No2");
        rank.number3 = Part<Transform>(list, "No3");
        rank.number4 = Part<Transform>(list, "No4");
        rank.rankNodes = Nodes<RewardRankNode>(list, "Rank", 16);
        Wire(Part<Button>(rank, "Back"), rank.OnBackClicked);
    }

    /// <summary>
    /// Fills every serialized reference field left null on the game's components: a shared game
    /// object already in the scene (one ErrorDialog, one ConnectionCircle, ...), else a new child part
    /// of that type; blank placeholders stand in for materials, sprites and textures.
    /// </summary>
    private static void Fill()
    {
        // Components already handled, so each is scanned once even though the hierarchy is walked
        // again.
        var done = new HashSet<Component>();
        // Repeats because Make can create new game components whose own fields also need filling.
        // For example, pass one scans every component and Make adds part X; pass two scans only X;
        // pass three finds nothing new and ends the loop.
        for (bool more = true; more;)
        {
            more = false;
            // The list is a snapshot because Make adds objects to the hierarchy during the pass.
            foreach (var component in sceneRoot.GetComponentsInChildren<MonoBehaviour>(true).ToList())
            {
                // Unity and library components are skipped; only the game's own types are filled.
                if (!done.Add(component) || !IsGame(component.GetType()))
                {
                    continue;
                }

                more = true;
                // DeclaredOnly returns each class's own fields, so the walk up to MonoBehaviour is
                // what reaches private fields declared in base classes.
                for (var type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Follows Unity's serialization rule: public or marked SerializeField, and
                        // not NonSerialized. A Unity object that compares equal to null through
                        // Unity's overloaded == counts as empty too.
                        if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsNotSerialized &&
                            (field.GetValue(component) is not { } value || value is UnityEngine.Object o && o == null))
                        {
                            var made = Make(field.FieldType, component, field.Name);
                            // Make returns null for types it cannot build, and those fields keep
                            // their value.
                            if (made != null)
                            {
                                field.SetValue(component, made);
                            }
                        }
                    }
                }
            }
        }
    }

    private static object Make(Type type, Component owner, string name)
    {
        if (type == typeof(GameObject))
        {
            // A GameObject field gets a new child of the owner, named after the field.
            var go = new GameObject(name);
            go.transform.SetParent(owner.transform, false);
            return go;
        }

        if (type == typeof(CanvasGroup) && name == "canvasGroup")
        {
            // A field named canvasGroup reuses the owner's own CanvasGroup, or adds one to the
            // owner, rather than making a child.
            return owner.GetComponent<CanvasGroup>() ?? owner.gameObject.AddComponent<CanvasGroup>();
        }

        if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
        {
            // The && binds tighter than the ||s. Shared types are game types other than
            // RandomSample, EventSystem, and types in GameManager's namespace; they reuse the
            // first instance found under the root, subclasses included, or else get one new object
            // at the root. Other types always get a new child of the owner.
            var shared = IsGame(type) && type != typeof(RandomSample) || type == typeof(EventSystem) || typeof(GameManager).Namespace == type.Namespace;
            var existing = shared ? sceneRoot.GetComponentsInChildren<Component>(true).FirstOrDefault(type.IsInstanceOfType) : null;
            return existing ?? Part(type, shared ? sceneRoot : owner.transform, name);
        }

        // Unity's serializer never leaves an array of serializable values null: it loads empty.
        if (type.IsArray && type.GetElementType().IsSerializable) return Array.CreateInstance(type.GetElementType(), 0);
        // Sprites get a blank sprite and materials a new material whose shader is looked up by the
        // field's name.
        if (type == typeof(Sprite)) return BlankSprite(name);
        if (type == typeof(Material)) return new Material(Shader.Find(name));
        if (type == typeof(RenderTexture)) return new RenderTexture(256, 256, 0);
        // Any other type yields null, and Fill then leaves the field as it was.
        return null;
    }

    /// <summary>
    /// Game types are those in the global namespace of the assembly that holds GameStateController.
    /// </summary>
    private static bool IsGame(Type type) => type.Namespace == null && type.Assembly == typeof(GameStateController).Assembly;

    private static T Add<T>(string name, bool active = true, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        // The object is parented before its component is added, so when the object or the root is
        // inactive the component's Awake waits for activation.
        go.transform.SetParent(parent ?? sceneRoot, false);
        go.SetActive(active);
        return go.AddComponent<T>();
    }

    private static T Part<T>(Component owner, string name) where T : Component => (T)Part(typeof(T), owner.transform, name);

    private static Component Part(Type type, Transform parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        // Transform cannot be added with AddComponent, so the new object's own transform is
        // returned for it.
        return type == typeof(Transform) || type == typeof(RectTransform) ? go.transform : go.AddComponent(type);
    }

    private static List<T> Nodes<T>(Transform parent, string name, int count) where T : Component =>
        Enumerable.Range(0, count).Select(i => (T)Part(typeof(T), parent, name + i)).ToList();

    private static void Wire(Button button, UnityAction onClick, Action<Button> assign = null)
    {
        button.onClick.AddListener(onClick);
        // The listener is added first; the optional callback then stores the button wherever the
        // caller needs it.
        assign?.Invoke(button);
    }

    private static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

    private static Sprite BlankSprite(string name)
    {
        // A sprite covering the whole 64 by 64 texture, with its pivot at the centre.
        var sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }
}
