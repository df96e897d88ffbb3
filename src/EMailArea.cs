/*
 * Fills an email detail view from an EmailMessage and shows or hides it by moving it between two
 * stored positions. The hidden position is one screen height below the open one.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SimpleWebBrowser;

public class EMailArea : MonoBehaviour {
    public GameObject Header;
    public GameObject From;
    public GameObject To;
    public GameObject Time;
    public GameObject SpamButton;
    public GameObject Content;
    public GameObject BackButton;
    private Vector3 openPosition;
    private Vector3 closedPosition;


    /// <summary>
    /// Loads the body from StreamingAssets/EMail/&lt;ContentFile&gt; into the embedded browser. It
    /// then marks the mail read, so unread counts and list styling taken afterwards treat it as
    /// read.
    /// </summary>
    public void Init(EmailMessage emailMessage) {
        Header.GetComponent<TextMeshProUGUI>().text = emailMessage.Header;
        From.GetComponent<TextMeshProUGUI>().text = "Von: " + emailMessage.Sender;
        To.GetComponent<TextMeshProUGUI>().text = "An: " + emailMessage.Receiver;
        Time.GetComponent<TextMeshProUGUI>().text = emailMessage.Date;
        Content.GetComponent<WebBrowser2D>().ChangeWebsite(Application.streamingAssetsPath + "/EMail/" + emailMessage.ContentFile);
        emailMessage.Read = true;
    }

    private void Awake() {
        openPosition = transform.position;
        // Screen height is read once here, e.g. open y 540 on a 1080-pixel screen gives closed y
        // -540.
        closedPosition = new Vector3(openPosition.x, openPosition.y - Screen.height, openPosition.z);
    }

    public void ShowEMailArea(bool newOpenStatus) {
        this.transform.position = newOpenStatus ? openPosition : closedPosition;
    }
}
