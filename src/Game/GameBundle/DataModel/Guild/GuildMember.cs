/*
 * Guild member record that adds nothing to GroupMember.
 */
namespace Game.GameBundle.DataModel.Guild
{
    public class GuildMember:GroupMember
    {
    }
}
