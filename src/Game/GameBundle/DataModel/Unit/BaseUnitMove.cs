/*
 * Adds tile movement and synchronized waypoint movement to a map unit, through two components
 * attached to its GameObject. Each component gets a back reference to the unit. Changes to the map
 * or speed are passed on to both components, so they always agree. The class also defines the
 * movement and combat event ids used with the base Dispatch, and builds a box collider sized from
 * the unit's Height.
 */
using UnityEngine;

using BaseGame;

using Game.GameBundle.Map;

using Components;

namespace Game.GameBundle.DataModel.Unit
{
    public class BaseUnitMove : BaseUnit
    {
        /// <summary>
        /// Event ids from 10 upward, so they do not overlap the base class ids 0 to 2.
        /// </summary>
        public const int EVENT_ANIMATION_IDLE = 10;
        public const int EVENT_MOVE_BEGIN = 11;
        public const int EVENT_MOVE_END = 12;
        public const int EVENT_JUMP = 13;
        public const int EVENT_JUMP_SPEED = 14;
        public const int EVENT_DASH = 15;
        public const int EVENT_KNOCK_BACK = 16;
        public const int EVENT_ATTACK = 17;
        public const int EVENT_HIT = 18;
        public const int EVENT_SKILL = 19;
        public const int EVENT_CAST_BEGIN = 20;
        public const int EVENT_CAST_END = 21;
        public const int EVENT_RUN_BEGIN = 22;

        protected TileMoveComponent mTileMove;
        protected SyncMoveWaypointComponent mWaypointMove;

        private float mMoveSpeed;

        public BaseUnitMove(string name, UnitType type, int id)
            : base(name, type, id)
        {
            // Normal movement
            mTileMove = mObject.AddComponent<TileMoveComponent>();
            mTileMove.Init();
            mTileMove.Unit = this;

            // Syncronized movement.
            mWaypointMove = mObject.AddComponent<SyncMoveWaypointComponent>();
            mWaypointMove.Unit = this;
            mWaypointMove.Init();
        }

        public TileMoveComponent TileMoving { get { return mTileMove; } }
        public SyncMoveWaypointComponent WaypointMoving { get { return mWaypointMove; } }

        /// <summary>
        /// Both components get the raw value, while this class stores it divided by 1000. For
        /// example, setting 2500 reads back as 2.5.
        /// </summary>
        public float MoveSpeed { get { return mMoveSpeed; } set { mMoveSpeed = value / 1000; mTileMove.SpeedInt = value; mWaypointMove.SpeedInt = value; } }

        public override MapWorld Map
        {
            get { return mMap; }
            // Both movement components are told about the new map so their tile lookups follow it.
            set
            {
                mMap = value;
                mTileMove.UpdateMap();
                mWaypointMove.UpdateMap();
            }
        }

        /// <summary>
        /// Base Destroy runs first, then the tile mover's link back to this unit is cleared.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();

            mTileMove.Unit = null;
        }

        private BoxCollider2D mCollide;

        public BoxCollider2D Collide { get { return mCollide; } }

        /// <summary>
        /// Reuses an existing collider, so calling this again only resizes it. The height is
        /// (Height + 2) * 16, and the offset uses integer division. For example, Height 1 gives 48,
        /// so the size is 64 by 48 and the y offset is 8. Height 12 gives 224 and an offset of 96.
        /// </summary>
        protected void AddCollide()
        {
            if (mCollide == null)
            {
                mCollide = mObject.AddComponent<BoxCollider2D>();
            }

            int collideHeitht = (Height + 2) * 16;

            mCollide.size = new Vector3(64f, collideHeitht, 1.0f);
            mCollide.offset = new Vector2(0, collideHeitht / 2 - 16);
        }
    }
}
