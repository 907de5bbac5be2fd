/*
 * Drives a player's movement on an isometric tile map and records that movement as waypoints for
 * syncing. Joystick input goes through MoveAngle, which sets the step vector and registers
 * MoveUpdate on the per-frame update. Each frame the player steps along that vector, falls back to
 * wall-avoiding steps when blocked, and every 0.3 s flushes the waypoints through the
 * EVENT_MOVE_UPDATE dispatch. Dash, Forward and Jump are timed interpolations held in SyncControl
 * objects and driven by their own update callbacks, and the mAction state lets only one of them
 * run at a time. Player must be set before Init, and Init must run before movement starts, since
 * the map cache and the waypoint list come from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseGame;
using UnityEngine;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.Map;
using Libraries;
using Libraries.Expands;
using Service;
using Game.GameBundle.DataModel.Unit;

namespace Components
{
    public class ControlMoveComponent : BaseComponent
    {
        /// <summary>
        /// Event id under which UpdateSync dispatches the pending waypoint list.
        /// </summary>
        public const int EVENT_MOVE_UPDATE = 0;
        public bool IsMove
        {
            get { return isMove; }
            set
            {
                isMove = value;
            }
        }
        /// <summary>
        /// Setting the player also caches its map's MapTile, or null when the player or its map is
        /// null. Every tile lookup below goes through that cache, so a player whose map changes has
        /// to be assigned again.
        /// </summary>
        public Player Player
        {
            get { return mPlayer; }
            set
            {
                mPlayer = value;
                mMapTile = mPlayer == null ? null : mPlayer.Map == null ? null : mPlayer.Map.MapTile;
            }
        }
        /// <summary>
        /// Seconds needed to travel one MapSettings.TILE_RANGE, since each step divides by it; a
        /// larger value means slower movement.
        /// </summary>
        public float Speed
        {
            get { return mSpeedTime; }
            set { mSpeedTime = value; }
        }
        public int SpeedInt
        {
            // Takes the same value in milliseconds, so 180 becomes 0.18 s.
            set { mSpeedTime = value / 1000.0f; }
        }

        /// <summary>
        /// Changes the facing only in the MOVE state; during a dash or jump the write is ignored.
        /// Degrees map to four directions: [340,360) and [0,90) right, [90,200) back, [200,270)
        /// left, [270,340) front. A value outside 0 to 360 keeps the current direction. A direction
        /// waypoint is then queued and everything pending is flushed at once.
        /// </summary>
        public float Angle
        {
            get { return mAngle; }
            set
            {
                if (mAction != ActionType.MOVE) return;

                mAngle = value;

                if ((mAngle >= 340.0f && mAngle < 360.0f) || (mAngle >= 0 && mAngle < 90.0f))
                {
                    mPlayer.Direction = MapSettings.DIRECTION_RIGHT;
                }
                else if (mAngle >= 90.0f && mAngle < 200)
                {
                    mPlayer.Direction = MapSettings.DIRECTION_BACK;
                }
                else if (mAngle >= 200.0f && mAngle < 270.0f)
                {
                    mPlayer.Direction = MapSettings.DIRECTION_LEFT;
                }
                else if (mAngle >= 270 && mAngle < 340.0f)
                {
                    mPlayer.Direction = MapSettings.DIRECTION_FRONT;
                }
                SaveDirection();
                ForceSync(ActionType.MOVE);
            }
        }

        /// <summary>
        /// Sets the default speed of 0.18 s per tile range, starts duplicate detection from the
        /// current position and creates the waypoint list. It reads mPlayer, so Player must be set
        /// first.
        /// </summary>
        public void Init()
        {
            mSpeedTime = 0.18f;

            mLastPoint = mPlayer.Position;

            mWaypointList = new List<MoveWaypoint>();
        }

        /// <summary>
        /// Starts per-frame movement once; repeated calls while already moving do nothing, so
        /// MoveAngle can call it on every input change. Both timers restart so the first waypoint
        /// and the first sync are measured from this moment.
        /// </summary>
        public void Move()
        {
            if (isMove) return;

            isMove = true;

            mWayPointTimer = 0.0f;
            mSyncTimer = 0.0f;
            mPlayer.Dispatch(PlayerEvent.START_MOVE);
            AddOnUpdate(MoveUpdate);
        }

        /// <summary>
        /// Runs each frame while moving and does nothing outside the MOVE state, so a dash or jump
        /// pauses stepping without unregistering it.
        /// </summary>
        public void MoveUpdate()
        {
            if (mWaypointList.Count > 0)
            {
                mWayPointTimer += Time.deltaTime;
            }

            if (mAction == ActionType.MOVE)
            {
                // Same angle-to-direction ranges as the Angle setter, but here the facing changes
                // without queuing a direction waypoint.
                if ((mAngle >= 340.0f && mAngle < 360.0f) || (mAngle >= 0 && mAngle < 90.0f))
                {
                    mPlayer.Direction = MapSettings.DIRECTION_RIGHT;
                }
                else if (mAngle >= 90.0f && mAngle < 200)
                {
                    mPlayer.Direction = MapSettings.DIRECTION_BACK;
                }
                else if (mAngle >= 200.0f && mAngle < 270.0f)
                {
                    mPlayer.Direction = MapSettings.DIRECTION_LEFT;
                }
                else if (mAngle >= 270 && mAngle < 340.0f)
                {
                    mPlayer.Direction = MapSettings.DIRECTION_FRONT;
                }

                // The step covers TILE_RANGE every mSpeedTime seconds. With the default 0.18 and a
                // 0.018 s frame, it moves a tenth of mSpeedDirection.
                Vector3 next = mPlayer.Position + mSpeedDirection * Time.deltaTime / mSpeedTime;

                // -1 is passed as the avoid angle for a straight step; the sideways passages are
                // tried only when this step is refused.
                if (!MovePlayer2Point(next, -1))
                {
                    MovePlayerAvoidWall();
                }

                TimeSync(ActionType.MOVE, 0.3f);
            }            
        }

        /// <summary>
        /// An idle waypoint is flushed only in the MOVE state, so stopping during a dash or jump
        /// leaves their sync alone. The update callback is removed in every case.
        /// </summary>
        public void StopMove()
        {
            if (mAction == ActionType.MOVE)
            {
                ForceSync(ActionType.IDLE);
            }
            isMove = false;
            mPlayer.Dispatch(PlayerEvent.STOP_MOVE);
            RemoveOnUpdate(MoveUpdate);
        }

        /// <summary>
        /// Input entry point. It stores the angle without the MOVE-state check that the Angle
        /// setter has, turns it into the step vector and the wall-avoid offsets, then starts
        /// moving.
        /// </summary>
        public float MoveAngle
        {
            set
            {
                mAngle = value;
                // The angle is converted with the 64 by 32 ellipse that this class also uses for
                // dash distances, and 360 minus the result, in radians, gives the step heading.
                // For a converted 90, rotation is 270 degrees and the step is (0, -TILE_RANGE).
                float angle = IsoTools.GetAngle4EllispeIso(mAngle, 64, 32);
                float rotation = 360.0f - angle;

                rotation *= Mathf.Deg2Rad;

                mSpeedDirection = new Vector2(
                    Mathf.Cos(rotation), Mathf.Sin(rotation)) * MapSettings.TILE_RANGE;

                float direction = IsoTools.GetAngle4EllispeIso(mSpeedDirection, 64, 32);

                // Each of the four entries holds the difference between the step heading and the
                // matching MapSettings.AVOID_ANGLE; MovePlayerAvoidWall later passes these to
                // IsoTools to choose passages.
                for (int i = 0; i < mColisionDirection.Length; ++i)
                {
                    mColisionDirection[i] = IsoTools.GetDiffBy2Degrees(direction, MapSettings.AVOID_ANGLE[i]);
                }
                Move();
            }
        }

        /// <summary>
        /// Queues the current position with the time since the previous waypoint, then restarts
        /// that timer and remembers the position for the duplicate check.
        /// </summary>
        private void SaveWaypoint(byte flag)
        {
            Vector3 position = mPlayer.Position;

            // Standing still records nothing except an idle stop, which keeps duplicate points off
            // the sync list.
            if (mLastPoint == position && flag != (byte)ActionType.IDLE) return;

            var waypoint = new MoveWaypoint();
            waypoint.Direction = (byte)mPlayer.Direction;
            waypoint.x = position.x;
            waypoint.y = position.y;
            waypoint.Time = mWayPointTimer;
            waypoint.Action = flag;

            mWaypointList.Add(waypoint);

            mLastPoint = position;
            mWayPointTimer = 0.0f;
        }

        /// <summary>
        /// Queues an explicit target point, such as a jump's landing tile, together with an
        /// animation scale. It leaves Time at its default and touches neither mLastPoint nor the
        /// waypoint timer.
        /// </summary>
        private void SaveWaypoint(byte flag, Vector2 point, float scale)
        {
            var waypoint = new MoveWaypoint();
            waypoint.Direction = (byte)mPlayer.Direction;
            waypoint.x = point.x;
            waypoint.y = point.y;
            waypoint.Action = flag;
            waypoint.AnimationScale = scale;

            mWaypointList.Add(waypoint);
        }

        /// <summary>
        /// Queues a facing change at the current position with a fixed 0.1 s time and no action
        /// value. It skips the duplicate check, so a turn in place is still recorded.
        /// </summary>
        private void SaveDirection()
        {
            Vector3 position = mPlayer.Position;

            var waypoint = new MoveWaypoint();
            waypoint.Direction = (byte)mPlayer.Direction;
            waypoint.x = position.x;
            waypoint.y = position.y;
            waypoint.Time = 0.1f;

            mWaypointList.Add(waypoint);
        }

        /// <summary>
        /// Flushes once the accumulated frame time reaches the interval, then restarts from zero
        /// and drops the overshoot. With 0.3 s and 0.016 s frames it fires on the 19th frame, at
        /// 0.304 s.
        /// </summary>
        private void TimeSync(ActionType action, float sync)
        {
            mSyncTimer += Time.deltaTime;
            if (mSyncTimer >= sync)
            {
                ForceSync(action);
                mSyncTimer = 0.0f;
            }
        }

        private void ForceSync(ActionType action, Vector2 point, float scale)
        {
            SaveWaypoint((byte)action, point, scale);
            UpdateSync();
        }

        /// <summary>
        /// Queues a waypoint and sends everything pending in one dispatch.
        /// </summary>
        private void ForceSync(ActionType action)
        {
            SaveWaypoint((byte)action);
            UpdateSync();
        }

        /// <summary>
        /// Sends nothing when the list is empty. The list object itself is the payload and is
        /// cleared right after Dispatch returns, so a listener that keeps the reference finds it
        /// empty.
        /// </summary>
        private void UpdateSync()
        {
            if (mWaypointList.Count > 0)
            {
                Dispatch(EVENT_MOVE_UPDATE, mWaypointList);
                mWaypointList.Clear();
            }
        }

        /// <summary>
        /// Drains the pending waypoints into an array, for callers that pull them instead of
        /// listening to EVENT_MOVE_UPDATE.
        /// </summary>
        public MoveWaypoint[] getwaypoint()
        {
            MoveWaypoint[] waypoints = mWaypointList.ToArray();
            mWaypointList.Clear();
            return waypoints;
        }
        private void Update()
        {
        }
        /// <summary>
        /// Fallback when the straight step is blocked. IsoTools turns mColisionDirection into
        /// candidate passages, each with a distance factor. Each passage is tried in turn along its
        /// tile direction, scaled like a normal step, and the first accepted step ends the search.
        /// If none is accepted, the player stays put this frame.
        /// </summary>
        private void MovePlayerAvoidWall()
        {
            List<int> passages;
            List<float> distances;
            IsoTools.MovePlayerAvoidWall(mColisionDirection, out passages, out distances);
            for (int i = 0; i < passages.Count; ++i)
            {
                Vector3 next = mPlayer.Position
                + MapSettings.ALL_TILE_DIRECTIONS[passages[i]].normalized * MapSettings.TILE_RANGE * distances[i] * Time.deltaTime / mSpeedTime;

                if (MovePlayer2Point(next, MapSettings.AVOID_ANGLE[passages[i]]))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Accepts a step only if next lies on a tile and every probe point around it, found from
        /// the avoid angle and the current angle, lies on a tile that passes the block and height
        /// tests. On success it moves the player, switches tile when the tile changes, and adds the
        /// frame time to the waypoint timer.
        /// </summary>
        private bool MovePlayer2Point(Vector3 next, float AvoidAngle)
        {
            var nextTile = mMapTile.GetTileByPoint(next);

            if (nextTile == null) return false;

            List<Vector3> collisionControls =
                    IsoMapForCloudWalker.GetPlayerAroundPoint(next, AvoidAngle, mAngle);


            bool isGoPoint = true;

            for (int i = 0; i < collisionControls.Count; i++)
            {
                var t = mMapTile.GetTileByPoint(collisionControls[i]);

                if (t == null)
                {
                    isGoPoint = false;
                    break;
                }
                else
                {
                    int delta = t.Height - mPlayer.Tile.Height;

                    // Blocks tile types from BLOCK on (as the path finder does) and any height step
                    // over 2. For example, going from height 3 to 6 is refused, while 3 to 5 is allowed.
                    if (t.Type >= TileType.BLOCK || Mathf.Abs(delta) > 2)
                    {
                        isGoPoint = false;
                        break;
                    }
                }
            }

            if (isGoPoint)
            {
                if (nextTile != mPlayer.Tile)
                {
                    mPlayer.Tile = nextTile;
                }
                mPlayer.Position = next;
                mWayPointTimer += Time.deltaTime;
                return true;
            }
            return false;
        }

        /// <summary>
        /// MOVE is the free state and is always accepted; any other action is accepted only from
        /// MOVE. While a dash or jump runs, a second Dash, Forward or Jump returns false until the
        /// state goes back to MOVE.
        /// </summary>
        private bool SetAction(ActionType action)
        {
            if (action == ActionType.MOVE)
            {
                mAction = action;
                return true;
            }
            else
            {
                if ((mAction != ActionType.MOVE) && (action != ActionType.MOVE)) return false;

                mAction = action;
                return true;
            }
        }

        /// <summary>
        /// A forward dash over the given tiles at 0.1 s per tile, so 3 tiles take 0.3 s.
        /// </summary>
        public bool Forward(int tiles)
        {
            return Dash(ActionType.FORWARD, tiles, tiles * 0.1f);
        }

        /// <summary>
        /// The DASH event is dispatched only when the dash actually starts.
        /// </summary>
        public bool Dash()
        {
            if (Dash(ActionType.DASH, MapSettings.DASH_DISTANCE, MapSettings.DASH_TIME))
            {
                mPlayer.Dispatch(PlayerEvent.DASH);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Both callers end up in the DASH state here; the action argument only labels the sync
        /// waypoints. GetTilePassByAngle finds the end point along Angle up to distance. Duration
        /// is scaled by the reachable share of the distance to keep the speed fixed: when distf is
        /// half of distance, Duration is half of time. Limit keeps the full time, and because
        /// Vector3.Lerp clamps, the player rests at the end point until Limit passes.
        /// </summary>
        private bool Dash(ActionType action, float distance, float time)
        {
            if (!SetAction(ActionType.DASH)) return false;

            Vector2 endPoint;
            IsoMapForCloudWalker.GetTilePassByAngle(mPlayer.Position, Angle, distance, mMapTile, out endPoint);

            float distf = IsoTools.GetIsoDistance(mPlayer.Position, endPoint, 64, 32);

            mDash = new SyncControl();
            mDash.Action = action;
            mDash.StartPoint = mPlayer.Position;
            mDash.EndPoint = endPoint;
            mDash.Duration = time * distf / distance;
            mDash.Limit = time;

            mWayPointTimer = 0.0f;
            mSyncTimer = 0.0f;

            AddOnUpdate(UpdateDash);

            return true;
        }

        /// <summary>
        /// Per-frame dash step. UpdateTile runs first and may snap Position to the point of a newly
        /// entered tile; while under Limit, the interpolated position then overwrites it, and
        /// waypoints go out every 0.1 s.
        /// </summary>
        private void UpdateDash()
        {
            mWayPointTimer += Time.deltaTime;

            mDash.Time += Time.deltaTime;
            Vector3 position = Vector3.Lerp(mDash.StartPoint, mDash.EndPoint, mDash.Time / mDash.Duration);

            UpdateTile(position);

            if (mDash.Time < mDash.Limit)
            {
                mPlayer.Position = position;
                TimeSync(mDash.Action, 0.1f);
            }
            else
            {
                // At the end, a player in the death state is released to MOVE and plays death
                // without an idle waypoint; otherwise the idle stop is flushed. The callback is
                // removed in both cases.
                if (mPlayer.Animation.stateDeath)
                {
                    SetAction(ActionType.MOVE);
                    mPlayer.Animation.Death();
                }
                else
                {
                    SetIdle();
                    ForceSync(ActionType.IDLE);
                    SetAction(ActionType.MOVE);
                }
             
                RemoveOnUpdate(UpdateDash);
            }
        }

        /// <summary>
        /// Starts a jump if the state allows it. to is the farthest passable tile ahead within
        /// JUMP_DISTANCE, and jd is the one found within a single tile; with no to, the state is
        /// reset and false is returned. The target is the current tile when jd is BLOCK or the
        /// joystick is not in use. Otherwise, when to is BLOCK or THROUGH, the target is jd unless
        /// jd is THROUGH, and then the current tile; in every other case it is to.
        /// </summary>
        public bool Jump()
        {
            if (!SetAction(ActionType.JUMP)) return false;
            SoundResource.Instance.OnSoundActive(SoundResource.EFEECT_JUMP);
            Tile to = JumpDistance(mPlayer.Tile, mPlayer.Direction, MapSettings.JUMP_DISTANCE);
            Tile jd= JumpDistance(mPlayer.Tile, mPlayer.Direction, 1);
            if (to == null)
            {
                SetIdle();
                return false;
            }
             
            if ((jd.Type== TileType.BLOCK )  || !isUseJoy)
            {

                // mJump moves the logical position to the target tile's point over JUMP_TIME.
                // mDummy moves the rendered transform to the same point raised 16 units per height
                // level, so height 2 gives 32. The landing point is synced with the duration as
                // its animation scale, and the JUMP event gets the ratio of animation time to jump
                // time.
                to = mPlayer.Tile;
                float requiredHeight = to.Height * 16;

                mJump = new SyncControl();
                mJump.Action = ActionType.JUMP;
                mJump.StartPoint = mPlayer.Position;
                mJump.EndPoint = to.Point;
                mJump.Duration = MapSettings.JUMP_TIME;
                mJump.TargetTile = to;

                mDummy = new SyncControl();
                mDummy.StartPoint = mPlayer.Object.transform.position;
                mDummy.EndPoint = new Vector2(to.Point.x, to.Point.y + requiredHeight);

                ForceSync(ActionType.JUMP, to.Point, mJump.Duration);
                mPlayer.Dispatch(PlayerEvent.JUMP,
                                 MapSettings.JUMP_ANIMATION_TIME / mJump.Duration);
                mPlayer.Dispatch(PlayerEvent.JUMP_TO);
                AddOnUpdate(UpdateJump);
                return true;

            }


             // Reached only with the joystick in use and a first tile that is not BLOCK.
             if ((to.Type == TileType.BLOCK) || (to.Type == TileType.THROUGH))
             {

                 // A first tile that is not THROUGH becomes a one-tile jump; otherwise the jump
                 // below stays in place.
                 if (jd.Type != TileType.THROUGH )
                 {
                     float requiredHeight2 = jd.Height * 16;

                     mJump = new SyncControl();
                     mJump.Action = ActionType.JUMP;
                     mJump.StartPoint = mPlayer.Position;
                     mJump.EndPoint = jd.Point;
                     mJump.Duration = MapSettings.JUMP_TIME;
                     mJump.TargetTile = jd;

                     mDummy = new SyncControl();
                     mDummy.StartPoint = mPlayer.Object.transform.position;
                     mDummy.EndPoint = new Vector2(jd.Point.x, jd.Point.y + requiredHeight2);

                     ForceSync(ActionType.JUMP, jd.Point, mJump.Duration);
                     mPlayer.Dispatch(PlayerEvent.JUMP,
                                    MapSettings.JUMP_ANIMATION_TIME / mJump.Duration);
                     mPlayer.Dispatch(PlayerEvent.JUMP_TO);
                     AddOnUpdate(UpdateJump);
                     return true;


                 }

                 to = mPlayer.Tile;


                 float requiredHeight = to.Height * 16;

                 mJump = new SyncControl();
                 mJump.Action = ActionType.JUMP;
                 mJump.StartPoint = mPlayer.Position;
                 mJump.EndPoint = to.Point;
                 mJump.Duration = MapSettings.JUMP_TIME;
                 mJump.TargetTile = to;

                 mDummy = new SyncControl();
                 mDummy.StartPoint = mPlayer.Object.transform.position;
                 mDummy.EndPoint = new Vector2(to.Point.x, to.Point.y + requiredHeight);

                 ForceSync(ActionType.JUMP, to.Point, mJump.Duration);
                 mPlayer.Dispatch(PlayerEvent.JUMP,
                                MapSettings.JUMP_ANIMATION_TIME / mJump.Duration);
                 mPlayer.Dispatch(PlayerEvent.JUMP_TO);
                 AddOnUpdate(UpdateJump);
                 return true;

               


             }

            else
            {
              
                // to is neither BLOCK nor THROUGH, so the jump lands on it directly.
                float requiredHeight = to.Height * 16;

                mJump = new SyncControl();
                mJump.Action = ActionType.JUMP;
                mJump.StartPoint = mPlayer.Position;
                mJump.EndPoint = to.Point;
                mJump.Duration = MapSettings.JUMP_TIME;
                mJump.TargetTile = to;

                mDummy = new SyncControl();
                mDummy.StartPoint = mPlayer.Object.transform.position;
                mDummy.EndPoint = new Vector2(to.Point.x, to.Point.y + requiredHeight);

                ForceSync(ActionType.JUMP, to.Point, mJump.Duration);
                mPlayer.Dispatch(PlayerEvent.JUMP,
                                 MapSettings.JUMP_ANIMATION_TIME / mJump.Duration);
                mPlayer.Dispatch(PlayerEvent.JUMP_TO);
                AddOnUpdate(UpdateJump);
                return true;
            }

        }

        /// <summary>
        /// Returns the furniture units on the tile one step in the facing direction, or null when
        /// that step leaves the map.
        /// </summary>
        public List<BaseUnit> GetUnitOnTileforward()
        {
            Tile tile;

            tile = CheckTile(mPlayer.Tile, mPlayer.Direction, 1);
            if (tile == null) { List<BaseUnit> units = null; return units; }
            return tile.AddonFurnitures;

        }


        /// <summary>
        /// Per-frame jump step, where one fraction drives both the logical position and the
        /// rendered transform. After Duration the state returns to MOVE through SetIdle or the
        /// death path; unlike a dash, no idle waypoint is flushed here.
        /// </summary>
        private void UpdateJump()
        {
            mJump.Time += Time.deltaTime;

            Vector3 position = Vector3.Lerp(mDummy.StartPoint, mDummy.EndPoint, mJump.Time / mJump.Duration);
            Vector3 point = Vector3.Lerp(mJump.StartPoint, mJump.EndPoint, mJump.Time / mJump.Duration);

            UpdateTile(point);

            if (mJump.Time < mJump.Duration)
            {
                mPlayer.Position = point;
                mPlayer.Object.transform.position = position;
            }
            else
            {
                if (mPlayer.Animation.stateDeath)
                {
                    SetAction(ActionType.MOVE);
                    mPlayer.Animation.Death();
                }
                else
                {
                    SetIdle();
                }
                RemoveOnUpdate(UpdateJump);
            }
        }



        /// <summary>
        /// Offsets the tile coordinate by distance along one axis: directions 0 and 1 add to y, 2
        /// and 3 add to x, 4 and 5 subtract from y, and 6 and 7 subtract from x. Any other
        /// direction leaves the coordinate unchanged and returns the tile itself. Null means the
        /// coordinate is off the map.
        /// </summary>
        private Tile CheckTile(Tile tile, int direction, int distance)
        {
            Tile jumpTo = null;
            int x = tile.x;
            int y = tile.y;

            switch (direction)
            {
                case 0:
                case 1:
                    y += distance;
                    break;
                case 2:
                case 3:
                    x += distance;
                    break;
                case 4:
                case 5:
                    y -= distance;
                    break;
                case 6:
                case 7:
                    x -= distance;
                    break;
            }

            Tile jdTo = mMapTile.GetTileByCoordinate(x, y);

            if (jdTo != null)
            {
                jumpTo = jdTo;
                
            }          

            return jumpTo;
        }
        /// <summary>
        /// Walks from offset 0, the start tile itself, up to distance, using the same
        /// direction-to-axis mapping as CheckTile, and keeps the last IsThrough tile. It stops at
        /// the first tile that is not IsThrough or that rises more than JUMP_HEIGHT above the start
        /// tile; drops of any size pass, and missing coordinates are skipped. With distance 2,
        /// through tiles at 0 and 1 and a non-through tile at 2, it returns the tile at 1. A start
        /// tile that is not IsThrough gives null.
        /// </summary>
        private Tile JumpDistance(Tile tile, int direction, int distance)
        {
            Tile jumpTo = null;

            for (int i = 0; i <= distance; ++i)
            {
                int x = tile.x;
                int y = tile.y;

                switch (direction)
                {
                    case 0:
                    case 1:
                        y += i;
                        break;
                    case 2:
                    case 3:
                        x += i;
                        break;
                    case 4:
                    case 5:
                        y -= i;
                        break;
                    case 6:
                    case 7:
                        x -= i;
                        break;
                }

                Tile jdTo = mMapTile.GetTileByCoordinate(x, y);

                if (jdTo != null)
                {
                    if (jdTo.Height - tile.Height > MapSettings.JUMP_HEIGHT)
                    {
                        return jumpTo;
                    }

                    if (jdTo.IsThrough)
                    {
                        jumpTo = jdTo;
                    }
                    else
                    {
                        return jumpTo;
                    }
                }
            }

            return jumpTo;
        }

        /// <summary>
        /// Used by dash and jump. On entering a different, existing tile, the player switches to it
        /// and Position snaps to that tile's point; off-map points are ignored.
        /// </summary>
        private void UpdateTile(Vector3 point)
        {
            Tile nextTile = mMapTile.GetTileByPoint(point);
            if (nextTile != mPlayer.Tile && nextTile!=null)
            {
                mPlayer.Tile = nextTile;
                mPlayer.Position = nextTile.Point;
            }
        }



        /// <summary>
        /// Returns the state to MOVE and tells the player through JUMP_TO_END.
        /// </summary>
        private void SetIdle()
        {
            SetAction(ActionType.MOVE);
            mPlayer.Dispatch(PlayerEvent.JUMP_TO_END);
        }

        private bool isMove;

        private ActionType mAction;

        /// <summary>
        /// When false, Jump always jumps in place.
        /// </summary>
        public bool isUseJoy;
        /// <summary>
        /// One offset per MapSettings.AVOID_ANGLE entry, filled by MoveAngle.
        /// </summary>
        private float[] mColisionDirection = new float[4];

        private SyncControl mDash;
        private SyncControl mJump;
        /// <summary>
        /// Rendered-transform counterpart of mJump; only its two points are used, and mJump's time
        /// drives it.
        /// </summary>
        private SyncControl mDummy;

        private Player mPlayer;
        private float mSpeedTime;
        private MapTile mMapTile;
        /// <summary>
        /// Time since the last periodic flush, reset by TimeSync, Move and Dash.
        /// </summary>
        private float mSyncTimer;
        /// <summary>
        /// Time since the last position waypoint; it becomes that waypoint's Time field.
        /// </summary>
        private float mWayPointTimer;
        private readonly static byte[] DIRECTION = new byte[] { 0, 2, 4, 6 };

        private List<MoveWaypoint> mWaypointList;

        /// <summary>
        /// Position of the last position waypoint, used to skip duplicates.
        /// </summary>
        private Vector3 mLastPoint;
        private float mAngle;
        /// <summary>
        /// Step vector of length TILE_RANGE, set by MoveAngle.
        /// </summary>
        private Vector3 mSpeedDirection;
      
    }

    /// <summary>
    /// Timed interpolation from StartPoint to EndPoint. The update callbacks accumulate Time and
    /// compare it with Duration; Limit is read only for dashes, and jumps set TargetTile.
    /// </summary>
    public class SyncControl
    {
        public ActionType Action
        {
            get; set;
        }
        public Vector3 StartPoint
        {
            get; set;
        }
        public Vector3 EndPoint
        {
            get; set;
        }
        public float Duration
        {
            get; set;
        }
        public float Time
        {
            get; set;
        }
        public float Limit
        {
            get; set;
        }
        public Tile TargetTile
        {
            get; set;
        }
    }
}
