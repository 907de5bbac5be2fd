/*
 * Tracks a monster-type quest step and fills its description template's {amount} and {max}
 * placeholders to produce Detail. Assigning Amount rebuilds Detail, but assigning Max does not, so
 * set Max before Amount.
 */
using System;
using UnityEngine;

namespace Game.GameBundle.DataModel.Quest
{
    public class QuestBehaviorMonster : QuestBehavior
    {
        private int mAmount;
        
        public QuestBehaviorMonster()
        {
            Type = QuestBehaviorType.MONSTER;
        }

        public int Id { get; set; }
        public int Max { get; set; }

        protected override void UpdateDetail()
        {
            // With no description template, Detail keeps whatever value it already had.
            if (mDescription == null) return;
            Detail = mDescription.Replace("{amount}", mAmount.ToString()).Replace("{max}", Max.ToString());
        }

        public int Amount
        {
            get { return mAmount; }
            // Each assignment rebuilds Detail. For example, Amount = 3 with Max = 10 turns
            // "{amount}/{max}" into "3/10".
            set
            {
                mAmount = value;
                UpdateDetail();
            }
        }
    }
}
