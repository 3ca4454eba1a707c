// Stand-in for UnityEngine.UI: the components hold their values and invoke their events; nothing is drawn and no layout is computed.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public virtual Material material { get; set; }

        /// <summary>Sizes the graphic to its content; blank sprites and text have no size of their own, so this changes nothing here.</summary>
        public virtual void SetNativeSize() { }
    }

    public class Image : Graphic
    {
        float _fillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp01(value); }
        }
    }

    public class Text : Graphic
    {
        string _text = "";

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }

        public int fontSize { get; set; } = 14;
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        public SpriteState spriteState { get; set; }

        public Image image
        {
            get { return targetGraphic as Image; }
            set { targetGraphic = value; }
        }

        public virtual bool IsInteractable() { return interactable; }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text { get; set; }

            public OptionData() { }

            public OptionData(string text) { this.text = text; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        int _value;
        public Text captionText { get; set; }
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        // As in Unity: setting the same value, or any value with no options, does nothing; otherwise the caption is
        // refreshed and onValueChanged runs.
        public int value
        {
            get { return _value; }
            set
            {
                if (value == _value || options.Count == 0) return;
                _value = Mathf.Clamp(value, 0, options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(_value);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            _value = 0;
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = options.Count > 0 ? options[Mathf.Clamp(_value, 0, options.Count - 1)].text : "";
        }

        // Unity's Show/Hide (opening the list on a click) call these; no click reaches a dropdown here.
        protected virtual GameObject CreateDropdownList(GameObject template) { return Instantiate(template); }

        protected virtual void DestroyDropdownList(GameObject dropdownList) { Destroy(dropdownList); }
    }

    public class InputField : Selectable
    {
        string _text = "";

        public string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }

        /// <summary>Gives the field the keyboard focus; there is no keyboard here.</summary>
        public void ActivateInputField() { }
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
    }

    // Range 0..1, Unity's default (minValue and maxValue are not set by the game).
    public class Slider : Selectable
    {
        float _value;

        public float value
        {
            get { return _value; }
            set { _value = Mathf.Clamp01(value); }
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        float _value;
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();

        // As in Unity: a new value runs onValueChanged; the same value does nothing.
        public float value
        {
            get { return _value; }
            set
            {
                float clamped = Mathf.Clamp01(value);
                if (clamped == _value) return;
                _value = clamped;
                onValueChanged.Invoke(_value);
            }
        }
    }

    public class GraphicRaycaster : BaseRaycaster { }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public float horizontalNormalizedPosition { get; set; }
        public float verticalNormalizedPosition { get; set; } = 1f;
    }

    public class GridLayoutGroup : UIBehaviour
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        int _constraintCount = 2;

        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
        public Constraint constraint { get; set; }

        public int constraintCount
        {
            get { return _constraintCount; }
            set { _constraintCount = Math.Max(1, value); }
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }

    public class Shadow : UIBehaviour
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Outline : Shadow { }
}
