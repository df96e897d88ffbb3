/*
 * Lists the current problem's revealed solutions as buttons that complete that decision. On every
 * story node change it empties the list and reports each initially revealed solution to
 * StoryManager as a REVEAL_SOLUTION event. CreateSolutionButton is what adds a button.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Buttons of the revealed solutions of the current problem; a click takes that decision.
/// </summary>
public class DashP1Extension : MonoBehaviour
{
    public GameObject SolutionButtonPrefab;
    public GameObject SolutionList;

    private ProgramSupervisor ProgramSupervisor;
    private StoryManager StoryManager;

    void Start()
    {
        ProgramSupervisor = GameObject.Find("GlobalCode").GetComponent<ProgramSupervisor>();
        ProgramSupervisor.DashboardP1Extension = this;
        StoryManager = ProgramSupervisor.StoryManager;
        StoryManager.OnStoryNodeChanged += OnStoryNodeChanged;
        OnStoryNodeChanged(StoryManager.CurrentProblem.id);
    }

    private void OnStoryNodeChanged(string newNodeId)
    {
        foreach (Transform child in SolutionList.transform)
        {
            // Destroy is deferred to the end of the frame, so the old buttons still sit in the
            // list while the new problem's reveals are processed.
            Destroy(child.gameObject);
        }
        foreach (StorySolution solution in StoryManager.CurrentProblem.solutions)
        {
            if (solution.solutionInitiallyRevealed)
            {
                StoryManager.ProcessStoryEvent(StoryEventType.REVEAL_SOLUTION, solution.id);
            }
        }
    }

    public void CreateSolutionButton(StorySolution solution)
    {
        GameObject button = Instantiate(SolutionButtonPrefab);
        button.name = solution.id + "_Button";
        // The label is the first text in the copy, the prefab's "Text" child.
        button.GetComponentInChildren<TextMeshProUGUI>().text = solution.title;
        // The cost turns red when the budget can't pay it.
        button.GetComponent<TooltipUser>().TooltipText = solution.getTooltipText(solution.solutionCostMoney > StoryManager.AvailableMoney);
        button.transform.SetParent(SolutionList.transform, false);
        // A runtime listener that sends COMPLETE_DECISION with the captured solution's id on each
        // click.
        button.GetComponent<Button>().onClick.AddListener(() => StoryManager.ProcessStoryEvent(StoryEventType.COMPLETE_DECISION, solution.id));
    }
}
