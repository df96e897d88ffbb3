using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.CSharp.RuntimeBinder;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;
using Random = UnityEngine.Random;

/// <summary>
/// As a MonoBehaviour, Start and Update are called by Unity; the public Buy methods, PauseTime,
/// FastForwardTime, AddRating and ShowIncidentPopup are the entry points for other components.
/// </summary>
public class StoryPhaseTwo : MonoBehaviour
{
    /// <summary>
    /// Public fields are assigned in the Unity inspector; the two TextAssets hold JSON read by
    /// LoadIncidents and by the VICTORY branch of ApplyEffect.
    /// </summary>
    [Header("Prefabs")]
    public GameObject DashboardProgramPrefab;

    public GameObject incidentDialogPrefab;

    public TextAsset incidentTextAsset;

    public GameObject incidentResponseButtonPrefab;

    public GameObject ButtonAnleitungP2;

    public TextAsset EndScreenDataAsset;

    public GameObject EndScreenPrefab;

    public GameObject RectButtonPrefab;

    public GameObject MenuObject;
    public GameObject SummaryScreenPrefab;
    public GameObject LessonsLearned;
    public GameObject LessonsLearnedMenuButton;

    /// <summary>
    /// Update rewrites RamUsed_GB and CpuLoad on every unpaused frame, while StorageUsed and the
    /// capacities change only through user changes, USER effects and upgrade timers.
    /// </summary>
    public Server server = new Server();

    /// <summary>
    /// Holds every pending delayed action: Update lowers each duration by scaled time and calls
    /// OnCompleted at zero, and entries leave the list only through timersToRemove.
    /// </summary>
    public List<TimerObject> activeTimers = new List<TimerObject>();
    /// <summary>
    /// Cleared when a noNewUsersWhilePending incident popup is minimized, and set again when that
    /// incident is answered or its reaction time runs out; while false, TryAddUser records a 2-star
    /// vote instead of changing users.
    /// </summary>
    private bool usersCanJoin = true;
    /// <summary>
    /// Seconds of scaled time until the next TryAddUser; it is reloaded from UserInterval after
    /// each attempt, so a rating change shows up from the following attempt on.
    /// </summary>
    private float userIncrementTimer;
    private int incomePerUser = GlobalSettings.INCOME_PER_USER;
    private float cycleContdown = 0;
    /// <summary>
    /// Turns the countdown into progress from 0 to 1; with a CYCLE_LENGTH of 60 and 15 seconds
    /// left, (60 - 15) / 60 gives 0.75.
    /// </summary>
    public float CurrentCycleProgress => (GlobalSettings.CYCLE_LENGTH - cycleContdown) / GlobalSettings.CYCLE_LENGTH;
    /// <summary>
    /// Counts down from INCIDENT_FREQUENCY; reaching zero draws one card and scans the trigger
    /// prerequisites of the pool.
    /// </summary>
    private float incidentCountdown = 0;

    //internals
    private int score = 0;

    /// <summary>
    /// Shared removal queue, filled by finished timers and by incident response clicks, and drained
    /// at the end of every Update, paused frames included.
    /// </summary>
    private List<TimerObject> timersToRemove = new List<TimerObject>();

    /// <summary>
    /// Star value recorded for each user that joins or leaves; RATING_MOD and RATING_SET keep it
    /// within MIN_RATING and MAX_RATING, and AddRating swaps values of 3 or more for a weighted
    /// random pick.
    /// </summary>
    private int newUserRating = GlobalSettings.START_RATING;
    /// <summary>
    /// Grows with scaled time while RAM is over the threshold and is reset only when the
    /// slow-server effect fires, so dropping below the threshold does not clear it.
    /// </summary>
    private float serverRamFullTimeCounter = 0;
    /// <summary>
    /// Multiplied by the active-user share to give server.CpuLoad; each finished CPU upgrade
    /// subtracts its amount.
    /// </summary>
    private float cpuLoadPerUser = GlobalSettings.CPU_LOAD_PER_USER_START;

    // value is rating, weight is the probability of this rating appearing. Sum of weights must be 1
    private List<(int, float)> positiveRatingBalance = new List<(int, float)> {
        (3, 0.4f),
        (4, 0.35f),
        (5, 0.25f)
    };
    private int[] ratings = new int[5]; // holds the number of 1,2,3,4,5 ratings in order
    /// <summary>
    /// Denominator of Rating; it goes up by one on every AddRating call.
    /// </summary>
    private int numRatings = 0;    // how many ratings have been assigned

    //public internal readonly properties
    public float Rating
    {
        // Returns the mean star value, weighting each count by its star number. For counts
        // [0,0,1,1,0] the sum is 3 + 4 = 7 over 2 votes, giving 3.5; with no votes it returns 0.
        get
        {
            //If the rating tester is open, its value will be returned
            if (this.ProgramSupervisor.DashboardP2 != null)
            {
                // While the tester toggle is on, the slider value times 10 replaces the computed
                // mean, so UsersPerCycle, UserInterval and the join-or-leave choice all follow the
                // slider.
                if (this.ProgramSupervisor.DashboardP2.ratingTester.GetComponentInChildren<Toggle>().isOn){ 
                    return this.ProgramSupervisor.DashboardP2.ratingTester.GetComponent<Slider>().value * 10;
                }
            }
            float weightedSum = 0;
            for (int i = 0; i < ratings.Length; i++)
            {
                weightedSum += ratings[i] * (i + 1); // sum of values bewteen 1 and 5
            }
            if (numRatings != 0) {
                return weightedSum / numRatings; // normalize
            } else {
                return 0;
            }
        }
    }
    /// <summary>
    /// Exposes the same array instance, so readers see later votes without copying.
    /// </summary>
    public int[] Ratings => ratings;
    /// <summary>How many new users per cycle join/leave</summary>
    public int UsersPerCycle => Mathf.RoundToInt((-0.1f * Mathf.Pow(Rating, 2) + 4.35f * Rating - 9.25f) * userRateMultMod);
    public bool TimePaused => timePaused;
    public bool TimeFastForwarding => timeSpeedMod == GlobalSettings.FAST_FORWARD_TIME_MOD;
    public int Users => users;
    public int Money => money;
    public int IncomePerCycle => incomePerCycle;
    public int CycleCount => cycleCount;
    /// <summary>
    /// Users currently consuming a lot of traffic and resources on the server.
    /// </summary>
    public int CurrentlyActiveUsers => Mathf.RoundToInt(users * GetCurrentlyActiveUsersPercentage(CurrentCycleProgress));

    /// <summary>Seconds between two users joining or leaving</summary>
    private float UserInterval => Mathf.Min(GlobalSettings.CYCLE_LENGTH / Mathf.Abs(UsersPerCycle), GlobalSettings.CYCLE_LENGTH);


