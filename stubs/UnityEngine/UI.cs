// Stand-in for Unity UI (UnityEngine.UI) and the canvas types: nothing is laid out or drawn. Graphics, selectables and
// layout components hold their values; a Button fires onClick when clicked (Host.Click), a Toggle flips, Slider,
// Scrollbar, ScrollRect and InputField raise their change events when their value changes, and an InputField fires
// onEndEdit when the host enters text (Host.EnterText). A disabled raycaster or a canvas group that lets rays through
// keeps the host's pointer off what lies under it (Input.cs).
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public int sortingOrder;

        /// <summary>Nothing is laid out, so there is nothing to bring up to date.</summary>
        public static void ForceUpdateCanvases()
        {
        }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (var t = transform.parent; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null)
                        root = c;
                }
                return root;
            }
        }

        /// <summary>The camera that shows this canvas on the screen; none for an overlay.</summary>
        internal Camera EventCamera
        {
            get { return renderMode == RenderMode.ScreenSpaceOverlay ? null : (worldCamera != null ? worldCamera : Camera.main); }
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;
        public bool raycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual Material material { get { return m_Material != null ? m_Material : defaultMaterial; } set { m_Material = value; } }
        /// <summary>
        /// Null here, so material stays null until one is set; Unity returns the default UI
        /// material.
        /// </summary>
        public virtual Material defaultMaterial { get { return null; } }
        public virtual Texture mainTexture { get { return null; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        public Type type;
        public bool preserveAspect;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public override Texture mainTexture { get { return m_Sprite != null ? m_Sprite.texture : null; } }

        /// <summary>The rect takes the size of the sprite in pixels.</summary>
        public override void SetNativeSize()
        {
            var s = m_Sprite;
            if (s == null || rectTransform == null)
                return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            // The pixel size is used as it stands. Unity divides it by the sprite's pixels per
            // unit over the canvas reference pixels per unit, so the two agree only when those are
            // equal.
            rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
        public override Texture mainTexture { get { return texture; } }

        public override void SetNativeSize()
        {
            if (texture == null || rectTransform == null)
                return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            // Not rounded here; Unity rounds each side to a whole number.
            rectTransform.sizeDelta = new Vector2(texture.width * uvRect.width, texture.height * uvRect.height);
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        public int fontSize = 14;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public Graphic targetGraphic;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public Image image
        {
            get { return targetGraphic as Image; }
            set { targetGraphic = value; }
        }

        public Animator animator { get { return GetComponent<Animator>(); } }

        /// <summary>
        /// Never set in this stub, so it reads false; Unity sets it on pointer down and up.
        /// </summary>
        protected bool isPointerDown { get; private set; }

        /// <summary>As when the component is added in the editor, the graphic beside it is its target.</summary>
        protected virtual void Awake()
        {
            if (targetGraphic == null)
                targetGraphic = GetComponent<Graphic>();
        }
        /// <summary>
        /// Never set in this stub, so it reads false; Unity sets it on pointer enter and exit.
        /// </summary>
        protected bool isPointerInside { get; private set; }

        /// <summary>Interactable itself and under no canvas group that forbids it.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
                return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group == null || !group.enabled)
                    continue;
                if (!group.interactable)
                    return false;
                if (group.ignoreParentGroups)
                    break;
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        void Press()
        {
            if (!IsActive() || !IsInteractable())
                return;
            m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            Press();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        public Graphic graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value, true); }
        }

        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value)
                return;
            m_IsOn = value;
            if (graphic != null)
                graphic.enabled = m_IsOn;
            if (sendCallback)
                onValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            if (IsActive() && IsInteractable())
                isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] protected float m_Value;
        public RectTransform handleRect;
        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }

        /// <summary>Kept between min and max; a change raises onValueChanged.</summary>
        public virtual float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        void Set(float input)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_Value == v)
                return;
            // handleRect is never moved here; Unity repositions the handle from the new value.
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] float m_Value;
        [SerializeField] float m_Size = 0.2f;
        public ScrollEvent onValueChanged = new ScrollEvent();

        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }

        public float value
        {
            get { return m_Value; }
            set { Set(value, true); }
        }

        /// <summary>
        /// Internal here, while Unity's is public.
        /// </summary>
        internal void SetValueWithoutNotify(float input) { Set(input, false); }

        void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp01(input);
            if (m_Value == v)
                return;
            m_Value = v;
            if (sendCallback)
                onValueChanged.Invoke(value);
        }
    }

    public class ScrollRect : UIBehaviour, IDragHandler, IInitializePotentialDragHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public bool inertia = true;
        public Vector2 velocity;
        public Scrollbar horizontalScrollbar;
        public Scrollbar verticalScrollbar;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        Vector2 m_Normalized;

        public float horizontalNormalizedPosition
        {
            // Returns the stored value. Unity works it out each time from where the content sits
            // against the view.
            get { return m_Normalized.x; }
            set { SetNormalized(new Vector2(value, m_Normalized.y)); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_Normalized.y; }
            set { SetNormalized(new Vector2(m_Normalized.x, value)); }
        }

        RectTransform ViewRect { get { return viewport != null ? viewport : transform as RectTransform; } }

        /// <summary>Moves the content so that the given part of it shows in the view, and says so.</summary>
        void SetNormalized(Vector2 value)
        {
            if (m_Normalized == value)
                return;
            m_Normalized = value;
            var view = ViewRect;
            if (content != null && view != null)
            {
                Vector2 hidden = content.rect.size - view.rect.size;
                Vector2 pos = content.anchoredPosition;
                if (horizontal && hidden.x > 0)
                    pos.x = -value.x * hidden.x;
                if (vertical && hidden.y > 0)
                    pos.y = (1f - value.y) * hidden.y;
                content.anchoredPosition = pos;
            }
            if (horizontalScrollbar != null)
                horizontalScrollbar.SetValueWithoutNotify(value.x);
            if (verticalScrollbar != null)
                verticalScrollbar.SetValueWithoutNotify(value.y);
            // Raised at once here; Unity raises it in LateUpdate once the content has moved.
            onValueChanged.Invoke(value);
        }

        /// <summary>
        /// Any button resets velocity here; Unity does so only for the left button.
        /// </summary>
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { velocity = Vector2.zero; }

        /// <summary>The content follows the pointer.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            // Here any button drags, the screen delta is used as is and the position is clamped to
            // the ends. Unity drags with the left button only, converts the delta to local space
            // and, with the default elastic movement, lets the content go past its ends.
            if (content == null || ViewRect == null)
                return;
            Vector2 hidden = content.rect.size - ViewRect.rect.size;
            Vector2 n = m_Normalized;
            if (horizontal && hidden.x > 0)
                n.x = Mathf.Clamp01(n.x - eventData.delta.x / hidden.x);
            if (vertical && hidden.y > 0)
                n.y = Mathf.Clamp01(n.y - eventData.delta.y / hidden.y);
            SetNormalized(n);
        }
    }

    public class InputField : Selectable, ITextEntry
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = "";
        public Text textComponent;
        public int characterLimit;
        public bool readOnly;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (characterLimit > 0 && value.Length > characterLimit)
                    value = value.Substring(0, characterLimit);
                if (m_Text == value)
                    return;
                m_Text = value;
                if (textComponent != null)
                    textComponent.text = value;
                onValueChanged.Invoke(value);
            }
        }

        void ITextEntry.Enter(string value)
        {
            if (readOnly || !IsInteractable())
                return;
            text = value;
            onEndEdit.Invoke(m_Text);
        }
    }

    public class GraphicRaycaster : BaseRaycaster
    {
        public override Camera eventCamera
        {
            // For a screen-space-camera canvas with no camera set, this gives Camera.main through
            // EventCamera; Unity's raycaster returns null in that case.
            get { var c = GetComponent<Canvas>(); return c != null ? c.EventCamera : null; }
        }
    }

    public class CanvasScaler : UIBehaviour
    {
    }

    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing;
        public Constraint constraint;
        public int constraintCount = 2;
    }

    public class ContentSizeFitter : UIBehaviour
    {
    }

    public class Mask : UIBehaviour
    {
    }
}
