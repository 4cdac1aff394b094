// Stand-in for TextMeshPro's TMPro.TMP_InputField (called members only).
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// A text input: <see cref="text"/> is kept within <see cref="characterLimit"/> (0 = no limit),
    /// shown on <see cref="textComponent"/> when one is set, and changes are reported through
    /// <see cref="onValueChanged"/>. Whoever types (the host, a test) invokes onSubmit/onEndEdit.
    /// </summary>
    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private int m_CharacterLimit;

        public TMP_Text textComponent;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        public int characterLimit
        {
            get => m_CharacterLimit;
            set
            {
                m_CharacterLimit = value < 0 ? 0 : value;
                SetText(m_Text, true);
            }
        }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        private void SetText(string value, bool notify)
        {
            value ??= string.Empty;
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit)
            {
                value = value.Substring(0, m_CharacterLimit);
            }
            if (value == m_Text)
            {
                return;
            }
            m_Text = value;
            if (textComponent != null)
            {
                textComponent.text = value;
            }
            if (notify)
            {
                onValueChanged.Invoke(value);
            }
        }
    }
}
