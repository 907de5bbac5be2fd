/*
 * Finds a short walking path between two grid tiles by greedy descent rather than full search.
 * From the start, it repeatedly looks at the walkable neighbours from FindPathCellAround, of which
 * there are at most eight. It steps to the one with the smallest Manhattan distance to the end. A
 * neighbour counts as walkable when it is inside the grid, its type is below BLOCK and its height
 * is within mMaxHeight of the current tile. The walk stops at the end tile, after 40 steps, or
 * when no neighbour is at least as close, so the returned path can stop short of the target.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.GameBundle.DataModel.Unit;

namespace Game.GameBundle.Map
{
	/// <summary>
	/// <b>地圖路徑尋找器</b>
	/// <p>地圖路徑尋找器</p>
	/// </summary>
	public class MapPathFinder
	{
		#region 參數宣告
		// 地圖
		private MapWorld mMap;		
		// 地圖地磚
		private MapTile mMapTile;
		//每一格地塊最高可起跳的高低起伏
		private int mMaxHeight = 1;
		#endregion
		
		#region 建構式及解構式
		/// <summary>
		/// 初始化 <see cref="Game.GameBundle.Map.MapPathFinder"/> class.
		/// </summary>
		/// <typeparam name='MapWorld'>地圖</typeparam>
		/// <param MapWorld='map'>地圖.</param>
		public MapPathFinder(MapWorld map)
		{
			mMap = map;
			mMapTile = map.MapTile;
		}	

		/// <summary>
		/// 摧毀
		/// </summary>
		public void Destroy()
		{
			// Only the world reference is dropped; mMapTile stays, so FindPaths can still read the
			// grid afterwards.
			mMap = null;
		}
		#endregion
		
		#region 存取子
		public MapWorld Map
		{
			get
			{
				return mMap;
			}	
		}
		#endregion

		#region 公開函數
		/// <summary>
		/// 找尋路徑
		/// </summary>
		/// <typeparam name='PathTile[]'>路徑</typeparam>
		/// <param name='startX'>起點X軸</param>
		/// <param name='startY'>起點Y軸</param>
		/// <param name='endX'>終點X軸</param>
		/// <param name='endY'>終點Y軸</param>
		public PathTile[] FindPaths(int startX, int startY, int endX, int endY)
		{
			List<PathTile> pathTiles = new List<PathTile>();			
			int distance;
			// Requests farther apart than FIND_PATH_LENGTH return an empty array without touching
			// the grid. Otherwise distance also seeds the best distance for the walk.
			if ((distance = this.GetManhattanDistance(startX, startY, endX, endY)) > MapSettings.FIND_PATH_LENGTH)
			{
				return pathTiles.ToArray();
			}
			Tile startTile = mMapTile.GetTileByCoordinate(startX, startY);
			// Off-grid points come back null here, and the check below rejects them. It also
			// rejects an end tile whose type is BLOCK or later in the enum order; the start tile's
			// type is not checked.
			Tile endTile = mMapTile.GetTileByCoordinate(endX, endY);
			
			//不要求找無法行走的地方
			if (startTile == null || endTile == null
			    || endTile.Type >= TileType.BLOCK)
			{
				return pathTiles.ToArray();
			}
			
			int i;
			int tempIndex = 0;
			int tempX = startX;
			int tempY = startY;
			
			// The 40-step cap also bounds sideways steps at an unchanged distance, which could
			// otherwise alternate between tiles.
			while ((tempX != endX || tempY != endY) && pathTiles.Count < 40)
			{
				PathTile[] newPaths;
				if ((newPaths = this.FindPathCellAround(tempX, tempY)).Length > 0)
				{
					// The scan runs from the last candidate backward, and tempIndex restarts at -1
					// on each step. Candidates come as up, right, down, left, then diagonals, so
					// on a tie a diagonal wins. For example, from (0,0) toward (3,2), the distance
					// is 5: up and right give 4, but up-right gives 3 and is taken.
					for (i = newPaths.Length - 1, tempIndex = -1; i >= 0; i--)
					{
						int dis;
						if ((dis = GetManhattanDistance(newPaths[i].Tile.x, newPaths[i].Tile.y, endX, endY)) <= distance)
						{
							if (dis != distance)
							{
								// distance only ever decreases, so a later step can move sideways
								// at the same distance but never away from the end.
								distance = dis;
								tempIndex = i;
							}
							else
							{
								// A tie at the current best distance keeps the earlier candidate,
								// or takes this tile when there is none yet.
								tempIndex = tempIndex >= 0 ? tempIndex : i;
							}
						}					
					}
					
					if (tempIndex >= 0)
					{
						tempX = newPaths[tempIndex].Tile.x;
						tempY = newPaths[tempIndex].Tile.y;
						pathTiles.Add(newPaths[tempIndex]);
					}
					else
					{
						// No neighbour is as close as the current best, so the walk ends here with
						// a partial path.
						break;
					}			
				}
				else
				{
					break;
				}
			}
			return pathTiles.ToArray();
		}
		#endregion
		
		#region 私掩函數
		/// <summary>
		/// 取得曼哈頓距離
		/// </summary>
		/// <typeparam name='int'>距離</typeparam>
		/// <param name='startX'>起點X軸</param>
		/// <param name='startY'>起點Y軸</param>
		/// <param name='endX'>終點X軸</param>
		/// <param name='endY'>終點Y軸</param>
		private int GetManhattanDistance(int startX, int startY, int endX, int endY)
		{
			// Counts straight grid steps, so a diagonal move toward the end lowers the distance by
			// 2.
			return Mathf.Abs(endX - startX) + Mathf.Abs(endY - startY);
		}
		
		/// <summary>
		/// 找尋四周路徑
		/// </summary>
		/// <typeparam name='PathTile[]'>四周路徑</typeparam>
		/// <param name='x'>提供X軸</param>
		/// <param name='y'>提供Y軸</param>
		private PathTile[] FindPathCellAround(int x, int y)
		{
			List<PathTile> pathTiles = new List<PathTile>();			
			Tile tile;
			PathTile pathTile;

			bool Up = true;
			bool Right = true;
			bool Down = true;
			bool Left = true;
			// The current tile is assumed to exist. FindPaths only calls this with the checked
			// start tile or with tiles that passed IsWalkable.
			int heigth = mMapTile.GetTileByCoordinate(x,y).Height;

			if (IsWalkable(tile = mMapTile.GetTileByCoordinate(x, y + 1),heigth))
			{
				pathTile = new PathTile();
				pathTile.Tile = tile;
				pathTile.Direction = UnitDirection.UP;
				pathTiles.Add(pathTile);
			}
			else
			{
				Up = false;
			}

			if (IsWalkable(tile = mMapTile.GetTileByCoordinate(x + 1, y),heigth))
			{
				pathTile = new PathTile();
				pathTile.Tile = tile;
				pathTile.Direction = UnitDirection.RIGHT;
				pathTiles.Add(pathTile);
			}
			else
			{
				Right = false;
			}

			if (IsWalkable(tile = mMapTile.GetTileByCoordinate(x, y - 1),heigth))
			{
				pathTile = new PathTile();
				pathTile.Tile = tile;
				pathTile.Direction = UnitDirection.DOWN;
				pathTiles.Add(pathTile);
			}
			else
			{
				Down = false;
			}

			if (IsWalkable(tile = mMapTile.GetTileByCoordinate(x - 1, y),heigth))
			{
				pathTile = new PathTile();
				pathTile.Tile = tile;
				pathTile.Direction = UnitDirection.LEFT;
				pathTiles.Add(pathTile);
			}
			else
			{
				Left = false;
			}

			// A diagonal is tried only when at least one of its two adjacent straight neighbours
			// is open, so a corner closed on both sides cannot be cut. With up blocked and right
			// open, up-right is still tried.
			if ( Up || Right ){
				if (IsWalkable(tile = mMapTile.GetTileByCoordinate(x + 1, y + 1),heigth))
				{
					pathTile = new PathTile();
					pathTile.Tile = tile;
					pathTile.Direction = UnitDirection.UP_RIGHT;
					pathTiles.Add(pathTile);
				}
			}

			if ( Right || Down ){
				if (IsWalkable(tile = mMapTile.GetTileByCoordinate(x + 1, y - 1),heigth))
				{
					pathTile = new PathTile();
					pathTile.Tile = tile;
					pathTile.Direction = UnitDirection.DOWN_RIGHT;
					pathTiles.Add(pathTile);
				}
			}

			if ( Down || Left ){
				if (IsWalkable(tile = mMapTile.GetTileByCoordinate(x - 1, y - 1),heigth))
				{
					pathTile = new PathTile();
					pathTile.Tile = tile;
					pathTile.Direction = UnitDirection.DOWN_LEFT;
					pathTiles.Add(pathTile);
				}
			}

			if ( Left || Up ){
				if (IsWalkable(tile = mMapTile.GetTileByCoordinate(x - 1, y + 1),heigth))
				{
					pathTile = new PathTile();
					pathTile.Tile = tile;
					pathTile.Direction = UnitDirection.UP_LEFT;
					pathTiles.Add(pathTile);
				}	
			}
					
			// The order matters for FindPaths' tie breaking: straight neighbours come first and
			// diagonals after.
			return pathTiles.ToArray();
		}

		/// <summary>
		/// 是否可行走
		/// </summary>
		/// <typeparam name='bool'>是否可行走</typeparam>
		/// <param name='tile'>地磚</param>
		private bool IsWalkable(Tile tile,int height)
		{
			// Height is compared with the tile being left, not with the start tile. With
			// mMaxHeight at 1, a step from height 2 to 3 passes and 2 to 4 does not.
			return tile != null && tile.Type < TileType.BLOCK && Mathf.Abs (tile.Height - height) <= mMaxHeight;
		}
		#endregion
	}

}
