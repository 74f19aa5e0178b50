namespace GameScenes.Utils.Board
{
    /// <summary>
    /// Board message kinds, as MessageData.EventType (an int) holds them.
    /// </summary>
    public static class MessageEventType
    {
        // A cube going into a portal, and then coming out of its pair.
        public const int Move = 0;
        public const int SpawnCube = 1;
    }

    /// <summary>
    /// Board message senders, as MessageData.From holds them; kept clear of the scene ids.
    /// </summary>
    public static class MessageFrom
    {
        public const int Portal = 1000;
    }
}
