// Stand-in for Unity's UI package (UnityEngine.UI): Graphic, Image, Text, Button, Toggle,
// ToggleGroup and ScrollRect, with the behaviour that the game's scripts rely on.
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;

        public void SetNativeSize()
        {
            if (sprite != null) ((RectTransform)transform).sizeDelta = sprite.rect.size;
        }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Button : MonoBehaviour, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// Any click invokes onClick here. Unity's Button also requires it to be active and
        /// interactable, and the click to be with the left button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) => onClick.Invoke();
    }

    public class ToggleGroup : MonoBehaviour
    {
        public bool allowSwitchOff;
    }

    public class Toggle : MonoBehaviour, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;
        [SerializeField] bool m_IsOn;

        /// <summary>A new value is stored, the group turns the others off, then onValueChanged fires.</summary>
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                // False is stored even for the only toggle on in a group without allowSwitchOff.
                // Unity's Toggle keeps that one on.
                m_IsOn = value;
                if (value && group != null)
                    foreach (var other in PlayerLoop.SceneObjects().SelectMany(g => g.GetComponents<Toggle>()).Where(t => t != this && t.group == group))
                        other.isOn = false;
                onValueChanged.Invoke(value);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!(isOn && group != null && !group.allowSwitchOff)) isOn = !isOn;
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        Vector2 position = new Vector2(0, 1);

        /// <summary>(0, 1) is the top; moving it scrolls the content and fires onValueChanged.</summary>
        public Vector2 normalizedPosition
        {
            get => position;
            set
            {
                position = value;
                float overflow = Mathf.Max(0, content.sizeDelta.y - ((RectTransform)transform).sizeDelta.y);
                content.anchoredPosition = new Vector2(content.anchoredPosition.x, (1 - value.y) * overflow);
                onValueChanged.Invoke(value);
            }
        }
    }
}
