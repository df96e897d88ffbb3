using UnityEngine;
using UnityEngine.SceneManagement;

//This script is for to close the current open window
public class CloseProgram : MonoBehaviour
{
    private ProgramSupervisor ProgramSupervisor;

    //Specify which desktop is to be closed when this script is called
    public GameObject DesktopGo;

    // Start is called before the first frame update
    void Start()
    {
        // Needs an object named "GlobalCode" carrying ProgramSupervisor in the scene, otherwise
        // Start throws.
        ProgramSupervisor = GameObject.Find("GlobalCode").GetComponent<ProgramSupervisor>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    //Switch to the specified desktop when called
    public void closeProgramKlick()
    {
        // The switch goes through the taskbar, so closing means opening DesktopGo rather than
        // hiding this window.
        ProgramSupervisor.SwitchToProgram(DesktopGo);
    }
}
