/// <summary>
/// A data-table row the data editor can edit (copy, CSV and localization round trip).
/// </summary>
public interface IEditorData
{
    IEditorData Clone();
}
