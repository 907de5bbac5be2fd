/*
 * The config is one Hashtable, loaded at construction and written back whole by SaveConfig, so
 * SetConfig and RemoveConfig change only memory until then. Bundles opened through LoadAssetBundle
 * are shared per path and counted, and FreeAssetBundle or Reset unloads them. The constructor also
 * sets Instance, which the panels use to build server addresses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Service
{
    /// <summary>
    /// The game's own files: the config store, the patched data (db text and asset bundles) under
    /// the resource folder, and the patcher's paths and addresses. Everything lives under
    /// Application.persistentDataPath.
    /// </summary>
    public class SystemResource
    {
        /// <summary>
        /// The server's address, as the config key "server" holds it when nothing else is set.
        /// </summary>
        public const string DEFAULT_SERVER = "203.0.113.10";

        public static SystemResource Instance { get; set; }

        /// <summary>
        /// Config keys mapped to decoded JSON values; never null after the constructor.
        /// </summary>
        private Hashtable mConfig;
        /// <summary>
        /// Open bundles by path relative to the resource folder, and mBundleCount holds how many
        /// loads of each path are not yet freed.
        /// </summary>
        private Dictionary<string, AssetBundle> mBundles = new Dictionary<string, AssetBundle>();
        private Dictionary<string, int> mBundleCount = new Dictionary<string, int>();

        public SystemResource()
        {
            Instance = this;
            mConfig = null;
            if (File.Exists(GetConfigFilePath()))
            {
                // A missing file, invalid JSON or a root that is not an object each end with the
                // empty table below.
                mConfig = Libraries.JSON.JsonDecode(File.ReadAllText(GetConfigFilePath())) as Hashtable;
            }
            if (mConfig == null)
            {
                mConfig = new Hashtable();
            }
        }

        private string GetConfigFilePath()
        {
            return Application.persistentDataPath + "/config.json";
        }

        public bool HasConfig(string key)
        {
            return mConfig.ContainsKey(key);
        }

        public bool GetConfigBool(string key)
        {
            // A missing key is false; a stored value goes through Convert.ToBoolean, so true,
            // "true" or 1.0 read as true.
            return mConfig[key] != null && Convert.ToBoolean(mConfig[key]);
        }

        public int GetConfigInt(string key)
        {
            // Decoded numbers are doubles, so Convert.ToInt32 rounds: 3.0 gives 3 and 2.5 gives 2
            // (to even), while a missing key gives 0.
            return mConfig[key] == null ? 0 : Convert.ToInt32(mConfig[key]);
        }

        public string GetConfigString(string key)
        {
            // Only "server" has a fallback; any other missing key returns null.
            if (key == "server" && mConfig[key] == null)
            {
                return DEFAULT_SERVER;
            }
            return mConfig[key] == null ? null : Convert.ToString(mConfig[key]);
        }

        public void SetConfig(string key, object value)
        {
            mConfig[key] = value;
        }

        public void RemoveConfig(string key)
        {
            mConfig.Remove(key);
        }

        public void SaveConfig()
        {
            // The whole table is written, replacing the previous file.
            File.WriteAllText(GetConfigFilePath(), Libraries.JSON.JsonEncode(mConfig));
        }

        /// <summary>
        /// The text of the patched db file db/[name].json.
        /// </summary>
        public string GetFileDbData(string name)
        {
            return File.ReadAllText(GetResourcePath() + "/db/" + name + ".json");
        }

        /// <summary>
        /// Opens the bundle at the path under the resource folder; a path already open is shared
        /// and counted, and FreeAssetBundle closes it when the last user frees it.
        /// </summary>
        public AssetBundle LoadAssetBundle(string path)
        {
            AssetBundle bundle;
            // A bundle its user unloaded itself is opened again.
            if (!mBundles.TryGetValue(path, out bundle) || bundle == null)
            {
                bundle = AssetBundle.LoadFromFile(GetResourcePath() + "/" + path);
                mBundles[path] = bundle;
                // The count restarts at 0, and the increment below makes it 1 for the first user;
                // a second load of the same path returns the same bundle with count 2.
                mBundleCount[path] = 0;
            }
            mBundleCount[path]++;
            return bundle;
        }

        public void LoadAssetBundleAsync(string path, Action<AssetBundle> callback)
        {
            BaseGame.BaseGame.Instance.StartCoroutine(LoadAssetBundleRoutine(path, callback));
        }

        private IEnumerator LoadAssetBundleRoutine(string path, Action<AssetBundle> callback)
        {
            // Waiting one frame makes the callback run in a later frame, though the load itself is
            // the synchronous LoadAssetBundle.
            yield return null;
            callback(LoadAssetBundle(path));
        }

        public void FreeAssetBundle(AssetBundle bundle)
        {
            foreach (KeyValuePair<string, AssetBundle> pair in mBundles)
            {
                if (pair.Value == bundle)
                {
                    // With count 2, the first free leaves 1 and the second reaches 0, which
                    // unloads the bundle but keeps objects already loaded from it (Unload(false)).
                    // A bundle not in the table is ignored.
                    if (--mBundleCount[pair.Key] <= 0)
                    {
                        bundle.Unload(false);
                        mBundles.Remove(pair.Key);
                        mBundleCount.Remove(pair.Key);
                    }
                    // Returning right after the removal stops the loop from going on over the
                    // changed dictionary, which would throw.
                    return;
                }
            }
        }

        public bool DataFileExists(string path)
        {
            string full = GetResourcePath() + "/" + path;
            // Either a file or a directory at that relative path counts.
            return File.Exists(full) || Directory.Exists(full);
        }

        public string GetFileNameFromPath(string path)
        {
            int pos = path.LastIndexOf('/');
            // "a/b/icon" gives "icon", and a path without '/' comes back whole.
            return pos == -1 ? path : path.Substring(pos + 1);
        }

        public void Reset()
        {
            foreach (AssetBundle bundle in mBundles.Values)
            {
                // Every bundle is unloaded whatever its count, and the tables are emptied with it.
                bundle.Unload(false);
            }
            mBundles.Clear();
            mBundleCount.Clear();
        }

        public string GetPatcherFilePath()
        {
            return Application.persistentDataPath + "/patcher.json";
        }

        public string GetResourcePath()
        {
            return Application.persistentDataPath + "/res";
        }

        public string GetPatcherURL()
        {
            return "http://" + GetConfigString("server") + "/patch";
        }

        public string GetPatcherPlatformURL()
        {
            return GetPatcherURL();
        }

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public string ReadAllText(string path)
        {
            return File.ReadAllText(path);
        }

        public void WriteAllText(string path, string text)
        {
            File.WriteAllText(path, text);
        }

        public FileStream CreateFileStream(string path)
        {
            // Missing parent folders are created first, and FileMode.Create truncates an existing
            // file.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return new FileStream(path, FileMode.Create, FileAccess.Write);
        }
    }
}
