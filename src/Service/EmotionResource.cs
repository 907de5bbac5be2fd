/*
 * Caches emotion entries from the "emotion_db" JSON list and loads each entry's icon sprite and
 * image texture from asset bundles on demand. The constructor sizes an array so that each id
 * indexes its own slot. The first GetEmotionAssetAsync call for an id fills its slot and starts a
 * chain: icon bundle, LoadIconAsync, image bundle, LoadImageAsync. The last step clears Loading
 * and fires the queued callbacks once. Requests made during loading add their callbacks to the
 * queue, while later requests get the callback at once. Reset unloads the icons and empties the
 * slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using Resources = UnityEngine.Resources;

namespace Service
{
    internal class EmotionResource
    {
        private ArrayList mDataList;
        private EmotionData[] mEmoList;

        public EmotionResource()
        {
            if (Instance == null) Instance = this;

            mDataList =
                (ArrayList)
                    Libraries.JSON.JsonDecode(SystemResource.Instance.GetFileDbData("emotion_db"));

            // For example, ids 1, 2 and 5 give maxSize 5 and an array of length 6, so an id is
            // used directly as the index.
            int maxSize = 0;
            foreach (Hashtable data in mDataList)
            {
                // JSON numbers decode as double, hence the double-then-int cast.
                var id = (int)(double)data["id"];
                if (id > maxSize) maxSize = id;
            }
            mEmoList = new EmotionData[maxSize+1];
        }

        public static EmotionResource Instance { get; set; }

        public void Reset()
        {
            for (int i = 0; i < mEmoList.Length; i++)
            {
                if (mEmoList[i] == null) continue;
                // Unloads the icon sprite and empties the slot, so the next request starts a fresh
                // load.
                Resources.UnloadAsset(mEmoList[i].Icon);
                mEmoList[i] = null;
            }
        }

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

        public bool GetEmotionAssetAsync(int id, Action<EmotionData> callback = null)
        {
            // Returns true when the result arrives later, because a load was started or is already
            // pending. Returns false when the callback has already run synchronously.
            bool flag = false;
            EmotionData data = mEmoList[id];
            if (data == null)
            {
               var emoData = GetData(id);

                data = new EmotionData();
                data.Id = (int) (double) emoData["id"];
                data.EmoText = (string) emoData["emo_text"];
                data.EmoNum = (int)(double)emoData["emo_num"];
                // Converts the emo_anim number list into an int array.
                data.EmoAnim = Array.ConvertAll((double[]) ((ArrayList) emoData["emo_anim"]).ToArray(typeof (double)), x => (int) x);
                data.Loading = true;
                data.Callback += callback;

                SystemResource.Instance.LoadAssetBundleAsync("gesture/emo/icon/" +
                                       data.Id,
                    delegate(AssetBundle asset)
                    {
                        BaseGame.BaseGame.Instance.StartCoroutine(
                            LoadIconAsync(data.Id.ToString(), data, asset, callback));
                    }
                    );
                flag = true;
                // Stored before the bundle arrives, so a repeat request sees Loading and queues
                // its callback instead of loading twice.
                mEmoList[data.Id] = data;
            }
            else if (data.Loading)
            {
                data.Callback += callback;
                flag = true;
            }
            else
            {
                if (callback != null) callback(data);
            }
            return flag;
        }


        private System.Collections.IEnumerator LoadIconAsync(string name, EmotionData data, AssetBundle iconAsset, Action<EmotionData> callback)
        {
            // The sprite inside the icon bundle is named by the id, for example "12".
            AssetBundleRequest iconLoader = iconAsset.LoadAssetAsync<Sprite>(name);
            yield return iconLoader;
            data.Icon = (Sprite)iconLoader.asset;

            SystemResource.Instance.LoadAssetBundleAsync(
                "gesture/emo/resource/" +
                data.Id,
                delegate(AssetBundle ImageAsset)
                {
                    BaseGame.BaseGame.Instance.StartCoroutine(LoadImageAsync(data.Id.ToString(),
                        data,
                        ImageAsset, callback));
                });
            // Frees the icon bundle once the sprite is taken; the image bundle has only been
            // requested at this point.
            SystemResource.Instance.FreeAssetBundle(iconAsset);
        }

        private System.Collections.IEnumerator LoadImageAsync(string name, EmotionData data, AssetBundle asset, Action<EmotionData> callback)
        {
            AssetBundleRequest loader = asset.LoadAssetAsync<Texture2D>(name + ".png");
            yield return loader;
            var Image = loader.asset as Texture2D;
            data.Image = Image;
            // Loading is cleared before Call, so callbacks and later requests see a completed
            // entry.
            data.Loading = false;
            data.Call();
            SystemResource.Instance.FreeAssetBundle(asset);
        }

    }

    public class EmotionData
    {
        public int Id;
        public Texture2D Image;
        public Sprite Icon;
        public string EmoText;
        public int[] EmoAnim;
        public int EmoNum;
        public bool Loading;

        public event Action<EmotionData> Callback;

        /// <summary>
        /// Runs every subscriber once and then drops them all, so no callback fires twice.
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
}
