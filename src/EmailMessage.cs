using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.IO;
using SimpleWebBrowser;
using UnityEngine.UI;

[Serializable]
public class Emails {
    public List<EmailMessage> List;

    public override string ToString() {
        string s = "";
        foreach (EmailMessage email in List) {
            // Dates are parsed with the German culture, the same as in CompareTo.
            s += "\n" + DateTime.Parse(email.Date, System.Globalization.CultureInfo.CreateSpecificCulture("de-DE")).ToString() + " " + email.Header;
        }
        return s.Trim();
    }
}

[Serializable]
public class EmailMessage : IComparable<EmailMessage> {
    public string Header;
    public string Sender;
    public string Receiver;
    public string Date;
    public bool IsSpam;
    public bool Read;
    public EmailAnswer[] Answers;
    /* The story node, or range of story nodes that has to be active in order for the mail to show up */
    public string activeStoryNode;
    /* story solution (id) to be revealed after opening the mail */
    public string revealStorySolution;
    /* story solution (id) that has to be in the history in order to unlock this email */
    public string prereqStorySolution;
    /* name of the web site to be revealed after opening the mail */
    public string revealWebsite;
    /* Email Content File */
    public string ContentFile;

    /// <summary>
    /// -1 stands for no answer selected.
    /// </summary>
    public int AnswerId = -1;

    /// <summary>
    /// Ordering is by parsed Date only, using the German culture; mails with equal times compare as
    /// equal.
    /// </summary>
    public int CompareTo(EmailMessage other) {
        DateTime time1 = DateTime.Parse(this.Date, System.Globalization.CultureInfo.CreateSpecificCulture("de-DE"));
        DateTime time2 = DateTime.Parse(other.Date, System.Globalization.CultureInfo.CreateSpecificCulture("de-DE"));

        return DateTime.Compare(time1, time2);
    }
}

[Serializable]
public class EmailAnswer {

    public string AnswerText;
}
