/*
 * Shows one farm monster's status, mainly an item icon whose sprite is loaded on demand. SetItem
 * clears the binder and takes the icon id from the status ID. The ItemId setter hides the icon
 * when the id changes to 0 and reloads it on any other change.
 */
using System.Linq.Expressions;
using UnityEngine;
using UnityEngine.UI;
using BaseUI;
using BaseGame;
using Libraries;
using Service;
using Game.CasualBundle.DataModel.LiveStock.Monster;

namespace Game.CasualBundle.UI.LiveStock
{
	public class MonStatus : BaseUI.BaseUI
	{
		int mID;
		int mItemId;

		Image mItemIcon;
		Text Name;
		Text Level;
		Image[] Heart;
		Text Happiness;
		Text Hunger;
		Text Str;
		Text Int;
		Text Agi;
		Text Dex;
		Text Vit;
		Text Wis;

		DataBindingBinder mDataBindingBinder;

		public override void Destroy ()
		{
			base.Destroy ();
		}
		public void SetItem(MonfarmStatus m)
		{
			this.mDataBindingBinder.Clear();
			this.ItemId = m.ID;

		}
		string mName;
		public int Id
		{
			get { return mID; }
			set { mID = value; }
		}
		public int ItemId
		{
			get { return mItemId; }
			set
			{
				if (mItemId != 0 && value == 0)
				{
					mItemId = 0;
					mItemIcon.enabled = false;
				}
				else if (mItemId != value)
				{
					mItemId = value;
					ReloadIcon();
				}
			}
		}
		public string NameMon
		{get{ return mName;}
			set
			{
				if(mName != value)
				{mName = value;}
				Name.text = mName;
				mName = string.Empty;
			}
		}
		public void ReloadIcon()
		{
			if (mItemId != 0)
			{
				mItemIcon.enabled = false;
				ItemResource.Instance.LoadItemAsync(mItemId, (Service.ItemData item) =>
					{
						// Loads are asynchronous, so a reply for an id this element no longer
						// shows is dropped.
						if (mItemId == item.Id)
						{
							mItemIcon.sprite = item.Icon;
							mItemIcon.enabled = true;
						}
					});
			}
		}
	}
}
