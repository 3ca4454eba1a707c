/*
 * Lists the languages known to LocalizeManager as LanguageItem entries and switches the current
 * language on click. Refresh builds one item per language and disables the entry for the current
 * language. A click sets the new language and moves the disabled state to that entry. Closing
 * plays a sound, closes the panel and runs CloseCallback once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UGui;

public class LanguagePanel : BaseUiPanel
{
    public const string Name = "UGuiPrefabs/LanguagePanel";

	public LanguageItem IconPrefab;

	public ScrollRect ScrollView;

	public GridLayoutGroup Container;

    public System.Action CloseCallback;

	public List<LanguageItem> Icons { get; protected set; }

	public void Refresh()
	{
		var tmpList = LocalizeManager.Instance.Languages;
		var tmpCurLang = LocalizeManager.Instance.CurrentLanguage;
		Icons = Container.gameObject.GetComponentsInChildren(IconPrefab, tmpList.Count);
		for (int i = 0; i < Icons.Count; i++)
		{
			var tmpIcon = Icons[i];
			var tmpData = tmpList[i];
			tmpIcon.Refresh(tmpData);
			// SetEnable(false) makes the current language's button non-interactive and turns on
			// its focus marker.
			tmpIcon.SetEnable(tmpData != tmpCurLang);
		}
	}



	public void OnButtonLanguageClicked(LanguageItem inIcon)
	{
		UIAudioHelper.Play(eAudioType.Enter);

	    LocalizeManager.Instance.SetLanguage(inIcon.Language);

		foreach (var item in Icons)
		{
			item.SetEnable(item.Language != inIcon.Language);
		}
	}

	public void OnButtonCloseClicked()
	{
	    UIAudioHelper.Play(eAudioType.Enter);
	    ClosePanel();

	    if (CloseCallback != null)
	    {
	        CloseCallback();
	    }
	    // It is cleared after the call, so a later close does not run the same callback again.
	    CloseCallback = null;
    }
}
