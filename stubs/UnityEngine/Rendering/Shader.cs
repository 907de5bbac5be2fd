// Engine stand-in: shaders are names only; Shader.Find always finds one, the same object for the same name.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> sByName = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> sPropertyIds = new Dictionary<string, int>();

        /// <summary>A blank shader asset.</summary>
        internal Shader() { }

        Shader(string shaderName) { name = shaderName; }

        /// <summary>The shader of that name (there is no shader code, so every name is found).</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader shader;
            if (!sByName.TryGetValue(name, out shader) || !shader)
            {
                shader = new Shader(name);
                sByName[name] = shader;
            }
            return shader;
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (!sPropertyIds.TryGetValue(name ?? "", out id))
            {
                id = sPropertyIds.Count + 1;
                sPropertyIds[name ?? ""] = id;
            }
            return id;
        }

        public int renderQueue { get { return 2000; } }
        public bool isSupported { get { return true; } }
    }
}
