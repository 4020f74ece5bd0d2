// Stand-in for TextMeshPro (namespace TMPro): TMP_Text with TextMeshProUGUI and TextMeshPro, TMP_InputField, TMP_FontAsset,
// FontStyles and TextAlignmentOptions. The text and its look are kept; nothing is drawn.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64 }

    public enum TextAlignmentOptions
    {
        TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight, Justified
    }

    /// <summary>A font asset; its material is the font's default look.</summary>
    public class TMP_FontAsset : ScriptableObject
    {
        public Material material;
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";
        [SerializeField] TMP_FontAsset m_fontAsset;
        [SerializeField] Material m_fontMaterial;
        [SerializeField] float m_fontSize = 36f;
        [SerializeField] FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
        public TMP_FontAsset font { get { return m_fontAsset; } set { m_fontAsset = value; } }
        /// <summary>The material the text is drawn with: the one set, else the font's.</summary>
        public virtual Material fontMaterial
        {
            get { return m_fontMaterial != null ? m_fontMaterial : m_fontAsset != null ? m_fontAsset.material : null; }
            set { m_fontMaterial = value; }
        }
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
        public FontStyles fontStyle { get { return m_fontStyle; } set { m_fontStyle = value; } }
        public TextAlignmentOptions alignment { get { return m_textAlignment; } set { m_textAlignment = value; } }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : TextInput
    {
        [SerializeField, HideInInspector] TMP_Text m_TextComponent;

        public TMP_Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }

        protected override void Show(string text) { if (m_TextComponent != null) m_TextComponent.text = text; }
    }
}
