/*
 * Plain item records. ItemBonus pairs a status with a value, and ItemDetail holds one item's
 * stats, price, expiry and equip requirements.
 */
using System;

using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Map;

namespace Game.GameBundle.DataModel.Item
{
    public class ItemBonus
    {
        public StatusID Type;
        public int Value;
    }

    public class ItemDetail
    {
        public int Id;
        public int ItemId;
        public ItemType Type;
        public int Color;
        public int Upgrade;


        /// <summary>
        /// These arrays default to empty, so they can be looped without null checks unless
        /// reassigned. RequireGender and RequireJob have no default and start as null.
        /// </summary>
        public ItemBonus[] Bonus = new ItemBonus[0];
        public ItemBonus[] BonusCompare = new ItemBonus[0];
        public int[] Special = new int[0];
        public long ExpireTime;

        public int SellPrice;

        public Impact Impact;

        public int RequireLevel;
        public Gender[] RequireGender;
        public JobID[] RequireJob;

        public bool Equip;
    }
}
