/*
 * Builds and maintains an isometric tile grid for placing units on a map. It creates one mesh quad
 * and one PolygonCollider2D per tile, a single-quad preview that shows whether a unit's footprint
 * fits, and per-tile height, type and stacking updates when units are placed or removed. A lazily
 * created singleton holds the map, the grid object, the collider list and the preview object. The
 * collider list is indexed in the same order as map.MapTile.Tiles. CreateCasualGrid must run
 * before UpdatePreviewOnGrid and RemoveTileType, because both read the map it stores, and
 * UpdateTile and RemoveTileType keep the colliders in step through UpdateGrid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.GameBundle.Map;
using Game.CasualBundle.DataModel.Building.House;
using Game.GameBundle.DataModel.Unit;
using Game.CasualBundle.DataModel;
using Game.CasualBundle.DataModel.Building;
using Game.CasualBundle.DataModel.Building.Plant;

namespace Game.CasualBundle.Helper
{
    /// <summary>
    /// Singleton helper; Destroy resets the static instance so the next Instance access starts from
    /// an empty state.
    /// </summary>
    public class CasualGrid
    {
        /// <summary>
        /// Map captured by CreateCasualGrid; UpdatePreviewOnGrid and RemoveTileType read it, so it
        /// is null until the grid has been built.
        /// </summary>
        private MapWorld mMap;
        /// <summary>
        /// Owns the grid mesh, its renderer and every tile collider created by CreateCasualGrid and
        /// UpdateGrid.
        /// </summary>
        private UnityEngine.GameObject GridShow;   //网格
        private UnityEngine.Material mGridMaterial;
        /// <summary>
        /// Vertex colour for the preview quad: white at 50% alpha.
        /// </summary>
        private Color halfAlpha = new Color(1, 1, 1, 0.5f);
        /// <summary>
        /// One collider per tile, where slot i belongs to map.MapTile.Tiles[i]; UpdateGrid swaps
        /// entries in place so this alignment is kept.
        /// </summary>
        private List<UnityEngine.Collider2D> allTileCollide;
        private static CasualGrid instance;
        /// <summary>
        /// Created on first use by UpdatePreviewOnGrid and reused afterwards.
        /// </summary>
        private GameObject PreviewGrid;

        /// <summary>
        /// Starts with an empty collider list that CreateCasualGrid fills.
        /// </summary>
        public CasualGrid()
        {
            this.allTileCollide = new List<Collider2D>();
        }

        /// <summary>
        /// Created on first access and set back to null by Destroy.
        /// </summary>
        public static CasualGrid Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CasualGrid();
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns the field itself, not a copy, so callers see later replacements made by
        /// UpdateGrid, and null after Destroy.
        /// </summary>
        public List<Collider2D> AllTileCollide
        {
            get
            {
                return this.allTileCollide;
            }
        }

        /// <summary>
        /// Fetches the material once and caches it, so the grid and the preview share the same
        /// material.
        /// </summary>
        private Material CreateGridMaterial()
        {
            if (mGridMaterial == null)
            {
                mGridMaterial = Service.FurnitureResource.Instance.GetGridMaterial();
            }
            return mGridMaterial;
        }

        /// <summary>
        /// Builds one mesh holding every tile of the map as a 64x32 diamond centred on tile.Point,
        /// with a matching collider per tile added to the same object in tile order. The order
        /// matters because UpdateGrid and UpdatePreviewOnGrid find a tile by index.
        /// </summary>
        public GameObject CreateCasualGrid(MapWorld map)
        {
            this.GridShow = new GameObject("Grid Show");
            var meshFilter = this.GridShow.AddComponent<MeshFilter>();
            var meshRenderer = this.GridShow.AddComponent<MeshRenderer>();
            meshRenderer.material = CreateGridMaterial();
            UnityEngine.Mesh mesh = meshFilter.mesh;
            mesh.Clear();

            this.mMap = map;
            var vertices = new List<Vector3>();
            var uvs = new List<UnityEngine.Vector2>();
            var triangles = new List<int>();

            //delete all tile collide
            foreach (Collider2D coll2d in this.allTileCollide)
            {
                // Removes colliders from an earlier build so the list can be refilled in step with
                // this map's tiles.
                GameObject.Destroy(coll2d);
            }
            this.allTileCollide.Clear();

            for (int i = 0; i < map.MapTile.Tiles.Length; i++)
            {
                // Tile i's four vertices start at 4*i. For example, tile 2 uses vertices 8 to 11
                // and the triangles (8,9,10) and (8,10,11).
                int startVertices = vertices.Count;
                Tile tile = map.MapTile.Tiles[i];
                // Corners in order: top, right, bottom, left, each 16 up or down and 32 across
                // from the tile point.
                Vector3 v1 = new Vector3(tile.Point.x, tile.Point.y + 16);
                Vector3 v2 = new Vector3(tile.Point.x + 32, tile.Point.y);
                Vector3 v3 = new Vector3(tile.Point.x, tile.Point.y - 16);
                Vector3 v4 = new Vector3(tile.Point.x - 32, tile.Point.y);

                //add collider to tile
                var collider = this.GridShow.AddComponent<PolygonCollider2D>();
                // The implicit Vector3-to-Vector2 conversion drops z; the collider uses the same
                // diamond as the mesh.
                Vector2[] points = { v1, v2, v3, v4 };
                collider.points = points;
                this.allTileCollide.Add(collider);

                vertices.Add(v1);
                vertices.Add(v2);
                vertices.Add(v3);
                vertices.Add(v4);

                // Maps each tile to the first third of the texture horizontally; the preview uses
                // the middle and right thirds.
                uvs.Add(new Vector2(0f, 0f));
                uvs.Add(new Vector2(1f / 3f, 0));
                uvs.Add(new Vector2(1f / 3f, 1));
                uvs.Add(new Vector2(0, 1));

                // Two triangles, (0,1,2) and (0,2,3), relative to this tile's first vertex, cover
                // the diamond.
                triangles.Add(startVertices);
                triangles.Add(startVertices + 1);
                triangles.Add(startVertices + 2);
                triangles.Add(startVertices);
                triangles.Add(startVertices + 2);
                triangles.Add(startVertices + 3);
            }

            mesh.vertices = vertices.ToArray();
            mesh.uv = uvs.ToArray();
            mesh.triangles = triangles.ToArray();
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            // Draws on the backEffect sorting layer, below the preview, which uses frontEffect.
            meshRenderer.sortingLayerName = "backEffect";
            GridShow.layer = 9;
            return this.GridShow;
        }

        /// <summary>
        /// Unity defers the destruction to the end of the frame, and the tile colliders go with the
        /// object.
        /// </summary>
        public void DestroyCasualGrid()
        {
            if (this.GridShow != null)
            {
                GameObject.Destroy(this.GridShow);
            }
        }

        public void DestroyCasualPreviewGrid()
        {
            if (this.PreviewGrid != null)
            {
                GameObject.Destroy(this.PreviewGrid);
            }
        }

        /// <summary>
        /// Replaces one tile's collider with a diamond raised by 16 per height level, so the hit
        /// area follows the tile's current height. For example, Height 2 lifts every point by 32.
        /// </summary>
        private void UpdateGrid(MapWorld map, Tile atTile)
        {
            if (this.GridShow == null)
            {
                return;
            }

            // The index x * Height + y must match the order CreateCasualGrid added colliders, which
            // follows map.MapTile.Tiles, so this map must be the one the grid was built from.
            int atVertex = atTile.x * map.MapTile.Height + atTile.y;
            var previousCollider = this.allTileCollide[atVertex];

            
            Vector3 v1 = new Vector3(atTile.Point.x, atTile.Point.y + 16 + 16 * atTile.Height);
            Vector3 v2 = new Vector3(atTile.Point.x + 32, atTile.Point.y + 16 * atTile.Height);
            Vector3 v3 = new Vector3(atTile.Point.x, atTile.Point.y - 16 + 16 * atTile.Height);
            Vector3 v4 = new Vector3(atTile.Point.x - 32, atTile.Point.y + 16 * atTile.Height);

            //add collider to tile
            PolygonCollider2D collider = this.GridShow.AddComponent<PolygonCollider2D>();
            Vector2[] points = { v1, v2, v3, v4 };
            collider.points = points;

            this.allTileCollide[atVertex] = collider;

            GameObject.Destroy(previousCollider);
        }

        /// <summary>
        /// Moves the preview quad and the unit to the tile under pos, rotated by addDirection, and
        /// returns whether every footprint tile can take the unit. Once the bounds check passes, it
        /// rewrites unit.OnTiles, unit.Tile, the unit's position and its Direction even when it
        /// returns false.
        /// </summary>
        public bool UpdatePreviewOnGrid(BaseCasualUnit unit, Vector3 pos, int addDirection = 0)
        {
            if (this.PreviewGrid == null)
            {
                this.PreviewGrid = new GameObject("Preview Grid");
            }
            // Components are added only when missing, so repeated calls reuse one mesh and one
            // renderer.
            MeshFilter meshFilter = this.PreviewGrid.GetComponent<MeshFilter>();
            if(meshFilter == null)
            {
                meshFilter = this.PreviewGrid.AddComponent<MeshFilter>();
            }
            var mesh = meshFilter.mesh;

            MeshRenderer meshRenderer = this.PreviewGrid.GetComponent<MeshRenderer>();
            if(meshRenderer == null)
            {
                meshRenderer = this.PreviewGrid.AddComponent<MeshRenderer>();
            }
            meshRenderer.material = CreateGridMaterial();
            // No tile under pos returns false before the unit or the mesh is touched.
            Tile moveTile = mMap.MapTile.GetTileByPoint(pos);
            if (moveTile == null)
                return false;

            // For directions 0 and 2, the x extent (stored as "left") comes from WidthRightData
            // and the y extent from WidthLeftData. For directions 1 and 3, the swap below reverses
            // this.
            var OriginalWidthLeftData = unit.WidthRightData;
            var OriginalWidthRightData = unit.WidthLeftData;
            // The direction wraps by one step: 3+1 gives 0 and 0-1 gives 3. A stored Direction of
            // -1 is treated as 0.
            int TempDir = unit.Direction + addDirection;
            if(unit.Direction == -1)
            {
                //就預設
                TempDir = 0;
            }
            if (TempDir < 0)
            {
                TempDir = 3;
            }
            else if(TempDir > 3)
            {
                TempDir = 0;
            }
            if(TempDir == 1 || TempDir == 3)
            {
                OriginalWidthRightData = unit.WidthRightData;
                OriginalWidthLeftData = unit.WidthLeftData;
            }
            
            
            // Offset from the anchor tile to the footprint centre, used for Center-anchored units.
            // Example: left extent 3, right extent 1 gives ((0.5 - 0) * 64, (0 + 0.5) * 32) = (32,
            // 16).
            Vector3 disXY = new Vector3(((OriginalWidthLeftData - 1) / 4f - (OriginalWidthRightData - 1) / 4f) * 64, ((OriginalWidthRightData - 1) / 4f + (OriginalWidthLeftData - 1) / 4f) * 32);


            // Filled by the corner tests in the loop: index 0 is the far top corner, 1 the right,
            // 2 the anchor tile's bottom, and 3 the left.
            Vector3[] vertices = new Vector3[4];
            var uvs = new List<Vector2>();
            var triangles = new List<int>();
            var color = new List<Color>();
          
            // A footprint that would run below index 0 on x or y is rejected here, before the mesh
            // or the unit changes.
            if (moveTile.x - OriginalWidthLeftData + 1 < 0 || moveTile.y - OriginalWidthRightData + 1 < 0)
                return false;

            // From this point the unit is updated whether or not the footprint fits.
            mesh.Clear();
            unit.OnTiles.Clear();
            bool value = true;
            // Every footprint tile must have the same height as the anchor tile.
            var moveTileHeight = moveTile.Height;
            // The anchor is the footprint's highest x and y corner; the loops walk back toward
            // lower indices.
            for (int x = moveTile.x; x >= 0 && x >= (moveTile.x - OriginalWidthLeftData + 1); x--)
            {
                for (int y = moveTile.y; y >= 0 && y >= (moveTile.y - OriginalWidthRightData + 1); y--)
                {
                    int vertexID = x * mMap.MapTile.Height + y;
                    // Offsets are relative to the anchor, because the preview object is placed at
                    // the anchor point. For example, x one below the anchor with the same y gives
                    // (32, 16).
                    float tileX = (moveTile.x - x - (moveTile.y - y)) * 32;
                    float tileY = ((moveTile.y - y) + (moveTile.x - x)) * 16;

                    // Uses the same x * Height + y indexing as the collider list.
                    Tile toWallTile = mMap.MapTile.Tiles[vertexID];
                    var tH = toWallTile.Height;
                    unit.OnTiles.Add(toWallTile);

                    Vector3 v1 = new Vector3(tileX, tileY + 16);      //上
                    Vector3 v2 = new Vector3(tileX + 32, tileY);     //右
                    Vector3 v3 = new Vector3(tileX, tileY - 16);     //下
                    Vector3 v4 = new Vector3(tileX - 32, tileY);     //左

                    if (toWallTile.Type == TileType.BLOCK || toWallTile.Type == TileType.THROUGH 
                       || toWallTile.canPlaceDecorate == false || moveTileHeight != tH)   //如果類型已經設置就不能放置
                    {
                        value = false;
                    }

                    // The anchor tile supplies the quad's bottom corner.
                    if (x == moveTile.x && y == moveTile.y)  //中間軸心
                    {
                        vertices[2] = v3;
                    }

                    // The tile at the far x end in the anchor's row supplies the right corner.
                    if (x == 0 || (x == (moveTile.x - OriginalWidthLeftData + 1)))
                    {
                        if (y == moveTile.y)
                        {
                            vertices[1] = v2;
                        }
                    }
                    // The tile at the far y end in the anchor's column supplies the left corner.
                    if (y == 0 || (y == (moveTile.y - OriginalWidthRightData + 1)))
                    {
                        if (x == moveTile.x)
                        {
                            vertices[3] = v4;
                        }
                    }

                    // The tile at both far ends supplies the top corner.
                    if (x == 0 || (x == (moveTile.x - OriginalWidthLeftData + 1)))
                    {
                        if (y == 0 || (y == (moveTile.y - OriginalWidthRightData + 1)))
                        {
                            vertices[0] = v1;
                        }
                    }
                }
            }

            // toHeight stays 0 when placement fails, so the preview and the unit are drawn at
            // ground level; a valid spot lifts them by 16 per height level.
            int toHeight = 0;
            if (value)
            {
                // A valid footprint samples the right third of the texture; an invalid one samples
                // the middle third.
                uvs.Add(new Vector2(2f / 3f, 0));
                uvs.Add(new Vector2(1f, 0));
                uvs.Add(new Vector2(1f, 1));
                uvs.Add(new Vector2(2f / 3f, 1));
                toHeight = moveTileHeight;
            }
            else
            {
                uvs.Add(new Vector2(1f / 3f, 0));
                uvs.Add(new Vector2(2f / 3f, 0));
                uvs.Add(new Vector2(2f / 3f, 1));
                uvs.Add(new Vector2(1f / 3f, 1));
            }

            color.Add(halfAlpha);
            color.Add(halfAlpha);
            color.Add(halfAlpha);
            color.Add(halfAlpha);

            // The whole footprint is drawn as one quad made from the four gathered corners.
            triangles.Add(0);
            triangles.Add(1);
            triangles.Add(2);
            triangles.Add(0);
            triangles.Add(2);
            triangles.Add(3);

            mesh.vertices = vertices;
            
            mesh.uv = uvs.ToArray();
            mesh.triangles = triangles.ToArray();
            mesh.colors = color.ToArray();
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            // Drawn on frontEffect with sortingOrder 1, above the grid on backEffect.
            meshRenderer.sortingLayerName = "frontEffect";
            meshRenderer.sortingOrder = 1;
           
            this.PreviewGrid.transform.position = new Vector3(moveTile.Point.x, moveTile.Point.y + 16 * toHeight);

            // By default the unit sits on the anchor tile's point.
            float tmpTest = moveTile.Point.x;
            float tmpTest2 = moveTile.Point.y;

            // Only Center-anchored units are shifted to the footprint centre; others sit on the
            // anchor point.
            if (unit.mStartPoint == UnitPoint.Center)
            {
                tmpTest = moveTile.Point.x + disXY.x;
                tmpTest2 = moveTile.Point.y + disXY.y;
            }
            unit.Object.transform.position = new Vector3(tmpTest, tmpTest2 + 16 * toHeight);
            unit.Tile = moveTile;
            // The stored direction -1 is normalised to 0; otherwise the wrapped preview direction
            // is stored.
            if (unit.Direction == -1)
            {
                unit.Direction = 0;
            }
            else
            {
                unit.Direction = TempDir;
            }
            return value;
        }

        /// <summary>
        /// 放置在上面後更新grid
        /// </summary>
        /// <param name="map"></param>
        /// <param name="unit"></param>
        public void UpdateTile(MapWorld map, BaseCasualUnit unit)
        {
            // Commits a placement at unit.Tile: for each footprint tile it raises the height,
            // pushes a tile type, stacks the unit on AddonFurnitures and rebuilds the collider.
            // The x and y extents match UpdatePreviewOnGrid for every direction.
            Tile moveTile = unit.Tile;
            var WidthRightData = unit.WidthRightData;
            var WidthLeftData = unit.WidthLeftData;
            if (unit.Direction == 1 || unit.Direction == 3)
            {
                WidthLeftData = unit.WidthRightData;
                WidthRightData = unit.WidthLeftData;
            }

            // The height rises before the type switch, so it applies to any unit type. Only
            // FURNITURE and BUILDING add the tile to OnTiles and refresh its collider.
            int addHeight = unit.Height;

            unit.OnTiles.Clear();
            for (int x = moveTile.x; x >= 0 && x >= (moveTile.x - WidthRightData + 1); x--)
            {
                for (int y = moveTile.y; y >= 0 && y >= (moveTile.y - WidthLeftData + 1); y--)
                {
                    int vertexID = x * map.MapTile.Height + y;

                    Tile toWallTile = map.MapTile.Tiles[vertexID];
                    toWallTile.Height += addHeight;
                    switch (unit.Type)
                    {
                        case UnitType.FURNITURE:
                            // TopType picks whether the unit's top surface is walkable (NORMAL) or
                            // not (THROUGH), and whether more can be placed on it.
                            switch (unit.TopType)
                            {
                                case UnitTopType.Walkable_Placable:
                                    toWallTile.AddTypeList(TileType.NORMAL, true);
                                    break;

                                case UnitTopType.Walkable_Unplacable:
                                    toWallTile.AddTypeList(TileType.NORMAL, false);
                                    break;

                                case UnitTopType.NoneWalkable_Placable:
                                    toWallTile.AddTypeList(TileType.THROUGH, true);
                                    break;

                                case UnitTopType.NoneWalkable_Unplacable:
                                    toWallTile.AddTypeList(TileType.THROUGH, false);
                                    break;
                            }

                            unit.OnTiles.Add(toWallTile);
                            // The unit that was on top loses collision and is marked as below; the
                            // new unit becomes the last entry and so the top of the stack.
                            if (toWallTile.AddonFurnitures.Count > 0)
                            {
                                BaseCasualUnit unitOn = (BaseCasualUnit)toWallTile.AddonFurnitures[toWallTile.AddonFurnitures.Count - 1];
                                unitOn.TurnCollide(false);
                                unitOn.IsBelow = true;
                            }
                            toWallTile.AddonFurnitures.Add(unit);

                            // Called after the height change, so the collider is rebuilt at the
                            // new height.
                            UpdateGrid(map, toWallTile);
                            break;

                        case UnitType.BUILDING:
                            var building = (BuildingUnit)unit;
                            if (building is House)
                            {
                                var house = (House)building;
                                // A finished house blocks its outer ring and leaves its interior
                                // walkable and placable. Unfinished houses block every tile but
                                // stay placable.
                                if (building.ConstructionState == BuildingState.Finished)
                                {
                                    // Outer ring: a tile on any edge of the footprint.
                                    if (x == moveTile.x || y == moveTile.y || x == moveTile.x - WidthRightData + 1 || y == moveTile.y - WidthLeftData + 1)
                                    {
                                        if (!house.IsLock)
                                        {
                                            bool isEntrance = false;
                                            // For odd directions, the entrance is the two edge
                                            // tiles at x = anchor-6 and anchor-7 on the anchor's y
                                            // row. For even directions, it is y = anchor-6 and
                                            // anchor-7 in the anchor's x column. For example,
                                            // anchor (20,20) at direction 0 leaves (20,14) and
                                            // (20,13) walkable.
                                            if (unit.Direction % 2 == 1)
                                            {
                                                if (x == moveTile.x - 6 || x == moveTile.x - 7)
                                                {
                                                    if (y == moveTile.y)
                                                    {
                                                        isEntrance = true;
                                                    }
                                                }
                                            }
                                            if (!isEntrance && unit.Direction % 2 == 0)
                                            {
                                                if (y == moveTile.y - 6 || y == moveTile.y - 7)
                                                {
                                                    if (x == moveTile.x)
                                                    {
                                                        isEntrance = true;
                                                    }
                                                }
                                            }

                                            if (isEntrance)
                                            {
                                                toWallTile.AddTypeList(TileType.NORMAL, true);
                                            }
                                            else
                                            {
                                                toWallTile.AddTypeList(TileType.BLOCK, false);
                                            }
                                        }
                                        else
                                        {
                                            // A locked house blocks its whole outer ring, entrance
                                            // included.
                                            toWallTile.AddTypeList(TileType.BLOCK, false);
                                        }
                                    }
                                    else
                                    {
                                        toWallTile.AddTypeList(TileType.NORMAL, true);
                                    }
                                }
                                else
                                {
                                    toWallTile.AddTypeList(TileType.BLOCK, true);
                                }
                            }
                            else if (building is Plant)
                            {
                                // Plants block their tiles and cannot have anything placed on
                                // them.
                                toWallTile.AddTypeList(TileType.BLOCK, false);
                                Debug.Log("Plant");
                            }
                            else
                            {
                                // Other buildings block walking but stay placable.
                                toWallTile.AddTypeList(TileType.BLOCK, true);
                            }

                            unit.OnTiles.Add(toWallTile);
                            // Same stacking step as for furniture.
                            if (toWallTile.AddonFurnitures.Count > 0)
                            {
                                BaseCasualUnit unitOn = (BaseCasualUnit)toWallTile.AddonFurnitures[toWallTile.AddonFurnitures.Count - 1];
                                unitOn.TurnCollide(false);
                                unitOn.IsBelow = true;
                            }
                            toWallTile.AddonFurnitures.Add(unit);

                            UpdateGrid(map, toWallTile);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The height is lowered by the same unit.Height that UpdateTile added, and the tile's
        /// collider with it.
        /// </summary>
        public void RemoveTileType(BaseCasualUnit unit)
        {
            // Collects, without duplicates, the units left on top of tiles this unit vacated, to
            // decide which of them can become active again.
            var tempRemove = new List<BaseCasualUnit>();

            for (int i = 0; i < unit.OnTiles.Count; i++)
            {
                Tile t = unit.OnTiles[i];
                // The unit is taken off the stack and its height is subtracted before UpdateGrid
                // rebuilds the collider at the lower height.
                t.RemoveType();
                t.AddonFurnitures.Remove(unit);
                t.Height -= unit.Height;
                UpdateGrid(mMap, t);

                // An emptied tile has no unit to re-enable.
                if (t.AddonFurnitures.Count == 0)
                    continue;

                BaseCasualUnit topFixtureOccupied = (BaseCasualUnit)t.AddonFurnitures[t.AddonFurnitures.Count - 1];
                if (tempRemove.IndexOf(topFixtureOccupied) == -1)
                {
                    tempRemove.Add(topFixtureOccupied);
                }
            }

            // A candidate gets collision back and IsBelow cleared only when it is the last entry
            // on every tile it occupies. A unit still covered on any one tile stays disabled.
            for (int i = 0; i < tempRemove.Count; i++)
            {
                var allRemove = true;
                BaseCasualUnit selectFixture = tempRemove[i];
                for (int j = 0; j < tempRemove[i].OnTiles.Count; j++)
                {
                    Tile t = selectFixture.OnTiles[j];
                    BaseCasualUnit topFixtureOccupied = (BaseCasualUnit)t.AddonFurnitures[t.AddonFurnitures.Count - 1];
                    if (topFixtureOccupied != selectFixture)
                    {
                        allRemove = false;
                        break;
                    }
                }

                if (allRemove)
                {
                    selectFixture.TurnCollide(true);
                    selectFixture.IsBelow = false;
                }
            }
        }

        /// <summary>
        /// Recomputes the position of a Center-anchored unit from its stored tile and direction,
        /// using the tile's current Height. For example, an x extent of 2 and a y extent of 4 give
        /// an offset of ((1/4 - 3/4) * 64, (3/4 + 1/4) * 32) = (-32, 32).
        /// </summary>
        public void UpdatePivot(BaseCasualUnit unit)
        {
            if (unit.mStartPoint != UnitPoint.Center)
                return;

            Tile moveTile = unit.Tile;
            var WidthRightData = unit.WidthRightData;
            var WidthLeftData = unit.WidthLeftData;
            // Applies the same direction swap as UpdateTile, so the offset matches the footprint
            // that was committed.
            if (unit.Direction == 1 || unit.Direction == 3)
            {
                WidthLeftData = unit.WidthRightData;
                WidthRightData = unit.WidthLeftData;
            }

            Vector3 disXY = new Vector3(((WidthRightData - 1) / 4f - (WidthLeftData - 1) / 4f) * 64, ((WidthLeftData - 1) / 4f + (WidthRightData - 1) / 4f) * 32);
            unit.Object.transform.position = new Vector3(moveTile.Point.x + disXY.x, moveTile.Point.y + disXY.y + 16 * moveTile.Height);
            
        }

        /// <summary>
        /// Destroys both grid objects and drops the collider list, then clears the singleton so the
        /// next Instance access builds a new helper.
        /// </summary>
        public void Destroy()
        {
            DestroyCasualGrid();
            DestroyCasualPreviewGrid();
            if (this.allTileCollide != null)
            {
                this.allTileCollide.Clear();
                this.allTileCollide = null;
            }
            instance = null;
        }
    }
}
