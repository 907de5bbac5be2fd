/*
 * Loads a stall's Spine skeleton, animator controller, skin and optional signboard sprite by id
 * through SpineResource, applying them in a completion callback.
 */
using Game.GameBundle.DataModelHelper;
using Service;
using System;
using UnityEngine;

namespace Game.OtherBundle.DataModel.Stall
{
    public class StallSpine : SpineFrontDirectionHelper
    {
        UnityEngine.Sprite mSignBoard;

        public StallSpine(Stall stall) : base(stall, null)
        {
        }

        public void SetAppearance(int id, Action loadSuccess = null)
        {
            bool result = SpineResource.Instance.GetStallAssetAsync(id, (StallSkelDataAsset dataAsset) =>
            {
                Apply(dataAsset.SkelDataAsset);
                mSkelAnimator.GetAnimator().runtimeAnimatorController = dataAsset.AnimatorController;

                if (dataAsset.SignBoardTexture != null)
                {
                    // The sprite covers the whole texture, with its pivot at the centre.
                    mSignBoard = Sprite.Create(dataAsset.SignBoardTexture, new Rect(0, 0, dataAsset.SignBoardTexture.width, dataAsset.SignBoardTexture.height), new Vector2(0.5f, 0.5f));
                }

                if (dataAsset.Skin != string.Empty)
                {
                    SetSkin(dataAsset.Skin);
                }

                if (loadSuccess != null)
                {
                    loadSuccess();
                }
            });

            // When the request returns true, a dummy skeleton and animator controller are applied
            // right away.
            if (result)
            {
                Apply(SpineResource.Instance.GetDummyAsset());
                mSkelAnimator.GetAnimator().runtimeAnimatorController = SpineResource.Instance.GetDummyAnimatorController();
            }
        }

        /// <summary>
        /// Stays null until a loaded asset supplies a signboard texture; an asset without one
        /// leaves the earlier sprite in place.
        /// </summary>
        public UnityEngine.Sprite SignBoard { get { return mSignBoard; } }
    }
}
