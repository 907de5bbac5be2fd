/*
 * Loads equipment textures by name, using the "equipments" list from "player_equipment_db", and
 * caches each result as EquipmentData keyed by that name. The first LoadEquipmentAsync call for a
 * name creates the entry, marks it Loading and requests the bundle "item/equipment/<name>". A
 * coroutine then fills Attachments and MaskAttachments, frees the bundle, clears Loading and fires
 * the queued callbacks. The int overload maps an item id to a resource name through ItemResource
 * and stores the result on the item's ResourceData. Reset unloads all cached textures and clears
 * the cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Resources = UnityEngine.Resources;

namespace Service
{
    public class EquipmentResource
    {
        #region public func

        public EquipmentResource()
        {
            if (Instance == null) Instance = this;

            var db =
                (Hashtable)
                    Libraries.JSON.JsonDecode(SystemResource.Instance.GetFileDbData("player_equipment_db"));

            mDataList = (ArrayList) db["equipments"];

            mEquipList = new Dictionary<string, EquipmentData>();
        }

        public static EquipmentResource Instance { get; set; }

        public void Reset()
        {
            // Unloads every cached attachment and mask texture before the dictionary is cleared.
            foreach (KeyValuePair<string, EquipmentData> kp in mEquipList)
            {
                foreach (KeyValuePair<string, Texture2D> atm in kp.Value.Attachments)
                    Resources.UnloadAsset(atm.Value);

                foreach (KeyValuePair<string, Texture2D> atm in kp.Value.MaskAttachments)
                    Resources.UnloadAsset(atm.Value);
            }

            mEquipList.Clear();
        }

        private Hashtable GetData(string name)
        {
            foreach (Hashtable data in mDataList)
            {
                var _name = (string) data["name"];
                if (name == _name)
                    return data;
            }
            return null;
        }

        /// <summary>
        /// With no attachments list, every texture in the bundle is scanned. Otherwise each listed
        /// name is loaded on its own.
        /// </summary>
        private IEnumerator LoadEquipmentAttachmentAsync(ArrayList attachments, EquipmentData equip, AssetBundle asset)
        {
            if (attachments == null)
            {//auto
                AssetBundleRequest loader = asset.LoadAllAssetsAsync<Texture2D>();
                yield return loader;
                for (int i = 0; i < loader.allAssets.Length; i++)
                {
                    var csTexture = (Texture2D) loader.allAssets[i];
                    // Only textures whose second character is '_' are kept: "f_hat" is kept, "hat"
                    // is skipped.
                    if (csTexture.name[1] != '_')//alway start a_, b, ... first
                        continue;
                    // "f_hat" is added along with a null placeholder for "f_hat_mask", which is
                    // filled when that mask texture turns up. If the mask comes first, the indexer
                    // stores it and the ContainsKey check stops a second Add.
                    if (!csTexture.name.Contains("_mask"))
                    {    
                        equip.Attachments.Add(csTexture.name, csTexture);
                        if (!equip.MaskAttachments.ContainsKey(csTexture.name + "_mask"))
                            equip.MaskAttachments.Add(csTexture.name+"_mask", null);
                    }
                    else
                    {
                        equip.MaskAttachments[csTexture.name] = csTexture;
                    }
                }
            }
            else
            {
                foreach (string atmName in attachments)
                {
                    if (atmName[0] != 'f' || atmName[0] != 'b')
                    {
                        // A bare name such as "hat" is tried as f_hat, f_hat_mask, b_hat and
                        // b_hat_mask, and any that are missing are left out.
                        if(atmName[1] != '_')
                        {
                            //load manual
                            var autoName = "f_" + atmName;

                            AssetBundleRequest loader = asset.LoadAssetAsync<Texture2D>(autoName);
                            yield return loader;
                            if(loader.asset != null)
                                equip.Attachments.Add(autoName, (Texture2D)loader.asset);

                            autoName = "f_" + atmName + "_mask";
                            loader = asset.LoadAssetAsync<Texture2D>(autoName);
                            yield return loader;
                            if (loader.asset != null)
                                equip.MaskAttachments.Add(autoName, (Texture2D)loader.asset);

                            autoName = "b_" + atmName;
                            loader = asset.LoadAssetAsync<Texture2D>(autoName);
                            yield return loader;
                            if (loader.asset != null)
                                equip.Attachments.Add(autoName, (Texture2D)loader.asset);

                            autoName = "b_" + atmName + "_mask";
                            loader = asset.LoadAssetAsync<Texture2D>(autoName);
                            yield return loader;
                            if (loader.asset != null)
                                equip.MaskAttachments.Add(autoName, (Texture2D)loader.asset);

                            continue;
                    }
                    }
                    // A prefixed name such as "f_hat" loads that texture and "f_hat_mask"
                    // directly, and adds whatever the loader returns.
                    AssetBundleRequest loader2 = asset.LoadAssetAsync<Texture2D>(atmName);
                    yield return loader2;
                    equip.Attachments.Add(atmName, (Texture2D)loader2.asset);

                    loader2 = asset.LoadAssetAsync<Texture2D>(atmName + "_mask");
                    yield return loader2;
                    equip.MaskAttachments.Add(atmName + "_mask", (Texture2D)loader2.asset);
                }
            }
            // The bundle is freed after every request finishes. Only then is Loading cleared and
            // the callbacks fired.
            SystemResource.Instance.FreeAssetBundle(asset);

            equip.Loading = false;
            equip.Call();
        }

        public EquipmentData LoadEquipmentAsync(string name, Action<EquipmentData> callback = null)
        {
            EquipmentData equip;
            if (!mEquipList.TryGetValue(name, out equip))
            {
                var data = GetData(name);

                // For an unknown name the callback gets null and nothing is cached, so later calls
                // search the list again.
                if(data==null)
                {
                    if (callback != null)
                        callback(null);
                    return null;
                }
                equip = new EquipmentData();
                equip.Loading = true;

                // hideAttachments is optional; without it the field keeps its empty-array default.
                var hideAttach = (ArrayList)data["hideAttachments"];
                if (hideAttach != null)
                {
                    equip.HideAttachments = hideAttach.Cast<string>().ToArray();
                }

                if (callback != null)
                    equip.callbacks += callback;

                // Cached before the bundle load, so repeat calls during loading add their
                // callbacks instead of loading again.
                mEquipList.Add(name, equip);

                SystemResource.Instance.LoadAssetBundleAsync("item/equipment/"+name,
                    asset => BaseGame.BaseGame.Instance.StartCoroutine(
                            LoadEquipmentAttachmentAsync((ArrayList) data["attachments"], equip, asset)));
            }
            else if (callback != null)
            {
                if (equip.Loading)
                    equip.callbacks += callback;
                else callback(equip);
            }
            return equip;
        }

        public EquipmentData LoadEquipmentAsync(int itemId,  Action<EquipmentData> callback = null)
        {
            // Uses ResourceName from the returned ItemData straight away, without waiting for a
            // callback.
            ItemData itemData = ItemResource.Instance.LoadItemAsync(itemId); 
            EquipmentData data = null;
            if (itemData.ResourceData == null)
            {
                // Stores the equipment on the item, so later calls with this id skip the name
                // lookup.
                itemData.ResourceData =  data = LoadEquipmentAsync(itemData.ResourceName, callback);
            }
            else if(callback != null)
            {
                data = itemData.ResourceData as EquipmentData;
                if (data.Loading)
                    data.callbacks += callback;
                else callback.Invoke(data);
            }
            return data;
        }
        #endregion

        #region member variable
        private ArrayList mDataList;
        private Dictionary<string, EquipmentData> mEquipList;

        #endregion
    }

    public class EquipmentData
    {
        public Dictionary<string, Texture2D> Attachments = new Dictionary<string, Texture2D>();
        public Dictionary<string, Texture2D> MaskAttachments = new Dictionary<string, Texture2D>();
        public string[] HideAttachments = new string[0];
        public bool Loading;

        /// <summary>
        /// Starts with an empty delegate, so it can be invoked without a null check. Call resets it
        /// to empty after firing, so each callback runs once.
        /// </summary>
        public event Action<EquipmentData> callbacks = delegate { };

        public void Call()
        {
            callbacks(this);
            callbacks = delegate { };
        }
    }
}
