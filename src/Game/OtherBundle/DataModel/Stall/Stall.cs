/*
 * A player stall placed on the map as a unit. It is registered for UnitType.STALL, drawn through a
 * StallSpine and given a signboard that shows its title. SetAppearance sets the signboard and
 * stall state only inside the spine's callback, so State holds the enum default until that
 * callback has run. Direction changes go to the spine before being stored.
 */
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Map;
using Game.OtherBundle.UI.Stall;
using System;
using UnityEngine;

namespace Game.OtherBundle.DataModel.Stall {
	[MapWorldUnitRegister(UnitType.STALL)]
	[MapWorldUnitSortOrder(true)]
	public class Stall : BaseUnit {

		private int mViewId;
		private StallSpine mSpine;
		private BoxCollider2D mCollide;
		private StallUnitSignBoard mSignBoard;
		private StallState mStallState;

		public Stall(int id, int viewId, string title) 
		: base("STALL", UnitType.STALL, id)
		{
			mViewId = viewId;
			mSpine = new StallSpine(this);
			mSignBoard = new StallUnitSignBoard(this);
			mSignBoard.BoardMessage = title;
			mObjectRenderer = mObject.GetComponent<Renderer>();
			SortingLayerName = "unit";
			
			// Height must be set before AddCollide, which derives the collider size from it.
			Height = 8;
			AddCollide();
		}

		public StallSpine Spine {
			get {
				return mSpine;
			}
		}

		public void SetAppearance(Action callback = null) {
			SetAppearance(mViewId, callback);
		}
		
		/// <summary>
		/// Sets the appearance. Only for Spine
		/// </summary>
		/// <param name="id">Id.</param>
		public void SetAppearance(int id, Action callback = null) {
			mSpine.SetAppearance(id, () => {
				// View id 0 hides the signboard, disables its button and sets the state to SIGN.
				// Any other id shows the spine's board image and sets the stall to OPENED.
				if (id == 0) {
					mSignBoard.BoardMessage = "กำลังตั้งร้าน...";
					mSignBoard.SetButtonActive = false;
					mSignBoard.Object.SetActive(false);
					mStallState = StallState.SIGN;
				} else {
					mSignBoard.SetBoardImage = mSpine.SignBoard;
					mSignBoard.Object.SetActive(true);
					mStallState = StallState.OPENED;
				}

				if (callback != null)
					callback();
			});
		}

		public override int Direction {
			get {
				return mDirection;
			}
			set {
				mSpine.SetDirection(value);
				mDirection = value;
			}
		}
		
		protected void AddCollide() {
			
			if (mCollide == null) {
				mCollide = mObject.AddComponent<BoxCollider2D>();
			}
			
			// Example: Height 8 gives (8 + 2) * 16 = 160, so the box is 64 by 160 with its center
			// raised by 160 / 2 - 16 = 64.
			int pixelHeight = (Height + 2) * 16;

			mCollide.size = new Vector3(64, pixelHeight, 1);
			mCollide.offset = new Vector2(0f, pixelHeight/2-16);
		}

		public StallState State {
			get {
				return mStallState;
			}
		}

		/// <summary>
		/// Also re-enables the signboard button that SetAppearance(0) turns off.
		/// </summary>
		public void SetTitle(string title) {
			mSignBoard.BoardMessage = title;
			mSignBoard.SetButtonActive = true;
		}

		public StallUnitSignBoard GetSignBoard {
			get {
				return mSignBoard;
			}
		}
	}
}
