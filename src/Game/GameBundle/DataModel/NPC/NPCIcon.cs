/*
 * NPC icon kinds, from NONE at 0 to MAX at 16, one past ETC.
 */
namespace Game.GameBundle.DataModel.NPC
{
	public enum NPCIcon
	{
		NONE,

		FOOD,
		DUNGEON,
		HOUSE,
		QUEST,
		ANIMAL,
		ARMOR,
		CLOTH,
		HAIR,
		PLANT,
		FURNITURE,
		UPGRADE,

		ITEM,
		WEAPON,
		ACCESSORIES,

		ETC,

		MAX,
	}
}
