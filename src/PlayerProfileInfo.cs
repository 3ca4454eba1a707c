/// <summary>
/// What a player's profile picture is drawn from: the chosen picture, or the Facebook photo.
/// </summary>
public class PlayerProfileInfo
{
    public string FacebookID;
    public int PictureCode;
}
