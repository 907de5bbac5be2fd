// Engine stand-in: meshes keep their vertex data and triangles; MeshFilter hands out per-object copies like the engine does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        // Arrays are never changed in place (every setter stores a copy), so a copy made by Instantiate may share them.
        Vector3[] mVertices = new Vector3[0];
        Vector3[] mNormals = new Vector3[0];
        Vector2[] mUv = new Vector2[0];
        Color[] mColors = new Color[0];
        int[][] mSubMeshes = { new int[0] };
        Bounds mBounds;

        /// <summary>The filter that made this mesh as its own copy (MeshFilter.mesh), if any.</summary>
        internal MeshFilter mInstanceOwner;

        public Mesh() { name = ""; }

        public int vertexCount { get { return mVertices.Length; } }

        /// <summary>
        /// Setting fewer vertices than the triangles refer to gives no error here, unlike Unity,
        /// which logs that the vertex array is too small.
        /// </summary>
        public Vector3[] vertices { get { return (Vector3[])mVertices.Clone(); } set { mVertices = Copy(value); } }
        public Vector3[] normals { get { return (Vector3[])mNormals.Clone(); } set { mNormals = Copy(value); } }
        public Vector2[] uv { get { return (Vector2[])mUv.Clone(); } set { mUv = Copy(value); } }
        public Color[] colors { get { return (Color[])mColors.Clone(); } set { mColors = Copy(value); } }

        /// <summary>All submeshes' triangles, one after the other; setting them makes a single submesh.</summary>
        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] sub in mSubMeshes) all.AddRange(sub);
                return all.ToArray();
            }
            set
            {
                if (!CheckIndices(value)) return;
                mSubMeshes = new[] { Copy(value) };
                RecalculateBounds();
            }
        }

        public int subMeshCount
        {
            get { return mSubMeshes.Length; }
            set
            {
                if (value < 0) throw new ArgumentException("subMeshCount cannot be negative.");
                int[][] subs = new int[value][];
                for (int i = 0; i < value; i++) subs[i] = i < mSubMeshes.Length ? mSubMeshes[i] : new int[0];
                mSubMeshes = subs;
            }
        }

        public void SetTriangles(int[] triangles, int submesh) { SetTriangles(triangles, submesh, true); }

        public void SetTriangles(int[] triangles, int submesh, bool calculateBounds)
        {
            if (submesh < 0 || submesh >= mSubMeshes.Length)
            {
                Debug.LogError("Failed setting triangles of mesh '" + name + "': submesh " + submesh + " is out of range (subMeshCount is " + mSubMeshes.Length + ").");
                return;
            }
            if (!CheckIndices(triangles)) return;
            int[][] subs = (int[][])mSubMeshes.Clone();
            subs[submesh] = Copy(triangles);
            mSubMeshes = subs;
            if (calculateBounds) RecalculateBounds();
        }

        public int[] GetTriangles(int submesh)
        {
            if (submesh < 0 || submesh >= mSubMeshes.Length)
            {
                Debug.LogError("Failed getting triangles of mesh '" + name + "': submesh " + submesh + " is out of range.");
                return new int[0];
            }
            return (int[])mSubMeshes[submesh].Clone();
        }

        public Bounds bounds { get { return mBounds; } set { mBounds = value; } }

        public void Clear() { Clear(true); }

        public void Clear(bool keepVertexLayout)
        {
            mVertices = new Vector3[0];
            mNormals = new Vector3[0];
            mUv = new Vector2[0];
            mColors = new Color[0];
            int[][] subs = new int[mSubMeshes.Length][];
            for (int i = 0; i < subs.Length; i++) subs[i] = new int[0];
            mSubMeshes = subs;
            mBounds = new Bounds(Vector3.zero, Vector3.zero);
        }

        /// <summary>The box around all vertices.</summary>
        public void RecalculateBounds()
        {
            if (mVertices.Length == 0) { mBounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = mVertices[0], max = mVertices[0];
            foreach (Vector3 v in mVertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            mBounds = new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>Each vertex normal is the normalised sum of the normals of the triangles that use it.</summary>
        public void RecalculateNormals()
        {
            Vector3[] normals = new Vector3[mVertices.Length];
            foreach (int[] sub in mSubMeshes)
                for (int i = 0; i + 2 < sub.Length; i += 3)
                {
                    if (sub[i] >= normals.Length || sub[i + 1] >= normals.Length || sub[i + 2] >= normals.Length) continue;
                    Vector3 a = mVertices[sub[i]], b = mVertices[sub[i + 1]], c = mVertices[sub[i + 2]];
                    Vector3 n = Vector3.Cross(b - a, c - a);
                    normals[sub[i]] += n;
                    normals[sub[i + 1]] += n;
                    normals[sub[i + 2]] += n;
                }
            for (int i = 0; i < normals.Length; i++) normals[i] = normals[i].normalized;
            mNormals = normals;
        }

        /// <summary>Like the engine, bad triangles are reported in the log and not taken.</summary>
        bool CheckIndices(int[] indices)
        {
            if (indices == null) throw new ArgumentNullException("triangles");
            string problem = null;
            if (indices.Length % 3 != 0) problem = "the index count " + indices.Length + " is not a multiple of 3";
            else
                foreach (int i in indices)
                    if (i < 0 || i >= mVertices.Length) { problem = "index " + i + " is out of range: the mesh has " + mVertices.Length + " vertices"; break; }
            if (problem == null) return true;
            Debug.LogError("Failed setting triangles of mesh '" + name + "': " + problem + ".");
            return false;
        }

        static T[] Copy<T>(T[] source) { return source == null ? new T[0] : (T[])source.Clone(); }

        /// <summary>A copy with its own arrays, for MeshFilter.mesh.</summary>
        internal Mesh CloneFor(MeshFilter owner)
        {
            Mesh copy = new Mesh();
            copy.mVertices = mVertices;
            copy.mNormals = mNormals;
            copy.mUv = mUv;
            copy.mColors = mColors;
            copy.mSubMeshes = mSubMeshes;
            copy.mBounds = mBounds;
            copy.name = name + " Instance";
            copy.mInstanceOwner = owner;
            return copy;
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh mMesh;

        public MeshFilter() { }

        /// <summary>The mesh as it is, shared with whoever else uses it.</summary>
        public Mesh sharedMesh { get { return mMesh; } set { mMesh = value; } }

        /// <summary>This filter's own mesh: made on first use (an empty one, or a copy of the shared mesh), then the same object.</summary>
        public Mesh mesh
        {
            get
            {
                if (ReferenceEquals(mMesh, null) || !mMesh)
                {
                    mMesh = new Mesh();
                    mMesh.mInstanceOwner = this;
                }
                else if (!ReferenceEquals(mMesh.mInstanceOwner, this))
                {
                    mMesh = mMesh.CloneFor(this);
                }
                return mMesh;
            }
            set
            {
                mMesh = value;
                if (!ReferenceEquals(value, null) && ReferenceEquals(value.mInstanceOwner, null)) value.mInstanceOwner = this;
            }
        }
    }
}
