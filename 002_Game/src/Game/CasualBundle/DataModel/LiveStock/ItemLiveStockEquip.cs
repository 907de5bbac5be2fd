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
		/// Both properties bind under the name "mId".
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


		[DataBinding("mId")]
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
