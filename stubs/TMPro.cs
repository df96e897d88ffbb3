// Stand-in for TextMeshPro, not the package itself: a text component with the members the scripts use.
using UnityEngine.UI;

namespace TMPro
{
    public enum FontStyles { Normal, Bold }
    public enum TextAlignmentOptions { Left, Right }

    public class TextMeshProUGUI : Graphic
    {
        public string text = "";
        public FontStyles fontStyle = FontStyles.Bold;
        public TextAlignmentOptions alignment;
    }
}
