/*
 * Builds the whole game scene in code and offers path lookup over it for the command loop. Load
 * hands Build to Engine.Load, so every object, component and inspector field is wired while
 * loading is set, and only afterwards do the active behaviours get Awake and OnEnable. Their
 * Starts then run on the first frame in the order the components were added. Prefabs are parented
 * under Engine.Assets, which is never active in the hierarchy, so their behaviours wake only in
 * the copies Instantiate makes. Clicks are wired as persistent listeners, which RemoveAllListeners
 * keeps and Instantiate copies.
 */
using System;
using System.Linq;
using System.Reflection;
using SimpleWebBrowser;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The desktop scene that Unity would load: its objects with the game's components, their inspector
/// fields and the buttons the scene wires. Components are added in the order their Starts need.
/// </summary>
public static class DesktopScene
{
    public static void Load() => Engine.Load(Build);

    /// <summary>An object by its path from a scene root, e.g. "Canvas/Taskbar/TaskButton"; "Name#2" is the second of that name.</summary>
    public static GameObject Find(string path)
    {
        Transform current = null;
        // Walks the path one segment at a time. The first segment picks among the scene roots,
        // which exclude Engine.Assets, so prefabs can't be reached. Later segments pick among the
        // children of the previous match, inactive ones included.
        foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] nameAndIndex = part.Split('#');
            var candidates = current == null ? Engine.Roots.Select(o => o.transform) : current.Cast<Transform>();
            // The number after '#' is 1-based: "Button#2" takes index 1, the second child named
            // Button. "#0" gives index -1, for which ElementAtOrDefault returns null, and a
            // non-number makes int.Parse throw.
            current = candidates.Where(t => t.name == nameAndIndex[0]).ElementAtOrDefault(nameAndIndex.Length > 1 ? int.Parse(nameAndIndex[1]) - 1 : 0);
            // A segment with no match ends the walk with null; an empty path never enters the loop
            // and so also yields null.
            if (current == null) return null;
        }
        return current?.gameObject;
    }

    /// <summary>
    /// Parents before setting activity; inside Build, ActivationChanged returns at once because
    /// loading is set, so neither step wakes anything.
    /// </summary>
    static GameObject Node(string name, Transform parent, bool active = true)
    {
        var node = new GameObject(name);
        if (parent != null) node.transform.SetParent(parent);
        node.SetActive(active);
        return node;
    }

    static TextMeshProUGUI Text(string name, Transform parent, string text = "")
    {
        TextMeshProUGUI label = Node(name, parent).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// Every button gets an Image and a Button, then optionally a TooltipUser and a child named
    /// "Text" holding the label. A null label leaves no text child, while "" makes an empty one
    /// that later code can fill through GetComponentInChildren&lt;TextMeshProUGUI&gt;.
    /// </summary>
    static GameObject ButtonNode(string name, Transform parent, string label = null, UnityAction wiring = null, bool tooltip = false)
    {
        GameObject node = Node(name, parent);
        node.AddComponent<Image>();
        Button button = node.AddComponent<Button>();
        if (tooltip) node.AddComponent<TooltipUser>();
        if (label != null) Text("Text", node.transform, label);
        // Persistent wiring runs before listeners added at runtime, survives RemoveAllListeners
        // and is carried into Instantiate copies.
        if (wiring != null) button.onClick.AddPersistentListener(wiring);
        return node;
    }

    /// <summary>
    /// Writes a field by name through reflection, reaching non-public fields too. GetField searches
    /// the object's runtime type, so a misspelled name, or a private field declared on a base
    /// class, gives null and SetValue then throws NullReferenceException.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// Loads a text file from the Resources folder by path without extension; a missing file gives
    /// null, which is assigned to the field unchecked.
    /// </summary>
    static TextAsset Asset(string path) => Resources.Load<TextAsset>(path);
    /// <summary>
    /// Makes a new sprite carrying only a name; nothing is loaded.
    /// </summary>
    static Sprite Art(string name) => new Sprite { name = name };

    /// <summary>
    /// Every window is a child of the program area with an Icon whose two sprites are named after
    /// the window, e.g. "Chat_normal" and "Chat_active". Only when a desktop object is passed does
    /// the window get a CloseButton: its CloseProgram is told that desktop, and its click calls
    /// closeProgramKlick. The desktop window itself passes null and so has no close button.
    /// </summary>
    static GameObject Window(string name, Transform programArea, GameObject desktop)
    {
        GameObject window = Node(name, programArea);
        Icon icon = window.AddComponent<Icon>();
        icon.Icon_Normal = Art(name + "_normal");
        icon.Icon_Active = Art(name + "_active");
        if (desktop != null)
        {
            GameObject close = ButtonNode("CloseButton", window.transform, "X");
            CloseProgram closeProgram = close.AddComponent<CloseProgram>();
            closeProgram.DesktopGo = desktop;
            close.GetComponent<Button>().onClick.AddPersistentListener(closeProgram.closeProgramKlick);
        }
        return window;
    }

    /// <summary>
    /// Runs inside Engine.Load, so nothing here may rely on Awake or Start having run; all links
    /// are plain field assignments that the behaviours read later. Engine.Frame starts behaviours
    /// in the order they were added, which is why the global components come first and some
    /// components are added further down than the object they sit on.
    /// </summary>
    static void Build()
    {
        Transform assets = Engine.Assets.transform;

        // Global code
        GameObject globalCode = Node("GlobalCode", null);
        // ProgramSupervisor goes first and is handed StoryManager here, because the dashboards'
        // Starts fetch StoryManager through ProgramSupervisor and read its current problem.
        ProgramSupervisor supervisor = globalCode.AddComponent<ProgramSupervisor>();
        StoryManager storyManager = globalCode.AddComponent<StoryManager>();
        supervisor.StoryManager = storyManager;
        Achievments achievments = globalCode.AddComponent<Achievments>();
        StoryPhaseTwo phaseTwo = globalCode.AddComponent<StoryPhaseTwo>();
        // Disabled from the start. Because its object is active, it is still awoken at load, but
        // it gets no OnEnable, Start or Update until enabled is set to true.
        phaseTwo.enabled = false;

        AudioManager audioManager = Node("AudioManager", null).AddComponent<AudioManager>();
        // Two named sounds at full volume, each with a clip that has only a name and the default
        // length.
        audioManager.sounds = new[] { "EMailNotification", "ChatNotification" }
            .Select(name => new Sound { name = name, clip = new AudioClip { name = name }, volume = 1 }).ToArray();

        GameObject tooltip = Node("Tooltip", null);
        tooltip.AddComponent<TooltipController>();
        GameObject tooltipCanvas = Node("TooltipCanvas", tooltip.transform);
        tooltipCanvas.AddComponent<Canvas>();
        Text("Text", Node("TooltipContainer", tooltipCanvas.transform).transform).gameObject.AddComponent<LayoutElement>();

        Transform canvas = Node("Canvas", null).transform;
        // The notification preview is a button with no label and no wiring, carrying separate
        // Header and Content texts; its click does nothing unless a listener is added at runtime.
        SystemNotificationController notifications = Node("SystemNotifications", canvas).AddComponent<SystemNotificationController>();
        notifications.MessagePreviewContainer = ButtonNode("MessagePreview", canvas, null, null);
        notifications.MessagePreviewHeader = Text("Header", notifications.MessagePreviewContainer.transform).gameObject;
        notifications.MessagePreviewContent = Text("Content", notifications.MessagePreviewContainer.transform).gameObject;

        // Prefabs
        GameObject WithIndicator(GameObject button)
        {
            // The Indicator child starts inactive and holds the Count text, so a button shows no
            // count until something activates it.
            MessageIndicatorController indicator = button.AddComponent<MessageIndicatorController>();
            indicator.Indicator = Node("Indicator", button.transform, false);
            indicator.Count = Text("Count", indicator.Indicator.transform);
            return button;
        }
        // The two plain button prefabs are both named "Button" and differ only in the TooltipUser;
        // their empty label gives each copy a text child to fill.
        GameObject taskbarButtonPrefab = WithIndicator(ButtonNode("TaskbarButton", assets, null, null, true));
        GameObject textButtonPrefab = ButtonNode("Button", assets, "");
        GameObject tooltipButtonPrefab = ButtonNode("Button", assets, "", null, true);

        // The end screen is Canvas/PopupFrame with Title, Text and a ButtonGroup of two labelled
        // buttons without wiring. StoryManager and StoryPhaseTwo both get this one prefab, each
        // with its own end screen data asset.
        GameObject endScreenPrefab = Node("EndScreen", assets);
        Transform popupFrame = Node("PopupFrame", Node("Canvas", endScreenPrefab.transform).transform).transform;
        Text("Title", popupFrame);
        Text("Text", popupFrame);
        Transform endButtons = Node("ButtonGroup", popupFrame).transform;
        ButtonNode("phase2_button", endButtons, "Betriebsphase starten");
        ButtonNode("summary_button", endButtons, "Zusammenfassung");

        GameObject summaryPrefab = Node("Summary", assets);
        Text("Title", summaryPrefab.transform, "Zusammenfassung der Entscheidungen");
        summaryPrefab.AddComponent<StoryNodeSummaryContainer>().List = Text("List", summaryPrefab.transform);

        GameObject incidentPrefab = Node("IncidentDialog", assets);
        Transform incidentFrame = Node("PopupFrame", Node("Canvas", incidentPrefab.transform).transform).transform;
        Text("Title", incidentFrame);
        Text("Text", incidentFrame);
        ButtonNode("MinimizeButton", incidentFrame, "_");
        Node("ButtonGroup", incidentFrame);

        GameObject achievementRowPrefab = Node("AchievementRow", assets);
        achievementRowPrefab.AddComponent<Image>();
        // A subtree search lists the row root before its children, so
        // GetComponentInChildren<Image> on a row finds the root's Image, not the icon's.
        Node("Icon", achievementRowPrefab.transform).AddComponent<Image>();
        Text("Title", achievementRowPrefab.transform);
        Text("Description", achievementRowPrefab.transform);

        GameObject dashboardP2Prefab = Node("DashboardP2", assets);
        // DashP2Base and DashP2Extension share the prefab root. Their Awake runs only when the
        // prefab is instantiated, and Instantiate points these fields at the copy's own children.
        DashP2Base dashP2 = dashboardP2Prefab.AddComponent<DashP2Base>();
        DashP2Extension dashP2Extension = dashboardP2Prefab.AddComponent<DashP2Extension>();
        dashP2.Money = Text("Money", dashboardP2Prefab.transform);
        dashP2.Users = Text("Users", dashboardP2Prefab.transform);
        dashP2.Rating = Text("Rating", dashboardP2Prefab.transform);
        dashP2.Income = Text("Income", dashboardP2Prefab.transform);
        dashP2.Date = Text("Date", dashboardP2Prefab.transform);
        dashP2.PauseButton = ButtonNode("PauseButton", dashboardP2Prefab.transform, "Pause");
        dashP2.FastForwardButton = ButtonNode("FastForwardButton", dashboardP2Prefab.transform, "Vorspulen");
        // Each of these buttons holds two Images, its own and this child's; a search from the
        // button finds its own first.
        Node("Image", dashP2.PauseButton.transform).AddComponent<Image>();
        Node("Image", dashP2.FastForwardButton.transform).AddComponent<Image>();
        // The Slider sits on RatingTester itself and the Toggle on its child. The host's set
        // command therefore takes a number on RatingTester and true or false on
        // RatingTester/Toggle.
        dashP2.ratingTester = Node("RatingTester", dashboardP2Prefab.transform);
        dashP2.ratingTester.AddComponent<Slider>();
        Node("Toggle", dashP2.ratingTester.transform).AddComponent<Toggle>();
        Text("ratings_short", dashP2.ratingTester.transform);
        Text("ratings_detail", dashP2.ratingTester.transform);
        // Extension starts inactive and holds the timer list, so timer entries are visible only
        // while it is active.
        dashP2.Extension = Node("Extension", dashboardP2Prefab.transform, false);
        dashP2Extension.TimerList = Node("Timers", dashP2.Extension.transform);
        // TimerEntry is its own asset, not a child of the dashboard prefab, so a copied dashboard
        // still points at this original. Its root has a Button but no Image, so the first Image
        // found in an entry is the Icon, which DashP2Extension fills with the timer's sprite.
        dashP2Extension.TimerEntryPrefab = Node("TimerEntry", assets);
        dashP2Extension.TimerEntryPrefab.AddComponent<Button>();
        Node("Icon", dashP2Extension.TimerEntryPrefab.transform).AddComponent<Image>();
        Text("Text", dashP2Extension.TimerEntryPrefab.transform);
        dashP2Extension.iconTask = Art("iconTask");
        dashP2Extension.iconUserRateUp = Art("iconUserRateUp");
        dashP2Extension.iconUserRateDown = Art("iconUserRateDown");
        dashP2Extension.iconIncomeUp = Art("iconIncomeUp");
        dashP2Extension.iconIncomeDown = Art("iconIncomeDown");

        // Taskbar, dashboard and program windows
        GameObject dashboardP1 = Node("DashboardP1", canvas);
        // Added before the Taskbar and DashP1Extension, so it starts before them. Its Start reads
        // StoryManager, which started earlier still.
        DashP1Base dashP1 = dashboardP1.AddComponent<DashP1Base>();
        dashP1.Title = Text("Title", dashboardP1.transform);
        dashP1.Title.gameObject.AddComponent<TooltipUser>();
        dashP1.Money = Text("Money", dashboardP1.transform);
        dashP1.Time = Text("Time", dashboardP1.transform);
        dashP1.Extension = Node("Extension", dashboardP1.transform, false);

        GameObject taskbarNode = Node("Taskbar", canvas);
        // The taskbar button prefab carries a message indicator, and so does the notification
        // button built in place here. The menu button gets its toggle wiring only further down,
        // once the menu exists.
        Taskbar taskbar = taskbarNode.AddComponent<Taskbar>();
        taskbar.buttonPrefab = taskbarButtonPrefab;
        taskbar.programIconList = Node("ProgramIcons", taskbarNode.transform);
        taskbar.dateField = Text("Date", taskbarNode.transform).gameObject;
        taskbar.rightSide = Node("RightSide", taskbarNode.transform);
        taskbar.notificationBarButton = WithIndicator(ButtonNode("TaskButton", taskbar.rightSide.transform, null, null, true));
        taskbar.menuButton = ButtonNode("MenuButton", taskbar.rightSide.transform, "Menü");
        taskbar.TooltipLoesung = Node("TooltipLoesung", taskbarNode.transform, false);
        taskbar.TooltipLoesung.AddComponent<Image>();
        Text("Text", taskbar.TooltipLoesung.transform, "Neue Lösung verfügbar!");

        // Added to DashboardP1 only after the Taskbar, so its Start, which reports the initially
        // revealed solutions, runs after the Taskbar's. Solution buttons are copies of the tooltip
        // button prefab, because CreateSolutionButton reads its TooltipUser.
        DashP1Extension dashP1Extension = dashboardP1.AddComponent<DashP1Extension>();
        dashP1Extension.SolutionButtonPrefab = tooltipButtonPrefab;
        dashP1Extension.SolutionList = Node("Solutions", dashP1.Extension.transform);

        // Window order fixes sibling order under Programs; the desktop window is passed to the
        // others so their close buttons know it.
        Transform programArea = Node("Programs", canvas).transform;
        taskbar.programArea = programArea.gameObject;
        GameObject desktopWindow = Window("Desktop", programArea, null);
        GameObject mailWindow = Window("E-Mail", programArea, desktopWindow);
        GameObject chatWindow = Window("Chat", programArea, desktopWindow);
        GameObject browserWindow = Window("Browser", programArea, desktopWindow);
        GameObject monitoringWindow = Window("Monitoring", programArea, desktopWindow);

        // The phase two manual button starts hidden; the same object is handed to StoryPhaseTwo at
        // the end of Build.
        DesktopProgram desktop = desktopWindow.AddComponent<DesktopProgram>();
        desktop.BrowserGo = browserWindow;
        desktop.ButtonAnleitung = ButtonNode("Anleitung", desktopWindow.transform, "Anleitung");
        desktop.ButtonAnleitungP2 = ButtonNode("Anleitung Phase2", desktopWindow.transform, "Anleitung Phase 2");
        desktop.ButtonAnleitungP2.SetActive(false);

        EMailProgram mail = mailWindow.AddComponent<EMailProgram>();
        mail.EMailsFile = Asset("EMails");
        mail.SelectedColor = new Color(0.8f, 0.89f, 0.96f);
        mail.NormalColor = Color.white;
        Transform folders = Node("Folders", mailWindow.transform).transform;
        mail.InboxButton = ButtonNode("Inbox", folders, "Posteingang");
        mail.SentButton = ButtonNode("Sent", folders, "Gesendet");
        mail.SpamButton = ButtonNode("Spam", folders, "Spam");
        mail.ToggleReadButton = ButtonNode("ToggleRead", folders, "Gelesene ein/aus");
        mail.EMailList = Node("List", mailWindow.transform);
        GameObject mailView = Node("MailView", mailWindow.transform);
        mail.EMailArea = mailView;
        mail.TooltipSpam = Node("TooltipSpam", mailWindow.transform, false);
        mail.TooltipSpam.AddComponent<Image>();
        Text("Text", mail.TooltipSpam.transform, "In den Spam-Ordner verschoben");
        EMailArea area = mailView.AddComponent<EMailArea>();
        area.Header = Text("Header", mailView.transform).gameObject;
        area.From = Text("From", mailView.transform).gameObject;
        area.To = Text("To", mailView.transform).gameObject;
        area.Time = Text("Time", mailView.transform).gameObject;
        // UnityEvent.Invoke runs persistent calls first. So this wiring shows the spam notice and
        // calls RemoveSpamInfoAfterTime(2) before any listener EMailArea adds at runtime.
        area.SpamButton = ButtonNode("SpamButton", mailView.transform, "Spam", () =>
        {
            mail.TooltipSpam.SetActive(true);
            mail.RemoveSpamInfoAfterTime(2);
        });
        area.BackButton = ButtonNode("BackButton", mailView.transform, "Zurück");
        area.Content = Node("Content", mailView.transform);
        area.Content.AddComponent<WebBrowser2D>();
        // The entry's Background is its own root, so Button and Image sit on one object, and
        // Instantiate remaps Background to the copy's root.
        mail.EMailListEntryPrefab = Node("EMailListEntry", assets);
        mail.EMailListEntryPrefab.AddComponent<Button>();
        EMailListEntry entry = mail.EMailListEntryPrefab.AddComponent<EMailListEntry>();
        entry.Background = mail.EMailListEntryPrefab;
        entry.Background.AddComponent<Image>();
        entry.Header = Text("Header", entry.transform).gameObject;
        entry.Date = Text("Date", entry.transform).gameObject;
        entry.From = Text("From", entry.transform).gameObject;

        ChatProgram chat = chatWindow.AddComponent<ChatProgram>();
        chat.ContactList = Node("Contacts", chatWindow.transform);
        GameObject scroll = Node("Scroll", chatWindow.transform);
        chat.ScrollRectInstance = scroll.AddComponent<ScrollRect>();
        chat.Content = Node("Messages", scroll.transform);
        chat.Box = Node("Box", chatWindow.transform);
        chat.Box.AddComponent<Image>();
        chat.Text = Text("Text", chatWindow.transform, "Antwort wählen:").gameObject;
        chat.AnswerButton = ButtonNode("Answer", chatWindow.transform, "");
        chat.NextAnswer = ButtonNode("Next", chatWindow.transform, ">");
        chat.PreviousAnswer = ButtonNode("Previous", chatWindow.transform, "<");
        chat.AnswerIndicatorArea = Node("AnswerIndicators", chatWindow.transform);
        chat.AnswerIndicatorPrefab = Node("AnswerIndicator", assets);
        chat.AnswerIndicatorPrefab.AddComponent<Image>();
        // The message prefab holds two texts, Text before Shadow, so a child search for
        // TextMeshProUGUI finds Text.
        chat.MessagePrefab = Node("Message", assets);
        chat.MessagePrefab.AddComponent<Image>();
        Text("Text", chat.MessagePrefab.transform);
        Text("Shadow", chat.MessagePrefab.transform);
        // Contact buttons add a Picture and an inactive UnreadIndicator to the plain button
        // layout; their label is the empty "Text" child.
        chat.ButtonPrefab = ButtonNode("Contact", assets, "");
        Node("Picture", chat.ButtonPrefab.transform).AddComponent<Image>();
        Node("UnreadIndicator", chat.ButtonPrefab.transform, false).AddComponent<Image>();
        chat.Textleft = Art("Textleft");
        chat.PictureAndi = Art("PictureAndi");
        chat.PictureNiklas = Art("PictureNiklas");
        chat.PictureMartin = Art("PictureMartin");

        // Browser and Monitoring share the text button prefab for their favourites; WebsiteList
        // goes through Set, which reaches non-public fields as well.
        BrowserProgram browser = browserWindow.AddComponent<BrowserProgram>();
        desktop.Browser = browser;
        Set(browser, "WebsiteList", Asset("Websites"));
        browser.favoritesArea = Node("Favourites", browserWindow.transform);
        browser.buttonPrefab = textButtonPrefab;
        browser.WebBrowser = Node("Page", browserWindow.transform).AddComponent<WebBrowser2D>();

        // Every Monitoring field goes through Set. A name that doesn't match throws out of Build,
        // and Engine.Load then skips its Awake pass, so no behaviour in the scene is awoken.
        MonitoringProgram monitoring = monitoringWindow.AddComponent<MonitoringProgram>();
        Set(monitoring, "WebsiteList", Asset("MonitoringPages"));
        Set(monitoring, "favoritesArea", Node("Favourites", monitoringWindow.transform));
        Set(monitoring, "buttonPrefab", textButtonPrefab);
        Set(monitoring, "Browser", Node("Page", monitoringWindow.transform).AddComponent<WebBrowser2D>());
        // Logs starts inactive, with its text box inside.
        GameObject logs = Node("Logs", monitoringWindow.transform, false);
        Set(monitoring, "logsContent", logs);
        Set(monitoring, "logTextbox", Text("Text", logs.transform).gameObject);

        // Screens
        GameObject startScreen = Node("StartScreen", canvas, false);
        // The start screen is built inactive; StoryManager gets a reference to it below.
        Text("Title", startScreen.transform, "PictureIT");
        Text("Text", startScreen.transform, "Sie gründen einen kleinen Hosting-Anbieter. Treffen Sie die Entscheidungen im Aufgaben-Dashboard.");
        // Hides the start screen, then has ProgramSupervisor switch to the desktop window.
        UnityAction startGame = () =>
        {
            startScreen.SetActive(false);
            supervisor.SwitchToProgram(desktopWindow);
        };
        ButtonNode("StartButton", startScreen.transform, "Spiel starten", startGame);
        // Runs the normal start first, so the switch to the desktop happens before LaunchPhaseTwo.
        ButtonNode("Phase2Button", startScreen.transform, "Direkt zur Betriebsphase", () =>
        {
            startGame();
            storyManager.LaunchPhaseTwo();
        });

        GameObject popup = Node("AchievementPopup", canvas, false);
        popup.AddComponent<Image>();
        Node("Icon", popup.transform).AddComponent<Image>();
        Text("Title", popup.transform);

        GameObject lessons = Node("LessonsLearned", canvas, false);
        Text("Title", lessons.transform, "Erkenntnisse");
        LessonsLearnedController lessonsController = lessons.AddComponent<LessonsLearnedController>();
        lessonsController.List = Text("List", lessons.transform);
        // Closing goes through the controller's Show(false) rather than deactivating the object
        // directly.
        ButtonNode("CloseButton", lessons.transform, "X", () => lessonsController.Show(false));

        GameObject menu = Node("Menu", canvas, false);
        GameObject lessonsButton = ButtonNode("LessonsButton", menu.transform, "Erkenntnisse", () => lessonsController.Show(true));
        // Starts non-interactable, so the click command refuses it; StoryPhaseTwo receives it as
        // LessonsLearnedMenuButton.
        lessonsButton.GetComponent<Button>().interactable = false;
        GameObject achievementsPage = Node("AchievementsPage", menu.transform, false);
        GameObject achievementList = Node("List", achievementsPage.transform);
        // Each press shows the page and has Achievments fill the list again.
        ButtonNode("AchievementsButton", menu.transform, "Erfolge", () =>
        {
            achievementsPage.SetActive(true);
            achievments.FillAchivementSite(achievementList.transform);
        });
        ButtonNode("CloseButton", menu.transform, "X", () => menu.SetActive(false));
        // The menu button was built without wiring; each click flips the menu between shown and
        // hidden.
        taskbar.menuButton.GetComponent<Button>().onClick.AddPersistentListener(() => menu.SetActive(!menu.activeSelf));

        // Inspector fields of the global code
        storyManager.StoryFileAsset = Asset("Story");
        // Assigned last but still inside the load, so these fields are in place before any Awake
        // runs.
        storyManager.EndScreenPrefab = endScreenPrefab;
        storyManager.EndScreenDataAsset = Asset("EndScreenP1");
        storyManager.StartScreen = startScreen;
        storyManager.StoryNodeSummaryContainerPrefab = summaryPrefab;
        achievments.achvievmentUnlockPopup = popup;
        achievments.achievmentObjektList = achievementRowPrefab;
        phaseTwo.DashboardProgramPrefab = dashboardP2Prefab;
        phaseTwo.incidentDialogPrefab = incidentPrefab;
        phaseTwo.incidentTextAsset = Asset("Incidents");
        phaseTwo.incidentResponseButtonPrefab = tooltipButtonPrefab;
        phaseTwo.ButtonAnleitungP2 = desktop.ButtonAnleitungP2;
        phaseTwo.EndScreenDataAsset = Asset("EndScreenP2");
        phaseTwo.EndScreenPrefab = endScreenPrefab;
        phaseTwo.RectButtonPrefab = textButtonPrefab;
        phaseTwo.MenuObject = menu;
        phaseTwo.LessonsLearned = lessons;
        phaseTwo.LessonsLearnedMenuButton = lessonsButton;
    }
}
