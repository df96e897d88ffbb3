/*
 * Tests for phase two of the game, driven through the static Desktop helpers. Each test loads the
 * scene and starts phase two with a JSON card deck of its own, built from the Event and Incident
 * string helpers. It then steps game time with Wait and checks the StoryPhaseTwo state, the server
 * numbers, the log text and the UI objects found by path. The timing in these tests assumes a
 * cycle of about ten seconds, with the first card drawn in the first cycle. Most waits are sized
 * just past a cycle, a timer's duration or a delay.
 */
using System.IO;
using System.Linq;
using SimpleWebBrowser;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Desktop;

public class PhaseTwoTests
{
    /// <summary>Starts phase two directly from the start screen with the given cards in place of the game's.</summary>
    static StoryPhaseTwo StartPhaseTwo(string incidents = """{"incidents":[],"events":[]}""")
    {
        Load(clickStart: false);
        Global<StoryPhaseTwo>().incidentTextAsset = new TextAsset(incidents);
        Do("click Canvas/StartScreen/Phase2Button");
        return Global<StoryPhaseTwo>();
    }

    /// <summary>
    /// Builds one event card as JSON, with the id reused as its title. The effects go straight into
    /// the array. The more text is pasted in raw after the effects, so it must begin with a comma.
    /// With $$ raw strings, {{...}} is the interpolation and single braces stay literal JSON.
    /// </summary>
    static string Event(string id, string effects, string prereq = """{"typeString":"EVENT_CARD"}""", string more = "") =>
        $$"""{"id":"{{id}}","title":"{{id}}","prereqs":[{{prereq}}],"effects":[{{effects}}]{{more}}}""";

    const string Money100 = """{"typeString":"MONEY","parameters":["+","100"]}""";
    const string IncidentPath = "IncidentDialog/Canvas/PopupFrame/";

    [Fact]
    public void DirectStartRestoresTheLogsAndSwapsInThePhaseTwoDesktop()
    {
        Load(clickStart: false);
        // The solutions log is written before the click, so the direct start finds it and copies
        // its entry into the event history. No traits log is written, which is why the not-found
        // message is expected.
        File.WriteAllLines(Path.Combine(Application.persistentDataPath, "SolutionsLog.txt"), new[] { "S_Provider_Meso" });
        Do("click Canvas/StartScreen/Phase2Button");

        Assert.Contains("S_Provider_Meso", Global<StoryManager>().EventHistory);
        Assert.Contains("TraitsLog.txt not found.", Log.ToString());
        // Starting phase two removes the phase-one dashboard entirely rather than hiding it, so
        // Find returns null.
        Assert.Null(Find("Canvas/DashboardP1"));
        Assert.True(Shown("Canvas/DashboardP2"));
        Do("click Canvas/Taskbar/RightSide/TaskButton");
        Assert.True(Shown("Canvas/DashboardP2/Extension"));
        Assert.True(Shown("Canvas/Taskbar/ProgramIcons/Monitoring_Button"));
        Assert.DoesNotContain("Meso_Button", Children("Canvas/Programs/Browser/Favourites"));
        Assert.Equal("Betrieb aufgenommen", Text("Canvas/AchievementPopup/Title"));
        Assert.True(Interactable("Canvas/Menu/LessonsButton"));
        Do("click Canvas/Programs/Desktop/Anleitung Phase2");
        Assert.EndsWith("/Websites/Anleitung_Phase2.html", Find("Canvas/Programs/Browser/Page").GetComponent<WebBrowser2D>().url);
    }

