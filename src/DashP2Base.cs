using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dashboard of the operating phase: money, users, rating, income and date, the pause and fast
/// forward buttons and the rating tester. Replaces the phase one dashboard.
/// </summary>
public class DashP2Base : MonoBehaviour, IOpenableDashboard
{
    public GameObject ratingTester;
    public GameObject PauseButton;
    public GameObject FastForwardButton;
    public GameObject Extension;
    public TextMeshProUGUI Money;
    public TextMeshProUGUI Users;
    public TextMeshProUGUI Rating;
    public TextMeshProUGUI Income;
    public TextMeshProUGUI Date;

    public bool ExtensionOpen { get; set; }

    private ProgramSupervisor ProgramSupervisor;
    private StoryPhaseTwo StoryPhaseTwo;

    // Registers in Awake, because StoryPhaseTwo reads it from its first Update on.
    void Awake()
    {
        ProgramSupervisor = ProgramSupervisor.instance;
        ProgramSupervisor.DashboardP2 = this;
        ProgramSupervisor.Taskbar.CurrentDashboard = this;
        StoryPhaseTwo = ProgramSupervisor.StoryPhaseTwo;

        PauseButton.GetComponent<Button>().onClick.AddListener(() => StoryPhaseTwo.PauseTime(!StoryPhaseTwo.TimePaused));
        FastForwardButton.GetComponent<Button>().onClick.AddListener(() => StoryPhaseTwo.FastForwardTime(!StoryPhaseTwo.TimeFastForwarding));
    }

    void Update()
    {
        Money.text = "Guthaben: " + StoryPhaseTwo.Money + "€";
        Users.text = "Nutzer: " + StoryPhaseTwo.Users;
        Rating.text = "Bewertung: " + StoryPhaseTwo.Rating.ToString("0.0");
        Income.text = "Einnahmen pro Tag: " + StoryPhaseTwo.IncomePerCycle + "€";
        Date.text = ProgramSupervisor.StoryManager.CurrentDateTime.ToString("dd.MM.yyyy");
    }

    public void OpenExtension(bool open)
    {
        ExtensionOpen = open;
        Extension.SetActive(open);
    }
}
