/// <summary>
/// Kind of a decoration row (baseDecoration.Type).
/// </summary>
public enum EDecoration
{
}