    [Fact]
    public void CyclesPayIncomeAndMoveTheDateWhilePauseStopsTime()
    {
        StoryPhaseTwo phase = StartPhaseTwo();
        // Just over one ten-second cycle, so exactly one cycle has paid income and moved the date.
        Wait(10.1f);
        Assert.Equal(1, phase.CycleCount);
        Assert.True(phase.Users > 0 && phase.Money > 0);
        Assert.Equal("Guthaben: " + phase.Money + "€", Text("Canvas/DashboardP2/Money"));
        Assert.Equal("19.08.2025", Text("Canvas/DashboardP2/Date"));

        Do("click Canvas/DashboardP2/PauseButton");
        Assert.True(phase.TimePaused);
        Assert.Equal(new Color(6 / 255f, 31 / 255f, 99 / 255f), Find("Canvas/DashboardP2/PauseButton/Image").GetComponent<Image>().color);
        int users = phase.Users;
        // While paused, twelve seconds pass with neither users nor the cycle count changing.
        Wait(12);
        Assert.Equal((users, 1), (phase.Users, phase.CycleCount));
        Do("click Canvas/DashboardP2/PauseButton");
        Do("click Canvas/DashboardP2/FastForwardButton");
        Assert.True(phase.TimeFastForwarding);
        // The clock stood about 0.1 s into the second cycle when paused, so 9.9 s of game time
        // must pass within 4.1 s. Fast-forward therefore runs at least about 2.4 times normal
        // speed.
        Wait(4.1f);
        Assert.Equal(2, phase.CycleCount);
    }

    [Fact]
    public void RatingTesterOverridesTheRatingAndUsersLeaveBelowTheThreshold()
    {
        StoryPhaseTwo phase = StartPhaseTwo();
        Wait(5);
        Do("set Canvas/DashboardP2/RatingTester/Toggle true");
        // The tester's slider value is scaled by ten: 0.2 gives a rating of 2, and 0.22 further
        // down gives 2.2.
        Do("set Canvas/DashboardP2/RatingTester 0.2");
        Assert.Equal(2f, phase.Rating);
        int users = phase.Users;
        Wait(10.2f);
        // At rating 2 one user leaves per cycle. The range also allows a second loss, should a
        // second leave fall inside the 10.2 s window.
        Assert.InRange(phase.Users, users - 2, users - 1);
        Assert.StartsWith("Rating is 2: -1 User every 10s", Text("Canvas/DashboardP2/RatingTester/ratings_short"));

        // At 2.2 no user joins or leaves in a cycle; once the rating rises, users join again.
        Do("set Canvas/DashboardP2/RatingTester 0.22");
        Wait(10.2f);
        Do("set Canvas/DashboardP2/RatingTester 0.5");
        users = phase.Users;
        Wait(12);
        Assert.True(phase.Users > users);
    }

    [Fact]
    public void FullServersSendTheirWarningsAndSlowDownOnce()
    {
        // Multiplying the user rate by ten fills the servers fast enough that the memory mail and
        // the load warning both arrive within 22 s.
        StoryPhaseTwo phase = StartPhaseTwo("{\"incidents\":[],\"events\":[" + Event("EV_Ansturm", """{"typeString":"USER_RATE","parameters":["*","10"]}""") + "]}");
        Wait(22);
        Do("click Canvas/Taskbar/ProgramIcons/E-Mail_Button");
        Assert.Contains("Warnung: Arbeitsspeicher", Inbox());
        Assert.Contains(Global<ProgramSupervisor>().MonitoringProgram.logs, log => log.ToString().EndsWith("Warnung: Systemlast liegt über 80%. Leistungsupgrade empfohlen."));
        Assert.DoesNotContain("Unsupported operator", Log.ToString());
        Assert.Contains("newUserRating: 2", Log.ToString());
        // The slowdown runs as a single named timer while it lasts. During that time the logged
        // rating for new users drops to 2, and it is back at 3 once the timer reverts ten seconds
        // later.
        Assert.Single(phase.activeTimers, t => t.name == "servers slow");
        Wait(10);
        Assert.Contains("servers slow REVERT", Log.ToString());
        Assert.Contains("newUserRating: 3", Log.ToString());
    }

