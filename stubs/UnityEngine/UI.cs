// Stand-in for Unity UI (UnityEngine.UI) and the event system (UnityEngine.EventSystems): the
// components hold their values; a tap (Pointer.Tap, used by the host and the tests as a finger
// would) clicks a Button or raises the pointer handlers of the object tapped, or touches the
// screen at a point (Pointer.Tap/Down/Up with a position).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public class BaseEventData { public BaseEventData(EventSystem es) { } }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem es) : base(es) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public int pointerId { get; set; }
        public GameObject pointerPress { get; set; }
    }

    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        static EventSystem _current;
        public static EventSystem current
        {
            get => _current != null ? _current : (_current = FindObjectOfType<EventSystem>());
            set => _current = value;
        }
        public int pixelDragThreshold { get; set; } = 10;
    }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick }

    /// <summary>Calls the entries set for each pointer event, as the inspector sets them.</summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers { get; set; } = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in triggers.Where(x => x.eventID == id).ToList()) entry.callback.Invoke(eventData);
        }

        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
        public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
        public virtual void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);
        public virtual void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        /// <summary>Calls the function on every enabled component of the object that implements T.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            var handlers = target.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
            foreach (var h in handlers)
            {
                try { functor(h, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Count > 0;
        }
    }

    /// <summary>
    /// The finger of the host and the tests: taps the UI as a player would, and the screen under it
    /// (Input's mouse button goes down and up over the next two frames); on an object with a
    /// Collider2D the finger is at its screen point.
    /// </summary>
    public static class Pointer
    {
        /// <summary>
        /// Taps the n-th active object of that name in the loaded scenes, in the order the scenes
        /// hold them (buttons first), or the object at that "root/child" path; false when there is
        /// none.
        /// </summary>
        public static bool Tap(string name, int n = 1) => Tap(Find(name, n));

        /// <summary>The object that Tap(name, n) taps.</summary>
        public static GameObject Find(string name, int n = 1)
        {
            if (name.Contains('/')) return n == 1 ? GameObject.Find(name) : null;
            var targets = Engine.InHierarchyOrder().Where(g => g.name == name && g.activeInHierarchy).ToList();
            var buttons = targets.Where(g => g.GetComponent<UI.Selectable>() != null).ToList();
            return (buttons.Count > 0 ? buttons : targets).ElementAtOrDefault(n - 1);
        }

        /// <summary>
        /// The finger goes down on the object and lifts after the next frame's Update, as a short
        /// tap does (so a button clicks then).
        /// </summary>
        public static bool Tap(GameObject target)
        {
            if (!Press(target, Input.Press)) return false;
            // Half a frame early, so the float clock can't put the click a frame after the mouse-up.
            Engine.Post(() => Release(target, null), 1.5f * Engine.FrameSeconds);
            return true;
        }

        /// <summary>The finger goes down on the object and stays there (pointer enter and down) until Release.</summary>
        public static bool Press(GameObject target) => Press(target, () => Input.Hold(true));

        /// <summary>The finger held on the object lifts (pointer up, click and exit).</summary>
        public static bool Release(GameObject target) => Release(target, () => Input.Hold(false));

        /// <summary>False while the game has switched the event system off: the finger reaches no UI then.</summary>
        static bool Reaches => EventSystem.current == null || EventSystem.current.enabled;

        static bool Press(GameObject target, System.Action input)
        {
            if (target == null || !target.activeInHierarchy) return false;
            var collider = target.GetComponent<Collider2D>();
            if (collider != null && Camera.main != null) Input.mousePosition = Camera.main.WorldToScreenPoint(collider.bounds.center);
            input();
            if (!Reaches) return true;
            var data = new PointerEventData(EventSystem.current) { pointerPress = target };
            ExecuteEvents.Execute<IPointerEnterHandler>(target, data, (h, e) => h.OnPointerEnter((PointerEventData)e));
            ExecuteEvents.Execute<IPointerDownHandler>(target, data, (h, e) => h.OnPointerDown((PointerEventData)e));
            return true;
        }

        static bool Release(GameObject target, System.Action input)
        {
            if (target == null || !target.activeInHierarchy) return false;
            input?.Invoke();
            if (!Reaches) return true;
            var data = new PointerEventData(EventSystem.current) { pointerPress = target };
            ExecuteEvents.Execute<IPointerUpHandler>(target, data, (h, e) => h.OnPointerUp((PointerEventData)e));
            ExecuteEvents.Execute<IPointerClickHandler>(target, data, (h, e) => h.OnPointerClick((PointerEventData)e));
            ExecuteEvents.Execute<IPointerExitHandler>(target, data, (h, e) => h.OnPointerExit((PointerEventData)e));
            return true;
        }

        /// <summary>Taps the screen at that point (pixels from the bottom left), over the next two frames.</summary>
        public static void Tap(Vector3 position)
        {
            Input.mousePosition = position;
            Input.Press();
        }

        /// <summary>Puts the finger down at that point in the next frame; it stays until Up.</summary>
        public static void Down(Vector3 position)
        {
            Input.mousePosition = position;
            Input.Hold(true);
        }

        /// <summary>Lifts the finger at that point in the next frame.</summary>
        public static void Up(Vector3 position)
        {
            Input.mousePosition = position;
            Input.Hold(false);
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
        public void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        public bool interactable { get; set; } = true;
        public Transition transition { get; set; } = Transition.ColorTint;
        public Image image => GetComponent<Image>();
        public bool IsInteractable() => interactable && isActiveAndEnabled;
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable()) onClick.Invoke();
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(1080, 1920);
    }
}
