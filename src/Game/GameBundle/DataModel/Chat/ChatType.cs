/*
 * Chat channels: SYSTEM is -1, All is 0, PARTY is 1, then GUILD is 2 and WHISPER is 3.
 */
namespace Game.GameBundle.DataModel.Chat
{
    public enum ChatType
    {
        SYSTEM = -1,
        All = 0, PARTY = 1, GUILD, WHISPER
    }
}
