/*
 * Shows one entry from a string list on a UI Text, chosen by an index and optionally looked up
 * through LocalizeManager. On Awake it can take its list from a foreign EnumTextSetting, then
 * registers as a language listener, and it unregisters on destroy. SetText stores the index and
 * Refresh writes the text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnumText : MonoBehaviour, ILocalizeListener
{
    private Text _text;
    public int Index { get; protected set; }
    [Tooltip("是否使用Localize表")]
    public bool Localization;
    [Tooltip("是否如果使用外部設定")]
    public bool UseForeignSetting;
    public EnumTextSetting ForeignSetting;
    public List<string> Texts;

    private void Awake()
    {
        Init();
        LocalizeManager.Instance.AddListener(this);
    }
    protected void Init()
    {
        if (!UseForeignSetting)
            return;

        if (ForeignSetting == null)
            return;

        // The setting is instantiated, Texts takes the clone's list, and the clone's GameObject is
        // then destroyed.
        var tClone = (EnumTextSetting)Instantiate(ForeignSetting);
        Texts = tClone.Texts;
        GameObject.Destroy(tClone.gameObject);
    }
    private void OnDestroy()
    {
        LocalizeManager.Instance.RemoveListener(this);
    }

    public Text MyText
    {
        get
        {
            if (_text != null)
                return _text;

            _text = GetComponent<Text>() ?? gameObject.AddComponent<Text>();

            return _text;
        }
    }

    public void SetText(int inIndex)
    {
        Index = inIndex;
        Refresh();
    }

    public void Refresh()
    {
        if (Texts == null
            || Texts.Count == 0)
            return;

        // Example: with 3 texts, an index of 5 or -1 becomes 0, and Index keeps that corrected
        // value.
        if (Index >= Texts.Count
            || Index < 0)
            Index = 0;

        if (string.IsNullOrEmpty(Texts[Index]))
        {
            MyText.text = string.Empty;
            return;
        }

        MyText.text = Localization ?
            LocalizeManager.Instance.GetMessage(Texts[Index])
            : Texts[Index];
    }

    public void OnLanguageChanged()
    {
        // Non-localized text does not depend on the language, so it is not redrawn here.
        if (!Localization)
            return;

        Refresh();
    }
}
