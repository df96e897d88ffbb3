using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;

public class EMailProgram : MonoBehaviour {
    ProgramSupervisor ProgramSupervisor;
    public GameObject ButtonPrefab;
    public GameObject EMailListEntryPrefab;
    public TextAsset EMailsFile;

    /* GameObjects */
    public GameObject FoldersArea;
    public GameObject ContentArea;
    public GameObject EMailList;
    public GameObject EMailArea;
    public TextMeshProUGUI EMailHeader;
    public TextMeshProUGUI EMailFrom;
    public TextMeshProUGUI EMailTo;
    public TextMeshProUGUI EMailTime;
    public TextMeshProUGUI EMailContent;
    public GameObject EMailButtons;
    public GameObject InboxButton;
    public GameObject SentButton;
    public GameObject SpamButton;
    public GameObject TooltipSpam;
    public GameObject ToggleReadButton;
    [NonSerialized]
    public MessageIndicatorController UnreadMessagesController;

    public Color SelectedColor;
    public Color NormalColor;


    /* state */
    enum Folder { Inbox, Sent, Spam }
    Folder currentFolder;
    bool showRead = true;

    /* Email data */
    List<EmailMessage> emails;
    List<EmailMessage> Inbox = new List<EmailMessage>();
    List<EmailMessage> Sent = new List<EmailMessage>();
    List<EmailMessage> Spam = new List<EmailMessage>();

    StoryManager storyManager;


    // Start is called before the first frame update
    void Start() {
        /* fetch required elements and setup event handlers */
        ProgramSupervisor = GameObject.Find("GlobalCode").GetComponent<ProgramSupervisor>();
        ProgramSupervisor.EMail = this;

        storyManager = ProgramSupervisor.StoryManager;
        storyManager.OnStoryNodeChanged += OnStoryNodeChanged;

        /* parse email data */
        Emails emails_wrapper = JsonUtility.FromJson<Emails>(EMailsFile.ToString());
        emails = emails_wrapper.List;

        // Buttons are wired before the first mails arrive, since receiving a mail may refresh the
        // list.
        InitButtons();

        /* setup start story node initially */
        OnStoryNodeChanged(storyManager.CurrentProblem.id);

        UnreadMessagesController.SetUnreadMessagesIndicator(GetNumUnreadMessages());
    }


    /// <summary>
    /// Every time the program is shown it returns to the inbox list with the mail view hidden.
    /// </summary>
    private void OnEnable() {
        /* resets email program state. should be change with iframe window close or this gameobjects destruction */
        showFolder(Folder.Inbox);
        EMailList.SetActive(true);
        EMailArea.GetComponent<EMailArea>().ShowEMailArea(false);
        TooltipSpam.SetActive(false);
    }


    /* usage:
     *  allowDuplicate:  optional, prevents interruption if some mail is receive twice, default false
     */
    public void ReceiveEmail(string mailId, bool allowDuplicate = false) {
        EmailMessage email = emails.Find(m => m.ContentFile == mailId);
        if (email == null) {
            Debug.LogError("Mail " + mailId + " not found.");
            return;
        }

        ReceiveEmail(email, allowDuplicate);
    }


    /* reveal mail in mail program's inbox */
    void ReceiveEmail(EmailMessage mail, bool allowDuplicate = false) {
        // A mail already in Inbox or moved to Spam is not received again.
        if (!allowDuplicate && (Inbox.Contains(mail) || Spam.Contains(mail))) {
            Debug.LogWarning("Trying to receive an email that is already present in Inbox.");
            return;
        }

        Debug.Log("Receiving Mail " + mail.ContentFile);

        /* shifts email receveing time to current story time */
        mail.Date = storyManager.CurrentDateTime.Date.ToString("d", System.Globalization.CultureInfo.CreateSpecificCulture("de-DE")) + ", " + mail.Date.Split(',')[1];
        Inbox.Add(mail);
        FindObjectOfType<AudioManager>().PlaySound("EMailNotification");
        UnreadMessagesController.SetUnreadMessagesIndicator(GetNumUnreadMessages());

        if (EMailList.activeSelf) {
            showFolder(currentFolder);
        }

        SystemNotificationController.QueueMessage("Neue Nachricht von\n" + mail.Sender, GetEmailMessagePreview(mail.ContentFile, 130), () => {
            ProgramSupervisor.SwitchToProgram(gameObject);
        });
    }


