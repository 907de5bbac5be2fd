/*
 * Holds an equipment entry's Id in a data-binding wrapper that is tagged with the name of its
 * backing field.
 */
using BaseGame;

namespace Game.GameBundle.DataModel.Item
{
    public class ItemEquip
    {
        private DataBindingProperty<int> mId = new DataBindingProperty<int>();

        [DataBinding("mId")]
        public int Id
        {
            get { return mId.Value; }
            set { mId.Value = value; }
        }
    }
}
