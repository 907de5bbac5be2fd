/*
 * A map building whose mesh comes from HouseSprite and whose wall, wallpaper and roof can be
 * hidden by setting the alpha of their vertex colours to zero. Loading fills the index arrays for
 * those parts. Every show-state change, state change or load passes through HouseSortHideParts,
 * which also dispatches the house and tile update events. Equipped part ids live in mParts, and
 * HouseSprite reads them when it replaces textures.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BaseGame;

using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Map;

using Service;

namespace Game.CasualBundle.DataModel.Building.House
{
    public enum ShowState { FLOOR, INSIDE, FULL }

    public enum HouseEquipmentType { NONE = -1, FLOOR = 0, WALL, ROOF, MAX }

    [MapWorldUnitRegister(UnitType.BUILDING)]
    [MapWorldUnitSortOrder(false)]
    public class House : BuildingUnit
    {
        public const int EVENT_OPEN_CLOSE_HOUSE = 100;

        public enum EventType
        {
            OPEN_OR_CLOSE = EVENT_OPEN_CLOSE_HOUSE,
        }

        /// <summary>
        /// Holds one item id per slot, indexed by FLOOR, WALL and ROOF; NONE or MAX fall outside
        /// the array and throw.
        /// </summary>
        private int[] mParts;
        private bool mHide = false;
        private bool mLock = false;

        /// <summary>
        /// Show state applied after every appearance load.
        /// </summary>
        private ShowState mFirstShowState = ShowState.FULL;
        private ShowState mShowState = ShowState.FULL;
        public ShowState PreviousShowState { get { return mPreviousShowState; } set { mPreviousShowState = value; } }
        private ShowState mPreviousShowState;
        private bool mBuildingFinished;

        private HouseSprite mSprite;

        public House(BuildingState planState, int unitId, int itemId)
            : base("BUILDING", UnitType.BUILDING, planState, unitId, itemId)
        {
            mParts = new int[3];

            if (planState == BuildingState.Finished)
            {
                mBuildingFinished = true;
                // Height feeds the collider: 1 gives a 16 unit tall outline, and the unfinished
                // height of 4 gives 64.
                this.Height = 1;
            }
            else
            {
                mBuildingFinished = false;
                this.Height = 4;
            }

            TextureData planData = Service.BuildingResource.Instance.GetPlanInitData(itemId);
            WidthLeftData = planData.WidthLeft;
            WidthRightData = planData.WidthRight;

            TopType = UnitTopType.NoneWalkable_Unplacable;

            // HouseSprite adds the MeshFilter and MeshRenderer and sets the centre start point, so
            // the renderer can only be fetched after this line.
            mSprite = new HouseSprite(this);
            mObjectRenderer = mObject.GetComponent<Renderer>();
            SortingLayerName = "unit";
            // Layer 10 is the layer that the CasualPointerComponent overlap tests look for.
            mObject.layer = 10;
        }

        public void TemporaryOpen()
        {
            // Keeps the current show state in PreviousShowState so callers can restore it.
            mPreviousShowState = ShowState;
            ShowState = ShowState.FLOOR;
        }

        public void SetAppearance(BuildingState state)
        {
            mConstructionState = state;
            SetAppearance();
        }

        private int[] mWallpaper;
        private int[] mWall;
        private int[] mRoof;

        public override void SetAppearance(Action loadSuccess = null)
        {
            mSprite.Update2House(ItemId, ConstructionState, (allParts) =>
                {
                    // Only a finished house records part vertex indices. Otherwise the arrays keep
                    // earlier values or stay null, and SetHide skips null arrays.
                    if (ConstructionState == BuildingState.Finished)
                    {
                        mWallpaper = allParts[1];
                        mWall = allParts[2];
                        mRoof = allParts[3];
                    }

                    HouseSortHideParts(mFirstShowState);

                    if (loadSuccess != null)
                    {
                        loadSuccess.Invoke();
                    }
                });
        }

        public override void SetState(UnitState state)
        {
            base.SetState(state);
            // Reapplies hiding so the visible parts take the alpha of the colour the base has just
            // chosen.
            HouseSortHideParts(ShowState);
        }

        public void UpdateEquipedPart(HouseEquipmentType type, int itemId, Action loadSuccess = null)
        {
            // Unfinished houses ignore equipment changes and leave mParts untouched.
            if (ConstructionState != BuildingState.Finished)
            {
                return;
            }

            mParts[(int)type] = itemId;

            // The rebuild reads the updated slot through GetPartId in HouseSprite.
            mSprite.Update2House(ItemId, ConstructionState, new System.Action<List<int[]>>((allParts) =>
                {
                    if (loadSuccess != null)
                    {
                        loadSuccess();
                    }
                }));
        }

        public int GetPartId(HouseEquipmentType type)
        {
            return mParts[(int)type];
        }

        public void SetPartId(HouseEquipmentType type, int itemId)
        {
            mParts[(int)type] = itemId;
        }

        public ShowState FirstShowState
        {
            set
            {
                mFirstShowState = value;
            }
            get
            {
                return mFirstShowState;
            }
        }

        public ShowState ShowState
        {
            set
            {
                // Assigning the current state does nothing; any other value goes through
                // HouseSortHideParts, which also stores it.
                if (value != mShowState)
                {
                    HouseSortHideParts(value);
                }
            }
            get
            {
                return mShowState;
            }
        }

        public bool GetBuildingFinish()
        {
            return mBuildingFinished;
        }

        /// <summary>
        /// Fires the house event and then EVENT_UPDATE_TILE each time, even when nothing changed.
        /// </summary>
        public void HouseSortHideParts(ShowState state)
        {
            mShowState = state;
            HideParts(state);
            Dispatch(EVENT_OPEN_CLOSE_HOUSE);
            Dispatch(EVENT_UPDATE_TILE);
        }

        private void HideParts(ShowState state)
        {
            MeshFilter filter = mObject.GetComponent<MeshFilter>();
            // MeshFilter.mesh gives this object its own mesh, and Mesh.colors returns a copy, so
            // the edited array must be assigned back at the end.
            Mesh mesh = filter.mesh;
            Color[] colors = mesh.colors;
            switch (state)
            {
                case ShowState.FLOOR:
                    SetHide(colors, mWall, true);
                    SetHide(colors, mWallpaper, true);
                    SetHide(colors, mRoof, true);
                    break;
                case ShowState.INSIDE:
                    SetHide(colors, mWall, true);
                    SetHide(colors, mWallpaper, false);
                    SetHide(colors, mRoof, true);
                    break;
                case ShowState.FULL:
                    SetHide(colors, mWall, false);
                    SetHide(colors, mWallpaper, false);
                    SetHide(colors, mRoof, false);
                    break;
            }
            mesh.colors = colors;
        }

        private void SetHide(Color[] allcolors, int[] material, bool isHide)
        {
            if (material != null)
            {
                for (int i = 0; i < material.Length; i++)
                {
                    // Indices past the colour array are skipped. Hidden parts get alpha 0, and
                    // shown parts get mColor's alpha.
                    if (material[i] <= allcolors.Length - 1)
                    {
                        allcolors[material[i]].a = isHide ? 0f : mColor.a;
                    }
                }
            }
        }

        public bool IsLock
        {
            get
            {
                return mLock;
            }
            set
            {
                mLock = value;
            }
        }

        public override void Destroy()
        {
            mWall = null;
            mWallpaper = null;
            mRoof = null;

            base.Destroy();
        }
    }
}
