/*
 * Loads item groups, item records and item info text from JSON tables into arrays indexed by id,
 * then builds ItemData objects on demand. LoadItemAsync fills the cache slot at once and fetches
 * the icon bundle asynchronously. A coroutine then loads the sprite, clears Loading and fires the
 * queued callbacks through ItemData.Call. Reset unloads the cached icons and empties the slots, so
 * the next request rebuilds them.
 */
using BaseGame;
using System.Collections;
using System.Collections.Generic;
using Service;
using UnityEngine;
using Libraries;
using System;

namespace Service {

	public class ItemResource {

		private int[][]					mDataItemGroup;		
		private ArrayList 				mDataList;			
		private ItemData[] 				mItemList;
		private string[][]				mItemInfo;

		public ItemResource () {
			if (Instance == null) {
				Instance = this;
			}

			#region Load Item Group
			ArrayList itemGroup = (ArrayList)JSON.JsonDecode (SystemResource.Instance.GetFileDbData ("item_group_db"));
			// Slots are indexed by group id, so ids must not exceed the group count; three groups
			// with ids 1 to 3 give an array of length 4 whose slot 0 stays null.
			mDataItemGroup = new int [itemGroup.Count + 1][];
			foreach (Hashtable item in itemGroup) {
				// The JSON decoder returns numbers as boxed doubles, so the value must be unboxed
				// as double before converting to int.
				int group = (int)(double)item["id"];

				// Items
				ArrayList items = (ArrayList)item["items"];
				mDataItemGroup [group] = new int [items.Count];

				for (int j = 0, l = items.Count; j < l; ++j) {
					mDataItemGroup [group] [j] = (int)(double)items [j];
				}
			}
			#endregion

			#region Load Item
			Hashtable item2 = (Hashtable)JSON.JsonDecode (SystemResource.Instance.GetFileDbData ("item_db"));
			mDataList = (ArrayList)item2["items"];

			int maxId = 0;
			foreach (Hashtable item in mDataList) {
				int id = (int)(double)item["id"];
				if(id > maxId) {
					maxId = id;
				}
			}

			// Sized by the highest id, not by the count: ids 1, 5 and 9 give length 10, and the
			// unused slots stay null until LoadItemAsync fills them.
			mItemList = new ItemData [maxId + 1];
			#endregion

			#region Load Item Info
			ArrayList itemInfo = (ArrayList)JSON.JsonDecode (SystemResource.Instance.GetFileDbData ("item_info_db"));
			mItemInfo = new string[maxId + 1][];
			foreach (Hashtable item in itemInfo) {
				int id = (int)(double)item ["id"];
				ArrayList info = (ArrayList)item ["info"];
				mItemInfo [id] = (string[])info.ToArray (typeof(string));
			}
			#endregion
		}	

		public static ItemResource Instance {
			get ;
			set ;
		}

		public void Reset() {
			for (int i = 0; i < mItemList.Length; ++i) {
				if (mItemList [i] == null) {
					continue;
				}
				
				Resources.UnloadAsset(mItemList [i].Icon);
				mItemList [i] = null;
			}
		}

		private Hashtable GetData (int id) {
			foreach (Hashtable item in mDataList) {
				int itemId = (int)(double)item["id"];
				if (id == itemId) {
					return item;
				}
			}

			return null;
		}

		private int[] GetGroups (int itemId) {
			List<int> group = new List<int>();
			// Starts at 1 because slot 0 is never filled; the break makes each group appear at
			// most once in the result.
			for (int i = 1, l = mDataItemGroup.Length; i < l; ++i) {
				if (mDataItemGroup [i] != null) {
					for (int j = 0, k = mDataItemGroup [i].Length; j < k; ++j) {
						if (mDataItemGroup [i][j] == itemId) {
							group.Add(i);
							break;
						} 
					}
				}
			}

			return group.ToArray();
		}

		public int[] GetItemsGroup (int group) {
			return mDataItemGroup [group];
		}

		private IEnumerator LoadIconAsync (string name, ItemData item, AssetBundle asset) {
			AssetBundleRequest loader = asset.LoadAssetAsync<Sprite>(name);
			yield return loader;

			item.Icon = (Sprite)loader.asset;

			item.Loading = false;
			item.Call ();

			SystemResource.Instance.FreeAssetBundle (asset);
		}

		public ItemData LoadItemAsync (int id, Action<ItemData> callback = null) {
			ItemData item = mItemList[id];

			if (item == null) {
				Hashtable data = GetData (id);
				string name = (string)data["name"];
				string refName = (string)data["ref"];
				int cooldown = data["cooldown_time"] != null ? (int)(double)data["cooldown_time"] : 0;

				// The slot is filled before the icon arrives, so later calls find it and queue on
				// Loading instead of starting a second load.
				item = mItemList[id] = new ItemData();
				item.Id = id;
				// Falls back to the ref name when the record has no name, since the Hashtable
				// indexer yields null for a missing key.
				item.Name = name != null ? name : refName;
				item.ResourceName = refName;
				item.Group = GetGroups(id);
				item.Loading = true;
				item.Child = data.ContainsKey("child") ? (string[])((ArrayList)data["child"]).ToArray(typeof(string)) : null;

				if (callback != null) {
					item.callbacks += callback;
				}

				SystemResource.Instance.LoadAssetBundleAsync("item/icon/" + refName, (AssetBundle asset) => {
					BaseGame.BaseGame.Instance
						.StartCoroutine(LoadIconAsync(refName, item, asset));
				});
			} else if (callback != null) {
				// While the icon is loading, the callback waits for Call; once loaded, it runs
				// immediately with the cached item.
				if(item.Loading) {
					item.callbacks += callback;	
				} else {
					callback(item);
				}				
			}

			return item;
		}

		public string[] GetItemInfo(int id) {
			return mItemInfo[id];
		}
	}

	public class ItemData {

		public int Id;
		public int[] Group;
		public string Name;
		public string[] Child;
		public Sprite Icon;
		public string ResourceName;
		public System.Object ResourceData;
		public bool Loading;

		/// <summary>
		/// Starts as an empty handler so Call can invoke it without a null check; Call then resets
		/// it, so each registered callback runs once.
		/// </summary>
		public event Action<ItemData> callbacks = (ItemData item) => {};	
		
		public ItemData() {}

		public void Call () {
			callbacks (this);
			callbacks = (ItemData item) => {};	
		}
	}
}
