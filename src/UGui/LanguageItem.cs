/*
 * Represents one language entry. Refresh stores the language and shows its display name. SetEnable
 * sets the button's interactivity and shows the focus marker exactly when the button is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
	public class LanguageItem : MonoBehaviour
	{
		public Text TextLanguage;

		public Button ButtonLanguage;

		public GameObject FocusObject;

		public ELanguage Language { get; protected set; }

		public bool Focus
		{
			// Reads false when FocusObject is not assigned, instead of asking UIHelper about a
			// missing object.
			get { return (FocusObject != null) && UIHelper.GetActive(FocusObject); }
			set { UIHelper.SetActive(FocusObject, value); }
		}

		public void Refresh(ELanguage inLanguage)
		{
			Language = inLanguage;
			UIHelper.SetText(TextLanguage, LocalizeManager.GetLanageName(Language));
		}

		public void SetEnable(bool inOnOff)
		{
            UIHelper.SetInteractable(ButtonLanguage, inOnOff);
		    Focus = !inOnOff;
		}
	}
}
