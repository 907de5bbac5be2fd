/*
 * Base class for units placed on the tile map. It owns the unit's GameObject, its anchor tile, the
 * tiles it covers, its position and a small int-keyed event system. Setting Tile, Direction or
 * warping raises events through Dispatch to listeners registered with AddListener. OrderCompare
 * decides the drawing order between two units: first by stacking on furniture, then by footprint
 * overlap along each axis, then by tile coordinates. Subclasses supply the renderer and add
 * components to the GameObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using BaseGame;
using Game.GameBundle.Map;

namespace Game.GameBundle.DataModel.Unit
{
    public class BaseUnit
    {
        /// <summary>
        /// Event ids for the base class. BaseUnitMove uses 10 to 22 and Checkpoint uses 100, so the
        /// ids do not clash.
        /// </summary>
        public const int EVENT_UPDATE_TILE = 0;
        public const int EVENT_WARP_TILE = 1;
        public const int EVENT_UPDATE_DIRECTION = 2;

        protected Tile mTile;
        protected MapWorld mMap;
        protected GameObject mObject;
        protected Renderer mObjectRenderer;
        protected UnitType mType;
        protected int mId;
        protected int mDirection;
        protected Vector3 mPosition;
        protected DataBindingProperty<float> mAngle;

        protected int mWidthLeft;
        protected int mWidthRight;

        /// <summary>
        /// Tiles covered by the unit's footprint, filled by UpdateOnTiles. An empty list makes
        /// OrderCompare and GetBaseTiles fall back to the single Tile.
        /// </summary>
        public List<Tile> OnTiles;

        /// <summary>
        /// Maps each event id to its callbacks, kept in registration order.
        /// </summary>
        private Dictionary<int, List<Action<int, BaseUnit, object[]>>> mEvents = new Dictionary<int, List<Action<int, BaseUnit, object[]>>>();

        /// <summary>
        /// The GameObject is named from name plus id and placed on the "Unit" layer. Direction -1
        /// means no direction has been set yet, and the footprint starts at 1 by 1. mObjectRenderer
        /// is not assigned here, so SortingLayerName, SortingOrder and Select need a subclass to
        /// set it first.
        /// </summary>
        public BaseUnit(string name, UnitType type, int id)
        {
            mObject = new GameObject(name + id);
            mObject.layer = LayerMask.NameToLayer("Unit");
            mPosition = mObject.transform.position;

            mType = type;
            mId = id;
            mDirection = -1;
            StackHeight = 0;
            Height = 1;

            mWidthLeft = 1;
            mWidthRight = 1;

            mAngle = new DataBindingProperty<float>();
            OnTiles = new List<Tile>();
        }

        public LinkedListNode<BaseUnit> SortNode { get; set; }

        public int StackHeight { get; set; }
        public virtual int Height { get; set; }
        public int WidthLeft { get { return mWidthLeft; } }
        public int WidthRight { get { return mWidthRight; } }

        public GameObject Object { get { return mObject; } }
        public UnitType Type { get { return mType; } }
        public int Id { get { return mId; } set { mId = value; } }
        public virtual int Direction
        {
            get { return mDirection; }
            set
            {
                mDirection = value;
                Dispatch(EVENT_UPDATE_DIRECTION);
            }
        }

        public virtual MapWorld Map { get { return mMap; } set { mMap = value; } }
        public virtual Tile Tile
        {
            get { return mTile; }
            // Copies the tile height into StackHeight and raises EVENT_UPDATE_TILE only for a
            // non-null tile. Setting null just clears the field.
            set
            {
                mTile = value;

                if (mTile != null)
                {
                    StackHeight = mTile.Height;

                    Dispatch(EVENT_UPDATE_TILE);
                }
            }
        }

        [DataBinding]
        public virtual float Angle { get { return mAngle.Value; } set { mAngle.Value = value; } }
        public virtual string SortingLayerName { get { return mObjectRenderer.sortingLayerName; } set { mObjectRenderer.sortingLayerName = value; } }
        public virtual int SortingOrder { get { return mObjectRenderer.sortingOrder; } set { mObjectRenderer.sortingOrder = value; } }

        public virtual Vector3 Position
        {
            get { return mPosition; }
            // The logical position is kept as given, but the transform is raised 16 units for each
            // level of tile height, and z becomes 0. For example, (100, 50) on a height-2 tile is
            // drawn at (100, 82). Tile must be set before this runs.
            set
            {
                mPosition = value;

                mObject.transform.position = new Vector3(mPosition.x, mPosition.y + mTile.Height * 16f);
            }
        }

        /// <summary>
        /// Starts from the unit's own covered tiles and recursively adds the tiles of addon
        /// furniture whose StackHeight lies strictly between unit and target. This gives the ground
        /// a tall target rests on through intermediate stacked pieces. Union drops duplicate tiles.
        /// </summary>
        private List<Tile> GetBaseTiles(BaseUnit unit, BaseUnit target)
        {
            List<Tile> tiles = new List<Tile>(unit.OnTiles);
            unit.OnTiles.ForEach((tile) =>
            {
                if (tile.AddonFurnitures != null)
                {
                    tile.AddonFurnitures.ForEach((tileUnit) =>
                    {
                        if (unit.StackHeight < tileUnit.StackHeight && tileUnit.StackHeight < target.StackHeight)
                        {
                            tiles = tiles.Union(GetBaseTiles(tileUnit, target)).ToList();
                        }
                    });
                }
            });

            return tiles;
        }

        /// <summary>
        /// True when any tile under target matches a base tile of unit by x and y. Multi-tile
        /// targets check each covered tile; single-tile targets check only their anchor Tile.
        /// </summary>
        private bool OnTop(BaseUnit unit, BaseUnit target)
        {
            if (target.OnTiles != null && target.OnTiles.Count > 1)
            {
                foreach (Tile targetTile in target.OnTiles)
                {
                    foreach (Tile tile in GetBaseTiles(unit, target))
                    {
                        if (tile.x == targetTile.x && tile.y == targetTile.y)
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                foreach (Tile tile in GetBaseTiles(unit, target))
                {
                    if (tile.x == target.Tile.x && tile.y == target.Tile.y)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true when this unit orders before target. Stacking decides first: a lower unit
        /// under a higher target returns true, and the reverse returns false. If neither holds, the
        /// checks below compare footprints and then coordinates.
        /// </summary>
        public virtual bool OrderCompare(BaseUnit target)
        {
            if (StackHeight < target.StackHeight && OnTop(this, target))
            {
                return true;
            }
            else
            if (StackHeight > target.StackHeight && OnTop(target, this))
            {
                return false;
            }

            // Walks target's footprint along x on this unit's row. For target at x=5 with
            // WidthRight 2, it checks x=5 and x=4. If this unit covers one of those tiles, their y
            // values decide the order.
            for (int updown = target.Tile.x - target.WidthRight, downUp = target.Tile.x; downUp > updown; downUp--)
            {
                Tile tile = mMap.MapTile.GetTileByCoordinate(downUp, Tile.y);
                if (OnTiles.Count > 0)
                {
                    if (OnTiles.Contains(tile))
                    {
                        if (target.Tile.y > Tile.y)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    if (Tile.x == tile.x && Tile.y == tile.y)
                    {
                        if (target.Tile.y > Tile.y)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }

            // The same check along y, on this unit's column, using WidthLeft. Here the x values
            // decide the order.
            for (int left = target.Tile.y - target.WidthLeft, right = target.Tile.y; right > left; right--)
            {
                Tile tile = mMap.MapTile.GetTileByCoordinate(Tile.x, right);
                if (OnTiles.Count > 0)
                {
                    if (OnTiles.Contains(tile))
                    {
                        if (target.Tile.x > Tile.x)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    if (Tile.x == tile.x && Tile.y == tile.y)
                    {
                        if (target.Tile.x > Tile.x)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }

            // When the footprints did not settle the order, a smaller coordinate on either axis
            // orders first. For example, this at (2,2) and target at (3,4) returns true, and the
            // reverse pairing returns false.
            if (Tile.x == target.Tile.x && Tile.y < target.Tile.y) return true;
            if (Tile.y == target.Tile.y && Tile.x < target.Tile.x) return true;
            if (Tile.x < target.Tile.x && Tile.y < target.Tile.y) return true;
            if (target.Tile.x < Tile.x && target.Tile.y < Tile.y) return false;

            // Two units on the same tile compare x+y of their logical positions. This unit comes
            // first unless target's sum is larger.
            if (target.Tile == Tile) return !(target.Position.x + target.Position.y > Position.x + Position.y);

            return false;
        }

        /// <summary>
        /// Coordinates with no tile are ignored, and the unit stays where it is.
        /// </summary>
        public virtual void WarpTo(int x, int y)
        {
            Tile tile = mMap.MapTile.GetTileByCoordinate(x, y);

            if (tile != null)
            {
                WarpTile(tile);
            }
        }

        public virtual void WarpTile(Tile tile)
        {
            // Tile has to be set before Position, because the Position setter reads the new tile's
            // height. UpdateOnTiles also reads Tile and Direction.
            Tile = tile;
            Position = tile.Point;

            // OnTiles is rebuilt for the new tile, so tiles of an earlier warp do not stay in it.
            OnTiles.Clear();
            UpdateOnTiles();

            // Raised again after OnTiles has been rebuilt, since the Tile setter above already
            // raised it before the rebuild. EVENT_WARP_TILE follows so listeners can tell a warp
            // apart from an ordinary tile change.
            Dispatch(EVENT_UPDATE_TILE);

            Dispatch(EVENT_WARP_TILE);
        }

        /// <summary>
        /// Adds the footprint tiles, which run from the anchor tile toward lower x and y.
        /// Directions 1 and 3 swap the widths. For example, anchor (5,5) with right 2 and left 3
        /// adds x 5..4 by y 5..3, six tiles, clipped at 0. The list is not cleared here, so callers
        /// clear it first.
        /// </summary>
        public void UpdateOnTiles()
        {
            int right = mWidthRight;
            int left = mWidthLeft;

            if (Direction == 1 || Direction == 3)
            {
                left = mWidthRight;
                right = mWidthLeft;
            }

            for (int updown = Tile.x; updown >= 0 && updown >= Tile.x - right + 1; updown--)
            {
                for (int downup = Tile.y; downup >= 0 && downup >= Tile.y - left + 1; downup--)
                {
                    // Row-major index: x times map height plus y, as MapTile lays out its tiles.
                    int tileIndex = updown * mMap.MapTile.Height + downup;
                    float pointX = (Tile.x - updown - (Tile.y - downup)) * 32f;
                    float pointY = ((Tile.y - downup) + (Tile.x - updown)) * 16f;
                    Tile tile = mMap.MapTile.Tiles[tileIndex];
                    OnTiles.Add(tile);
                }
            }
        }

        /// <summary>
        /// The property block changes only this renderer's outline values and leaves the shared
        /// material unchanged. It turns the outline on or off and sets its colour to yellow.
        /// </summary>
        public void Select(bool outline)
        {
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            mObjectRenderer.GetPropertyBlock(block);
            block.SetFloat("_Outline", outline ? 1 : 0);
            block.SetColor("_OutlineColor", Color.yellow);
            mObjectRenderer.SetPropertyBlock(block);
        }

        /// <summary>
        /// Disables the components and detaches the unit from its map, but keeps the GameObject,
        /// unlike Destroy.
        /// </summary>
        public virtual void Leave()
        {
            ClearObject();

            Map = null;
        }

        protected void ClearObject()
        {
            foreach (MonoBehaviour comp in mObject.GetComponents<MonoBehaviour>())
            {
                comp.enabled = false;
            }
        }

        public void AddListener(int evt, Action<int, BaseUnit, object[]> callback)
        {
            List<Action<int, BaseUnit, object[]>> callbacks;

            if (!mEvents.TryGetValue(evt, out callbacks))
            {
                callbacks = new List<Action<int, BaseUnit, object[]>>();
                mEvents.Add(evt, callbacks);
            }

            callbacks.Add(callback);
        }

        /// <summary>
        /// Removes every callback for this event id, not just one.
        /// </summary>
        public void RemoveListener(int evt)
        {
            mEvents.Remove(evt);
        }

        public void RemoveListeners()
        {
            mEvents.Clear();
        }

        public void RemoveListener(int evt, Action<int, BaseUnit, object[]> callback)
        {
            List<Action<int, BaseUnit, object[]>> callbacks;

            if (mEvents.TryGetValue(evt, out callbacks))
            {
                callbacks.Remove(callback);
            }
        }

        /// <summary>
        /// Calls the callbacks in registration order with this unit as sender. A callback that adds
        /// or removes listeners for the same event while it runs makes the foreach throw.
        /// </summary>
        public void Dispatch(int evt, params object[] arguments)
        {
            List<Action<int, BaseUnit, object[]>> callbacks;

            if (mEvents.TryGetValue(evt, out callbacks))
            {
                foreach (Action<int, BaseUnit, object[]> callback in callbacks)
                {
                    callback.Invoke(evt, this, arguments);
                }
            }
        }

        /// <summary>
        /// Needs a MeshRenderer on the object. GetComponent returns null otherwise.
        /// </summary>
        public virtual void Hide()
        {
            Object.GetComponent<MeshRenderer>().enabled = false;
        }

        public virtual void Show()
        {
            Object.GetComponent<MeshRenderer>().enabled = true;
        }

        /// <summary>
        /// Disables components and drops listeners before destroying the GameObject immediately, so
        /// nothing reacts while it is being torn down. Afterwards the unit holds no map, tile or
        /// tile list.
        /// </summary>
        public virtual void Destroy()
        {
            ClearObject();

            mEvents.Clear();

            GameObject.DestroyImmediate(mObject);

            mMap = null;
            mTile = null;

            if (OnTiles != null)
            {
                OnTiles.Clear();
                OnTiles = null;
            }
        }
    }
}
