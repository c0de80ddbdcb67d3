// Stand-in for TextMesh Pro (namespace TMPro): TMP_Text, TextMeshProUGUI, TMP_InputField. No
// meshes or glyphs: text, colour and sizes are plain values. preferredWidth is a plausible estimate
// (longest line of the text without rich-text tags x fontSize x 0.5), for code that lays out from
// it.
//
// TMP_InputField, as TMP: setting text fires onValueChanged when it changes and shows it in
// textComponent; ActivateInputField fires onSelect; DeactivateInputField fires onEndEdit then
// onDeselect.
// Host API (typing; TMP has none): inputField.SimulateType("text") - only when active and
// interactable: select, text = "text" (onValueChanged), onSubmit, onEndEdit, onDeselect; returns
// whether it typed.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected bool m_isRichText = true;

        public virtual string text { get { return m_text; } set { m_text = value ?? string.Empty; } }
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }

        public virtual float preferredWidth { get { return TextMetrics.Width(m_text, m_fontSize, m_isRichText); } }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private bool m_ReadOnly;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] private SelectionEvent m_OnSelect = new SelectionEvent();
        [SerializeField] private SelectionEvent m_OnDeselect = new SelectionEvent();
        [NonSerialized] private bool m_IsFocused;

        public OnChangeEvent onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new OnChangeEvent()); } set { m_OnValueChanged = value; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit ?? (m_OnEndEdit = new SubmitEvent()); } set { m_OnEndEdit = value; } }
        public SubmitEvent onSubmit { get { return m_OnSubmit ?? (m_OnSubmit = new SubmitEvent()); } set { m_OnSubmit = value; } }
        public SelectionEvent onSelect { get { return m_OnSelect ?? (m_OnSelect = new SelectionEvent()); } set { m_OnSelect = value; } }
        public SelectionEvent onDeselect { get { return m_OnDeselect ?? (m_OnDeselect = new SelectionEvent()); } set { m_OnDeselect = value; } }

        public string text
        {
            get { return m_Text; }
            set { SetText(value, true); }
        }

        public void ActivateInputField()
        {
            if (m_IsFocused || !IsActive()) return;
            m_IsFocused = true;
            onSelect.Invoke(m_Text);
        }

        public void DeactivateInputField()
        {
            if (!m_IsFocused) return;
            m_IsFocused = false;
            onEndEdit.Invoke(m_Text);
            onDeselect.Invoke(m_Text);
        }

        /// <summary>
        /// Host: a user selects the field, types value (replacing the text) and presses Enter.
        /// Only when active, interactable and not read-only; returns whether it typed.
        /// </summary>
        public bool SimulateType(string value)
        {
            if (!CanUse() || m_ReadOnly) return false;
            ActivateInputField();
            text = value;
            onSubmit.Invoke(m_Text);
            DeactivateInputField();
            return true;
        }

        protected virtual void SetText(string value, bool sendCallback)
        {
            value = value ?? string.Empty;
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
            if (m_Text == value) return;
            m_Text = value;
            UpdateLabel();
            if (sendCallback) onValueChanged.Invoke(m_Text);
        }

        private void UpdateLabel()
        {
            if (m_TextComponent != null) m_TextComponent.text = m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }
    }
}
