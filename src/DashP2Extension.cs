/*
 * Mirrors StoryPhaseTwo's active dashboard-counter and pending-incident timers as entries in
 * TimerList. Each entry is created on the first frame its timer has none, and its text is
 * rewritten every frame.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the running counters and pending incidents of the operating phase. A pending incident's
/// entry reopens its popup.
/// </summary>
public class DashP2Extension : MonoBehaviour
{
    public Sprite iconTask;
    public Sprite iconUserRateUp;
    public Sprite iconUserRateDown;
    public Sprite iconIncomeUp;
    public Sprite iconIncomeDown;
    public GameObject TimerEntryPrefab;
    public GameObject TimerList;

    private StoryPhaseTwo StoryPhaseTwo;

    void Awake()
    {
        // Registers in Awake, so ProgramSupervisor.instance and its StoryPhaseTwo must already be
        // set when the dashboard is instantiated.
        ProgramSupervisor.instance.DashboardP2Extension = this;
        StoryPhaseTwo = ProgramSupervisor.instance.StoryPhaseTwo;
    }

    void Update()
    {
        foreach (TimerObject timer in StoryPhaseTwo.activeTimers)
        {
            if (timer.type != TimerObjectType.DASHBOARD_COUNTER && timer.type != TimerObjectType.PENDING_INCIDENT)
            {
                continue;
            }
            // StoryPhaseTwo destroys the entry when the timer ends.
            if (timer.uiObject == null)
            {
                timer.uiObject = Instantiate(TimerEntryPrefab);
                timer.uiObject.name = timer.name;
                timer.uiObject.transform.SetParent(TimerList.transform, false);
                // The first Image in the entry, inactive ones included, takes the timer's icon.
                timer.uiObject.GetComponentInChildren<Image>(true).sprite = timer.icon;
                if (timer.type == TimerObjectType.PENDING_INCIDENT)
                {
                    // Only pending incidents get a click, which reopens that incident's popup;
                    // timer.data must then be an Incident.
                    timer.uiObject.GetComponent<Button>().onClick.AddListener(() => StoryPhaseTwo.ShowIncidentPopup((Incident)timer.data));
                }
            }
            timer.uiObject.GetComponentInChildren<TextMeshProUGUI>(true).text = timer.ToString();
        }
    }
}
