/*
 * Loads a monster's skeleton data and animator controller by id and swaps them onto the inherited
 * skeleton animator while the running animation carries on. SetAppearance asks SpineResource for
 * the asset and hands it a callback that does the swap. If the resource reports the load as
 * asynchronous, a dummy skeleton and controller are shown until that callback runs. The callback
 * snapshots the animator's parameters and state, applies the new skeleton and controller, restores
 * the snapshot, sets the skin, then notifies listeners and the caller.
 */
using Game.GameBundle.DataModelHelper;
using Service;
using System.Collections;
using System;
using UnityEngine;

namespace Game.CasualBundle.DataModel.LiveStock.Monster
{
    public class MonfarmSpine : SpineFrontDirectionHelper
    {
        /*
         * Raised when the appearance of this object has changed.
         */
        public event Action<MonfarmSpine> AppearanceChanged;

        /*
         * Constructor.
         * 
         * Links data helper with monster data.
         */
        public MonfarmSpine(MonsterFarm monster) : base(monster, null)
        {
            
        }

        /*
         * Sets the appearance of this monster with specific monster id 'id'.
         */
        public void SetAppearance(int id, Action loadSuccess = null)
        {
            // The callback does the real swap; the returned flag only says whether the load is
            // deferred, which decides the dummy placeholder below.
            bool isAsync = SpineResource.Instance.GetMonsterAssetAsync(id, delegate(MonsterSkelDataAsset dataAsset)
            {
                // store previous animator data
                Animator lastAnimator = mSkelAnimator.GetAnimator();
                // These stay null or zero when there is no animator yet, so the restore step
                // further down is skipped entirely.
                Hashtable parameterMap = null;
                int currentStateHash = 0;
                float currentStateTime = 0.0f;
                if (lastAnimator != null)
                {
                    parameterMap = new Hashtable();
                    // Only bool, float and int parameters are captured; trigger parameters fall
                    // through the switch and are not carried over.
                    for (int i = 0; i < lastAnimator.parameters.Length; i++)
                    {
                        AnimatorControllerParameter parameter = lastAnimator.parameters[i];
                        switch (parameter.type)
                        {
                            case AnimatorControllerParameterType.Bool:
                                parameterMap.Add(parameter, lastAnimator.GetBool(parameter.name));
                                break;
                            case AnimatorControllerParameterType.Float:
                                parameterMap.Add(parameter, lastAnimator.GetFloat(parameter.name));
                                break;
                            case AnimatorControllerParameterType.Int:
                                parameterMap.Add(parameter, lastAnimator.GetInteger(parameter.name));
                                break;
                        }
                    }
                    AnimatorStateInfo currentStateInfo = lastAnimator.GetCurrentAnimatorStateInfo(0);
                    AnimatorStateInfo nextStateInfo = lastAnimator.GetNextAnimatorStateInfo(0);

                    // A next-state hash of 0 means layer 0 is not in a transition; during a
                    // transition the destination state is kept, so a blend into a state at
                    // normalized time 0.3 resumes that state at 0.3.
                    if (nextStateInfo.fullPathHash == 0)
                    {
                        currentStateHash = currentStateInfo.fullPathHash;
                        currentStateTime = currentStateInfo.normalizedTime;
                    }
                    else
                    {
                        currentStateHash = nextStateInfo.fullPathHash;
                        currentStateTime = nextStateInfo.normalizedTime;
                    }
                }

                // The animator is fetched again after Apply only when none existed before, since
                // there was then no snapshot to restore.
                Apply(dataAsset.SkelDataAsset);
                if (lastAnimator == null)
                {
                    lastAnimator = mSkelAnimator.GetAnimator();
                }
                lastAnimator.runtimeAnimatorController = dataAsset.AnimatorController;

                if (parameterMap != null)
                {
                    // Values are written back by parameter name onto the newly assigned
                    // controller, keyed by the parameter objects of the old one.
                    foreach (DictionaryEntry param in parameterMap)
                    {
                        AnimatorControllerParameter parameter = (AnimatorControllerParameter)param.Key;
                        switch (parameter.type)
                        {
                            case AnimatorControllerParameterType.Bool:
                                lastAnimator.SetBool(parameter.name, (bool)param.Value);
                                break;
                            case AnimatorControllerParameterType.Float:
                                lastAnimator.SetFloat(parameter.name, (float)param.Value);
                                break;
                            case AnimatorControllerParameterType.Int:
                                lastAnimator.SetInteger(parameter.name, (int)param.Value);
                                break;
                        }
                    }
                    // Play jumps layer 0 straight to the saved state and time, so the new skeleton
                    // continues the animation rather than restarting it.
                    lastAnimator.Play(currentStateHash, 0, currentStateTime);
                }

                // set skin if not empty skin
                if (dataAsset.Skin != string.Empty)
                {
                    SetSkin(dataAsset.Skin);
                }

                // With an asynchronous load this is the second notification, after the one raised
                // for the dummy.
                if (AppearanceChanged != null)
                {
                    AppearanceChanged(this);
                }

                if (loadSuccess != null)
                {
                    loadSuccess();
                }
            });

            // The placeholder skeleton and controller keep the object drawable while the real
            // asset loads.
            if (isAsync)
            {
                Apply(SpineResource.Instance.GetDummyAsset());
                mSkelAnimator.GetAnimator().runtimeAnimatorController = SpineResource.Instance.GetDummyAnimatorController();
                if (AppearanceChanged != null)
                {
                    AppearanceChanged(this);
                }
            }
        }
    }
}
