/*
 * Fills one row of the email list from an EmailMessage. Read mails get a faint blue background and
 * a normal-weight header, while unread ones keep the prefab styling.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class EMailListEntry : MonoBehaviour{
    public GameObject Background;
    public GameObject Header;
    public GameObject Date;
    public GameObject From;

    public void Init(EmailMessage email) {
        Header.GetComponent<TextMeshProUGUI>().text = email.Header;
        Date.GetComponent<TextMeshProUGUI>().text = email.Date;
        From.GetComponent<TextMeshProUGUI>().text = "Von: " + email.Sender;

        if (email.Read) {
            // Divides 0–255 channel values by 255 into Unity's 0–1 range, with alpha 0.3.
            Background.GetComponent<Image>().color = new Color(204f/255, 227f/255, 245f/255, 0.3f);
            Header.GetComponent<TextMeshProUGUI>().fontStyle = FontStyles.Normal;
        }
    }
}
