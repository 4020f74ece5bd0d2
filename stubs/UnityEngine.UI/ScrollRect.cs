// Stand-in for UnityEngine.UI.ScrollRect: drags move the content, a released content glides on with its velocity (slowed by the
// deceleration rate) and is held inside the viewport unless the movement is unrestricted; normalized positions are read from and
// written to the content's place in the viewport. Runs on unscaled time, as the engine's does.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity's ScrollRect, this stub has no scrollbars and no IScrollHandler, so the mouse
    /// wheel does not scroll.
    /// </summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField, HideInInspector] RectTransform m_Content;
        [SerializeField, HideInInspector] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] float m_Elasticity = 0.1f;
        [SerializeField] bool m_Inertia = true;
        [SerializeField] float m_DecelerationRate = 0.135f;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        Vector2 m_Velocity;
        bool dragging;
        Vector2 lastPosition;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
        public float elasticity { get { return m_Elasticity; } set { m_Elasticity = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        public float decelerationRate { get { return m_DecelerationRate; } set { m_DecelerationRate = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        RectTransform viewRect => m_Viewport != null ? m_Viewport : (RectTransform)transform;

        /// <summary>The content's rect in the view's space, and the view's own rect.</summary>
        void Bounds(out Rect contentRect, out Rect view)
        {
            view = viewRect.rect;
            Vector3 min = viewRect.InverseTransformPoint(m_Content.TransformPoint(new Vector3(m_Content.rect.xMin, m_Content.rect.yMin)));
            Vector3 max = viewRect.InverseTransformPoint(m_Content.TransformPoint(new Vector3(m_Content.rect.xMax, m_Content.rect.yMax)));
            contentRect = new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }
        public float horizontalNormalizedPosition { get { return GetNormalizedPosition(0); } set { SetNormalizedPosition(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalizedPosition(1); } set { SetNormalizedPosition(value, 1); } }

        /// <summary>0 when the content's left (bottom) edge is at the view's, 1 when its right (top) edge is.</summary>
        float GetNormalizedPosition(int axis)
        {
            if (m_Content == null) return 0f;
            Bounds(out Rect c, out Rect v);
            float cSize = c.size[axis], vSize = v.size[axis], cMin = c.position[axis], vMin = v.position[axis];
            if (cSize <= vSize || Mathf.Approximately(cSize, vSize)) return vMin > cMin ? 1f : 0f;
            return (vMin - cMin) / (cSize - vSize);
        }

        void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            Bounds(out Rect c, out Rect v);
            float hidden = c.size[axis] - v.size[axis];
            float newMin = v.position[axis] - value * hidden;
            float offset = newMin - c.position[axis];
            if (Math.Abs(offset) <= 0.01f) return;
            Vector3 p = m_Content.localPosition;
            p[axis] += offset;
            m_Content.localPosition = p;
            m_Velocity[axis] = 0;
            Notify();
        }

        public void StopMovement() { m_Velocity = Vector2.zero; }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            dragging = true;
            m_Velocity = Vector2.zero;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!dragging || m_Content == null || !IsActive()) return;
            Vector2 d = eventData.delta;
            if (!m_Horizontal) d.x = 0;
            if (!m_Vertical) d.y = 0;
            // The pointer's screen delta is added to the local position as is, and Elastic content
            // follows it past the edges without resistance; Unity converts the pointer into the
            // view's local space and damps the move beyond the edges.
            m_Content.localPosition += (Vector3)d;
            if (m_MovementType == MovementType.Clamped) m_Content.localPosition += (Vector3)Overflow();
            float dt = Time.unscaledDeltaTime;
            // Unity instead measures the velocity in LateUpdate and eases toward it each frame.
            if (m_Inertia && dt > 0) m_Velocity = d / dt;
            Notify();
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            dragging = false;
        }

        /// <summary>How far the content must move to cover the view again (zero when unrestricted or already inside).</summary>
        Vector2 Overflow()
        {
            if (m_MovementType == MovementType.Unrestricted || m_Content == null) return Vector2.zero;
            Bounds(out Rect c, out Rect v);
            var o = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                float cMin = c.position[axis], cMax = cMin + c.size[axis], vMin = v.position[axis], vMax = vMin + v.size[axis];
                // Both axes are checked even when one is not scrollable, and content smaller than
                // the view is pinned to its top or left edge; Unity checks only enabled axes and
                // places smaller content by its pivot.
                if (c.size[axis] < v.size[axis]) o[axis] = axis == 1 ? vMax - cMax : vMin - cMin;
                else if (cMin > vMin) o[axis] = vMin - cMin;
                else if (cMax < vMax) o[axis] = vMax - cMax;
            }
            return o;
        }

        void OnEnable() { if (m_Content != null) lastPosition = m_Content.localPosition; }

        void LateUpdate()
        {
            if (m_Content == null) return;
            float dt = Time.unscaledDeltaTime;
            if (!dragging && dt > 0)
            {
                Vector2 o = Overflow();
                Vector3 p = m_Content.localPosition;
                for (int axis = 0; axis < 2; axis++)
                {
                    if (o[axis] != 0)
                    {
                        // Out of the view: clamped content jumps back, elastic content springs back over about `elasticity` seconds.
                        float step = m_MovementType == MovementType.Clamped ? 1f : Mathf.Clamp01(dt / Math.Max(m_Elasticity, dt));
                        // Unity uses SmoothDamp over elasticity here rather than this straight
                        // fraction of the overflow.
                        p[axis] += o[axis] * step;
                        m_Velocity[axis] = 0;
                    }
                    else if (m_Inertia && m_Velocity[axis] != 0)
                    {
                        m_Velocity[axis] *= (float)Math.Pow(m_DecelerationRate, dt);
                        if (Math.Abs(m_Velocity[axis]) < 1) m_Velocity[axis] = 0;
                        p[axis] += m_Velocity[axis] * dt;
                    }
                    else m_Velocity[axis] = 0;
                }
                m_Content.localPosition = p;
            }
            Notify();
        }

        void Notify()
        {
            Vector2 now = m_Content.localPosition;
            if (now == lastPosition) return;
            lastPosition = now;
            m_OnValueChanged.Invoke(normalizedPosition);
        }
    }
}
