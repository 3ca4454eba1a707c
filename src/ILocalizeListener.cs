/// <summary>
/// Told by LocalizeManager when the text language changes, so it can redraw its localized text.
/// </summary>
public interface ILocalizeListener
{
    void OnLanguageChanged();
}
