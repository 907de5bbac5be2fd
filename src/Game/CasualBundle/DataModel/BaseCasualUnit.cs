/*
 * Extends the map unit with an item id, a state that picks its sorting layer, footprint widths,
 * and a 2D polygon collider shaped from those widths and Height. Subclasses override SetState and
 * SetAppearance. AddCollide rebuilds the collider outline whenever they call it, and TurnCollide
 * creates the collider on first use.
 */
using System;
using UnityEngine;
using BaseGame;

using Game.GameBundle;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Map;


namespace Game.CasualBundle.DataModel
{
    public class BaseCasualUnit : BaseUnit
    {
        public const int EVENT_JOIN_WORLD = 10;
        public const int EVENT_LEAVE_WORLD = 11;

        public BaseCasualUnit(string name, UnitType type, int id, int itemId)
            : base(name, type, id)
        {
            ItemId = itemId;
        }

        /// <summary>
        /// Created lazily by AddCollide and reused afterwards; only its points change on rebuild.
        /// </summary>
        private PolygonCollider2D mCollide;

        private UnitState mState;
        public UnitState State { get { return mState; } }

        public UnitPoint mStartPoint;
        public bool IsBelow = false;
        private UnitTopType mTopType;

        public int PivotXData { get; set; }
        public int PivotYData { get; set; }
        public virtual int ItemId { get; set; }

        public virtual void SetState(UnitState state)
        {
            if (state == UnitState.Preview)
            {
                // Preview units draw on the "frontEffect" layer; every other state uses "unit".
                SortingLayerName = "frontEffect";
            }
            else
            {
                SortingLayerName = "unit";
            }
            this.mState = state;
        }

        /// <summary>
        /// The base version has nothing to load and runs loadSuccess at once.
        /// </summary>
        public virtual void SetAppearance(Action loadSuccess = null)
        {
            if (loadSuccess != null)
            {
                loadSuccess.Invoke();
            }
        }

        public PolygonCollider2D Collide { get { return mCollide; } }

        protected void AddCollide()
        {
            if (mCollide == null)
            {
                mCollide = mObject.AddComponent<PolygonCollider2D>();
            }

            // Each height step raises the outline's top edge by 16 units.
            float TYPE_HEIGHT = 16 * Height;

            // Center uses the base WidthLeft/WidthRight, while Pivot uses the Data widths; any
            // other start point leaves the existing points. Example for both, with widths 1 and 1
            // and Height 1: (0,-16), (32,0), (32,16), (0,32), (-32,16), (-32,0), a 64 by 32
            // diamond lifted by 16.
            switch (mStartPoint)
            {
                case UnitPoint.Center:
                    float x1 = (WidthLeft - WidthRight);
                    float x2 = WidthLeft + WidthRight;
                    float x3 = 16;
                    float x4 = 8;
                    mCollide.points = new[] { 
					new Vector2(x1*x3, -x2*x4), 
					new Vector2(x2*x3, -x1*x4),
					new Vector2(x2*x3, -x1*x4+TYPE_HEIGHT), 
					new Vector2(-x1*x3, x2*x4+TYPE_HEIGHT),  
					new Vector2(-x2*x3, x1*x4+TYPE_HEIGHT),  
					new Vector2(-x2*x3, x1*x4)
				};
                    break;
                case UnitPoint.Pivot:
                    mCollide.points = new[] { 
					new Vector2(0, -16), 
					new Vector2(WidthRightData*32, 16*(WidthRightData-1)),
					new Vector2(WidthRightData*32, 16*(WidthRightData-1)+TYPE_HEIGHT), 
					new Vector2((WidthRightData-WidthLeftData)*32, (WidthRightData+WidthLeftData-1)*16 + TYPE_HEIGHT),  
					new Vector2(-(WidthLeftData)*32, 16*(WidthLeftData-1)+TYPE_HEIGHT),  
					new Vector2(-(WidthLeftData)*32, 16*(WidthLeftData-1))
				};
                    break;
            }
        }

        public void TurnCollide(bool isOn)
        {
            if (mCollide == null)
            {
                AddCollide();
            }

            mCollide.enabled = isOn;
        }

        private int mWidthLeftData = 1;
        public int WidthLeftData
        {
            get
            {
                return mWidthLeftData;
            }
            set
            {
                // Writes the base width field too, so the Center and Pivot shapes see the same
                // value.
                this.mWidthLeftData = this.mWidthLeft = value;
            }
        }

        private int mWidthRightData = 1;
        public int WidthRightData
        {
            get
            {
                return mWidthRightData;
            }
            set
            {
                this.mWidthRightData = this.mWidthRight = value;
            }
        }

        public UnitTopType TopType
        {
            set { mTopType = value; }
            get { return mTopType; }
        }

        protected static void OnJoinWorld(MapWorld map, BaseUnit unit) { }

        protected static void OnLeaveWorld(MapWorld map, BaseUnit unit) { }


        /// <summary>
        /// Drops the tile list and collider reference before the base cleanup.
        /// </summary>
        public override void Destroy()
        {
            if (this.OnTiles != null)
            {
                this.OnTiles.Clear(); this.OnTiles = null;
            }
            mCollide = null;
            base.Destroy();
        }
    }

}
