/*
 * Builds the taskbar from the children of the program area and switches which program is visible.
 * Start registers with the supervisor found on the GlobalCode object and creates one button per
 * program child. It records each program by name in the supervisor and wires the task dashboard
 * toggle button. OpenProgram hides every registered program, shows the chosen one and swaps the
 * button sprites between normal and active. Story node changes refresh the shown date and reopen
 * the dashboard extension through the same toggle handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Taskbar : MonoBehaviour
{
    private ProgramSupervisor ProgramSupervisor;
    public GameObject buttonPrefab;
    public GameObject programArea;
    public GameObject programIconList;
    public GameObject dateField;
    public GameObject notificationBarButton;
    public GameObject menuButton;
    public GameObject rightSide;
    public GameObject TooltipLoesung;
    [HideInInspector]
    public IOpenableDashboard CurrentDashboard;

    StoryManager StoryManager;

    /// <summary>
    /// Keys are the program objects under programArea and values are their taskbar buttons.
    /// OpenProgram and ActivateProgramButton index it, so an unregistered program throws
    /// KeyNotFoundException.
    /// </summary>
    Dictionary<GameObject, GameObject> programButtons;

    private void Start()
    {
        ProgramSupervisor = GameObject.Find("GlobalCode").GetComponent<ProgramSupervisor>();
        // Handing this instance to the supervisor lets other code reach the taskbar through it.
        ProgramSupervisor.Taskbar = this;
        StoryManager = ProgramSupervisor.StoryManager;
        StoryManager.OnStoryNodeChanged += OnStoryNodeChanged;
        dateField.GetComponent<TextMeshProUGUI>().text = StoryManager.CurrentDateTime.Date.ToShortDateString();

        programButtons = new Dictionary<GameObject, GameObject>();
        //Aufbau der ProgrammIcons, jedem Objekt wird das entsprechende GameObject zugeordnet
        foreach (Transform item in programArea.transform) {
            //Instanziierung des fixen prefabs und zuweisung der Position und Kindelement.
            GameObject button = Instantiate(buttonPrefab);
            button.name = item.gameObject.name + "_Button";
            setButtonPicture(button, item);
            button.transform.SetParent(programIconList.transform);
            button.transform.localScale = Vector3.one;
            //Jedem Button wird beim klicken seine entsprechende Programmbedeutung übergeben
            button.GetComponent<Button>().onClick.AddListener(() => OpenProgram(item.gameObject));

            button.GetComponent<TooltipUser>().TooltipText = item.gameObject.name;
            button.GetComponent<TooltipUser>().UseMinWidth = false;

            programButtons.Add(item.gameObject, button);

            //Neue Referenzen der erzeugten Buttons, damit wir nicht über GetComponent laufen müssen.
            ProgramSupervisor.programs.Add(item.gameObject.name, item.gameObject);
            switch(item.gameObject.name) {
                case "E-Mail":
                    // The program's unread count is shown on its own taskbar button through that
                    // button's indicator controller.
                    item.gameObject.GetComponent<EMailProgram>().UnreadMessagesController = button.GetComponent<MessageIndicatorController>();
                    break;
                case "Chat":
                    item.gameObject.GetComponent<ChatProgram>().UnreadMessagesController = button.GetComponent<MessageIndicatorController>();
                    break;
                case "Monitoring": // wird erst im Verlauf des Szenarios freigeschalten
                    // The button is hidden at start; ActivateProgramButton can show it later.
                    button.SetActive(false);
                    break;
                case "Desktop":
                    // Moved out of the icon list so the desktop button sits first on the right
                    // side.
                    button.transform.SetParent(rightSide.transform);
                    button.transform.SetAsFirstSibling();
                    break;
            }
        }

        // The toggle handler below acts on whichever dashboard is current at click time, not on
        // the one set here.
        CurrentDashboard = ProgramSupervisor.DashboardP1;
        notificationBarButton.GetComponent<Button>().onClick.AddListener(() => {
            // Flips the extension state. When open, the button turns pink and the task indicator
            // is cleared; when closed, the button turns white.
            CurrentDashboard.OpenExtension(!CurrentDashboard.ExtensionOpen);
            Color buttonColor;
            if (CurrentDashboard.ExtensionOpen)
            {
                SetTaskDashboardAreaNotification(false);
                ColorUtility.TryParseHtmlString(GlobalSettings.COLOR_ICS_DARK_PINK, out buttonColor);
            }
            else
            {
                ColorUtility.TryParseHtmlString(GlobalSettings.COLOR_WHITE, out buttonColor);
            }
            notificationBarButton.GetComponent<Image>().color = buttonColor;
        });
        notificationBarButton.GetComponent<TooltipUser>().TooltipText = "Aufgaben";
        notificationBarButton.GetComponent<TooltipUser>().UseMinWidth = false;
    }

    /// <summary>
    /// Shows the indicator and the solution tooltip only when asked and the first dashboard's
    /// extension is closed. Any other call hides the indicator and leaves the tooltip as it is.
    /// </summary>
    public void SetTaskDashboardAreaNotification(bool setActive)
    {
        if (setActive && !ProgramSupervisor.DashboardP1.ExtensionOpen)
        {
            notificationBarButton.GetComponent<MessageIndicatorController>().SetUnreadMessagesIndicator(0, true);
            TooltipLoesung.SetActive(true);
            // The tooltip starts fading one second later.
            StartRemoveAfterSec(1);
        }
        else
        {
            notificationBarButton.GetComponent<MessageIndicatorController>().SetUnreadMessagesIndicator(0, false);
        }
    }

    private void StartRemoveAfterSec(int sec)
    {
        StartCoroutine(RemoveAfterSec(sec));
    }
    IEnumerator RemoveAfterSec(int sec)
    {
        yield return new WaitForSeconds(sec);


        // Original alphas are saved so the tooltip is restored to full visibility after it fades
        // and is deactivated, ready for the next time it is shown.
        Color objColor = TooltipLoesung.GetComponent<Image>().color;
        Color objTextColor = TooltipLoesung.GetComponentInChildren<TextMeshProUGUI>().color;
        float originalAlpha = objColor.a;
        float originalAlphaText = objTextColor.a;

        do
        {
            // Each step lowers alpha by 0.01 about every 0.01 seconds. Starting from alpha 1, that
            // takes about 100 steps, each lasting at least one frame.
            objColor.a -= 0.01f;
            objTextColor.a -= 0.01f;
            TooltipLoesung.GetComponent<Image>().color = objColor;
            TooltipLoesung.GetComponentInChildren<TextMeshProUGUI>().color = objTextColor;
            yield return new WaitForSeconds(0.01f);
        } while (objColor.a > 0);
        objColor.a = originalAlpha;
        objTextColor.a = originalAlphaText;
        TooltipLoesung.GetComponent<Image>().color = objColor;
        TooltipLoesung.GetComponentInChildren<TextMeshProUGUI>().color = objTextColor;
        TooltipLoesung.SetActive(false);
    }

    private void OnStoryNodeChanged(string newNodeId) {
        RefreshDate();
        CurrentDashboard.ExtensionOpen = false;
        // ExtensionOpen is forced false first, so the invoked click handler calls
        // OpenExtension(true) rather than toggling the extension closed.
        notificationBarButton.GetComponent<Button>().onClick.Invoke();
    }

    public void RefreshDate() {
        dateField.GetComponent<TextMeshProUGUI>().text = StoryManager.CurrentDateTime.Date.ToShortDateString();
    }

    /// <summary>
    /// Funktion zum öffnen eines Programms. Alles andere wird geschlossen und der Auswahl-Button verdunkelt.
    /// </summary>
    public void OpenProgram (GameObject programToOpen) {
        // Every program is deactivated and every button reset to its normal sprite before the
        // chosen one is activated and marked active.
        foreach(GameObject program in programButtons.Keys) {
            program.SetActive(false);
            programButtons[program].GetComponent<Image>().sprite = program.gameObject.GetComponent<Icon>().Icon_Normal;
        }
        programToOpen.SetActive(true);

        programButtons[programToOpen].GetComponent<Image>().sprite = programToOpen.gameObject.GetComponent<Icon>().Icon_Active;
        //Browser laden
        if (programToOpen.name.Equals("Browser"))
        {
            // Browser and Chat get their own open call after being activated.
            programToOpen.GetComponent<BrowserProgram>().open();
        }
        // chat openen
        if (programToOpen.name.Equals("Chat"))
        {

            programToOpen.GetComponent<ChatProgram>().open();
        }

        // Opening a program closes the dashboard extension by running the toggle handler, which
        // also resets the button colour.
        if (CurrentDashboard.ExtensionOpen) notificationBarButton.GetComponent<Button>().onClick.Invoke();
    }

    void setButtonPicture(GameObject button, Transform item) {
        if (item.name.Equals("Desktop")){
            // Only the desktop button starts with its active icon.
            button.GetComponent<Image>().sprite = item.gameObject.GetComponent<Icon>().Icon_Active;
        }
        else {
            button.GetComponent<Image>().sprite = item.gameObject.GetComponent<Icon>().Icon_Normal;
        }
    }
    public void ActivateProgramButton(GameObject program, bool setStatus) {
        programButtons[program].SetActive(setStatus);
    }
    
}
