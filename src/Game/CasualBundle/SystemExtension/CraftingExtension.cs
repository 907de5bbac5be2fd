/*
 * Drives the crafting UI from server packets. Panel registers the list, detail and craft panels,
 * and Init binds the CraftAction and CraftSync packets and hooks the shortcut. Sync packets push
 * durability, progress and success rate into CraftPanel, and an action result closes it. Destroy
 * unbinds the packets and removes the frame callback.
 */
using BaseGame;
using BaseUI;
using Game.CasualBundle.DataModel;
using Game.CasualBundle.SceneExtension;
using Game.CasualBundle.UI.Craft;
using Game.GameBundle.Controller;
using Game.GameBundle.Network;
using Game.GameBundle.Scene;
using Service;
using UnityEngine;

namespace Game.CasualBundle.SystemExtension
{
	public class CraftingExtension : BaseSystemExtension<MapScene>
	{
		Game.GameBundle.Controller.PacketController cPacket = null;
		PacketBinder mPacketBinder;
		public CraftingExtension(MapScene scene) : base(scene)
		{
		}
		public override void Panel()
		{
			this.AddPanel<CraftListPanel>(null);
			this.AddPanel<CraftDetailPanel>(null);
			this.AddPanel<CraftPanel>(null);
		}
		public override void Init()
		{
			PacketEvent sEvent = cPacket.GetPacketEvent();
			mPacketBinder = cPacket.CreateBinder();
			mPacketBinder.Add<System.Action<bool>>("CraftAction", sEvent.CraftAction, OnCraftAction);
			mPacketBinder.Add<System.Action<PacketCraftSync>>("CraftSync", sEvent.CraftSync, OnCraftSync);
			// The shortcut's casual button opens the recipe list.
			GetPanel<Game.GameBundle.UI.Shortcut.ShortcutPanel>().AddListener(Game.GameBundle.UI.Shortcut.ShortcutPanel.EVENT_CASUAL_INTERACTIVE, (evt, args) => GetPanel<CraftListPanel>().Show());
			// Destroy removes this callback by passing the same method, which C# delegate equality
			// matches.
			AddOnUpdate(OnUpdateFrame);
		}
		private void OnCraftSync(Game.GameBundle.Network.PacketCraftSync sync)
		{
			// The panel is fetched again on every sync.
			mCraftControl = GetPanel<CraftPanel>();
			// Only these three values reach the panel; Mode is only logged.
			mCraftControl.Durability = sync.Durability;
			mCraftControl.Progress = sync.Progress;
			mCraftControl.Rate = sync.SuccessRate;
			Debug.Log(sync.Durability + " : " + sync.Progress + " : " + sync.SuccessRate + " : " + sync.Mode);
		}
		private CraftPanel mCraftControl;
		private void OnCraftAction(bool IsSuccess)
		{
			Debug.Log(IsSuccess);
			// The craft panel closes whether the action succeeded or failed.
			GetPanel<CraftPanel>().Hide();
			Debug.Log("OnCraftAction :" + IsSuccess);
		}
		private void OnUpdateFrame()
		{
            
		}
		public override void Destroy()
		{
			mPacketBinder.Clear();
			RemoveOnUpdate(OnUpdateFrame);
			base.Destroy();
		}
	}
}
