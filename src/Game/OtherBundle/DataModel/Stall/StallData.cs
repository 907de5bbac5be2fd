/*
 * Plain data holders for a player stall. StallItem holds one entry's index, item, amount, gold,
 * purchaser and active flag. StallPlayerView holds a player's id, name, gender, appearance and
 * equipment. StallData holds the stall's name and detail, its owner's identity and look, and its
 * item limit.
 */
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Network;

namespace Game.OtherBundle.DataModel.Stall
{
	public class StallItem
	{
		public int Index;
		public int ItemId;
		public int Amount;
		public int Gold;
		public string Purchaser;
		public bool IsActive;
	}
	
	public class StallPlayerView {
		public int Id;
		public string Name;
		
		public Gender Gender;
		public PacketPlayerAppearance Appearance;
		public PacketPlayerEquipment Equipment;
		
	}
	
	/// <summary>
	/// Stall data.
	/// </summary>
	public class StallData {
		public int StallId;
		public string StallName;
		public string StallDetail;
		public int PlayerId;
		public string PlayerName;
		public Gender Gender;
		public JobID Job;
		public PacketPlayerAppearance Appearance;
		public PacketPlayerEquipment Equipment;
		public int MaximumItem;
		
	}
}
