/*
 * Turns Unity touch input into per-frame down, hold and up flags, and records whether the last
 * touch lies over any UI raycast target. Update refreshes these flags each frame. The public Check
 * methods read them, hit-test units on physics layer 10 through GetOverlapColliders, and report
 * results only through Dispatch with the EVENT ids below. checkMoveMap pans a mover object once a
 * held touch travels 25 pixels, and its result tells the other checks whether the gesture was a
 * drag or a tap.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using BaseGame;

using Game.GameBundle;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Map;

using Game.CasualBundle.DataModel;
using Game.CasualBundle.DataModel.Building.House;

namespace Game.CasualBundle.Components
{
    class CasualPointerComponent : BaseComponent
    {
        public const int EVENT_DRAG_MOVE_FURNITURE = 11;
        public const int EVENT_CLICK_MOVE_FURNITURE = 12;
		public const int EVENT_SELECT_A_PLACED_FURNITURE = 14;
		public const int EVENT_SELECT_PLACED_FURNITURES = 15;
		public const int EVENT_DESELECT_ALL_FURNITURES = 16;
		public const int EVENT_SWAP_SELECT_FURNITURES = 17;
		public const int EVENT_CLICK_TO_ACTIVE_BUILDING = 18;

		private EventSystem evt; 


        private bool hold = false;
        private bool down = false;
        private bool up = false;
		private bool isMouseOverUI = false;
		/// <summary>
		/// Survives across frames: set when a press lands on the previewed unit's own collider and
		/// cleared on release. While it is set, CheckPreviewAction drags instead of treating
		/// releases as taps.
		/// </summary>
		private bool isSelected = false;
		/// <summary>
		/// Offset from the pointer's world point to the furniture's position, so a dragged piece
		/// keeps the spot where it was grabbed.
		/// </summary>
		private Vector3 FurOffset = Vector3.zero;
		private Vector3 mLastPosition = Vector3.zero;
		/// <summary>
		/// Screen point where the current press began; checkMoveMap measures the 25 pixel pan
		/// threshold from it.
		/// </summary>
		private Vector3 mLastDistance = Vector3.zero;
        private Touch mLastTouch;
		private bool isMove = true;
        private PointerEventData pointer;
        private List<RaycastResult> raycastResults;
		private bool isDownBefore = false;



		/// <summary>
		/// Each touch overwrites mLastTouch in turn, so with several fingers the last touch in
		/// Input.touches sets the flags. With no touches all three flags go false and the raycast
		/// reuses the previous touch position.
		/// </summary>
		void Update(){ 
			if (evt == null) { 
				evt = EventSystem.current;          
			} 

			if(Input.touches.Length > 0) {
				foreach(Touch touch in Input.touches) {
					this.mLastTouch = touch;

					switch(this.mLastTouch.phase) {
						case TouchPhase.Began:
							down = true;
							up = false;
							hold = true;
							break;
						case TouchPhase.Moved:
						case TouchPhase.Stationary:
							hold = true;
							down = false;
							up = false;
							break;
						case TouchPhase.Ended:
							down = false;
							up = true;
							hold = false;
							break;
					}
				}
			} else {
				down = false;
				up = false;
				hold = false;
			}
				
			if(pointer == null){
				pointer = new PointerEventData(EventSystem.current);
			}

			pointer.position = this.mLastTouch.position;

			if(this.raycastResults == null){
				this.raycastResults = new List<RaycastResult>();
			}

			// Any hit from any raycaster at the touch point counts as over UI. The list is cleared
			// afterwards so it can be reused next frame.
			EventSystem.current.RaycastAll(pointer, this.raycastResults);



			this.isMouseOverUI = false;

			if(this.raycastResults.Count > 0){
				this.isMouseOverUI = true;
			}

			this.raycastResults.Clear();
		}

        /// <summary>
        /// Prefers the first touch over the mouse position whenever a touch exists.
        /// </summary>
        private Vector3 pointerPosition()
        {
            Vector3 position = Input.mousePosition;

            if (Input.touches.Length > 0)
            {
                position = Input.touches[0].position;
            }

            return position;
        }

        /// <summary>
        /// Returns an empty list when nothing on layer 10 is under the pointer. Otherwise it holds
        /// the map's stored units of the given types whose GameObject owns a hit collider, in store
        /// order rather than depth order.
        /// </summary>
        private List<BaseUnit> GetOverlapColliders(MapWorld map, UnitType[] types)
        {
            Ray Ray = Camera.main.ScreenPointToRay(pointerPosition());
            Vector3 origin = Ray.origin;
            LayerMask mask = 1 << 10; 
            Collider2D[] aOverlapingColliders = Physics2D.OverlapPointAll(origin, mask);

            List<BaseUnit> listResult = new List<BaseUnit>();

            if (aOverlapingColliders.Length > 0)
            {
                List<BaseUnit> stores = map.GetUnitStores(types);
                foreach (BaseUnit unit in stores)
                {
                    if (Array.Exists(aOverlapingColliders, collider => collider.gameObject == unit.Object))
                    {
                        listResult.Add(unit);
                    }
                }
            }
            return listResult;
        }

		 public void CheckInventoryAction( MapWorld map ,GameObject mover)
         {        
			if (checkMoveMap(mover) == false && up && !isMouseOverUI)
			{
				List<BaseCasualUnit> placedFurnitures = GetOverlapColliders(map, new UnitType[] { UnitType.FURNITURE }).Cast<BaseCasualUnit>().ToList();
				if (placedFurnitures.Count == 1) {
					Dispatch (EVENT_SELECT_A_PLACED_FURNITURE, new object[] { placedFurnitures [0] });
				} 
				else if (placedFurnitures.Count > 1) {
					Dispatch (EVENT_SELECT_PLACED_FURNITURES, new object[] { placedFurnitures });
				}
			}
		
         }

		public void CheckPreviewAction(MapWorld map, BaseCasualUnit unit, List<Collider2D> allTileCollide, GameObject mover)
        {
			// A press on a different furniture piece raises the swap event and skips preview
			// handling this frame.
			if(CheckClickToSwapUnit(map, unit)){return;}

			Ray Ray = Camera.main.ScreenPointToRay(pointerPosition());

            Vector3 origin = Ray.origin;

			// A press must hit this unit's own collider to start a drag; pressing elsewhere leaves
			// isSelected as it was.
			if (unit.Collide != null && down && !isMouseOverUI) {
				LayerMask mask = 1 << 10; 
				Collider2D[] aOverlapingColliders = Physics2D.OverlapPointAll (origin, mask);
				for (int i = 0; i < aOverlapingColliders.Length; i++) {					
					if (aOverlapingColliders [i] == unit.Collide) {	
						FurOffset = unit.Object.transform.position - origin;
						isSelected = true;
						break;
					}
				}
			} 


            if (isSelected)
            {
                if(up) {
					isSelected = false;
				}
				else if (hold){
                    Tile tile = null;
                    switch (unit.Type)
                    {
                        // Furniture follows the pointer plus its grab offset, while a building
                        // uses the pointer point directly. Other unit types give no tile and no
                        // event.
                        case UnitType.FURNITURE: tile = map.MapTile.GetTileByPoint(origin + FurOffset); break;
                        case UnitType.BUILDING: tile = map.MapTile.GetTileByPoint(origin); break;
                    }
                    if (tile != null) { Dispatch(EVENT_DRAG_MOVE_FURNITURE, new object[] { tile }); }
                }
            }
            else if (checkMoveMap(mover) == false && up && !isMouseOverUI)
			{              
                LayerMask mask = 1 << 9;
                Collider2D[] aOverlapingColliders = Physics2D.OverlapPointAll(origin, mask);

                int height = -1;
                Tile topTile = null;
                for (int i = 0; i < aOverlapingColliders.Length; i++)
                {
                    // Tile colliders found here must appear in allTileCollide at the same index as
                    // their tile in map.MapTile.Tiles.
                    int index = allTileCollide.IndexOf(aOverlapingColliders[i]);
                    // The highest tile wins, and with equal heights the first one found is kept.
                    // Example: overlapping tiles of height 0 and 2 give the height 2 tile.
                    if (map.MapTile.Tiles[index].Height > height)
                    {
                        height = map.MapTile.Tiles[index].Height;
                        topTile = map.MapTile.Tiles[index];
                    }
                }

                if (topTile != null && unit.Tile != topTile)
                    Dispatch(EVENT_CLICK_MOVE_FURNITURE, new object[] { topTile });
            }
        }

		public bool checkMoveMap(GameObject mover)
        {
			Vector3 increaseValue = mLastPosition - pointerPosition();

			// The pan step is the negated touch delta in screen units, added directly to the
			// mover's position; with the mouse it is zero.
			if(Input.touches.Length > 0){
				increaseValue = -Input.touches[0].deltaPosition;
			}else{
				increaseValue = Vector3.zero;
			}

			// A fresh press away from UI resets the pan, and isMove stays false until the
			// threshold is passed.
			if(down && !isMouseOverUI){

				increaseValue = Vector3.zero;
				isMove = false;
				//set true before then can call position delta
				isDownBefore = true;
				mLastDistance = pointerPosition();
			}

			// Example: press at (100,100); at (110,110) the distance is about 14 and nothing
			// moves; at (120,120) it is about 28, so the mover shifts and isMove turns true for
			// the rest of this press.
			if(hold && isDownBefore && Vector3.Distance(mLastDistance, pointerPosition()) >= 25){
				mover.transform.position +=  increaseValue;
				isMove = true;
			}

			// isMove is not reset on release, so the value returned on the release frame tells
			// callers whether the press became a pan.
			if(up){
				increaseValue = Vector3.zero;
				isDownBefore = false;
				mLastDistance = pointerPosition();
			}

			mLastPosition = pointerPosition();
			return isMove;
        }

		public void CheckClickToActiveUnit(MapWorld map)
        {
			// Fires on the press itself, sending every building, furniture or monster under the
			// pointer in one list.
			if (down && !isMouseOverUI) {
				List<BaseUnit> unitAll = GetOverlapColliders (map, new UnitType[] { UnitType.BUILDING, UnitType.FURNITURE, UnitType.MONSTER });
				if (unitAll.Count () > 0) {
					Dispatch (EVENT_CLICK_TO_ACTIVE_BUILDING, new object[]{ unitAll });
				}
			}
       }

		public bool CheckClickToSwapUnit(MapWorld map, BaseCasualUnit unit)
		{
			bool isSwape = false;
			if (down && !isMouseOverUI) {
				List<BaseUnit> unitAll = GetOverlapColliders (map, new UnitType[] { UnitType.BUILDING, UnitType.FURNITURE, UnitType.MONSTER });

				// Raises one swap event per furniture piece under the pointer other than unit, and
				// returns true if any was found.
				for (int i = 0; i < unitAll.Count (); i++) {
					if (unitAll [i].Type == UnitType.FURNITURE && unitAll [i] != unit)
					{
						isSwape = true;
						Dispatch(EVENT_SWAP_SELECT_FURNITURES, new object[]{unitAll[i]});
					}
				}

			}

			return isSwape;
		}

    }
}
