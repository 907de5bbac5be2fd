using System;

namespace Service
{
	/// <summary>
	/// sound_db ids of the world's interface sounds.
	/// </summary>
	public enum WorldSoundType
	{
		SFX_PupupClose_Layer0 = 1012
	}
}
