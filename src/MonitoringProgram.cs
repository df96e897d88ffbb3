/*
 * Runs the monitoring program, which hosts a single HTML page in an embedded browser and builds
 * one navigation button per page listed in a JSON asset. The page polls the program through JS
 * queries; it answers with server and money figures from StoryPhaseTwo or starts upgrade
 * purchases. pageToDisplay is shared between the two paths: button clicks set it and every status
 * reply sends it back. The "Logs" page is a native text box, rebuilt from the logs list every
 * frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using System.Linq;
using SimpleWebBrowser;

/// <summary>
/// Reply payload for the status query, serialized with JsonUtility.ToJson; while paused only
/// displayPage and paused are filled, the rest keep defaults.
/// </summary>
[Serializable]
public class MonitoringJSQueryData {
    public float CurrentServerLoad;
    public int RamCapacity;
    public int StoragePercentUsed;
    public int Users;
    public int StorageCapacity;
    public int StorageUsed;
    public ServerUpgradeOptions upgradeOptions;
    public string Date;
    public int dailyIncome;
    public int availableMoney;
    public string displayPage;
    public List<string> logs;
    public string hoster;
    public string serverType;
    public bool paused;
}

public class MonitoringProgram : MonoBehaviour {
    ProgramSupervisor ProgramSupervisor;
    StoryPhaseTwo StoryPhaseTwo;

    /// <summary>
    /// Keyed by page name; Dictionary.Add throws on a duplicate name, so names in the page list
    /// must be unique.
    /// </summary>
    Dictionary<string, MonitoringPage> websites = new Dictionary<string, MonitoringPage>();
    Dictionary<string, GameObject> buttons = new Dictionary<string, GameObject>();

    /// <summary>
    /// htmlClass of the last selected page, returned with each status reply so the page can show
    /// that section.
    /// </summary>
    string pageToDisplay;

    /* positions control animation of program opening and closing */
    private Vector3 openPosition;
    private Vector3 closedPosition;

    [SerializeField] TextAsset WebsiteList;
    [SerializeField] GameObject favoritesArea;
    [SerializeField] GameObject buttonPrefab;
    [SerializeField] WebBrowser2D Browser;
    [SerializeField] GameObject logTextbox;
    [SerializeField] GameObject logsContent;

    [HideInInspector]
    public List<MonitoringLogMessage> logs = new List<MonitoringLogMessage>();

    // Start is called before the first frame update
    void Start() {
        ProgramSupervisor = GameObject.Find("GlobalCode").GetComponent<ProgramSupervisor>();
        ProgramSupervisor.MonitoringProgram = this;
        StoryPhaseTwo = GameObject.Find("GlobalCode").GetComponent<StoryPhaseTwo>();

        // The open position is the browser's position at Start; the closed one is a screen height
        // lower.
        openPosition = Browser.gameObject.transform.position;
        closedPosition = new Vector3(openPosition.x, openPosition.y - Screen.height, openPosition.z);

        /* read available css classes (aka. webpages) and create their corresponding favourites buttons and collect meta informations */
        MonitoringPageContainer monitoringPagesContainer = JsonUtility.FromJson<MonitoringPageContainer>(WebsiteList.ToString());
        foreach (MonitoringPage monitoringPage in monitoringPagesContainer.pages) {
            websites.Add(monitoringPage.name, monitoringPage);
            CreateFavouriteButton(monitoringPage);
        }

        // Only one HTML file is loaded; switching pages changes which class the page displays, not
        // the loaded file.
        Browser.ChangeWebsite(Application.streamingAssetsPath + "/Monitoring/" + monitoringPagesContainer.monitoringHtmlFile);

        // Must run after the loop, since the buttons come from CreateFavouriteButton; an empty
        // page list makes index 0 throw.
        buttons[monitoringPagesContainer.pages[0].name].GetComponent<Button>().onClick.Invoke(); /* show default page */

        Browser.OnJSQuery += MonitoringJSQueryHandler;
    }

    private void MonitoringJSQueryHandler(string queryString) {
        // If either problem has no taken solution, Array.Find yields null and .title throws; that
        // case returns "" while other exceptions propagate. With titles A and B the result is
        // "A-B".
        string _getHosterString() {
            StorySolution serviceP = Array.Find(ProgramSupervisor.StoryManager.GetProblemByID("P_Select_Provider").solutions, solution => solution.solutionTaken);
            StorySolution hardwareP = Array.Find(ProgramSupervisor.StoryManager.GetProblemByID("P_Find_Hosting_Model").solutions, solution => solution.solutionTaken);

            try {
                return serviceP.title + "-" + hardwareP.title;
            } catch (NullReferenceException) {
                return "";
            } catch (Exception) {
                throw;
            }
        }
        string _getServerTypeString() {
            // Takes the problem that follows the taken hosting-model solution and returns the
            // title of its taken solution; a null anywhere in that chain gives "".
            StorySolution serverHardwareP = Array.Find(ProgramSupervisor.StoryManager.GetProblemByID("P_Find_Hosting_Model").solutions, solution => solution.solutionTaken);
            try {
                return Array.Find(ProgramSupervisor.StoryManager.getNextProblem(serverHardwareP.id).solutions, solution => solution.solutionTaken).title;
            } catch (NullReferenceException) {
                return "";
            } catch (Exception) {
                throw;
            }
        }

        /* abort early if StoryP2 isn't loaded yet */
        if (ProgramSupervisor.StoryPhaseTwo == null) {
            // Returns without answering the query.
            return;
        }

        /* parse js query and build object */
        Debug.Log(queryString);
        JSResponse query = JsonUtility.FromJson<JSResponse>(queryString);

        try {
            // Matching is case-insensitive; on an unknown name the error is logged and the switch
            // still runs with whatever queryType already held.
            query.queryType = (JSQueryType) Enum.Parse(typeof(JSQueryType), query.queryTypeString, true);
        } catch (ArgumentException) {
            Debug.LogError("Unsupported CEF qurey " + queryString);
        }

        switch (query.queryType) {
            case JSQueryType.MONITORING_GET_SERVER_STATUS:
                // Full figures go out only while time runs. Load is RamPercentageUsed times 100 as
                // a float, while storage percent is truncated by the int cast, e.g. 0.756 gives
                // 75.
                if (StoryPhaseTwo.TimePaused == false) {
                    /* collect data from story phase 2 and forward it to JS caller */
                    MonitoringJSQueryData data = new MonitoringJSQueryData {
                        RamCapacity = StoryPhaseTwo.server.RamCapacity,
                        CurrentServerLoad = StoryPhaseTwo.server.RamPercentageUsed * 100,
                        StoragePercentUsed = (int) (StoryPhaseTwo.server.StoragePercentageUsed * 100),
                        Users = StoryPhaseTwo.Users,
                        upgradeOptions = StoryPhaseTwo.server.GetUpgradeOptions(),
                        StorageCapacity = StoryPhaseTwo.server.StorageCapacity,
                        StorageUsed = StoryPhaseTwo.server.StorageUsed,
                        Date = ProgramSupervisor.StoryManager.CurrentDateTime.Date.ToShortDateString(),
                        dailyIncome = StoryPhaseTwo.IncomePerCycle,
                        availableMoney = StoryPhaseTwo.Money,
                        displayPage = pageToDisplay,
                        hoster = _getHosterString(),
                        serverType = _getServerTypeString(),
                        paused = StoryPhaseTwo.TimePaused
                    };
                    Debug.Log("query Page: " + pageToDisplay);
                    Browser.RespondToJSQuery(JsonUtility.ToJson(data));
                } else {
                    // The paused reply carries only the page and the pause flag.
                    MonitoringJSQueryData data = new MonitoringJSQueryData {
                        displayPage = pageToDisplay,
                        paused = StoryPhaseTwo.TimePaused
                    };
                    Browser.RespondToJSQuery(JsonUtility.ToJson(data));
                }
                break;
            case JSQueryType.MONITORING_START_UPGRADE:
                // Unknown upgrade ids match no case and are ignored without a reply.
                string id = query.queryParam;
                switch (id) {
                    case "storage1":
                        StoryPhaseTwo.BuyStorageUpgrade(GlobalSettings.STORAGE_UPGRADE_AMOUNT_SMALL, GlobalSettings.STORAGE_UPGRADE_COST_SMALL);
                        break;
                    case "storage2":
                        StoryPhaseTwo.BuyStorageUpgrade(GlobalSettings.STORAGE_UPGRADE_AMOUNT_BIG, GlobalSettings.STORAGE_UPGRADE_COST_BIG);
                        break;
                    case "performance1":
                        // RAM upgrade size scales with current capacity, e.g. factor 0.25 on
                        // capacity 10 gives 2.5, which RoundToInt rounds to the even 2.
                        StoryPhaseTwo.BuyRamUpgrade(Mathf.RoundToInt(GlobalSettings.SERVER_UPGRADE_FACTOR_SMALL * StoryPhaseTwo.server.RamCapacity), GlobalSettings.RAM_UPGRADE_COST_SMALL);
                        break;
                    case "performance2":
                        StoryPhaseTwo.BuyRamUpgrade(Mathf.RoundToInt(GlobalSettings.SERVER_UPGRADE_FACTOR_BIG * StoryPhaseTwo.server.RamCapacity), GlobalSettings.RAM_UPGRADE_COST_BIG);
                        break;
                }
                break;
            case JSQueryType.LOG_MESSAGE:
                // Forwards text from the page to the Unity console.
                Debug.Log("[Browser] " + query.queryParam);
                break;
        }
    }

    /// <summary>
    /// Sorts logs in place and reverses it, giving the opposite of MonitoringLogMessage's
    /// comparison order; the whole text is rebuilt every frame.
    /// </summary>
    private void Update() {
        string displayStr = "";
        logs.Sort();
        logs.Reverse();
        foreach (MonitoringLogMessage log in logs) {
            displayStr += log.ToString() + "\n";
        }
        logTextbox.GetComponent<TextMeshProUGUI>().text = displayStr;
    }

    /* hides or shows browser */
    public void ShowBrowser(bool newOpenStatus) {
        // Hides the browser by moving it off-screen; the object stays active.
        Browser.gameObject.transform.position = newOpenStatus ? openPosition : closedPosition;
    }

    /* create button in left navigation */
    public void CreateFavouriteButton(MonitoringPage page) {
        // Public entry point; a second call with the same page name throws at buttons.Add.
        GameObject b = Instantiate(buttonPrefab);

        b.name = page.name + "_Button";
        b.GetComponentInChildren<TextMeshProUGUI>().text = page.name;
        b.transform.SetParent(favoritesArea.transform);
        // SetParent keeps world transform by default, so the scale is reset to one under the new
        // parent.
        b.transform.localScale = Vector3.one;

        /* on click: show corresponding browser page */
        b.GetComponent<Button>().onClick.AddListener(() => showMonitoringPage(page));

        buttons.Add(page.name, b);
    }

    /* show browser with selected monitoring website pages */
    private void showMonitoringPage(MonitoringPage page) {
        // The page named "Logs" swaps the browser for the native log box; every other page does
        // the reverse.
        if (page.name == "Logs") {
            ShowBrowser(false);
            logsContent.SetActive(true);
        } else {
            logsContent.SetActive(false);
            ShowBrowser(true);
        }

        /* call js function to display css class referenced by page */
        pageToDisplay = page.htmlClass;

        // Only pages with a registered button get their button selected.
        if (buttons.ContainsKey(page.name)) {
            /* select button */
            buttons[page.name].GetComponent<Button>().Select();
            Debug.Log("showing monitoring page " + page.name);
        }
    }
}
