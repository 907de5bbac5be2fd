/*
 * Sprite backend for furniture. It adds a mesh filter and renderer to the furniture's object and
 * builds its image from the loaded texture plus the furniture's unrotated width and pivot data. It
 * tints the image by state and mirrors the object horizontally for odd directions.
 */
using UnityEngine;

using Service;
using Game.CasualBundle.Helper;
using Libraries.Starling;

namespace Game.CasualBundle.DataModel.Furniture
{
    public class FurnitureSprite : IFurnitureRender
    {

		private Image mImage;

		private Furniture mFurniture;

		private MeshFilter mMeshFilter;
		private MeshRenderer mRender;

		private Color mColor;
	
		public FurnitureSprite(Furniture furniture)
		{
			mFurniture = furniture;
			mFurniture.mStartPoint = UnitPoint.Pivot;

			mMeshFilter = furniture.Object.AddComponent<MeshFilter>();
			mRender = furniture.Object.AddComponent<MeshRenderer>();


		}

		public void SetAppearance (int itemId, System.Action loadSuccess = null)
		{
			FurnitureResource.Instance.GetFurnitureTextureAsync(itemId, delegate(FurnitureTexture2D texture) {
				TextureData textureData = new TextureData();
				textureData.WidthLeft = mFurniture.WidthLeftData;
				textureData.WidthRight = mFurniture.WidthRightData;
				textureData.PivotX = mFurniture.PivotXData;
				textureData.PivotY = mFurniture.PivotYData;

				textureData.Height = 0;
				textureData.Image = texture.texture;

                CasualSprite.CreateImage(mFurniture, new TextureData[] { textureData });

				if (loadSuccess != null)
				{
					loadSuccess();
				}
			});
		}

		public void ChangeState (UnitState state)
		{
			// Idle, Drop and Active share the normal colour; any other state keeps the previous
			// mColor.
			switch(state)
			{
			case UnitState.Idle:
			case UnitState.Drop:
			case UnitState.Active:
				mColor = CasualSprite.NormalColor;
				break;
			case UnitState.Select:
				mColor = CasualSprite.SelectColor;
				break;
			case UnitState.Preview:
				mColor = CasualSprite.PreviewColor;
				break;
			}
			CasualSprite.SetColor(mFurniture, mColor);
		}

		public void RotateFurniture (int direction)
		{
		
			// The compare works because Furniture stores the new direction only after this call,
			// so repeating the current direction does nothing.
			if(mFurniture.Direction != direction)
			{
				// Even directions use x scale 1 and odd ones -1; for example, direction 3 gives a
				// mirrored sprite. A negative value gives -1 here and matches neither case.
				switch(direction % 2)
				{
				case 0:
					mFurniture.Object.transform.localScale = new Vector3(1, 1, 1);
					break;
				case 1:
					mFurniture.Object.transform.localScale = new Vector3(-1, 1, 1);
					break;
				}
			}
		}

		public void Destroy()
		{
			mImage = null;
		}
    }
}
