/*
 * Drives a camera-following target: a lazily created singleton builds a "Mover" object with a
 * pointer component, places it at a start position, and shifts it each frame while the mouse sits
 * in one of four screen-edge rectangles. UseCasualCamera must run before MoveCameraByFrame, which
 * dereferences the mover.
 */
using Game.GameBundle.Map;
using Libraries;
using UnityEngine;

namespace Game.CasualBundle.Helper
{
    public class CasualCamera
    {
        private CameraFollower mCamera;
        private static CasualCamera instance;
        private GameObject mCameraMover;
        
        public CasualCamera() { }

        /// <summary>
        /// Created on first access; Destroy clears it so the next access builds a fresh instance.
        /// </summary>
        public static CasualCamera Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CasualCamera();
                }
                return instance;
            }
        }

        public GameObject UseCasualCamera(Vector3 initPosition)
        {
            if (mCameraMover == null)
            {
                mCameraMover = new GameObject("Mover");
                mCameraMover.AddComponent<Components.CasualPointerComponent>();
            }
            if (mCamera == null)
            {
                // The main camera's CameraFollower is looked up once and cached until
                // DestroyCasualCamera clears it.
                mCamera = Camera.main.gameObject.GetComponent<CameraFollower>();
            }
            mCameraMover.transform.position = initPosition;
            return mCameraMover;
        }

        public void DestroyCasualCamera()
        {
            // The mover is destroyed only while a CameraFollower is cached.
            if (mCamera != null)
            {
                if (mCameraMover != null) Object.Destroy(mCameraMover);
                mCamera = null;
            }
        }

        public void Destroy()
        {
            DestroyCasualCamera();
            instance = null;
        }

        public void MoveCameraByFrame()
        {
            // Every branch below starts from this one captured position, so in a corner where two
            // rectangles overlap, only the last matching move takes effect.
            Vector2 position = mCameraMover.transform.position;
            Vector2 mousePosition = Input.mousePosition;
            if (MapSettings.FRAME_RECT[0].Contains(mousePosition))
            {
                // Vertical speed is 10 × 32 = 320 units per second and horizontal speed is 10 × 64
                // = 640; at a deltaTime of 0.02 that is 6.4 up or 12.8 right. Assigning a Vector2
                // sets z to 0.
                mCameraMover.transform.position = new Vector2(position.x, position.y + 10 * Time.deltaTime * 32);
            }
            if (MapSettings.FRAME_RECT[1].Contains(mousePosition))
            {
                mCameraMover.transform.position = new Vector2(position.x + 10 * Time.deltaTime * 64, position.y);
            }
            if (MapSettings.FRAME_RECT[2].Contains(mousePosition))
            {
                mCameraMover.transform.position = new Vector2(position.x, position.y - 10 * Time.deltaTime * 32);
            }
            if (MapSettings.FRAME_RECT[3].Contains(mousePosition))
            {
                mCameraMover.transform.position = new Vector2(position.x - 10 * Time.deltaTime * 64, position.y);
            }
        }
    }
}
