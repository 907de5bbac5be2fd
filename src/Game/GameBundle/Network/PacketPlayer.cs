/*
 * Unpadded structs for creating a character in a slot and for unlocking a slot. The create request
 * embeds the 64-byte appearance block after slot, name and gender.
 */
using System;
using System.Runtime.InteropServices;

namespace Game.GameBundle.Network
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PacketCreatePlayer
	{
		public Byte					slot;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 90)]
		public string				Name;
		public Byte					Gender;
		public	PacketPlayerAppearance Appearance;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PacketUnlockPlayerSlot
	{
		public Byte					ErrorCode;
		public Byte					Slot;
		public int					Crystal;
	}
}
