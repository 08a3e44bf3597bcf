// Stand-in for UnityEngine.UI (Image, Text, Button, Toggle) and UnityEngine.Events: they keep their values; the host
// clicks a button or a toggle with Click(), as the event system would.
namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        UnityAction m_calls;

        public void AddListener(UnityAction call) => m_calls += call;

        public void RemoveListener(UnityAction call) => m_calls -= call;

        public void Invoke() => m_calls?.Invoke();
    }

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        UnityAction<T0> m_calls;

        public void AddListener(UnityAction<T0> call) => m_calls += call;

        public void RemoveListener(UnityAction<T0> call) => m_calls -= call;

        public void Invoke(T0 arg0) => m_calls?.Invoke(arg0);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        public void Select() { }

        /// <summary>Host side: a click reaches only an active, interactable selectable, as the event system sends it; false if it did not.</summary>
        public bool Click()
        {
            if (!isActiveAndEnabled || !interactable)
            {
                return false;
            }
            try
            {
                Press();
            }
            catch (System.Exception exception)
            {
                // As the event system does, a listener's exception is logged and the click still counts.
                Debug.LogException(exception);
            }
            return true;
        }

        protected virtual void Press() { }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        protected override void Press() => onClick.Invoke();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : Events.UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();

        bool m_isOn;

        public bool isOn
        {
            get => m_isOn;
            set
            {
                if (m_isOn != value)
                {
                    m_isOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        protected override void Press() => isOn = !isOn;
    }
}
