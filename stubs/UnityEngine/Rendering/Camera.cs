// Engine stand-in: cameras draw nothing; their point conversions follow an orthographic projection placed by their transform.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        bool mOrthographic = true;
        float mOrthographicSize = 5f;
        float mAspect = -1f;
        float mDepth;
        int mCullingMask = -1;
        Color mBackgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        RenderTexture mTargetTexture;
        float mNearClipPlane = 0.3f;
        float mFarClipPlane = 1000f;

        /// <summary>Every camera made so far (destroyed ones are dropped as they are met), so Camera.main need not search the scene.</summary>
        static readonly List<Camera> sCameras = new List<Camera>();

        public Camera() { lock (sCameras) sCameras.Add(this); }

        /// <summary>The first enabled camera on an active object tagged "MainCamera"; failing that, the first camera FindObjectsOfType finds.</summary>
        public static Camera main
        {
            get
            {
                lock (sCameras)
                {
                    sCameras.RemoveAll(c => !c);
                    foreach (Camera c in sCameras)
                        if (c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
                }
                Camera[] all = FindObjectsOfType<Camera>();
                return all.Length > 0 ? all[0] : null;
            }
        }

        public bool orthographic { get { return mOrthographic; } set { mOrthographic = value; } }
        public float orthographicSize { get { return mOrthographicSize; } set { mOrthographicSize = value; } }
        public float nearClipPlane { get { return mNearClipPlane; } set { mNearClipPlane = value; } }
        public float farClipPlane { get { return mFarClipPlane; } set { mFarClipPlane = value; } }
        public float depth { get { return mDepth; } set { mDepth = value; } }
        public int cullingMask { get { return mCullingMask; } set { mCullingMask = value; } }
        public Color backgroundColor { get { return mBackgroundColor; } set { mBackgroundColor = value; } }
        public RenderTexture targetTexture { get { return mTargetTexture; } set { mTargetTexture = value; } }

        /// <summary>Width over height: of the target texture or the screen, unless set.</summary>
        public float aspect
        {
            get
            {
                if (mAspect > 0f) return mAspect;
                float h = pixelHeight;
                return h > 0f ? pixelWidth / h : 1f;
            }
            set { mAspect = value; }
        }

        public void ResetAspect() { mAspect = -1f; }

        public int pixelWidth { get { return mTargetTexture != null ? mTargetTexture.width : Screen.width; } }
        public int pixelHeight { get { return mTargetTexture != null ? mTargetTexture.height : Screen.height; } }

        /// <summary>Drawing is not done; the call is accepted and does nothing.</summary>
        public void Render() { }

        Vector3 Position { get { return transform != null ? transform.position : Vector3.zero; } }
        Quaternion Rotation { get { return transform != null ? transform.rotation : Quaternion.identity; } }

        float HalfHeight { get { return mOrthographicSize; } }
        float HalfWidth { get { return mOrthographicSize * aspect; } }

        /// <summary>Viewport (0..1 across the view, z = distance in front of the camera) to world.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 local = new Vector3((position.x * 2f - 1f) * HalfWidth, (position.y * 2f - 1f) * HalfHeight, position.z);
            return Position + Rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(Rotation) * (position - Position);
            float hw = HalfWidth, hh = HalfHeight;
            return new Vector3(
                hw != 0f ? (local.x / hw + 1f) * 0.5f : 0.5f,
                hh != 0f ? (local.y / hh + 1f) * 0.5f : 0.5f,
                local.z);
        }

        /// <summary>Screen pixels (from the bottom-left, z = distance in front of the camera) to world.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            float w = pixelWidth, h = pixelHeight;
            return new Vector3(w > 0f ? position.x / w : 0f, h > 0f ? position.y / h : 0f, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
        }

        /// <summary>The ray from the near plane under the screen point, along the camera's forward direction.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, mNearClipPlane));
            return new Ray(origin, Rotation * Vector3.forward);
        }
    }
}
