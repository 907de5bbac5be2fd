/*
 * Turns building and planting plans into textures loaded from asset bundles, driven by
 * building_parts_db and building_db. A plan id resolves through ItemResource to a building record,
 * one of its states and that state's part ids. Each part lists child images with size and pivot
 * numbers, and each image comes from its own bundle under building/house or building/planting.
 * Part and item results are cached as TextureObjects keyed by id and marked Loading, so repeated
 * requests wait on the same entry's Callback, and each caller gets back the index it asked with.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BaseGame;

namespace Service
{
	class BuildingResource
	{
		public static BuildingResource Instance{ get; set;}

		/// <summary>
		/// Part records from building_parts_db; each has an id and a child list of image entries.
		/// </summary>
		ArrayList mPartList;
		Dictionary<int, TextureObject> mItemImageDic;
		/// <summary>
		/// Part id to textures, shared by house and planting parts, so a part id loaded by either
		/// path is returned from here.
		/// </summary>
		Dictionary<int, TextureObject> mPartImageDic;
		Dictionary<int, TextureObject[]> mPlanDic;
		/// <summary>
		/// Records under building and planting in building_db; each has an id and a state list
		/// whose entries carry their own id and a part list.
		/// </summary>
		ArrayList mPlanList;
		ArrayList mPlantingPlanList;
		Dictionary<int, TextureData> mInitData;
		Dictionary<int, TextureData> mPartData;

		public BuildingResource()
		{
			if(Instance == null)
				Instance = this;
			
			mPartList = (ArrayList)Libraries.JSON.JsonDecode(SystemResource.Instance.GetFileDbData("building_parts_db"));
			Hashtable table = (Hashtable)Libraries.JSON.JsonDecode(SystemResource.Instance.GetFileDbData("building_db"));
			mPlanList = (ArrayList)table["building"];
			mPlantingPlanList = (ArrayList)table["planting"];
		
			mItemImageDic = new Dictionary<int, TextureObject>();
			mPartImageDic = new Dictionary<int, TextureObject>();
			mPlanDic = new Dictionary<int , TextureObject[]>();
			mInitData = new Dictionary<int, TextureData>();
			mPartData = new Dictionary<int, TextureData>();
		}

		public void Reset()
		{	
			// Null slots, and items whose load has not yet made their slots, are skipped. Only the
			// textures are unloaded here; the dictionaries are cleared below.
			foreach(TextureObject t in mItemImageDic.Values){
				if(t.Textures == null) continue;
				foreach(TextureData d in t.Textures){
					if(d != null){
						Resources.UnloadAsset(d.Image);
					}
				}
			}
			foreach(TextureObject t in mPartImageDic.Values){
				foreach(TextureData d in t.Textures){
					if(d != null){
						Resources.UnloadAsset(d.Image);
					}
				}
			}

			mItemImageDic.Clear();
			mPartImageDic.Clear();
			mPlanDic.Clear();
			mInitData.Clear();
			mPartData.Clear();
		}

		/// <summary>
		/// Linear search by numeric id. JSON numbers decode as double, so they are unboxed as
		/// double before narrowing; returns null when none matches.
		/// </summary>
		Hashtable GetData(int id, ArrayList list)
		{	
			foreach (Hashtable item in list) {
				var itemId = (int)((double)item["id"]);
				if (id == itemId) {
					return item;
				}
			}

			return null;
		}

		/************************//***** HOUSE *****///************************/
		public void GetHousePlanAsync(int planId, int state, System.Action<TextureObject[]> callback = null)
		{
			TextureObject[] textures = null;
			if(mPlanDic.ContainsKey(planId))
				textures = mPlanDic[planId];
			// Without an mPlanDic entry the plan is resolved once ItemResource delivers the item,
			// whose Id selects the building record.
			if (textures == null) {
				ItemResource.Instance.LoadItemAsync(planId, (itemData) => {
					var building = GetData(itemData.Id, mPlanList);
					var states = (ArrayList)building["state"];
					// state is matched against each state entry's id, not used as a list position.
					var roof = GetData(state, states);
					var parts = (ArrayList)roof["part"];
					// Each part fills the slot at its own position, so results keep plan order
					// whatever order loads finish in. For parts 5 and 9, if 9 finishes first it
					// lands in textures[1], count becomes 1, and callback waits for 5.
					textures = new TextureObject[parts.Count];
					int count = 0;
					for (int i = 0; i < parts.Count; i++)
						GetPartImage((int)((double)parts[i]), i, (texture, index) => {
							textures[index] = texture;
							if (++count == parts.Count)
								callback(textures);
						});
				});
			} else {
				callback(textures);
			}
		}

		/// <summary>
		/// Loads or reuses the TextureObject of part id and reports it with the caller's index, so
		/// a part shared by several plan slots loads once.
		/// </summary>
		void GetPartImage(int id, int index, System.Action<TextureObject, int> callback = null)
		{
			Debug.Log("GetPartImage");
			TextureObject data = null;
			if(mPartImageDic.ContainsKey(id))
				data = mPartImageDic[id];
			
			if(data == null)
			{
				var part = GetData(id, mPartList);	
				data = new TextureObject();
				// Index is the first requester's slot, which Call passes to the first callback.
				data.Index = index;
				data.Loading = true;
				data.Callback += callback;

				var child = (ArrayList)part["child"];
				data.Textures = new TextureData[child.Count];
				// count reaches child.Count only after every child image has loaded; then Loading
				// is cleared and the queued callbacks run.
				int count = 0;
				for(int i = 0; i < child.Count; i++)
				{
					var childData = (Hashtable)child[i];
					
					var textureDatas = new TextureData();
					// WidthLeft is read from sizeX and WidthRight from sizeY; height is optional
					// and defaults to 0.
					textureDatas.WidthLeft = (int)((double)childData["sizeX"]);
					textureDatas.WidthRight = (int)((double)childData["sizeY"]);
					textureDatas.PivotX = (int)((double)childData["centerX"]);
					textureDatas.PivotY = (int)((double)childData["centerY"]);
					textureDatas.Height = childData.ContainsKey("height") ? (int)((double)childData["height"]) : 0;
					data.Textures[i] = textureDatas;
					var imageRef = (string)childData["ref"];
					LoadHouseAssetAsync(imageRef, textureDatas, () => {
						if(++count == child.Count)
						{
							data.Loading = false;
							data.Call();
						}
					});
				}
				
				// Stored under the record's own id, which equals id because GetData matched it;
				// storing before the loads finish lets later requests see Loading and queue.
				int partId = (int)((double)part["id"]);
				mPartImageDic[partId] = data;
				
			}
			else
			{
				if(data.Loading){
					// The wrapper ignores the Index passed by Call and reports this caller's
					// index: part 7 requested for slots 0 and 2 gives both callers the same
					// object, with 0 and 2.
					data.Callback += (texture, i) => callback(texture, index);
				}
				else{
					callback(data, index);
				}
			}
		}

		/// <summary>
		/// Loads the images of a placed item; id 0 means an empty slot and is answered at once with
		/// null and index -1.
		/// </summary>
		public void GetHouseItemTexture(int id, int index, System.Action<TextureObject, int> callback = null)
		{	
			Debug.Log("GetHouseItemTexture id : " + id + " index : "+index);

			if(id == 0)
			{
				callback(null, -1);
				return;
			}
			TextureObject data = null;
			if(mItemImageDic.ContainsKey(id))
				data = mItemImageDic[id];
			
			if(data == null)
			{	
				data = new TextureObject();
				data.Index = index;
				data.Loading = true;
				data.Callback += callback;

				ItemResource.Instance.LoadItemAsync(id, (itemData) => {
					// An item with Child names loads one image per name; otherwise its icon's name
					// is the single image to load.
					var refs = itemData.Child != null ? itemData.Child : new string[]{ itemData.Icon.name };
					data.Textures = new TextureData[refs.Length];
					var count = 0;
					for (int i = 0; i < refs.Length; i++) {
						data.Textures[i] = new TextureData();
						LoadHouseAssetAsync(refs[i], data.Textures[i], () => {
							if (++count == refs.Length) {
								data.Loading = false;
								data.Call();
							}
						});
					}
				});
				// Registered right after the item request so later calls for the same id find it;
				// Textures stays null until the item data arrives.
				mItemImageDic[id] = data;
				
			}
			else
			{
				if(data.Loading){
					data.Callback += (texture, i) => callback(texture, index);
				}
				else{
					callback(data, index);
				}
			}
		}

		public void GetPlantPlanAsync(int planId, int state, System.Action<TextureObject[]> callback = null)
		{
			Debug.Log("GetPlantPlanAsync planId : " + planId + " state : " + state);

			TextureObject[] textures = null;
			if(mPlanDic.ContainsKey(planId))
				textures = mPlanDic[planId];
			if (textures == null) {
				ItemResource.Instance.LoadItemAsync(planId, (itemData) => {
					var building = GetData(itemData.Id, mPlantingPlanList);
					var states = (ArrayList)building["state"];
					var roof = GetData (state, states);
					var parts = (ArrayList)roof["part"];
					textures = new TextureObject[parts.Count];
					var count = 0;
					for (int i = 0; i < parts.Count; i++)
						GetPlantingPartImage((int)((double)parts[i]), i, (texture, index) => {
							textures[index] = texture;
							if (++count == parts.Count)
								callback(textures);
						});
				});
			} else {
				callback(textures);
			}
		}

		/// <summary>
		/// Mirrors GetPartImage but loads children from building/planting; it shares mPartImageDic
		/// with house parts, so whichever path loads a part id first decides its images.
		/// </summary>
		void GetPlantingPartImage(int id, int index, System.Action<TextureObject, int> callback = null)
		{
			Debug.Log("GetPlantPartImage");

			var data = mPartImageDic.ContainsKey(id) ? mPartImageDic[id] : null;
			
			if(data == null)
			{
				var part = GetData(id, mPartList);
				data = new TextureObject();
				data.Index = index;
				data.Loading = true;
				data.Callback += callback;
				
				var child = (ArrayList)part["child"];
				data.Textures = new TextureData[child.Count];
				int count = 0;
				for(int i = 0; i < child.Count; i++)
				{
					var childData = (Hashtable)child[i];
					
					var textureDatas = new TextureData();
					textureDatas.WidthLeft = (int)((double)childData["sizeX"]);
					textureDatas.WidthRight = (int)((double)childData["sizeY"]);
					textureDatas.PivotX = (int)((double)childData["centerX"]);
					textureDatas.PivotY = (int)((double)childData["centerY"]);
					textureDatas.Height = childData.ContainsKey("height") ? (int)((double)childData["height"]) : 0;
					data.Textures[i] = textureDatas;
					var imageRef = (string)childData["ref"];
					LoadPlantAssetAsync(imageRef, textureDatas, () => {
						if(++count == child.Count)
						{
							data.Loading = false;
							data.Call();
						}
					});
				}
				
				int partId = (int)((double)part["id"]);
				mPartImageDic[partId] = data;
				
			}
			else
			{
				if(data.Loading){
					data.Callback += (texture, i) => callback(texture, index);
				}
				else
					callback(data, index);
			}
		}

		/// <summary>
		/// Planting counterpart of GetHouseItemTexture; it shares mItemImageDic, so an id loaded by
		/// either method is reused by both.
		/// </summary>
		public void GetPlantingItemTexture(int id, int index, System.Action<TextureObject, int> callback = null)
		{
			Debug.Log("GetPlantItemTexture id : " + id + "index : "+index);

			if(id == 0)
			{
				callback(null, -1);
				return;
			}
			TextureObject data = null;
			if(mItemImageDic.ContainsKey(id))
				data = mItemImageDic[id];
			
			if(data == null)
			{	
				data = new TextureObject();
				data.Index = index;
				data.Loading = true;
				data.Callback += callback;

				ItemResource.Instance.LoadItemAsync(id, (itemData) => {
					var refs = itemData.Child != null ? itemData.Child : new string[]{ itemData.Icon.name };
					data.Textures = new TextureData[refs.Length];
					var count = 0;
					for (int i = 0; i < refs.Length; i++) {
						data.Textures[i] = new TextureData();
						LoadPlantAssetAsync(refs[i], data.Textures[i], () => {
							if (++count == refs.Length) {
								data.Loading = false;
								data.Call();
							}
						});
					}
				});
				mItemImageDic[id] = data;
				
			}
			else
			{
				if(data.Loading){
					data.Callback += (texture, i) => callback(texture, index);
				}else{

					callback(data, index);
				}
			}
		}
		
		/// <summary>
		/// Each child image has its own bundle, named by the ref under building/house, and the
		/// texture inside it is ref plus .png.
		/// </summary>
		void LoadHouseAssetAsync(string refName, TextureData obj, System.Action call)
		{	
			Debug.Log("LoadHouseAssetAsync");

			SystemResource.Instance.LoadAssetBundleAsync("building/house" + "/" + refName, (asset) => {
				BaseGame.BaseGame.Instance.StartCoroutine(LoadImageAsync(refName, obj, asset, call));
			});
		}

		/************************//***** PLANTING *****///************************/
		void LoadPlantAssetAsync(string refName, TextureData obj, System.Action call)
		{
			Debug.Log("LoadPlantAssetAsync " + refName);
			
			SystemResource.Instance.LoadAssetBundleAsync("building/planting" + "/" + refName, (asset) => {
				BaseGame.BaseGame.Instance.StartCoroutine(LoadImageAsync(refName, obj, asset, call));
			});
		}

		/// <summary>
		/// Image is null if the bundle holds no such texture, since as yields null; the bundle is
		/// freed before call, so completion counting happens after the release.
		/// </summary>
		IEnumerator LoadImageAsync(string name, TextureData obj, AssetBundle asset, System.Action call)
		{
			Debug.Log("LoadImageAsync " + name);
			
			var loader = asset.LoadAssetAsync<Texture2D>(name + ".png");
			yield return loader;
			obj.Image = loader.asset as Texture2D;
			SystemResource.Instance.FreeAssetBundle(asset);
			call();
		}
		/************************//***** INITIALIZE DATA *****///************************/
		
		public TextureData GetPlanInitData(int id)
		{
			TextureData data = null;
			if(mInitData.ContainsKey(id))
				data = mInitData[id];
			
			if(data == null)
			{
				var building = GetData(id, mPlanList);
				var states = (ArrayList)building["state"];
				var roof1 = (Hashtable)states[1];
				var parts = (ArrayList)roof1["part"];
				var part = (int)((double)parts[0]);
				var childData = GetData(part, mPartList);
				var child = (ArrayList)childData["child"];
				var textureData = (Hashtable)child[0];
				
				data = new TextureData();
				data.WidthLeft = (int)((double)textureData["sizeX"]);
				data.WidthRight = (int)((double)textureData["sizeY"]);
				data.PivotX = (int)((double)textureData["centerX"]);
				data.PivotY = (int)((double)textureData["centerY"]);
				
				mInitData[id] = data;
			}
			
			return data;
		}

		public TextureData GetPaintingPlanInitData(int id)
		{
			TextureData data = null;
			if(mInitData.ContainsKey(id))
				data = mInitData[id];
			if(data == null)
			{
				var paint = GetData(id, mPlantingPlanList);
				var states = (ArrayList)paint["state"];
				var roof1 = (Hashtable)states[1];
				var parts = (ArrayList)roof1["part"];
				var part = (int)((double)parts[0]);
				var childData = GetData(part, mPartList);
				var child = (ArrayList)childData["child"];
				var textureData = (Hashtable)child[0];
				
				data = new TextureData();
				data.WidthLeft = (int)((double)textureData["sizeX"]);
				data.WidthRight = (int)((double)textureData["sizeY"]);
				data.PivotX = (int)((double)textureData["centerX"]);
				data.PivotY = (int)((double)textureData["centerY"]);
				
				mInitData[id] = data;
			}
			return data;
		}
	}

	public class TextureObject
	{
		/// <summary>
		/// Receives the object and the Index it was created with; Call clears it so each subscriber
		/// runs once.
		/// </summary>
		public event System.Action<TextureObject, int> Callback;
		public TextureData[] Textures;
		public int Index;
		public bool Loading;

		public void Call()
		{
			if (Callback != null) {
				Callback(this, Index);
				Callback = null;
			}
		}
	}

	public class TextureData
	{
		public int WidthLeft;
		public int WidthRight;
		public int PivotX;
		public int PivotY;
		public int Height;
		public Texture2D Image;

		/// <summary>
		/// Copies every field; the Texture2D reference is shared, not duplicated.
		/// </summary>
		public TextureData Clone()
		{
			return new TextureData{
				WidthLeft = WidthLeft,
				WidthRight = WidthRight,
				PivotX = PivotX,
				PivotY = PivotY,
				Height = Height,
				Image = Image
			};
		}
	}
}
