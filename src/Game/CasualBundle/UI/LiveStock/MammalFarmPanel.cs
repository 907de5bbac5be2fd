/*
 * Farm panel whose item button dispatches EVENT_OPEN_INVENTORY_AND_MONFARM and passes
 * EVENT_OPEN_MAMMAL_FARM as the event's argument. Events.EVENT_OPEN_INVENTORY carries the same
 * value, 10, so dispatching either name raises the same event number.
 */
using System.Linq.Expressions;
using UnityEngine;
using UnityEngine.UI;
using BaseUI;
using BaseGame;
using Libraries;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.UI.Inventory;
using Game.CasualBundle.DataModel.LiveStock;
using Game.CasualBundle.DataModel.LiveStock.Monster;
using Game.CasualBundle.SystemExtension;
using Service;

namespace Game.CasualBundle.UI.LiveStock
{
	public class MammalFarmPanel : BaseUIPanel
	{
		public const int EVENT_OPEN_INVENTORY_AND_MONFARM = 10;
		public const int EVENT_OPEN_MAMMAL_FARM = 11;

		public enum Events
		{
			EVENT_OPEN_INVENTORY = EVENT_OPEN_INVENTORY_AND_MONFARM,
		}

		[UIPath("Panel/AButton")]
		Button mGetItemInvenoty;

		[UIPath("ExitButton")]
		Button mExitButton;

		public override void Create()
		{
			mGetItemInvenoty.onClick.AddListener(() =>
				{
					Dispatch(EVENT_OPEN_INVENTORY_AND_MONFARM, EVENT_OPEN_MAMMAL_FARM);
				});

		}
		public override void Init(params object[] arguments)
		{
		}
		
	
	}
}
