/*
 * Sets an NPC's Spine appearance in two stages. A dummy skeleton is applied at once; the
 * asynchronously loaded asset then replaces its skeleton and controller, sets its skin when the
 * asset names one, and calls loadSuccess.
 */
using Game.GameBundle.DataModelHelper;
using Service;
using System;

namespace Game.GameBundle.DataModel.NPC
{
    using UnityEngine;
    public class NPCSpine : SpineFrontDirectionHelper
    {
        public NPCSpine( NPC npc ) : base( npc, null )
        {
        }

        public void SetAppearance(int id, Action loadSuccess = null)
        {
            Apply(SpineResource.Instance.GetDummyAsset());
            // The interim controller depends only on the id: ids above 24 get the NPC controller,
            // and all others get the dummy one.
            if (id > 24)
            {
                mSkelAnimator.GetAnimator().runtimeAnimatorController = SpineResource.Instance.GetNPCAnimatorController();
            }
            else
            {
                mSkelAnimator.GetAnimator().runtimeAnimatorController = SpineResource.Instance.GetDummyAnimatorController();
            }

            SpineResource.Instance.GetNPCAssetAsync( id, delegate( NPCSkelDataAsset dataAsset )
            {
                Apply( dataAsset.SkelDataAsset );
                mSkelAnimator.GetAnimator().runtimeAnimatorController = dataAsset.AnimatorController;

                if( dataAsset.Skin != string.Empty )
                {
                    SetSkin( dataAsset.Skin );
                }

                if (loadSuccess != null)
                {
                    loadSuccess();
                }
            } );
        }
    }
}
