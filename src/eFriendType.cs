/// <summary>
/// Who a helper pet in the pick list belongs to: the player's friend (a User) or a stranger.
/// FriendIcon shows it as an icon and a name colour (0 for User, 1 otherwise).
/// </summary>
public enum eFriendType
{
    User = 0,
    STRANGER = 1,
}
