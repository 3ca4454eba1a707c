/// <summary>
/// Chat channels of the chat panel.
/// </summary>
public enum eChatChannel
{
    World = 0,
    Guild = 1,
    Friend = 2,
}
