using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Image references for the task checkmarks, assigned in the Inspector.
/// </summary>
public class newSolvedCheck : MonoBehaviour
{
    private ProgramSupervisor ProgramSupervisor;

    public Image Check_1;
    public Image Check_2;
    public Image Check_2_1;
    public Image Check_3;
    public Image Check_4;
    public Image Check_5;
    public Image Check_6;
    public Image Check_7;

    public Image Check_8;
    public Image Check_8_1;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }
}
