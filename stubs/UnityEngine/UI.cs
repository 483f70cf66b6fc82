// Stand-in for Unity's UI (uGUI) components and UnityEvent: values held; Button clicks invoke onClick; a Slider fills its fill image.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in calls.ToArray()) a(arg0); }
    }
}

namespace UnityEngine
{
    // Canvases draw in sortingOrder: the host's taps reach the highest first.
    public class Canvas : Behaviour { public int sortingOrder; }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }
    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
        public float lineSpacing = 1f;
        public bool resizeTextForBestFit;
        public TextAnchor alignment;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class RawImage : MaskableGraphic { }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public bool IsInteractable() { return interactable; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// The click's eventData is ignored, so any pointer button fires onClick; Unity's Button
        /// reacts only to the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) onClick.Invoke(); }
    }

    // The fill image, a Filled one as Unity's Slider fills it, shows the value as its fillAmount.
    public class Slider : Selectable
    {
        public RectTransform fillRect;
        float val;
        public float value
        {
            get { return val; }
            // No onValueChanged event is raised here, unlike Unity's Slider, and the range is
            // fixed at 0 to 1 with no minValue or maxValue.
            set { val = Mathf.Clamp01(value); Image fill = fillRect != null ? fillRect.GetComponent<Image>() : null; if (fill != null) fill.fillAmount = val; }
        }
    }

    public class Scrollbar : Selectable
    {
        float val;
        public float value { get { return val; } set { val = Mathf.Clamp01(value); } }
    }

    // The content follows the horizontal scrollbar: value 0 shows its left end, 1 its right end.
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public Scrollbar horizontalScrollbar;
        void LateUpdate()
        {
            RectTransform view = transform as RectTransform;
            if (content == null || horizontalScrollbar == null || view == null) return;
            Rect v = view.rect, c = content.rect;
            Vector3 p = content.localPosition;
            content.localPosition = new Vector3(v.xMin - c.xMin - horizontalScrollbar.value * Math.Max(0, c.width - v.width), p.y, p.z);
        }
    }
}
