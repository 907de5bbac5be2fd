/*
 * Stores a shortcut-slot item: its Id, an amount in a data-binding wrapper, and a cooldown timer
 * of its own.
 */
using BaseGame;
using Game.GameBundle.Helper;

namespace Game.GameBundle.DataModel.Item
{
    public class ItemUsable : IShortcutSlot
    {
        private int mid;
        private DataBindingProperty<int> mAmount = new DataBindingProperty<int>();
        private CooldownTimer mCooldownTimer = new CooldownTimer();

        /// <summary>
        /// The binding name is "mAmount" even though the property is called Value, so it matches
        /// the backing field and not the property.
        /// </summary>
        [DataBinding("mAmount")]
        public int Value
        {
            get { return mAmount.Value; }
            set { mAmount.Value = value; }
        }

        public int Id
        {
            get { return mid; }
            set { mid = value; }
        }

        public CooldownTimer CooldownTimer
        {
            get { return mCooldownTimer; }
            set { mCooldownTimer = value; }
        }
    }
}
