/*
 * Shows queued notifications one at a time as a preview popup with a title, text and click action.
 * Any code can call the static QueueMessage overloads. Update dequeues the next item only when no
 * notification is busy, then fills and fades in the popup. It then counts down the display time,
 * fades the popup out and waits out a further fade countdown before it releases the busy flag. The
 * popup is hidden whenever nothing is busy and the queue is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SystemNotificationController : MonoBehaviour
{
    public GameObject MessagePreviewContainer;        // Gameobject mit vorschau auf neue Nachricht
    public GameObject MessagePreviewHeader;        // Gameobject mit vorschau auf neue Nachricht
    public GameObject MessagePreviewContent;        // Gameobject mit vorschau auf neue Nachricht
    /// <summary>
    /// Static, so messages queued from any class, even before a controller exists, are all drawn
    /// from this one queue.
    /// </summary>
    public static Queue<SystemNotification> messageQueue = new Queue<SystemNotification>();
    float countdownDisplay;
    float countdownFade;
    bool fading = false;
    private bool notificationBusy = false;

    private void Start()
    {
        
    }

    /// <summary>
    /// Title-only form with empty text and a do-nothing click action, so the later onclick() call
    /// has a delegate to run.
    /// </summary>
    public static void QueueMessage(string title) => QueueMessage(title, "", () => { });

    public static void QueueMessage(string title, string content, Action onclick) {
        SystemNotification notification = new SystemNotification();
        notification.title = title;
        notification.content = content;
        notification.onclick = onclick;
        messageQueue.Enqueue(notification);
    }

    public void ShowSystemNotification(string title, string content, Action onclick)
    {
        MessagePreviewHeader.GetComponent<TextMeshProUGUI>().text = title;
        MessagePreviewContent.GetComponent<TextMeshProUGUI>().text = content;
        var button = MessagePreviewContainer.GetComponent<Button>();
        // Clearing old listeners first keeps a previous notification's action from also firing on
        // this click.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => {
            MessagePreviewContainer.SetActive(false);
            onclick();
        });

        // Restarting the display timer here sets what Update counts down before it starts the
        // fade-out.
        countdownDisplay = GlobalSettings.MESSAGE_PREVIEW_DISPLAY_TIME;
        MessagePreviewContainer.GetComponent<Image>().CrossFadeAlpha(1, GlobalSettings.MESSAGE_PREVIEW_FADE_IN_DURATION, false);
        foreach (var item in MessagePreviewContainer.GetComponentsInChildren<TextMeshProUGUI>())
        {
            item.CrossFadeAlpha(1, GlobalSettings.MESSAGE_PREVIEW_FADE_IN_DURATION, false);
        }
        MessagePreviewContainer.SetActive(true);      // Blendet vorschau der neuen Nachricht ein

    }

    private void Update()
    {
        if (messageQueue.Count > 0 && !notificationBusy) {
            notificationBusy = true;
            var notification = messageQueue.Dequeue();
            ShowSystemNotification(notification.title, notification.content, notification.onclick);
        } else {
            // Timer für Nachricht Pop-Up fade Animation
            if (countdownDisplay < 0 && !fading) {
                MessagePreviewContainer.GetComponent<Image>().CrossFadeAlpha(0, GlobalSettings.MESSAGE_PREVIEW_FADE_OUT_DURATION, false);
                foreach (var item in MessagePreviewContainer.GetComponentsInChildren<TextMeshProUGUI>())
                {
                    item.CrossFadeAlpha(0, GlobalSettings.MESSAGE_PREVIEW_FADE_OUT_DURATION, false);
                }
                countdownDisplay = 0;
                // Busy stays set until this second countdown drops below zero, so the next queued
                // message waits for this one's fade-out.
                countdownFade = 1.25f;
                fading = true;
            } else {
                countdownDisplay = countdownDisplay - Time.deltaTime;
            }

            if (countdownFade < 0) {
                notificationBusy = false;
                countdownFade = 0;
                fading = false;
            } else if(fading) {
                countdownFade = countdownFade - Time.deltaTime;
            }
        }
        // With nothing busy and nothing queued, the popup is hidden every frame. A click also
        // hides it early, but the timers still run before the next message is shown.
        if (!notificationBusy && messageQueue.Count == 0) {
            fading = false;
            MessagePreviewContainer.SetActive(false);
        }
    }
}

public class SystemNotification {
    public string title;
    public string content;
    public Action onclick;
}
