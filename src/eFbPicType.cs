/// <summary>
/// Size of a Facebook profile picture.
/// </summary>
public enum eFbPicType
{
    normal = 0,
}
