/*
 * Switches the map scene between world and casual modes when the server reports a land type. Type
 * 0 tears down the house, the livestock extension and the pointer object; any other value creates
 * them if they are absent. Fishing and crafting extensions are built once in Init and live until
 * Destroy, whatever the land type. Init must run before Destroy, which calls into the binder and
 * into both of those extensions.
 */
using BaseGame;
using BaseUI;
using Game.CasualBundle.Components;
using Game.CasualBundle.DataModel;
using Game.CasualBundle.SystemExtension;
using Game.CasualBundle.UI;
using Game.GameBundle.Controller;
using Game.GameBundle.Network;
using Game.GameBundle.Scene;
using Service;
using UnityEngine;

namespace Game.CasualBundle.SceneExtension
{
    public class CasualExtension : BaseSceneExtension<MapScene>
    {
			
        /// <summary>
        /// The GameObject carrying CasualPointerComponent; it is null whenever the scene is not in
        /// casual mode.
        /// </summary>
        private GameObject mPointerController;
        public override void Init()
        {	
			PacketEvent sEvent = cPacket.GetPacketEvent();
			mPacketBinder = cPacket.CreateBinder();
        	mPacketBinder.Add<System.Action<byte>>("LandType", sEvent.LandType, OnLandType);
			mFishing = new Game.CasualBundle.SystemExtension.FishingExtension(mScene);
			mCrafting = new Game.CasualBundle.SystemExtension.CraftingExtension(mScene);
        }

        private void OnLandType(byte obj)
        {
			// Only 0 means world; every other byte, including unknown ones, enters casual mode.
			switch (obj) {
				case 0: { // WORLD
						OnGoToWorld();
						break;
					}
				default: { 
						OnGoToCasualSystem();
						break;
					}
			}
        }

        private Game.GameBundle.Controller.PacketController cPacket;
        private Game.GameBundle.Network.PacketBinder mPacketBinder;

        public Game.CasualBundle.SystemExtension.HouseExtension mHouse;

        private void OnGoToCasualSystem()
        {
            // Each null check makes repeated casual land types reuse the existing objects rather
            // than create duplicates.
            if (mPointerController == null)
            {
                mPointerController = new GameObject("PointerManager");
                mPointerController.AddComponent<CasualPointerComponent>();
            }

			if(this.mHouse == null) {
				this.mHouse = new Game.CasualBundle.SystemExtension.HouseExtension(this.mScene);
			}
			if(this.mFarm == null) {
				this.mFarm = new Game.CasualBundle.SystemExtension.LiveStockExtention(this.mScene);
			}
        }

        private void OnGoToWorld()
        {
            if (this.mHouse != null)
            {
                this.mHouse.Destroy();
                // Nulling after Destroy lets the next casual entry build a fresh instance.
                this.mHouse = null;
            }
            if (this.mFarm != null)
            {
                this.mFarm.Destroy();
                this.mFarm = null;
            }

            if (mPointerController != null)
            {
                GameObject.Destroy(mPointerController);
                mPointerController = null;
            }
        }
		public Game.CasualBundle.SystemExtension.LiveStockExtention mFarm;
		public Game.CasualBundle.SystemExtension.FishingExtension mFishing;
		public Game.CasualBundle.SystemExtension.CraftingExtension mCrafting;
		/// <summary>
		/// Tears down the house and pointer as the casual-to-world switch does, and unbinds the
		/// land-type packet.
		/// </summary>
		public override void Destroy()
		{
			// Reusing the world switch also destroys the livestock extension before the binder and
			// the fishing and crafting extensions are torn down.
			OnGoToWorld();
			mPacketBinder.Clear();
			mFishing.Destroy();
			mCrafting.Destroy();
			base.Destroy();
		}
    }
}
