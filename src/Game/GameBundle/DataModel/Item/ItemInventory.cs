/*
 * Describes one inventory entry. The amount and the two cooldown values sit in data-binding
 * wrappers tagged with their field names, while the id, type, subtype, mask, selection flag and
 * job are plain properties.
 */
using BaseGame;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Helper;
using System;

namespace Game.GameBundle.DataModel.Item
{
    public class ItemInventory
    {
        /// <summary>
        /// Id is a plain int with no DataBinding attribute, so unlike Amount and the cooldowns it
        /// has no wrapper.
        /// </summary>
        private int mId;
        private DataBindingProperty<int> mAmount = new DataBindingProperty<int>();
        private DataBindingProperty<float> mCooldown = new DataBindingProperty<float>();
        private DataBindingProperty<float> mCooldownRate = new DataBindingProperty<float>();

        public ItemType Type { get; set; }
        public int SubType { get; set; }
        public int EquipMask { get; set; }
        public bool select { get; set; }
        public JobID job { get; set; }

        public int Id
        {
            get { return mId; }
            set { mId = value; }
        }

        [DataBinding("mAmount")]
        public int Amount
        {
            get { return mAmount.Value; }
            set { mAmount.Value = value; }
        }

        /// <summary>
        /// Cooldown and CooldownRate are stored as given, and nothing here relates them or holds
        /// them to a range.
        /// </summary>
        [DataBinding("mCooldown")]
        public float Cooldown
        {
            get { return mCooldown.Value; }
            set { mCooldown.Value = value; }
        }

        [DataBinding("mCooldownRate")]
        public float CooldownRate
        {
            get { return mCooldownRate.Value; }
            set { mCooldownRate.Value = value; }
        }
    }
}
