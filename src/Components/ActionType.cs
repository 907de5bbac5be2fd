/*
 * Six action kinds are stored as byte values 0 to 5, so each fits in one byte.
 */
namespace Components
{
    public enum ActionType : byte { MOVE, JUMP, DASH, FORWARD, KNOCK_BACK, IDLE }
}
