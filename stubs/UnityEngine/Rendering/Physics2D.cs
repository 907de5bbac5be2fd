// Engine stand-in: bodies keep their settings and do not move on their own; colliders answer point tests from their shapes.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        public Rigidbody2D() { }

        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float angularDrag { get; set; } = 0.05f;
        public RigidbodyConstraints2D constraints { get; set; }

        public bool freezeRotation
        {
            get { return (constraints & RigidbodyConstraints2D.FreezeRotation) != 0; }
            set { constraints = value ? constraints | RigidbodyConstraints2D.FreezeRotation : constraints & ~RigidbodyConstraints2D.FreezeRotation; }
        }
    }

    public sealed class Rigidbody : Component
    {
        public Rigidbody() { }

        public Vector3 velocity { get; set; }
    }

    public class Collider2D : Behaviour
    {
        public Collider2D() { }

        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        /// <summary>True when the world point lies inside the collider's shape, placed by its transform (rotation is not taken into account).</summary>
        public bool OverlapPoint(Vector2 point)
        {
            if (transform == null) return false;
            Vector3 p = transform.position;
            Vector3 s = transform.lossyScale;
            float sx = s.x == 0f ? 0f : 1f / s.x, sy = s.y == 0f ? 0f : 1f / s.y;
            if (sx == 0f || sy == 0f) return false;
            Vector2 local = new Vector2((point.x - p.x) * sx - offset.x, (point.y - p.y) * sy - offset.y);
            return ContainsLocal(local);
        }

        internal virtual bool ContainsLocal(Vector2 local) { return false; }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public BoxCollider2D() { }

        public Vector2 size { get; set; } = Vector2.one;

        internal override bool ContainsLocal(Vector2 local)
        {
            Vector2 half = size * 0.5f;
            return local.x >= -half.x && local.x <= half.x && local.y >= -half.y && local.y <= half.y;
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        // Never changed in place, so a copy made by Instantiate may share it.
        Vector2[] mPoints = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        public PolygonCollider2D() { }

        public Vector2[] points { get { return (Vector2[])mPoints.Clone(); } set { mPoints = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }

        internal override bool ContainsLocal(Vector2 local)
        {
            bool inside = false;
            for (int i = 0, j = mPoints.Length - 1; i < mPoints.Length; j = i++)
            {
                Vector2 a = mPoints[i], b = mPoints[j];
                if ((a.y > local.y) != (b.y > local.y) && local.x < (b.x - a.x) * (local.y - a.y) / (b.y - a.y) + a.x)
                    inside = !inside;
            }
            return inside;
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;

        /// <summary>The enabled colliders of active objects whose layer is in the mask and whose shape holds the point.</summary>
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            List<Collider2D> hits = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.OverlapPoint(point)) hits.Add(c);
            }
            return hits.ToArray();
        }
    }
}