    void OnStoryNodeChanged(string newNodeId) {
        // Runs over every mail on each node change; already received mails are skipped by the
        // duplicate check in ReceiveEmail, which only logs a warning.
        foreach (EmailMessage mail in emails) {
            // just receive phase 2 mails in last phase 1 node
            if (mail.activeStoryNode.Equals("P2") && storyManager.CurrentProblem.id == "StoryEnd" ||
                // receive when node id matches active problems id or some problem with the mail's id got solved
                (mail.activeStoryNode.Equals(storyManager.CurrentProblem.id) || storyManager.SolvedProblems.ContainsKey(mail.activeStoryNode))
                // if story solution to unlock email is specified, ensure it is in history
                && (mail.prereqStorySolution == null || storyManager.EventHistory.Contains(mail.prereqStorySolution))) {
                ReceiveEmail(mail);
            }
        }
        UnreadMessagesController.SetUnreadMessagesIndicator(GetNumUnreadMessages());
    }

    public int GetNumUnreadMessages() {
        return Inbox.FindAll(m => m.Read == false).Count;
    }

    /* initializes callbacks for folder buttons like inbox, sent etc */
    void InitButtons() {
        InboxButton.GetComponent<Image>().color = SelectedColor;

        /* Show folder when inbox button is clicked */
        InboxButton.GetComponent<Button>().onClick.AddListener(() => {
            showFolder(Folder.Inbox);
            InboxButton.GetComponent<Image>().color = SelectedColor;
            SentButton.GetComponent<Image>().color = NormalColor;
            SpamButton.GetComponent<Image>().color = NormalColor;
            EMailList.SetActive(true);
            EMailArea.GetComponent<EMailArea>().ShowEMailArea(false);
            TooltipSpam.SetActive(false);
        });

        /* Show folder when sent button is clicked */
        SentButton.GetComponent<Button>().onClick.AddListener(() => {
            showFolder(Folder.Sent);
            InboxButton.GetComponent<Image>().color = NormalColor;
            SentButton.GetComponent<Image>().color = SelectedColor;
            SpamButton.GetComponent<Image>().color = NormalColor;
            EMailList.SetActive(true);
            EMailArea.GetComponent<EMailArea>().ShowEMailArea(false);
            TooltipSpam.SetActive(false);
        });

        /* Show folder when spam button is clicked */
        SpamButton.GetComponent<Button>().onClick.AddListener(() => {
            showFolder(Folder.Spam);
            InboxButton.GetComponent<Image>().color = NormalColor;
            SentButton.GetComponent<Image>().color = NormalColor;
            SpamButton.GetComponent<Image>().color = SelectedColor;
            EMailList.SetActive(true);
            EMailArea.GetComponent<EMailArea>().ShowEMailArea(false);
            TooltipSpam.SetActive(false);
        });

        /* Show/hide read mails when show read mails button is clicked */
        ToggleReadButton.GetComponent<Button>().onClick.AddListener(() => {
            showRead = !showRead; // toggle show setting for read massages

            /* change button color according to setting */
            if (showRead) {
                ToggleReadButton.GetComponent<Image>().color = NormalColor;
            } else {
                ToggleReadButton.GetComponent<Image>().color = SelectedColor;
            }

            /* reload folder with new setting */
            showFolder(currentFolder);
        });
    }

