/*
 * Moves a unit along a queue of timed waypoints, one segment at a time. AddWaypoints fills the
 * queue and, if the component is idle, enables it and calls Next. Next dequeues a waypoint, starts
 * the segment from the unit's current position, sets the direction and target, and dispatches the
 * action's events. Update then interpolates every frame and calls Next when the segment ends; an
 * empty queue disables the component and dispatches move-end. Init must run first, since it
 * creates the queue and leaves the component disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.GameBundle.DataModel.Monster;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Map;

namespace Components
{
    public class SyncMoveWaypointComponent : BaseGame.BaseComponent
    {
        private static byte[] DIRECTION = new byte[] { 0, 2, 4, 6 };

        private ActionType mAction;
        /// <summary>
        /// Cancel or an interrupting AddWaypoints empties this queue, but the segment already in
        /// progress still finishes.
        /// </summary>
        private Queue<MoveWaypoint> mWaypointList;
        private BaseUnitMove mUnit;
        private MapTile mMapTile;

        private MoveWaypoint mWaypoint;
        private Vector3 mStartPoint;
        private Vector3 mEndPoint;

        private float mSpeedTime;
        private float mDuration;

        /// <summary>
        /// Seconds elapsed in the current segment, scaled by the backlog speed during moves; reset
        /// to zero at each segment start.
        /// </summary>
        private float mTimer;
        /// <summary>
        /// Length in seconds of the current move segment, used as the interpolation divisor.
        /// </summary>
        private float mTime;

        /// <summary>
        /// 시작 포인트 (더미)
        /// </summary>
        private Vector3 mStartDummyPoint;

        /// <summary>
        /// 끝 포인트 (더미)
        /// </summary>
        private Vector3 mEndDummyPoint;

        public void Init()
        {

            mWaypointList = new Queue<MoveWaypoint>();
           mSpeedTime = 0.18f;
            mEndPoint = new Vector3();

            enabled = false;
        }
        public BaseUnitMove Unit
        {
            set
            {
                mUnit = value;
                UpdateMap();
            }
            get { return mUnit; }
        }

        public void UpdateMap() {
            // Caches the unit's tile grid, or null when there is no unit or map; call it again if
            // the unit's map changes.
            mMapTile = mUnit == null ? null : mUnit.Map != null ? mUnit.Map.MapTile : null;
        }

        public float SpeedInt {
            // Milliseconds to seconds, e.g. 250 gives 0.25.
            set { mSpeedTime = (float)value / 1000.0f; }
        }

        public void AddWaypoints(MoveWaypoint[] waypoints, bool interrupt = false) {

            // The clear happens before the empty check, so an empty interrupting call still drops
            // all pending waypoints.
            if (interrupt) mWaypointList.Clear();
            if (waypoints.Length < 1) return;
            // A dash at the head discards everything queued and dispatches event 16 with its time
            // before the dash itself is queued.
            if (waypoints[0].Action == (byte)ActionType.DASH) { 
                Cancel();
                mTime = waypoints[0].Time;
                mUnit.Dispatch(16, waypoints[0].Time);
            }

            for (int i = 0; i < waypoints.Length; ++i) mWaypointList.Enqueue(waypoints[i]);
            // If a segment is already running, the new waypoints are only appended and are reached
            // when the current one ends.
            if (enabled == false) {
                enabled = true;
                mTimer = 0.0f;
                Next();
            }
        }

        public void Cancel() {    
            mWaypointList.Clear();
        }

        private void Next()
        {
            if (mAction == ActionType.IDLE)
            {
                mUnit.Dispatch(BaseUnitMove.EVENT_ANIMATION_IDLE);
            }

            if (mWaypointList.Count == 0)
            {
                enabled = false;
                mUnit.Dispatch(BaseUnitMove.EVENT_MOVE_END);
                return;
            }

            var prevAction = mAction;
            mStartPoint = mUnit.Position;
            mWaypoint = mWaypointList.Dequeue();

            mUnit.Direction = mWaypoint.Direction;

            mAction = (ActionType)mWaypoint.Action;
            mEndPoint.x = mWaypoint.x;
            mEndPoint.y = mWaypoint.y;
            mTime = mWaypoint.Time;

            mDuration = mWaypoint.AnimationScale;

            // Monsters aim at the waypoint shifted by their own offset.
            Monster m = mUnit as Monster;
            if (m != null)
            {
                mEndPoint.x += m.mMobOffsetPoint.x;
                mEndPoint.y += m.mMobOffsetPoint.y;
            }

            switch (mAction)
            {
                case ActionType.MOVE:
                case ActionType.IDLE:
                    mUnit.Dispatch(enabled ? BaseUnitMove.EVENT_MOVE_BEGIN : BaseUnitMove.EVENT_MOVE_END);
                    break;
                case ActionType.DASH:
                    mUnit.Dispatch(BaseUnitMove.EVENT_MOVE_END);
                    mUnit.Dispatch(BaseUnitMove.EVENT_DASH);
                    break;
                case ActionType.FORWARD:
                    mUnit.Dispatch(BaseUnitMove.EVENT_MOVE_END);
                    break;
                case ActionType.JUMP:
                    mUnit.Dispatch(BaseUnitMove.EVENT_MOVE_END);

                    // Jumps need a tile grid and a tile at the target; the visual end point is
                    // raised by Height times 16, e.g. height 2 gives 32, while mEndPoint stays
                    // unraised.
                    Tile t = mMapTile.GetTileByPoint(mEndPoint);
                    int h = t.Height * 16;

                    // 셋팅
                    mStartDummyPoint = mUnit.Object.transform.position;
                    mEndDummyPoint.x = t.Point.x;
                    mEndDummyPoint.y = t.Point.y + h;

                    // Scales the animation to fit the waypoint's duration, e.g. a duration of half
                    // JUMP_ANIMATION_TIME gives speed 2.
                    mUnit.Dispatch(BaseUnitMove.EVENT_JUMP_SPEED, MapSettings.JUMP_ANIMATION_TIME / mDuration);
                    mUnit.Dispatch(BaseUnitMove.EVENT_JUMP);
                    break;
            }
        }

        void Update()
        {
            switch (mAction)
            {
                case ActionType.MOVE:
                case ActionType.DASH:
                case ActionType.FORWARD:
                case ActionType.KNOCK_BACK:
                case ActionType.IDLE:
                    if (mWaypointList == null) return;
                    int Count = mWaypointList.Count == 0?1:mWaypointList.Count;
                    float backlogDivisor = 15f;
                    // Catches up on a backlog, e.g. 30 queued gives 1 + 30/15 = 3 times speed, but
                    // fewer than two queued keeps normal speed.
                    float speed = 1+ (Count / backlogDivisor);
                    speed = (mWaypointList.Count < 2) ? 1 : speed; 
                    mTimer += Time.deltaTime * speed;
                    // Lerp clamps t to 1, so once mTimer reaches mTime the position equals
                    // mEndPoint and the check below advances.
                    mUnit.Position = Vector3.Lerp(mStartPoint, mEndPoint, mTimer / mTime);
                    UpdateTile(mUnit.Position);

                    if (mUnit.Position == mEndPoint)
                    {
                        mTimer = 0;
                        Next();
                    }
                    break;
                // The logical position and the raised visual transform are interpolated separately
                // over the waypoint's AnimationScale, and the tile follows the logical one.
                case ActionType.JUMP:
                    mTimer += Time.deltaTime;

                    Vector3 v = Vector3.Lerp(mStartPoint, mEndPoint, mTimer / mDuration);
                    Vector3 w = Vector3.Lerp(mStartDummyPoint, mEndDummyPoint, mTimer / mDuration);

                    UpdateTile(v);

                    if (mTimer < mDuration)
                    {
                        mUnit.Position = v;
                        mUnit.Object.transform.position = w;
                    }
                    else
                    {
                        mTimer = 0;
                        Next();
                    }

                    break;
            }
        }

        /// <summary>
        /// The position arrives as Vector2, so z is dropped; nothing changes without a grid or a
        /// tile, and Tile is assigned only when it differs.
        /// </summary>
        private void UpdateTile(Vector2 point)
        {
            if (mMapTile == null) return;
            Tile t = mMapTile.GetTileByPoint(point);

            if (t == null) return;
            if (t != mUnit.Tile)
                mUnit.Tile = t;

        }
    }

    /// <summary>
    /// Action holds an ActionType value; x and y give the target; Time gives a move segment's
    /// length in seconds, and AnimationScale gives a jump's length.
    /// </summary>
    public class MoveWaypoint
    {
        public byte Action;
        public byte Direction;
        public float x;
        public float y;
        public float Time;
        public float AnimationScale;
    }
}
