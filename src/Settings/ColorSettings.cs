using UnityEngine;

namespace Settings
{
	/// <summary>
	/// Shared colours of the UI and the map.
	/// </summary>
	public static class ColorSettings
	{
		// Menu tab / slot text and icon: selected or not
		public static readonly Color MENU_ACTIVE_COLOR = new Color(1f, 1f, 1f, 1f);
		public static readonly Color MENU_INACTIVE_COLOR = new Color(0.5f, 0.5f, 0.5f, 1f);
		// Name of a party member above the unit
		public static readonly Color PARTY_COLOR = new Color(0f, 1f, 0f, 1f);
		// Light turned on at an active checkpoint
		public static readonly Color CHECKPOINT_LIGHT_COLOR = new Color(1f, 0.9f, 0.6f, 1f);
		// Tint of the additive map sprites
		public static readonly Color NORMAL_LIGHT_COLOR = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}
}
