namespace Game.GameBundle.DataModel.Friend
{
    /// <summary>
    /// สมาชิกเกี่ยวกับเพื่อน
    /// </summary>
    public class FriendMember : GroupMember
    {
    }
}
