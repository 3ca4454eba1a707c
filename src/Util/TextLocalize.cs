using UnityEngine;
using UnityEngine.UI;

namespace Util
{
    /// <summary>
    /// Shows the localized message of Key in the Text on the same object, and shows it again when
    /// the text language changes.
    /// </summary>
    public class TextLocalize : MonoBehaviour, ILocalizeListener
    {
        public string Key;

        private void OnEnable()
        {
            LocalizeManager.Instance.AddListener(this);
            Refresh();
        }

        private void OnDisable()
        {
            if (LocalizeManager.Instance != null)
                LocalizeManager.Instance.RemoveListener(this);
        }

        /// <summary>
        /// Writes the message of Key into the Text; an empty key leaves the text as it is.
        /// </summary>
        public void Refresh()
        {
            if (string.IsNullOrEmpty(Key))
                return;

            Text text = GetComponent<Text>();
            if (text != null)
                text.text = LocalizeManager.Instance.GetMessage(Key);
        }

        public void OnLanguageChanged()
        {
            Refresh();
        }
    }
}
