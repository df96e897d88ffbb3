using TMPro;
using UnityEngine;

/// <summary>
/// Unread indicator of a taskbar button: shows the count above 0, or with showEmpty a dot without a number.
/// </summary>
public class MessageIndicatorController : MonoBehaviour
{
    public GameObject Indicator;
    public TextMeshProUGUI Count;

    public void SetUnreadMessagesIndicator(int count, bool showEmpty = false)
    {
        Indicator.SetActive(count > 0 || showEmpty);
        Count.text = count > 0 ? count.ToString() : "";
    }
}