    [Fact]
    public void StorageWarningIsSentOncePerCrossingOfEightyPercent()
    {
        StoryPhaseTwo phase = StartPhaseTwo();
        // Pausing stops cycles, so only the direct StorageUsed writes below can change the mail
        // count.
        Do("click Canvas/DashboardP2/PauseButton");
        EMailProgram mail = Global<ProgramSupervisor>().EMail;
        int unread = mail.GetNumUnreadMessages();
        // With the capacity of 1000, 800 and 900 both lie at or above 80 percent, yet only one
        // mail arrives. Dropping to 700 rearms the warning, and 850 sends the second one.
        phase.server.StorageUsed = 800;
        phase.server.StorageUsed = 900;
        Assert.Equal(unread + 1, mail.GetNumUnreadMessages());
        phase.server.StorageUsed = 700;
        phase.server.StorageUsed = 850;
        Assert.Equal(unread + 2, mail.GetNumUnreadMessages());
    }

    [Fact]
    public void EventCardSendsItsMailAndAppliesDelayedAndTimedEffectsWithTheirRevert()
    {
        // The card carries an instant +100 money and two five-second money-rate timers (*2 and
        // +30). It also adds 50 users with a delay of 2 s, and it sends the Presseartikel mail.
        StoryPhaseTwo phase = StartPhaseTwo("{\"incidents\":[],\"events\":[" + Event("EV_Presse", Money100 + ","
            + """{"typeString":"MONEY_RATE","title":"Presse","parameters":["*","2"],"duration":5},{"typeString":"MONEY_RATE","title":"Bonus","parameters":["+","30"],"duration":5},{"typeString":"USER","parameters":["+","50"],"timeUntilActive":2}""",
            more: ",\"emailId\":\"Presseartikel.html\"") + "]}");
        // Opening the extension makes the timer rows under Extension/Timers visible for the checks
        // below.
        Do("click Canvas/Taskbar/RightSide/TaskButton");
        Wait(11);
        Assert.True(phase.Money >= 100);
        Do("click Canvas/DashboardP2/PauseButton");
        // One more frame: a user due in the pausing frame joins after the income was counted.
        Wait(0.02f);
        // With a base income of two per user, the *2 timer makes it four per user, and the +30
        // timer adds a flat 30. For example, 10 users give 2*2*10+30 = 70 per cycle.
        Assert.Equal(2 * 2 * phase.Users + 30, phase.IncomePerCycle);
        Do("click Canvas/DashboardP2/PauseButton");
        Assert.Equal("iconIncomeUp", Find("Canvas/DashboardP2/Extension/Timers/Presse/Icon").GetComponent<Image>().sprite.name);
        Assert.StartsWith("Presse - ", Text("Canvas/DashboardP2/Extension/Timers/Presse/Text"));
        int users = phase.Users;
        Wait(2.1f);
        Assert.True(phase.Users >= users + 50);
        // Each user takes ten units of storage, including the 50 added by the delayed effect.
        Assert.Equal(10 * phase.Users, phase.server.StorageUsed);
        Wait(3);
        // About five seconds have passed since the timers began, so their rows are gone. Below,
        // the income is back to two per user with no bonus.
        Assert.Null(Find("Canvas/DashboardP2/Extension/Timers/Presse"));
        Do("click Canvas/DashboardP2/PauseButton");
        Wait(0.02f);
        Assert.Equal(2 * phase.Users, phase.IncomePerCycle);
        Do("click Canvas/Taskbar/ProgramIcons/E-Mail_Button");
        Assert.Contains("Presseartikel über PictureIT", Inbox());
    }

    [Fact]
    public void PerpetualCardIsDrawnAgainAndSetsTheRatingAgainAfterItsRevert()
    {
        // The card sets the rating to 5 for three seconds and stays in the deck because it is
        // perpetual.
        StartPhaseTwo("{\"incidents\":[],\"events\":[" + Event("EV_Lob", """{"typeString":"RATING_SET","title":"Lob","parameters":["5"],"duration":3}""", more: ",\"perpetual\":true") + "]}");
        Wait(23);
        string log = Log.ToString();
        // Splitting on the marker gives one more piece than there are matches, so 3 pieces mean
        // the card was drawn twice in 23 s. The ratings logged as 5, 3, 5 show the set, the revert
        // to 3 and the set again on the second draw.
        Assert.Equal(3, log.Split("drew card \"EV_Lob\"").Length);
        Assert.Equal(new[] { "5", "3", "5" }, log.Split("newUserRating: ").Skip(1).Select(l => l[..1]));
    }

