/*
 * Furniture unit whose size, pivot and top type come from the furniture data for its item. It
 * picks a render backend by resource type: FurnitureSpine for spine assets, FurnitureSprite for
 * sprite and decorate-sprite assets. Appearance loading, state changes, rotation and destruction
 * are all forwarded to that backend. Setting Direction swaps the left and right widths for odd
 * directions, asks the backend to rotate, then stores the direction and re-adds collision.
 */
using UnityEngine;

using Service;
using Game.GameBundle.Map;
using Game.GameBundle.DataModel.Unit;

namespace Game.CasualBundle.DataModel.Furniture
{
	[MapWorldUnitRegister(UnitType.FURNITURE)]
	[MapWorldUnitSortOrder(false)]
	public class Furniture : BaseCasualUnit
    {
		private IFurnitureRender mRender;
		private bool mActive;
		private bool mPreview;
		private bool mSelect;

		public Furniture(int id, int unitId) : base("FURNITURE", UnitType.FURNITURE, unitId, id)
        {
			// -1 lies outside 0..3, so the first real Direction assignment differs from the stored
			// value and FurnitureSprite.RotateFurniture applies its flip.
			mDirection = -1; 

			FurnitureData data = FurnitureResource.Instance.GetFurnitureData(ItemId);

			this.Height = data.Height; //y height
			this.WidthLeftData = data.WidthLeft; //x1 width
			this.WidthRightData = data.WidthRight; //x2 width
			this.PivotXData = data.PivotX;
			this.PivotYData = data.PivotY;

			this.TopType = data.TopType;

			switch(data.ResourceType)
			{
				case ResourceType.SPINE:
					mRender = new FurnitureSpine(this);
					break;
				case ResourceType.SPRITE:
				case ResourceType.DECORATE_SPRITE:
					mRender = new FurnitureSprite(this);
					break;

			}

			mObjectRenderer = mObject.GetComponent<Renderer>();
			SortingLayerName = "unit";
			mObject.layer = 10;
        }

		public FurnitureSpine Spine
		{
			get
			{
				return (FurnitureSpine)mRender;
			}
		}


		public override void SetAppearance (System.Action loadSuccess = null)
		{
			mRender.SetAppearance(this.ItemId, delegate() {
				if (loadSuccess != null)
				{
					loadSuccess();
				}
			});
		}
			
		public override void SetState (UnitState state)
		{
			mRender.ChangeState(state);
			base.SetState(state);
		}

		public override int Direction {
			set {
				// Example: with WidthLeftData 2 and WidthRightData 3, direction 1 gives mWidthLeft
				// 3 and mWidthRight 2. Values outside 0..3 leave the widths unchanged.
				switch(value)
				{
				case 0:
				case 2:
					mWidthLeft = WidthLeftData;
					mWidthRight = WidthRightData;
					break;
				case 1:
				case 3:
					mWidthLeft = WidthRightData;
					mWidthRight = WidthLeftData;
					break;
				}
				// This runs before mDirection is updated, so the backend still reads the old
				// direction through Direction.
				mRender.RotateFurniture(value);

				mDirection = value;
				AddCollide();
			}
			get {
				return mDirection;
			}
		}

		public override void Destroy ()
		{
			mRender.Destroy();
			mRender = null;
			base.Destroy();
		}
    }
}