    /* resets email list view to make room for new content */
    void resetEmailList() {
        List<GameObject> toBeDetroyed = new List<GameObject>();
        foreach (Transform child in EMailList.transform) {
            /* tag transforms for destruction */
            toBeDetroyed.Add(child.gameObject);
        }

        /* do destruction */
        toBeDetroyed.ForEach(msg => Destroy(msg));
    }


    /* list mail in mail list view */
    void showFolder(Folder folder) {
        /* customize view to selected folder */
        Debug.Log(string.Format("showFolder({0})", currentFolder));
        currentFolder = folder;
        resetEmailList();
        switch (folder) {
            /* load emails list depends on selected folder */
            case Folder.Inbox:
                // Sort uses EmailMessage.CompareTo on the dates, and Reverse puts the newest mail
                // first; any unparsable date throws during the sort.
                Inbox.Sort();
                Inbox.Reverse();
                foreach (EmailMessage email in Inbox) {
                    AddEMailListEntry(email);
                }
                break;
            case Folder.Sent:
                Sent.Sort();
                Sent.Reverse();
                foreach (EmailMessage email in Sent) {
                    AddEMailListEntry(email);
                }
                break;
            case Folder.Spam:
                Spam.Sort();
                Spam.Reverse();
                foreach (EmailMessage email in Spam) {
                    AddEMailListEntry(email);
                }
                break;
        }
    }

    void AddEMailListEntry(EmailMessage mail) {
        /* skip mail if showRead filter is unchecked */
        if (!showRead && mail.Read) {
            return;
        }

        /* instantiate list entry prefab, apply email data and assign event */
        GameObject emailListEntry = Instantiate(EMailListEntryPrefab);
        emailListEntry.GetComponent<EMailListEntry>().Init(mail);
        emailListEntry.transform.SetParent(EMailList.transform, false);

        emailListEntry.GetComponent<Button>().onClick.AddListener(() => showEMail(mail));
    }

    void showEMail(EmailMessage emailMessage) {
        TooltipSpam.SetActive(false);
        EMailList.SetActive(false);
        EMailArea.GetComponent<EMailArea>().ShowEMailArea(true);
        EMailArea.GetComponent<EMailArea>().Init(emailMessage);
        // Listeners are cleared first because this area is reused for every opened mail; otherwise
        // earlier mails' handlers would also fire.
        EMailArea.GetComponent<EMailArea>().SpamButton.GetComponent<Button>().onClick.RemoveAllListeners();
        EMailArea.GetComponent<EMailArea>().BackButton.GetComponent<Button>().onClick.RemoveAllListeners();
        EMailArea.GetComponent<EMailArea>().BackButton.GetComponent<Button>().onClick.AddListener(() => {
            showFolder(currentFolder);
            EMailList.SetActive(true);
            EMailArea.GetComponent<EMailArea>().ShowEMailArea(false); ;
        });

        EMailArea.GetComponent<EMailArea>().SpamButton.GetComponentInChildren<TextMeshProUGUI>().text = emailMessage.IsSpam ? "Kein Spam" : "Spam";
        EMailArea.GetComponent<EMailArea>().SpamButton.GetComponent<Button>().onClick.AddListener(() => {
            emailMessage.IsSpam = !emailMessage.IsSpam; // toggle spam state
            EMailArea.GetComponent<EMailArea>().SpamButton.GetComponentInChildren<TextMeshProUGUI>().text = emailMessage.IsSpam ? "Kein Spam" : "Spam";

            /* store/delete mail as spam based on new spam state */
            if (emailMessage.IsSpam) {
                // Moving to Spam removes the mail from Inbox and Sent; marking it not spam always
                // returns it to Inbox, even if it came from Sent.
                if (!Spam.Contains(emailMessage)) {
                    TooltipSpam.GetComponentInChildren<TextMeshProUGUI>().text = "In den Spam-Ordner verschoben";
                    Spam.Add(emailMessage);
                    Inbox.Remove(emailMessage);
                    Sent.Remove(emailMessage);
                } else {
                    Debug.LogError("Mail marked as spam, but is already listed in Spam list");
                }
            } else {
                if (Spam.Contains(emailMessage)) {
                    TooltipSpam.GetComponentInChildren<TextMeshProUGUI>().text = "In den Posteingang verschoben";
                    Spam.Remove(emailMessage);
                    Inbox.Add(emailMessage);
                } else {
                    Debug.LogError("Mail marked as no spam, but was already not in spam list");
                }
            }
        });

        /* reveal story event if the email has one attached */
        if (emailMessage.revealStorySolution != null && !storyManager.GetSolutionByID(emailMessage.revealStorySolution).solutionRevealed) {
            storyManager.ProcessStoryEvent(StoryEventType.REVEAL_SOLUTION, emailMessage.revealStorySolution);
        }

        /* reveal new website if the email hat one attached */
        if (emailMessage.revealWebsite != null &&
            ProgramSupervisor.Browser.websites.ContainsKey(emailMessage.revealWebsite) &&
            !ProgramSupervisor.Browser.websites[emailMessage.revealWebsite].revealed) {
            ProgramSupervisor.Browser.websites[emailMessage.revealWebsite].revealed = true;
            ProgramSupervisor.Browser.CreateFavouriteButton(ProgramSupervisor.Browser.websites[emailMessage.revealWebsite]);
        }

        UnreadMessagesController.SetUnreadMessagesIndicator(GetNumUnreadMessages());
    }

