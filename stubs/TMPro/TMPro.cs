// Stand-in for Unity's TextMeshPro (TMPro): TMP_Text / TextMeshProUGUI hold their text and color (nothing is
// drawn); TMP_InputField holds its text, fires onValueChanged when it changes, SetTextWithoutNotify does not.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        [SerializeField] private string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { Set(value, true); }
        }

        public void SetTextWithoutNotify(string input)
        {
            Set(input, false);
        }

        private void Set(string input, bool notify)
        {
            input = input ?? "";
            if (m_Text == input)
            {
                return;
            }
            m_Text = input;
            if (notify)
            {
                onValueChanged.Invoke(input);
            }
        }
    }
}
