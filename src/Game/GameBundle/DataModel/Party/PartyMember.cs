/*
 * Holds one party member on top of GroupMember: leader flag, current and maximum HP and MP,
 * gender, appearance and equipment packets.
 */
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Network;

namespace Game.GameBundle.DataModel.Party
{
	public class PartyMember : GroupMember
	{
		public bool Leader { get; set; }

		public int HP { get; set; }

		public int MaxHP { get; set; }

		public int MP { get; set; }

		public int MaxMP { get; set; }

		public Gender Gender { get; set; }

		public PacketPlayerAppearance Appearance { get; set; }

		public PacketPlayerEquipment Equipment { get; set; }
	}
}
