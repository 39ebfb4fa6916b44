// Stands in for Unity's UnityEngine.UI.InputField: keeps the entered text and shows it in its Text
// (the placeholder shows while the text is empty). There is no keyboard; text is set directly.
using System;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [SerializeField] private Text m_TextComponent;

        [SerializeField] private Graphic m_Placeholder;

        [SerializeField] private string m_Text = String.Empty;

        public string text
        {
            get { return m_Text; }
            set
            {
                m_Text = value ?? String.Empty;
                if (m_TextComponent != null)
                {
                    m_TextComponent.text = m_Text;
                }
                if (m_Placeholder != null)
                {
                    m_Placeholder.enabled = m_Text.Length == 0;
                }
            }
        }
    }
}
