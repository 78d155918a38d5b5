// Stand-in for the engine's UI components (UnityEngine.UI): graphics keep their values and draw nothing;
// Button and Slider raise their events; a grid layout places its children in its cells, other layout
// components keep their settings and move nothing.
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        static Material defaultUIMaterial;
        Material materialValue;

        public static Material defaultGraphicMaterial => defaultUIMaterial ??= new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
        public virtual Material defaultMaterial => defaultGraphicMaterial;
        public virtual Color color { get; set; } = Color.white;
        public virtual Material material { get => materialValue ?? defaultMaterial; set => materialValue = value; }
        public virtual bool raycastTarget { get; set; } = true;
        public int depth => -1;
        public RectTransform rectTransform => transform as RectTransform;

        public virtual void SetNativeSize() { }
        public virtual bool Raycast(Vector2 sp, Camera eventCamera) => isActiveAndEnabled && raycastTarget;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        float fill = 1;
        Sprite overrideValue;
        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get => overrideValue ?? sprite; set => overrideValue = value; }
        public Type type { get; set; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
        /// <summary>Sizes the rect to the sprite's pixel size.</summary>
        public override void SetNativeSize()
        {
            var s = overrideSprite;
            if (s != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
        /// <summary>Sizes the rect to the texture's size times the uv rect.</summary>
        public override void SetNativeSize()
        {
            if (texture != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(texture.width * uvRect.width, texture.height * uvRect.height);
        }
    }

    public class Text : MaskableGraphic
    {
        string textValue = "";
        public virtual string text { get => textValue; set => textValue = value ?? ""; }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        public Animator animator => GetComponent<Animator>();
        /// <summary>Interactable, and no CanvasGroup above it turns interaction off.</summary>
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var g = t.gameObject.GetComponents<CanvasGroup>().FirstOrDefault(x => x.enabled);
                if (g != null && !g.interactable) return false;
                if (g != null && g.ignoreParentGroups) break;
            }
            return true;
        }
        public override bool IsActive() => base.IsActive();
        public virtual void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        Owned<ButtonClickedEvent> click;

        /// <summary>The click event (a clone made by Instantiate starts with no listeners, as runtime listeners are not copied).</summary>
        public ButtonClickedEvent onClick { get => click.Get(this, () => new ButtonClickedEvent()); set => click.Set(this, value); }
        void Press() { if (IsActive() && IsInteractable()) onClick.Invoke(); }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData == null || eventData.button == PointerEventData.InputButton.Left) Press(); }
    }

    public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        Owned<SliderEvent> changed;
        float valueField, min, max = 1;
        bool whole;

        public SliderEvent onValueChanged { get => changed.Get(this, () => new SliderEvent()); set => changed.Set(this, value); }
        public Direction direction { get; set; }
        /// <summary>Clamped to the range (rounded if whole numbers); a change raises onValueChanged.</summary>
        public virtual float value { get => whole ? Mathf.Round(valueField) : valueField; set => Set(value, true); }
        void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, Math.Min(min, max), Math.Max(min, max));
            if (whole) v = Mathf.Round(v);
            if (valueField == v) return;
            valueField = v;
            if (notify) onValueChanged.Invoke(v);
        }
        /// <summary>A drag moves the value by the pointer's move along the slider over its length (100 units unless sized).</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            Vector2 size = transform is RectTransform rt ? rt.sizeDelta : new Vector2(100, 100);
            float move = direction == Direction.LeftToRight || direction == Direction.RightToLeft ? eventData.delta.x / size.x : eventData.delta.y / size.y;
            if (direction == Direction.RightToLeft || direction == Direction.TopToBottom) move = -move;
            value += move * (max - min);
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }

        /// <summary>After each frame's updates, as the engine's layout pass: the active children fill rows of
        /// cells from the upper-left corner, as many to a row as the width holds (at least one).</summary>
        void LateUpdate()
        {
            var rect = ((RectTransform)transform).rect;
            int columns = Math.Max(1, (int)((rect.width + spacing.x) / (cellSize.x + spacing.x)));
            int index = 0;
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                if (!child.gameObject.activeSelf) continue;
                child.localPosition = new Vector3(rect.x + cellSize.x / 2 + index % columns * (cellSize.x + spacing.x),
                    rect.y + rect.height - cellSize.y / 2 - index / columns * (cellSize.y + spacing.y), child.localPosition.z);
                index++;
            }
        }
    }

    /// <summary>Keeps its canvas rect at the screen's size, as a screen-space canvas at scale 1.</summary>
    public class CanvasScaler : UIBehaviour
    {
        protected override void Awake()
        {
            ((RectTransform)transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        }
    }

    public class Shadow : UIBehaviour
    {
    }
}
