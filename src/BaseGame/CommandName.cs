namespace BaseGame
{
    /// <summary>
    /// Server commands dispatched on the game bundle; the numbers are those of GameEvents.
    /// </summary>
    public enum CommandName
    {
        CONNECT = 1,
        LOGIN = 2,
        BIND_PACKET = 3,
        NOTICE = 4,
        TOKEN_CLEAR = 19
    }
}
