/*
 * Each frame, sets down, hold and up flags from touch input and raycasts the EventSystem to check
 * whether the touch is over UI. When a touch is released away from UI, it finds the map units
 * under the pointer. It then dispatches EVENT_CANCEL_SELECTION, followed by one event for each
 * unit type found, carrying the list of those units. Map must be assigned for any unit to be
 * found; Self is only stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using BaseGame;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Map;
using Service;

namespace Game.CasualBundle.Components
{
    public class CombatPointerComponent : BaseComponent
    {
        public const int EVENT_SELECT_PLAYER = 11;
        public const int EVENT_SELECT_MONSTER = 12;
        public const int EVENT_SELECT_NPC = 13;
        public const int EVENT_SELECT_STALL = 14;
        public const int EVENT_SELECT_FURNITURE = 15;
        public const int EVENT_CANCEL_SELECTION = 16;
        public const int EVENT_TOUCH_WALK = 17;

        private Vector3 mLastPosition = Vector3.zero;
        private Vector3 mLastDistance = Vector3.zero;

        private EventSystem evt;
        private bool hold;
        private bool down;
        private bool up;
        private bool isMouseOverUI;
        private MapWorld mMap;
        private BaseUnit mSelf;
        private Touch mLastTouch;

        private PointerEventData pointer;
        private List<RaycastResult> raycastResults; 

        public CombatPointerComponent(){}
        public MapWorld Map{ get { return this.mMap; } set { this.mMap = value; } }
        public BaseUnit Self{ get { return this.mSelf; } set { this.mSelf = value; } }

        private void Update()
        {
            if (this.evt == null)
            {
                this.evt = EventSystem.current;
            }

            if (Input.touches.Length > 0)
            {
                // Each iteration overwrites the flags and mLastTouch, so with several touches the
                // last touch in the array decides them. A Canceled touch matches no case and keeps
                // the previous values.
                foreach (Touch touch in Input.touches)
                {
                    this.mLastTouch = touch;
                    switch (this.mLastTouch.phase)
                    {
                        case TouchPhase.Began:
                            this.down = true;
                            this.up = false;
                            this.hold = true;
                            break;
                        case TouchPhase.Stationary:
                        case TouchPhase.Moved:
                            this.hold = true;
                            this.down = false;
                            this.up = false;
                            break;
                        case TouchPhase.Ended:
                            this.down = false;
                            this.up = true;
                            this.hold = false;
                            break;
                    }
                }
            }
            else
            {
                // Only touches set the flags, so mouse clicks never set up, and SelectedUnit does
                // nothing without touch input.
                this.down = false;
                this.up = false;
                this.hold = false;
            }

            if (pointer == null)
            {
                pointer = new PointerEventData(EventSystem.current);
            }

            // When there are no touches, mLastTouch still holds the previous frame's touch, or a
            // default touch at the zero position.
            pointer.position = this.mLastTouch.position;

            if (raycastResults == null)
            {
                raycastResults = new List<RaycastResult>();
            }

            // A hit reported by any of the EventSystem's raycasters counts as being over UI. The
            // list is cleared afterwards so the same list is reused each frame.
            EventSystem.current.RaycastAll(pointer, raycastResults);
            isMouseOverUI = false;
            if (raycastResults.Count > 0)
            {
                isMouseOverUI = true;
            }

            raycastResults.Clear();

            this.SelectedUnit();
        }

        /// <summary>
        /// Uses the first touch when there is one, otherwise the mouse; this can differ from
        /// mLastTouch, which Update takes from the last touch.
        /// </summary>
        private Vector3 pointerPosition()
        {
            Vector3 vector = Input.mousePosition;
            if (Input.touches.Length > 0)
            {
                vector = Input.touches[0].position;
            }

            return vector;
        }

        /// <summary>
        /// Returns null when Map is unset, and otherwise a list that may be empty. A unit is listed
        /// only when one of the colliders under the pointer is on its own Object, not on a child
        /// object.
        /// </summary>
        private List<BaseUnit> CheckSelectedUnit(UnitType type)
        {
            if (this.mMap == null) return null;

            // The ray origin is the pointer's world position on the camera's near plane, and
            // OverlapPointAll uses only its x and y. The "Unit" layer index becomes a bit mask:
            // for example, index 8 gives 1 << 8 = 256.
            Vector3 point = Camera.main.ScreenPointToRay(pointerPosition()).origin;
            int layerIndex = LayerMask.NameToLayer("Unit");
            int layer = 1 << layerIndex;
            Collider2D[] colliders = Physics2D.OverlapPointAll(point, layer);
            Dictionary<object, BaseUnit> entities = this.mMap.GetUnitStore(type);
            List<BaseUnit> items = new List<BaseUnit>();
            if (colliders.Length > 0 && entities.Count > 0)
            {
                foreach (BaseUnit unit in entities.Values)
                {
                    if (Array.Exists<Collider2D>(colliders, (collider) =>
                        {
                            return collider.gameObject == unit.Object;
                        }
                    ))
                    {
                        items.Add(unit);
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Listeners always receive the cancel event first. Selection events follow in the order
        /// stall, player, monster, NPC, so one tap over a stall and a player raises both events in
        /// that order.
        /// </summary>
        public void SelectedUnit()
        {
            if (this.up && !isMouseOverUI)
            {
                this.Dispatch(EVENT_CANCEL_SELECTION);
                UnitType[] types = new UnitType[]{
                    UnitType.PLAYER,
                    UnitType.MONSTER,
                    UnitType.NPC,
                    UnitType.STALL
                };

                List<BaseUnit> players = new List<BaseUnit>();
                List<BaseUnit> npcs = new List<BaseUnit>();
                List<BaseUnit> monsters = new List<BaseUnit>();
                List<BaseUnit> stalls = new List<BaseUnit>();

                foreach (UnitType type in types)
                {
                    List<BaseUnit> selected = this.CheckSelectedUnit(type);
                    // Null only when Map is unset; every type is then skipped and only the cancel
                    // event is sent.
                    if (selected == null) continue;

                    foreach (BaseUnit unit in selected)
                    {
                        switch(type)
                        {
                            case UnitType.PLAYER:
                                players.Add(unit); break;
                            case UnitType.MONSTER:
                                monsters.Add(unit); break;
                            case UnitType.NPC:
                                npcs.Add(unit); break;
                            case UnitType.STALL:
                                stalls.Add(unit); break;
                        }
                    }
                }

                if (stalls.Count > 0)
                {
                    this.Dispatch(EVENT_SELECT_STALL, stalls);
                }

                if (players.Count > 0)
                {
                    this.Dispatch(EVENT_SELECT_PLAYER, players);
                }

                if (monsters.Count > 0)
                {
                    this.Dispatch(EVENT_SELECT_MONSTER, monsters);
                }

                if (npcs.Count > 0)
                {
                    this.Dispatch(EVENT_SELECT_NPC, npcs);
                }
            }
        }
    }
}
