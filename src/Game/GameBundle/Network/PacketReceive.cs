/*
 * PacketActivePlayer is an unpadded 91-byte block: a one-byte Success value, then a fixed 90-byte
 * Message buffer placed inline.
 */
using System.Runtime.InteropServices;
using Game.GameBundle.DataModel.Quest;
using Game.OtherBundle.DataModel.Stall;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.DataModel.Monster;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.DataModel.Craft;
using Game.GameBundle.DataModel.MMO;

namespace Game.GameBundle.Network
{

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PacketActivePlayer
	{
		public byte			Success;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 90)]
		public byte[]		Message;
	}
}
