/*
 * Turns touch input into a floating virtual joystick that steers the local player. Create attaches
 * a TouchEventComponent and records where the base sits. Pressing moves the base under the finger
 * and shows it. Dragging places the knob, clamps it to a radius and turns its offset into a move
 * angle. Releasing recenters the knob and hides it. Movement goes through a ControlMoveComponent
 * that exists only between the scene's player spawn and unspawn events, and its waypoint updates
 * are passed on to cPacket.
 */
using BaseGame;
using Components;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BaseUI;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Game.GameBundle.Controller;
using Game.GameBundle.Network;
using Game.GameBundle.Scene;
using Game.GameBundle.DataModel.Player;

 namespace Game.GameBundle.UI
{
    public class JoyPanel : BaseUIPanel
    {
        public const int EVENT_DASH = 11;
        public const int EVENT_JUMP = 12;
        /// <summary>
        /// Dispatched on each pointer down, before the joystick images are shown.
        /// </summary>
        public const int EVENT_MOVE = 13;
        public MapController cMap;
        public PacketController cPacket;

        [UIPath("JoyLocation")]
        private Transform mJoyLocation;

        [UIPath("JoyLocation/Joy")]
        private GameObject mJoy;

        [UIPath("JoyLocation")]
        private Image mJoyLocationImage;
        [UIPath("JoyLocation/Joy")]
        private Image mJoyImage;
        /// <summary>
        /// Largest distance, in the base's local units, the knob may sit from the base center; the
        /// move dead zone in OnDrag is a fixed 20, half this default.
        /// </summary>
        private float mRadius = 40f;

        /// <summary>
        /// True from the first drag event until OnEndDrag; a new press while it is still set resets
        /// the touch component's drag state.
        /// </summary>
        private bool mIsDrag;
        private ControlMoveComponent mControl;
        private MapScene mMapScene;
        private float mReleaseTime;
        private bool mReleaseDrag;

        private TouchEventComponent touch;

        /// <summary>
        /// World position of the base captured in Create, restored on every pointer up so the
        /// hidden joystick returns home.
        /// </summary>
        private Vector3 mJoyBasePosition;

        public JoyPanel()
        {

        }

        public override void Create()
        {
            touch = mObject.AddComponent<TouchEventComponent>();
            touch.OnDragLisenter += OnDrag;
            touch.OnEndDragLisenter += OnEndDrag;
            touch.OnPointerDownLisenter += OnDown;
            touch.OnPointerUpLisenter += OnUp;
            mJoyBasePosition = mJoyLocation.position;
        }

