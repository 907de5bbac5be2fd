/*
 * Defines the integer event ids used across the bundle. The ids 12 to 17 are the patcher events,
 * and the order of declaration does not follow the numbers.
 */
namespace Game.GameBundle
{
    public class GameEvents
    {
        public const int SERVER_CONNECT = 1;
        public const int SERVER_DISCONNECT = 2;

        public const int SERVER_PACKET_DEFINE = 3;

        public const int SERVER_LOGIN = 4;

        public const int SERVER_LIST_CHANNEL = 5;
        public const int SERVER_JOIN_CHANNEL = 6;
        /// <summary>
        /// Leaving a channel uses 19, and no constant here takes 8 to 11.
        /// </summary>
        public const int SERVER_LEAVE_CHANNEL = 19;

        public const int MAP_CREATE_COMPLETE = 7;

        public const int LOAD_PATCHER_START = 12;
        public const int LOAD_PATCHER_COMPLETE = 13;
        public const int LOAD_PATCHER_UPDATE = 14;
        public const int LOAD_PATCHER_FAILURE = 15;
        public const int LOAD_PATCHER_LOAD = 16;
        public const int LOAD_PATCHER_PRELOAD = 17;

        public const int LOAD_DEPENDENCY_INJECTION = 18;
    }
}
