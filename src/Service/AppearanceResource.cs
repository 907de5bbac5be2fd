/*
 * Loads player appearance textures from asset bundles described by the player_appearance_db JSON
 * and hands them out by id or by body-skin name. Construction parses the database and loads every
 * body skin's front and back textures per gender up front, while single appearances load later on
 * demand. LoadAppearanceAsync turns an id into a record name, LoadAppearanceAttachmentAsync opens
 * that record's bundle once per name, and a coroutine pulls out the textures before firing queued
 * callbacks. Both levels cache by key and use Loading so that later requests queue instead of
 * loading again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Service
{
	public class AppearanceResource
	{
		/// <summary>
		/// Set by the first constructed instance only; later instances still load their own data
		/// but do not replace it.
		/// </summary>
		public static AppearanceResource Instance { get; set; }

		ArrayList mDataList;
		Dictionary<string, AppearanceAttachmentData> mAttachmentList;
		Dictionary<int, AppearanceData> mAppList;
		/// <summary>
		/// Body-skin name to an array indexed by gender: 0 is built from the male attachment list
		/// and 1 from the female one, matching the order of attachmentParts.
		/// </summary>
		Dictionary<string, Dictionary<string, TextureColor>[]> mBodySkinList;

		public AppearanceResource()
		{
			if (Instance == null)
				Instance = this;

			LoadBodySkin();
		}

		/************************//***** LOADED FILE *****///************************/
		void LoadBodySkin()
		{
			var data = (Hashtable)Libraries.JSON.JsonDecode(SystemResource.Instance.GetFileDbData("player_appearance_db"));
			mDataList = (ArrayList)data["appearances"];
			mAttachmentList = new Dictionary<string, AppearanceAttachmentData>();
			mAppList = new Dictionary<int, AppearanceData>();
			mBodySkinList = new Dictionary<string, Dictionary<string, TextureColor>[]>();

			var bodySkins = (ArrayList)data["body_skins"];
			var bodyAttachments = (Hashtable)data["body_skin_attachments"];
			var attachmentParts = new ArrayList[] {
				(ArrayList)bodyAttachments["male"],
				(ArrayList)bodyAttachments["female"]
			};
			foreach (Hashtable bodySkin in bodySkins) {
				var name = (string)bodySkin["name"];
				var dict = new Dictionary<string, TextureColor>[attachmentParts.Length];
				var assetBundle = SystemResource.Instance.LoadAssetBundle("appearance/body/" + name);
				for (var j = 0; j < attachmentParts.Length; j++) {
					var attachmentPart = attachmentParts[j];
					var attachments = dict[j] = new Dictionary<string, TextureColor>();
					foreach (Hashtable hashBodySkin in attachmentPart) {
						var n = (string)hashBodySkin["name"];
						var f = (string)hashBodySkin["file"];
						var c = hashBodySkin.ContainsKey("color") ? (bool)hashBodySkin["color"] : true;
						// An empty file still reserves both keys with null values so lookups by
						// part name find an entry; a duplicate part name makes Add throw.
						if (f == string.Empty) {
							attachments.Add("f_" + n, null);
							attachments.Add("b_" + n, null);
						} else {
							// Part name n maps to textures named after file f: for name hat and
							// file cap, keys f_hat and b_hat hold textures f_cap and b_cap.
							var texColF = new TextureColor();
							texColF.Texture = assetBundle.LoadAsset<Texture2D>("f_" + f);
							texColF.IsColor = c;
							var texColB = new TextureColor();
							texColB.Texture = assetBundle.LoadAsset<Texture2D>("b_" + f);
							texColB.IsColor = c;
							attachments.Add("f_" + n, texColF);
							attachments.Add("b_" + n, texColB);
						}
					}
				}
				// Unloading with false frees the bundle but keeps the textures already taken from
				// it, which the dictionaries still reference.
				assetBundle.Unload(false);
				mBodySkinList.Add(name, dict);
			}
		}

		/// <summary>
		/// Unloads the textures of every cached attachment, then empties both caches; body skins
		/// and raw records stay, so the next request reloads attachments from their bundles.
		/// </summary>
		public void Reset()
		{
			foreach (var atm in mAttachmentList) {
				foreach (var tex in atm.Value.Attachments)
					Resources.UnloadAsset(tex.Value);
				foreach (var tex in atm.Value.MaskAttachments)
					Resources.UnloadAsset(tex.Value);
			}

			mAttachmentList.Clear();
			mAppList.Clear();
		}

		Hashtable GetDataByFileName(string fileName)
		{
			foreach (Hashtable data in mDataList) {
				var id = (string)data["name"];
				if (id == fileName)
					return data;
			}
			return null;
		}

		Hashtable GetDataById(int id)
		{
			foreach (Hashtable data in mDataList) {
				var i = (int)(double)data["id"];
				if (i == id)
					return data;
			}
			return null;
		}

		void LoadAppearanceAttachmentAsync(string name, System.Action<AppearanceAttachmentData> callback)
		{
			AppearanceAttachmentData atmData;
			// The entry is added before the bundle request starts, so requests for the same name
			// made while it loads join its callbacks rather than loading the bundle again.
			if (!mAttachmentList.TryGetValue(name, out atmData)) {
				var data = GetDataByFileName(name);
				atmData = new AppearanceAttachmentData();
				atmData.Loading = true;
				atmData.callbacks += callback;
				mAttachmentList.Add(name, atmData);
				var slot = (string)data["slot"];
				var attachments = (ArrayList)data["attachments"];
				var assetName = "appearance/" + slot + '/' + name;
				SystemResource.Instance.LoadAssetBundleAsync(assetName, (asset) => {
					BaseGame.BaseGame.Instance.StartCoroutine(LoadAppearanceTextureAsync(atmData, slot, attachments, asset));
				});
			} else {
				// A finished entry answers at once; one still loading queues the callback for
				// Call.
				if (atmData.Loading)
					atmData.callbacks += callback;
				else
					callback(atmData);
			}
		}

		IEnumerator LoadAppearanceTextureAsync(AppearanceAttachmentData atmData, string slot, ArrayList attachments, AssetBundle asset)
		{
			// With no attachment list, every texture in the bundle is loaded and sorted by name.
			if (attachments == null) {
				var loader = asset.LoadAllAssetsAsync<Texture2D>();
				yield return loader;
				for (int i = 0; i < loader.allAssets.Length; ++i) {
					var texture = (Texture2D)loader.allAssets[i];
					// Only names with '_' as their second character, such as f_arm or b_arm_mask,
					// are kept.
					if (texture.name[1] != '_') continue;
					if (!texture.name.Contains("_mask")) {
						atmData.Attachments.Add(texture.name, texture);
						// Each plain texture reserves a null mask slot. A mask met earlier has
						// already filled that key through the indexer, which is why ContainsKey
						// guards the Add, and a mask met later overwrites the null.
						if (!atmData.MaskAttachments.ContainsKey(texture.name + "_mask"))
							atmData.MaskAttachments.Add(texture.name + "_mask", null);
					} else
						atmData.MaskAttachments[texture.name] = texture;
				}
			} else {
				foreach (string atmName in attachments) {
					if (atmName[0] != 'f' || atmName[0] != 'b') {
						// A bare name such as arm expands to f_arm and b_arm plus their _mask
						// textures, adding only those found; a name like f_arm is loaded as given
						// below.
						if (atmName[1] != '_') {
							var autoName = "f_" + atmName;
							var loader = asset.LoadAssetAsync<Texture2D>(autoName);
							yield return loader;
							if (loader.asset != null)
								atmData.Attachments.Add(autoName, (Texture2D)loader.asset);
							autoName += "_mask";
							loader = asset.LoadAssetAsync<Texture2D>(autoName);
							yield return loader;
							if (loader.asset != null)
								atmData.MaskAttachments.Add(autoName, (Texture2D)loader.asset);

							autoName = "b_" + atmName;
							loader = asset.LoadAssetAsync<Texture2D>(autoName);
							yield return loader;
							if (loader.asset != null)
								atmData.Attachments.Add(autoName, (Texture2D)loader.asset);
							autoName += "_mask";
							loader = asset.LoadAssetAsync<Texture2D>(autoName);
							yield return loader;
							if (loader.asset != null)
								atmData.MaskAttachments.Add(autoName, (Texture2D)loader.asset);
							continue;
						}
					}
					var l = asset.LoadAssetAsync<Texture2D>(atmName);
					yield return l;
					atmData.Attachments.Add(atmName, (Texture2D)l.asset);
					l = asset.LoadAssetAsync<Texture2D>(atmName + "_mask");
					yield return l;
					atmData.MaskAttachments.Add(atmName + "_mask", (Texture2D)l.asset);
				}
			}
			// The bundle is freed after every load has finished, and Loading is cleared before
			// Call so callbacks see a finished entry.
			SystemResource.Instance.FreeAssetBundle(asset);
			atmData.Loading = false;
			atmData.Call();
		}

		/************************//***** EXPOSE FUNC *****///************************/
		public AppearanceData LoadAppearanceAsync(int id, System.Action<AppearanceData> callback = null)
		{
			AppearanceData app;
			if (!mAppList.TryGetValue(id, out app)) {
				var data = GetDataById(id);
				var name = (string)data["name"];
				app = new AppearanceData();
				app.Id = id;
				app.Name = (string)data["displayname"];
				app.Slot = (string)data["slot"];
				app.Loading = true;
				if (callback != null)
					app.callbacks += callback;
				// Hashtable yields null for a missing displayname key, so the record name is used
				// instead.
				if (app.Name == null)
					app.Name = name;

				LoadAppearanceAttachmentAsync(name, (attachment) => {
					app.Attachment = attachment;
					app.Loading = false;
					app.Call();
				});

				mAppList.Add(id, app);
			} else {
				if (callback != null) {
					if (app.Loading)
						app.callbacks += callback;
					else
						callback(app);
				}
			}
			return app;
		}

		/// <summary>
		/// Gender 0 is male and 1 is female; an unknown name throws KeyNotFoundException.
		/// </summary>
		public Dictionary<string, TextureColor> GetBodySkin(string name, int gender)
		{
			return mBodySkinList[name][gender];
		}
	}

	public class TextureColor
	{
		public Texture2D Texture;
		public bool IsColor;
	}

	public class AppearanceData
	{
		public int Id;
		public string Name;
		public string Slot;
		public AppearanceAttachmentData Attachment;
		public bool Loading;

		/// <summary>
		/// Starts as a no-op delegate so Call needs no null check; Call resets it so each
		/// subscriber runs once.
		/// </summary>
		public event System.Action<AppearanceData> callbacks = (a) => {};

		public void Call()
		{
			callbacks(this);
			callbacks = (a) => {};
		}
	}

	public class AppearanceAttachmentData
	{
		public event System.Action<AppearanceAttachmentData> callbacks = (a) => {};
		public bool Loading;
		public Dictionary<string, Texture2D> Attachments = new Dictionary<string, Texture2D>();
		public Dictionary<string, Texture2D> MaskAttachments = new Dictionary<string, Texture2D>();

		public void Call()
		{
			callbacks(this);
			callbacks = (a) => {};
		}
	}
}