    /// <summary>
    /// Three responses: a free one worth +5, a free one that takes 3 s before paying +50, and one
    /// costing 9999 that can never be afforded in these tests.
    /// </summary>
    const string Responses = """
        "responses":[
          {"id":"R_Free","title":"Gratis","costMoney":0,"consequences":[{"typeString":"MONEY","parameters":["+","5"]}]},
          {"id":"R_Later","title":"Später","costMoney":0,"costTime":3,"consequences":[{"typeString":"MONEY","parameters":["+","50"]}]},
          {"id":"R_Dear","title":"Teuer","costMoney":9999}]
        """;

    /// <summary>
    /// Builds a deck with one incident, drawn like an event card by default. It gives six seconds
    /// to react and blocks new users while it is open. The more text is pasted in raw after the
    /// incidents array and must begin with a comma.
    /// </summary>
    static string Incident(string prereq = """{"typeString":"EVENT_CARD"}""", string more = "") =>
        $$"""{"incidents":[{"id":"INC","title":"Vorfall","description":"Etwas ist passiert.","reactionTime":6,"noNewUsersWhilePending":true,"prereqs":[{{prereq}}],{{Responses}}}]{{more}}}""";

    [Fact]
    public void IncidentPopupPausesOffersAffordableResponsesAndRunsCostTimeAsACounter()
    {
        StoryPhaseTwo phase = StartPhaseTwo(Incident(more: ",\"events\":[]"));
        // The incident is drawn in the first cycle and its popup pauses time.
        Wait(11);
        Assert.Equal("Vorfall", Text(IncidentPath + "Title"));
        Assert.Contains("können sich keine neuen Nutzer", Text(IncidentPath + "Text"));
        Assert.True(phase.TimePaused);
        // Responses the player cannot pay for stay visible with their cost in the label but cannot
        // be clicked.
        Assert.False(Interactable(IncidentPath + "ButtonGroup/Teuer_Button"));
        Assert.Contains("(9999€)", Text(IncidentPath + "ButtonGroup/Teuer_Button/Text"));

        int money = phase.Money, users = phase.Users;
        // Answered after a minimize and a reopen from the dashboard: users may join again.
        Do("click " + IncidentPath + "MinimizeButton");
        Do("click Canvas/DashboardP2/Extension/Timers/Vorfall");
        Do("click " + IncidentPath + "ButtonGroup/Später_Button");
        // Answering closes the dialog and resumes time. The response's costTime turns into a
        // three-second timer named after its title.
        Assert.Null(Find("IncidentDialog"));
        Assert.False(phase.TimePaused);
        Assert.Equal(new[] { "Später" }, phase.activeTimers.Select(t => t.name));
        Wait(3.1f);
        Assert.True(phase.Money >= money + 50);
        Wait(3.1f);
        // After both waits the response id is in the event history. Users join again because the
        // incident is no longer pending.
        Assert.Contains("R_Later", Global<StoryManager>().EventHistory);
        Assert.True(phase.Users > users);
    }

