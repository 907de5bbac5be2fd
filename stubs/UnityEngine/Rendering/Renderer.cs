// Engine stand-in: renderers keep their materials, sorting and property block; nothing is drawn.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // Never changed in place (setters store copies), so a copy made by Instantiate may share it.
        Material[] mMaterials = new Material[0];
        bool mEnabled = true;
        string mSortingLayerName = "Default";
        int mSortingOrder;
        MaterialPropertyBlock mPropertyBlock;

        public Renderer() { }

        public bool enabled { get { return mEnabled; } set { mEnabled = value; } }

        /// <summary>With no camera drawing, a renderer counts as visible while it is enabled and its object is active.</summary>
        public bool isVisible { get { return mEnabled && gameObject != null && gameObject.activeInHierarchy; } }

        public string sortingLayerName { get { return mSortingLayerName; } set { mSortingLayerName = string.IsNullOrEmpty(value) ? "Default" : value; } }
        public int sortingOrder { get { return mSortingOrder; } set { mSortingOrder = value; } }

        public Material sharedMaterial
        {
            get { return mMaterials.Length > 0 ? mMaterials[0] : null; }
            set
            {
                Material[] next = mMaterials.Length > 0 ? (Material[])mMaterials.Clone() : new Material[1];
                next[0] = value;
                mMaterials = next;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])mMaterials.Clone(); }
            set { mMaterials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        /// <summary>This renderer's own copy of its first material, made on first use like the engine does.</summary>
        public Material material
        {
            get
            {
                if (mMaterials.Length == 0 || ReferenceEquals(mMaterials[0], null)) return null;
                Material own = Own(mMaterials[0]);
                if (!ReferenceEquals(own, mMaterials[0])) sharedMaterial = own;
                return own;
            }
            set { sharedMaterial = value; }
        }

        /// <summary>This renderer's own copies of all its materials.</summary>
        public Material[] materials
        {
            get
            {
                Material[] next = (Material[])mMaterials.Clone();
                bool changed = false;
                for (int i = 0; i < next.Length; i++)
                {
                    if (ReferenceEquals(next[i], null)) continue;
                    Material own = Own(next[i]);
                    if (!ReferenceEquals(own, next[i])) { next[i] = own; changed = true; }
                }
                if (changed) mMaterials = next;
                return (Material[])mMaterials.Clone();
            }
            set { sharedMaterials = value; }
        }

        Material Own(Material m)
        {
            if (ReferenceEquals(m.mInstanceOwner, this) || !m) return m;
            Material copy = new Material(m);
            copy.name = m.name + " (Instance)";
            copy.mInstanceOwner = this;
            return copy;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null || properties.isEmpty) { mPropertyBlock = null; return; }
            MaterialPropertyBlock copy = new MaterialPropertyBlock();
            copy.CopyFrom(properties);
            mPropertyBlock = copy;
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            if (dest == null) throw new ArgumentNullException("dest");
            dest.CopyFrom(mPropertyBlock);
        }

        /// <summary>The world-space box around what this renderer shows (its mesh or sprite, placed by its transform).</summary>
        public Bounds bounds
        {
            get
            {
                Bounds local;
                if (!LocalBounds(out local) || transform == null) return new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero);
                Vector3 c = local.center, e = local.extents;
                Vector3 min = Vector3.zero, max = Vector3.zero;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3(
                        c.x + ((i & 1) == 0 ? -e.x : e.x),
                        c.y + ((i & 2) == 0 ? -e.y : e.y),
                        c.z + ((i & 4) == 0 ? -e.z : e.z));
                    Vector3 w = transform.TransformPoint(corner);
                    if (i == 0) { min = w; max = w; }
                    else { min = Vector3.Min(min, w); max = Vector3.Max(max, w); }
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        internal virtual bool LocalBounds(out Bounds local)
        {
            local = default(Bounds);
            return false;
        }
    }

    public class MeshRenderer : Renderer
    {
        public MeshRenderer() { }

        internal override bool LocalBounds(out Bounds local)
        {
            MeshFilter filter = gameObject != null ? gameObject.GetComponent<MeshFilter>() : null;
            Mesh mesh = filter != null ? filter.sharedMesh : null;
            if (mesh == null) { local = default(Bounds); return false; }
            local = mesh.bounds;
            return true;
        }
    }

    public class SpriteRenderer : Renderer
    {
        Sprite mSprite;
        Color mColor = Color.white;

        public SpriteRenderer() { }

        public Sprite sprite { get { return mSprite; } set { mSprite = value; } }
        public Color color { get { return mColor; } set { mColor = value; } }

        internal override bool LocalBounds(out Bounds local)
        {
            if (mSprite == null) { local = default(Bounds); return false; }
            local = mSprite.bounds;
            return true;
        }
    }
}
