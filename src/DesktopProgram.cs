/*
 * Registers itself on the ProgramSupervisor found on the "GlobalCode" object. It then wires two
 * buttons to open the browser program on a named page. The first button also adds achievement
 * progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class DesktopProgram : MonoBehaviour {
    ProgramSupervisor ProgramSupervisor;
    public BrowserProgram Browser;
    public GameObject ButtonAnleitung;
    public GameObject ButtonAnleitungP2;
    public GameObject BrowserGo;

    // Start is called before the first frame update
    void Start() {
        // GameObject.Find returns null if no object named "GlobalCode" exists, and the
        // GetComponent call then throws.
        ProgramSupervisor = GameObject.Find("GlobalCode").GetComponent<ProgramSupervisor>();
        ProgramSupervisor.Desktop = this;
        ButtonAnleitung.GetComponent<Button>().onClick.AddListener(() => { AnleitungÖffnen("Anleitung"); Achievments.achievmentInstance.AddAchievmentProgress("PIC_ReadMe");});
        ButtonAnleitungP2.GetComponent<Button>().onClick.AddListener(() => { AnleitungÖffnen("Anleitung Phase2"); });
    }

    // Update is called once per frame
    void Update() {

    }

    void AnleitungÖffnen(string name) {
        // Switches the visible program to the browser object before asking the browser component
        // to show the named page.
        ProgramSupervisor.SwitchToProgram(BrowserGo);
        Browser.showWebsite(name);
    }
}
