/// <summary>
/// Kind of a chat line; the number is the server's "kind" (GuildData: 0 system news, 2 chat,
/// 3 private chat). Players' own lines are sent with kind 2.
/// </summary>
public enum eChatKind
{
    News = 0,
    Chat = 2,
    FriendChat = 3,
}
