using System;

namespace Service
{
	/// <summary>
	/// What a saved shortcut slot holds; the same values as ShortcutType.
	/// </summary>
	public enum ConfigShotcutType
	{
		NONE,
		ITEM,
		SKILL
	}
}
