// Stand-in for UnityEngine.EventSystems.EventSystem, UIBehaviour and the event data (BaseEventData, PointerEventData). There is no
// input module: the host stands in for the touch screen, says which UI object the pointer is over and delivers events with ExecuteEvents.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        [NonSerialized] GameObject selected;
        /// <summary>The UI object under the pointer, set by the host (null: the pointer is over no UI).</summary>
        [NonSerialized] public GameObject pointerOver;

        /// <summary>The first enabled event system.</summary>
        public static EventSystem current => systems.FirstOrDefault(s => s != null && s.isActiveAndEnabled);

        public GameObject currentSelectedGameObject => selected != null ? selected : null;

        public bool IsPointerOverGameObject() => pointerOver != null && pointerOver.activeInHierarchy;
        /// <summary>
        /// Ignores pointerId and answers from pointerOver for every pointer; Unity asks the current
        /// input module about the given pointer.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) => IsPointerOverGameObject();

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
        /// <summary>
        /// Unlike Unity, the new object is stored before the old one is deselected, so deselect
        /// handlers already see it as current, and no guard refuses a selection made inside a
        /// select or deselect handler, as Unity's does.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (selected == this.selected) return;
            GameObject old = this.selected;
            this.selected = selected;
            if (old != null) ExecuteEvents.Execute(old, pointer, ExecuteEvents.deselectHandler);
            if (selected != null) ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
        }

        void OnEnable() { systems.RemoveAll(s => s == null); if (!systems.Contains(this)) systems.Add(this); }
        void OnDisable() { systems.Remove(this); }
    }

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual bool used => m_Used;
        public virtual void Use() { m_Used = true; }
        public virtual void Reset() { m_Used = false; }
    }

    public class BaseEventData : AbstractEventData
    {
        readonly EventSystem system;
        public BaseEventData(EventSystem eventSystem) { system = eventSystem; }
        public GameObject selectedObject
        {
            get { return system != null ? system.currentSelectedGameObject : null; }
            set { if (system != null) system.SetSelectedGameObject(value, this); }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 scrollDelta { get; set; }
        public InputButton button { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public int clickCount { get; set; }
        public float clickTime { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
    }
}