    public void RemoveSpamInfoAfterTime(int sec) {
        StartCoroutine(RemoveSpamInfoAfterSec(sec));
    }

    private IEnumerator RemoveSpamInfoAfterSec(int sec) {
        yield return new WaitForSeconds(sec);

        Color objColor = TooltipSpam.GetComponent<Image>().color;
        float originalAlpha = objColor.a;

        // Alpha drops 0.01 per step, about 100 steps for a full alpha, then the original alpha is
        // restored so the tooltip is fully opaque the next time it shows.
        do {
            objColor.a -= 0.01f;
            TooltipSpam.GetComponent<Image>().color = objColor;
            yield return new WaitForSeconds(0.01f);
        } while (objColor.a > 0f);

        objColor.a = originalAlpha;
        TooltipSpam.GetComponent<Image>().color = objColor;
        TooltipSpam.SetActive(false);
    }

    /* reads email file and returns (portion of) the body part */
    private string GetEmailMessagePreview(string emailFile, int previewLength) {
        string GetHtmlBodyText(string html) {
            // IndexOf returns -1 when a tag is absent, so a file without "<body>" starts at index
            // 5 and one without "</body>" makes Substring throw.
            int start = html.IndexOf("<body>") + 6;
            int end = html.IndexOf("</body>");

            return System.Text.RegularExpressions.Regex.Replace(
                    System.Text.RegularExpressions.Regex.Replace(
                    System.Text.RegularExpressions.Regex.Replace(
                        html.Substring(start, end - start)
                       ,"<.*?>", string.Empty)
                       , "\r\n", string.Empty)
                       , "[ ]{2,}", " ").Trim();
        }

        string html;
        using (System.IO.StreamReader r = new System.IO.StreamReader(Application.streamingAssetsPath + "/EMail/" + emailFile)) {
            html = r.ReadToEnd();
        }

        string msg = GetHtmlBodyText(html);
        // A body shorter than previewLength is returned whole without the ellipsis.
        if (msg.Length < previewLength) {
            return msg;
        }
        //cut off at last word
        string preview = msg.Substring(0,previewLength);
        int lastBlank = preview.LastIndexOf(' ');
        // Cuts at the last blank inside the first previewLength characters; with no blank, or one
        // only at index 0, the hard cut is kept. A 200 character body with previewLength 130
        // yields at most 130 characters plus " ...".
        return (lastBlank > 0 ? preview.Substring(0, lastBlank) : preview) + " ...";
        
    }
}
