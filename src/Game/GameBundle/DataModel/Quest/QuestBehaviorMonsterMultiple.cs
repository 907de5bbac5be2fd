/*
 * Tracks kill progress for several monster targets and rewrites the description's placeholders
 * with current and maximum counts each time an amount is set.
 */
using System;
using UnityEngine;

namespace Game.GameBundle.DataModel.Quest
{
    public class QuestBehaviorMonsterMultiple : QuestBehavior
    {

        public QuestBehaviorMonsterMultiple()
        {
            Type = QuestBehaviorType.MONSTERMULTIPLE;
        }

        public int Count { get; set; }
        public int[] Id { get; set; }
        public int[] Max { get; set; }     
        public int[] Amount { get; set; }

        protected override void UpdateDetail()
        {
            string temp = Description;
            // Amount and Max need at least Count entries. With Count 2, this fills {amount0},
            // {max0}, {amount1} and {max1}.
            for (int i=0; i<Count; i++)
            {
                temp = temp.Replace("{amount" + i + "}", Amount[i].ToString()).Replace("{max"+i+"}", Max[i].ToString());
            }
            Detail = temp;
        }

        public void SetValue(int index, int value)
        {
            Amount[index] = value;
            // Detail is rebuilt from the untouched Description, so earlier replacements never
            // linger.
            UpdateDetail();
        }
    }
}