    [Fact]
    public void MinimizedIncidentBlocksNewUsersReopensFromTheDashboardAndTimesOutToTheFirstResponse()
    {
        StoryPhaseTwo phase = StartPhaseTwo(Incident(more: ",\"events\":[]"));
        Wait(11);
        Do("click " + IncidentPath + "MinimizeButton");
        Assert.Null(Find("IncidentDialog"));
        Assert.True(Shown("Canvas/DashboardP2/Extension/Timers/Vorfall"));
        // Ratings[1] counts two-star ratings. While the minimized incident is still unanswered,
        // users who would have joined leave such a rating instead.
        int users = phase.Users, twoStarRatings = phase.Ratings[1];
        Wait(3);
        Assert.Equal(users, phase.Users);
        Assert.True(phase.Ratings[1] > twoStarRatings);

        Do("click Canvas/DashboardP2/Extension/Timers/Vorfall");
        Assert.Equal("Vorfall", Text(IncidentPath + "Title"));
        Do("click " + IncidentPath + "MinimizeButton");
        int money = phase.Money;
        // Three seconds earlier plus these 3.1 s pass the six-second reaction time. The incident
        // then resolves with its first response, R_Free, which adds exactly 5 money and clears the
        // dashboard entry.
        Wait(3.1f);
        Assert.Equal(money + 5, phase.Money);
        Assert.Null(Find("Canvas/DashboardP2/Extension/Timers/Vorfall"));
        Assert.Contains("Reaktionszeit für \"Vorfall\" abgelaufen.", SystemNotificationController.messageQueue.Last().title);
        // The log count is taken after the timeout and must not grow, showing the user block ended
        // with the incident.
        int blocked = Log.ToString().Split("no users can join right now").Length;
        Wait(3);
        Assert.Equal(blocked, Log.ToString().Split("no users can join right now").Length);
        // Waits in half-second steps, at most 100 times, until the timeout notification shows in
        // the message preview. Clicking it must not throw.
        for (int i = 0; i < 100 && !(Shown("Canvas/MessagePreview") && Text("Canvas/MessagePreview/Header").StartsWith("Reaktionszeit")); i++) Wait(0.5f);
        Assert.StartsWith("Reaktionszeit", Text("Canvas/MessagePreview/Header"));
        Do("click Canvas/MessagePreview");
        Assert.DoesNotContain("Ausnahme", Log.ToString());
    }

    [Fact]
    public void TriggeredCardsFireOnceAtOnceOrAfterTheirDelay()
    {
        // A TRIGGER prereq makes a card fire the given number of seconds after the card named by
        // trigger_id was played.
        string trigger(string seconds) => "{\"typeString\":\"TRIGGER\",\"trigger_id\":\"EV_A\",\"seconds\":" + seconds + "}";
        // EV_A is drawn normally, and EV_B fires with no delay after it. The incident waits three
        // seconds after EV_A, so it is not up yet at the check after 11 s.
        StoryPhaseTwo phase = StartPhaseTwo(Incident(trigger("3"), ",\"events\":[" + Event("EV_A", Money100) + "," + Event("EV_B", Money100, trigger("0")) + "]"));
        Wait(11);
        Assert.Equal(new[] { "EV_A", "EV_B" }, Global<StoryManager>().EventHistory);
        Assert.Null(Find("IncidentDialog"));
        Wait(3.1f);
        Assert.Equal("Vorfall", Text(IncidentPath + "Title"));
        Do("click " + IncidentPath + "ButtonGroup/Gratis_Button");
        // Another 11 s pass without the incident coming back, so each triggered card fires only
        // once.
        Wait(11);
        Assert.Null(Find("IncidentDialog"));
    }

