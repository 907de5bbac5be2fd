/*
 * Panel with one toggle that dispatches EVENT_OPENFARM when it is flipped.
 */
using System.Linq.Expressions;
using UnityEngine;
using UnityEngine.UI;
using BaseUI;
using BaseGame;
using Libraries;
using Game.CasualBundle.DataModel.LiveStock.Monster;
using Game.CasualBundle.SystemExtension;

namespace Game.CasualBundle.UI.LiveStock
{
	public class OpenFarmPanel : BaseUIPanel
	{
		public const int EVENT_OPENFARM = 10;

		[UIPath("Toggle")]
		Toggle mToggle;
		public override void Create()
		{

		}
		public override void Init(params object[] arguments)
		{
			// Dispatches on every change, on or off; the toggle's new value is not passed on.
			mToggle.onValueChanged.AddListener((bool value) =>
			{
				Dispatch(EVENT_OPENFARM);
				return;
			});
		}
		public override void Run()
		{

		}
		public override void Destroy()
		{
			base.Destroy();
		}
	}
}
