/*
 * Holds the map's isometric tile grid, built once from parsed level data. The constructor creates
 * width×height Tile objects and applies the type, height and jump flags listed under "indexs". It
 * then computes each tile's screen points. Tiles live in one flat array indexed height·x + y, and
 * every lookup uses that layout. GetTileByPoint and GetTileByPointWithHight invert the screen
 * projection to turn a position back into a tile. When MapSettings.SHOW_TILE is on, ShowTile draws
 * the grid as a red debug mesh. Destroy calls ResetOrder before dropping the array.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Game.GameBundle.Map
{
	public class MapTile
    {
		#region 參數宣告
		// 地圖物件
		private MapWorld mMapWrold;
		// 地磚
		private Tile[] mTiles;
		// Unity物件
		private GameObject mObject;	
		// 寬格數.
		private int mWidth;
		// 高格數.
		private int mHeight;
		// 畫面寬度
		private float mPixelWidth;
		// 畫面高度
		private float mPixelHeight;		
		#endregion
		
		#region 建構式
		/// <summary>
		/// 初始化 <see cref="Game.GameBundle.Map.MapTile"/> class.
		/// </summary>
		/// <typeparam name='MapWorld'>地圖物件</typeparam>
		/// <param MapWorld='mapWorld'>地圖物件.</param>
		/// <param name='data'>數據</param>
        public MapTile(MapWorld mapWorld, Hashtable data)
        {
			mMapWrold = mapWorld;
			// Width and height arrive boxed as double and are truncated to whole tile counts.
			mWidth = (int)((double)data["width"]);
			mHeight = (int)((double)data["height"]);
			// A diamond grid spans width + height half tiles on each axis, so a 10 by 6 grid is 16
			// half-widths across.
			mPixelWidth = ( mWidth + mHeight ) * MapSettings.TILE_SCALE_WIDTH_HALF;
			mPixelHeight = ( mWidth + mHeight ) * MapSettings.TILE_SCALE_HEIGHT_HALF;
			int i;
			int length = mWidth * mHeight;
			mTiles = new Tile[length];
			// Every tile is created first, so tiles absent from "indexs" keep the Tile defaults:
			// NORMAL type, height 0 and passable.
			for (i = 0 ; i < length; i++)
			{
				mTiles[i] = new Tile();
			}
			
			Tile tile;
			// 設定資料
			ArrayList indexs = (ArrayList)data["indexs"];
			foreach (Hashtable info in indexs)
			{
				// This is an index into the flat array, so it must lie between 0 and width·height
				// − 1.
				i = (int)((double)info["index"]);
				tile = mTiles[i];
				tile.Type = (TileType)((double)info["type"]);
				tile.Height = (int)((double)info["height"]);			
				SetArrayBool("jump", info, tile.Jump);

				// Only NORMAL, WATER_EFFECT and THROUGH tiles are marked passable; every other
				// type is not.
				switch (tile.Type)
				{
				case TileType.NORMAL:
				case TileType.WATER_EFFECT:
				case TileType.THROUGH:
					tile.IsThrough = true;
					break;
				default:
					tile.IsThrough = false;
					break;
				}
			}

			// 產生座標
			int x;
			int y;
			int pointX;
			int pointY;
			int tileScaleWidthHalf;
			int tileScaleHeightHalf;
			Vector3 tilePoint;
			Vector3 heightTilePoint;
			Vector3 bottomTilePoint;

			tileScaleWidthHalf = (int)MapSettings.TILE_SCALE_WIDTH_HALF;
			tileScaleHeightHalf = (int)MapSettings.TILE_SCALE_HEIGHT_HALF;
			for (x = 0; x < mWidth; x++)
			{
				// Each column x starts half a tile left of and below the previous one, and each
				// row step moves half a tile right and down. Tile (x, y) therefore gets Point =
				// (halfW·(y−x), −halfH·(x+y) − halfH), so tile (2, 1) gets (−halfW, −4·halfH).
				pointX = -tileScaleWidthHalf * x;
				pointY = tileScaleHeightHalf * x;
				for (y = 0; y < mHeight; y++)
				{
					tile = mTiles[mHeight * x + y];
					tile.x = x;
					tile.y = y;
					// Vector3 is a struct, so these locals are copies; the edits only reach the
					// tile when they are written back below.
					tilePoint = tile.Point;
					tilePoint.x = pointX;
                    tilePoint.y = -pointY + -tileScaleHeightHalf;
					heightTilePoint = tile.HeightPoint;
					heightTilePoint.x = tilePoint.x;
					// HeightPoint rises half a tile height per height level, and BottomPoint sits
					// half a tile height below Point.
					heightTilePoint.y = tilePoint.y + tileScaleHeightHalf * tile.Height;
					bottomTilePoint = tile.BottomPoint;
					bottomTilePoint.x = tilePoint.x;
					bottomTilePoint.y = tilePoint.y + -tileScaleHeightHalf;
					tilePoint = tilePoint * 1f;
					heightTilePoint = heightTilePoint * 1f;
					bottomTilePoint = bottomTilePoint * 1f;
					tile.Point = tilePoint;
					tile.HeightPoint = heightTilePoint;
					tile.BottomPoint = bottomTilePoint;
					pointX = pointX + tileScaleWidthHalf;
					pointY = pointY + tileScaleHeightHalf;
				}
			}
			
			#region 開啟顯示地磚
			if (MapSettings.SHOW_TILE)
			{
				this.ShowTile();
			}
			#endregion
		}

		/// <summary>
		/// Sets the listed positions of value to true and leaves the rest unchanged; a missing key
		/// lists nothing. Positions must fit the array, which for Tile.Jump means 0 to 7.
		/// </summary>
		private void SetArrayBool(string key, Hashtable data, bool[] value)
		{
			ArrayList arrayData = data.ContainsKey(key)?(ArrayList)data[key]:new ArrayList();
			foreach (object info in arrayData)
			{
				int i = (int)((double)info);
				value[i] = true;
			}
		}
		#endregion
		
		#region 存取子
		public GameObject Object
		{
			get { return mObject;}
		}	

		public int Width
		{
			get { return mWidth;}
		}
		
		public int Height
		{
			get { return mHeight;}
		}

		public float PixelWidth
		{
			get { return mPixelWidth;}
		}
		
		public float PixelHeight
		{
			get { return mPixelHeight;}
		}

		public Tile[] Tiles
		{
			get {return mTiles;}
			
		}
		#endregion
		#region 公開函式

		/// <summary>
		/// Visits every tile to clear decorations and order, leaving types, heights and points as
		/// they are.
		/// </summary>
		public void ResetOrder()
		{
			int i;
			Tile tile;
			int index;
			for (i = 0; i < mWidth; i++)
			{
				for (index = 0; index < mHeight; index++)
				{
					tile = mTiles[mHeight * i + index];
					tile.Decorates.Clear();
					tile.Order = 0;
				}
			}
		}

		/// <summary>
		/// 摧毀
		/// </summary>
		public void Destroy()
		{
			// This has to run before mTiles is nulled, because ResetOrder walks the array.
			this.ResetOrder();			
			mMapWrold = null;
			mTiles = null;
		}

		/// <summary>
		/// 取得地磚不驗證
		/// </summary>
		/// <typeparam name='Tile'>地磚</typeparam>
		/// <param name='x'>X軸</param>
		/// <param name='y'>Y軸</param>
		public Tile GetTileByCoordinateNotSafe(int x, int y)
		{
			// There is no range check, so the caller must keep x within width and y within height.
			// Otherwise the call can throw or return a tile from a neighbouring column.
			return mTiles[mHeight * x + y];
		}

		/// <summary>
		/// 取得地磚驗證
		/// </summary>
		/// <typeparam name='Tile'>地磚</typeparam>
		/// <param name='x'>X軸</param>
		/// <param name='y'>Y軸</param>
		public Tile GetTileByCoordinate(int x, int y)
		{
			// Returns null for anything off the grid, which MapPathFinder relies on at the
			// borders.
			if (x < 0 || x >= mWidth)
			{
				return null;
			}
			if (y < 0 || y >= mHeight)
			{
				return null;
			}
			return mTiles[mHeight * x + y];
		}

		/// <summary>
		/// 取得地磚
		/// </summary>
		/// <typeparam name='Tile'>地磚</typeparam>
		/// <param Vector3='point'>定位</param>
		public Tile GetTileByPoint(Vector3 point)
		{
			// Inverts the constructor's projection: nearY + nearX recovers −x, nearY − nearX
			// recovers −y, and rounding snaps a position inside a diamond to its tile. When the
			// full sizes are twice the half sizes, tile (2, 1)'s Point gives nearX = −0.5 and
			// nearY = −1.5, which yields x = 2 and y = 1. Math.Round rounds halves to even by
			// default, and that decides points lying exactly on a diamond edge.
			double nearX = point.x / MapSettings.TILE_SCALE_WIDTH;
			double nearY = (point.y + MapSettings.TILE_SCALE_HEIGHT_HALF) / MapSettings.TILE_SCALE_HEIGHT;
			int x = -(int)(Math.Round(nearY + nearX) - 1) - 1;
            int y = -(int)(Math.Round(nearY - nearX) - 1) - 1;
			if (x < 0 || x >= mWidth)
			{
				return null;
			}
			if (y < 0 || y >= mHeight)
			{
				return null;
			}
			return mTiles[mHeight * x + y];
		}
		public Tile GetTileByPointWithHight(Vector3 point,int hight)
		{
			double nearX = point.x / MapSettings.TILE_SCALE_WIDTH;
			// Removes the raise that HeightPoint adds for the given height before inverting, so a
			// tile's HeightPoint at that height maps back to the tile itself.
			double nearY = (point.y - hight * MapSettings.TILE_SCALE_HEIGHT_HALF + MapSettings.TILE_SCALE_HEIGHT_HALF) / MapSettings.TILE_SCALE_HEIGHT;
			int x = -(int)(Math.Round(nearY + nearX) - 1) - 1;
			int y = -(int)(Math.Round(nearY - nearX) - 1) - 1;
			if (x < 0 || x >= mWidth)
			{
				return null;
			}
			if (y < 0 || y >= mHeight)
			{
				return null;
			}
			return mTiles[mHeight * x + y];
		}
		#endregion

		#region 顯示地磚
		/// <summary>
		/// 顯示地格
		/// </summary>
		public void ShowTile()
		{
			int i;
			int x;
			int y;
			int tileScaleWidthHalf;
			int tileScaleHeightHalf;
			int farY;
			
			tileScaleWidthHalf = (int)MapSettings.TILE_SCALE_WIDTH_HALF;
			tileScaleHeightHalf = (int)MapSettings.TILE_SCALE_HEIGHT_HALF;
			mObject = new GameObject("MapTile");
			// mMapWrold.Object must already exist here, because the debug mesh is parented to it.
			mObject.transform.SetParent(mMapWrold.Object.transform);
			Mesh mesh = mObject.AddComponent<MeshFilter>().mesh;	
			MeshRenderer meshRenderer = mObject.AddComponent<MeshRenderer>();

			farY = -tileScaleHeightHalf;
			List<Vector3> vertices = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<int> triangles = new List<int>();
			List<Color> meshColor = new List<Color>();
			int vertIndex = 0;
			for (i = 0; i < mWidth; i++)
			{
				// Each quad's origin sits at (halfW·(j−i), −halfH·(i+j)), which is half a tile
				// height above that tile's Point. top, front and top2 are offset right, down and
				// left from it to form the diamond.
				x = -tileScaleWidthHalf * i;
				y = farY * i;				
				for (int j = 0; j < mHeight; j++)
				{
                    Vector3 origin = new Vector3(x, y, 0);
                    Vector3 top = new Vector3(origin.x + tileScaleWidthHalf, origin.y + farY, 0);
                    Vector3 front = new Vector3(origin.x , origin.y + -MapSettings.TILE_SCALE_HEIGHT, 0);
                    Vector3 top2 = new Vector3(origin.x + -tileScaleWidthHalf, origin.y + farY, 0);
					origin = origin * 1f;
					top = top * 1f;
					front = front * 1f;
					top2 = top2 * 1f;
					vertices.Add(origin);
					vertices.Add(top);
					vertices.Add(front);
					vertices.Add(top2);
					uvs.Add(new Vector2(0, 0));
					uvs.Add(new Vector2(1, 0));
					uvs.Add(new Vector2(0, 1));
					uvs.Add(new Vector2(1, 1));
					meshColor.Add(Color.red);
					meshColor.Add(Color.red);
					meshColor.Add(Color.red);
					meshColor.Add(Color.red);
					// Two triangles per tile, right–front–origin and front–left–origin, are both
					// wound clockwise on screen, so the whole diamond faces one way.
					triangles.Add(vertIndex + 1);
					triangles.Add(vertIndex + 2);
					triangles.Add(vertIndex);

					triangles.Add(vertIndex + 2);
					triangles.Add(vertIndex + 3);
					triangles.Add(vertIndex);	
					
					
					vertIndex += 4;
					x += tileScaleWidthHalf;
					y += farY;
				}
			}
			
			// Each tile adds four vertices and six indices, so a 10 by 6 grid gives 240 vertices
			// and 360 indices.
			mesh.vertices = vertices.ToArray();
			mesh.uv = uvs.ToArray();
			mesh.triangles = triangles.ToArray();
			mesh.colors = meshColor.ToArray();
			mesh.RecalculateNormals();

			// Uses an additive shader over the red vertex colours, drawn on the "tile" sorting
			// layer.
			meshRenderer.material = new Material(Shader.Find("Particles/Additive"));
			meshRenderer.sortingLayerName = "tile";
		}
		#endregion
	}
}
