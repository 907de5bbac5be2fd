/*
 * Moves a unit tile by tile along a path from the map's path finder, interpolating its position
 * each frame. MoveTo and RunTo find a path and hand it to StartMove or StartRun, which reset
 * progress, dispatch a start event and call Next. Next loads one step at a time, and Update
 * advances the lerp and calls Next whenever a step's time has elapsed. The enabled flag doubles as
 * the moving state, and a request made mid-move is stored in the mChange fields until the next
 * tile boundary. Callers set Unit, then call Init and UpdateMap before moving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.GameBundle.DataModel.NPC;
using Game.GameBundle.DataModel.Unit;
using UnityEngine;
using Game.GameBundle.Map;

namespace Components
{
    public class TileMoveComponent : BaseGame.BaseComponent
    {
        private BaseUnitMove	mUnit;
        private MapPathFinder 	mPathFinder;
        /// <summary>
        /// Path being walked: mPos is the index of the next step to load, and mPath is the step
        /// currently being interpolated.
        /// </summary>
        private PathTile[] 		mPaths;
        private PathTile 		mPath;
        private int 			mPos;
        private Vector3 mStartPoint;
        private Vector3 mEndPoint;
        /// <summary>
        /// mSpeed is the base seconds per tile, mCurrentSpeed is copied into each step, and
        /// mRunSpeed is that step's duration after direction scaling.
        /// </summary>
        private float mSpeed;
        private float mCurrentSpeed;
        private float mRunSpeed;
        private float mCurrent;
        private float mSort;
        private bool mIsSort;

        /// <summary>
        /// Deferred redirect, consumed by Next: mChangeEnd is the new destination and, when
        /// mIsChangeStart is set, mChangeStart is the tile to pass through first.
        /// </summary>
        private bool 	mChange;
        private bool 	mIsChangeStart;
        private int 	mChangeStartX;
        private int 	mChangeStartY;
        private int 	mChangeEndX;
        private int 	mChangeEndY;
        private int 	mChangeStartTime;
        private PathTile[] mStartPaths;
        private PathTile[] mEndPaths;
        private Tile mSyncTile;

        private Tile mTarget;

        public TileMoveComponent()
        {
        }

        public bool IsMove {
            get { return enabled; }
        }

        public BaseUnitMove Unit {
            get { return mUnit; }
            set { mUnit = value; }
        }

        public float Speed {
            get { return mSpeed; }
            set { mSpeed = value; }
        }

        /// <summary>
        /// Takes milliseconds per tile, so 180 becomes 0.18 seconds, the same as the default in
        /// Init.
        /// </summary>
        public float SpeedInt {
            set {
                mSpeed = (float)value / 1000;
            }
        }

        public Tile Target { get { return mTarget; } }

        private float RunSpeed {
            get { return mRunSpeed; }
            set {
                mRunSpeed = value;
                mSort = mRunSpeed/2;
            }
        }

        /// <summary>
        /// Resets to idle with no pending redirect; the path finder is left alone, so UpdateMap is
        /// still needed.
        /// </summary>
        public void Init()
        {
            enabled = false;
            mChange = false;
            mIsChangeStart = false;
            Speed = 0.18f;
            mTarget = null;

        }

        private void Update()
        {
            mCurrent += Time.deltaTime;

            // Step finished: snap to the tile, since Lerp clamps t above 1, and keep the
            // overshoot. At 0.18 s per step, a total of 0.2 s leaves 0.02 s of progress for the
            // next step.
            if (mCurrent >= mRunSpeed)
            {
                mUnit.Tile = mPath.Tile;
                mUnit.Position = Vector3.Lerp(mStartPoint, mEndPoint, mCurrent/mRunSpeed);

                mCurrent -= mRunSpeed;

                // 동기화 된 위치에 도달하면 여기서 2배의 스피드를 보정해준다.
                if (mSyncTile != null && mSyncTile == mPath.Tile)
                {
                    mSyncTile = null;
                    mCurrentSpeed = mSpeed;
                }

                // Next reads the position just set as the new step's start, so this call must come
                // last.
                Next ();
            }
            else
            {
                mUnit.Position = Vector3.Lerp(mStartPoint, mEndPoint, mCurrent/mRunSpeed);
            }
        }

        /// <summary>
        /// Must run before MoveTo or RunTo, which return silently while mPathFinder is null.
        /// </summary>
        public void UpdateMap()
        {
            if (mUnit.Map != null) 
                mPathFinder = mUnit.Map.PathFinder;			
            else 
                mPathFinder = null;
        }

        /// <summary>
        /// Ends without the NPC idle handling that Next does at a path's end; Next calls it when a
        /// redirect could not restart movement.
        /// </summary>
        public void moveEnd()
        {
            enabled = false;
            mPaths = null;

            mUnit.Dispatch ((int)UnitEvent.MOVE_END);
        }

        /// <summary>
        /// While idle, or while moving but already on (startX, startY), it pathfinds from the
        /// unit's tile and starts at once; otherwise it only records the request for Next. A start
        /// below zero means no start tile. Exceptions are logged and dropped, and an empty path
        /// leaves the unit still.
        /// </summary>
        public void MoveTo(int x, int y, int startX = -1, int startY = -1, int startTime = 0)
        {
            if(mPathFinder == null) return;

            Tile tile = mUnit.Tile;

            if(IsMove && (tile.x != startX || tile.y != startY))
            {
                mChange = true;
                mChangeEndX 	= x;
                mChangeEndY 	= y;

                // 시작점이 정해졌다면 해당 위치로 유닛을 옮겨 표시시킨 후, 다음 위치로 이동시킨다
                if(startX >= 0 && startY >= 0)
                {
                    mIsChangeStart 		= true;

                    mChangeStartX	 	= startX;
                    mChangeStartY	 	= startY;
                    mChangeStartTime 	= startTime;
                }
                // 아니라면 기존대로 현재 유닛이 있는 지점으로 이동한다
                else 
                    mIsChangeStart 		= false;
            }
            else
            try
            {
                PathTile[] paths = mPathFinder.FindPaths(Unit.Tile.x, Unit.Tile.y, x, y);

                if(paths.Length > 0) StartMove(paths);
            }
            catch(Exception e)
            {
                Debug.Log(e.Message);
            }
        }

        private void StartMove(PathTile[] paths)
        {
            mPaths		= paths;
            mPos		= 0;
            enabled 	= true;
            mCurrent	= 0f;
            mSyncTile	= null;

            mCurrentSpeed = mSpeed;
            mTarget = paths[paths.Length-1].Tile;

            mUnit.Dispatch((int)UnitEvent.MOVE_START);

            Next();
        }

        /// <summary>
        /// Same flow as MoveTo, but it starts through StartRun and RUN_START; a deferred redirect
        /// is replayed through MoveTo, so it restarts with MOVE_START.
        /// </summary>
        public void RunTo(int x, int y, int startX = -1, int startY = -1, int startTime = 0)
        {
            if(mPathFinder == null) return;

            Tile tile = mUnit.Tile;

            if(IsMove && (tile.x != startX || tile.y != startY))
            {
                mChange = true;
                mChangeEndX 	= x;
                mChangeEndY 	= y;

                // 시작점이 정해졌다면 해당 위치로 유닛을 옮겨 표시시킨 후, 다음 위치로 이동시킨다
                if(startX >= 0 && startY >= 0)
                {
                    mIsChangeStart 		= true;

                    mChangeStartX	 	= startX;
                    mChangeStartY	 	= startY;
                    mChangeStartTime 	= startTime;
                }
                // 아니라면 기존대로 현재 유닛이 있는 지점으로 이동한다
                else 
                    mIsChangeStart 		= false;
            }
            else
            try
            {
                PathTile[] paths = mPathFinder.FindPaths(Unit.Tile.x, Unit.Tile.y, x, y);

                if(paths.Length > 0) StartRun(paths);
            }
            catch(Exception e)
            {
                Debug.Log(e.Message);
            }
        }

        private void StartRun(PathTile[] paths)
        {
            mPaths		= paths;
            mPos		= 0;
            enabled 	= true;
            mCurrent	= 0f;
            mSyncTile	= null;

            mCurrentSpeed = mSpeed;

            mTarget = paths[paths.Length-1].Tile;
            mUnit.Dispatch((int)UnitEvent.RUN_START);

            Next();
        }

        private void Next()
        {
            if(mPathFinder == null) return;

            // 최신화 된 값이 있으면
            if(mChange)
            {
                Tile tile = Unit.Tile;

                mChange = false;
                // Disabling first makes IsMove false, so the MoveTo calls below pathfind at once
                // instead of deferring again.
                enabled = false;

                mStartPaths	= null;
                mEndPaths	= null;

                if(!mIsChangeStart) MoveTo(mChangeEndX, mChangeEndY);
                else
                {
                    mIsChangeStart = false;

                    if(tile.x == mChangeStartX && tile.y == mChangeStartY)
                    {
                        MoveTo(mChangeEndX, mChangeEndY);
                    }
                    else
                    {
                        // Keeps the remaining steps up to and including the requested start tile,
                        // then appends a new route from there. With steps A, B, C, D left and
                        // start C, the unit walks A, B, C first; if the start tile is absent, all
                        // remaining steps are kept.
                        List<PathTile> paths = new List<PathTile>();
                        for(int i=mPos ; i<mPaths.Length ; ++i)
                        {
                            Tile t		= mPaths[i].Tile;
                            paths.Add(mPaths[i]);

                            if(t.x == mChangeStartX && t.y == mChangeStartY) break;
                        }
                        mStartPaths = paths.ToArray();

                        try
                        {
                            mEndPaths = mPathFinder.FindPaths(mChangeStartX, mChangeStartY, mChangeEndX, mChangeEndY);

                            StartMove(mStartPaths.Concat(mEndPaths).ToArray());
                        }
                        catch(Exception e)
                        {
                            Debug.Log(e.Message);
                        }
                    }
                }

                // Nothing restarted (no path, an empty path or an exception), so the move is
                // reported as ended.
                if(!enabled) moveEnd();
            }
            else
            if(mPaths != null && mPos < mPaths.Length)
            {
                if(mChange == false)
                {
                    mPath			= mPaths[mPos];
                    mUnit.Direction = mPath.Direction;

                    mStartPoint		= mUnit.Position;
                    mEndPoint		= mPath.Tile.Point;

                    mIsSort = true;
                    mPos++;
                    // Directions 3 and 7 take twice the per-tile time.
                    switch(mPath.Direction)
                    {
                    case 3:
                    case 7:
                        RunSpeed = mCurrentSpeed*2;
                        break;

                    default:
                        RunSpeed = mCurrentSpeed;
                        break;
                    }
                }
            }
            else
            {
                // Path used up: stop, put an NPC into its idle animation and dispatch MOVE_END.
                enabled 		= false;
                mPaths 			= null;

                switch(mUnit.Type)
                {
                case UnitType.NPC:
                    Debug.Log("stoppppp");

                    NPC npc = (NPC)mUnit;
                    npc.getAnimator.Play("#f_idle_a");

                    break;

                default:

                    break;
                }

                mUnit.Dispatch((int)UnitEvent.MOVE_END);
            }
        }
    }
}
