/*
 * Builds and drives the Spine rendering of a player on top of SpineDirectionHelper. The
 * constructor creates a body material and texture plus a second emotion material, installs the
 * player animator controller and hands both materials to the skeleton animator. Part images are
 * placed on a texture row and channel chosen from the slot name. The skeleton can be copied into a
 * UI object of RawImages that share the same texture, optionally passing that texture on and
 * releasing the material. Facial emotions are played by a RunPlayerEmotionComponent on the
 * skeleton's GameObject, fed a sprite-sheet texture through the emotion material.
 */
using BaseGame;
using Game.GameBundle.DataModelHelper;
using Service;
using Spine;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game.GameBundle.DataModel.Player
{
	/// <summary>
	/// プレイヤースパイン情報.
	/// </summary>
	public class PlayerSpine : SpineDirectionHelper
	{
		/// <summary>感情アニメーション用マテリアル.</summary>
		private Material mEmotion;

		/// <summary>コンストラクタ.</summary>
		public PlayerSpine(Player player) : base(player, SpineResource.Instance.GetPlayerAsset())
		{
			// リソース取得.
			mMaterial = MaterialResource.Instance.CreatePlayerMaterial(out mEmotion);
			mTexture = SpineResource.Instance.CreatePlayerTexture();
			// The texture is bound as _MainTex on the body material, and FreeTexture unbinds it
			// again before destroying that material.
			mMaterial.SetTexture("_MainTex", mTexture);
			// アニメーター更新.
			this.mSkelAnimator.enabled = false;
			// The controller is swapped while the animator component is disabled, and the
			// component is re-enabled right after.
			this.mSkelAnimator.GetAnimator().runtimeAnimatorController = SpineResource.Instance.GetPlayerAnimatorController();
			this.mSkelAnimator.enabled = true;
			// アップデートデータ作成.
			CreateUpdateData();
			// マテリアル更新.
			this.mSkelAnimator.OriginalMaterialX = MaterialResource.Instance.GetPlayerOrginalMaterial();
			// Index 0 holds the body material and index 1 the emotion material; runEmotion later
			// changes only the texture of the second one.
			this.mSkelAnimator.CustomMaterialX = new Material[2] { this.mMaterial, this.mEmotion };
			//プレイヤー表情を使用不可にする.
			{
				Spine.Slot emoFace = this.Animation.skeleton.FindSlot("emo_1/f_emo_1");
				emoFace.attachment = null;
			}
		}

		/// <summary>パーツ画像を設定.</summary>
		public override void SetAttachmentImage(string slotName, string attachmentName, Texture2D image, Color color, Texture2D mask, Action<string> callback = null)
		{
			// テクスチャ位置を決定.
			float y = 0;
			float channel = 2;

			// The order of tests matters: eyebrow also contains eye, so it must be caught here.
			// For example eyebrow_l gives y 0.25 with channel 2, eye_l gives y 0.5 with channel 1,
			// and mouth gives y 0.75 with channel 2.
			if (slotName.Contains("hair") || slotName.Contains("beard") || slotName.Contains("eyebrow"))
			{
				y = 0.25f;
			}
			else if (slotName.Contains("eye"))
			{
				y = 0.5f;
				channel = 1;
			}
			else
			{
				y = 0.75f;
			}

			SetAttachmentImage(slotName, attachmentName, image, color, mask, y, channel, callback);
		}

		public Material GetPlayerSpineMaterial
		{
			get { return mMaterial; }
		}

		public Material GetPlayerEmoMaterial
		{
			get { return mEmotion; }
		}

		#region ToImage.
		/// <summary>スキンのイメージオブジェクトを作成して返却.</summary>
		private GameObject CreateObject(bool ShowWeapon)
		{
			// Each call instantiates a new copy of the prefab, and every child is expected to
			// carry a RawImage and be named after a skeleton slot.
			var clone = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<GameObject>("bundles/game_bundle/prefabs/helper/AvatarImage"));

			foreach (Transform child in clone.transform)
			{
				var those = child.GetComponent<RawImage>();
				those.texture = this.mTexture;
				those.raycastTarget = false;
				// A child is shown only while the slot of the same name has an attachment, so the
				// face slot cleared in the constructor stays hidden.
				child.gameObject.SetActive(mSkelAnimator.skeleton.FindSlot(child.name).Attachment != null);

				if (ShowWeapon == false && child.name == "f_holdr_weapon")
				{
					// The weapon is hidden by zero alpha rather than deactivation, so its
					// GameObject still follows the slot's attachment state.
					those.color = new Color(1.0f, 1.0f, 1.0f, 0f);

				}
			}

			return clone;
		}

		/// <summary>テクスチャを開放.</summary>
		private void FreeTexture()
		{
			this.mMaterial.SetTexture("_MainTex", null);
			UnityEngine.Object.DestroyImmediate(mMaterial);
			this.mMaterial = null;
			// After this, the instance holds neither material nor texture; the texture is only
			// dropped here, not destroyed.
			this.mTexture = null;
		}

		/// <summary>イメージ化.</summary>
		public PlayerImage ToImage(bool ShowWeapon = true, bool giveTexture = false)
		{
			var image = new PlayerImage(CreateObject(ShowWeapon), mTexture, giveTexture);

			// FreeTexture runs only after the PlayerImage has received mTexture, so the image gets
			// the live texture, and any later ToImage on this instance passes null.
			if (giveTexture == true)
			{
				FreeTexture();
			}

			return image;
		}

		/// <summary>イメージ化.</summary>
		public void ToImageAsync(Action<PlayerImage> callback, bool giveTexture = false)
		{
			BaseGame.BaseGame.Instance.StartCoroutine(ToImageAsyncSub(callback, giveTexture));
		}
		private IEnumerator ToImageAsyncSub(Action<PlayerImage> callback, bool giveTexture)
		{
			// Waits one frame before building the image; unlike ToImage, the weapon is always
			// shown here.
			yield return null;

			var image = new PlayerImage(CreateObject(true), mTexture, giveTexture);

			if (giveTexture == true)
			{
				FreeTexture();
			}

			callback(image);

		}


		#endregion

		public void runEmotion(int id)
		{
			// Loads the emotion data asynchronously by id and plays it at a fixed 15 frames per
			// second once it arrives.
			EmotionResource.Instance.GetEmotionAssetAsync(id, delegate (EmotionData emoData)
			{
				var textImage = emoData.Image;
				var totalImage = emoData.EmoNum;
				var frame = emoData.EmoAnim;

				//プレイヤーの表情は１５FPSで固定.
				runEmotion(textImage, totalImage, frame, 15);
			});
		}
		public void runEmotion(Texture2D image, int totalImage, int[] frame, int frameRate)
		{
            mEmotion.SetTexture("_MainTex", image);

            // Any emotion component already on the skeleton GameObject is cancelled before a new
            // one is added and given the emotion material, the owning player, the image count, the
            // frame sequence and the rate.
            var playerEmo = this.mSkelAnimator.gameObject.GetComponent<RunPlayerEmotionComponent>();
			if(playerEmo != null)
            {
				//残っているコルーチンを破棄.
				playerEmo.Cancel();
			}
            var comp = this.mSkelAnimator.gameObject.AddComponent<RunPlayerEmotionComponent>();
			comp.Setting(mEmotion, this.mUnit as Player,totalImage,frame, frameRate);
		}

		public void cancelEmotion()
        {
			var playerEmo = this.mSkelAnimator.gameObject.GetComponent<RunPlayerEmotionComponent>();
			if(playerEmo == null)
            {
				return;
            }
			else
            {
				playerEmo.Cancel();
            }
		}
	}
}
