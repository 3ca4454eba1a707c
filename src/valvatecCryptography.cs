/// <summary>
/// The name the data readers use for buhoCryptography; the static methods are reached through it.
/// </summary>
public class valvatecCryptography : buhoCryptography
{
}
