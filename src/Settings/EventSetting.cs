using UnityEngine.EventSystems;

namespace Settings
{
	/// <summary>
	/// Shared input settings for the UI panels.
	/// </summary>
	public static class EventSetting
	{
		// Pointer data of the current event system; panels hand it to Scrollbar.OnInitializePotentialDrag
		public static PointerEventData Pointer
		{
			get { return new PointerEventData(EventSystem.current); }
		}
	}
}
