/*
 * Keeps the tooltip box following the mouse while staying fully on screen, and shows or hides it
 * with given text on request.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TooltipController : MonoBehaviour
{
    [SerializeField] private Vector2 offset;
    [SerializeField] private float screenEdgePadding = 5;
    public float DelaySeconds = 0.75f;

    private Canvas tooltipCanvas;
    private GameObject tooltipContainer;
    private RectTransform tooltipContainerTransform;
    private TextMeshProUGUI tooltipText;

    void Start()
    {
        tooltipContainer = transform.Find("TooltipCanvas/TooltipContainer").gameObject;
        tooltipContainerTransform = tooltipContainer.GetComponent<RectTransform>();
        tooltipCanvas = gameObject.GetComponentInChildren<Canvas>();
        tooltipText = transform.Find("TooltipCanvas/TooltipContainer/Text").gameObject.GetComponent<TextMeshProUGUI>();


        HideTooltip();
    }

    void Update()
    {
        Vector3 mousePosition = Input.mousePosition;
        Vector3 position = new Vector3(0, 0, 0);

        // Rect sizes are in canvas units; multiplying by the scale factor gives screen pixels to
        // compare with Screen.width and Screen.height.
        float scaledTooltipWidth = tooltipContainerTransform.rect.width * tooltipCanvas.scaleFactor;
        float scaledTooltipHeight = tooltipContainerTransform.rect.height * tooltipCanvas.scaleFactor;
        // Each axis is clamped. For example, with a 1920-pixel-wide screen, a 200-pixel-wide box
        // and padding 5, x can be at most 1715, so a mouse-plus-offset position of 1800 places the
        // box at 1715.
        position.x = Mathf.Max(screenEdgePadding, Mathf.Min(mousePosition.x + offset.x, Screen.width - scaledTooltipWidth  - screenEdgePadding));
        position.y = Mathf.Max(screenEdgePadding, Mathf.Min(mousePosition.y + offset.y, Screen.height - scaledTooltipHeight - screenEdgePadding));
        tooltipContainerTransform.transform.position = position;
    }

    public void ShowTooltip(string text, bool useMinWidth)
    {
        tooltipText.text = text;
        // A preferred width of 350 widens short text; -1 leaves the width to the text's own size.
        tooltipText.GetComponent<LayoutElement>().preferredWidth = useMinWidth ? 350 : -1;
        tooltipContainer.SetActive(true);
        // Rebuilding at once gives the rect its new size before the next Update clamps it.
        LayoutRebuilder.ForceRebuildLayoutImmediate(tooltipContainerTransform);
    }

    public void HideTooltip()
    {
        tooltipContainer.SetActive(false);
    }
}
