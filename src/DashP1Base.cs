/*
 * Shows the current problem's title, tooltip, budget and remaining time, and refreshes them
 * whenever StoryManager reports a new story node.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// Task dashboard of phase one: the current problem with the remaining money and time. Its extension
/// holds the revealed solutions.
/// </summary>
public class DashP1Base : MonoBehaviour, IOpenableDashboard
{
    public GameObject Extension;
    public TextMeshProUGUI Title;
    public TextMeshProUGUI Money;
    public TextMeshProUGUI Time;

    public bool ExtensionOpen { get; set; }

    private ProgramSupervisor ProgramSupervisor;
    private StoryManager StoryManager;

    void Start()
    {
        // Finds GlobalCode by name, which only works while it is active. It then registers with
        // ProgramSupervisor and fills the fields at once instead of waiting for the first change.
        ProgramSupervisor = GameObject.Find("GlobalCode").GetComponent<ProgramSupervisor>();
        ProgramSupervisor.DashboardP1 = this;
        StoryManager = ProgramSupervisor.StoryManager;
        StoryManager.OnStoryNodeChanged += OnStoryNodeChanged;
        OnStoryNodeChanged(StoryManager.CurrentProblem.id);
    }

    private void OnStoryNodeChanged(string newNodeId)
    {
        Title.text = StoryManager.CurrentProblem.title;
        Title.GetComponent<TooltipUser>().TooltipText = StoryManager.CurrentProblem.getTooltipText();
        // For example, AvailableMoney 500 shows "Budget: 500€".
        Money.text = "Budget: " + StoryManager.AvailableMoney + "€";
        Time.text = "Zeit: " + StoryManager.AvailableTime;
    }

    public void OpenExtension(bool open)
    {
        ExtensionOpen = open;
        Extension.SetActive(open);
    }
}
