/*
 * Adds construction state, a state-dependent tint and a direction-driven mirror to the casual
 * unit. The tint is chosen and applied through CasualSprite before the base sets the sorting
 * layer. Each Direction assignment rebuilds the collider.
 */
using UnityEngine;
using BaseGame;

using Game.GameBundle;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Map;


using Game.CasualBundle.Helper;

namespace Game.CasualBundle.DataModel.Building
{
    public class BuildingUnit : BaseCasualUnit
    {
        public BuildingUnit(string name, UnitType type, BuildingState planState, int unitId, int itemId)
            : base(name, type, unitId, itemId)
        {
            this.mDirection = 0;
            // Construction state is fixed here and afterwards changed only by subclasses through
            // the protected setter.
            this.mConstructionState = planState;
        }

        protected BuildingState mConstructionState { get; set; }
        public BuildingState ConstructionState { get { return mConstructionState; } }

        /// <summary>
        /// Also read by House, whose visible parts take this colour's alpha.
        /// </summary>
        protected Color mColor;

        public override void SetState(UnitState state)
        {
            // States not listed keep the previous colour, which is still reapplied below.
            switch (state)
            {
                case UnitState.Idle:
                case UnitState.Drop:
                case UnitState.Active:
                    this.mColor = CasualSprite.NormalColor;
                    break;
                case UnitState.Select:
                    this.mColor = CasualSprite.SelectColor;
                    break;
                case UnitState.Preview:
                    this.mColor = CasualSprite.PreviewColor;
                    break;
            }

            CasualSprite.SetColor(this, mColor);

            base.SetState(state);
        }

        public override int Direction
        {
            get
            {
                return mDirection;
            }
            set
            {
                if (mDirection != value)
                {
                    // The flip follows the new direction's parity: odd is mirrored and even is
                    // normal, and it is applied only when the value changes.
                    switch (value % 2)
                    {
                        case 0:
                            mObject.transform.localScale = new Vector3(1, 1, 1);
                            break;
                        case 1:
                            mObject.transform.localScale = new Vector3(-1, 1, 1);
                            break;
                    }
                }
                mDirection = value;

                // Runs on every assignment, even when the direction is unchanged.
                this.AddCollide();
            }
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
