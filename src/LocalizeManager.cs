using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The text language and the lookup of localized messages by key. It is a framework of
/// Util.FrameworkManager, so it lives on the manager's object across scenes. Components that show
/// localized text register as ILocalizeListener and are told when the language changes.
/// </summary>
public class LocalizeManager : Util.Framework
{
    /// <summary>PlayerPrefs key of the chosen text language.</summary>
    public const string LanguagePrefKey = "Language";

    private static LocalizeManager _instance;

    public static LocalizeManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = Util.FrameworkManager.GetFramework<LocalizeManager>();
            return _instance;
        }
    }

    /// <summary>
    /// The languages the player may choose from, in the order the language panel lists them.
    /// </summary>
    public List<ELanguage> Languages = new List<ELanguage> { ELanguage.Zhtw };

    public ELanguage CurrentLanguage = ELanguage.Zhtw;

    /// <summary>The message table by key (ItsKey).</summary>
    private Dictionary<string, baseLocalMessage> _messages = new Dictionary<string, baseLocalMessage>();

    private readonly List<ILocalizeListener> _listeners = new List<ILocalizeListener>();

    private void Awake()
    {
        _instance = this;
        // The sign-in screens show messages before ManagerData reads the tables: the Message
        // table is read here at the start, unless a reload of the game has it read already.
        if (ManagerData.dMessageList == null || ManagerData.dMessageList.Count == 0)
            ManagerData.dMessageList = new LocalizeDataReader(Resources.Load<TextAsset>(E_Datas.Message.ToString())).Datas;
        _messages = ManagerData.dMessageList;
    }

    /// <summary>The name of the current language, written in that language.</summary>
    public string CurrentLanageName
    {
        get { return GetLanageName(CurrentLanguage); }
    }

    /// <summary>
    /// Called by ManagerData once it has read the Message table: the messages are looked up there
    /// from now on, and every listener redraws its text.
    /// </summary>
    public void OnReadLocalMessage()
    {
        _messages = ManagerData.dMessageList ?? new Dictionary<string, baseLocalMessage>();
        NotifyListeners();
    }

    /// <summary>
    /// The name of a language written in that language, as the language list shows it whatever
    /// the current language is.
    /// </summary>
    public static string GetLanageName(ELanguage inLanguage)
    {
        switch (inLanguage)
        {
            case ELanguage.Zhtw:
                return "繁體中文";
            case ELanguage.Ja:
                return "日本語";
            default:
                return inLanguage.ToString();
        }
    }

    /// <summary>
    /// The text of the key in the current language. An unknown key logs a warning and gives an
    /// empty string, as ManagerData.GetMessage did.
    /// </summary>
    public string GetMessage(string inKey)
    {
        baseLocalMessage message;
        if (string.IsNullOrEmpty(inKey) || !_messages.TryGetValue(inKey, out message) || message == null)
        {
            Debug.LogWarning("Get local message failed by given key: " + inKey);
            return string.Empty;
        }
        return message.GetMessage();
    }

    /// <summary>
    /// Switches the text language, keeps the choice in PlayerPrefs and tells every listener.
    /// </summary>
    public void SetLanguage(ELanguage inLanguage)
    {
        CurrentLanguage = inLanguage;
        PlayerPrefs.SetInt(LanguagePrefKey, (int)inLanguage);
        PlayerPrefs.Save();
        NotifyListeners();
    }

    /// <summary>
    /// Takes the languages that the login config offers ("language", ELanguage values) and picks
    /// the current one: the player's saved choice when it is offered, else the first offered.
    /// </summary>
    public void ReadLanguageSetting(List<int> inLanguages)
    {
        List<ELanguage> languages = new List<ELanguage>();
        foreach (int language in inLanguages)
        {
            if (System.Enum.IsDefined(typeof(ELanguage), language) && !languages.Contains((ELanguage)language))
                languages.Add((ELanguage)language);
        }
        if (languages.Count > 0)
            Languages = languages;
        ReadLanguageSettingLocal();
    }

    /// <summary>
    /// Without a login config: the player's saved choice when it is one of Languages, else the
    /// first of Languages.
    /// </summary>
    public void ReadLanguageSettingLocal()
    {
        ELanguage saved = (ELanguage)PlayerPrefs.GetInt(LanguagePrefKey, (int)Languages[0]);
        CurrentLanguage = Languages.Contains(saved) ? saved : Languages[0];
        NotifyListeners();
    }

    private void NotifyListeners()
    {
        // A copy, so a listener may add or remove listeners while it is told.
        foreach (ILocalizeListener listener in _listeners.ToArray())
        {
            if (listener != null)
                listener.OnLanguageChanged();
        }
    }

    public void AddListener(ILocalizeListener inListener)
    {
        if (inListener != null && !_listeners.Contains(inListener))
            _listeners.Add(inListener);
    }

    public void RemoveListener(ILocalizeListener inListener)
    {
        _listeners.Remove(inListener);
    }
}