    //internals
    private int money = 0;
    private int users = 0;
    private int incomePerCycle = 0;
    /// <summary>
    /// Multiplier on the per-user income; only MONEY_RATE effects with "*" change it.
    /// </summary>
    private float incomeMod = 1f;
    /// <summary>
    /// Flat amount added to each cycle's income; MONEY_RATE effects with "+" add to it.
    /// </summary>
    private float incomeAdd = 0f;
    private int cycleCount = 0;
    /// <summary>
    /// Scales UsersPerCycle; USER_RATE effects with "*" multiply it, and their revert multiplies by
    /// the reciprocal.
    /// </summary>
    private float userRateMultMod = 1f;
    private bool timePaused = false;
    /// <summary>
    /// Factor on Time.deltaTime for all countdowns; FastForwardTime switches it between the two
    /// GlobalSettings values.
    /// </summary>
    private float timeSpeedMod = GlobalSettings.REGULAR_TIME_MOD;
    /// <summary>
    /// Total scaled time spent above the RAM threshold; nothing here resets it.
    /// </summary>
    public float RamOverThresholdTotalTime { get; private set; }

    //event definitions
    public delegate void CycleCompleted();
    /// <summary>
    /// Raised directly from Update when a cycle ends, so a handler must already be attached; Start
    /// subscribes _OnCycleCompleted.
    /// </summary>
    public event CycleCompleted OnCycleCompleted;

    //Managers
    private StoryManager StoryManager;
    private ProgramSupervisor ProgramSupervisor;
    private LessonsLearnedController LessonsLearnedController;

    //EventCard
    private Incidents allIncidents = null;
    /// <summary>
    /// Draw pile for DrawEventCard: only cards whose EVENT_CARD prerequisite passed when loading.
    /// </summary>
    private List<EventCard> eventCardStack = new List<EventCard>();
    /// <summary>
    /// Every card whose prerequisite types parsed, whether or not it is on the draw pile; scanned
    /// for TRIGGER prerequisites after each incident tick.
    /// </summary>
    private List<EventCard> eventPool = new List<EventCard>();

    /// <summary>
    /// Order matters: StoryManager comes from ProgramSupervisor, LessonsLearnedController must
    /// exist before LoadIncidents registers defeat possibilities, and EventHistory and traits must
    /// be filled before LoadIncidents checks prerequisites against them.
    /// </summary>
    private void Start()
    {
        ProgramSupervisor = global::ProgramSupervisor.instance;
        StoryManager = ProgramSupervisor.StoryManager;
        // Registers this component so that other code reaching it through ProgramSupervisor gets
        // this instance.
        ProgramSupervisor.StoryPhaseTwo = this;

        LessonsLearnedController = LessonsLearned.GetComponent<LessonsLearnedController>();

        OnCycleCompleted += _OnCycleCompleted;

        //ui
        userIncrementTimer = UserInterval;
        // The UserInterval above is read before any vote exists, so Rating is 0 unless the tester
        // overrides it; UsersPerCycle is then round(-9.25) = -9 and the first interval is
        // CYCLE_LENGTH / 9.
        cycleContdown = GlobalSettings.CYCLE_LENGTH;
        incidentCountdown = GlobalSettings.INCIDENT_FREQUENCY;

        // Both collections empty means nothing was carried over, so the log files on disk fill
        // them instead.
        if (ProgramSupervisor.StoryManager.AquiredTraits.Count == 0 && ProgramSupervisor.StoryManager.EventHistory.Count == 0) // not coming from StoryMeeting
        {
            LoadSolutionsLog();
        }

        // Must run before Update, which reads ProgramSupervisor.DashboardP2 every frame.
        UpdateUI();
        LessonsLearnedMenuButton.GetComponent<Button>().interactable = true;

        LoadIncidents();

        //initial values
        AddRating(GlobalSettings.START_RATING);

        
        Achievments.achievmentInstance.AddAchievmentProgress("PIC_StartP2");
    }

