/*
 * A dropped item shown on the map as a unit under an id the caller supplies. Its look comes from
 * an ItemSprite built for this unit.
 */
using System;

using BaseGame;

using Libraries;
using Libraries.Starling;

using Service;

using Game.GameBundle;
using Game.GameBundle.Map;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Unit;


using UnityEngine;
using Object = UnityEngine.Object;

namespace Game.GameBundle.DataModel.Item
{
	[MapWorldUnitRegister (UnitType.ITEM)]
	[MapWorldUnitSortOrder (true)]
	public class ItemDrop : BaseUnit
	{
		private ItemSprite mItemSprite;
		private int mItemId;

		public ItemDrop (int id, int itemId) : base ("ITEM", UnitType.ITEM, id)
		{
			// Stored so that SetAppearance can load the look later rather than at construction.
			mItemId = itemId;
			mItemSprite = new ItemSprite (this);
			mObjectRenderer = mObject.GetComponent <Renderer> ();
		}

		/// <summary>
		/// Passes the stored item id and the optional callback on to the sprite.
		/// </summary>
		public void SetAppearance (Action callback = null)
		{
			mItemSprite.SetAppearance (mItemId, callback);
		}
	}
}
