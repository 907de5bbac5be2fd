/*
 * Swaps a monster's Spine skeleton for the one loaded by mob id while keeping the animation it was
 * playing. The load callback snapshots the current Animator's parameters and state, applies the
 * new skeleton data, installs the asset's controller, replays the snapshot and picks a skin. It
 * then raises AppearanceChanged and the caller's callback. When the asset lookup returns true, a
 * dummy skeleton and controller are applied right away.
 */
using Game.GameBundle.DataModelHelper;
using Service;
using System;
using System.Collections;
using Spine;

namespace Game.GameBundle.DataModel.Monster
{
    using UnityEngine;
    public class MonsterSpine : SpineFrontDirectionHelper
    {
        public MonsterSpine( Monster monster ) : base( monster, null )
        {
        }

        public void SetAppearance( int id, string skin, Action loadSuccess = null )
        {
            bool isGetAssetFromResource = SpineResource.Instance.GetMonsterAssetAsync(id, delegate (MonsterSkelDataAsset dataAsset)
            {
                // Save animation status
                Animator a = mSkelAnimator.GetAnimator();
                // Only Bool, Float and Int parameters are captured; trigger parameters are neither
                // saved nor replayed.
                Hashtable parameters = null;
                int hash = 0;
                float time = 0;
                if (a != null) 
                {
                    parameters = new Hashtable();
                    for( int i = 0; i < a.parameters.Length ; i++ )
                    {
                        AnimatorControllerParameter parameter = a.parameters[ i ];
                        switch( parameter.type )
                        {
                            case AnimatorControllerParameterType.Bool:
                                parameters.Add( parameter, a.GetBool( parameter.name) );
                                break;

                            case AnimatorControllerParameterType.Float:
                                parameters.Add( parameter, a.GetFloat( parameter.name) );
                                break;

                            case AnimatorControllerParameterType.Int:
                                parameters.Add( parameter, a.GetInteger( parameter.name) );
                                break;
                        }
                    }

                    AnimatorStateInfo info = a.GetCurrentAnimatorStateInfo(0);
                    AnimatorStateInfo nextInfo = a.GetNextAnimatorStateInfo(0);

                    // A zero hash for the next state means no transition is under way. During a
                    // transition, the target state and its progress are kept, so the replay lands
                    // where the blend was heading.
                    if( nextInfo.fullPathHash == 0  )
                    {
                        hash = info.fullPathHash;
                        time = info.normalizedTime;
                    }
                    else
                    {
                        hash = nextInfo.fullPathHash;
                        time = nextInfo.normalizedTime;
                    }
                }

                Apply(dataAsset.SkelDataAsset);

                // An Animator may exist after Apply even when there was none before. In that case
                // there is no snapshot, so only the controller and skin are set.
                if( a == null )
                {
                    a = mSkelAnimator.GetAnimator();
                }

                if( a != null )
                {
                    // Restore animation status
                    a.runtimeAnimatorController = dataAsset.AnimatorController;
                    // The parameters are restored before Play, so the saved state resumes with its
                    // old conditions at the same normalized time on layer 0.
                    if( parameters != null )
                    {
                        foreach( DictionaryEntry entry in parameters )
                        {
                            AnimatorControllerParameter parameter = ( AnimatorControllerParameter )entry.Key;
                             switch( parameter.type )
                            {
                                case AnimatorControllerParameterType.Bool:
                                     a.SetBool( parameter.name, ( bool )entry.Value );
                                     break;
     
                                case AnimatorControllerParameterType.Float:
                                     a.SetFloat( parameter.name, ( float )entry.Value );
                                     break;
     
                                case AnimatorControllerParameterType.Int:
                                     a.SetInteger( parameter.name, ( int )entry.Value );
                                     break;
                            }  
                        }

                        a.Play( hash, 0, time );
                    }

                    // The skin argument "default" selects the asset's own skin; any other name is
                    // used as given.
                    if (skin == "default")
                    {
                        SetSkin(dataAsset.Skin);
                    } 
                    else
                    {
                        SetSkin(skin);
                    }
                }

                if (AppearanceChanged != null)
                {
                    AppearanceChanged(this);
                }

                if (loadSuccess != null)
                {
                    loadSuccess();
                }

            } );

            // Listeners receive AppearanceChanged for the placeholder as well as for the loaded
            // asset.
            if( isGetAssetFromResource == true )
            {
                Apply( SpineResource.Instance.GetDummyAsset() );
                mSkelAnimator.GetAnimator().runtimeAnimatorController = SpineResource.Instance.GetDummyAnimatorController();
                if (AppearanceChanged != null)
                {
                    AppearanceChanged(this);
                }
            }
        }

        /// <summary>
        /// Raised with this helper each time a skeleton has been applied, whether it is a
        /// placeholder or the loaded asset.
        /// </summary>
        public event Action<MonsterSpine> AppearanceChanged;
    }
}
