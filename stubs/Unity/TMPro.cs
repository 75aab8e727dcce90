// Stand-in for TextMesh Pro (namespace TMPro): TMP_Text, TextMeshProUGUI, TextMeshPro, TMP_InputField and
// the abstract TMP_InputValidator; text is held, not drawn; preferredHeight is a plain estimate.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private static readonly Regex tags = new Regex("<[^>]*>");
        private string value = "";

        public virtual string text
        {
            get { return value; }
            set { this.value = value ?? ""; }
        }

        public float fontSize { get; set; } = 36f;

        public void SetText(string sourceText) => text = sourceText;

        // Lines (wrapped at the rect's width) times 1.2 font sizes.
        public float preferredHeight
        {
            get
            {
                float width = rectTransform.rect.width;
                int lines = 0;
                foreach (string line in tags.Replace(value, "").Split('\n'))
                {
                    float w = line.Length * fontSize * 0.5f;
                    lines += width > 0f ? Math.Max(1, (int)Math.Ceiling(w / width)) : 1;
                }
                return lines * fontSize * 1.2f;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }

    // Setting text fires onValueChanged when it changes and shows it in textComponent.
    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SelectionEvent : UnityEvent<string>
        {
        }

        private string value = "";
        private bool focused;
        private int caret;
        private TMP_Text textComp;
        private RectTransform viewport;
        private Graphic placeholderGraphic;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public SelectionEvent onSelect { get; set; } = new SelectionEvent();
        public TMP_InputValidator inputValidator { get; set; }
        public int characterLimit { get; set; }
        public bool isFocused => focused;

        // On a stand-in object these parts are made on first use, as a prefab would have them.
        public TMP_Text textComponent
        {
            get { return textComp ??= StandInPart<TextMeshProUGUI>("Text"); }
            set { textComp = value; }
        }

        public RectTransform textViewport
        {
            get { return viewport ??= StandInPart<RectTransform>("Text Area"); }
            set { viewport = value; }
        }

        public Graphic placeholder
        {
            get { return placeholderGraphic ??= StandInPart<TextMeshProUGUI>("Placeholder"); }
            set { placeholderGraphic = value; }
        }

        private T StandInPart<T>(string partName) where T : Component
        {
            return gameObject != null && gameObject.autoAnswer ? gameObject.StandInChild<T>(partName) : null;
        }

        public string text
        {
            get { return value; }
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit)
                {
                    v = v.Substring(0, characterLimit);
                }
                if (v == this.value)
                {
                    return;
                }
                this.value = v;
                caret = Math.Min(caret, v.Length);
                if (textComponent != null)
                {
                    textComponent.text = v;
                }
                onValueChanged.Invoke(v);
            }
        }

        public int caretPosition
        {
            get { return caret; }
            set { caret = Mathf.Clamp(value, 0, this.value.Length); }
        }

        public void ActivateInputField() => focused = true;

        public override void Select()
        {
            base.Select();
            focused = true;
            onSelect.Invoke(value);
        }
    }
}
