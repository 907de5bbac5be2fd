/*
 * Attaches eight feature extensions to the map scene: time, climate, stall, trade, quest bar,
 * shop, NPC and tutorial. Init creates each one only if it is missing, so calling Init again keeps
 * the existing instances. Destroy tears each one down and clears its field, so a later Init builds
 * fresh instances. Panel and Run do nothing.
 */
using BaseUI;
using Game.GameBundle.Scene;
using Game.OtherBundle.SystemExtension;
using UnityEngine;

namespace Game.OtherBundle.SceneExtension {
	public class OtherExtension : BaseSceneExtension<MapScene> {

		private TimeExtension mTime;
		private ClimateExtension mClimate;
		private StallExtension mStall;
		private TradeExtension mTrade;
		private QuestBarExtension mQuestBar;
		private ShopExtension mShop;
		private NpcExtension mNpc;
		private TutorialExtension mTutorial;

		public override void Panel ()
		{
		}

		public override void Run ()
		{
		}

		public override void Init ()
		{
			if (mTime == null) {
				mTime = new TimeExtension(mScene);
			}
			
			if (mClimate == null) {
				mClimate = new ClimateExtension(mScene);
			}

			if (mStall == null) {
				mStall = new StallExtension(mScene);
			}
			
			if (mTrade == null) {
				mTrade = new TradeExtension(mScene);
			}

			if (mQuestBar == null) {
				mQuestBar = new QuestBarExtension(mScene);
			}

			if (mShop == null) {
				mShop = new ShopExtension(mScene);
			}

			if (mNpc == null) {
				mNpc = new NpcExtension(mScene);
			}

			if (mTutorial == null) {
				mTutorial = new TutorialExtension(mScene);
			}
		}

		/// <summary>
		/// Extensions are destroyed in the order they were created, and base.Destroy runs after all
		/// of them.
		/// </summary>
		public override void Destroy ()
		{
			if (mTime != null) {
				mTime.Destroy();
				mTime = null;
			}
			
			if (mClimate != null) {
				mClimate.Destroy();
				mClimate = null;
			}

			if (mStall != null) {
				mStall.Destroy();
				mStall = null;
			}
			
			if (mTrade != null) {
				mTrade.Destroy();
				mTrade = null;
			}

			if (mQuestBar != null) {
				mQuestBar.Destroy();
				mQuestBar = null;
			}

			if (mShop != null) {
				mShop.Destroy();
				mShop = null;
			}

			if (mNpc != null) {
				mNpc.Destroy();
				mNpc = null;
			}

			if (mTutorial != null) {
				mTutorial.Destroy();
				mTutorial = null;
			}

			base.Destroy ();
		}
	}
}