        public override void Init(object[] arguments)
        {
            // These listeners are on the scene: a warp stops movement, and spawn and unspawn
            // attach or drop the move component.
            mScene.AddListener(MapScene.EVENT_WARP, OnWarp);
            mScene.AddListener(MapScene.EVENT_PLAYER_SPAWN, OnPlayerSpawn);
            mScene.AddListener(MapScene.EVENT_PLAYER_UNSPAWN, OnPlayerUnSpawn);
            mMapScene = GetScene<MapScene>();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        private void OnWarp(int evt, object[] arguments)
        {
            Stop();
        }

        /// <summary>
        /// Reads through mControl without a null check, so it may only be called while a player is
        /// spawned.
        /// </summary>
        public float GetAngle()
        {
            return mControl.Angle;
        }

        public ControlMoveComponent GetControl
        {
            get { return mControl; }
        }

        private void OnPlayerSpawn(int evt, object[] arguments)
        {
            // Expected arguments are [0] the Player, [1] the spawn packet (not used here) and [2]
            // the speed as a boxed int; another type in any slot makes its cast throw.
            Player player = (Player)arguments[0];
            PacketSpawnPlayer packet = (PacketSpawnPlayer)arguments[1];
            int speed = (int)arguments[2];
            // The move component lives on the player's object; Player is assigned before Init is
            // called, and the speed is set after it.
            mControl = player.Object.AddComponent<ControlMoveComponent>();
            mControl.Player = player;
            mControl.Init();
            mControl.SpeedInt = speed;
            mControl.AddListener(ControlMoveComponent.EVENT_MOVE_UPDATE, OnMoveUpdate);
        }

        private void OnPlayerUnSpawn(int evt, object[] arguments)
        {
            // Only the reference is cleared; afterwards drags and Stop do nothing, while GetAngle
            // would throw.
            mControl = null;
        }

        private void OnMoveUpdate(ComponentEvent evt)
        {
            // The event carries the waypoint list in its first argument; it is copied to an array
            // for the packet call.
            List<MoveWaypoint> waypoints = (List<MoveWaypoint>)evt.Arguments[0];
            cPacket.SyncWaypoint(waypoints.ToArray());
        }

        public int MoveSpeed
        {
            set { if (mControl != null) mControl.SpeedInt = value; }
        }

        private void OnDrag(TouchEventComponent drag, PointerEventData evt)
        {
            if(!mIsDrag)
            {
                mIsDrag = true;
            }
            // The knob is placed at the pointer in world space, then measured in local space,
            // where the base center is the origin.
            mJoy.transform.position = drag.GetPositionFromScreen(evt);
            float distance = Vector3.Distance(Vector3.zero, mJoy.transform.localPosition);
            // distance keeps the unclamped value, so the dead-zone test below uses how far the
            // finger went, not where the knob ends up.
            if (distance > mRadius)
            {
                mJoy.transform.localPosition = Vector2.MoveTowards(Vector2.zero, mJoy.transform.localPosition, mRadius);
            }

            // Measures the vector from the knob toward the center against the left axis, giving an
            // unsigned 0 to 180 degrees.
            float angle = Vector3.Angle(-Vector3.right, Vector3.zero - mJoy.transform.localPosition);

            // A positive cross z flips the result to cover 0 to 360 clockwise on screen: a knob at
            // (40,0) gives 0, (0,-40) gives 90, (-40,0) gives 180, and at (0,40) the raw 90 has
            // cross z 40, so it becomes 270.
            if (Vector3.Cross(-Vector3.right, Vector3.zero - mJoy.transform.localPosition).z > 0)
            {
                angle = 360 - angle;
            }
            if (mControl != null)
            {
                // Moves only when the scene allows movement, no attack delay is pending and the
                // finger is more than 20 units out; otherwise the player is stopped, though
                // isUseJoy is set either way.
                if (mMapScene.ControlAvaliable(ControlState.MOVE) && mMapScene.NoAttackDelay && distance > 20f)
                {
                    mControl.MoveAngle = angle;
                }
                else
                {
                    mControl.StopMove();
                }
                mControl.isUseJoy = true;
            }
        }
        private void OnEndDrag(TouchEventComponent drag, PointerEventData evt)
        {
            mJoy.transform.localPosition = Vector3.zero;
            mIsDrag = false;
            mReleaseTime = 0f;
            if (mControl != null)
            {
                mControl.StopMove();
                mControl.isUseJoy = false;
            }
        }

        private void OnDown(TouchEventComponent drag, PointerEventData evt)
        {
            // The base jumps under the finger so the next drag is measured from where the press
            // began.
            mJoyLocation.position = drag.GetPositionFromScreen(evt);
            Dispatch(EVENT_MOVE);
            if(mIsDrag)
            {
                touch.ResetDrag(evt);
            }
            // Full alpha shows the joystick while pressed; OnUp sets alpha to 0 rather than
            // deactivating the objects, and it does not recenter the knob, which OnEndDrag does.
            mJoyLocationImage.color = new Color(1f, 1f, 1f, 1f);
            mJoyImage.color = new Color(1f, 1f, 1f, 1f);
        }

        private void OnUp(TouchEventComponent drag, PointerEventData evt)
        {
            mJoyLocationImage.color = new Color(1f, 1f, 1f, 0f);
            mJoyImage.color = new Color(1f, 1f, 1f, 0f);
            mJoyLocation.position = mJoyBasePosition;
        }

        public void Stop()
        {
            if(mControl != null)
            {
                mControl.StopMove();
            }
        }

        private bool CheckOnUI()
        {
            EventSystem eventSystem = EventSystem.current;
            if (eventSystem.currentSelectedGameObject != null)
            {
                if (eventSystem.currentSelectedGameObject.GetComponent<InputField>() != null)
                {
                    return true;
                }
            }
            eventSystem.SetSelectedGameObject(null);
            return false;
        }

        private int botRealtimeSinceStartupSet = 0;
        private int botRealtimeSinceStartupStart = 0;
        private int botAngle = 0;
        private bool everRun = false;
        int ran = 0;
        private int timeMod = 5;
        private bool everBot;

        private void OnBot()
        {
            System.Random random = new System.Random();
            if (botRealtimeSinceStartupStart == 0)
            {
                botRealtimeSinceStartupStart = (int)Time.realtimeSinceStartup;
                timeMod = random.Next(3 ,7);
            }
            int i = (int)(Time.realtimeSinceStartup - botRealtimeSinceStartupSet);

            if (i % timeMod <= timeMod / 2 && !everRun)
            { 
                everRun = true;
                if (ran == 0)
                {
                    botAngle = 45;
                }
                else if (ran == 1)
                {
                    botAngle = 135;
                }
                else if (ran == 2)
                {
                    botAngle = 225;
                }
                else if (ran == 3)
                {
                    botAngle = 315;
                }
                else if (ran == 4)
                {
                    botAngle = 225;
                }
                else if (ran == 5)
                {
                    botAngle = 315;
                }
                else if (ran == 6)
                {
                    botAngle = 45;
                }
                else
                {
                    botAngle = 135;
                }

            }
            else if (i % timeMod > timeMod / 2 && everRun)
            {
                ran = ran + 1;
                if(ran > 7)
                {
                    ran = 0;
                }
                everRun = false;
                timeMod = random.Next(3, 7);
            }

            if (mControl != null)
            {
                if (mMapScene.ControlAvaliable(ControlState.MOVE))
                {
                    mControl.MoveAngle = botAngle;
                }
                else
                {
                    mControl.StopMove();
                }
                mControl.isUseJoy = true;
            }
        }

        public void Update()
        {
        }
    }
}
