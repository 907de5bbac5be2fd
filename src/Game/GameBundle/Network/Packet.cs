/*
 * Ties one command id to the fixed body length that must be buffered before parsing, and to the
 * callback that reads that body from a DataBuffer. Static helpers convert structs to and from
 * their marshalled bytes.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

namespace Game.GameBundle.Network
{
	public class Packet
	{
		/// <summary>
		/// Callback results: FAIL drops the 2-byte command, WAIT keeps the data until more arrives,
		/// and SUCCESS consumes Length body bytes. PacketManager reads any positive number as the
		/// body size actually consumed.
		/// </summary>
		public const int FAIL = -2;
		public const int WAIT = -1;
		public const int SUCCESS = 0;

		private int mCommand;
		
		private int mLength;
		
		private OnPacket mCallback;
		
		public Packet(int command, int length, OnPacket callback)
		{
			mCommand = command;
			mLength = length;
			mCallback = callback;
		}
		
		public int Command
		{
			get { return mCommand; }
		}
		
		public int Length
		{
			get { return mLength; }
		}

		public int Parse(DataBuffer data)
		{
			return mCallback(data);
		}
		
		public static int SizeOfStructure<T>()
		{
			return Marshal.SizeOf(typeof(T));
		}
		
		public static byte[] ToBytes(object packet)
		{
			int size = Marshal.SizeOf(packet);
			byte[] bytes = new byte[size];
			IntPtr ptr = Marshal.AllocHGlobal(size);
			Marshal.StructureToPtr(packet, ptr, false);
			Marshal.Copy(ptr, bytes, 0, size);
			Marshal.FreeHGlobal(ptr);
			return bytes;
		}
		
		public static T ToStructure<T>(byte[] bytes, int position, int length) where T : struct
		{
			int size = Marshal.SizeOf(typeof(T));
			byte[] temp = new byte[size];
			// Copies length bytes into a zeroed buffer of full size, so a shorter length
			// zero-fills the trailing fields; a length above that size makes Array.Copy throw.
			Array.Copy(bytes, position, temp, 0, length);
			IntPtr ptr = Marshal.AllocHGlobal(size);
			Marshal.Copy(temp, 0, ptr, size);
			T result = (T)Marshal.PtrToStructure(ptr, typeof(T));
			Marshal.FreeHGlobal(ptr);
			return result;
		}
	}
}
