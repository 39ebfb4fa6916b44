// Stands in for Unity's UnityEngine.UI.Text: keeps the string, font and size. There is no text
// layout, so preferredHeight is an estimate from the text length, the font size and the rect
// width (rich-text tags are not counted).
using System;
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        // Average glyph advance and line height as fractions of the font size.
        private const float CharWidth = 0.5f;
        private const float LineHeight = 1.15f;

        [SerializeField] private Font m_Font;

        [SerializeField] private int m_FontSize = 14;

        [SerializeField] private string m_Text = String.Empty;

        public Font font
        {
            get { return m_Font; }
            set { m_Font = value; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? String.Empty; }
        }

        public virtual float preferredHeight
        {
            get
            {
                if (string.IsNullOrEmpty(m_Text))
                {
                    return 0;
                }
                float rectWidth = rectTransform != null ? rectTransform.rect.width : 0;
                int lines = 0;
                foreach (string line in Lines())
                {
                    float width = line.Length * m_FontSize * CharWidth;
                    lines += rectWidth > 0 ? Math.Max(1, (int)Math.Ceiling(width / rectWidth)) : 1;
                }
                return lines * m_FontSize * LineHeight;
            }
        }

        private string[] Lines()
        {
            return Regex.Replace(m_Text ?? String.Empty, "<[^>]*>", String.Empty).Split('\n');
        }
    }
}
