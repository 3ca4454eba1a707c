/// <summary>
/// Crystal product an activity is tied to (Activity table).
/// </summary>
public enum ETTCrystalType
{
    None = 0,
}
