/*
 * Moves the attached camera toward a target each frame, aiming 45 units above it, keeping it
 * inside map bounds and optionally adding a short random shake. SetMap fixes the bounds from the
 * map size and the current view of Camera.main, Setting chooses the target, and ShakeCamera starts
 * a shake. With no target, Update does nothing, the shake included.
 */
using UnityEngine;

namespace Libraries
{
    public class CameraFollower : MonoBehaviour
    {
        private Transform Target;
        private float MaxSpeed;
        private float MaxFar;
        private float CurSpeed;
        private float scale;
        private int mWidth;
        private int mHeight;
        private int mOffsetX;
        private int mOffsetY;
        private Vector3 lastPos = Vector2.zero;

        private float mShakeAmount;
        private float mShakeTimer;


        public void SetMap(int width, int height, int offsetX, int offsetY)
        {
            mWidth = width;
            mHeight = height;
            mOffsetX = offsetX;
            mOffsetY = offsetY;

            // The world distance from the camera centre to the screen origin is half the visible
            // width and height, and the bounds shrink by it so the view edge stays on the map.
            // With offsetX 0, width 2000 and difX 480, x stays between 480 and 1520. Y runs down
            // from offsetY, so minY is the top limit and maxY the bottom one.
            Vector2 cornerTopLeft = Camera.main.ScreenToWorldPoint(Vector2.zero);
            difX = Mathf.Abs(Camera.main.transform.position.x - cornerTopLeft.x);
            difY = Mathf.Abs(Camera.main.transform.position.y - cornerTopLeft.y);
            minX = -mOffsetX + difX;
            maxX = (-mOffsetX + mWidth) - difX;
            minY = mOffsetY - difY;
            maxY = (mOffsetY - mHeight) + difY;
        }



        public void Setting(GameObject SetTarget, float SetMaxSpeed, float SetMaxFar, float SetScale)
        {
            // A null target stops the camera from following.
            if ((SetTarget == null))
            {
                Target = null;
                return;
            }
            Target = SetTarget.transform;
            // MaxSpeed is always 2.8, and the far distance is scaled by SetScale.
            MaxSpeed = 2.8f;
            MaxFar = SetMaxFar * SetScale;
            scale = SetScale;
        }

        float difX;
        float difY;
        float minX;
        float minY;
        float maxX;
        float maxY;
        private Vector3 shakePos;
        private void Update()
        {
            if (Target == null)
                return;

            // Last frame's shake offset is removed first, so following and clamping use the
            // unshaken position.
            transform.position -= shakePos;
            Vector3 targetPos = Target.position + new Vector3(0, 45, 0);

            if (transform.position != targetPos)
            {
                CurSpeed = MaxSpeed * Vector3.Distance(transform.position, targetPos);

                //prevent shake on big speed
                if (CurSpeed > 5)
                {
                    // The camera moves only when 2.8 times the distance exceeds 5, about 1.8
                    // units. The step per second is that value scaled by distance*scale/MaxFar,
                    // which Lerp clamps to 0..1: distance 100, scale 1 and MaxFar 200 give 280*0.5
                    // = 140 units per second.
                    CurSpeed = Time.deltaTime * Mathf.Lerp(0, CurSpeed, (Vector2.Distance(transform.position, targetPos) * scale) / MaxFar);

                    //remove position out of screen
                    Vector3 nextPos = Vector3.MoveTowards(transform.position, targetPos, CurSpeed);
                    if (nextPos.x <= minX)
                    {
                        nextPos.x = minX;
                    }
                    else if (nextPos.x >= maxX)
                    {
                        nextPos.x = maxX;
                    }

                    if (nextPos.y >= minY)
                    {
                        nextPos.y = minY;
                    }
                    else if (nextPos.y <= maxY)
                    {
                        nextPos.y = maxY;
                    }

                    // Depth is forced to 0 after clamping.
                    nextPos.z = 0;
                    transform.position = nextPos;
                }

            }

            // While the timer lasts, a new random offset within radius mShakeAmount is added each
            // frame; when the timer runs out, the offset is removed and cleared.
            if (mShakeTimer >= 0)
            {
                shakePos = Random.insideUnitCircle * mShakeAmount;
                transform.position = new Vector3(transform.position.x + shakePos.x, transform.position.y + shakePos.y, transform.position.z);
                mShakeTimer -= Time.deltaTime;
                if (mShakeTimer <= 0)
                {
                    //reset position
                    transform.position -= shakePos;
                    shakePos = Vector3.zero;
                }
            }

        }

        public void ShakeCamera(float shakePwr, float shakeDur)
        {
            mShakeAmount = shakePwr;
            mShakeTimer = shakeDur;
        }
    }

}
