// Engine stand-in: assets. Text assets are the game's files; every other missing asset is a blank placeholder that carries its name.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] mBytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { mBytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(string name, byte[] bytes) { this.name = name; mBytes = bytes; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(mBytes); } }
        public byte[] bytes { get { return mBytes; } }
        public override string ToString() { return text; }

        /// <summary>The file at path (any extension) inside folder, or null.</summary>
        internal static TextAsset FromFolder(string folder, string path)
        {
            string full = Path.Combine(folder, path);
            string file = File.Exists(full) ? full : null;
            string dir = Path.GetDirectoryName(full);
            if (file == null && Directory.Exists(dir))
                foreach (string candidate in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
                { file = candidate; break; }
            return file == null ? null : new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
        }
    }

    public static class Placeholder
    {
        /// <summary>A blank asset of the asked type; a prefab is an empty object tree whose Find and GetComponent fill in.</summary>
        public static Object Create(Type type, string name)
        {
            if (type == null || type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = new GameObject(name, true, false);
                go.mPlaceholder = true;
                go.mAsset = true;
                if (type != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
                return go;
            }
            if (type == typeof(TextAsset)) return null;
            Object o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        public static bool IsPlaceholder(GameObject go) { return go.mPlaceholder; }
    }

    public static class Resources
    {
        static string sRoot;
        static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();

        /// <summary>The game's Resources folder (002_Game/Resources); found from the working folder unless the host sets it.</summary>
        public static string Root
        {
            get
            {
                if (sRoot == null)
                {
                    foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                        for (DirectoryInfo d = new DirectoryInfo(start); d != null && sRoot == null; d = d.Parent)
                            if (Directory.Exists(Path.Combine(d.FullName, "002_Game"))) sRoot = Path.Combine(d.FullName, "002_Game", "Resources");
                    if (sRoot == null) sRoot = Path.Combine(Directory.GetCurrentDirectory(), "Resources");
                }
                return sRoot;
            }
            set { sRoot = value; }
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            string key = path + "|" + type.FullName;
            Object cached;
            if (sCache.TryGetValue(key, out cached) && cached) return cached;
            Object asset = type == typeof(TextAsset) ? TextAsset.FromFolder(Root, path) : null;
            // Any missing asset but a TextAsset gives a blank placeholder in this stub, unlike
            // Unity, where Resources.Load returns null.
            if (asset == null) asset = Placeholder.Create(type, Path.GetFileName(path));
            if (asset != null) sCache[key] = asset;
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            string dir = Path.Combine(Root, path);
            // Any type but TextAsset gives an empty array in this stub, unlike Unity, which
            // returns the folder's assets of that type.
            if (typeof(T) == typeof(TextAsset) && Directory.Exists(dir))
                foreach (string file in Directory.GetFiles(dir))
                    list.Add((T)(Object)new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file)));
            return list.ToArray();
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object asset) { }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset, Object[] all) { this.asset = asset; allAssets = all; }
        public Object asset { get; private set; }
        public Object[] allAssets { get; private set; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; }
        public AssetBundle assetBundle { get; private set; }
    }

    /// <summary>An asset bundle is a folder: a text asset is the file named after it, every other asset a blank placeholder.</summary>
    public class AssetBundle : Object
    {
        readonly string mFolder;

        AssetBundle(string folder) { mFolder = folder; name = Path.GetFileName(folder); }

        /// <summary>
        /// Makes a bundle for any path, even one that does not exist, unlike Unity, which returns
        /// null when the file cannot be loaded.
        /// </summary>
        public static AssetBundle LoadFromFile(string path) { return new AssetBundle(path); }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest(LoadFromFile(path)); }

        public bool Contains(string assetName) { return TextAsset.FromFolder(mFolder, assetName) != null; }

        public string[] GetAllAssetNames()
        {
            return Directory.Exists(mFolder) ? Array.ConvertAll(Directory.GetFiles(mFolder), f => Path.GetFileName(f)) : new string[0];
        }

        public T LoadAsset<T>(string assetName) where T : Object { return (T)LoadAsset(assetName, typeof(T)); }
        public Object LoadAsset(string assetName) { return LoadAsset(assetName, typeof(Object)); }

        public Object LoadAsset(string assetName, Type type)
        {
            if (type == typeof(TextAsset)) return TextAsset.FromFolder(mFolder, assetName);
            return Placeholder.Create(type, Path.GetFileNameWithoutExtension(assetName));
        }

        public AssetBundleRequest LoadAssetAsync<T>(string assetName) where T : Object { return LoadAssetAsync(assetName, typeof(T)); }
        public AssetBundleRequest LoadAssetAsync(string assetName, Type type)
        {
            Object asset = LoadAsset(assetName, type);
            return new AssetBundleRequest(asset, new[] { asset });
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            return Array.ConvertAll(LoadAllAssets(typeof(T)), a => (T)a);
        }

        public Object[] LoadAllAssets(Type type)
        {
            List<Object> list = new List<Object>();
            foreach (string file in GetAllAssetNames())
            {
                Object asset = LoadAsset(type == typeof(TextAsset) ? file : Path.GetFileNameWithoutExtension(file), type);
                if (asset != null) list.Add(asset);
            }
            return list.ToArray();
        }

        /// <summary>The sub-assets (e.g. the sprites of a sheet): one per file of the folder, named after it.</summary>
        public T[] LoadAssetWithSubAssets<T>(string assetName) where T : Object { return LoadAllAssets<T>(); }

        public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object { return LoadAllAssetsAsync(typeof(T)); }
        public AssetBundleRequest LoadAllAssetsAsync(Type type)
        {
            Object[] all = LoadAllAssets(type);
            return new AssetBundleRequest(all.Length > 0 ? all[0] : null, all);
        }

        /// <summary>
        /// Ignores the flag and only marks the bundle destroyed, unlike Unity, where true also
        /// destroys the objects loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { mDestroyed = true; }
    }
}
