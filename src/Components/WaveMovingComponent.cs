/*
 * Scrolls a material's main texture sideways over time, destroying itself when no material is set.
 */
using UnityEngine;
using BaseGame;

namespace Components
{
    public class WaveMovingComponent : BaseComponent
    {
        public Material renderMat;
        public float speed = 0.3f;
        public float curTime;
        Vector2 offsetMoving = Vector2.zero;

        void Update () {
            if (renderMat == null)
            {
                Destroy(this);
                return;
            }

            curTime += Time.deltaTime;

            // Wrapping at 1000 seconds keeps the offset from growing without bound.
            if (curTime > 1000)
                curTime -= 1000;

            offsetMoving.x = curTime * speed;

            renderMat.SetTextureOffset("_MainTex", -offsetMoving);
        }
    }
}
