// Stand-in for TextMeshPro's TMPro.TMP_InputField (called members only).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>A text input; whoever types (the host, a test) sets <see cref="text"/>.</summary>
    public class TMP_InputField : Selectable
    {
        [SerializeField] private string m_Text = string.Empty;

        /// <summary>The typed text; null is kept as empty.</summary>
        public string text
        {
            get => m_Text;
            set => m_Text = value ?? string.Empty;
        }
    }
}
