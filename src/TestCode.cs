/*
 * Mirrors a MeshRenderer's sorting layer and order into public fields at Awake, then writes those
 * fields back every frame, so editing them takes effect immediately.
 */
using UnityEngine;

public class TestCode : MonoBehaviour {

    public int order;
    public string layer = "unit";

    MeshRenderer render;

    void Awake()
    {
        render = GetComponent<MeshRenderer>();

        layer = render.sortingLayerName;
        order = render.sortingOrder;
    }

     // Update is called once per frame
    void Update () {
        render.sortingLayerName = layer;
        render.sortingOrder = order;
	}
}
