// Stand-in for I2 Localization: the Localize component. It puts its term's text, in the current
// language, into the TMPro.TMP_Text or UnityEngine.UI.Text on its GameObject when it is enabled,
// and when the language changes or the terms are re-imported. With no term, the label's own text
// at the first localization is used as the term (as I2 does). A term missing from the data leaves
// the label's text unchanged.
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        /// <summary>The term (serialized, so a copied prefab keeps it).</summary>
        public string mTerm = string.Empty;

        [System.NonSerialized] private string termFromText;
        [System.NonSerialized] private string lastLanguage;

        private void OnEnable()
        {
            OnLocalize();
        }

        /// <summary>Sets the label's text; unless Force, only when active and the language changed since last time.</summary>
        public void OnLocalize(bool Force = false)
        {
            if (!Force && !(enabled && gameObject.activeInHierarchy))
                return;
            var language = LocalizationManager.CurrentLanguage;
            if (!Force && language == lastLanguage)
                return;
            lastLanguage = language;

            var tmpText = GetComponent<TMPro.TMP_Text>();
            var uiText = tmpText == null ? GetComponent<UnityEngine.UI.Text>() : null;
            var term = mTerm;
            if (string.IsNullOrEmpty(term))
            {
                if (termFromText == null)
                    termFromText = tmpText != null ? tmpText.text : uiText != null ? uiText.text : null;
                term = termFromText;
            }
            if (string.IsNullOrEmpty(term))
                return;

            var translation = LocalizationManager.GetTranslation(term);
            if (translation == null)
                return;
            if (tmpText != null)
                tmpText.text = translation;
            else if (uiText != null)
                uiText.text = translation;
        }
    }
}
