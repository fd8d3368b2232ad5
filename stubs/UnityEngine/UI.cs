// Stand-in for Unity's engine (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events): UI components that keep their state; no layout, no drawing.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Text : MonoBehaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class RawImage : MonoBehaviour
    {
        public Texture texture;
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
    }

    public class Toggle : MonoBehaviour
    {
        private bool on;

        // Raised by isOn when it changes; the scene wires it, as the inspector does.
        public event UnityAction onValueChanged;

        public bool isOn
        {
            get { return on; }
            set { if (on == value) return; on = value; onValueChanged?.Invoke(); }
        }
    }

    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
    }

    public class Button : MonoBehaviour
    {
        public ColorBlock colors = new ColorBlock { normalColor = Color.white, highlightedColor = Color.white };

        // Not serialized: listeners added at run time stay with their own button, not its copies.
        private ButtonClickedEvent clicked;

        public ButtonClickedEvent onClick { get { return clicked ?? (clicked = new ButtonClickedEvent()); } }

        public class ButtonClickedEvent
        {
            private readonly List<UnityAction> listeners = new List<UnityAction>();

            public void AddListener(UnityAction call) { listeners.Add(call); }

            public void Invoke()
            {
                foreach (var call in listeners.ToArray()) call();
            }
        }
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        // Does nothing: there is no layout.
        public void SetLayoutHorizontal() { }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;

        public PointerEventData(Vector2 position)
        {
            this.position = position;
        }
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }

    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }

    public interface IDragHandler { void OnDrag(PointerEventData eventData); }

    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        public virtual void OnPointerDown(PointerEventData eventData) { }

        public virtual void OnPointerUp(PointerEventData eventData) { }

        public virtual void OnDrag(PointerEventData eventData) { }
    }
}
