// Stand-in for the engine's UI roots in namespace UnityEngine: Canvas, CanvasGroup, CanvasRenderer, RenderMode, RectOffset and
// TextAnchor. Values are kept; nothing is drawn. A CanvasGroup's interactable is honoured by the Selectables under it.
using System;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    /// <summary>
    /// Only the fields are kept here, and the RectTransform is left as it is; Unity instead drives
    /// a screen-space canvas's rect transform to match the screen.
    /// </summary>
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        [HideInInspector] public Camera worldCamera;
        public bool overrideSorting;
        public int sortingOrder;
        public float planeDistance = 100f;
        public float scaleFactor = 1f;

        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null) root = c;
                }
                return root;
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        float alphaValue = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;

        public float alpha { get { return alphaValue; } set { alphaValue = Mathf.Clamp01(value); } }

        /// <summary>False when this group or a parent group it does not ignore forbids interaction.</summary>
        internal static bool Allows(Transform from, Func<CanvasGroup, bool> allowed)
        {
            for (Transform t = from; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!allowed(g)) return false;
                    if (g.ignoreParentGroups) return true;
                }
            }
            return true;
        }
    }

    public sealed class CanvasRenderer : Component
    {
        float alphaValue = 1f;
        public float GetAlpha() => alphaValue;
        public void SetAlpha(float alpha) { alphaValue = alpha; }
    }

    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }
}
