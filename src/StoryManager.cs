/*
 * Loads a branching story from JSON and drives it one decision at a time. LoadStory indexes every
 * problem and solution by ID, and Start makes the successor of "StoryBegin" the current problem.
 * ProcessStoryEvent either reveals a solution of the current problem on the dashboard or completes
 * a decision. Completing one records it, applies its costs, picks the next problem and raises
 * OnStoryNodeChanged. Reaching "StoryEnd" writes the taken solutions and traits to files and shows
 * the end popup, whose button enables phase two.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class StoryManager : MonoBehaviour
{
    public delegate void StoryNodeChange(string newNodeId);
    /// <summary>
    /// Raised with the new current problem's ID after each completed decision.
    /// </summary>
    public event StoryNodeChange OnStoryNodeChanged;
    /// <summary>
    /// Lookup tables filled by LoadStory; solution entries are the same objects as in the problems'
    /// solutions arrays.
    /// </summary>
    public Dictionary<string, StoryProblem> ProblemNodes { get; } = new Dictionary<string, StoryProblem>();
    public Dictionary<string, StorySolution> SolutionNodes { get; } = new Dictionary<string, StorySolution>();
    public List<string> AquiredTraits { get; } = new List<string>();
    /// <summary>
    /// IDs of taken solutions; getNextProblem checks these to choose conditional successors.
    /// </summary>
    public HashSet<string> EventHistory { get; } = new HashSet<string>();

    /// <summary>
    /// Resources start from GlobalSettings and change only when a decision completes.
    /// </summary>
    int money = GlobalSettings.START_MONEY; int time = GlobalSettings.START_TIME; int fortification = 0;

    /// <summary>
    /// Problems already decided, by ID; Dictionary.Add throws if the same problem is completed
    /// twice.
    /// </summary>
    public Dictionary<string, StoryProblem> SolvedProblems { get; } = new Dictionary<string, StoryProblem>();

  
    public int AvailableMoney { get { return money; } }
    public int AvailableTime { get { return time; } }


    Story story;

    public TextAsset StoryFileAsset;
    ProgramSupervisor ProgramSupervisor;

    public GameObject EndScreenPrefab;
    public TextAsset EndScreenDataAsset;
    public GameObject StartScreen;

    public GameObject StoryNodeSummaryContainerPrefab;

    /// <summary>
    /// Parsed from GlobalSettings.START_DATE and advanced one day per completed decision.
    /// </summary>
    [HideInInspector]
    public DateTime CurrentDateTime;
    [HideInInspector]
    public StoryProblem CurrentProblem;



    void Start()
    {
        ProgramSupervisor = GameObject.Find("GlobalCode").GetComponent<ProgramSupervisor>();
        ProgramSupervisor.StoryManager = this;
        // The story must be loaded first because getNextProblem reads the lookup tables; the first
        // current problem is the successor of "StoryBegin", not that node itself.
        story = LoadStory(StoryFileAsset);
        CurrentProblem = getNextProblem("StoryBegin");
        // ParseExact throws a FormatException unless START_DATE follows this exact day.month.year
        // hour:minute layout.
        CurrentDateTime = DateTime.ParseExact(GlobalSettings.START_DATE, "dd.MM.yyyy HH:mm", CultureInfo.InvariantCulture);
        StartScreen.SetActive(true);
    }

    // Load and pre-process story. Returns a copy of the story
    Story LoadStory(TextAsset storyFile)
    {
        Debug.Log("Loading story");
        // JsonUtility fills only serialized fields; solutionRevealed and solutionTaken stay false
        // because they are marked NonSerialized.
        Story loadedStory = JsonUtility.FromJson<Story>(storyFile.text);

        if (loadedStory.storyNodes == null || loadedStory.storyNodes.Length == 0)
        {
            Debug.LogWarning("WARNING: Story seems to be empty");
        }
        // filling lookup dictionary with all nodes from story
        foreach (StoryProblem p in loadedStory.storyNodes)
        {
            // A repeated problem or solution ID is logged and rethrown, so loading stops at the
            // first duplicate.
            try
            {
                ProblemNodes.Add(p.id, p);
            }
            catch (System.ArgumentException)
            {
                Debug.LogError("Duplicate Problem " + p.id);
                throw;
            }

            if (p.solutions != null)
                foreach (StorySolution s in p.solutions)
                {
                    try
                    {
                        SolutionNodes.Add(s.id, s);
                    }
                    catch (System.ArgumentException)
                    {
                        Debug.LogError("Duplicate Solution " + s.id);
                        throw;
                    }
                    
                }
            // Splits prereq on single spaces and logs an error when a token repeats, e.g. "S1 S2
            // S1" logs once; the StoryEnd node is not checked.
            var succIDs = new List<string>();
            if (p.prereq != null && p.id != "StoryEnd")
            {
                foreach (string e in p.prereq.Split(' '))
                {
                    if (!succIDs.Contains(e))
                        succIDs.Add(e);
                    else
                        Debug.LogError("Can't have multiple Nodes with the same prereq");
                }
            }
        }
        // Check if there is valid Begin and End to the story
        if (!ProblemNodes.ContainsKey("StoryBegin") || !ProblemNodes.ContainsKey("StoryEnd"))
        {
            // A missing StoryBegin or StoryEnd is only logged; the story is still returned.
            Debug.LogError("No StoryBegin or StoryEnd Node found!");
        }
        return loadedStory;
    }


    /**
     * Processes all the story events
     */
    public void ProcessStoryEvent(StoryEventType e, string solutionID)
    {
        StorySolution solution = GetSolutionByID(solutionID);

        if (solution == null)
        {
            Debug.LogError("ERROR: Solution '" + solutionID + "' could not be found");
        }

        switch (e)
        {
            // StorySolution does not override Equals, so the membership test below compares
            // references; this works because SolutionNodes holds the same instances as
            // CurrentProblem.solutions.
            case (StoryEventType.REVEAL_SOLUTION):
                {
               
                    // Only accept reveal events if they pertain to the current problem's solutions
                    if (Array.Exists(CurrentProblem.solutions, s => s.Equals(solution)))
                    {
                        solution.solutionRevealed = true;
                        ProgramSupervisor.DashboardP1Extension.CreateSolutionButton(solution);
                        ProgramSupervisor.Taskbar.SetTaskDashboardAreaNotification(true);
                    } else
                    {
                        Debug.LogWarning(string.Format("Trying to reveal Solution {0}, but it's not part of the current problem {1}", solution.id, CurrentProblem.id));
                    }
                    break;
                }

            case (StoryEventType.COMPLETE_DECISION):
                {
                    // EventHistory must gain the ID before getNextProblem runs below, since
                    // conditional successors are chosen from it.
                    EventHistory.Add(solutionID);
                    SolvedProblems.Add(CurrentProblem.id, CurrentProblem);

                    solution.solutionTaken = true;

                    if (solution.solutionTrait != null)
                    {
                        AquiredTraits.Add(solution.solutionTrait);
                    }
                    // Costs are subtracted directly, e.g. 1000 money and a cost of 300 leave 700;
                    // nothing here checks affordability.
                    money -= solution.solutionCostMoney;
                    time -= solution.solutionCostTime;
                    fortification += solution.solutionBonusFortification;
                    CurrentProblem = getNextProblem(solutionID);
                    CurrentDateTime = CurrentDateTime.AddDays(1);
                    // Subscribers such as the supervisor and achievements react to the new problem
                    // ID here, before the end check below.
                    OnStoryNodeChanged(CurrentProblem.id);
                    // Reference comparison with the indexed StoryEnd node; reaching it ends phase
                    // one.
                    if (CurrentProblem == GetProblemByID("StoryEnd"))
                    {
                        this.StoryPhaseOneCompleted();
                    }
                    break;
                }
            default:
                {
                    Debug.LogError("ERROR: Invalid event type");
                    break;
                }
        }
        return;
    }



    private void StoryPhaseOneCompleted()
    {
        this.WriteSolutionsLog();
        this.ShowPhaseOneSummary();
    }

    private void WriteSolutionsLog()
    {
        // Both files are overwritten each time; EventHistory is a HashSet, so the line order is
        // not guaranteed to match the order solutions were taken.
        string path = Application.persistentDataPath + "/SolutionsLog.txt";
        Debug.Log("Writing taken solutions to " + path);
        using (var writer = new System.IO.StreamWriter(path, false))
        {
            foreach (string solutionID in EventHistory)
            {
                writer.WriteLine(solutionID);
            }
        }

        // Traits keep acquisition order and may repeat when several solutions grant the same
        // trait.
        path = Application.persistentDataPath + "/TraitsLog.txt";
        using (var writer = new System.IO.StreamWriter(path, false))
        {
            foreach (string trait in AquiredTraits)
            {
                writer.WriteLine(trait);
            }
        }
    }

    // Shows end-story message and adds a listener to the button event
    private void ShowPhaseOneSummary()
    {
        

        EndScreenData endScreenData = JsonUtility.FromJson<EndScreenData>(EndScreenDataAsset.ToString());
        GameObject endscreen = Instantiate(EndScreenPrefab);
        // The prefab must contain these exact child paths; Transform.Find returns null for a
        // missing one, and the following GetComponent call then throws.
        endscreen.transform.Find("Canvas/PopupFrame/Title").GetComponent<TMPro.TextMeshProUGUI>().text = endScreenData.title;
        endscreen.transform.Find("Canvas/PopupFrame/Text").GetComponent<TMPro.TextMeshProUGUI>().text = endScreenData.text;
        // The phase-two button gets two listeners, invoked in the order added: LaunchPhaseTwo,
        // then destroying the popup.
        endscreen.transform.Find("Canvas/PopupFrame/ButtonGroup/phase2_button").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(LaunchPhaseTwo);
        endscreen.transform.Find("Canvas/PopupFrame/ButtonGroup/phase2_button").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => { Destroy(endscreen); });

        // Each click on the summary button instantiates a new summary container.
        endscreen.transform.Find("Canvas/PopupFrame/ButtonGroup/summary_button").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => { Instantiate(StoryNodeSummaryContainerPrefab); });
    }
    /// <summary>
    /// Enables the StoryPhaseTwo component on "GlobalCode" and pins the current problem to
    /// StoryEnd; it is public so a button listener can call it.
    /// </summary>
    public void LaunchPhaseTwo()
    {
        GameObject.Find("GlobalCode").GetComponent<StoryPhaseTwo>().enabled = true;
        CurrentProblem = GetProblemByID("StoryEnd");
    }

    /**
     * Returns StorySolution node with corresponding ID. If not found, return null instead.
     */
    public StorySolution GetSolutionByID(string solutionID)
    {
        StorySolution solution;
        // A missing ID gives a warning and null, which callers must handle.
        if (SolutionNodes.TryGetValue(solutionID, out solution))
        {
            return solution;
        } else
        {
            Debug.LogWarning("WARNING: no solution '" + solutionID + "' found");
            return null;
        }
    }

    /**
     * Returns StoryProblem node with corresponding ID. If not found, return null instead.
     */
    public StoryProblem GetProblemByID(string problemID)
    {
        StoryProblem problemNode;
        if (ProblemNodes.TryGetValue(problemID, out problemNode))
        {
            return problemNode;
        }
        else
        {
            Debug.LogWarning("WARNING: no problem '" + problemID + "' found");
            return null;
        }
    }
    

    /// <summary>
    /// Each successor entry is a problem ID, optionally followed by solution IDs separated by
    /// spaces. A bare ID is taken unconditionally; otherwise the entry is taken if any listed
    /// solution is in EventHistory. Entries are tried in array order and the first match wins, so
    /// ["P2 S1 S3", "P3"] gives P2 after S3 was taken and P3 otherwise.
    /// </summary>
    public StoryProblem getNextProblem(string currentNodeId)
    {
        string[] succIDs;
        // Problem IDs are checked before solution IDs, so an ID present in both resolves to the
        // problem.
        if (ProblemNodes.ContainsKey(currentNodeId))
            succIDs = ProblemNodes[currentNodeId].successor;
        else if (SolutionNodes.ContainsKey(currentNodeId))
            succIDs = SolutionNodes[currentNodeId].successor;
        else
        {
            Debug.LogError("No successor to " + currentNodeId + " found");
            return null;
        }

        foreach (string succ in succIDs) {
            string[] reqSolutionsForNode = succ.Split(' ');
            // The indexer throws KeyNotFoundException when the target ID is not a known problem.
            StoryProblem successorNode = ProblemNodes[reqSolutionsForNode[0]];
            if (reqSolutionsForNode.Length == 1) // No special condition, i.e. not an alternative
            {
                return successorNode;
            }
            for (int i = 1; i < reqSolutionsForNode.Length; ++i)
            {
                string prereq = reqSolutionsForNode[i];
                if (EventHistory.Contains(prereq))
                {
                    return successorNode;
                } 
            }
            Debug.Log("Successor to " + currentNodeId + " found, but prereq condition not met.");
        }
        // (Reached the end without finding the successor)
        Debug.LogError("No valid successor found for StoryNode " + currentNodeId);

        return null;
    }
}

 
 /// <summary>
 /// One choice within a problem, deserialized from the story JSON; solutionRevealed and
 /// solutionTaken are runtime state only.
 /// </summary>
 [System.Serializable]
