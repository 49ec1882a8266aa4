// Stands in for Unity's UnityEngine.UI: the components keep the values they are given (text, colour, sprite, fill,
// scroll position...) and buttons invoke their events on a click or a submit. Leaves out layout, drawing,
// canvas updates, raycast filtering, transitions, navigation and the components the game does not use.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color _color = Color.white;

        public virtual Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string _text = "";
        [SerializeField] private int _resizeTextMaxSize = 40;

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }

        public int resizeTextMaxSize
        {
            get { return _resizeTextMaxSize; }
            set { _resizeTextMaxSize = value; }
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite _sprite;
        [NonSerialized] private Sprite _overrideSprite;
        [SerializeField] private float _fillAmount = 1f;

        public Sprite sprite
        {
            get { return _sprite; }
            set { _sprite = value; }
        }

        // Falls back to sprite while no override is set.
        public Sprite overrideSprite
        {
            get { return _overrideSprite != null ? _overrideSprite : _sprite; }
            set { _overrideSprite = value; }
        }

        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp01(value); }
        }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool _interactable = true;

        public bool interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }

        /// <summary>
        /// Unity's Selectable also returns false while an enclosing CanvasGroup blocks interaction;
        /// this stub looks only at its own interactable flag.
        /// </summary>
        public virtual bool IsInteractable()
        {
            return _interactable;
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return _onClick; }
            set { _onClick = value; }
        }

        /// <summary>
        /// Any pointer button presses here, while Unity's Button ignores clicks of buttons other
        /// than the left one.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            Press();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            Press();
        }

        private void Press()
        {
            if (IsActive() && IsInteractable())
            {
                _onClick.Invoke();
            }
        }
    }

    // Keeps the scroll values it is given; nothing scrolls, so velocity stays as set.
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform _content;
        [SerializeField] private bool _horizontal = true;
        [SerializeField] private bool _vertical = true;
        [NonSerialized] private float _horizontalNormalizedPosition;
        [NonSerialized] private Vector2 _velocity;

        public RectTransform content
        {
            get { return _content; }
            set { _content = value; }
        }

        public bool horizontal
        {
            get { return _horizontal; }
            set { _horizontal = value; }
        }

        public bool vertical
        {
            get { return _vertical; }
            set { _vertical = value; }
        }

        public float horizontalNormalizedPosition
        {
            get { return _horizontalNormalizedPosition; }
            set { _horizontalNormalizedPosition = value; }
        }

        public Vector2 velocity
        {
            get { return _velocity; }
            set { _velocity = value; }
        }
    }

    // No raycasts are made; only its enabled state matters.
    public class GraphicRaycaster : UIBehaviour
    {
    }
}
