// Engine stand-in: a material keeps its shader and, per property name, its textures, offsets, scales, colours and numbers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        /// <summary>The property values; a copy made by Instantiate shares them until either side touches them.</summary>
        sealed class Properties
        {
            public Material Owner;
            public readonly Dictionary<string, Texture> Textures = new Dictionary<string, Texture>();
            public readonly Dictionary<string, Vector2> Offsets = new Dictionary<string, Vector2>();
            public readonly Dictionary<string, Vector2> Scales = new Dictionary<string, Vector2>();
            public readonly Dictionary<string, Color> Colors = new Dictionary<string, Color>();
            public readonly Dictionary<string, float> Floats = new Dictionary<string, float>();

            public Properties CopyFor(Material owner)
            {
                Properties p = new Properties { Owner = owner };
                foreach (var kv in Textures) p.Textures[kv.Key] = kv.Value;
                foreach (var kv in Offsets) p.Offsets[kv.Key] = kv.Value;
                foreach (var kv in Scales) p.Scales[kv.Key] = kv.Value;
                foreach (var kv in Colors) p.Colors[kv.Key] = kv.Value;
                foreach (var kv in Floats) p.Floats[kv.Key] = kv.Value;
                return p;
            }
        }

        const string MainTex = "_MainTex";
        const string MainColor = "_Color";

        Properties mProperties;
        Shader mShader;
        int mRenderQueue = -1;

        /// <summary>The renderer that made this material as its own copy (Renderer.material), if any.</summary>
        internal Renderer mInstanceOwner;

        /// <summary>A blank material asset; its shader is the standard one.</summary>
        internal Material() { mShader = Shader.Find("Standard"); }

        public Material(Shader shader)
        {
            mShader = shader;
            name = "";
        }

        /// <summary>A copy of the source's shader and property values.</summary>
        public Material(Material source)
        {
            if (ReferenceEquals(source, null)) throw new ArgumentNullException("source");
            mShader = source.mShader;
            mRenderQueue = source.mRenderQueue;
            mProperties = source.P.CopyFor(this);
            name = source.name;
        }

        Properties P
        {
            get
            {
                if (mProperties == null) mProperties = new Properties { Owner = this };
                else if (!ReferenceEquals(mProperties.Owner, this)) mProperties = mProperties.CopyFor(this);
                return mProperties;
            }
        }

        public Shader shader { get { return mShader; } set { mShader = value; } }

        public int renderQueue
        {
            get { return mRenderQueue >= 0 ? mRenderQueue : (mShader != null ? mShader.renderQueue : 2000); }
            set { mRenderQueue = value; }
        }

        public Color color { get { return GetColor(MainColor); } set { SetColor(MainColor, value); } }
        public Texture mainTexture { get { return GetTexture(MainTex); } set { SetTexture(MainTex, value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset(MainTex); } set { SetTextureOffset(MainTex, value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale(MainTex); } set { SetTextureScale(MainTex, value); } }

        /// <summary>True once the property has been given a value.</summary>
        public bool HasProperty(string propertyName)
        {
            // Unlike Unity, which answers from the properties the shader declares, this stub
            // answers only from values set on this material, so a property the shader has still
            // gives false until a Set call stores it.
            Properties p = P;
            return p.Textures.ContainsKey(propertyName) || p.Colors.ContainsKey(propertyName) || p.Floats.ContainsKey(propertyName)
                || p.Offsets.ContainsKey(propertyName) || p.Scales.ContainsKey(propertyName);
        }

        public void SetTexture(string propertyName, Texture texture) { P.Textures[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { Texture t; return P.Textures.TryGetValue(propertyName, out t) ? t : null; }

        public void SetTextureOffset(string propertyName, Vector2 offset) { P.Offsets[propertyName] = offset; }
        public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return P.Offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }

        public void SetTextureScale(string propertyName, Vector2 scale) { P.Scales[propertyName] = scale; }
        public Vector2 GetTextureScale(string propertyName) { Vector2 v; return P.Scales.TryGetValue(propertyName, out v) ? v : Vector2.one; }

        public void SetColor(string propertyName, Color color) { P.Colors[propertyName] = color; }
        public Color GetColor(string propertyName) { Color c; return P.Colors.TryGetValue(propertyName, out c) ? c : Color.white; }

        public void SetFloat(string propertyName, float value) { P.Floats[propertyName] = value; }
        public float GetFloat(string propertyName) { float f; return P.Floats.TryGetValue(propertyName, out f) ? f : 0f; }
    }

    /// <summary>Per-renderer property overrides: values by property name.</summary>
    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, float> Floats = new Dictionary<string, float>();
        internal readonly Dictionary<string, Color> Colors = new Dictionary<string, Color>();
        internal readonly Dictionary<string, Texture> Textures = new Dictionary<string, Texture>();

        public bool isEmpty { get { return Floats.Count + Colors.Count + Textures.Count == 0; } }

        public void Clear()
        {
            Floats.Clear();
            Colors.Clear();
            Textures.Clear();
        }

        public void SetFloat(string name, float value) { Floats[name] = value; }
        public float GetFloat(string name) { float f; return Floats.TryGetValue(name, out f) ? f : 0f; }
        public void SetColor(string name, Color value) { Colors[name] = value; }
        public Color GetColor(string name) { Color c; return Colors.TryGetValue(name, out c) ? c : new Color(0f, 0f, 0f, 0f); }
        public void SetTexture(string name, Texture value) { Textures[name] = value; }
        public Texture GetTexture(string name) { Texture t; return Textures.TryGetValue(name, out t) ? t : null; }

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            Clear();
            if (other == null) return;
            foreach (var kv in other.Floats) Floats[kv.Key] = kv.Value;
            foreach (var kv in other.Colors) Colors[kv.Key] = kv.Value;
            foreach (var kv in other.Textures) Textures[kv.Key] = kv.Value;
        }
    }
}
