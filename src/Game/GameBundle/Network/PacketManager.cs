/*
 * Dispatches framed commands from a DataBuffer. Each frame starts with a 16-bit command id that
 * indexes a table of Packet entries, and that entry's callback parses the body from the buffer's
 * read cursor. Parse loops until fewer than two bytes remain, a frame is incomplete, or Running is
 * cleared. It then compacts the buffer, so the next call resumes at the first unconsumed byte.
 */
using UnityEngine;
using System;

namespace Game.GameBundle.Network
{
	public class PacketManager
	{
		private Packet[] mPackets;
		
		private bool mRunning;

		public PacketManager(int size)
		{
			mPackets = new Packet[size];
			mRunning = true;
		}
		
		public void AddPacket(int command, int length, OnPacket callback)
		{
			// The command is the array index, so it must be below the constructor's size;
			// registering the same command again replaces the earlier entry.
			mPackets[command] = new Packet(command, length, callback);
		}
		
		public bool Running
		{
			get { return mRunning; }
			set { mRunning = value; }
		}
		
		public void Parse(DataBuffer buffer)
		{
			int command, length;
			while ((length = buffer.Length) >= 2 && mRunning)
			{
				buffer.StartRead();
				// Advances only the read cursor, so the callback starts at the body while Position
				// still marks the command.
				command = buffer.ReadInt16();
				
				if (command < 0 || command >= mPackets.Length)
				{
					// An unknown or unregistered id drops just its two bytes and retries, so the
					// stream is scanned two bytes at a time until a known id appears.
					buffer.Skip(2);
					continue;
				}
				
				Packet packet = mPackets[command];
				if (packet == null)
				{
					buffer.Skip(2);
					continue;
				}
				
				// The fixed body is not fully buffered yet, so the frame is kept for the next
				// call; Length 6 with 5 bytes waiting stops here.
				if (2 + packet.Length > length)
				{
					buffer.Flush();
					return;
				}
				
				// An exception leaves result at 0, which the switch treats as SUCCESS and so skips
				// the fixed-size frame.
				int result = 0;
				try
				{
					result = packet.Parse(buffer);
				}
				catch (Exception)
				{
				}
				switch (result)
				{
					case Packet.FAIL:
						buffer.Skip(2);
						break;
					case Packet.WAIT:
						buffer.Flush();
						return;
					case Packet.SUCCESS:
						buffer.Skip(2 + packet.Length);
						break;
					default:
						// A positive result is the body size actually read, for bodies longer than
						// the fixed minimum; a result of 10 skips 12 bytes.
						buffer.Skip(2 + result);
						break;
				}
			}
			buffer.Flush();
		}
	}
}
