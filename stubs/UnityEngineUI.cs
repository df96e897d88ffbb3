// Stand-in for Unity's UI package (UnityEngine.UI), not the package itself: only the members that the
// game's scripts call. Nothing is drawn; the state is kept for the start to show.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        /// <summary>The alpha the last cross-fade aims at; there is no renderer to fade.</summary>
        public float crossFadeAlpha = 1;
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => crossFadeAlpha = alpha;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
        /// <summary>Selection highlight is not drawn.</summary>
        public void Select() { }
    }

    public class Toggle : Behaviour
    {
        public bool isOn;
    }

    public class Slider : Behaviour
    {
        public float value;
    }

    public class ScrollRect : Behaviour
    {
        public float verticalNormalizedPosition = 1;
    }

    public class LayoutElement : Behaviour
    {
        public float preferredWidth = -1;
    }

    public static class LayoutRebuilder
    {
        /// <summary>There is no layout to rebuild.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
