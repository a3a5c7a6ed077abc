// Stand-in for the engine's UI layer as the scripts use it: UnityEvent and its listener delegates,
// the EventTrigger component with its typed entries, UI graphics (Text, Image), buttons and
// toggles, the Canvas and CanvasRenderer. Nothing is drawn and no input is routed by itself: a
// click is simulated by calling OnPointerClick on a Button, Toggle or EventTrigger. Written from
// how src/ calls it, not from the engine's code.
//
// Listener lists (Button.onClick, Toggle.onValueChanged, EventTrigger.triggers) are ordinary
// fields, so Instantiate copies them along with their listeners, as it does listeners wired in the
// editor.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Invoke calls the listeners added so far, in order, on a snapshot (listeners added or removed
    // during Invoke take effect from the next call). RemoveListener removes every registration of
    // that delegate.
    public class UnityEvent
    {
        private readonly List<UnityAction> m_calls = new List<UnityAction>();
        public int listenerCount => m_calls.Count;
        public void AddListener(UnityAction call) { if (call != null) m_calls.Add(call); }
        public void RemoveListener(UnityAction call) => m_calls.RemoveAll(c => c == call);
        public void RemoveAllListeners() => m_calls.Clear();
        public void Invoke() { foreach (var c in m_calls.ToArray()) c(); }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();
        public int listenerCount => m_calls.Count;
        public void AddListener(UnityAction<T0> call) { if (call != null) m_calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) => m_calls.RemoveAll(c => c == call);
        public void RemoveAllListeners() => m_calls.Clear();
        public void Invoke(T0 arg0) { foreach (var c in m_calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public enum EventTriggerType
    {
        PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4,
        Drag = 5, Drop = 6, Scroll = 7, UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11,
        InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14, Submit = 15, Cancel = 16
    }

    // The OnPointer* methods run the callback of every entry whose eventID matches, in list order
    // (whether or not the component is enabled, as a direct call would).
    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : UnityEngine.Events.UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        private List<Entry> m_triggers;
        public List<Entry> triggers
        {
            get => m_triggers ?? (m_triggers = new List<Entry>());
            set => m_triggers = value;
        }

        public virtual void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);
        public virtual void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);
        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
        public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var e in triggers.ToArray())
                if (e != null && e.eventID == id) e.callback?.Invoke(eventData);
        }
    }
}

namespace UnityEngine.UI
{
    // material is kept as set (null stays null).
    [RequireComponent(typeof(CanvasRenderer))]
    public class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_color = Color.white;
        [SerializeField] private bool m_raycastTarget = true;
        [SerializeField] private Material m_material;

        public virtual Color color { get => m_color; set => m_color = value; }
        public virtual bool raycastTarget { get => m_raycastTarget; set => m_raycastTarget = value; }
        public virtual Material material { get => m_material; set => m_material = value; }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_text = "";
        [SerializeField] private int m_fontSize = 14;

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public int fontSize { get => m_fontSize; set => m_fontSize = value; }
    }

    // fillAmount is clamped to 0..1.
    public class Image : Graphic
    {
        [SerializeField] private Sprite m_sprite;
        [SerializeField] private float m_fillAmount = 1f;

        public Sprite sprite { get => m_sprite; set => m_sprite = value; }
        public float fillAmount { get => m_fillAmount; set => m_fillAmount = Mathf.Clamp01(value); }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_interactable = true;
        public bool interactable { get => m_interactable; set => m_interactable = value; }
        public virtual bool IsInteractable() => m_interactable;
    }

    // OnPointerClick invokes onClick only while the button is active, enabled and interactable.
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEngine.Events.UnityEvent { }

        private ButtonClickedEvent m_onClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_onClick; set => m_onClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            m_onClick.Invoke();
        }
    }

    // Setting isOn to a different value raises onValueChanged with the new value; setting the same
    // value raises nothing. OnPointerClick flips isOn while active, enabled and interactable.
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEngine.Events.UnityEvent<bool> { }

        [SerializeField] private bool m_isOn;
        private ToggleEvent m_onValueChanged = new ToggleEvent();
        public ToggleEvent onValueChanged { get => m_onValueChanged; set => m_onValueChanged = value; }

        public bool isOn
        {
            get => m_isOn;
            set
            {
                if (m_isOn == value) return;
                m_isOn = value;
                m_onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }
}

namespace UnityEngine
{
    // pixelRect is the whole screen.
    public class Canvas : Behaviour
    {
        public Rect pixelRect => new Rect(0f, 0f, Screen.width, Screen.height);
    }

    public class CanvasRenderer : Component
    {
        [System.NonSerialized] private float m_alpha = 1f;
        public void SetAlpha(float alpha) => m_alpha = alpha;
        public float GetAlpha() => m_alpha;
    }
}
