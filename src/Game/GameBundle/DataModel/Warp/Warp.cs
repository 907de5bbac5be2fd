/*
 * Builds a warp unit on the map, drawn by a Spine skeleton that loops "idle" and can play
 * "teleporting" once through WarpAnimate before going back to idle. SetName adds a name label
 * whose text comes from the map resource's minimap data, and Destroy tears down that label before
 * the base unit, so SetName must have run before Destroy.
 */
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Map;
using UnityEngine;

namespace Game.GameBundle.DataModel.Warp
{
    [MapWorldUnitRegister(UnitType.WARP)]
    [MapWorldUnitLayer("warp")]
    public class Warp : BaseUnit
    {
        private UI.Statusbar.UnitStatusBar mInfo;
        private Spine.Unity.SkeletonAnimation mSkelAnimation;

        public Warp(int id)
            : base("WARP", UnitType.WARP, id)
        {
            mSkelAnimation = mObject.AddComponent<Spine.Unity.SkeletonAnimation>();
            mSkelAnimation.skeletonDataAsset = Service.SpineResource.Instance.GetWarpAsset();
            mSkelAnimation.DataModel = this;
            mSkelAnimation.Initialize(true);
            mSkelAnimation.state.SetAnimation(0, "idle", true);

            // The renderer goes on the "warp" sorting layer, which matches the MapWorldUnitLayer
            // attribute on this class.
            mObjectRenderer = mObject.GetComponent<UnityEngine.Renderer>();
            mObjectRenderer.sortingLayerName = "warp";
        }

        public void WarpAnimate()
        {
            mSkelAnimation.state.ClearTrack(0);
            mSkelAnimation.state.SetAnimation(0, "teleporting", false);
            // Queues idle on the same track after the one-shot teleport, so the warp returns to
            // rest without another call.
            mSkelAnimation.state.AddAnimation(0, "idle", true, 1f);
        }

        public void SetName(string name)
        {
            mInfo = new UI.Statusbar.UnitStatusBar(this);
            mInfo.Transform.SetParent(mObject.transform, false);
            mInfo.Transform.position = Position;
            // The local offset is set after the world position, so the label ends up at (-3, 30)
            // from the warp's origin.
            mInfo.Transform.localPosition = new UnityEngine.Vector3(-3, 30);

            var minimapName = Service.MapResource.Instance.GetMinimapData(name);
            mInfo.Name = minimapName;

            mInfo.NoStatusBar();
        }

        public override void Destroy()
        {
            mInfo.Destroy();
            base.Destroy();
        }
    }
}
