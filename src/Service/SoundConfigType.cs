using System;

namespace Service
{
	/// <summary>
	/// sound_db ids of the channel screen's buttons, for SoundResource.OnSoundActive.
	/// </summary>
	public static class SoundConfigType
	{
		public const int ButtonchooseChannel = 1001;

		public const int ButtonClickChannelMenu = 1004;

		public const int ButtonClickLogout = 1004;
	}
}
