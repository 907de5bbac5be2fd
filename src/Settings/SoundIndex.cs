namespace Settings
{
	/// <summary>
	/// Sound ids (sound_db) of the skill board, passed to MapScene.OnSoundActive.
	/// </summary>
	public static class SoundIndex
	{
		// Skill learned or upgraded: the cue of equipping an item or assigning a skill
		public const int OPEN_SKILL = 1002;
		// A row of a list selected
		public const int OPEN_LIST = 1005;
		// A menu panel opened or closed
		public const int OPEN_AND_CLOSE = 1013;
	}
}
