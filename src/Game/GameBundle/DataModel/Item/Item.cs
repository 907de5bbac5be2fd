/*
 * Item categories run from USABLE at 0 to PET_ITEM at 10. Among the permission flags,
 * UNTRADE|UNSELL equals 3.
 */
using System;

namespace Game.GameBundle.DataModel.Item
{
	public enum ItemType
	{
		USABLE, MATERIAL, WEAPON, ARMOR, SPECIAL, FURNITURE, PLAN, HOUSE, GARDEN, PET, PET_ITEM
	}

    [Flags]
    public enum ItemPermission { NONE, UNTRADE, UNSELL }
}
