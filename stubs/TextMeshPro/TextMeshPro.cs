// Stand-in for TextMesh Pro (namespace TMPro): texts hold their values; ForceMeshUpdate lays the text out in a plain
// way (every character half the font size wide, lines of 1.2 times the font size, words wrapped at the rect's width,
// rich-text tags left out) so that textInfo answers with characters, positions and a line count. TMP_InputField holds
// its text and raises onValueChanged when it changes and onEndEdit when the host enters text (Host.EnterText).
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
        public Material material;
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public int lineNumber;
        public bool isVisible;
        public float pointSize;
        public float origin;
        public float xAdvance;
        public Vector3 bottomLeft;
        public Vector3 topLeft;
        public Vector3 topRight;
        public Vector3 bottomRight;
    }

    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount;
        public int lineCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];

        public TMP_TextInfo() { }
        public TMP_TextInfo(TMP_Text textComponent) { this.textComponent = textComponent; }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;
        public TMP_FontAsset font;
        public bool enableWordWrapping = true;
        public bool richText = true;
        public Vector4 margin;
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

        /// <summary>This text's own copy of its font's material, made on first use.</summary>
        public virtual Material fontMaterial
        {
            get { return m_FontMaterial ?? (m_FontMaterial = font != null && font.material != null ? new Material(font.material) : null); }
            set { m_FontMaterial = value; }
        }

        /// <summary>
        /// Laid out only on the first read here; later changes to text, size or rect leave it as it
        /// was until ForceMeshUpdate is called, whereas TextMesh Pro refreshes it each time the
        /// text mesh is rebuilt.
        /// </summary>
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

        string ParsedText() { return richText ? StripTags(m_text) : m_text; }

        static string StripTags(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                // Any span from '<' to the next '>' is dropped here, whether or not TextMesh Pro
                // knows the tag; TextMesh Pro shows unknown tags as plain text. A '<' with no
                // later '>' is kept.
                int close = s[i] == '<' ? s.IndexOf('>', i) : -1;
                if (close > i)
                    i = close;
                else
                    sb.Append(s[i]);
            }
            return sb.ToString();
        }

        /// <summary>Lays the text out now: characters left to right from the rect's top left, a new line at '\n' or,
        /// with word wrapping, before a word that would pass the rect's right edge.</summary>
        public void ForceMeshUpdate()
        {
            string s = ParsedText();
            var rt = transform as RectTransform;
            Rect area = rt != null ? rt.rect : new Rect(0f, 0f, 0f, 0f);
            float width = area.width - margin.x - margin.z;
            float left = area.xMin + margin.x;
            float top = area.yMax - margin.y;
            float adv = m_fontSize * 0.5f, lh = m_fontSize * 1.2f;
            var chars = new TMP_CharacterInfo[s.Length];
            int line = 0;
            float x = 0f;
            bool inWord = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\n')
                {
                    chars[i] = Char(c, i, line, left + x, top - line * lh, 0f);
                    line++;
                    x = 0f;
                    inWord = false;
                    continue;
                }
                if (char.IsWhiteSpace(c))
                {
                    inWord = false;
                }
                else if (!inWord)
                {
                    inWord = true;
                    int end = i;
                    while (end < s.Length && !char.IsWhiteSpace(s[end]))
                        end++;
                    if (enableWordWrapping && width > 0f && x > 0f && x + (end - i) * adv > width)
                    {
                        line++;
                        x = 0f;
                    }
                }
                chars[i] = Char(c, i, line, left + x, top - line * lh, adv);
                x += adv;
            }
            m_TextInfo = new TMP_TextInfo(this)
            {
                characterCount = s.Length,
                characterInfo = chars,
                lineCount = s.Length == 0 ? 0 : line + 1
            };
        }

        TMP_CharacterInfo Char(char c, int index, int line, float x, float top, float adv)
        {
            float bottom = top - m_fontSize;
            return new TMP_CharacterInfo
            {
                character = c, index = index, lineNumber = line, isVisible = !char.IsWhiteSpace(c), pointSize = m_fontSize,
                origin = x, xAdvance = x + adv,
                bottomLeft = new Vector3(x, bottom), topLeft = new Vector3(x, top),
                topRight = new Vector3(x + adv, top), bottomRight = new Vector3(x + adv, bottom)
            };
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>The text drawn in the world.</summary>
    public class TextMeshPro : TMP_Text
    {
        /// <summary>
        /// Only stored here; in TextMesh Pro it sets the sorting order of the text's renderer.
        /// </summary>
        public int sortingOrder;
    }

    public class TMP_InputField : Selectable, ITextEntry
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = "";
        public TMP_Text textComponent;
        public Graphic placeholder;
        public int characterLimit;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public bool isFocused { get; private set; }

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

        /// <summary>
        /// Focus is set at once here and nothing else happens; TextMesh Pro's input field takes
        /// focus on its next update and opens the on-screen keyboard where there is one.
        /// </summary>
        public void ActivateInputField() { isFocused = true; }

        /// <summary>The host typed <paramref name="value"/> and confirmed it.</summary>
        void ITextEntry.Enter(string value)
        {
            if (!IsInteractable())
                return;
            ActivateInputField();
            text = value;
            isFocused = false;
            onEndEdit.Invoke(m_Text);
        }
    }
}