    /// <summary>
    /// Per frame: refresh the tester text, recompute income, fire a due cycle end and user change,
    /// then, unless paused, advance all countdowns and timers; the removal queue and any due
    /// incident tick are handled paused or not.
    /// </summary>
    private void Update()
    {
        // The sign shown uses the same threshold as TryAddUser when choosing between a join and a
        // leave.
        ProgramSupervisor.DashboardP2.ratingTester.transform.Find("ratings_short").GetComponent<TextMeshProUGUI>().text =
            $"Rating is {Rating}: {(Rating > GlobalSettings.RATING_USER_LEAVE_THRESHOLD ? "+" : "-")}1 User every {UserInterval:0.##}s";
        ProgramSupervisor.DashboardP2.ratingTester.transform.Find("ratings_detail").GetComponent<TextMeshProUGUI>().text =
            GetRatingsList();
        

        // Recomputed every frame from the current user count, for example 50 users at incomeMod 1
        // and incomeAdd 0 give 1 * 2 * 50 = 100 per cycle.
        incomePerCycle = (int)(incomeMod * incomePerUser * Users + incomeAdd);

        // Checked before the countdown is lowered, so a cycle ends on the frame after the
        // countdown reaches zero, and any overshoot below zero is dropped by resetting to
        // CYCLE_LENGTH.
        if (cycleContdown <= 0) 
        {
            cycleCount++;
            cycleContdown = GlobalSettings.CYCLE_LENGTH;
            // The handler adds incomePerCycle, which was recomputed above in this same frame.
            OnCycleCompleted();
        }

        if (userIncrementTimer <= 0)
        {
            TryAddUser();
            // UserInterval is CYCLE_LENGTH divided by the size of UsersPerCycle, capped at one
            // cycle. UsersPerCycle is a quadratic in Rating: Rating 3 gives -0.9 + 13.05 - 9.25 =
            // 2.9, rounded to 3 changes per cycle; Rating 5 gives 10; Rating 1 gives -5, whose
            // sign is dropped here.
            userIncrementTimer = UserInterval;
        }

        if (!timePaused)
        {
            // One scaled step shared by every countdown: pausing freezes them all, and
            // fast-forward multiplies them by FAST_FORWARD_TIME_MOD.
            float deltaTimeTimed = Time.deltaTime * timeSpeedMod;
            cycleContdown -= deltaTimeTimed;
            userIncrementTimer -= deltaTimeTimed;
            incidentCountdown -= deltaTimeTimed;

            // RAM in use follows the currently active users and is capped at RamCapacity.
            server.RamUsed_GB = Mathf.Min(GlobalSettings.SERVER_RAM_PER_USER_GB * CurrentlyActiveUsers, server.RamCapacity);
            // CPU load follows the active share of the cycle, not the user count; at cycle start
            // that share is 0.312, so the load is 0.312 times cpuLoadPerUser.
            server.CpuLoad = cpuLoadPerUser * GetCurrentlyActiveUsersPercentage(CurrentCycleProgress);

            // server slow
            if (server.RamPercentageUsed > GlobalSettings.SERVER_RAM_FULL_THRESHOLD)
            {
                serverRamFullTimeCounter += deltaTimeTimed;
                RamOverThresholdTotalTime += deltaTimeTimed;
                // Once over the threshold for MAX_RATE_FULL_TIME of scaled time in total, the
                // counter is reset and the slow-server effect is applied.
                if (serverRamFullTimeCounter >= GlobalSettings.MAX_RAM_FULL_TIME) {
                    // While a timer named "servers slow" is active no second one is applied, and
                    // the counter keeps growing until that timer is gone.
                    if (activeTimers.Find(t => t.name == "servers slow") == null) {
                        serverRamFullTimeCounter = 0;
                        Debug.Log($"Servers become noticably slow due to too high RAM load for over {GlobalSettings.MAX_RAM_FULL_TIME} seconds");

                        // Sets newUserRating through ApplyEffect, so clamping and any timed revert
                        // follow the RATING_SET rules there.
                        ApplyEffect(new StatEffect(StatEffectType.RATING_SET, "servers slow", 10, 0, new[] { GlobalSettings.RAM_FULL_TOO_LONG_RATING.ToString() }));
                    }
                }
            }

            List<TimerObject> activeTimersForLoop = new List<TimerObject>();

            // OnCompleted can modify activeTimers, so this works around that
            activeTimers.ForEach(t =>
            {
                activeTimersForLoop.Add(t);
            });

            // The loop walks the snapshot, so a timer that an OnCompleted callback adds this frame
            // starts ticking on the next frame.
            foreach (TimerObject timer in activeTimersForLoop)
            {
                timer.duration -= deltaTimeTimed;
                // Overshoot below zero is not carried over, and a finished timer fires only once
                // because it is queued for removal in the same frame.
                if (timer.duration <= 0)
                {
                    Debug.Log("Timer " + timer.id + " finished.");
                    timer.OnCompleted();
                    timersToRemove.Add(timer);
                }
            }
        }

        // Runs even while paused, so pending-incident timers queued by a response click are
        // removed at once, together with their UI object.
        foreach (TimerObject timer in timersToRemove)
        {
            activeTimers.Remove(timer);

            if (timer.uiObject != null)
            {
                Destroy(timer.uiObject);
            }
        }
        timersToRemove.Clear();

        // The countdown only moves while unpaused, and it is reset before drawing so one tick
        // draws one card.
        if (incidentCountdown <= 0)
        {
            incidentCountdown = GlobalSettings.INCIDENT_FREQUENCY;
            var evc = DrawEventCard();

            if (evc != null)
            {
                Debug.Log($"drew card \"{evc.title}\" ({evc.GetType()})");
                ExecuteEventCard(evc);
            }
            else
            {
                Debug.Log("No valid event cards left to draw");
            }

            // triggers
            foreach (EventCard eventcard in eventPool)
            {
                // Triggers are scanned only on incident ticks and right after the draw, so the id
                // that ExecuteEventCard just put into EventHistory can satisfy a trigger in the
                // same tick.
                if (eventcard.valid)
                {
                    foreach (IncidentPrereq prereq in eventcard.prereqs)
                    {
                        if (prereq.type == PrereqType.TRIGGER)
                        {
                            // Every space-separated id has to be in EventHistory; for "a b" with
                            // history {a, b, c} the intersection has 2 ids against 2 listed and
                            // the trigger fires, while history {a} gives 1 and it does not.
                            if (this.StoryManager.EventHistory.Intersect(prereq.trigger_id.Split(' ')).Count() ==
                                prereq.trigger_id.Split(' ').Length)
                            {
                                // Perpetual cards stay valid, so a satisfied trigger schedules
                                // them again at each later incident tick; fired is set below but
                                // this loop does not read it.
                                if (!eventcard.perpetual)
                                {
                                    eventcard.valid =
                                        false; // invalidate after being drawn, if perpetual also ignore validity
                                }

                                Debug.Log($"Trigger for {eventcard.id} activated. Delay: {prereq.seconds}s");
                                // A delay of zero runs the card at once; otherwise a DEFAULT timer
                                // runs it after prereq.seconds of scaled time.
                                if (prereq.seconds == 0)
                                {
                                    ExecuteEventCard(eventcard);
                                }
                                else
                                {
                                    activeTimers.Add(new TimerObject(TimerObjectType.DEFAULT, "TRIGGER prereq of " + eventcard.id, prereq.seconds, null, () =>
                                    {
                                        ExecuteEventCard(eventcard);
                                    }));
                                }

                                prereq.fired = true;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pays the cycle's income and moves the in-game date forward by one day, then refreshes the
    /// taskbar clock.
    /// </summary>
    private void _OnCycleCompleted()
    {
        money += incomePerCycle;
        StoryManager.CurrentDateTime = StoryManager.CurrentDateTime.AddDays(1);
        ProgramSupervisor.Taskbar.RefreshDate();
    }

    /// <summary>
    /// Records the id before running the card, so prerequisites checked afterwards can see it. Only
    /// cards whose runtime type is exactly Incident get a popup; every other card is cast to Event.
    /// </summary>
    private void ExecuteEventCard(EventCard card)
    {
        Debug.Log($"Executing Event {card.id}");

        this.StoryManager.EventHistory.Add(card.id);

        if (card.GetType() == typeof(Incident))
        {
            Incident incident = (Incident)card;

            ShowIncidentPopup(incident, true);
        }
        else
        {
            Event ev = (Event)card;

            // A card may send an email, apply effects, do both or do neither.
            if(ev.emailId != null)
            {
                this.ProgramSupervisor.EMail.ReceiveEmail(ev.emailId, false);
            }

            if (ev.effects != null)
            {
                foreach (StatEffect statEffect in ev.effects)
                {
                    ApplyEffect(statEffect);
                }
            }
        }
    }

    /// <summary>Shows an <see cref="Incident"/> as a popup</summary>
    public void ShowIncidentPopup(Incident incident)
    {
        // This overload adds no reaction timer, so showing an incident through it starts no
        // countdown and applies no default response.
        ShowIncidentPopup(incident, false);
    }

    /// <summary>
    /// Builds the incident dialog, pausing time until the player answers or minimizes it; with
    /// createReactionTimer the incident also gets a countdown that picks a response for the player.
    /// </summary>
    private void ShowIncidentPopup(Incident incident, bool createReactionTimer)
    {
        GameObject dialog = Instantiate(incidentDialogPrefab);

        if (createReactionTimer)
        {
            // When reaction time runs out, the first response is the default: its cost is charged
            // with no affordability check, so money can drop below zero, and its consequences are
            // applied.
            TimerObject timerObject = new TimerObject(TimerObjectType.PENDING_INCIDENT, incident.title, incident.reactionTime, null, () =>
            {
                if(incident.noNewUsersWhilePending) usersCanJoin = true;
                Debug.Log(
                    $"Incident {incident.title} reaction time ran out, executing response {incident.responses[0].title}");
                money -= incident.responses[0].costMoney;
                ExecuteIncidentResponse(incident.responses[0]);
                SystemNotificationController.QueueMessage(
                    $"Reaktionszeit für \"{incident.title}\" abgelaufen. Reaktion \"{incident.responses[0].title}\" wird ausgeführt");
            });
            // Tagging the timer with its incident lets a response click find and cancel this
            // countdown.
            timerObject.data = incident;

            activeTimers.Add(timerObject);
        }

        // The previous pause state is restored when the dialog is minimized or answered, so a
        // player who had paused stays paused.
        bool timePausedBeforePopup = TimePaused;
        PauseTime(true);

        dialog.transform
            .Find("Canvas/PopupFrame/Title")
            .gameObject
            .GetComponentInChildren<TextMeshProUGUI>().text = incident.title;
        dialog.transform
            .Find("Canvas/PopupFrame/Text")
            .gameObject
            .GetComponentInChildren<TextMeshProUGUI>().text = incident.description + (incident.noNewUsersWhilePending ? "\n\n<i>Bis Sie diese Entscheidung getroffen haben, können sich keine neuen Nutzer bei PictureIT anmelden.</i>" : "");
        // Minimizing closes the dialog without answering; the incident stays pending, and a
        // pending reaction timer keeps running.
        dialog.transform
            .Find("Canvas/PopupFrame/MinimizeButton")
            .gameObject
            .GetComponent<Button>()
            .onClick
            .AddListener(() =>
            {
                Destroy(dialog);
                ProgramSupervisor.DashboardP2.OpenExtension(true);
                // New users are blocked only from the moment the unanswered popup is minimized.
                if (incident.noNewUsersWhilePending) usersCanJoin = false;
                PauseTime(timePausedBeforePopup);
            });

        Transform buttonGroupTransform = dialog.transform.Find("Canvas/PopupFrame/ButtonGroup");

        // One button per response, its tooltip showing the description and its label showing the
        // cost.
        foreach (IncidentResponse response in incident.responses)
        {
            GameObject responseButton = Instantiate(incidentResponseButtonPrefab);
            responseButton
                .GetComponentInChildren<TextMeshProUGUI>().text = response.title;
            responseButton.transform.SetParent(buttonGroupTransform, false);
            //for unittesting purposes
            responseButton.name = response.title + "_Button";
            responseButton.GetComponent<TooltipUser>().TooltipText = response.description;

            // Affordability is judged once, when the popup is built: with 100 money a response
            // costing 150 is disabled, while a response costing 0 stays enabled even when money is
            // negative.
            if (money - response.costMoney < 0 && response.costMoney != 0)
            {
                responseButton.GetComponent<Button>().interactable = false;
                responseButton.GetComponentInChildren<TextMeshProUGUI>().text +=
                    string.Format($"\n<color={GlobalSettings.solutionNotAffordableColor}>({response.costMoney}€)</color>");
            }
            else
            {
                responseButton.GetComponentInChildren<TextMeshProUGUI>().text += string.Format($"\n({response.costMoney}€)");
                responseButton.GetComponent<Button>().onClick.AddListener(() =>
                {
                    // Answering restores the pause state, lifts the user block, charges the cost
                    // and cancels this incident's reaction timer.
                    PauseTime(timePausedBeforePopup);
                    if (incident.noNewUsersWhilePending) usersCanJoin = true;
                    money -= response.costMoney;
                    // A positive costTime delays the response's consequences by a dashboard timer
                    // of that many scaled seconds.
                    if (response.costTime > 0)
                    {
                        activeTimers.Add(new TimerObject(
                            TimerObjectType.DASHBOARD_COUNTER,
                            response.title,
                            response.costTime,
                            ProgramSupervisor.DashboardP2Extension.iconTask,
                            () => { ExecuteIncidentResponse(response); }));
                    }
                    else
                    {
                        ExecuteIncidentResponse(response);
                    }

                    // Matches PENDING_INCIDENT timers tagged with this incident; they are removed
                    // at the end of the next Update.
                    timersToRemove.AddRange(
                        activeTimers.FindAll(x =>
                            (Incident)x.data == incident && x.type == TimerObjectType.PENDING_INCIDENT));

                    Destroy(dialog);
                });
            }
        }
    }

    private void ExecuteIncidentResponse(IncidentResponse response)
    {
        // WaitForSeconds uses Unity's scaled time, not this class's pause or fast-forward, and for
        // a delayed response the wait starts only after that delay has run out.
        StartCoroutine(AddResponseToEventHistoryAfterSeconds(response.costTime, response.id));
        // Score sums the score of every response executed, default responses included.
        score += response.score;

        if (response.consequences != null)
        {
            foreach (StatEffect statEffect in response.consequences)
            {
                ApplyEffect(statEffect);
            }
        }
    }

    /// <summary>
    /// Two switches: the first parses parameters into param1, an operator, star value or defeat
    /// text, and param2, a float amount, throwing ArgumentException on a bad operator or number;
    /// the second applies the change. An effect with a duration then schedules a revert that calls
    /// this method again with the inverse operation.
    /// </summary>
    private void ApplyEffect(StatEffect effect)
    {
        Debug.Log("Applying Effect " + effect.Title);

        // Delayed effects reapply themselves once through a timer. Setting timeUntilActive to 0
        // first keeps them from rescheduling forever; it is restored for the card's next draw.
        if (effect.timeUntilActive > 0)
        {
            Debug.Log(
                $"Effect {effect.Title} has timeUntilActive: {effect.timeUntilActive}. Creating timer.");
            // The timer carries the same effect object, so the reapplication inside it also sees
            // any duration and sets up its own revert.
            activeTimers.Add(new TimerObject(TimerObjectType.DEFAULT, effect.title + "_count_until_active",
                effect.timeUntilActive, null, () =>
                {
                    float timeUntilActive = effect.timeUntilActive;
                    effect.timeUntilActive = 0; // Timer is only used once
                    ApplyEffect(effect);
                    effect.timeUntilActive = timeUntilActive;
                }));

            return;
        }

        // dynamic lets param1 hold a string or an int and param2 a float, with comparisons and
        // casts resolved at run time.
        dynamic param1 = 0, param2 = 0;
        StatEffectType revertType = effect.type;

        switch (effect.type)
        {
            case StatEffectType.USER:
            case StatEffectType.MONEY:
            case StatEffectType.USER_RATE:
            case StatEffectType.MONEY_RATE:
            case StatEffectType.RATING_MOD:
                param1 = effect.parameters[0];
                // Accepts "+" and "*"; any other operator stops the effect before anything
                // changes.
                if (!"+*".Contains(param1))
                {
                    throw new ArgumentException($"Unsupported operator {param1}");
                }

                // Parsing with en-US means "1.5" reads as 1.5 whatever the device culture is, and
                // the reverts below rely on this by writing a point.
                if (float.TryParse(effect.parameters[1],
                        NumberStyles.Float, new CultureInfo("en-US"),
                        out var valFloat))
                {
                    param2 = valFloat;
                }
                else
                {
                    throw new ArgumentException("Argument " + effect.parameters[1] + " can't convert to float.");
                }

                break;
            case StatEffectType.RATING_SET:
                // Parsed with the current culture as a whole number: "4" gives 4, while "4.5"
                // throws.
                if (int.TryParse(effect.parameters[0], out var valInt))
                {
                    param1 = valInt;
                }
                else
                {
                    throw new ArgumentException($"Argument {effect.parameters[0]} is unsupported for {StatEffectType.RATING_SET}.");
                }
                break;
            case StatEffectType.DEFEAT:
                // For DEFEAT the first parameter is the text shown on the Game Over screen.
                param1 = effect.parameters[0];
                break;
        }

        switch (effect.type)
        {
            case StatEffectType.MONEY:
                switch (param1)
                {
                    case "*":
                        // Multiplies and truncates: 1000 money with "*" 1.5 becomes 1500.
                        money = (int)(money * param2); // assume param2 is a float
                        break;
                    case "+":
                    default:
                        // The float is truncated toward zero, so "+" 2.9 adds 2 and "+" -2.9
                        // subtracts 2.
                        money = money + (int)param2; // assume param2 is an int
                        break;
                }
                break;
                
            case StatEffectType.USER_RATE:
                // Only "*" changes the rate; any other operator logs an error and leaves
                // userRateMultMod as it was.
                switch (param1 = effect.parameters[0])
                {
                    case "*":
                        this.userRateMultMod *= param2;
                        break;
                    default:
                        Debug.LogError(
                            $"Operation '{param1}' not supported for Effect type {StatEffectType.USER_RATE}");
                        break;
                }
                break;
                
            case StatEffectType.MONEY_RATE:
                switch (param1)
                {
                    case "*":
                        // Scales every later income computation in Update, not money already
                        // earned.
                        incomeMod *= param2; // assume param2 is a float
                        break;
                    
                    case "+":
                    default:
                        // Added to incomePerCycle each time Update recomputes it.
                        incomeAdd += param2;
                        break;
                }
                break;
                
            case StatEffectType.USER:
                // Storage is adjusted by the actual change after clamping: 10 users with "*" 0.5
                // leave 5, freeing 5 users' worth of STORAGE_PER_USER_GB, and a drop below zero
                // frees only what the remaining users held.
                int usersBefore = users;
                switch (param1)
                {
                    case "*":
                        //Clamping is necessary as users cannot go below 0
                        users = Mathf.Max((int)(users * param2), 0);
                        break;
                    case "+":
                    default:
                        users = Mathf.Max(users + (int)param2, 0); // assume param2 is an int
                        break;
                }
                // Each user takes 10 storage units, as in TryAddUser.
                server.StorageUsed += GlobalSettings.STORAGE_PER_USER_GB * (users - usersBefore);
                break;

            case StatEffectType.RATING_MOD:
                switch (param1)
                {
                    case "+":
                        // Clamped to the rating range, so a later "+" revert of the same amount
                        // may not land on the starting value.
                        newUserRating = Mathf.Clamp(newUserRating + (int)param2, GlobalSettings.MIN_RATING, GlobalSettings.MAX_RATING); // assume param2 is an int
                        Debug.Log("newUserRating: " + newUserRating);
                        break;
                    default:
                        Debug.LogError($"Only '+' is supported for param1 of {StatEffectType.RATING_MOD}");
                        break;
                }

                break;
            
            case StatEffectType.RATING_SET:
                try
                {
                    // Reverted as a RATING_MOD with the difference, so the timed revert below can
                    // undo it with "+". For example, going from 3 to 5 stores +2, and the revert
                    // applies -2. The effect itself stays a RATING_SET for its next use.
                    int val = Mathf.Clamp((int)param1, GlobalSettings.MIN_RATING, GlobalSettings.MAX_RATING);
                    param1 = "+";
                    param2 = val - newUserRating;//+= and then calculation to see the added difference
                    newUserRating = val;

                    revertType = StatEffectType.RATING_MOD;
 
                    Debug.Log("newUserRating: " + newUserRating);
                }
                catch (Exception e)
                {
                    Debug.LogError(StatEffectType.RATING_SET + " Bad Param1");
                    Debug.LogException(e);
                }
                break;
            
            case StatEffectType.DEFEAT:
            case StatEffectType.VICTORY:
                // Time stops for good here; PauseTime(false) is not called again within this
                // method.
                PauseTime(true);

                string title;
                string text;
                if (effect.type == StatEffectType.DEFEAT)
                {
                    // Marks this defeat, by its id, as found among the lessons learned.
                    LessonsLearnedController.RevealDefeat(effect.id);
                    title = "Game Over";
                    text = param1;
                }
                else
                {
                    // VICTORY takes its title and text from the end-screen JSON rather than from
                    // parameters.
                    EndScreenData endScreenData = JsonUtility.FromJson<EndScreenData>(EndScreenDataAsset.ToString());
                    title = endScreenData.title;
                    text = endScreenData.text;
                }

                GameObject EndScreen = Instantiate(EndScreenPrefab);
                EndScreen.transform.SetParent(MenuObject.transform.parent);
                // Taking the menu's sibling index puts the end screen just before the menu, so the
                // menu draws over it when activated.
                EndScreen.transform.SetSiblingIndex(MenuObject.transform.GetSiblingIndex());
                EndScreen.transform.Find("Canvas/PopupFrame/Title").GetComponent<TextMeshProUGUI>().text = title;
                EndScreen.transform.Find("Canvas/PopupFrame/Text").GetComponent<TextMeshProUGUI>().text = text;
                EndScreen.transform.Find("Canvas/PopupFrame/ButtonGroup/phase2_button")
                    .GetComponentInChildren<TextMeshProUGUI>().text = "Betriebsphase neu starten \n(noch nicht implementiert)";
                EndScreen.transform.Find("Canvas/PopupFrame/ButtonGroup/phase2_button").GetComponent<Button>().interactable = false;
                EndScreen.transform.Find("Canvas/PopupFrame/ButtonGroup/summary_button")
                    .GetComponentInChildren<TextMeshProUGUI>().text = "Erkenntnisse";
                EndScreen.transform.Find("Canvas/PopupFrame/ButtonGroup/summary_button").GetComponent<Button>().onClick.AddListener(() =>
                {
                    LessonsLearnedController.Show(true);
                });

                // The menu button is built at run time and added as the last child of the button
                // group.
                GameObject buttonBackToMenu = Instantiate(RectButtonPrefab);
                buttonBackToMenu.transform.SetParent(EndScreen.transform.Find("Canvas/PopupFrame/ButtonGroup/"));
                buttonBackToMenu.GetComponent<Button>().onClick.AddListener(() =>
                {
                    MenuObject.SetActive(true);
                });
                buttonBackToMenu.GetComponentInChildren<TextMeshProUGUI>().text = "Menü";
                break;
        }

        // Only "*" and "+" effects are reverted; RATING_SET qualifies because it rewrote its
        // parameters into a "+" difference above.
        if (effect.duration > 0)
        {
            Debug.Log(
                $"Effect {effect.Title} has a duration of {effect.duration}s. Creating Timer.");
            activeTimers.Add(new TimerObject(TimerObjectType.DASHBOARD_COUNTER, effect.Title, effect.duration,
                GetIcon(), () =>
                {
                    effect.title += " REVERT";
                    // The inverse of "*" 2 is "*" 0.5; Replace turns a comma decimal from the
                    // current culture into a point so the en-US parse succeeds.
                    if (param1 == "*")
                    {
                        ApplyEffect(new StatEffect(revertType, effect.Title, 0, 0,
                                new string[]
                                {
                                    param1,
                                    $"{1f / param2}"
                                       .Replace(",","."),
                                }));
                    }
                    else if (param1 == "+")
                    {
                        // The inverse of "+" 3 is "+" -3, applied with the same effect type.
                        ApplyEffect(new StatEffect(revertType, effect.Title, 0, 0,
                            new string[] { param1, $"{-param2}".Replace(",",".") }));
                    }
                }));
        }

        // Evaluated once, when the revert timer is created, so the icon matches the parameters as
        // parsed.
        Sprite GetIcon()
        {
            switch (effect.type)
            {
                case StatEffectType.USER_RATE:
                    if (param1 == "*")
                    {
                        return param2 > 1
                            ? ProgramSupervisor.DashboardP2Extension.iconUserRateUp
                            : ProgramSupervisor.DashboardP2Extension.iconUserRateDown;
                    }
                    if (param1 == "+")
                    {
                        return param2 > 0
                            ? ProgramSupervisor.DashboardP2Extension.iconUserRateUp
                            : ProgramSupervisor.DashboardP2Extension.iconUserRateDown;
                    }
                    return null;

                case StatEffectType.MONEY_RATE:
                    if (param1 == "*")
                    {
                        return param2 > 1
                            ? ProgramSupervisor.DashboardP2Extension.iconIncomeUp
                            : ProgramSupervisor.DashboardP2Extension.iconIncomeDown;
                    }
                    if (param1 == "+")
                    {
                        return param2 > 0
                            ? ProgramSupervisor.DashboardP2Extension.iconIncomeUp
                            : ProgramSupervisor.DashboardP2Extension.iconIncomeDown;
                    }
                    return null;

                // Types without their own icon fall back to the user-rate-down icon and log a
                // warning.
                default:
                    Debug.LogWarning("No icon specified for " + effect.type);
                    return ProgramSupervisor.DashboardP2Extension.iconUserRateDown;
            }
        }
    }

    /// <summary>
    /// Picks uniformly among valid cards; Random.Range with ints excludes the upper bound, so 3
    /// valid cards give an index of 0 to 2. Non-perpetual cards can be drawn only once.
    /// </summary>
    private EventCard DrawEventCard()
    {
        List<EventCard> valid = eventCardStack.FindAll(ev => ev.valid);
        if (valid.Count > 0)
        {
            int i = Random.Range(0, valid.Count);
            EventCard card = valid.ElementAt(i);
            if (!card.perpetual)
            {
                card.valid = false;
            }

            return card;
        }

        return null; // no event card
    }

    /// <summary>
    /// Adds the response id to EventHistory after the given delay, where trigger and EVENT_CARD
    /// prerequisites can match it.
    /// </summary>
    private System.Collections.IEnumerator AddResponseToEventHistoryAfterSeconds(float sec, string responseId)
    {
        yield return new WaitForSeconds(sec);
        this.StoryManager.EventHistory.Add(responseId);
    }

    /// <summary>
    /// A sixth-degree polynomial in cycleProgress times 24.3, scaled by 0.12; at progress 0 it
    /// gives 0.12 * 2.6 = 0.312, so 100 users count as 31 active at cycle start.
    /// </summary>
    private float GetCurrentlyActiveUsersPercentage(float cycleProgress)
    {
        float x = cycleProgress;
        float hour = 24.3f;
        return (float)(0.12f * (-4.53e-6 * Mathf.Pow(x * hour, 6) +
                               2.8576e-4 * Mathf.Pow(x * hour, 5) -
                               6.167224e-3 * Mathf.Pow(x * hour, 4) +
                               4.500372e-2 * Mathf.Pow(x * hour, 3) +
                               8.1086309e-2 * Mathf.Pow(x * hour, 2) -
                               1.318214285 * (x * hour) + 2.6f));
    }

    /// <summary>
    /// One user change per call: a join when Rating is above RATING_USER_LEAVE_THRESHOLD and
    /// storage fits, otherwise a leave; most outcomes add a vote, which feeds back into Rating.
    /// </summary>
    private bool TryAddUser()
    {
        // While joins are blocked each attempt adds a 2-star vote, pulling the average down.
        if (!usersCanJoin)
        {
            Debug.Log("no users can join right now");
            AddRating(2);
            return false;
        }

        if (Rating > GlobalSettings.RATING_USER_LEAVE_THRESHOLD)
        {
            // A join needs room for one more user's storage; when it does not fit, a 1-star vote
            // is recorded and users stay the same.
            if (server.StorageUsed + GlobalSettings.STORAGE_PER_USER_GB <= server.StorageCapacity) // add user if threshold not reached and storage is sufficient
            {
                users++;
                server.StorageUsed += GlobalSettings.STORAGE_PER_USER_GB;
                AddRating(newUserRating);
                return true;
            }

            else { // unhappy user
                Debug.Log("no space for new users left");
                AddRating(1);
                return false;
            }
        }

        // A leaving user still records newUserRating and frees its storage.
        if (users > 0) // remove user if below threshold
        {
            users--;
            AddRating(newUserRating);
            server.StorageUsed -= GlobalSettings.STORAGE_PER_USER_GB;
            return true;
        }

        Debug.Log("No users left to remove");
        return false;
    }

    /// <summary>
    /// The cost is charged at once and the capacity grows when the timer finishes; money equal to
    /// the cost is enough, and purchases made before earlier ones finish stack up.
    /// </summary>
    public void BuyStorageUpgrade(int amount, int cost)
    {
        if (money - cost >= 0)
        {
            money -= cost;
            activeTimers.Add(new TimerObject(
                TimerObjectType.DASHBOARD_COUNTER,
                "Storage Upgrade",
                GlobalSettings.STORAGE_UPGRADE_DURATION,
                ProgramSupervisor.DashboardP2Extension.iconTask,
                () => 
                    {
                        server.StorageCapacity += amount;
                        Debug.Log("Storage upgraded");
                    }));
        }
        else
        {
            Debug.Log("can't afford storage upgrade");
        }

    }

    /// <summary>
    /// Same flow as the storage upgrade, raising RamCapacity after RAM_UPGRADE_DURATION.
    /// </summary>
    public void BuyRamUpgrade(int amount, int cost)
    {
        if (money - cost >= 0)
        {
            money -= cost;
            activeTimers.Add(new TimerObject(
                TimerObjectType.DASHBOARD_COUNTER,
                "Ram Upgrade",
                GlobalSettings.RAM_UPGRADE_DURATION,
                ProgramSupervisor.DashboardP2Extension.iconTask,
                () => 
                {
                    server.RamCapacity += amount;
                    Debug.Log("Ram upgraded");
                }));
        }
        else
        {
            Debug.Log("can't afford Ram upgrade");
        }

    }

    /// <summary>
    /// Lowers cpuLoadPerUser after a fixed 10 seconds of scaled time.
    /// </summary>
    public void BuyCpuUpgrade(float amount, int cost)
    {
        if (money - cost >= 0)
        {
            money -= cost;
            activeTimers.Add(new TimerObject(
                TimerObjectType.DASHBOARD_COUNTER,
                "Server Performance Upgrade",
                10f,
                ProgramSupervisor.DashboardP2Extension.iconTask,
                () => 
                {
                    cpuLoadPerUser -= amount;
                    Debug.Log("CPU upgraded");
                }));
        }
        else
        {
            Debug.Log("can't afford CPU upgrade");
        }

    }

    /// <summary>
    /// Sets the flag read by Update and tints the pause button, which shows the active color while
    /// paused.
    /// </summary>
    public void PauseTime(bool pause)
    {
        this.timePaused = pause;

        if (ColorUtility.TryParseHtmlString(timePaused ? GlobalSettings.BUTTON_ACTIVE_COLOR : GlobalSettings.BUTTON_INACTIVE_COLOR, out Color color))
        {
            ProgramSupervisor.DashboardP2.PauseButton.transform.Find("Image")
                .GetComponentInChildren<Image>().color = color;
        }
        else
        {
            Debug.LogError("ColorUtility.TryParseHtmlString failed");
        }
    }

    /// <summary>
    /// Switching off restores REGULAR_TIME_MOD rather than an earlier speed.
    /// </summary>
    public void FastForwardTime(bool ff)
    {
        this.timeSpeedMod = ff ? GlobalSettings.FAST_FORWARD_TIME_MOD : GlobalSettings.REGULAR_TIME_MOD;

        if (ColorUtility.TryParseHtmlString(timeSpeedMod == GlobalSettings.FAST_FORWARD_TIME_MOD ? GlobalSettings.BUTTON_ACTIVE_COLOR : GlobalSettings.BUTTON_INACTIVE_COLOR, out Color color))
        {
            ProgramSupervisor.DashboardP2.FastForwardButton.transform.Find("Image")
                .GetComponentInChildren<Image>().color = color;
        }
        else
        {
            Debug.LogError("ColorUtility.TryParseHtmlString failed");
        }
    }


    /// <summary>
    /// One line per star value, for example "1 : 0" up to "5 : 12", shown in the rating tester.
    /// </summary>
    public string GetRatingsList()
    {
        string list = "";
        for (int i = 0; i < ratings.Length; i++)
        {
            list += $"{i+1} : {ratings[i]}\n";
        }

        return list;
    }

    /// <summary>
    /// Values of 3 or more are replaced by a weighted pick from positiveRatingBalance, so
    /// AddRating(5) may record a 3; values of 1 and 2 are kept. With a random value of 0.5 the
    /// cumulative weights 0.4 and 0.75 pick 4.
    /// </summary>
    public void AddRating(int rating)
    {
        if (rating >= 3)
        {
            rating = GetRandomWeightedValue(positiveRatingBalance);
        }

        rating = Mathf.Clamp(rating, GlobalSettings.MIN_RATING, GlobalSettings.MAX_RATING);
        ratings[rating - 1]++; // if index is used, 1* ... 5* is index 0 ... 4
        numRatings++;
    }


    /// <summary>
    /// Reads every card from the JSON, keeps in eventPool those whose prerequisite types parse, and
    /// puts on the draw pile those that also pass their checks and their EVENT_CARD prerequisite.
    /// </summary>
    private void LoadIncidents()
    {
        void _FindAndRegisterDefeatPossibilities(EventCard evc)
        {
            if (evc.GetType() == typeof(Incident))
            {
                Incident inc = (Incident)evc;
                foreach (IncidentResponse incidentResponse in inc.responses) {
                    if (incidentResponse.consequences != null && incidentResponse.consequences.Length > 0) {
                        foreach (StatEffect statEffect in incidentResponse.consequences) {
                            // Compares typeString because statEffect.type is filled only later by
                            // the assert functions.
                            if (statEffect.typeString == StatEffectType.DEFEAT.ToString()) {
                                LessonsLearnedController.RegisterDefeatPossibility(statEffect.id, statEffect.parameters[0]);
                            }
                        }
                    }
                }
            } else if (evc.GetType() == typeof(Event)) {
                Event ev = (Event) evc;
                if (ev.effects != null) {
                    foreach (StatEffect statEffect in ev.effects) {
                        if (statEffect.typeString == StatEffectType.DEFEAT.ToString()) {
                            LessonsLearnedController.RegisterDefeatPossibility(statEffect.id, statEffect.parameters[0]);
                        }
                    }
                }
            }
        }

        // Fills each prereq.type through the out parameter; one unknown type drops the whole card
        // from both the pool and the draw pile.
        bool _Parse_Prereq(IncidentPrereq[] prereqs)
        {
            foreach (IncidentPrereq prereq in prereqs)
            {
                if (!Enum.TryParse(prereq.typeString, out prereq.type))
                {
                    Debug.LogWarning($"Invalid Prereq type {prereq.typeString}");
                    return false;
                }
            }
            return true;
        }

        // Decides draw-pile entry from EVENT_CARD prerequisites against the history and traits as
        // they are at load time.
        bool _Evaluate_Prereq(IncidentPrereq[] prereqs)
        {
            IncidentPrereq[] eventcardPrereqs = Array.FindAll(prereqs, (p) => p.type == PrereqType.EVENT_CARD);
            // Without an EVENT_CARD prerequisite the card can only enter play through a trigger.
            if (eventcardPrereqs.Length <= 0)
            {
                return false;
            }

            foreach (IncidentPrereq prereq in eventcardPrereqs)
            {
                // No trigger ids means only the probability check decides.
                if (prereq.trigger_id == null)
                {
                    return _ProbabilityCheck(prereq);
                }

                var EvId_TriggerID_Overlap =
                    this.StoryManager.EventHistory.Intersect(prereq.trigger_id.Split(' ')).Count();
                // All ids have to be in EventHistory, or all in AquiredTraits; for "a b" with a in
                // the history and b only among the traits, neither count reaches 2.
                if (
                    EvId_TriggerID_Overlap == prereq.trigger_id.Split(' ').Length ||
                    StoryManager.AquiredTraits.Intersect(prereq.trigger_id.Split(' ')).Count() == prereq.trigger_id.Split(' ').Length
                )
                {
                    return _ProbabilityCheck(prereq);
                }
                // The first EVENT_CARD prerequisite decides and later ones are not looked at.
                return false;
            }
            return false;
        }

        // Returns false on the first effect with an unknown type, or a DEFEAT effect without an
        // id.
        bool _Event_Asserts(Event ev)
        {
            if (ev.effects != null)
            {
                foreach (StatEffect statEffect in ev.effects)
                {
                    // Parsing also fills statEffect.type, which ApplyEffect relies on later.
                    if (!Enum.TryParse(statEffect.typeString, out statEffect.type))
                    {
                        Debug.LogWarning($"Invalid Stat Effect type {statEffect.typeString}");
                        return false;
                    } else if (statEffect.type == StatEffectType.DEFEAT) {
                        
                        if (statEffect.id == null) {
                            Debug.LogError($"DEFEAT Effect {statEffect.title} needs an id");
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        // An incident needs at least one response, because the reaction timer falls back to the
        // first.
        bool _Incident_Asserts(Incident incident)
        {
            if (incident.responses == null || incident.responses.Length == 0)
            {
                Debug.LogWarning($"Incident {incident.title} has no responses");
                return false;
            }

            foreach (IncidentResponse incidentResponse in incident.responses)
            {
                if (incidentResponse.consequences != null)
                {
                    // Null consequences are allowed, but an empty array rejects the incident.
                    if (incidentResponse.consequences.Length == 0)
                    {
                        Debug.LogWarning($"Incident Response {incidentResponse.title} has an empty list of consequences");
                        return false;
                    }
                    foreach (StatEffect statEffect in incidentResponse.consequences)
                    {
                        // parse
                        if (!Enum.TryParse(statEffect.typeString,
                                out statEffect.type))
                        {
                            Debug.LogWarning($"Invalid Stat Effect type {statEffect.typeString}");
                            return false;
                        } else if (statEffect.type == StatEffectType.DEFEAT) {
                            
                            if (statEffect.id == null) {
                                Debug.LogError($"DEFEAT Effect {statEffect.title} needs an id");
                                return false;
                            }
                        }
                    }
                }
            }
            if (incident.prereqs == null)
            {
                Debug.LogWarning($"Incident {incident.title} has no prereq");
                return false;
            }

            return true;
        }

        bool _ProbabilityCheck(IncidentPrereq prereq)
        {
            // JsonUtility leaves a missing float field at 0, so 0 counts as a certain pass.
            if (prereq.probability == 0f) // if the property is not in the json
            {
                return true;
            }
            // Passes when Random.value is below probability, so a probability of 0.7 passes
            // about 70% of the time.
            return Random.value < prereq.probability;
        }

        string json = incidentTextAsset.text;
        allIncidents = JsonUtility.FromJson<Incidents>(json);

        foreach (Incident it in allIncidents.incidents)
        {
            if (_Parse_Prereq(it.prereqs))
            {
                eventPool.Add(it);
                _FindAndRegisterDefeatPossibilities(it);
                // The asserts run before the prerequisite check and parse effect types even when
                // the card does not reach the draw pile; Contains keeps a card from being added
                // twice.
                if (_Incident_Asserts(it) && _Evaluate_Prereq(it.prereqs) && !eventCardStack.Contains(it))
                {
                    eventCardStack.Add(it);
                    Debug.Log($"added '{it.title}' (Incident) to event pool");
                }
            }
        }

        foreach (Event ev in allIncidents.events)
        {
            if (_Parse_Prereq(ev.prereqs))
            {
                eventPool.Add(ev);
                _FindAndRegisterDefeatPossibilities(ev);
                if (_Event_Asserts(ev) && _Evaluate_Prereq(ev.prereqs) && !eventCardStack.Contains(ev))
                {
                    eventCardStack.Add(ev);
                    Debug.Log($"added '{ev.title}' (Event) to event pool");
                }
            }
        }

        string s = "EventCardStack: ";
        foreach (EventCard x in eventCardStack)
        {
            s += $"[{x.title}] ";
        }

        Debug.Log(s);
    }

    /// <summary>
    /// Each line of the two log files becomes one EventHistory entry or one acquired trait; a
    /// missing file is logged and skipped.
    /// </summary>
    private void LoadSolutionsLog()
    {
        string path = Application.persistentDataPath + "/SolutionsLog.txt";

        try
        {
            Debug.Log($"Loading solutions from {path}");
            using (StreamReader sr = new StreamReader(path))
            {
                String line;
                while ((line = sr.ReadLine()) != null)
                {
                    this.StoryManager.EventHistory.Add(line);
                }
            }
        }
        catch (FileNotFoundException e)
        {
            Debug.LogWarning($"{path} not found.");

        }

        path = Application.persistentDataPath + "/TraitsLog.txt";
        Debug.Log($"Loading traits from {path}");
        try
        {
            using (StreamReader sr = new StreamReader(path))
            {
                String line;
                while ((line = sr.ReadLine()) != null)
                {
                    this.StoryManager.AquiredTraits.Add(line);
                }
            }
        }
        catch (FileNotFoundException e)
        {
            Debug.LogWarning($"{path} not found.");
        }
    }

    /// <summary>
    /// Replaces the phase-one dashboard with the phase-two prefab at the same parent, sibling
    /// index, position and size, then changes the taskbar and browser for this phase.
    /// </summary>
    private void UpdateUI()
    {
        GameObject replacementProgram = Instantiate(DashboardProgramPrefab);

        GameObject oldProgram = ProgramSupervisor.DashboardP1.gameObject;
        RectTransform replacementProgramRect = replacementProgram.transform.GetComponent<RectTransform>();
        RectTransform oldProgramRect = oldProgram.transform.GetComponent<RectTransform>();


        replacementProgram.name = "DashboardP2";

        // Passing false keeps the prefab's local layout instead of keeping its world position.
        replacementProgram.transform.SetParent(oldProgram.transform.parent, false);
        replacementProgram.transform.SetSiblingIndex(oldProgram.transform.GetSiblingIndex());
        replacementProgram.transform.position = oldProgram.transform.position;
        replacementProgramRect.sizeDelta = oldProgramRect.sizeDelta;

        // Destroy takes effect at the end of the frame, after the copy has read the old
        // dashboard's layout.
        Destroy(oldProgram);

        //Enable Monitoring Taskbar button
        ProgramSupervisor.Taskbar.ActivateProgramButton(ProgramSupervisor.MonitoringProgram.gameObject, true);
        
        // Remove browser favourites
        var favouritesToRemove = new string[] { "Meso", "Green Hills", "FCorp", "Suspicious Enterprises", "MBI" };
        // Removes each of the listed browser favourites by its label.
        foreach (var fav in favouritesToRemove) {
            ProgramSupervisor.Browser.RemoveFavouriteButton(fav);
        }
        
        ButtonAnleitungP2.SetActive(true);
    }

    /// <summary>
    /// Sorts the list in place, so positiveRatingBalance itself is reordered, then walks the
    /// cumulative weights: 0.4, 0.75, 1.0 for the sorted defaults, so a random value of 0.9 gives
    /// 5.
    /// </summary>
    private int GetRandomWeightedValue(List<(int code, float probability)> values)
    {
        // Sort the list in descending order by probabilities
        values.Sort((x, y) =>
        {
            if (x.Item2 > y.Item2)
                return -1;
            else if (y.Item2 > x.Item2)
                return 1;
            else
                return 0;
        });
        // Random.value lies between 0 and 1 inclusive, so a value not below the summed weights
        // reaches the -1 return, which AddRating then clamps to MIN_RATING.
        float randomValue = Random.value;
        float cummuledProb = 0;
        foreach (var entry in values)
        {
            cummuledProb += entry.Item2;
            if (randomValue < cummuledProb)
            {
                return entry.Item1;
            }
        }
        // Theoretically never should be reached but just for safety
        return -1;
    }
}