public class StorySolution {
    public string id;
    public string description;
    public string longDescription;
    public string title;
    public bool solutionInitiallyRevealed;
    [System.NonSerialized]
    public bool solutionRevealed;
    [System.NonSerialized]
    public bool solutionTaken;
    public int solutionCostMoney;
    public int solutionCostTime;
    public int solutionBonusFortification;
    public string solutionTrait;
    public string[] successor;

    /// <summary>
    /// Uses description, or longDescription when description is null, then appends a cost line.
    /// When unaffordable, that line is wrapped in a colour tag from GlobalSettings, e.g. cost 300
    /// gives "&lt;color=…&gt;Kosten: 300€&lt;/color&gt; ".
    /// </summary>
    public string getTooltipText(bool moneyNotAvailable) {
        string s = description;
        if (description == null) {
            s = longDescription;
        }
        return s + "\n\n" + string.Format("{0}Kosten: {1}€{2} ", moneyNotAvailable? "<color=" + GlobalSettings.solutionNotAffordableColor + ">" : "", solutionCostMoney, moneyNotAvailable? "</color>" : "");
    }
}

/// <summary>
/// One decision point; its successor list follows the format read by getNextProblem.
/// </summary>
[System.Serializable]
public class StoryProblem
{
    public string id;
    public string description;
    public string longDescription;
    public string title;
    public StorySolution[] solutions;
    public string prereq;
    public string[] successor;

    /// <summary>
    /// Prefers longDescription, the opposite of StorySolution.getTooltipText.
    /// </summary>
    public string getTooltipText()
    {
        if (longDescription != null)
        {
            return longDescription;
        }
        else
        {
            return description;
        }
    }
}

/// <summary>
/// Root object of the story JSON.
/// </summary>
[System.Serializable]
public class Story
{
    public StoryProblem[] storyNodes;
}
