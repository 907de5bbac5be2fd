/*
 * Creates a child Effect GameObject under the player, with its own Spine skeleton and effect
 * animator controller, drawn on the frontEffect sorting layer. The constructor splits the skeleton
 * slots into front and back draw orders and slot lists. SetDirection switches between these, sets
 * the animator's Back flag and flips the skeleton on X, taking each choice from per-direction
 * lookup tables. SetRange selects a skin by name.
 */
using BaseGame;
using Game.GameBundle.DataModelHelper;
using Service;
using Spine;
using Spine.Unity;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.GameBundle.DataModel.Player
{
	/// <summary>
	/// プレイヤースパインエフェクト情報.
	/// </summary>
	public class PlayerSpineEffect
	{
		/// <summary>
		/// Holds two entries per direction: index direction*2 is the draw order and the next index
		/// the slot list, and a null pair keeps the current order.
		/// </summary>
		private ExposedList<Slot>[] mDrawDirection;
		private ExposedList<Slot>[] mSlotOrder;
		private ExposedList<Slot>[] mDrawOrder;
		/// <summary>
		/// mPrefix and mFilpX cache the last applied Back flag and flip key, so SetDirection
		/// touches the animator and skeleton only on a change.
		/// </summary>
		private byte mPrefix;
		private byte mFilpX;

		private GameObject mObject;
		private SkeletonAnimator mSkelAnimator;
		public Animator GetAnimator()
		{
			return mAnimator;
		}
		private Animator mAnimator;

		/// <summary>コンストラクタ.</summary>
		public PlayerSpineEffect(Player player)
		{
			// デフォルト.
			mObject = new GameObject("Effect");
			mSkelAnimator = mObject.AddComponent<SkeletonAnimator>();
			mSkelAnimator.skeletonDataAsset = SpineResource.Instance.GetPlayerEffectAsset();
			mSkelAnimator.Initialize(true);
			mObject.transform.SetParent(player.Object.transform);

			mAnimator = mSkelAnimator.GetAnimator();
			mAnimator.runtimeAnimatorController = SpineResource.Instance.GetPlayerEffectAnimatorController();
			mObject.GetComponent<Renderer>().sortingLayerName = "frontEffect";

			// 方向を設定.
			mDrawOrder = new ExposedList<Slot>[2]
			{
				new ExposedList<Slot>(),
				new ExposedList<Slot>(),
			};

			mSlotOrder = new ExposedList<Slot>[2]
			{
				new ExposedList<Slot>(),
				new ExposedList<Slot>(),
			};

			// 各並び順とスロットを設定.
			var mFrontDrawOrder = mDrawOrder[0];
			var mFrontSlotOrder = mSlotOrder[0];
			var mBackDrawOrder = mDrawOrder[1];
			var mBackSlotOrder = mSlotOrder[1];

			// 向きごとの設定.
			mDrawDirection = new ExposedList<Slot>[16]
			{
				// 正面.
				mFrontDrawOrder, mFrontSlotOrder,
				mFrontDrawOrder, mFrontSlotOrder,
				mFrontDrawOrder, mFrontSlotOrder,
				null, null,
				// 後面.
				mBackDrawOrder, mBackSlotOrder,
				mBackDrawOrder, mBackSlotOrder,
				mBackDrawOrder, mBackSlotOrder,
				null, null,
			};

			// スロットを分ける.
			foreach (var those in mSkelAnimator.skeleton.Slots)
			{
				// Slots named f_ go only to the front, b_ only to the back, and every other slot
				// to both. Each slot adds one entry to both slot lists, null where it is excluded,
				// so the slot lists stay index-aligned with the skeleton slots while the draw
				// orders hold only included slots.
				if (those.Data.Name[0] == 'f' && those.Data.Name[1] == '_') // 正面スロット.
				{
					mFrontDrawOrder.Add(those);
					mFrontSlotOrder.Add(those);
					mBackSlotOrder.Add(null);
					// Side-specific slots start hidden and without an attachment.
					those.Attachment = null;
					those.Hide = true;
				}
				else if (those.Data.Name[0] == 'b' && those.Data.Name[1] == '_') // 後面スロット.
				{
					mBackDrawOrder.Add(those);
					mFrontSlotOrder.Add(null);
					mBackSlotOrder.Add(those);
					those.Attachment = null;
					those.Hide = true;
				}
				else // 共通.
				{
					mFrontDrawOrder.Add(those);
					mFrontSlotOrder.Add(those);
					mBackDrawOrder.Add(those);
					mBackSlotOrder.Add(those);
				}
			}

			mSkelAnimator.skeleton.DrawOrder = mFrontDrawOrder;
			mSkelAnimator.skeleton.DrawSlot = mFrontSlotOrder;

			mPrefix = 0;
			mFilpX = 0;
		}

		/// <summary>レンジを設定.</summary>
		public void SetRange(string range)
		{
			// 範囲用の設定.
			mSkelAnimator.Skeleton.SetSkin(range);
		}

		private static byte[] FlipXKeyDirection = new byte[]{
				1,2,0,0,0,2,1,1,
		   };

		private static bool[] FlipXValueDirection = new bool[2]{
			false,true
		};

		private static byte[] PrefixKeyDirection = new byte[]{
				0,0,0,2,1,1,1,2,
		   };

		/// <summary>向きを設定.</summary>
		public void SetDirection(int direction)
		{
			// direction must be 0 to 7 because each table has eight entries per direction; for
			// example, direction 5 reads indexes 10 and 11, the back draw order and slot list.
			var currentDirection = direction * 2;
			var drawDirection = mDrawDirection[currentDirection];
			var filpXKey = FlipXKeyDirection[direction];


			// In both key tables a value of 2 keeps the current setting, while 0 and 1 are applied
			// only when they differ from the cached value.
			var prefixKey = PrefixKeyDirection[direction];

			if (drawDirection != null && drawDirection != mSkelAnimator.skeleton.DrawOrder)
			{
				mSkelAnimator.skeleton.DrawOrder = drawDirection;
				mSkelAnimator.skeleton.DrawSlot = mDrawDirection[currentDirection + 1];
			}

			 //- 引数を確認し有効値の場合は現在値を上書き.
			if ( prefixKey != 2 && prefixKey != mPrefix)
			{
				mPrefix = prefixKey;
				mSkelAnimator.GetAnimator().SetBool("Back", prefixKey == 1);
			}

			if (filpXKey != 2 && filpXKey != mFilpX)
			{
				mFilpX = filpXKey;
				// The cached key indexes FlipXValueDirection, so key 1 flips the skeleton and key
				// 0 unflips it.
				mSkelAnimator.skeleton.FlipX = FlipXValueDirection[mFilpX];
			}

		}
	}
}
