// Stand-in for TextMesh Pro (namespace TMPro): TMP_Text, TextMeshProUGUI, TextMeshPro, TMP_InputField and
// the abstract TMP_InputValidator; text is held, not drawn; preferredHeight is a plain estimate, and so is the
// layout of textInfo (each shown character a box of half a font size by 1.2, lines from the rect's top left),
// in which TMP_TextUtilities finds the link under a point.
using System;
using System.Collections.Generic;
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

        // The shown characters (tags left out) and the links, laid out anew from the text.
        public TMP_TextInfo textInfo
        {
            get
            {
                List<TMP_CharacterInfo> characters = new List<TMP_CharacterInfo>();
                List<TMP_LinkInfo> links = new List<TMP_LinkInfo>();
                Rect area = rectTransform.rect;
                float x = area.xMin, top = area.yMax, w = fontSize * 0.5f, h = fontSize * 1.2f;
                foreach (Match part in Regex.Matches(value, "<link=\"?([^\">]*)\"?>|</link>|<[^>]*>|\n|[^<\n]"))
                {
                    if (part.Groups[1].Success)
                    {
                        links.Add(new TMP_LinkInfo { id = part.Groups[1].Value, linkTextfirstCharacterIndex = characters.Count });
                    }
                    else if (part.Value == "</link>" && links.Count > 0)
                    {
                        TMP_LinkInfo link = links[links.Count - 1];
                        link.linkTextLength = characters.Count - link.linkTextfirstCharacterIndex;
                        link.linkText = string.Concat(characters.GetRange(link.linkTextfirstCharacterIndex, link.linkTextLength).ConvertAll(c => c.character));
                        links[links.Count - 1] = link;
                    }
                    else if (part.Value == "\n")
                    {
                        x = area.xMin;
                        top -= h;
                    }
                    else if (part.Value.Length == 1)
                    {
                        // Lines break only at a newline here. A long line runs past the rect's
                        // right edge, while TextMesh Pro wraps by default and this stub's
                        // preferredHeight counts wrapped lines.
                        characters.Add(new TMP_CharacterInfo { character = part.Value[0], bottomLeft = new Vector3(x, top - h), topRight = new Vector3(x + w, top) });
                        x += w;
                    }
                }
                return new TMP_TextInfo { characterInfo = characters.ToArray(), linkInfo = links.ToArray(), linkCount = links.Count };
            }
        }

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
                    // With a width of 180 and a font size of 36, a 25-character line is 450 wide,
                    // and Math.Ceiling(2.5) gives 3 lines, so the height is 3 × 43.2 = 129.6. An
                    // empty line still counts as 1, and so does each line when the width is zero.
                    lines += width > 0f ? Math.Max(1, (int)Math.Ceiling(w / width)) : 1;
                }
                return lines * fontSize * 1.2f;
            }
        }
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public Vector3 bottomLeft;
        public Vector3 topRight;
    }

    public struct TMP_LinkInfo
    {
        internal string id;
        internal string linkText;
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;

        public string GetLinkID() => id;
        public string GetLinkText() => linkText;
    }

    public class TMP_TextInfo
    {
        public TMP_CharacterInfo[] characterInfo;
        public TMP_LinkInfo[] linkInfo;
        public int linkCount;
    }

    public static class TMP_TextUtilities
    {
        // The index in textInfo.linkInfo of the link whose characters hold the screen point, or -1.
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(text.rectTransform, position, camera, out Vector2 p);
            TMP_TextInfo info = text.textInfo;
            int under = Array.FindIndex(info.characterInfo, c => p.x >= c.bottomLeft.x && p.x < c.topRight.x && p.y >= c.bottomLeft.y && p.y < c.topRight.y);
            return Array.FindIndex(info.linkInfo, l => under >= l.linkTextfirstCharacterIndex && under < l.linkTextfirstCharacterIndex + l.linkTextLength);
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

        /// <summary>
        /// Focus is set at once here, while TextMesh Pro's ActivateInputField only marks the field
        /// for focus on its next update. Nothing in this stub invokes onEndEdit or onSubmit.
        /// </summary>
        public void ActivateInputField() => focused = true;

        public override void Select()
        {
            base.Select();
            focused = true;
            onSelect.Invoke(value);
        }
    }
}
