/*
 * Shows the account's crystal count in a label by binding the MapScene account's Crystal value to
 * CrystalValue, whose setter writes the text.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Scene;
using Game.GameBundle.DataModel;

namespace Game.GameBundle.UI {
	public class CrystalStatusPanel : BaseUI.BaseUIPanel
	{
		private Status mStatus;
		private Account mAccount;

		[BaseUI.UIPath("CrystalValue")] private Text mCrystalValue;
		private BaseGame.DataBindingBinder mDataBindingBinder;
		public override void Create() {
			mDataBindingBinder = new BaseGame.DataBindingBinder();
		}

		/// <summary>
		/// The binder comes from Create, so Create must run before Init.
		/// </summary>
		public override void Init(object[] arguments) {

			mAccount = GetScene<MapScene>().GetAccount();
			mDataBindingBinder.Add<int, int>(() => mAccount.Crystal, () => CrystalValue, BaseGame.DataBindingFlag.ONE);
		}

		public int CrystalValue
		{
			get { return mAccount.Crystal; }
			set { mCrystalValue.text = value.ToString(); }
		}

	}
}