    [Fact]
    public void DefeatShowsGameOverAndTheLessonsLearnedRevealOnlyWhatHappened()
    {
        string defeat(string id, string text) => "{\"typeString\":\"DEFEAT\",\"id\":\"" + id + "\",\"parameters\":[\"" + text + "\"]}";
        // One defeat is reached by answering the incident. The other sits on an event that only
        // fires on trigger NIE, which no card ever sets off, so it never happens.
        StartPhaseTwo("{\"incidents\":[{\"id\":\"INC_Aus\",\"title\":\"Aus\",\"reactionTime\":30,\"prereqs\":[{\"typeString\":\"EVENT_CARD\"}],\"responses\":[{\"title\":\"Aufgeben\",\"consequences\":["
            + defeat("DEF_A", "Pleite.") + "]}]}],\"events\":[" + Event("EV_Nie", defeat("DEF_B", "Gehackt."), "{\"typeString\":\"TRIGGER\",\"trigger_id\":\"NIE\"}") + "]}");
        Wait(11);
        Do("click " + IncidentPath + "ButtonGroup/Aufgeben_Button");
        Assert.Equal("Game Over", Text("Canvas/EndScreen/Canvas/PopupFrame/Title"));
        Assert.Equal("Pleite.", Text("Canvas/EndScreen/Canvas/PopupFrame/Text"));
        // After a defeat the button leading to phase two cannot be clicked, and time stays paused.
        Assert.False(Interactable("Canvas/EndScreen/Canvas/PopupFrame/ButtonGroup/phase2_button"));
        Assert.True(Global<StoryPhaseTwo>().TimePaused);

        Do("click Canvas/EndScreen/Canvas/PopupFrame/ButtonGroup/summary_button");
        Assert.True(Shown("Canvas/LessonsLearned"));
        // The lessons list shows the text of the defeat that happened. Every defeat that did not
        // happen shows as a placeholder.
        Assert.Equal("Pleite.\n??? (noch nicht erlebt)", Text("Canvas/LessonsLearned/List"));
        Do("click Canvas/LessonsLearned/CloseButton");
        Do("click Canvas/EndScreen/Canvas/PopupFrame/ButtonGroup/Button");
        Assert.True(Shown("Canvas/Menu"));
    }

    [Fact]
    public void VictoryShowsTheEndScreenText()
    {
        StartPhaseTwo("{\"incidents\":[],\"events\":[" + Event("EV_Sieg", "{\"typeString\":\"VICTORY\"}") + "]}");
        Wait(11);
        Assert.Equal("Gewonnen!", Text("Canvas/EndScreen/Canvas/PopupFrame/Title"));
        Assert.StartsWith("PictureIT hat die ersten Krisen gemeistert", Text("Canvas/EndScreen/Canvas/PopupFrame/Text"));
    }

    const string MonitoringPage = "Canvas/Programs/Monitoring/Page";

    /// <summary>
    /// Asks the monitoring page for the server status and parses the JSON reply.
    /// </summary>
    static MonitoringJSQueryData Status() =>
        JsonUtility.FromJson<MonitoringJSQueryData>(Find(MonitoringPage).GetComponent<WebBrowser2D>().Query("{\"queryTypeString\":\"MONITORING_GET_SERVER_STATUS\"}"));

    [Fact]
    public void MonitoringShowsItsPagesAndAnswersStatusOnlyInPhaseTwo()
    {
        Load();
        // Before phase two starts, the same status query returns null.
        Assert.Null(Find(MonitoringPage).GetComponent<WebBrowser2D>().Query("{\"queryTypeString\":\"MONITORING_GET_SERVER_STATUS\"}"));
        StoryPhaseTwo phase = StartPhaseTwo();
        Do("click Canvas/Taskbar/ProgramIcons/Monitoring_Button");
        Assert.EndsWith("/Monitoring/monitoring.html", Find(MonitoringPage).GetComponent<WebBrowser2D>().url);
        Assert.Equal(new[] { "Übersicht_Button", "Server_Button", "Logs_Button" }, Children("Canvas/Programs/Monitoring/Favourites"));
        Wait(1);
        MonitoringJSQueryData status = Status();
        // A fresh server reports 8 RAM and 1000 storage and starts on the overview page.
        Assert.Equal(("overview", phase.Users, 8, 1000, false), (status.displayPage, status.Users, status.RamCapacity, status.StorageCapacity, status.paused));
        Assert.Equal(90, status.upgradeOptions.storage2Cost);

        Do("click Canvas/Programs/Monitoring/Favourites/Logs_Button");
        Assert.True(Shown("Canvas/Programs/Monitoring/Logs"));
        // Switching to the logs page moves the browser page below the origin, while the log text
        // becomes the visible part.
        Assert.True(Find(MonitoringPage).transform.position.y < 0);
        new MonitoringLogMessage("19.08.2025", "10:00", "später");
        new MonitoringLogMessage("18.08.2025", "09:00", "früher");
        Wait(0.1f);
        // Each entry is formatted as date, time, two spaces and the message, one per line. The
        // entries are listed in the order they were created here.
        Assert.Equal("19.08.2025 10:00  später\n18.08.2025 09:00  früher\n", Text("Canvas/Programs/Monitoring/Logs/Text"));

        Do("click Canvas/DashboardP2/PauseButton");
        status = Status();
        // While paused, the status reports the page and the paused flag but zero users and zero
        // RAM.
        Assert.Equal(("logs", true, 0, 0), (status.displayPage, status.paused, status.Users, status.RamCapacity));
        Do("query " + MonitoringPage + " {\"queryTypeString\":\"LOG_MESSAGE\",\"queryParam\":\"Hallo von der Seite\"}");
        Assert.Contains("[Browser] Hallo von der Seite", Log.ToString());
    }

