// Stand-in for UnityEngine.UI's layout: LayoutElement, the horizontal, vertical and grid layout groups, ContentSizeFitter and
// LayoutRebuilder, plus the components that only matter when drawing (Mask, RectMask2D, Shadow, Outline, CanvasScaler,
// GraphicRaycaster), which keep nothing. A plain layout: each frame (after LateUpdate's other work, or at once when rebuilt) a group
// places its active children from its upper-left corner one after another (or in grid cells), and a fitter sizes its rect to the
// preferred size of its group.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] bool m_IgnoreLayout;
        [SerializeField] float m_PreferredWidth = -1;
        [SerializeField] float m_PreferredHeight = -1;

        public bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
        /// <summary>Width a layout group gives this object; negative: none (its own width is kept).</summary>
        public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value ?? new RectOffset(); } }
        public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }
        protected RectTransform rectTransform => (RectTransform)transform;

        /// <summary>The children the group places: active, without an ignoring LayoutElement.</summary>
        protected List<RectTransform> rectChildren => transform.Cast<Transform>().Where(t => t.gameObject.activeInHierarchy)
            .Where(t => { LayoutElement e = t.GetComponent<LayoutElement>(); return e == null || !e.enabled || !e.ignoreLayout; })
            .Cast<RectTransform>().ToList();

        internal abstract Vector2 PreferredSize();
        internal abstract void SetLayout();

        /// <summary>Puts a child of the given size at (x, y) from the group's upper-left corner.</summary>
        protected void Place(RectTransform child, float x, float y, Vector2 size)
        {
            Rect r = rectTransform.rect;
            Vector3 p = child.localPosition;
            child.localPosition = new Vector3(r.xMin + x + size.x * child.pivot.x, r.yMax - y - size.y * (1 - child.pivot.y), p.z);
        }

        /// <summary>Share of the free space before the content along an axis (0 = left/top, 0.5 = centre, 1 = right/bottom).</summary>
        protected float AlignmentShare(int axis) => axis == 0 ? (int)m_ChildAlignment % 3 * 0.5f : (int)m_ChildAlignment / 3 * 0.5f;

        void LateUpdate() => LayoutRebuilder.RebuildSelf(rectTransform);
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        /// <summary>Whether the group sets the children's sizes to their preferred sizes.</summary>
        public bool childControlWidth { get { return m_ChildControlWidth; } set { m_ChildControlWidth = value; } }
        public bool childControlHeight { get { return m_ChildControlHeight; } set { m_ChildControlHeight = value; } }

        protected abstract int MainAxis { get; }

        Vector2 ChildSize(RectTransform child)
        {
            Vector2 p = LayoutRebuilder.PreferredSize(child), s = child.sizeDelta;
            return new Vector2(m_ChildControlWidth ? p.x : s.x, m_ChildControlHeight ? p.y : s.y);
        }

        internal override Vector2 PreferredSize()
        {
            int main = MainAxis, cross = 1 - main;
            List<Vector2> sizes = rectChildren.Select(ChildSize).ToList();
            var total = new Vector2();
            total[main] = sizes.Sum(s => s[main]) + Math.Max(0, sizes.Count - 1) * m_Spacing;
            total[cross] = sizes.Count > 0 ? sizes.Max(s => s[cross]) : 0;
            return total + new Vector2(m_Padding.horizontal, m_Padding.vertical);
        }

        internal override void SetLayout()
        {
            int main = MainAxis, cross = 1 - main;
            Vector2 inner = rectTransform.sizeDelta - new Vector2(m_Padding.horizontal, m_Padding.vertical);
            Vector2 content = PreferredSize() - new Vector2(m_Padding.horizontal, m_Padding.vertical);
            float along = Math.Max(0, inner[main] - content[main]) * AlignmentShare(main);
            foreach (RectTransform child in rectChildren)
            {
                Vector2 size = ChildSize(child);
                child.sizeDelta = size;
                var at = new Vector2();
                at[main] = along;
                at[cross] = Math.Max(0, inner[cross] - size[cross]) * AlignmentShare(cross);
                Place(child, m_Padding.left + at.x, m_Padding.top + at.y, size);
                along += size[main] + m_Spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override int MainAxis => 0;
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override int MainAxis => 1;
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        [SerializeField] Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] Vector2 m_Spacing;
        [SerializeField] Constraint m_Constraint;
        [SerializeField] int m_ConstraintCount = 2;

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public Constraint constraint { get { return m_Constraint; } set { m_Constraint = value; } }
        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Math.Max(1, value); } }

        int Columns(int count)
        {
            if (m_Constraint == Constraint.FixedColumnCount) return m_ConstraintCount;
            if (m_Constraint == Constraint.FixedRowCount) return Math.Max(1, (count + m_ConstraintCount - 1) / m_ConstraintCount);
            float width = rectTransform.sizeDelta.x - m_Padding.horizontal + m_Spacing.x;
            return Math.Max(1, (int)Math.Floor((width + 0.001f) / (m_CellSize.x + m_Spacing.x)));
        }

        internal override Vector2 PreferredSize()
        {
            int n = rectChildren.Count, cols = Math.Min(Columns(n), Math.Max(1, n)), rows = Math.Max(1, (n + cols - 1) / cols);
            return new Vector2(m_Padding.horizontal + cols * m_CellSize.x + (cols - 1) * m_Spacing.x,
                               m_Padding.vertical + rows * m_CellSize.y + (rows - 1) * m_Spacing.y);
        }

        internal override void SetLayout()
        {
            List<RectTransform> children = rectChildren;
            int cols = Columns(children.Count);
            for (int i = 0; i < children.Count; i++)
            {
                children[i].sizeDelta = m_CellSize;
                Place(children[i], m_Padding.left + i % cols * (m_CellSize.x + m_Spacing.x), m_Padding.top + i / cols * (m_CellSize.y + m_Spacing.y), m_CellSize);
            }
        }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }

        [SerializeField] FitMode m_HorizontalFit = FitMode.Unconstrained;
        [SerializeField] FitMode m_VerticalFit = FitMode.Unconstrained;

        public FitMode horizontalFit { get { return m_HorizontalFit; } set { m_HorizontalFit = value; } }
        public FitMode verticalFit { get { return m_VerticalFit; } set { m_VerticalFit = value; } }

        internal void SetSize()
        {
            var rect = (RectTransform)transform;
            Vector2 preferred = LayoutRebuilder.PreferredSize(rect), size = rect.sizeDelta;
            if (m_HorizontalFit != FitMode.Unconstrained) size.x = preferred.x;
            if (m_VerticalFit != FitMode.Unconstrained) size.y = preferred.y;
            rect.sizeDelta = size;
        }

        void LateUpdate() => LayoutRebuilder.RebuildSelf((RectTransform)transform);
    }

    public class LayoutRebuilder
    {
        /// <summary>The size a layout gives the object: its LayoutElement's preferred size where set, else its group's preferred size,
        /// else its own size.</summary>
        internal static Vector2 PreferredSize(RectTransform rect)
        {
            Vector2 size = rect.sizeDelta;
            LayoutGroup group = rect.GetComponent<LayoutGroup>();
            if (group != null && group.enabled) size = group.PreferredSize();
            LayoutElement e = rect.GetComponent<LayoutElement>();
            if (e != null && e.enabled)
            {
                if (e.preferredWidth >= 0) size.x = e.preferredWidth;
                if (e.preferredHeight >= 0) size.y = e.preferredHeight;
            }
            return size;
        }

        /// <summary>Fits the object's own size, then places its children.</summary>
        internal static void RebuildSelf(RectTransform rect)
        {
            if (rect == null || !rect.gameObject.activeInHierarchy) return;
            ContentSizeFitter fitter = rect.GetComponent<ContentSizeFitter>();
            if (fitter != null && fitter.enabled) fitter.SetSize();
            LayoutGroup group = rect.GetComponent<LayoutGroup>();
            if (group != null && group.enabled) group.SetLayout();
        }

        static void RebuildTree(Transform t)
        {
            foreach (Transform child in t) RebuildTree(child);
            RebuildSelf(t as RectTransform);
        }

        /// <summary>Lays out the object and everything under it now, the children first.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            // Twice, so that the children a group resized are placed inside their new size.
            RebuildTree(layoutRoot);
            RebuildTree(layoutRoot);
        }

        /// <summary>Here the layout is rebuilt at once rather than before the next drawing.</summary>
        public static void MarkLayoutForRebuild(RectTransform rect) => ForceRebuildLayoutImmediate(rect);
    }

    // Drawing-only components: nothing here draws, so they keep nothing.
    public class Mask : UIBehaviour { }
    public class RectMask2D : UIBehaviour { }
    public class Shadow : UIBehaviour { }
    public class Outline : Shadow { }
    public class CanvasScaler : UIBehaviour { }
    public class GraphicRaycaster : UIBehaviour { }
}
