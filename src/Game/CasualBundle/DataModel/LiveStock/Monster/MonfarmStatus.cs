/*
 * Holds a farm monster's displayed status: identity, level, HP, happiness, hunger and six stats.
 * Each value is kept in a DataBindingProperty and exposed through a [DataBinding] property that
 * reads and writes its Value. MonsterFarm registers Name, HP and MaxHP with a DataBindingBinder
 * aimed at its status bar.
 */
using UnityEngine;

using BaseGame;

namespace Game.CasualBundle.DataModel.LiveStock.Monster
{
    public class MonfarmStatus
    {
		private DataBindingProperty<int> mID = new DataBindingProperty<int>();
		private DataBindingProperty<string> mName = new DataBindingProperty<string>();
		private DataBindingProperty<int> mLevel = new DataBindingProperty<int>();

		private DataBindingProperty<int> mHP = new DataBindingProperty<int>();
		private DataBindingProperty<int> mMaxHP = new DataBindingProperty<int>();
		private DataBindingProperty<int> mHappiness = new DataBindingProperty<int>();
		private DataBindingProperty<int> mHunger = new DataBindingProperty<int>();
		private DataBindingProperty<int> mStr = new DataBindingProperty<int>();
		private DataBindingProperty<int> mDex = new DataBindingProperty<int>();
		private DataBindingProperty<int> mAgi = new DataBindingProperty<int>();
		private DataBindingProperty<int> mVit = new DataBindingProperty<int>();
		private DataBindingProperty<int> mInt = new DataBindingProperty<int>();
		private DataBindingProperty<int> mWis = new DataBindingProperty<int>();
		
		
		/// <summary>
		/// The setter writes through to the backing property's Value, so listeners registered on
		/// that property are the ones that see the change.
		/// </summary>
		[DataBinding]
		public int ID
		{
			set {
				mID.Value = value;
			} 
			get{
				return mID.Value;
			}
		}

		/// <summary>
		/// MonsterFarm binds this one way to the status bar's name.
		/// </summary>
		[DataBinding]
		public string Name
		{
			set {
				mName.Value = value;
			} 
			get{
				return mName.Value;
			}
		}

		[DataBinding]
		public int Level
		{
			set {
				mLevel.Value = value;
			} 
			get{
				return mLevel.Value;
			}
		}

		/// <summary>
		/// MonsterFarm binds this to its InfoHP, which recomputes the bar fraction as HP / MaxHP on
		/// each change.
		/// </summary>
		[DataBinding]
		public int HP
		{
			set {
				mHP.Value = value;
			} 
			get{
				return mHP.Value;
			}
		}

		/// <summary>
		/// This is the divisor of the bar fraction. MonsterFarm starts it at 1; at 0 the float
		/// division gives infinity or NaN rather than throwing.
		/// </summary>
		[DataBinding]
		public int MaxHP
		{
			set {
				mMaxHP.Value = value;
			} 
			get{
				return mMaxHP.Value;
			}
		}

		[DataBinding]
		public int Happiness
		{
			set {
				mHappiness.Value = value;
			} 
			get{
				return mHappiness.Value;
			}
		}

		[DataBinding]
		public int Hunger
		{
			set {
				mHunger.Value = value;
			} 
			get{
				return mHunger.Value;
			}
		}

		[DataBinding]
		public int Str
		{
			set {
				mStr.Value = value;
			} 
			get{
				return mStr.Value;
			}
		}

		[DataBinding]
		public int Dex
		{
			set {
				mDex.Value = value;
			} 
			get{
				return mDex.Value;
			}
		}

		[DataBinding]
		public int Agi
		{
			set {
				mAgi.Value = value;
			} 
			get{
				return mAgi.Value;
			}
		}

		[DataBinding]
		public int Vit
		{
			set {
				mVit.Value = value;
			} 
			get{
				return mVit.Value;
			}
		}

		[DataBinding]
		public int Int
		{
			set {
				mInt.Value = value;
			} 
			get{
				return mInt.Value;
			}
		}

		[DataBinding]
		public int Wis
		{
			set {
				mWis.Value = value;
			} 
			get{
				return mWis.Value;
			}
		}
    }
}
