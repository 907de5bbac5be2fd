/*
 * Builds the ground-hugging mesh of a danger-area effect on an isometric tile map, and walks tiles
 * along a facing direction to find how far a unit can move. updateDangerAreaFX clips the area
 * polygon against each tile diamond in its bound and collects corner, crossing and inner points
 * per tile in a TileInfo. It fans those points into triangles raised by tile height, adds vertical
 * skirts where a tile stands above a neighbour, and writes UVs chosen by the
 * AreaFXTextureMoveType. For circle and crescent types, AddPairPoints, FinishPairPoints and
 * CreatePathOfCycle group radial crossings and triangulate each tile from one chosen vertex.
 * GetTilePassByAngle steps tile to tile along a ray, then trims its list at the point
 * GotoPointByPass reaches before a height jump or a blocked probe from GetPlayerAroundPoint.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

using Game.GameBundle.DataModel.Unit;
using Components;
using Game.GameBundle.Map;

namespace Libraries.Expands
{
    // 把所有IsoMap 有關的功能符在這裡
    public class IsoMapForCloudWalker
    {
        /// <summary>
        /// Convenience overload that takes the unit's Position as the reference point and the
        /// Height of the unit's Tile as the reference height, then forwards every other argument
        /// unchanged.
        /// </summary>
        public static GameObject updateDangerAreaFX(BaseUnit unit, GameObject DangerArea, float ellispeAngle, Material material, Material frameMat, MapTile mMapTile, List<Vector2> polyPoints, List<Vector2> isoPoints, int upHigh, int downHigh, AreaFXTextureMoveType type)
        {
            return updateDangerAreaFX(unit.Position, unit.Tile.Height, DangerArea, ellispeAngle, material, frameMat, mMapTile, polyPoints, isoPoints, upHigh, downHigh, type);
        }
        /// <summary>
        /// Rebuilds the mesh on DangerArea, creating the object and its components when absent, and
        /// returns it so the caller can keep passing the same object back. polyPoints is the area
        /// outline in world space, isoPoints only sets the tile bound to scan, and upHigh/downHigh
        /// limit how far above or below posTileHeight a tile may be and still be covered.
        /// </summary>
        public static GameObject updateDangerAreaFX(Vector2 pos, int posTileHeight, GameObject DangerArea, float ellispeAngle, Material material, Material frameMat, MapTile mMapTile, List<Vector2> polyPoints, List<Vector2> isoPoints, int upHigh, int downHigh, AreaFXTextureMoveType type)
        {
            // A null DangerArea makes a fresh, unparented object; every later step reuses its
            // components, so repeated calls on one object only replace the geometry.
            if (DangerArea == null)
            {
                DangerArea = new GameObject("Danger Area");
            } //end if

            MeshFilter mf = DangerArea.GetComponent<MeshFilter>();
            if (mf == null)
            {
                mf = DangerArea.AddComponent<MeshFilter>();
            }

    

            // Unity's MeshFilter.mesh hands back a mesh instance owned by this filter, and it is
            // cleared and refilled further down rather than replaced, so a later call overwrites
            // the previous shape in place.
            Mesh mesh = mf.mesh;   //initialise meshfilter's future mesh

            MeshRenderer mr = DangerArea.GetComponent<MeshRenderer>();
            if (mr == null)
            {
                mr = DangerArea.AddComponent<MeshRenderer>();
            }
            // Materials are set up only when the renderer does not already hold exactly two, so a
            // renderer kept across calls keeps its material instances. Slot 0 gets a new copy of
            // material, so per-object changes to it leave the passed asset untouched; slot 1 uses
            // frameMat as given. The mesh has one submesh, and Unity draws the extra material over
            // the same triangles.
            if (mr.materials.Length != 2)
            {
                mr.material = null;
                mr.materials = new Material[2];
                List<Material> mrAry = new List<Material>();
                mrAry.Add(new Material(material));
                mrAry.Add(frameMat);
                mr.materials = mrAry.ToArray();
            }

            // The scan covers every tile coordinate in the inclusive bound of isoPoints;
            // polyPoints alone decides what is drawn inside it.
            IsoTileBound iBound = IsoTools.GetIsoBoundInArea(isoPoints);

            // Accumulators for the whole mesh. Each tile builds its own MeshSet with indices
            // already offset by the vertex count at that point, and then appends it.
            List<Vector3> Mesh_vertices = new List<Vector3>();
            List<Vector2> Mesh_uvs = new List<Vector2>();
            List<int> Mesh_triangles = new List<int>();

            //clears mesh.
            mesh.Clear();

            // pTile is the tile under the first polygon point, set only for the circle and
            // crescent types; in the square types it stays null.
            Tile pTile = null;
            // newPointCheckCenter is the point distances and UVs are measured from; circleLength
            // is the span from it to the outer edge and is the divisor of every UV u value below.
            Vector2 newPointCheckCenter = Vector2.zero;
            Vector2 farPoint = Vector2.zero;
            float outLength = 0f, circleLength = 0f;
            // Each type reads polyPoints by position, so the caller must supply at least four
            // points for the square types and at least two (three for the full circle) for the
            // others.
            switch (type)
            {
                case AreaFXTextureMoveType.SQUARE_OUT:
                    {
                        // For the square types the centre is the midpoint of edge 0–1 and the far
                        // point the midpoint of edge 2–3, so circleLength is the depth of the
                        // square measured through its middle.
                        newPointCheckCenter = Vector2.Lerp(polyPoints[0], polyPoints[1], 0.5f);
                        farPoint = Vector2.Lerp(polyPoints[2], polyPoints[3], 0.5f);
                        outLength = IsoTools.GetIsoDistance(pos, newPointCheckCenter); //玩家到中心距離
                        circleLength = IsoTools.GetIsoDistance(newPointCheckCenter, farPoint); //中心到外圈距離
                    }
                    break;
                case AreaFXTextureMoveType.SQUARE_IN:
                    {
                        newPointCheckCenter = Vector2.Lerp(polyPoints[0], polyPoints[1], 0.5f);
                        farPoint = Vector2.Lerp(polyPoints[2], polyPoints[3], 0.5f);
                        outLength = IsoTools.GetIsoDistance(pos, newPointCheckCenter); //玩家到中心距離
                        circleLength = IsoTools.GetIsoDistance(newPointCheckCenter, farPoint); //中心到外圈距離
                    }
                    break;
                // In the crescent types polyPoints[0] is the centre and stays in the outline, and
                // polyPoints[1] gives the radius to the outer ring.
                case AreaFXTextureMoveType.CRESCENT_CIRCLE_OUT:
                    {
                        //因為都是點擊點為放心，因此最前面的格子是開始格
                        pTile = mMapTile.GetTileByPoint(polyPoints[0]);
                        newPointCheckCenter = polyPoints[0];
                        outLength = IsoTools.GetIsoDistance(pos, newPointCheckCenter); //玩家到中心距離
                        circleLength = IsoTools.GetIsoDistance(newPointCheckCenter, polyPoints[1]); //中心到外圈距離
                    }
                    break;
                case AreaFXTextureMoveType.CRESCENT_CIRCLE_IN:
                    {
                        //因為都是點擊點為放心，因此最前面的格子是開始格
                        pTile = mMapTile.GetTileByPoint(polyPoints[0]);
                        newPointCheckCenter = polyPoints[0];
                        outLength = IsoTools.GetIsoDistance(pos, newPointCheckCenter); //玩家到中心距離
                        circleLength = IsoTools.GetIsoDistance(newPointCheckCenter, polyPoints[1]); //中心到外圈距離
                    }
                    break;
                // The full-circle types use polyPoints[0] as the centre and then drop it, so the
                // remaining points form the ring on their own.
                case AreaFXTextureMoveType.FULL_CIRCLE_OUT:
                    {
                        //因為都是點擊點為放心，因此最前面的格子是開始格
                        pTile = mMapTile.GetTileByPoint(polyPoints[0]);
                        newPointCheckCenter = polyPoints[0];
                        // This removes the element from the caller's list itself, so the caller
                        // sees one point fewer after the call; the next line's polyPoints[0] is
                        // the first ring point.
                        polyPoints.Remove(polyPoints[0]);
                        outLength = IsoTools.GetIsoDistance(pos, newPointCheckCenter); //玩家到中心距離
                        circleLength = IsoTools.GetIsoDistance(newPointCheckCenter, polyPoints[0]); //中心到外圈距離
                    }
                    break;
                case AreaFXTextureMoveType.FULL_CIRCLE_IN:
                    {
                        //因為都是點擊點為放心，因此最前面的格子是開始格
                        pTile = mMapTile.GetTileByPoint(polyPoints[0]);
                        newPointCheckCenter = polyPoints[0];
                        polyPoints.Remove(polyPoints[0]);
                        outLength = IsoTools.GetIsoDistance(pos, newPointCheckCenter); //玩家到中心距離
                        circleLength = IsoTools.GetIsoDistance(newPointCheckCenter, polyPoints[0]); //中心到外圈距離
                    }
                    break;
            }

            // begin go over all tiles in the map and check whether they have any of the polygon points
            for (int x = (int)iBound.xMin; x <= iBound.xMax; x++)
            {
                // Both loops include their maximum, and each tile is handled independently apart
                // from the shared accumulators and vertex offsets.
                for (int y = (int)iBound.yMin; y <= iBound.yMax; y++)
                {
                    // Coordinates inside the bound may fall outside the map; such tiles come back
                    // null and are skipped.
                    Tile thisTile = mMapTile.GetTileByCoordinate(x, y);
                    bool check = false;

                    if (thisTile == null)
                        continue;

                    // Positive values mean the tile is below the reference height. Example:
                    // posTileHeight 5 and tile height 2 give 3, so with downHigh 2 the tile is
                    // skipped; tile height 8 gives -3 and is skipped when upHigh is below 3.
                    int heightInLayer = posTileHeight - thisTile.Height;
                    if (thisTile.Type == TileType.BLOCK || thisTile.Type == TileType.THROUGH || heightInLayer > downHigh || heightInLayer < -upHigh)
                        continue;

                    // The polygon array is rebuilt per tile; polyPoints itself does not change
                    // inside the scan.
                    Vector2[] VecAry = polyPoints.ToArray();
                    // A fresh TileInfo per tile holds this tile's corners, edge crossings and pair
                    // groups; its corner slots start at noUsePoint until set.
                    TileInfo thisInfo = new TileInfo();
                    // The four tile diamond corners come from the tile point plus the fixed
                    // offsets in MapSettings.TILE_CORNER, indexed 0 to 3 for the n, e, s and w
                    // corners used throughout.
                    Vector2 nFrameCorner = new Vector2(thisTile.Point.x + MapSettings.TILE_CORNER[0].x, thisTile.Point.y + MapSettings.TILE_CORNER[0].y);
                    Vector2 eFrameCorner = new Vector2(thisTile.Point.x + MapSettings.TILE_CORNER[1].x, thisTile.Point.y + MapSettings.TILE_CORNER[1].y);
                    Vector2 sFrameCorner = new Vector2(thisTile.Point.x + MapSettings.TILE_CORNER[2].x, thisTile.Point.y + MapSettings.TILE_CORNER[2].y);
                    Vector2 wFrameCorner = new Vector2(thisTile.Point.x + MapSettings.TILE_CORNER[3].x, thisTile.Point.y + MapSettings.TILE_CORNER[3].y);
                    // Each corner that lies inside the polygon is both recorded in its named slot,
                    // which later drives the skirt building, and added to allPoints for the top
                    // surface.
                    if (IsoTools.insidePoly(VecAry, nFrameCorner.x, nFrameCorner.y))
                    {
                        thisInfo.nPoint = nFrameCorner;
                        thisInfo.allPoints.Add(nFrameCorner);
                    }
                    if (IsoTools.insidePoly(VecAry, eFrameCorner.x, eFrameCorner.y))
                    {
                        thisInfo.ePoint = eFrameCorner;
                        thisInfo.allPoints.Add(eFrameCorner);
                    }
                    if (IsoTools.insidePoly(VecAry, sFrameCorner.x, sFrameCorner.y))
                    {
                        thisInfo.sPoint = sFrameCorner;
                        thisInfo.allPoints.Add(sFrameCorner);
                    }
                    if (IsoTools.insidePoly(VecAry, wFrameCorner.x, wFrameCorner.y))
                    {
                        thisInfo.wPoint = wFrameCorner;
                        thisInfo.allPoints.Add(wFrameCorner);
                    }

                    // Only the (x, y+1) and (x+1, y) neighbours feed the skirt heights; the other
                    // two lookups are not read below.
                    Tile cornerNWTile = mMapTile.GetTileByCoordinate(thisTile.x - 1, thisTile.y);
                    Tile cornerNETile = mMapTile.GetTileByCoordinate(thisTile.x, thisTile.y + 1);
                    Tile cornerSETile = mMapTile.GetTileByCoordinate(thisTile.x + 1, thisTile.y);
                    Tile cornerSWTile = mMapTile.GetTileByCoordinate(thisTile.x, thisTile.y - 1);
                    // seHeight is how far this tile stands above the (x, y+1) neighbour, set only
                    // when that neighbour exists and its type is ordered before BLOCK; otherwise
                    // it stays 0 and no skirt is built for that side.
                    if (cornerNETile != null && cornerNETile.Type < TileType.BLOCK)
                    {
                        thisInfo.seHeight = thisTile.Height-cornerNETile.Height;
                    }
                    if (cornerSETile != null && cornerSETile.Type < TileType.BLOCK)
                    {
                        thisInfo.swHeight = thisTile.Height-cornerSETile.Height;
                    }

                    // The tile diamond as a polygon, used to test whether outline vertices fall
                    // inside this tile.
                    Vector2[] frames = new Vector2[4] { nFrameCorner, eFrameCorner, sFrameCorner, wFrameCorner };
                    // Walks every outline segment P0→P1, with the last point wrapping to the first
                    // so the outline is closed.
                    for (int pIndex = 0; pIndex < polyPoints.Count; pIndex++)
                    {
                        Vector2 P0 = polyPoints[pIndex];
                        Vector2 P1;
                        //最後一個片段
                        if (pIndex == polyPoints.Count - 1)
                            P1 = polyPoints[0];
                        else
                            P1 = polyPoints[pIndex + 1];

                        thisInfo.tile = thisTile;

                        // Search tile edge cross point
                        Vector2 crossPoint = Vector2.zero;
                        // Each tile edge that a segment crosses contributes the crossing to that
                        // edge's list and to allPoints; an edge can collect several crossings from
                        // different segments.
                        if (MathX.Get2LinesCross(P0, P1, nFrameCorner, eFrameCorner, out crossPoint))
                        {
                            thisInfo.neEdge.Add(crossPoint);
                            thisInfo.allPoints.Add(crossPoint);
                        }
                        if (MathX.Get2LinesCross(P0, P1, eFrameCorner, sFrameCorner, out crossPoint))
                        {
                            thisInfo.seEdge.Add(crossPoint);
                            thisInfo.allPoints.Add(crossPoint);
                        }
                        if (MathX.Get2LinesCross(P0, P1, sFrameCorner, wFrameCorner, out crossPoint))
                        {
                            thisInfo.swEdge.Add(crossPoint);
                            thisInfo.allPoints.Add(crossPoint);
                        }
                        if (MathX.Get2LinesCross(P0, P1, wFrameCorner, nFrameCorner, out crossPoint))
                        {
                            thisInfo.nwEdge.Add(crossPoint);
                            thisInfo.allPoints.Add(crossPoint);
                        }

                        // A corner that equals an outline vertex exactly is added here if the
                        // inside test did not already record it; comparing against noUsePoint
                        // keeps it from being added twice.
                        if (thisInfo.nPoint == noUsePoint && P0 == nFrameCorner)
                        {
                            thisInfo.nPoint = nFrameCorner;
                            thisInfo.allPoints.Add(nFrameCorner);
                        }
                        if (thisInfo.ePoint == noUsePoint && P0 == eFrameCorner)
                        {
                            thisInfo.ePoint = eFrameCorner;
                            thisInfo.allPoints.Add(eFrameCorner);
                        }
                        if (thisInfo.sPoint == noUsePoint && P0 == sFrameCorner)
                        {
                            thisInfo.sPoint = sFrameCorner;
                            thisInfo.allPoints.Add(sFrameCorner);
                        }
                        if (thisInfo.wPoint == noUsePoint && P0 == wFrameCorner)
                        {
                            thisInfo.wPoint = wFrameCorner;
                            thisInfo.allPoints.Add(wFrameCorner);
                        }
                        bool addToFrame = false;
                        // An outline vertex inside this tile's diamond becomes a surface point,
                        // and addToFrame records that so it can join the current pair group below.
                        if (IsoTools.insidePoly(frames, P0.x, P0.y))
                        {
                            thisInfo.allPoints.Add(P0);
                            addToFrame = true;
                        }

                        
                        // Circle and crescent types also cut each tile with the spoke from P0 to
                        // the centre, so the surface gets vertices along radial lines and the
                        // radial UV varies smoothly across them.
                        if (type != AreaFXTextureMoveType.SQUARE_IN && type != AreaFXTextureMoveType.SQUARE_OUT && !check)
                        {
                            crossPoint = Vector2.zero;
                            // Each spoke crossing is stored like an outline crossing and also
                            // added to the open pair group, tagged with its edge code: 0 for n–e,
                            // 1 for e–s, 2 for s–w and 3 for w–n.
                            if (MathX.Get2LinesCross(P0, newPointCheckCenter, nFrameCorner, eFrameCorner, out crossPoint))
                            {
                                thisInfo.neEdge.Add(crossPoint);
                                thisInfo.allPoints.Add(crossPoint);
                                AddPairPoints(thisInfo, crossPoint, 0);
                            }
                            if (MathX.Get2LinesCross(P0, newPointCheckCenter, eFrameCorner, sFrameCorner, out crossPoint))
                            {
                                thisInfo.seEdge.Add(crossPoint);
                                thisInfo.allPoints.Add(crossPoint);
                                AddPairPoints(thisInfo, crossPoint, 1);
                            }
                            if (MathX.Get2LinesCross(P0, newPointCheckCenter, sFrameCorner, wFrameCorner, out crossPoint))
                            {
                                thisInfo.swEdge.Add(crossPoint);
                                thisInfo.allPoints.Add(crossPoint);
                                AddPairPoints(thisInfo, crossPoint, 2);
                            }
                            if (MathX.Get2LinesCross(P0, newPointCheckCenter, wFrameCorner, nFrameCorner, out crossPoint))
                            {
                                thisInfo.nwEdge.Add(crossPoint);
                                thisInfo.allPoints.Add(crossPoint);
                                AddPairPoints(thisInfo, crossPoint, 3);
                            }

                            // Code 5 marks an outline vertex rather than an edge crossing, so
                            // AddPairPoints stores the point without recording an edge.
                            if (addToFrame)
                                AddPairPoints(thisInfo, P0, 5);
                            // Closes the group opened during this segment, ordering its first two
                            // distinct points by distance to the centre, and arms the next segment
                            // to open a new group.
                            FinishPairPoints(thisInfo, newPointCheckCenter);
                        }
                    }

                    // Tiles that the polygon neither touches nor crosses contribute no geometry.
                    if (thisInfo.allPoints.Count == 0)
                        continue;

                    // thisSet is appended after this block in every case, so when no centre point
                    // is found it adds nothing to the mesh.
                    MeshSet thisSet = new MeshSet();
                    Vector2 newCenterPoint;
                    if (MathX.GetCenterPointInPoly(thisInfo.allPoints, out newCenterPoint))
                    {
                        // vertexStart is this tile's offset into the combined vertex list; every
                        // triangle index below is absolute, not local to the tile.
                        int vertexStart = Mesh_vertices.Count;
                        #region 底部內容
                        // Update Mesh
                        List<Vector2> newArrange = MathX.RearrangePoly(thisInfo.allPoints, newCenterPoint, 0);

                        // CircleOpPoint stays -1 for the square types, which only use fan
                        // triangles and never read it.
                        int CircleOpPoint = -1;
                        if (type != AreaFXTextureMoveType.SQUARE_IN && type != AreaFXTextureMoveType.SQUARE_OUT)
                        {
                            // OrderByDescending followed by Reverse gives ascending order, so
                            // element 0 is the point nearest the centre. Named corners get a key
                            // of 100, so they win only when every other point is at least that
                            // far.
                            Vector2 CircleSelecPoint = newArrange.OrderByDescending((Vector2 order) =>
                            {
                                Vector3 Current = order;
                                if (Current == thisInfo.nPoint || Current == thisInfo.ePoint || Current == thisInfo.sPoint || Current == thisInfo.wPoint)
                                    return 100;
                                return IsoTools.GetIsoDistance(order, newPointCheckCenter);
                            }).Reverse().ToList()[0];
                            // CircleOpPoint is the index, in the rearranged order, of the vertex
                            // chosen above.
                            CircleOpPoint = newArrange.IndexOf(CircleSelecPoint);

                            // Only in the tile under the first outline point is the centre
                            // appended as the last vertex; CreatePathOfCycle then fans around it
                            // instead of using the strip pattern.
                            if (pTile == thisInfo.tile)
                                newArrange.Add(newPointCheckCenter);
                        }

                        // Number of CreatePathOfCycle steps that add triangles: a quarter of the
                        // vertices, rounded up. Example: 6 vertices give 2, 5 give 2, 9 give 3.
                        int CircleMaxPoints = Mathf.CeilToInt(newArrange.Count / 4f);
                        int CircleFurtherIndex = 0;
                        bool odNum = true;
                        // With an even count the paired index sits exactly half way round.
                        // Example: 6 vertices and CircleOpPoint 1 give (1 + 3) % 6 = 4, and odNum
                        // stays true.
                        if (newArrange.Count % 2 == 0)
                        {
                            CircleFurtherIndex = (CircleOpPoint + newArrange.Count / 2) % newArrange.Count; 
                        }
                        else
                        {
                            // With an odd count the half step is truncated. Example: 5 vertices
                            // and CircleOpPoint 0 give (0 + 2) % 5 = 2, and odNum becomes false,
                            // which switches CreatePathOfCycle to its odd pattern.
                            CircleFurtherIndex = (CircleOpPoint + (int)(newArrange.Count / 2f)) % newArrange.Count;
                            odNum = false;
                        }

                        int[] CircleLastPoints0 = new int[2], CircleLastPoints1 = new int[2];
                        // The facing direction is 360 - ellispeAngle in degrees, turned to radians
                        // for Mathf.Cos and Mathf.Sin.
                        float angle = (360 - ellispeAngle) * Mathf.Deg2Rad;
                        // A point along the facing direction, scaled 64 across and 32 down to fit
                        // the 2:1 isometric view. Example: ellispeAngle 0 gives pos + (64, 0);
                        // ellispeAngle 90 gives 270 degrees, so pos + (0, -32).
                        Vector2 farCheckPoint = new Vector2(pos.x + Mathf.Cos(angle) * 64f, pos.y + Mathf.Sin(angle) * 32f);
                        for (int pIndex = 0; pIndex < newArrange.Count; pIndex++)
                        {
                            Vector2 thisPoint = newArrange[pIndex];
                            // Each height unit lifts a vertex 16 units in screen y, so a tile of
                            // height 3 is drawn 48 units higher than its flat position.
                            float setHeight = thisPoint.y + (thisInfo.tile.Height) * 16f;
                            thisSet.vertices.Add(new Vector2(thisPoint.x, setHeight));
                            // uvAngle is the facing direction turned 90 degrees, giving the
                            // sideways axis used by the square UVs.
                            float uvAngle = (360 - ellispeAngle + 90) * Mathf.Deg2Rad;

                            switch (type)
                            {
                                case AreaFXTextureMoveType.SQUARE_OUT:
                                    {
                                        // farEdge lies on the sideways line through this vertex,
                                        // and horiEdge is where that line meets the facing line
                                        // from pos, so horiLength is the vertex's sideways offset
                                        // from the facing axis.
                                        Vector2 farEdge = new Vector2(thisPoint.x + Mathf.Cos(uvAngle) * 64f, thisPoint.y + Mathf.Sin(uvAngle) * 32f);
                                        Vector2 horiEdge;
                                        MathX.Get2LinesCross(pos, farCheckPoint, thisPoint, farEdge, out horiEdge);
                                        float horiLength = IsoTools.GetIsoDistance(horiEdge, thisPoint);
                                        Vector2 farCircleEdge;
                                        // farCircleEdge is where the same sideways line meets
                                        // outline edge 1–2, so circleLength2 is the half-width
                                        // available at that depth and scales the v coordinate.
                                        MathX.Get2LinesCross(horiEdge, thisPoint, polyPoints[1], polyPoints[2], out farCircleEdge);
                                        float circleLength2 = IsoTools.GetIsoDistance(horiEdge, farCircleEdge);
                                        float outLength2 = IsoTools.GetIsoDistance(horiEdge, newPointCheckCenter);
                                        // u reduces to outLength2 / circleLength. Example:
                                        // circleLength 128 and outLength2 32 give 1 - 96/128 =
                                        // 0.25. v maps the sideways offset around 0.5, so
                                        // horiLength 20 with circleLength2 40 gives 0.75.
                                        thisSet.uvs.Add(new Vector2(1f - ((circleLength - outLength2) / circleLength), horiLength / circleLength2 / 2 + 0.5f));

                                        // Fan triangulation from vertex 0: each inner vertex i
                                        // adds triangle (0, i, i+1), so n points give n - 2
                                        // triangles and the last vertex adds none of its own.
                                        if (pIndex > 0 && pIndex < newArrange.Count - 1)
                                        {
                                            thisSet.tris.Add(vertexStart + 0);
                                            thisSet.tris.Add(vertexStart + pIndex);
                                            thisSet.tris.Add(vertexStart + pIndex + 1);
                                        }
                                    }
                                    break;
                                case AreaFXTextureMoveType.SQUARE_IN:
                                    {
                                        Vector2 farEdge = new Vector2(thisPoint.x + Mathf.Cos(uvAngle) * 64f, thisPoint.y + Mathf.Sin(uvAngle) * 32f);
                                        Vector2 horiEdge;
                                        MathX.Get2LinesCross(pos, farCheckPoint, thisPoint, farEdge, out horiEdge);
                                        float horiLength = IsoTools.GetIsoDistance(horiEdge, thisPoint);
                                        Vector2 farCircleEdge;
                                        MathX.Get2LinesCross(horiEdge, thisPoint, polyPoints[1], polyPoints[2], out farCircleEdge);
                                        float circleLength2 = IsoTools.GetIsoDistance(horiEdge, farCircleEdge);
                                        float outLength2 = IsoTools.GetIsoDistance(horiEdge, newPointCheckCenter);
                                        // Same as SQUARE_OUT except u is not inverted, so the
                                        // texture runs the other way across the square. With the
                                        // numbers above u becomes 0.75.
                                        thisSet.uvs.Add(new Vector2(((circleLength - outLength2) / circleLength), horiLength / circleLength2 / 2 + 0.5f));
                                        if (pIndex > 0 && pIndex < newArrange.Count - 1)
                                        {
                                            thisSet.tris.Add(vertexStart + 0);
                                            thisSet.tris.Add(vertexStart + pIndex);
                                            thisSet.tris.Add(vertexStart + pIndex + 1);
                                        }
                                    }
                                    break;
                                case AreaFXTextureMoveType.CRESCENT_CIRCLE_OUT:
                                    {
                                        // u measures how far past the ring radius the vertex lies,
                                        // in units of that radius. Example: circleLength 100 and a
                                        // vertex 150 from the centre give 0.5; v is fixed at 0.5.
                                        float outLength2 = IsoTools.GetIsoDistance(thisPoint, newPointCheckCenter);
                                        thisSet.uvs.Add(new Vector2(((outLength2 - circleLength) / circleLength), 0.5f));
                                        // Arguments go in by position, so the caller's
                                        // CircleOpPoint arrives in the CircleFurtherIndex
                                        // parameter and the caller's CircleFurtherIndex arrives in
                                        // the CircleOpPoint parameter. The shared CircleLastPoints
                                        // arrays carry state from one vertex's call to the next.
                                        CreatePathOfCycle(pTile != thisInfo.tile, vertexStart, ref thisSet, pIndex, CircleMaxPoints, CircleOpPoint, newArrange, CircleFurtherIndex, odNum, CircleLastPoints0, CircleLastPoints1);
                                    }
                                    break;
                                case AreaFXTextureMoveType.CRESCENT_CIRCLE_IN:
                                    break;
                                case AreaFXTextureMoveType.FULL_CIRCLE_OUT:
                                    {
                                        float outLength2 = IsoTools.GetIsoDistance(thisPoint, newPointCheckCenter);
                                        // Same radial distance as the crescent type but with u =
                                        // outLength2 / circleLength. Example: a vertex 25 from the
                                        // centre with radius 100 gives 0.25.
                                        thisSet.uvs.Add(new Vector2(1f - ((circleLength - outLength2) / circleLength), 0.5f));
                                        CreatePathOfCycle(pTile != thisInfo.tile, vertexStart, ref thisSet, pIndex, CircleMaxPoints, CircleOpPoint, newArrange, CircleFurtherIndex, odNum, CircleLastPoints0, CircleLastPoints1);
                                    }
                                    break;
                                case AreaFXTextureMoveType.FULL_CIRCLE_IN:
                                    {
                                        float outLength2 = IsoTools.GetIsoDistance(thisPoint, newPointCheckCenter);
                                        // The inward variant gives 1 - outLength2 / circleLength,
                                        // so with the numbers above u is 0.75.
                                        thisSet.uvs.Add(new Vector2(((circleLength - outLength2) / circleLength), 0.5f));
                                        CreatePathOfCycle(pTile != thisInfo.tile, vertexStart, ref thisSet, pIndex, CircleMaxPoints, CircleOpPoint, newArrange, CircleFurtherIndex, odNum, CircleLastPoints0, CircleLastPoints1);
                                    }
                                    break;
                            }
                        }

                        // SE Height，南邊高度
                        if (thisInfo.seHeight > 0 && posTileHeight - cornerNETile.Height <= downHigh)
                        {
                            // seHeight is set only when the (x, y+1) neighbour was found, so that
                            // neighbour's Height is read only when it exists. vertexStart first
                            // held the combined count, so adding the tile's current vertex count
                            // makes it the index of the first skirt vertex.
                            vertexStart += thisSet.vertices.Count;
                            // The skirt bottom sits at the neighbour's height, since seHeight is
                            // this tile's height minus the neighbour's height.
                            int nextHeight = thisInfo.tile.Height - thisInfo.seHeight;
                            // Four cases follow, by which ends of the s–e edge lie inside the
                            // area: both corners, only s, only e, or neither with at least two
                            // crossings on the edge.
                            if (thisInfo.sPoint != noUsePoint && thisInfo.ePoint != noUsePoint)
                            {
                                Vector2 ps = new Vector2(thisInfo.sPoint.x, thisInfo.sPoint.y + thisInfo.tile.Height * 16f);
                                Vector2 pe = new Vector2(thisInfo.ePoint.x, thisInfo.ePoint.y + thisInfo.tile.Height * 16f);
                                // Skirt tops are found by value among this tile's surface
                                // vertices, so they must match exactly the coordinates the surface
                                // loop stored, lifted by the same Height * 16.
                                int indexs = thisSet.vertices.IndexOf(ps), indexe = thisSet.vertices.IndexOf(pe);
                                
                                // Vertex order is s top, e top, e bottom, s bottom, making one
                                // quad from triangles (0,1,2) and (0,2,3).
                                thisSet.vertices.Add(thisSet.vertices[indexs]);
                                thisSet.vertices.Add(thisSet.vertices[indexe]);
                                thisSet.vertices.Add(new Vector2(thisInfo.ePoint.x, thisInfo.ePoint.y + nextHeight * 16f));
                                thisSet.vertices.Add(new Vector2(thisInfo.sPoint.x, thisInfo.sPoint.y + nextHeight * 16f));

                                // Each bottom vertex copies the UV of the top vertex above it, so
                                // the texture stretches straight down the skirt.
                                thisSet.uvs.Add(thisSet.uvs[indexs]);
                                thisSet.uvs.Add(thisSet.uvs[indexe]);
                                thisSet.uvs.Add(thisSet.uvs[indexe]);
                                thisSet.uvs.Add(thisSet.uvs[indexs]);

                                thisSet.tris.Add(vertexStart + 0);
                                thisSet.tris.Add(vertexStart + 1);
                                thisSet.tris.Add(vertexStart + 2);
                                thisSet.tris.Add(vertexStart + 0);
                                thisSet.tris.Add(vertexStart + 2);
                                thisSet.tris.Add(vertexStart + 3);
                            }
                            else if (thisInfo.sPoint != noUsePoint && thisInfo.ePoint == noUsePoint)
                            {
                                // With only the s corner inside, the skirt starts at that corner
                                // and runs along the edge's crossing points.
                                Vector2 ps = new Vector2(thisInfo.sPoint.x, thisInfo.sPoint.y + thisInfo.tile.Height * 16f);
                                int indexs = thisSet.vertices.IndexOf(ps);
                               
                                thisSet.vertices.Add(thisSet.vertices[indexs]);
                                thisSet.vertices.Add(new Vector2(thisInfo.sPoint.x, thisInfo.sPoint.y + nextHeight * 16f));
                                thisSet.uvs.Add(thisSet.uvs[indexs]);
                                thisSet.uvs.Add(thisSet.uvs[indexs]);
                                // Ascending by distance from the s corner, so the crossings are
                                // visited moving away from it along the edge and the strip does
                                // not fold back.
                                thisInfo.seEdge = thisInfo.seEdge.OrderByDescending((Vector2 order) =>
                                {
                                    return Vector2.Distance(order, thisInfo.sPoint);
                                }).Reverse().ToList();
                                for (int i = 0; i < thisInfo.seEdge.Count; i++)
                                {
                                    Vector2 pp = new Vector2(thisInfo.seEdge[i].x, thisInfo.seEdge[i].y + thisInfo.tile.Height * 16f);
                                    int indexp = thisSet.vertices.IndexOf(pp);
                                   
                                    thisSet.vertices.Add(thisSet.vertices[indexp]);
                                    thisSet.vertices.Add(new Vector2(thisInfo.seEdge[i].x, thisInfo.seEdge[i].y + nextHeight * 16f));

                                    thisSet.uvs.Add(thisSet.uvs[indexp]);
                                    thisSet.uvs.Add(thisSet.uvs[indexp]);

                                    // Top/bottom pairs sit at 2i and 2i+1 with the corner pair at
                                    // 0 and 1, so iteration i joins the previous pair to this
                                    // crossing's pair with two triangles.
                                    thisSet.tris.Add(vertexStart + i * 2 + 0);
                                    thisSet.tris.Add(vertexStart + i * 2 + 1);
                                    thisSet.tris.Add(vertexStart + i * 2 + 2);
                                    thisSet.tris.Add(vertexStart + i * 2 + 2);
                                    thisSet.tris.Add(vertexStart + i * 2 + 1);
                                    thisSet.tris.Add(vertexStart + i * 2 + 3);
                                }
                            }
                            else if (thisInfo.sPoint == noUsePoint && thisInfo.ePoint != noUsePoint)
                            {
                                // Mirror of the previous case with the e corner as the fixed end;
                                // crossings are ordered by distance from it.
                                Vector2 pe = new Vector2(thisInfo.ePoint.x, thisInfo.ePoint.y + thisInfo.tile.Height * 16f);
                                int indexe = thisSet.vertices.IndexOf(pe);
                                thisSet.vertices.Add(thisSet.vertices[indexe]);
                                thisSet.vertices.Add(new Vector2(thisInfo.ePoint.x, thisInfo.ePoint.y + nextHeight * 16f));

                                thisSet.uvs.Add(thisSet.uvs[indexe]);
                                thisSet.uvs.Add(thisSet.uvs[indexe]);

                                thisInfo.seEdge = thisInfo.seEdge.OrderByDescending((Vector2 order) =>
                                {
                                    return Vector2.Distance(order, thisInfo.ePoint);
                                }).Reverse().ToList();
                                for (int i = 0; i < thisInfo.seEdge.Count; i++)
                                {
                                    Vector2 pp = new Vector2(thisInfo.seEdge[i].x, thisInfo.seEdge[i].y + thisInfo.tile.Height * 16f);
                                    int indexp = thisSet.vertices.IndexOf(pp);
                                    thisSet.vertices.Add(thisSet.vertices[indexp]);
                                    thisSet.vertices.Add(new Vector2(thisInfo.seEdge[i].x, thisInfo.seEdge[i].y + nextHeight * 16f));

                                    thisSet.uvs.Add(thisSet.uvs[indexp]);
                                    thisSet.uvs.Add(thisSet.uvs[indexp]);

                                    thisSet.tris.Add(vertexStart + i * 2 + 0);
                                    thisSet.tris.Add(vertexStart + i * 2 + 1);
                                    thisSet.tris.Add(vertexStart + i * 2 + 2);
                                    thisSet.tris.Add(vertexStart + i * 2 + 2);
                                    thisSet.tris.Add(vertexStart + i * 2 + 1);
                                    thisSet.tris.Add(vertexStart + i * 2 + 3);
                                }
                            }
                            else if (thisInfo.seEdge.Count >= 2)
                            {
                                // With neither corner inside, the skirt runs only between
                                // crossings on the edge, so at least two are needed. Pairs start
                                // at index 0 and each one after the first is joined to the one
                                // before it.
                                for (int i = 0; i < thisInfo.seEdge.Count; i++)
                                {
                                    Vector2 ps = new Vector2(thisInfo.seEdge[i].x, thisInfo.seEdge[i].y + thisInfo.tile.Height * 16f);
                                    int indexs = thisSet.vertices.IndexOf(ps);
                                    thisSet.vertices.Add(thisSet.vertices[indexs]);
                                    thisSet.vertices.Add(new Vector2(thisInfo.seEdge[i].x, thisInfo.seEdge[i].y + nextHeight * 16f));

                                    thisSet.uvs.Add(thisSet.uvs[indexs]);
                                    thisSet.uvs.Add(thisSet.uvs[indexs]);

                                    if (i != 0)
                                    {
                                        thisSet.tris.Add(vertexStart + (i - 1) * 2 + 0);
                                        thisSet.tris.Add(vertexStart + (i - 1) * 2 + 1);
                                        thisSet.tris.Add(vertexStart + (i - 1) * 2 + 2);
                                        thisSet.tris.Add(vertexStart + (i - 1) * 2 + 2);
                                        thisSet.tris.Add(vertexStart + (i - 1) * 2 + 1);
                                        thisSet.tris.Add(vertexStart + (i - 1) * 2 + 3);
                                    }
                                }
                            }
                        }
                        //SW Height，西邊高度
                        if (thisInfo.swHeight > 0 && posTileHeight - cornerSETile.Height <= downHigh)
                        {
                            // Recomputed from the combined count because the s–e skirt may already
                            // have added vertices to this tile's set.
                            vertexStart = Mesh_vertices.Count + thisSet.vertices.Count;
                            // The s–w skirt repeats the same four cases, using the (x+1, y)
                            // neighbour's height and the s and w corners.
                            int nextHeight = thisInfo.tile.Height - thisInfo.swHeight;
                            if (thisInfo.sPoint != noUsePoint && thisInfo.wPoint != noUsePoint)
                            {
                                Vector2 ps = new Vector2(thisInfo.sPoint.x, thisInfo.sPoint.y + thisInfo.tile.Height * 16f);
                                Vector2 pw = new Vector2(thisInfo.wPoint.x, thisInfo.wPoint.y + thisInfo.tile.Height * 16f);
                                int indexs = thisSet.vertices.IndexOf(ps), indexw = thisSet.vertices.IndexOf(pw);

                                thisSet.vertices.Add(thisSet.vertices[indexs]);
                                thisSet.vertices.Add(thisSet.vertices[indexw]);
                                thisSet.vertices.Add(new Vector2(thisInfo.wPoint.x, thisInfo.wPoint.y + nextHeight * 16f));
                                thisSet.vertices.Add(new Vector2(thisInfo.sPoint.x, thisInfo.sPoint.y + nextHeight * 16f));

                                thisSet.uvs.Add(thisSet.uvs[indexs]);
                                thisSet.uvs.Add(thisSet.uvs[indexw]);
                                thisSet.uvs.Add(thisSet.uvs[indexw]);
                                thisSet.uvs.Add(thisSet.uvs[indexs]);

                                thisSet.tris.Add(vertexStart + 0);
                                thisSet.tris.Add(vertexStart + 1);
                                thisSet.tris.Add(vertexStart + 2);
                                thisSet.tris.Add(vertexStart + 0);
                                thisSet.tris.Add(vertexStart + 2);
                                thisSet.tris.Add(vertexStart + 3);
                            }
                            else if (thisInfo.sPoint != noUsePoint && thisInfo.wPoint == noUsePoint)
                            {
                                Vector2 ps = new Vector2(thisInfo.sPoint.x, thisInfo.sPoint.y + thisInfo.tile.Height * 16f);
                                int indexs = thisSet.vertices.IndexOf(ps);
                                thisSet.vertices.Add(thisSet.vertices[indexs]);
                                thisSet.vertices.Add(new Vector2(thisInfo.sPoint.x, thisInfo.sPoint.y + nextHeight * 16f));

                                thisSet.uvs.Add(thisSet.uvs[indexs]);
                                thisSet.uvs.Add(thisSet.uvs[indexs]);

                                // Crossings on the s–w edge are ordered ascending by distance from
                                // the s corner before the strip is built.
                                thisInfo.swEdge = thisInfo.swEdge.OrderByDescending((Vector2 order) =>
                                {
                                    return Vector2.Distance(order, thisInfo.sPoint);
                                }).Reverse().ToList();
                                for (int i = 0; i < thisInfo.swEdge.Count; i++)
                                {
                                    Vector2 pp = new Vector2(thisInfo.swEdge[i].x, thisInfo.swEdge[i].y + thisInfo.tile.Height * 16f);
                                    int indexp = thisSet.vertices.IndexOf(pp);

                                    thisSet.vertices.Add(thisSet.vertices[indexp]);
                                    thisSet.vertices.Add(new Vector2(thisInfo.swEdge[i].x, thisInfo.swEdge[i].y + nextHeight * 16f));

                                    thisSet.uvs.Add(thisSet.uvs[indexp]);
                                    thisSet.uvs.Add(thisSet.uvs[indexp]);

                                    thisSet.tris.Add(vertexStart + i * 2 + 0);
                                    thisSet.tris.Add(vertexStart + i * 2 + 1);
                                    thisSet.tris.Add(vertexStart + i * 2 + 2);
                                    thisSet.tris.Add(vertexStart + i * 2 + 2);
                                    thisSet.tris.Add(vertexStart + i * 2 + 1);
                                    thisSet.tris.Add(vertexStart + i * 2 + 3);
                                }
                            }
                            else if (thisInfo.sPoint == noUsePoint && thisInfo.wPoint != noUsePoint)
                            {
                                Vector2 pw = new Vector2(thisInfo.wPoint.x, thisInfo.wPoint.y + thisInfo.tile.Height * 16f);
                                int indexw = thisSet.vertices.IndexOf(pw);
                                thisSet.vertices.Add(thisSet.vertices[indexw]);
                                thisSet.vertices.Add(new Vector2(thisInfo.wPoint.x, thisInfo.wPoint.y + nextHeight * 16f));

                                thisSet.uvs.Add(thisSet.uvs[indexw]);
                                thisSet.uvs.Add(thisSet.uvs[indexw]);

                                thisInfo.swEdge = thisInfo.swEdge.OrderByDescending((Vector2 order) =>
                                {
                                    return Vector2.Distance(order, thisInfo.wPoint);
                                }).Reverse().ToList();
                                for (int i = 0; i < thisInfo.swEdge.Count; i++)
                                {
                                    Vector2 pp = new Vector2(thisInfo.swEdge[i].x, thisInfo.swEdge[i].y + thisInfo.tile.Height * 16f);
                                    int indexp = thisSet.vertices.IndexOf(pp);
                                    thisSet.vertices.Add(thisSet.vertices[indexp]);
                                    thisSet.vertices.Add(new Vector2(thisInfo.swEdge[i].x, thisInfo.swEdge[i].y + nextHeight * 16f));

                                    thisSet.uvs.Add(thisSet.uvs[indexp]);
                                    thisSet.uvs.Add(thisSet.uvs[indexp]);

                                    thisSet.tris.Add(vertexStart + i * 2 + 0);
                                    thisSet.tris.Add(vertexStart + i * 2 + 1);
                                    thisSet.tris.Add(vertexStart + i * 2 + 2);
                                    thisSet.tris.Add(vertexStart + i * 2 + 2);
                                    thisSet.tris.Add(vertexStart + i * 2 + 1);
                                    thisSet.tris.Add(vertexStart + i * 2 + 3);
                                }
                            }
                            else if (thisInfo.swEdge.Count >= 2)
                            {
                                // Same crossing-only strip as the s–e case, for when neither the s
                                // nor the w corner is inside.
                                for (int i = 0; i < thisInfo.swEdge.Count; i++)
                                {
                                    Vector2 ps = new Vector2(thisInfo.swEdge[i].x, thisInfo.swEdge[i].y + thisInfo.tile.Height * 16f);
                                    int indexs = thisSet.vertices.IndexOf(ps);
                                    thisSet.vertices.Add(thisSet.vertices[indexs]);
                                    thisSet.vertices.Add(new Vector2(thisInfo.swEdge[i].x, thisInfo.swEdge[i].y + nextHeight * 16f));

                                    thisSet.uvs.Add(thisSet.uvs[indexs]);
                                    thisSet.uvs.Add(thisSet.uvs[indexs]);

                                    if (i != 0)
                                    {
                                        thisSet.tris.Add(vertexStart + (i - 1) * 2 + 0);
                                        thisSet.tris.Add(vertexStart + (i - 1) * 2 + 1);
                                        thisSet.tris.Add(vertexStart + (i - 1) * 2 + 2);
                                        thisSet.tris.Add(vertexStart + (i - 1) * 2 + 2);
                                        thisSet.tris.Add(vertexStart + (i - 1) * 2 + 1);
                                        thisSet.tris.Add(vertexStart + (i - 1) * 2 + 3);
                                    }
                                }
                            }
                        }
                        #endregion
                    }
                    // Indices in thisSet are already absolute, so appending keeps them valid as
                    // long as tiles are appended in the order their vertexStart was taken.
                    Mesh_vertices.AddRange(thisSet.vertices);
                    Mesh_uvs.AddRange(thisSet.uvs);
                    Mesh_triangles.AddRange(thisSet.tris);
                }
            }

            //apply the mesh to our meshfilter's mesh
            mesh.vertices = Mesh_vertices.ToArray();
            // Vertices are assigned before triangles, and the mesh was cleared before the scan,
            // because Unity rejects triangle indices that point past the current vertex array.
            mesh.uv = Mesh_uvs.ToArray();
            mesh.triangles = Mesh_triangles.ToArray();
            mesh.RecalculateNormals();

            // The effect draws on the "backEffect" sorting layer at order 0.
            mr.sortingOrder = 0;
            mr.sortingLayerName = "backEffect";

            // A WaveMovingComponent is ensured on the object so the effect can be animated; it is
            // added once and then reused.
            WaveMovingComponent WMC = DangerArea.GetComponent<WaveMovingComponent>();
            if (WMC == null)
            {
                WMC = DangerArea.AddComponent<WaveMovingComponent>();
            }
            if (WMC.renderMat == null)
            {
                // The material is assigned only while unset, so later calls leave the component's
                // reference alone; Renderer.material returns the first slot's instance.
                WMC.renderMat = mr.material;
            }

            return DangerArea;
        }

        /// <summary>
        /// Per-tile working data for one pass of updateDangerAreaFX. It holds the tile, the
        /// neighbour height drops, every surface point, the named corners, the crossings on each
        /// edge and the radial pair groups.
        /// </summary>
        public class TileInfo
        {
            public Tile tile;
            /// <summary>
            /// Height drops towards the (x, y+1) and (x+1, y) neighbours; 0 means no skirt on that
            /// side.
            /// </summary>
            public int seHeight, swHeight;

            /// <summary>
            /// Can hold the same coordinate more than once, since a corner or crossing may be added
            /// by several tests.
            /// </summary>
            public List<Vector2> allPoints = new List<Vector2>();
            /// <summary>
            /// Each corner starts at the same (0,0,-1) value as noUsePoint; stored corners come
            /// from Vector2 values with z 0, so they never compare equal to it.
            /// </summary>
            public Vector3 nPoint = new Vector3(0, 0, -1), ePoint = new Vector3(0, 0, - 1), sPoint = new Vector3(0, 0, -1), wPoint = new Vector3(0, 0, -1);
            /// <summary>
            /// Crossing points on each diamond edge, from both outline segments and radial spokes,
            /// read by the skirt builders.
            /// </summary>
            public List<Vector2> neEdge = new List<Vector2>(), seEdge = new List<Vector2>(), swEdge = new List<Vector2>(), nwEdge = new List<Vector2>();

            /// <summary>
            /// True when the next AddPairPoints call should open a new group; AddPairPoints clears
            /// it and FinishPairPoints sets it again.
            /// </summary>
            public bool isNewPair = true;
            /// <summary>
            /// Edge codes 0 to 3 touched by radial spokes, each stored once, in first-seen order.
            /// </summary>
            public List<byte> PairInFrame = new List<byte>();
            /// <summary>
            /// One group per outline segment that produced radial points.
            /// </summary>
            public List<CirclePairPoints> pairPoints = new List<CirclePairPoints>();
        }
        /// <summary>
        /// Maps the touched edges to the edge across from them: a single edge k gives (k + 1) % 4,
        /// and two edges recorded in the order k, (k + 1) % 4 give (k + 2) % 4. Example: edges [1,
        /// 2] give 3.
        /// </summary>
        static byte GetFurtherOfFramePoint(TileInfo checkTile)
        {
            // 10 is returned when no rule matches: no edges, more than two, or two in another
            // order such as [1, 0].
            byte furtherFrame = 10;
            if (checkTile.PairInFrame.Count == 1)
            {
                if (checkTile.PairInFrame[0] == 0)
                    furtherFrame = 1;
                else if (checkTile.PairInFrame[0] == 1)
                    furtherFrame = 2;
                else if (checkTile.PairInFrame[0] == 2)
                    furtherFrame = 3;
                else if (checkTile.PairInFrame[0] == 3)
                    furtherFrame = 0;
            }
            else if (checkTile.PairInFrame.Count == 2)
            {
                if (checkTile.PairInFrame[0] == 0 && checkTile.PairInFrame[1] == 1)
                    furtherFrame = 2;
                else if (checkTile.PairInFrame[0] == 1 && checkTile.PairInFrame[1] == 2)
                    furtherFrame = 3;
                else if (checkTile.PairInFrame[0] == 2 && checkTile.PairInFrame[1] == 3)
                    furtherFrame = 0;
                else if (checkTile.PairInFrame[0] == 3 && checkTile.PairInFrame[1] == 0)
                    furtherFrame = 1;
            }
            return furtherFrame;
        }
        /// <summary>
        /// Appends newPoint to the open group, opening one first when isNewPair is set, and records
        /// addToFrame unless it is 5.
        /// </summary>
        static void AddPairPoints(TileInfo checkTile, Vector2 newPoint, byte addToFrame)
        {
            if (checkTile.isNewPair)
            {
                checkTile.pairPoints.Add(new CirclePairPoints());
            }

            CirclePairPoints nowPairPoints = checkTile.pairPoints[checkTile.pairPoints.Count - 1];

            // IndexOf keeps each edge code at most once, so a tile's list never holds more than
            // four entries.
            if (addToFrame != 5 && checkTile.PairInFrame.IndexOf(addToFrame) == -1)
                checkTile.PairInFrame.Add(addToFrame);
            
            nowPairPoints.AllPoints.Add(newPoint);
            checkTile.isNewPair = false;
        }
        /// <summary>
        /// Closes the open group: its first two distinct points become FirstPoint (nearer the
        /// centre) and LastPoint (farther), then isNewPair is set. With no groups it returns at
        /// once and leaves isNewPair as it is.
        /// </summary>
        static void FinishPairPoints(TileInfo checkTile, Vector2 centerChecker)
        {
            if (checkTile.pairPoints.Count == 0)
                return;

            CirclePairPoints nowPairPoints = checkTile.pairPoints[checkTile.pairPoints.Count - 1];
            List<Vector2> checker = new List<Vector2>();
            List<float> checkerDis = new List<float>();
            // Duplicates are skipped by exact value. Ordering happens when the second distinct
            // point arrives, so later points do not change it, and with a single distinct point
            // FirstPoint and LastPoint keep their default values.
            for (int i=0;i< nowPairPoints.AllPoints.Count; i++)
            {
                Vector2 point = nowPairPoints.AllPoints[i];
                if (checker.IndexOf(point) == -1)
                {
                    checker.Add(point);
                    float dis = IsoTools.GetIsoDistance(point, centerChecker);
                    checkerDis.Add(dis);
                    if (checker.Count == 2)
                    {
                        if (checkerDis[0] < checkerDis[1])
                        {
                            nowPairPoints.FirstPoint = checker[0];
                            nowPairPoints.LastPoint = checker[1];
                        }
                        else
                        {
                            nowPairPoints.FirstPoint = checker[1];
                            nowPairPoints.LastPoint = checker[0];
                        }
                    }
                }
            }

            checkTile.isNewPair = true;
        }
        /// <summary>
        /// One radial group within a tile: every point it gathered plus the nearest and farthest
        /// pair chosen by FinishPairPoints.
        /// </summary>
        public class CirclePairPoints
        {
            public List<Vector2> AllPoints = new List<Vector2>();
            public Vector2 FirstPoint;
            public float FirstDis;
            public Vector2 LastPoint;
        }
        /// <summary>
        /// Vertices, UVs and triangle indices built for one tile before they are appended to the
        /// whole mesh; indices in tris are absolute.
        /// </summary>
        public class MeshSet
        {
            public List<Vector3> vertices = new List<Vector3>();      //setup a list for our new vertices positions.
            public List<Vector2> uvs = new List<Vector2>();      //setup a list for our new uvs.
            public List<int> tris = new List<int>();          //setup a list for our new triangle array
        }

        /// <summary>
        /// Adds this vertex's share of triangles for a circle tile; it is called once per vertex,
        /// with pathOfFrame as that vertex's index. When checkCenter is true it builds a strip from
        /// the vertex given as CircleFurtherIndex towards the one given as CircleOpPoint, walking
        /// both ways round. When false, the last vertex is the appended centre and it fans around
        /// that.
        /// </summary>
        public static void CreatePathOfCycle(bool checkCenter, int vertexStart, ref MeshSet thisSet, int pathOfFrame, int CircleMaxPoints, int CircleFurtherIndex, List<Vector2> newArrange, int CircleOpPoint, bool odNum, int[] CircleLastPoints0, int[] CircleLastPoints1)
        {
            if (checkCenter)
            {
                // Triangles are added only for the first CircleMaxPoints vertices; later calls add
                // nothing in this branch.
                if (pathOfFrame < CircleMaxPoints)
                {
                    // index is the step count: ring neighbours index places either side of both
                    // anchor vertices, wrapped into range. Adding newArrange.Count before the
                    // final % keeps the backward steps non-negative.
                    int index = pathOfFrame + 1;
                    int CircleFurtherCCWIndex = (CircleFurtherIndex + index) % newArrange.Count;
                    int CircleFurtherCWIndex = (newArrange.Count + (CircleFurtherIndex - (index % newArrange.Count))) % newArrange.Count;
                    int CircleOppositeCWIndex = CircleOpPoint;
                    int CircleOppositeCCWIndex = (newArrange.Count + (CircleOppositeCWIndex - (index % newArrange.Count))) % newArrange.Count;
                    int CircleOppositeCCWIndex_2 = (CircleOppositeCWIndex + index) % newArrange.Count;

                    if (!odNum)
                    {
                        CircleOppositeCWIndex = -1;
                        // 1 % newArrange.Count binds before the additions, so for any count above
                        // 1 this is (count + CircleOpPoint - index + 1) % count, one step closer
                        // than the even case.
                        CircleOppositeCCWIndex = (newArrange.Count + (CircleOpPoint - index + 1 % newArrange.Count)) % newArrange.Count;
                        CircleOppositeCCWIndex_2 = (CircleOpPoint + index) % newArrange.Count;
                    }

                    if (pathOfFrame == 0)
                    {
                        // Even example, six vertices, CircleFurtherIndex 1 and CircleOpPoint 4:
                        // step 1 gives neighbours 2 and 0 around 1 and 3 and 5 around 4, and the
                        // four triangles (1,4,2), (4,2,3), (1,4,0) and (4,0,5) cover the hexagon.
                        if (odNum)
                        {
                            //odNum: (FurtherIndex, CircleOppositeCWIndex, CircleFurtherCCWIndex) + (CircleOppositeCWIndex, CircleFurtherCCWIndex, CircleOppositeCCWIndex)
                            //(FurtherIndex, CircleOppositeCWIndex, CircleFurtherCWIndex) + (CircleOppositeCWIndex, CircleFurtherCWIndex, CircleOppositeCCWIndex)
                            // (FurtherIndex, CircleOpPointIndex, CircleFurtherCCWIndex)
                            thisSet.tris.Add(vertexStart + CircleFurtherIndex);
                            thisSet.tris.Add(vertexStart + CircleOppositeCWIndex);
                            thisSet.tris.Add(vertexStart + CircleFurtherCCWIndex);

                            thisSet.tris.Add(vertexStart + CircleOppositeCWIndex);
                            thisSet.tris.Add(vertexStart + CircleFurtherCCWIndex);
                            thisSet.tris.Add(vertexStart + CircleOppositeCCWIndex);

                            // (FurtherIndex, CircleOpPointIndex, CircleFurtherCWIndex)
                            thisSet.tris.Add(vertexStart + CircleFurtherIndex);
                            thisSet.tris.Add(vertexStart + CircleOppositeCWIndex);
                            thisSet.tris.Add(vertexStart + CircleFurtherCWIndex);

                            thisSet.tris.Add(vertexStart + CircleOppositeCWIndex);
                            thisSet.tris.Add(vertexStart + CircleFurtherCWIndex);
                            thisSet.tris.Add(vertexStart + CircleOppositeCCWIndex_2);
                        }
                        else
                        {
                            //(FurtherIndex, CircleOppositeCCWIndex_2, CircleOppositeCWIndex)
                            //(FurtherIndex, CircleFurtherCCWIndex, CircleOppositeCWIndex)
                            //(FurtherIndex, CircleFurtherCWIndex, CircleOppositeCCWIndex_2)
                            thisSet.tris.Add(vertexStart + CircleFurtherIndex);
                            // Odd example, five vertices, CircleFurtherIndex 0 and CircleOpPoint
                            // 2: CircleOppositeCCWIndex is 2 and CircleOppositeCCWIndex_2 is 3, so
                            // the triangles (0,2,3), (0,1,2) and (0,4,3) cover the pentagon.
                            thisSet.tris.Add(vertexStart + CircleOppositeCCWIndex);
                            thisSet.tris.Add(vertexStart + CircleOppositeCCWIndex_2);

                            thisSet.tris.Add(vertexStart + CircleFurtherIndex);
                            thisSet.tris.Add(vertexStart + CircleFurtherCCWIndex);
                            thisSet.tris.Add(vertexStart + CircleOppositeCCWIndex);

                            thisSet.tris.Add(vertexStart + CircleFurtherIndex);
                            thisSet.tris.Add(vertexStart + CircleFurtherCWIndex);
                            thisSet.tris.Add(vertexStart + CircleOppositeCCWIndex_2);
                        }

                        // Remembers the outer pair on each side so the next step can join its band
                        // to this one.
                        CircleLastPoints0[0] = CircleFurtherCCWIndex;
                        CircleLastPoints0[1] = CircleOppositeCCWIndex;

                        CircleLastPoints1[0] = CircleFurtherCWIndex;
                        CircleLastPoints1[1] = CircleOppositeCCWIndex_2;
                    }
                    else
                    {
                        // The last active step closes the strip; when a side's new points meet at
                        // one vertex it adds a single triangle for that side instead of a quad.
                        if (pathOfFrame == CircleMaxPoints - 1)
                        {
                            if (CircleFurtherCCWIndex == CircleOppositeCCWIndex || CircleFurtherCWIndex == CircleOppositeCCWIndex_2)
                            { 
                                if (CircleFurtherCCWIndex == CircleOppositeCCWIndex)
                                {
                                    thisSet.tris.Add(vertexStart + CircleLastPoints0[0]);
                                    thisSet.tris.Add(vertexStart + CircleLastPoints0[1]);
                                    thisSet.tris.Add(vertexStart + CircleFurtherCCWIndex);
                                }
                                else
                                {
                                    thisSet.tris.Add(vertexStart + CircleLastPoints0[0]);
                                    thisSet.tris.Add(vertexStart + CircleLastPoints0[1]);
                                    thisSet.tris.Add(vertexStart + CircleFurtherCCWIndex);

                                    thisSet.tris.Add(vertexStart + CircleLastPoints0[1]);
                                    thisSet.tris.Add(vertexStart + CircleFurtherCCWIndex);
                                    thisSet.tris.Add(vertexStart + CircleOppositeCCWIndex);
                                }
                                if (CircleFurtherCWIndex == CircleOppositeCCWIndex_2)
                                {
                                    thisSet.tris.Add(vertexStart + CircleLastPoints1[0]);
                                    thisSet.tris.Add(vertexStart + CircleLastPoints1[1]);
                                    thisSet.tris.Add(vertexStart + CircleFurtherCWIndex);
                                }
                                else
                                {
                                    thisSet.tris.Add(vertexStart + CircleLastPoints1[0]);
                                    thisSet.tris.Add(vertexStart + CircleLastPoints1[1]);
                                    thisSet.tris.Add(vertexStart + CircleFurtherCWIndex);

                                    thisSet.tris.Add(vertexStart + CircleLastPoints1[1]);
                                    thisSet.tris.Add(vertexStart + CircleFurtherCWIndex);
                                    thisSet.tris.Add(vertexStart + CircleOppositeCCWIndex_2);
                                }
                            }
                            else
                            {

                                // On the last step, when neither side meets, each side is joined
                                // with a full quad from the remembered pair to the new pair.
                                thisSet.tris.Add(vertexStart + CircleLastPoints0[0]);
                                thisSet.tris.Add(vertexStart + CircleLastPoints0[1]);
                                thisSet.tris.Add(vertexStart + CircleFurtherCCWIndex);

                                thisSet.tris.Add(vertexStart + CircleLastPoints0[1]);
                                thisSet.tris.Add(vertexStart + CircleFurtherCCWIndex);
                                thisSet.tris.Add(vertexStart + CircleOppositeCCWIndex);

                                thisSet.tris.Add(vertexStart + CircleLastPoints1[0]);
                                thisSet.tris.Add(vertexStart + CircleLastPoints1[1]);
                                thisSet.tris.Add(vertexStart + CircleFurtherCWIndex);

                                thisSet.tris.Add(vertexStart + CircleLastPoints1[1]);
                                thisSet.tris.Add(vertexStart + CircleFurtherCWIndex);
                                thisSet.tris.Add(vertexStart + CircleOppositeCCWIndex_2);
                            }
                        }
                        else
                        {
                            // (FurtherIndex, CircleLastPoints0[0], CircleFurtherCCWIndex)
                            thisSet.tris.Add(vertexStart + CircleLastPoints0[0]);
                            // Middle steps join the previous pair on each side to the new pair
                            // with two triangles, then remember the new pairs for the next call.
                            thisSet.tris.Add(vertexStart + CircleLastPoints0[1]);
                            thisSet.tris.Add(vertexStart + CircleFurtherCCWIndex);

                            thisSet.tris.Add(vertexStart + CircleLastPoints0[1]);
                            thisSet.tris.Add(vertexStart + CircleFurtherCCWIndex);
                            thisSet.tris.Add(vertexStart + CircleOppositeCCWIndex);

                            thisSet.tris.Add(vertexStart + CircleLastPoints1[0]);
                            thisSet.tris.Add(vertexStart + CircleLastPoints1[1]);
                            thisSet.tris.Add(vertexStart + CircleFurtherCWIndex);

                            thisSet.tris.Add(vertexStart + CircleLastPoints1[1]);
                            thisSet.tris.Add(vertexStart + CircleFurtherCWIndex);
                            thisSet.tris.Add(vertexStart + CircleOppositeCCWIndex_2);

                            CircleLastPoints0[0] = CircleFurtherCCWIndex;
                            CircleLastPoints0[1] = CircleOppositeCCWIndex;

                            CircleLastPoints1[0] = CircleFurtherCWIndex;
                            CircleLastPoints1[1] = CircleOppositeCCWIndex_2;
                        }
                    }
                }
            }
            else if(pathOfFrame < newArrange.Count - 1)
            {
                // Fan around the appended centre, the last vertex: vertex i adds (centre, i, i+1),
                // and the second-to-last wraps back to vertex 0.
                thisSet.tris.Add(vertexStart + newArrange.Count - 1);
                thisSet.tris.Add(vertexStart + pathOfFrame);
                if (pathOfFrame == newArrange.Count - 2)
                    thisSet.tris.Add(vertexStart);
                else
                    thisSet.tris.Add(vertexStart + pathOfFrame + 1);
            }
        }
        // 抓出玩家視角方向的格子
        public static List<Tile> GetTilePassByAngle(Vector2 startPoint, float mAngle, float farPerTile, MapTile mMaptile, out Vector2 GotoPoint)
        {
            // Returns the tiles a straight line from startPoint crosses in the facing direction
            // mAngle, cut off at the tile holding GotoPoint, which the method sets to where the
            // unit can actually move.
            List<Tile> passTilePoint = new List<Tile>();

            float thisAngle = mAngle;
            float normAngle = thisAngle;

            // The angle is flipped with 360 - mAngle, as in the mesh code, to match screen-space
            // y.
            thisAngle = (360 - thisAngle) * Mathf.Deg2Rad;
            var startTile = mMaptile.GetTileByPoint(startPoint);
            // 目標點
            Vector2 endAt = new Vector2(startPoint.x + (Mathf.Cos(thisAngle) * farPerTile) * 64f, startPoint.y + (Mathf.Sin(thisAngle) * farPerTile) * 32f);
            // The target lies farPerTile steps away, each step 64 across and 32 down. Example:
            // farPerTile 3 at mAngle 0 gives startPoint + (192, 0).
            Tile endTile = mMaptile.GetTileByPoint(endAt);

            Vector2 CheckMaxPoint = Vector2.zero;
            GotoPoint = startPoint;

            // 如果沒抓到格子，必須照這個方向，抓出最終的格子
            if (endTile == null && GetPointCrossMapFrame(startPoint, endAt, mMaptile, out CheckMaxPoint))
            {
                // When the target is off the map, it is moved 0.1 back towards the start from
                // where the ray leaves the map border, so the lookup lands on an edge tile.
                endAt = Vector2.MoveTowards(CheckMaxPoint, startPoint, 0.1f);
                endTile = mMaptile.GetTileByPoint(endAt);

                if (endTile == null)
                    return passTilePoint;
            }

            // Editor debug line lifted 320 units on screen and held for 2 seconds; it does not
            // affect the result.
            Debug.DrawLine(startPoint + Vector2.up * 20 * 16, endAt + Vector2.up * 20 * 16, Color.black, 2f);
            Tile cTile = startTile, preTile = cTile;
            // Guards the walk: when an iteration finds no new tile the count drops, and the loop
            // stops after three such iterations. It is the only exit when endTile stays null
            // because the ray never crossed the border.
            int protectLoop = 3;
            passTilePoint.Add(cTile);
            while (cTile != endTile)
            {
                Vector2 nFrameCorner = new Vector2(cTile.Point.x + MapSettings.TILE_CORNER[0].x, cTile.Point.y + MapSettings.TILE_CORNER[0].y);
                Vector2 eFrameCorner = new Vector2(cTile.Point.x + MapSettings.TILE_CORNER[1].x, cTile.Point.y + MapSettings.TILE_CORNER[1].y);
                Vector2 sFrameCorner = new Vector2(cTile.Point.x + MapSettings.TILE_CORNER[2].x, cTile.Point.y + MapSettings.TILE_CORNER[2].y);
                Vector2 wFrameCorner = new Vector2(cTile.Point.x + MapSettings.TILE_CORNER[3].x, cTile.Point.y + MapSettings.TILE_CORNER[3].y);
                CheckMaxPoint = Vector2.zero;
                bool hitCheck = false;
                // Edges are tried in the order n–e, e–s, s–w, w–n, each leading to its neighbour
                // by coordinate; the first crossed edge whose neighbour exists and is not yet in
                // the list becomes the current tile.
                if (MathX.Get2LinesCross(nFrameCorner, eFrameCorner, startPoint, endAt, out CheckMaxPoint))
                {
                    Tile checkNextTile = mMaptile.GetTileByCoordinate(cTile.x - 1, cTile.y);
                    if (checkNextTile != null)
                    {
                        int indexP = passTilePoint.IndexOf(checkNextTile);
                        if (indexP == -1)
                        {
                            passTilePoint.Add(checkNextTile);
                            cTile = checkNextTile;
                            hitCheck = true;
                        }
                    }
                }
                if (!hitCheck && MathX.Get2LinesCross(eFrameCorner, sFrameCorner, startPoint, endAt, out CheckMaxPoint))
                {
                    Tile checkNextTile = mMaptile.GetTileByCoordinate(cTile.x, cTile.y + 1);
                    if (checkNextTile != null)
                    {
                        int indexP = passTilePoint.IndexOf(checkNextTile);
                        if (indexP == -1)
                        {
                            passTilePoint.Add(checkNextTile);
                            cTile = checkNextTile;
                            hitCheck = true;
                        }
                    }
                }
                if (!hitCheck && MathX.Get2LinesCross(sFrameCorner, wFrameCorner, startPoint, endAt, out CheckMaxPoint))
                {
                    Tile checkNextTile = mMaptile.GetTileByCoordinate(cTile.x + 1, cTile.y);
                    if (checkNextTile != null)
                    {
                        int indexP = passTilePoint.IndexOf(checkNextTile);
                        if (indexP == -1)
                        {
                            passTilePoint.Add(checkNextTile);
                            cTile = checkNextTile;
                            hitCheck = true;
                        }
                    }
                }
                if (!hitCheck && MathX.Get2LinesCross(wFrameCorner, nFrameCorner, startPoint, endAt, out CheckMaxPoint))
                {
                    Tile checkNextTile = mMaptile.GetTileByCoordinate(cTile.x, cTile.y - 1);
                    if (checkNextTile != null)
                    {
                        int indexP = passTilePoint.IndexOf(checkNextTile);
                        if (indexP == -1)
                        {
                            passTilePoint.Add(checkNextTile);
                            cTile = checkNextTile;
                            hitCheck = true;
                        }
                    }
                }
                // An unchanged tile means no step was possible, usually at the map edge or where
                // every crossed neighbour was already visited.
                if(preTile == cTile)
                {
                    protectLoop--;
                    if (protectLoop <= 0)
                        break;
                }
                preTile = cTile;
            }

            // The reachable point is found separately from the tile walk, along the segment to
            // endAt.
            GotoPoint = GotoPointByPass(startPoint, endAt, mMaptile, normAngle);
            Tile GotoTile = mMaptile.GetTileByPoint(GotoPoint);
            // Everything after the reachable tile is dropped. If that tile is not in the list, for
            // instance null, IndexOf returns -1 and the whole list is cleared.
            int indexMax = passTilePoint.IndexOf(GotoTile);
            passTilePoint.RemoveRange(indexMax + 1, passTilePoint.Count - indexMax - 1);

            return passTilePoint;
        }
        public static Vector2 GotoPointByPass(Vector2 startPoint, Vector2 targetPoint, MapTile mMaptile, float mAngle)
        {
            // Samples the segment from startPoint to targetPoint and returns the last sample where
            // the unit can stand, or startPoint if even the first fails.
            Vector2 GotoPoint = startPoint;
            float newLength = IsoTools.GetIsoDistance(startPoint, targetPoint);
            // One sample every 0.125 of isometric distance. Example: length 2 gives 16 samples,
            // each 1/16 of the way; a zero length gives none, so startPoint is returned.
            float plus = newLength / 0.125f;

            Vector2 newMove = (targetPoint - startPoint) / plus;
            Tile GotoTile = mMaptile.GetTileByPoint(startPoint);

            // The loop stops before i reaches plus, so the target itself is never tested.
            for (int i = 1; i < plus; i++)
            {
                Vector3 CheckPoint = startPoint + newMove * i;
                Tile CheckTile = mMaptile.GetTileByPoint(CheckPoint);

                // Stops at any step of more than one height level from the previous sample's tile;
                // the first comparison uses the start tile.
                if (Mathf.Abs(CheckTile.Height - GotoTile.Height) > 1)
                    break;

                // -1 tells GetPlayerAroundPoint to use the facing angle, giving five probes around
                // the sample that stand for the unit's footprint.
                List<Vector3> Check10Points = GetPlayerAroundPoint(CheckPoint, -1, mAngle);
                bool Already10Pass = true;
                for (int ck=0;ck< Check10Points.Count; ck++)
                {
                    Vector2 plus10Point = Check10Points[ck];
                    Tile Plus10Tile = mMaptile.GetTileByPoint(plus10Point);
                   
                    // A probe fails when it is off the map, its type is BLOCK or after it in the
                    // enum, or it differs by more than one height level from the sample's tile.
                    if (Plus10Tile == null || Plus10Tile.Type >= TileType.BLOCK || Mathf.Abs(CheckTile.Height - Plus10Tile.Height) > 1)
                    {
                        Already10Pass = false;
                        break;
                    }
                }
                // Tracks the tile of the latest sample for the next height comparison, even when
                // that sample ends the walk.
                if (CheckTile != GotoTile)
                {
                    GotoTile = CheckTile;
                }
                
                // The point advances only while every probe passes; the first failing sample ends
                // the search.
                if (Already10Pass)
                {
                    GotoPoint = CheckPoint;
                }
                else
                {
                    break;
                }
            }

            return GotoPoint;
        }
        public static bool GetPointCrossMapFrame(Vector2 line0, Vector2 line1, MapTile mMaptile, out Vector2 crossAt)
        {
            // The map's outer diamond is formed from the n corner of tile (0,0), the e corner of
            // (0, Height-1), the s corner of (Width-1, Height-1) and the w corner of (Width-1, 0).
            Tile NT = mMaptile.GetTileByCoordinate(0, 0), ET = mMaptile.GetTileByCoordinate(0, mMaptile.Height - 1), ST = mMaptile.GetTileByCoordinate(mMaptile.Width - 1, mMaptile.Height - 1), WT = mMaptile.GetTileByCoordinate(mMaptile.Width - 1, 0);
            Vector2 nWorldPos = new Vector2(NT.Point.x + MapSettings.TILE_CORNER[0].x, NT.Point.y + MapSettings.TILE_CORNER[0].y);
            Vector2 eWorldPos = new Vector2(ET.Point.x + MapSettings.TILE_CORNER[1].x, ET.Point.y + MapSettings.TILE_CORNER[1].y);
            Vector2 sWorldPos = new Vector2(ST.Point.x + MapSettings.TILE_CORNER[2].x, ST.Point.y + MapSettings.TILE_CORNER[2].y);
            Vector2 wWorldPos = new Vector2(WT.Point.x + MapSettings.TILE_CORNER[3].x, WT.Point.y + MapSettings.TILE_CORNER[3].y);

            crossAt = Vector2.zero;
            // The border edges are tested in the order n–e, e–s, s–w, w–n, and the first crossing
            // found is returned; crossAt stays zero when there is none.
            if (MathX.Get2LinesCross(nWorldPos, eWorldPos, line0, line1, out crossAt))
            {
                return true;
            }
            else if (MathX.Get2LinesCross(eWorldPos, sWorldPos, line0, line1, out crossAt))
            {
                return true;
            }
            else if (MathX.Get2LinesCross(sWorldPos, wWorldPos, line0, line1, out crossAt))
            {
                return true;
            }
            else if (MathX.Get2LinesCross(wWorldPos, nWorldPos, line0, line1, out crossAt))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sentinel for an unset TileInfo corner; its z of -1 never matches a corner stored from a
        /// Vector2, whose z is 0.
        /// </summary>
        static Vector3 noUsePoint = new Vector3(0, 0, -1);
        // 抓玩家附近的點
        public static List<Vector3> GetPlayerAroundPoint(Vector3 CheckPos, float avoidAngle, float mAngle)
        {
            // Builds five probe points around CheckPos on an ellipse sized by
            // MapSettings.PLAYER_SIZE_SCALE: one ahead, two at 45 degrees either side pushed out
            // by 1.1, and two at 90 degrees.
            List<Vector3> Checker = new List<Vector3>();
            float thisAngle = 360 - mAngle;
            // Any value other than -1 is used directly as the angle in degrees, without the 360 -
            // mAngle flip.
            if (avoidAngle != -1)
                thisAngle = avoidAngle;
            // The side angles are offsets from the chosen heading, computed before it is itself
            // turned to radians below.
            float angle0 = (thisAngle - 45) * Mathf.Deg2Rad;
            float angle1 = (thisAngle - 90) * Mathf.Deg2Rad;
            float angle2 = (thisAngle + 90) * Mathf.Deg2Rad;
            float angle3 = (thisAngle + 45) * Mathf.Deg2Rad;

            thisAngle = thisAngle * Mathf.Deg2Rad;

            // The first probe lies straight ahead, PLAYER_SIZE_SCALE.x across and
            // PLAYER_SIZE_SCALE.y down for a unit direction.
            Checker.Add(new Vector3(CheckPos.x + Mathf.Cos(thisAngle) * MapSettings.PLAYER_SIZE_SCALE.x, CheckPos.y + Mathf.Sin(thisAngle) * MapSettings.PLAYER_SIZE_SCALE.y));
            
            // The diagonal probes reach 10 percent farther than the others, and the 90-degree
            // probes check the unit's sides.
            Checker.Add(new Vector3(CheckPos.x + Mathf.Cos(angle0) * MapSettings.PLAYER_SIZE_SCALE.x * 1.1f, CheckPos.y + Mathf.Sin(angle0) * MapSettings.PLAYER_SIZE_SCALE.y * 1.1f));
            Checker.Add(new Vector3(CheckPos.x + Mathf.Cos(angle1) * MapSettings.PLAYER_SIZE_SCALE.x, CheckPos.y + Mathf.Sin(angle1) * MapSettings.PLAYER_SIZE_SCALE.y));
            
            Checker.Add(new Vector3(CheckPos.x + Mathf.Cos(angle2) * MapSettings.PLAYER_SIZE_SCALE.x, CheckPos.y + Mathf.Sin(angle2) * MapSettings.PLAYER_SIZE_SCALE.y));
            Checker.Add(new Vector3(CheckPos.x + Mathf.Cos(angle3) * MapSettings.PLAYER_SIZE_SCALE.x * 1.1f, CheckPos.y + Mathf.Sin(angle3) * MapSettings.PLAYER_SIZE_SCALE.y * 1.1f));

            return Checker;
        }

    }
} //end of namespace
