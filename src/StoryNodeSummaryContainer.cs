using System;
using TMPro;
using UnityEngine;

/// <summary>
/// Summary of phase one: each solved problem with the solution taken.
/// </summary>
public class StoryNodeSummaryContainer : MonoBehaviour
{
    public TextMeshProUGUI List;

    void Start()
    {
        string list = "";
        foreach (StoryProblem problem in ProgramSupervisor.instance.StoryManager.SolvedProblems.Values)
        {
            list += problem.title + ": " + Array.Find(problem.solutions, solution => solution.solutionTaken).title + "\n";
        }
        List.text = list.Trim();
    }
}
