using System;

namespace Service
{
	/// <summary>
	/// The server's clock at sign-in and the local clock at the same moment, so a later server
	/// time is ServerStartTick + (TickCount - ClientStartTick).
	/// </summary>
	public static class SystemTime
	{
		public static long ServerStartTick { get; set; }

		public static long ClientStartTick { get; set; }

		/// <summary>
		/// The local clock in milliseconds.
		/// </summary>
		public static long TickCount
		{
			get
			{
				return Environment.TickCount64;
			}
		}
	}
}
