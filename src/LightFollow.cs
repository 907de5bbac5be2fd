/*
 * Keeps this renderer sorted with its owning player. Setting copies the owner's sorting layer
 * once. LateUpdate then copies the owner's sorting order every frame until an owner is set to
 * null.
 */
using UnityEngine;
using Game.GameBundle.DataModel.Player;
using Spine.Unity;

public class LightFollow : MonoBehaviour {
    Player owner;
    MeshRenderer render;
    BoneFollower follower;

    private bool test;

    public void Setting(Player setOwner, BoneFollower setFollower)
    {
        owner = setOwner;
        follower = setFollower;
        render = gameObject.GetComponent<MeshRenderer>();
        // The layer is copied only here, so later layer changes on the owner are not followed.
        render.sortingLayerName = owner.SortingLayerName;
    }

    void Update()
    {
        if (owner == null) return;
    }

    void LateUpdate()
    {
        if (owner == null) return;

        render.sortingOrder = owner.SortingOrder;
    }
}
