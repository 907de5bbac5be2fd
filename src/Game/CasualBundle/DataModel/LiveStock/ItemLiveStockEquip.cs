/*
 * Holds an id and an equipped flag, each stored in a DataBindingProperty and exposed through plain
 * int and bool properties that read and write its Value.
 */
using UnityEngine;
using BaseGame;

namespace Game.CasualBundle.DataModel.LiveStock
{
    public class ItemLiveStockEquip
    {
		DataBindingProperty<int> mId = new DataBindingProperty<int >();
		DataBindingProperty<bool> mEquip = new DataBindingProperty<bool>();

        public ItemLiveStockEquip()
        {

        }			

		/// <summary>
		/// The attribute string matches the backing field name mId.
		/// </summary>
		[DataBinding("mId")]
		public int Id 
		{
			get
			{
				return mId.Value;
			}
			set
			{
				mId.Value = value;
			}
		}


		[DataBinding("mEquip")]
		public bool Equip 
		{
			get
			{
				return mEquip.Value;
			}
			set
			{
				mEquip.Value = value;
			}
		}
        
    }
}