    [Fact]
    public void UpgradesArePaidAtOnceAppliedWhenTheirTimerEndsAndRefusedWithoutMoney()
    {
        StoryPhaseTwo phase = StartPhaseTwo("{\"incidents\":[],\"events\":[" + Event("EV_Geld", Money100) + "]}");
        // At the very start there is no money yet, so the storage upgrade is refused and only
        // logged.
        Do("query " + MonitoringPage + " {\"queryTypeString\":\"MONITORING_START_UPGRADE\",\"queryParam\":\"storage1\"}");
        Assert.Contains("can't afford storage upgrade", Log.ToString());
        Wait(11);
        Do("click Canvas/DashboardP2/PauseButton");
        int money = phase.Money;
        Do("query " + MonitoringPage + " {\"queryTypeString\":\"MONITORING_START_UPGRADE\",\"queryParam\":\"storage1\"}");
        Do("query " + MonitoringPage + " {\"queryTypeString\":\"MONITORING_START_UPGRADE\",\"queryParam\":\"performance1\"}");
        // The storage upgrade, the performance upgrade and the direct CPU purchase together take
        // 50 money. Nothing changes on the server until their timers end.
        phase.BuyCpuUpgrade(0.1f, 0);
        Assert.Equal(money - 50, phase.Money);
        Assert.Equal((1000, 8), (phase.server.StorageCapacity, phase.server.RamCapacity));
        Do("click Canvas/DashboardP2/PauseButton");
        // The storage upgrade finishes after about three seconds and adds 100. The RAM rises to 24
        // only after the longer wait below.
        Wait(3.1f);
        Assert.Equal((1100, 8), (phase.server.StorageCapacity, phase.server.RamCapacity));
        Wait(7);
        Assert.Equal(24, phase.server.RamCapacity);
        // The load per user is private, so it is read by reflection and compared to three decimal
        // places.
        Assert.Equal(0.3f, (float)typeof(StoryPhaseTwo).GetField("cpuLoadPerUser", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(phase), 3);
    }

    [Fact]
    public void BrowserAnswersTheRatingsInPhaseTwo()
    {
        StoryPhaseTwo phase = StartPhaseTwo();
        Wait(1);
        // The browser's rating query returns the average and the per-star counts, and they must
        // equal the game's own values.
        Ratings ratings = JsonUtility.FromJson<Ratings>(Find("Canvas/Programs/Browser/Page").GetComponent<WebBrowser2D>().Query("{\"queryTypeString\":\"GET_RATING\"}"));
        Assert.Equal(phase.Rating, ratings.avg);
        Assert.Equal(phase.Ratings, ratings.ratings);
    }

    [Fact]
    public void LoadingSkipsBrokenCardsAndDrawsOnlyThoseWhosePrerequisitesHold()
    {
        // Every card in this deck is either broken or unlikely to be drawn, except I_Ok and
        // E_Sure. The loader reports the bad prereq type, the incident without responses and the
        // DEFEAT without an id. Card E_Trait needs the Guenstig trait, E_Rare has a near-zero
        // probability, and E_TriggerOnly can only fire from a trigger.
        StartPhaseTwo("""
            {"incidents":[
              {"id":"I_NoAnswer","title":"Ohne Antwort","prereqs":[{"typeString":"EVENT_CARD"}],"responses":[]},
              {"id":"I_Ok","title":"Gut","prereqs":[{"typeString":"EVENT_CARD"}],"responses":[{"title":"Ok"}]}],
             "events":[
              {"id":"E_BadPrereq","title":"Falsche Bedingung","prereqs":[{"typeString":"SOMETIMES"}]},
              {"id":"E_NoId","title":"Ohne Id","prereqs":[{"typeString":"EVENT_CARD"}],"effects":[{"typeString":"DEFEAT","parameters":["x"]}]},
              {"id":"E_Trait","title":"Nur mit Eigenschaft","prereqs":[{"typeString":"EVENT_CARD","trigger_id":"Guenstig"}]},
              {"id":"E_Sure","title":"Sicher","prereqs":[{"typeString":"EVENT_CARD","probability":1}]},
              {"id":"E_Rare","title":"Selten","prereqs":[{"typeString":"EVENT_CARD","probability":0.000001}]},
              {"id":"E_TriggerOnly","title":"Nur ausgelöst","prereqs":[{"typeString":"TRIGGER","trigger_id":"X"}]}]}
            """);
        string log = Log.ToString();
        Assert.Contains("Invalid Prereq type SOMETIMES", log);
        Assert.Contains("Incident Ohne Antwort has no responses", log);
        // The id in the message is empty, which leaves two spaces between Effect and needs.
        Assert.Contains("DEFEAT Effect  needs an id", log);
        // The draw stack logged lists only the cards by title, each in brackets, ending in a
        // newline.
        Assert.Contains("EventCardStack: [Gut] [Sicher] " + System.Environment.NewLine, log);
    }

    [Fact]
    public void EffectsRejectUnsupportedOperatorsAndUsersCannotGoBelowZero()
    {
        // Mixes rejected operators (RATING_MOD with *, USER_RATE with +, MONEY with -) with a user
        // drop of 1000 and a money gain of 100.
        StoryPhaseTwo phase = StartPhaseTwo("{\"incidents\":[],\"events\":[" + Event("EV_Mix", """
            {"typeString":"USER","parameters":["+","-1000"]},{"typeString":"RATING_MOD","parameters":["*","2"]},
            {"typeString":"USER_RATE","parameters":["+","1"]},{"typeString":"MONEY","parameters":["-","5"]},{"typeString":"MONEY","parameters":["+","100"]}
            """) + "]}");
        Wait(11);
        string log = Log.ToString();
        Assert.Contains("Only '+' is supported for param1 of RATING_MOD", log);
        Assert.Contains("Operation '+' not supported for Effect type USER_RATE", log);
        Assert.Contains("Unsupported operator -", log);
        Assert.True(phase.Money < 100);
        // Users are clamped at zero rather than going negative. One user may still join before the
        // check.
        Assert.InRange(phase.Users, 0, 1);
        Assert.Equal(10 * phase.Users, phase.server.StorageUsed);
    }

    [Fact]
    public void UserWithoutStorageLeavesAOneStarRating()
    {
        StoryPhaseTwo phase = StartPhaseTwo();
        Wait(1);
        // Setting capacity equal to the storage used leaves no room, so each user who would join
        // leaves a one-star rating (Ratings[0]) and the user count stays the same.
        phase.server.StorageCapacity = phase.server.StorageUsed;
        int users = phase.Users, oneStar = phase.Ratings[0];
        Wait(5);
        Assert.Equal(users, phase.Users);
        Assert.True(phase.Ratings[0] > oneStar);
        Assert.Contains("no space for new users left", Log.ToString());
    }
}
