// Stand-in for TextMesh Pro (namespace TMPro): texts hold their values; ForceMeshUpdate lays the text out in a plain
// way (every character half the font size wide, lines of 1.2 times the font size, words wrapped at the rect's width,
// rich-text tags left out) so that textInfo answers with characters, positions and a line count. TMP_InputField holds
// its text and raises its events when it changes or when the host enters text (Host.EnterText).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264,
        Left = 513, Center = 514, Right = 516, Justified = 520,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028,
        BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052,
        MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100,
        CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196
    }

    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64 }

    public enum TextOverflowModes { Overflow, Ellipsis, Masking, Truncate, ScrollRect, Page, Linked }

    public class TMP_FontAsset : ScriptableObject
    {
        public Material material;
        public List<TMP_FontAsset> fallbackFontAssetTable = new List<TMP_FontAsset>();
        public bool HasCharacter(char c) { return true; }
    }

    public class TMP_SpriteAsset : ScriptableObject
    {
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public int lineNumber;
        public int pageNumber;
        public bool isVisible;
        public float pointSize;
        public float origin;
        public float xAdvance;
        public float ascender;
        public float baseLine;
        public float descender;
        public Vector3 bottomLeft;
        public Vector3 topLeft;
        public Vector3 topRight;
        public Vector3 bottomRight;
        public Color32 color;
    }

    public struct TMP_LineInfo
    {
        public int characterCount;
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public float width;
        public float lineHeight;
        public float ascender;
        public float descender;
    }

    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount;
        public int spriteCount;
        public int spaceCount;
        public int wordCount;
        public int lineCount;
        public int pageCount = 1;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_LineInfo[] lineInfo = new TMP_LineInfo[0];

        public TMP_TextInfo() { }
        public TMP_TextInfo(TMP_Text textComponent) { this.textComponent = textComponent; }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;
        public TMP_FontAsset font;
        public Material fontSharedMaterial;
        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
        public FontStyles fontStyle;
        public bool enableAutoSizing;
        public float fontSizeMin = 18f;
        public float fontSizeMax = 72f;
        public bool enableWordWrapping = true;
        public TextOverflowModes overflowMode;
        public bool richText = true;
        public bool isRightToLeftText;
        public float characterSpacing;
        public float wordSpacing;
        public float lineSpacing;
        public float paragraphSpacing;
        public Vector4 margin;
        public int maxVisibleCharacters = 99999;
        public int maxVisibleLines = 99999;
        public int pageToDisplay = 1;
        public bool autoSizeTextContainer;
        public bool raycastTargetText;
        public TMP_SpriteAsset spriteAsset;
        [NonSerialized] TMP_TextInfo m_TextInfo;
        Material m_FontMaterial;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }

        public virtual Material fontMaterial
        {
            get { return m_FontMaterial ?? (m_FontMaterial = fontSharedMaterial != null ? new Material(fontSharedMaterial) : null); }
            set { m_FontMaterial = value; }
        }

        public Color32 faceColor { get { return color; } set { color = value; } }
        public float alpha { get { return color.a; } set { var c = color; c.a = value; color = c; } }

        public TMP_TextInfo textInfo
        {
            get
            {
                if (m_TextInfo == null)
                    ForceMeshUpdate();
                return m_TextInfo;
            }
        }

        public void SetText(string sourceText) { text = sourceText; }
        public void SetText(string sourceText, bool syncTextInputBox) { text = sourceText; }
        public void SetText(string sourceText, float arg0) { text = Format(sourceText, arg0); }
        public void SetText(string sourceText, float arg0, float arg1) { text = Format(sourceText, arg0, arg1); }
        public void SetText(string sourceText, float arg0, float arg1, float arg2) { text = Format(sourceText, arg0, arg1, arg2); }
        public void SetText(StringBuilder sourceText) { text = sourceText.ToString(); }

        /// <summary>Replaces {0}, {1:2} … with the arguments (the number after the colon is the decimals).</summary>
        static string Format(string source, params float[] args)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < source.Length; i++)
            {
                int close = source[i] == '{' ? source.IndexOf('}', i) : -1;
                int n;
                if (close > i + 1 && int.TryParse(source.Substring(i + 1, 1), out n) && n < args.Length)
                {
                    string spec = source.Substring(i + 1, close - i - 1);
                    int colon = spec.IndexOf(':');
                    int decimals = 0;
                    if (colon >= 0)
                        int.TryParse(spec.Substring(colon + 1), out decimals);
                    sb.Append(args[n].ToString("F" + decimals, System.Globalization.CultureInfo.InvariantCulture));
                    i = close;
                }
                else
                {
                    sb.Append(source[i]);
                }
            }
            return sb.ToString();
        }

        /// <summary>The text without its rich-text tags.</summary>
        public string GetParsedText() { return richText ? StripTags(m_text) : m_text; }

        static string StripTags(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                int close = s[i] == '<' ? s.IndexOf('>', i) : -1;
                if (close > i)
                    i = close;
                else
                    sb.Append(s[i]);
            }
            return sb.ToString();
        }

        float Advance { get { return m_fontSize * 0.5f + characterSpacing * 0.01f * m_fontSize; } }
        float LineHeight { get { return m_fontSize * (1.2f + lineSpacing * 0.01f); } }

        Rect Area
        {
            get
            {
                var rt = transform as RectTransform;
                return rt != null ? rt.rect : new Rect(0f, 0f, 0f, 0f);
            }
        }

        /// <summary>Lays the text out now: characters left to right, a new line at '\n' or, with word wrapping, before
        /// a word that would pass the rect's right edge.</summary>
        public void ForceMeshUpdate() { ForceMeshUpdate(false, false); }

        public void ForceMeshUpdate(bool ignoreActiveState, bool forceTextReparsing = false)
        {
            string s = GetParsedText();
            Rect area = Area;
            float width = area.width - margin.x - margin.z;
            float left = area.xMin + margin.x;
            float top = area.yMax - margin.y;
            float adv = Advance, lh = LineHeight;
            var chars = new TMP_CharacterInfo[s.Length];
            var lines = new List<TMP_LineInfo>();
            int line = 0, lineStart = 0, words = 0, spaces = 0;
            float x = 0f;
            bool inWord = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\n')
                {
                    chars[i] = Char(c, i, line, left + x, top - line * lh, 0f);
                    lines.Add(Line(lineStart, i, x, lh));
                    line++;
                    lineStart = i + 1;
                    x = 0f;
                    inWord = false;
                    continue;
                }
                if (char.IsWhiteSpace(c))
                {
                    spaces++;
                    inWord = false;
                }
                else if (!inWord)
                {
                    inWord = true;
                    words++;
                    int end = i;
                    while (end < s.Length && !char.IsWhiteSpace(s[end]))
                        end++;
                    float wordWidth = (end - i) * adv;
                    if (enableWordWrapping && width > 0f && x > 0f && x + wordWidth > width)
                    {
                        lines.Add(Line(lineStart, i - 1, x, lh));
                        line++;
                        lineStart = i;
                        x = 0f;
                    }
                }
                chars[i] = Char(c, i, line, left + x, top - line * lh, adv);
                x += adv;
            }
            lines.Add(Line(lineStart, s.Length - 1, x, lh));
            m_TextInfo = new TMP_TextInfo(this)
            {
                characterCount = s.Length,
                characterInfo = chars,
                lineInfo = lines.ToArray(),
                lineCount = s.Length == 0 ? 0 : lines.Count,
                wordCount = words,
                spaceCount = spaces
            };
        }

        TMP_CharacterInfo Char(char c, int index, int line, float x, float top, float adv)
        {
            float bottom = top - m_fontSize;
            return new TMP_CharacterInfo
            {
                character = c, index = index, lineNumber = line, isVisible = !char.IsWhiteSpace(c), pointSize = m_fontSize,
                origin = x, xAdvance = x + adv, ascender = top, baseLine = bottom, descender = bottom,
                bottomLeft = new Vector3(x, bottom), topLeft = new Vector3(x, top),
                topRight = new Vector3(x + adv, top), bottomRight = new Vector3(x + adv, bottom), color = color
            };
        }

        static TMP_LineInfo Line(int first, int last, float width, float height)
        {
            return new TMP_LineInfo { firstCharacterIndex = first, lastCharacterIndex = last, characterCount = last - first + 1, width = width, lineHeight = height };
        }

        public virtual float preferredWidth
        {
            get
            {
                float w = 0f;
                foreach (var l in GetParsedText().Split('\n'))
                    w = Mathf.Max(w, l.Length * Advance);
                return w + margin.x + margin.z;
            }
        }

        public virtual float preferredHeight
        {
            get { ForceMeshUpdate(); return m_TextInfo.lineCount * LineHeight + margin.y + margin.w; }
        }

        public Vector2 GetPreferredValues() { return new Vector2(preferredWidth, preferredHeight); }

        public Vector2 GetPreferredValues(string value)
        {
            string keep = m_text;
            m_text = value ?? "";
            var v = GetPreferredValues();
            m_text = keep;
            return v;
        }

        public bool isTextOverflowing
        {
            get { ForceMeshUpdate(); return Area.height > 0f && m_TextInfo.lineCount * LineHeight > Area.height; }
        }

        public RectTransform rectTransformText { get { return transform as RectTransform; } }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>The text drawn in the world; its renderer keeps the sorting order.</summary>
    public class TextMeshPro : TMP_Text
    {
        public int sortingOrder;
        public int sortingLayerID;
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
    }

    public class TMP_InputField : Selectable, ITextEntry, ISubmitHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = "";
        public TMP_Text textComponent;
        public Graphic placeholder;
        public int characterLimit;
        public ContentType contentType;
        public LineType lineType;
        public bool readOnly;
        public bool richText = true;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public SubmitEvent onSubmit = new SubmitEvent();
        public SelectionEvent onSelect = new SelectionEvent();
        public SelectionEvent onDeselect = new SelectionEvent();
        public bool isFocused { get; private set; }

        public string text
        {
            get { return m_Text; }
            set { Set(value, true); }
        }

        public void SetTextWithoutNotify(string input) { Set(input, false); }

        void Set(string value, bool sendCallback)
        {
            value = value ?? "";
            if (characterLimit > 0 && value.Length > characterLimit)
                value = value.Substring(0, characterLimit);
            if (m_Text == value)
                return;
            m_Text = value;
            if (textComponent != null)
                textComponent.text = value;
            if (sendCallback)
                onValueChanged.Invoke(value);
        }

        public void ActivateInputField()
        {
            if (isFocused)
                return;
            isFocused = true;
            onSelect.Invoke(m_Text);
        }

        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!isFocused)
                return;
            isFocused = false;
            onEndEdit.Invoke(m_Text);
            onDeselect.Invoke(m_Text);
        }

        /// <summary>The host typed <paramref name="value"/> and confirmed it.</summary>
        void ITextEntry.Enter(string value)
        {
            if (readOnly || !IsInteractable())
                return;
            ActivateInputField();
            text = value;
            onSubmit.Invoke(m_Text);
            DeactivateInputField();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            onSubmit.Invoke(m_Text);
            DeactivateInputField();
        }
    }
}
