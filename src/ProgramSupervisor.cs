/*
 * Central hub that components find on "GlobalCode" to reach each other. On every story node change
 * it switches back to the registered "Desktop" program and opens the dashboard extension;
 * switching itself is delegated to the Taskbar.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProgramSupervisor : MonoBehaviour
{
    /// <summary>
    /// Program objects by name; without a "Desktop" entry, story changes do nothing here.
    /// </summary>
    public Dictionary<string, GameObject> programs {get;} = new Dictionary<string, GameObject>();

    public static ProgramSupervisor instance;

    public Taskbar Taskbar;
    public DashP1Base DashboardP1;
    public DashP1Extension DashboardP1Extension;
    public DashP2Base DashboardP2;
    public DashP2Extension DashboardP2Extension;
    public StoryManager StoryManager;
    public EMailProgram EMail;
    public BrowserProgram Browser;
    public ChatProgram Chat;
    public DesktopProgram Desktop;
    public StoryPhaseTwo StoryPhaseTwo;
    public MonitoringProgram MonitoringProgram;
    public Achievments Achievments;



    // Start is called before the first frame update
    void Start()
    {
        // StoryManager must already be assigned here, since subscribing through a null reference
        // throws.
        instance = this;
        StoryManager.OnStoryNodeChanged += OnStoryNodeChanged;
    }

    private void OnStoryNodeChanged(string newNodeId)
    {
        if (programs.ContainsKey("Desktop")) { 
            SwitchToProgram(programs["Desktop"]);
            //auto open dash for user, because they don't know about it
            DashboardP1.OpenExtension(true);
        }
    }

    public void SwitchToProgram(GameObject programToOpen) {
        Taskbar.OpenProgram(programToOpen);
    }
}
