/*
 * Holds one grid cell's state: its type, height, grid position, the screen points MapTile
 * computes, jump flags, passability and what is placed on it. A small type stack lets other code
 * lay a temporary type over the tile and remove it later. The decoration flag follows the latest
 * change to that stack.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.GameBundle.DataModel.Decorate;
using Game.GameBundle.DataModel.Unit;

namespace Game.GameBundle.Map
{
	/// <summary>
	/// <b>地格</b>
	/// <p>地格資料</p>
	/// </summary>
	public class Tile
	{
	    #region 參數宣告
	    // 類型
		public TileType Type { get; set;}
	    // 高度
		public int Height { get; set;}
	    // x
		public int x { get; set;}
	    // y
		public int y { get; set;}
	    // 座標點
		public Vector3 Point { get; set;}
	    // 上高度座標點
		public Vector3 HeightPoint { get; set;}
	    // 下座標點
		public Vector3 BottomPoint { get; set;}
	    // 堆疊數
		public int StackCount { get; set;}
	    // 堆疊數
		public int Order { get; set;}
		//層數
		public int Level { get; set;}
		//是否能跳躍
		public bool[] Jump { get; set;}

		public bool[] Fishing { get; set;}
		//是否可以移動
		public bool IsThrough;

		// 裝飾
		public List<Decorate> Decorates;
		// 掛上的家具
		public List<BaseUnit> AddonFurnitures;

		private List<TileType> mTileTypeList;
		private bool			mCanPlaceDecorate = true;

		public bool canPlaceDecorate
		{
			get 
			{
				return mCanPlaceDecorate;
			}
		}

		#endregion
		#region 建構式
		/// <summary>
		/// 初始化 <see cref="Game.GameBundle.Map.Tile"/> class.
		/// </summary>
	    public Tile ()
		{
			Type = TileType.NORMAL;
			IsThrough = true;
			Height = 0;
			x = 0;
			y = 0;
			Point = new Vector3(0, 0, 0);
			HeightPoint = new Vector3(0, 0, 0);
			StackCount = 0;
			Order = 0;
			Level = 0;
			Decorates = new List<Decorate>();
			AddonFurnitures = new List<BaseUnit>();
			mTileTypeList = new List<TileType>();
			Jump = new bool[8];
			Fishing = new bool[8];
	    }
		#endregion

		/// <summary>
		/// Pushes the type onto the stack and makes it current; the decoration flag takes the given
		/// value.
		/// </summary>
		public void AddTypeList(TileType addType, bool canPlaceDeco)
		{
			mTileTypeList.Add(addType);
			mCanPlaceDecorate = canPlaceDeco;
			this.Type = addType;
		}

		public void RemoveType()
		{
			// An empty stack leaves the type unchanged, so a type set directly, as MapTile does
			// when loading, stays in place.
			if(mTileTypeList.Count == 0)
				return;

			mTileTypeList.RemoveAt(mTileTypeList.Count - 1);
			mCanPlaceDecorate = true;

			// Once the stack empties, the type becomes NORMAL rather than any type set directly
			// before. A WATER_EFFECT tile given one AddTypeList and one RemoveType ends up NORMAL.
			// Every removal also sets the decoration flag back to true.
			if (mTileTypeList.Count != 0)
				this.Type = mTileTypeList[mTileTypeList.Count - 1];
			else
				this.Type = TileType.NORMAL;
		}
		
		#region 公開函式
		public Vector3 GetGroundHeight(float height)
		{
			// Offsets from Point rather than HeightPoint, scaled by TILE_GROUND_HEIGHT per unit of
			// height.
			return new Vector3(Point.x, Point.y + height * MapSettings.TILE_GROUND_HEIGHT, 0);
		}
		#endregion
	}
}
