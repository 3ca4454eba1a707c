/// <summary>
/// Kind of a conversation.
/// </summary>
public enum E_TalkType
{
    MainTalk = 0,
    BubbleTalk = 1,
}
