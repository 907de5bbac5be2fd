/*
 * Provides furniture layout data, Spine skeleton assets and flat textures by item id, decoded from
 * "furniture_db" and cached in three dictionaries. GetFurnitureData builds layout data
 * synchronously from the matching database row. The two asset getters follow one pattern: they
 * create a placeholder with Loading set, ask ItemResource for the item and use its icon name to
 * find the bundle. When the bundle arrives they fill the placeholder, clear Loading and fire the
 * queued callbacks. Repeat calls during loading queue their callbacks, and later calls are
 * answered immediately. Reset unloads the assets and clears all three caches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.GameBundle.Map;
using Libraries;
using Service;
using Spine.Unity;
using UnityEngine;

namespace Service
{
    internal class FurnitureResource
    {
        private ArrayList mDataList;
        private Dictionary<int, FurnitureSkelAsset> mFurnitureSkelAsset;
        private Dictionary<int, FurnitureData> mFurnitureData;
        private Dictionary<int, FurnitureTexture2D> mFurnitureImage;

        public FurnitureResource()
        {
            if (Instance == null) Instance = this;

            mDataList =
                (ArrayList)
                    Libraries.JSON.JsonDecode(SystemResource.Instance.GetFileDbData("furniture_db"));

            mFurnitureSkelAsset = new Dictionary<int, FurnitureSkelAsset>();
            mFurnitureData = new Dictionary<int, FurnitureData>();
            mFurnitureImage = new Dictionary<int, FurnitureTexture2D>();
        }

        public static FurnitureResource Instance { get; set; }

        public void Reset()
        {
            foreach (var asset in mFurnitureSkelAsset.Values)
            {
                Resources.UnloadAsset(asset.AnimatorController);
                Resources.UnloadAsset(asset.SkelDataAsset);
            }
            foreach (var asset in mFurnitureImage.Values)
            {
                Resources.UnloadAsset(asset.texture);
            }
            mFurnitureSkelAsset.Clear();
            mFurnitureData.Clear();
            mFurnitureImage.Clear();
        }

        /// <summary>
        /// Searches the decoded rows for a matching id and returns null if none matches.
        /// </summary>
        private Hashtable GetData(int id)
        {
            foreach (Hashtable data in mDataList)
            {
                var _id = (int) (double) data["id"];
                if (id == _id)
                    return data;
            }
            return null;
        }


        public Material GetGridMaterial()
        {
            // Returns a new copy of the loaded material on each call, so changes to one copy leave
            // the original and the other copies alone.
            return new Material((Material) Resources.Load("bundles/casual_bundle/grid/GridMat", typeof (Material))); 
        }

        public FurnitureData GetFurnitureData(int id)
        {
            FurnitureData data = null;
            // A missing entry and a null entry are both rebuilt from the database row.
            if (mFurnitureData.ContainsKey(id))
            {
                data = mFurnitureData[id];
            }
            if (data == null)
            {
                var findData = GetData(id);
                data = new FurnitureData();
                // JSON numbers decode as double, hence the double-then-int casts.
                data.WidthLeft = (int) (double) findData["widthLeft"];
                data.WidthRight = (int) (double) findData["widthRight"];
                data.Height = (int) (double) findData["height"];
                data.TopType = (UnitTopType) (int) (double) findData["type"];
                data.ResourceType = (ResourceType) (int) (double) findData["resoure"];
                // Pivot values are read only for non-SPRITE resources; sprites keep PivotX and
                // PivotY at 0.
                if(data.ResourceType != ResourceType.SPRITE)
                {
                    data.PivotX = (int)(double)findData["pivotX"];
                    data.PivotY = (int)(double)findData["pivotY"];
                }
                var _id = (int) (double) findData["id"];
                // Keyed by the row's own id, which equals the requested id because GetData matched
                // on it.
                mFurnitureData[_id] = data;
            }
            return data;
        }

        public bool GetFurnitureAssetAsync(int id, Action<FurnitureSkelAsset> callback = null)
        {
            // Returns true when the asset will arrive later through the callback, and false when
            // the callback has already run.
            var flag = false;
            FurnitureSkelAsset asset = null;
            if (mFurnitureSkelAsset.ContainsKey(id))
            {
                asset = mFurnitureSkelAsset[id];
            }
            if (asset == null)
            {
                var findData = GetData(id);
                asset = new FurnitureSkelAsset();
                asset.Loading = true;
                // Adding a null callback leaves the event unchanged.
                asset.Callback += callback;

                ItemData item = ItemResource.Instance.LoadItemAsync(id, delegate(ItemData itemData)
                    {
                        SpineResource.Instance.LoadSkeletonDataAssetAsync("item/furnitures/" + itemData.Icon.name,
                            name => new[] {name},
                            delegate(SkeletonDataAsset[] skels, RuntimeAnimatorController[] ctrls, string db)
                            {
                                // The callback uses index 0 of the skeleton and controller arrays.
                                asset.SkelDataAsset = skels[0];
                                asset.AnimatorController = ctrls[0];

                                // Replaces the shader on the first atlas material with the one
                                // that Shader.Find returns for "Hidden/Spine/Bones".
                                asset.SkelDataAsset.atlasAssets[0].materials[0].shader = Shader.Find("Hidden/Spine/Bones");
                                asset.Loading = false;
                                asset.Call();
                            });
                    });
                flag = true;
                var _id = (int) (double) findData["id"];
                // Cached so that repeat calls see Loading and queue their callbacks instead of
                // loading again.
                mFurnitureSkelAsset[_id] = asset;
            }
            else if (asset.Loading)
            {
                asset.Callback += callback;
                flag = true;
            }
            else
            {
                if (callback != null) callback(asset);
            }
            return flag;
        }

        public void GetFurnitureTextureAsync(int id, Action<FurnitureTexture2D> callback)
        {
            FurnitureTexture2D texture = null;
            if (mFurnitureImage.ContainsKey(id))
            {
                texture = mFurnitureImage[id];
            }
            if (texture == null)
            {
                texture = new FurnitureTexture2D();
                // Cached before any loading starts, so calls made during the item lookup already
                // queue their callbacks.
                mFurnitureImage[id] = texture;
                texture.Loading = true;
                texture.Callback += callback;
                ItemData item = ItemResource.Instance.LoadItemAsync(id, delegate(ItemData itemData)
                {
                    string loadPath = null;
                    // The bundle folder depends on ResourceType: SPRITE uses "item/furnitures/"
                    // and DECORATE_SPRITE uses "map/decorates/". Other types leave loadPath null,
                    // which concatenates as empty, so the path is just the icon name.
                    switch (GetFurnitureData(id).ResourceType)
                    {
                        case ResourceType.SPRITE:
                            loadPath = "item/furnitures/"; break;
                        case ResourceType.DECORATE_SPRITE:
                            loadPath = "map/decorates/"; break;
                    }

                    SystemResource.Instance.LoadAssetBundleAsync(loadPath + itemData.Icon.name, asset => BaseGame.BaseGame.Instance.StartCoroutine(LoadImageAsync(texture, itemData.Icon.name, callback, asset)));
                });
            }
            else if (texture.Loading)
            {
                texture.Callback += callback;
            }
            else
            {
                // Already loaded, so the cached texture is handed over at once.
                callback(texture);
            }
        }

        private System.Collections.IEnumerator LoadImageAsync(FurnitureTexture2D texture, string name, Action<FurnitureTexture2D> data, AssetBundle asset)
        {
            // The texture inside the bundle is named after the icon with ".png" added.
            AssetBundleRequest loader = asset.LoadAssetAsync<Texture2D>(name + ".png");
            yield return loader;
            var Image = loader.asset as Texture2D;
            texture.texture = Image;
            // Loading is cleared before Call, so callbacks and later requests see a finished
            // texture.
            texture.Loading = false;
            texture.Call();
            SystemResource.Instance.FreeAssetBundle(asset);
        }
    }

    /// <summary>
    /// Footprint and drawing data for one furniture id, as read from its database row.
    /// </summary>
    public class FurnitureData
    {
        public UnitTopType TopType;
        public int WidthLeft;
        public int WidthRight;
        public int Height;
        public int PivotX;
        public int PivotY;
        public ResourceType ResourceType;
    }

    public class FurnitureSkelAsset
    {
        public SkeletonDataAsset SkelDataAsset;
        public RuntimeAnimatorController AnimatorController;
        public bool Loading;

        public event Action<FurnitureSkelAsset> Callback;

        /// <summary>
        /// Fires every queued callback once and then clears them, so a later completion cannot call
        /// them again.
        /// </summary>
        public void Call()
        {
            if (Callback != null)
            {
                Callback(this);
                Callback = null;
            }
        }
    }

    public class FurnitureTexture2D
    {
        public Texture2D texture;
        public bool Loading;

        public event Action<FurnitureTexture2D> Callback;

        public void Call()
        {
            if (Callback != null)
            {
                Callback(this);
                Callback = null;
            }
        }
    }
}
