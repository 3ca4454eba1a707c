namespace ZalviMex
{
    /// <summary>
    /// A chat channel shown in ChatPanel: it reloads its lines and sends what the player typed.
    /// </summary>
    public interface IChatChannel
    {
        void Refresh();

        void SendMessageToServer();
    }
}
