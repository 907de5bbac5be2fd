namespace Game.GameBundle.UI.Inventory
{
	/// <summary>
	/// 	인벤토리 탭 종류
	/// </summary>
	public enum TAB
	{
		/// <summary>
		/// Tabs run from POTION = 0. MAX (12) is the tab count.
		/// </summary>
		POTION,
		MATERIAL,
		WEAPON,
		ARMOR,
		SPECIAL,
		FURNITURE,
		PLAN,
		HOUSE,
		GARDEN,
		PET,
		PET_ITEM,
		KEY_ITEM,

		MAX,
	}
}
