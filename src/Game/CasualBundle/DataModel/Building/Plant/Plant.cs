/*
 * Plant is a building unit that takes its footprint from the painting plan data for its item id
 * and loads its look asynchronously through PlantSprite. The constructor sets height, widths and
 * top type, then creates the sprite before reading the renderer, and puts the object on layer 10
 * so the pointer component's overlap queries can find it. SetAppearance(state) stores the
 * construction state and reloads, and the reload reads that state for its plan request.
 */
using System;
using UnityEngine;
using BaseGame;

using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Map;

using Service;

namespace Game.CasualBundle.DataModel.Building.Plant
{
    /// <summary>
    /// Building unit that loads its textures through PlantSprite.
    /// </summary>
    [MapWorldUnitRegister(UnitType.BUILDING)]
    [MapWorldUnitSortOrder(false)]
    public class Plant : BuildingUnit
    {
        public const int EVENT_OPEN_CLOSE_PLANT = 100;

        private int[] mParts;
        private bool mHide = false;
        private bool mLock = false;

        private bool mBuildingFinished;

        private PlantSprite mSprite;

        private int[] mWallpaper;
        private int[] mWall;
        private int[] mRoof;

        public Plant(BuildingState planState, int unitId, int itemId)
            : base("PLANT", UnitType.BUILDING, planState, unitId, itemId)
        {
            // Plants are always five levels tall, whatever their plan state.
            this.Height = 5;

            TextureData planData = Service.BuildingResource.Instance.GetPaintingPlanInitData(itemId);
            // Setting each Data width also sets the base width that the Center collider shape
            // uses.
            WidthLeftData = planData.WidthLeft;
            WidthRightData = planData.WidthRight;

            TopType = UnitTopType.NoneWalkable_Unplacable;

            // PlantSprite's constructor adds the MeshFilter and MeshRenderer, so the Renderer
            // lookup just after it finds the new MeshRenderer.
            mSprite = new PlantSprite(this);
            mObjectRenderer = mObject.GetComponent<Renderer>();
            SortingLayerName = "unit";
            mObject.layer = 10;
        }

        public void SetAppearance(BuildingState state)
        {
            // The state is stored first because the reload below passes ConstructionState to the
            // plan request.
            mConstructionState = state;
            SetAppearance();
        }
            

        public override void SetAppearance(Action loadSuccess = null)
        {
            // The mesh index lists are dropped here, and loadSuccess runs only when the plan
            // textures come back non-null.
            mSprite.Update2Plant(ItemId, ConstructionState, (allParts) =>
                {
                    if (loadSuccess != null)
                    {
                        loadSuccess.Invoke();
                    }
                });
        }

        public override void SetState(UnitState state)
        {
            base.SetState(state);
        }

        /// <summary>
        /// Returns early for unfinished plants and does nothing otherwise.
        /// </summary>
        public void UpdateEquipedPart(int itemId, Action loadSuccess = null)
        {
            if (ConstructionState != BuildingState.Finished)
            {
                return;
            }
        }

        /// <summary>
        /// Entries past the end of allcolors are skipped; a shown entry gets the alpha of the
        /// current state colour set in BuildingUnit.SetState.
        /// </summary>
        private void SetHide(Color[] allcolors, int[] material, bool isHide)
        {
            if (material != null)
            {
                for (int i = 0; i < material.Length; i++)
                {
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
            // The part arrays are cleared before the base teardown empties OnTiles and drops the
            // collider.
            mWall = null;
            mWallpaper = null;
            mRoof = null;
            base.Destroy();
        }
    }
}
