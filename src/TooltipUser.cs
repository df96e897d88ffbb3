/*
 * Shows the shared tooltip for this element after the mouse has rested over it for the
 * controller's delay. Hides it when the pointer leaves or the object is destroyed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TooltipUser : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public string TooltipText = "";
    public bool UseMinWidth = true;

    public float delay;

    private TooltipController tooltipController;
    private float countdown;
    private Vector3 lastMousePos;
    private bool countMouseStillTime = false;

    void Start()
    {
        tooltipController = GameObject.Find("Tooltip").gameObject.GetComponent<TooltipController>();
        delay = GameObject.Find("Tooltip").gameObject.GetComponent<TooltipController>().DelaySeconds;
        countdown = delay;
        lastMousePos = Input.mousePosition;
    }

    void Update()
    {
        // A delay of zero or less means the tooltip is never shown.
        if (countMouseStillTime && delay > 0)
        {
            if (lastMousePos == Input.mousePosition)
            {
                countdown -= Time.deltaTime;
                if (countdown <= 0)
                {
                    // Resetting rather than stopping means the tooltip is shown again after each
                    // further delay while the mouse stays still.
                    countdown = delay;
                    tooltipController.ShowTooltip(TooltipText, UseMinWidth);
                }
            } else
            {
                // Any mouse movement resets the countdown, so only still time counts.
                countdown = delay;
            }
            lastMousePos = Input.mousePosition;
        }
    }

    void OnDestroy()
    {
        countMouseStillTime = false;
        if (tooltipController != null)
        {
            tooltipController.HideTooltip();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Empty or null text never starts the countdown.
        if (TooltipText != null && TooltipText != "")
        {
            countMouseStillTime = true;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        countMouseStillTime = false;
        tooltipController.HideTooltip();
    }
}
