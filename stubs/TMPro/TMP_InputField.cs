// Stand-in for TextMesh Pro's TMP_InputField and TMP_Dropdown. The input field holds its text
// (setting it fires onValueChanged); once activated (by ActivateInputField, by being selected, or by a
// submit) it takes the frame's typed characters while the event system updates it as the selected
// object: Backspace deletes, Return submits (onSubmit, then onEndEdit), Escape restores the text it had
// and ends the edit (onEndEdit). The dropdown holds its value; a change fires onValueChanged.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, ISubmitHandler, IKeyboardFocus
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        string m_Text = "";
        [NonSerialized] bool m_Focused, m_ActivateNextUpdate;
        [NonSerialized] string m_OriginalText = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public int characterLimit { get; set; }

        public string text
        {
            get => m_Text;
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == m_Text) return;
                m_Text = v;
                onValueChanged.Invoke(v);
            }
        }

        /// <summary>Starts editing at the next frame's late update.</summary>
        public void ActivateInputField()
        {
            if (!isActiveAndEnabled || !IsInteractable()) return;
            m_ActivateNextUpdate = true;
        }

        void DeactivateInputField()
        {
            m_ActivateNextUpdate = false;
            if (!m_Focused) return;
            m_Focused = false;
            onEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        void ISubmitHandler.OnSubmit(BaseEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable() && !m_Focused) m_ActivateNextUpdate = true;
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }

        void LateUpdate()
        {
            if (!m_ActivateNextUpdate) return;
            m_ActivateNextUpdate = false;
            if (!m_Focused) { m_Focused = true; m_OriginalText = m_Text; }
        }

        bool IKeyboardFocus.UpdateSelected()
        {
            if (!m_Focused) return false;
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                text = m_OriginalText;
                DeactivateInputField();
                return true;
            }
            bool submit = Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter);
            foreach (char c in Input.inputString)
            {
                if (c == '\n' || c == '\r') { submit = true; break; }
                if (c == '\b') { if (m_Text.Length > 0) text = m_Text.Substring(0, m_Text.Length - 1); }
                else if (!char.IsControl(c) && (characterLimit <= 0 || m_Text.Length < characterLimit)) text = m_Text + c;
            }
            if (submit)
            {
                onSubmit.Invoke(m_Text);
                DeactivateInputField();
            }
            return true;
        }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        int m_Value;
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
