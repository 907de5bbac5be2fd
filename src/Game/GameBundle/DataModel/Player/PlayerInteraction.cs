/*
 * Adds a child object one unit above the player's info object that loops the "animation" track of
 * the NPC status Spine asset, drawn on the "frontEffect" sorting layer. SetSkin activates it and
 * rebuilds the skeleton with the given skin. SetInteraction(true) uses "I_Blue", and false only
 * deactivates the object. Destroy removes the object.
 */
using Spine.Unity;
using UnityEngine;

namespace Game.GameBundle.DataModel.Player {
    public class PlayerInteraction {
        private GameObject mObject;
        private SkeletonAnimation mAnimation;

        public PlayerInteraction(Player ply) {
            mObject = new GameObject("PlayerInteraction");
            mObject.transform.SetParent(ply.Info.Object.transform);
            mObject.transform.localPosition = Vector2.up;

            mAnimation = mObject.AddComponent<SkeletonAnimation>();
            mAnimation.skeletonDataAsset = Service.SpineResource.Instance.GetNPCStatusAsset();
            
            var render = mObject.GetComponent<Renderer>();
            render.sortingLayerName = "frontEffect";
        }

        public bool isOn {
            get { return mObject.activeSelf; }
            set { mObject.SetActive(value); }
        }

        public void SetSkin(string skin) {
            isOn = true;
            mAnimation.initialSkinName = skin;
            // Initialize(true) rebuilds the skeleton so the new initialSkinName takes effect, so
            // the looping animation has to be set afterwards.
            mAnimation.Initialize(true);
            mAnimation.state.SetAnimation(0, "animation", true);
        }

        public void SetInteraction(bool value) {
            if (value) {
                SetSkin("I_Blue");
            }
            else {
                isOn = false;
            }
        }

        public GameObject Object {
            get { return mObject; }
        }

        public void Destroy() {
            UnityEngine.Object.Destroy(mObject);
        }
    }
}
