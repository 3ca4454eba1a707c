/// <summary>
/// A character's feature; its name is the "Feature_&lt;n&gt;" message.
/// </summary>
public enum E_Feature
{
    None = 0,
}
