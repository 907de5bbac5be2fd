/*
 * An id of the framework's events; the enum holds only Disconnect, numbered 2.
 */
namespace BaseGame
{
    public enum BaseGameEvent
    {
        Disconnect = 2
    }
}
