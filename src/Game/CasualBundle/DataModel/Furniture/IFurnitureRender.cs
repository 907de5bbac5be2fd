/*
 * Internal furniture rendering contract: set appearance by item id with an optional load callback,
 * change state, rotate, and destroy.
 */
using System;

namespace Game.CasualBundle.DataModel.Furniture
{
	interface IFurnitureRender
	{
		void SetAppearance(int itemId, Action loadSuccess = null);
		void ChangeState(UnitState state);
		void RotateFurniture(int direction);
		void Destroy();
	}
}
