/*
 * Shows a one-shot or looping Spine skill effect as a map unit. The constructor gives the unit's
 * GameObject a SkeletonAnimation and puts its renderer on the "unit" sorting layer. The skeleton
 * stays empty until SetAppearance loads its asset asynchronously. Both overloads fill in the
 * skeleton and queue an animation only inside the load callback, so loadSuccess runs after the
 * effect can be seen.
 */
using UnityEngine;
using System;

using Game.GameBundle.Map;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.DataModel.Unit;
using Spine.Unity;

namespace Assets.Scripts.Game.GameBundle.DataModel.Skill
{
    [MapWorldUnitRegister(UnitType.SKILL_EFFECT)]
    [MapWorldUnitSortOrder(true)]
    public class SkillEffect : BaseUnit
    {
        private SkeletonAnimation mAnimation;

        private int mEffectSet;
        private string mEffectAnimName;

        public SkillEffect(int id, int effectSet, string animName)
            : base("SKILL", UnitType.SKILL_EFFECT, id)
        {
            mEffectSet = effectSet;
            mEffectAnimName = animName;

            mAnimation = mObject.AddComponent<SkeletonAnimation>();

            // The renderer must be stored before SortingLayerName is set, because that setter
            // writes straight to mObjectRenderer.
            mObjectRenderer = mObject.GetComponent<Renderer>();
            SortingLayerName = "unit";
        }

        /// <summary>
        /// Uses the effect set and animation name from the constructor, and loops the animation on
        /// track 0.
        /// </summary>
        public void SetAppearance(Action loadSuccess = null)
        {
            Service.SpineResource.Instance.GetEffectAssetAsync(mEffectSet, (dataAsset) =>
            {
                // Runs when the asset arrives, so the data asset, the default skin and
                // Initialize(true) must all be set up before the animation below is queued.
                mAnimation.skeletonDataAsset = dataAsset.SkelDataAsset;
                mAnimation.initialSkinName = "default";
                mAnimation.Initialize(true);

                mAnimation.state.AddAnimation(0, mEffectAnimName, true, 0);

                if(loadSuccess != null)
                {
                    loadSuccess();
                }
            });
        }

        /// <summary>
        /// Loads the given set instead of the stored one and plays the named animation once,
        /// without looping.
        /// </summary>
        public void SetAppearance(int set, string name, Action loadSuccess = null)
        {
            Service.SpineResource.Instance.GetEffectAssetAsync(set, (dataAsset) =>
            {
                mAnimation.skeletonDataAsset = dataAsset.SkelDataAsset;
                mAnimation.initialSkinName = "default";
                mAnimation.Initialize(true);

                mAnimation.state.AddAnimation(0, name, false, 0);

                if (loadSuccess != null)
                {
                    loadSuccess();
                }
            });
        }
    }
}
