/*
 * Loads, caches and releases Spine skeleton assets for monsters, NPCs, stalls, mechanics, effects
 * and a few fixed player and interface assets. The constructor decodes four JSON tables and sets
 * up empty caches. The id-based getters find a table row and store a cache entry flagged Loading.
 * They queue the caller's callback on that entry and start a bundle load through
 * LoadSkeletonDataAssetAsync, either directly or through the shared unit cache in
 * GetUnitAssetAsync. The coroutine pulls the texture, atlas, skeleton, materials and controller
 * out of the bundle, and the completion delegate fills the entry and runs Call to notify the
 * queued callbacks. Fixed assets load synchronously from Resources on first request, and Reset
 * unloads assets and empties the caches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

namespace Service
{
	public class SpineResource
	{
		public SpineResource()
		{
			// The first instance constructed becomes Instance and is not replaced here; any later
			// instance still loads its own tables and caches.
			if (SpineResource.Instance == null)
			{
				SpineResource.Instance = this;
			}
			// Each table is decoded from the GetFileDbData text and cast to ArrayList, so it must
			// be a top-level JSON array whose elements the id lookups below cast to Hashtable.
			this.mMonsterDataList = (ArrayList)Libraries.JSON.JsonDecode(SystemResource.Instance.GetFileDbData("monster_db"));
			this.mNPCDataList = (ArrayList)Libraries.JSON.JsonDecode(SystemResource.Instance.GetFileDbData("npc_db"));
			this.mStallDataList = (ArrayList)Libraries.JSON.JsonDecode(SystemResource.Instance.GetFileDbData("stall_db"));
			this.mMechanicDataList = (ArrayList)Libraries.JSON.JsonDecode(SystemResource.Instance.GetFileDbData("mechanic_db"));
			// Monster, NPC, effect and mechanic slots are addressed by id - 1, so those getters
			// accept ids 1 to 100; 0 or anything above 100 throws IndexOutOfRangeException.
			this.mMonsterSkelDataAsset = new MonsterSkelDataAsset[100];
			this.mNPCSkelDataAsset = new NPCSkelDataAsset[100];
			this.mEffectSkelDataAsset = new EffectSkelDataAsset[100];
			// Stalls use a dictionary keyed by the caller's index, so index 0 is a valid key.
			this.mStallSkelDataAsset = new Dictionary<int, StallSkelDataAsset>();
			this.mMechanicSkelDataAsset = new MechanicSkelDataAsset[100];
			this.mUnitSkelDataAsset = new Dictionary<string, UnitSkelDataAsset>();
			this.mPlayerSkinPixelsMaster = new Dictionary<string, Color[]>();
		}

		public static SpineResource Instance { get; set; }

		public void Reset()
		{
			// Unit entries hold the skeletons that monster, NPC and stall entries only reference,
			// so each shared skeleton is unloaded once, here. Passing false keeps the materials
			// loaded and releases the textures, atlases and skeleton data.
			foreach (UnitSkelDataAsset unitSkelDataAsset in this.mUnitSkelDataAsset.Values)
			{
				if (unitSkelDataAsset.SkelDataAsset != null)
				{
					this.UnloadSkeletonDataAsset(unitSkelDataAsset.SkelDataAsset, false);
					unitSkelDataAsset.SkelDataAsset = null;
				}
				if (unitSkelDataAsset.EffectSkelDataAsset != null)
				{
					this.UnloadSkeletonDataAsset(unitSkelDataAsset.EffectSkelDataAsset, false);
				}
			}
			this.mUnitSkelDataAsset.Clear();
			// Monster and NPC entries point at unit-owned assets already released above, so their
			// slots are only cleared, and the next request starts a fresh load.
			for (int i = 0; i < this.mMonsterSkelDataAsset.Length; i++)
			{
				if (this.mMonsterSkelDataAsset[i] != null)
				{
					this.mMonsterSkelDataAsset[i] = null;
				}
			}
			for (int j = 0; j < this.mNPCSkelDataAsset.Length; j++)
			{
				if (this.mNPCSkelDataAsset[j] != null)
				{
					this.mNPCSkelDataAsset[j] = null;
				}
			}
			foreach (StallSkelDataAsset stallSkelDataAsset in this.mStallSkelDataAsset.Values)
			{
				// The skeleton is shared with the unit entry for "market", which the loop above
				// has already unloaded, so only the reference is dropped here.
				stallSkelDataAsset.SkelDataAsset = null;
			}
			this.mStallSkelDataAsset.Clear();
			// Mechanic and effect skeletons bypass the unit cache and belong to their entry alone,
			// so they are unloaded here together with their materials.
			for (int k = 0; k < this.mMechanicSkelDataAsset.Length; k++)
			{
				MechanicSkelDataAsset mechanicSkelDataAsset = this.mMechanicSkelDataAsset[k];
				if (mechanicSkelDataAsset != null)
				{
					if (mechanicSkelDataAsset.SkelDataAsset != null)
					{
						this.UnloadSkeletonDataAsset(mechanicSkelDataAsset.SkelDataAsset, true);
					}
					this.mMechanicSkelDataAsset[k] = null;
				}
			}
			for (int l = 0; l < this.mEffectSkelDataAsset.Length; l++)
			{
				EffectSkelDataAsset effectSkelDataAsset = this.mEffectSkelDataAsset[l];
				if (effectSkelDataAsset != null)
				{
					if (effectSkelDataAsset.SkelDataAsset != null)
					{
						this.UnloadSkeletonDataAsset(effectSkelDataAsset.SkelDataAsset, true);
					}
					this.mEffectSkelDataAsset[l] = null;
				}
			}
			// Each lazily loaded fixed asset is unloaded and nulled, so its getter loads it again
			// from Resources on the next call.
			if (this.mDummySkelDataAsset != null)
			{
				this.UnloadSkeletonDataAsset(this.mDummySkelDataAsset, false);
				this.mDummySkelDataAsset = null;
			}
			if (this.mDummyAnimatorController != null)
			{
				Resources.UnloadAsset(this.mDummyAnimatorController);
				this.mDummyAnimatorController = null;
			}
			if (this.mPlayerSkelDataAsset != null)
			{
				this.UnloadSkeletonDataAsset(this.mPlayerSkelDataAsset, false);
				this.mPlayerSkelDataAsset = null;
			}
			if (this.mPlayerAnimatorController != null)
			{
				Resources.UnloadAsset(this.mPlayerAnimatorController);
				this.mPlayerAnimatorController = null;
			}
			if (this.mPlayerEffectSkelDataAsset != null)
			{
				this.UnloadSkeletonDataAsset(this.mPlayerEffectSkelDataAsset, false);
				this.mPlayerEffectSkelDataAsset = null;
			}
			if (this.mPlayerEffectAnimatorController != null)
			{
				Resources.UnloadAsset(this.mPlayerEffectAnimatorController);
				this.mPlayerEffectAnimatorController = null;
			}
			if (this.mLogoSkelDataAsset != null)
			{
				this.UnloadSkeletonDataAsset(this.mLogoSkelDataAsset, false);
				this.mLogoSkelDataAsset = null;
			}
			if (this.mWarpSkelDataAsset != null)
			{
				this.UnloadSkeletonDataAsset(this.mWarpSkelDataAsset, false);
				this.mWarpSkelDataAsset = null;
			}
			if (this.mFocusTargetSkelDataAsset != null)
			{
				this.UnloadSkeletonDataAsset(this.mFocusTargetSkelDataAsset, false);
				this.mFocusTargetSkelDataAsset = null;
			}
			if (this.mNPCStatusAsset != null)
			{
				this.UnloadSkeletonDataAsset(this.mNPCStatusAsset, false);
				this.mNPCStatusAsset = null;
			}
			this.mPlayerSkinPixelsMaster.Clear();
		}

		/// <summary>
		/// Walks every atlas of the skeleton. For each material it releases the main texture and,
		/// when unloadMaterial is true, the material itself. It then releases the atlas, and the
		/// skeleton asset last, after all its atlases have been read. A null skel throws
		/// NullReferenceException.
		/// </summary>
		public void UnloadSkeletonDataAsset(SkeletonDataAsset skel, bool unloadMaterial = false)
		{
			foreach (AtlasAsset atlasAsset in skel.atlasAssets)
			{
				foreach (Material material in atlasAsset.materials)
				{
					Resources.UnloadAsset(material.mainTexture);
					if (unloadMaterial)
					{
						Resources.UnloadAsset(material);
					}
				}
				Resources.UnloadAsset(atlasAsset);
			}
			Resources.UnloadAsset(skel);
		}

		/// <summary>
		/// Synchronous loader for assets under Resources. For bundles/game_bundle/warp/teleport it
		/// loads the texture at that path plus teleport_Atlas, teleport_SkeletonData and
		/// teleport_Material beside it. It then wires the material into the atlas and the atlas
		/// into the returned skeleton.
		/// </summary>
		public SkeletonDataAsset LoadSkeletonDataAsset(string path)
		{
			Texture2D texture = (Texture2D)Resources.Load(path, typeof(Texture2D));
			// text is the last path segment; with no slash LastIndexOf gives -1 and the whole path
			// is used.
			string text = path.Substring(path.LastIndexOf("/") + 1);
			AtlasAsset atlasAsset = (AtlasAsset)Resources.Load(path + "_Atlas", typeof(AtlasAsset));
			SkeletonDataAsset skeletonDataAsset = (SkeletonDataAsset)Resources.Load(path + "_SkeletonData", typeof(SkeletonDataAsset));
			Material material = (Material)Resources.Load(path + "_Material", typeof(Material));
			// Without a single _Material asset, numbered pages are tried. The first material is
			// path_text with the base texture, then path_text2 with texture path2, path_text3 with
			// path3, and so on. The loop stops at the first missing material, so a gap in the
			// numbering ends the page list.
			if (material == null)
			{
				List<Material> list = new List<Material>();
				material = (Material)Resources.Load(path + "_" + text, typeof(Material));
				int num = 1;
				while (material != null)
				{
					material.SetTexture("_MainTex", texture);
					list.Add(material);
					num++;
					material = (Material)Resources.Load(path + "_" + text + num, typeof(Material));
					texture = (Texture2D)Resources.Load(path + num, typeof(Texture2D));
				}
				atlasAsset.materials = list.ToArray();
			}
			else
			{
				material.SetTexture("_MainTex", texture);
				atlasAsset.materials = new Material[]
				{
					material
				};
			}
			// Scale is forced to 1 and the atlas list is replaced with just this atlas, whatever
			// the imported asset held.
			skeletonDataAsset.scale = 1f;
			skeletonDataAsset.atlasAssets = new AtlasAsset[]
			{
				atlasAsset
			};
			return skeletonDataAsset;
		}

		/// <summary>
		/// Loads the bundle at path through SystemResource, then runs the extraction coroutine on
		/// BaseGame.Instance, since SpineResource itself derives from nothing that can host
		/// coroutines. callNames turns the bundle's file name into the asset names to extract, and
		/// callback receives the skeletons, controllers and db text.
		/// </summary>
		public void LoadSkeletonDataAssetAsync(string path, Func<string, string[]> callNames, Action<SkeletonDataAsset[], RuntimeAnimatorController[], string> callback)
		{
			SystemResource.Instance.LoadAssetBundleAsync(path, delegate(AssetBundle asset)
			{
				BaseGame.BaseGame.Instance.StartCoroutine(this.LoadSkeletonDataAssetAsyncSub(path, callNames, callback, asset));
			});
		}

		/// <summary>
		/// Each yield waits for one AssetBundleRequest to finish before its asset is read. A name
		/// whose png is missing is skipped entirely, so the result arrays can be shorter than names
		/// and only hold entries for names that had a texture.
		/// </summary>
		private IEnumerator LoadSkeletonDataAssetAsyncSub(string path, Func<string, string[]> callNames, Action<SkeletonDataAsset[], RuntimeAnimatorController[], string> callback, AssetBundle asset)
		{
			string fileName = path.Substring(path.LastIndexOf("/") + 1);
			string[] names = callNames(fileName);
			List<SkeletonDataAsset> skels = new List<SkeletonDataAsset>();
			List<RuntimeAnimatorController> ctrls = new List<RuntimeAnimatorController>();
			foreach (string name in names)
			{
				AssetBundleRequest loader;
				Texture2D texture;
				yield return loader = asset.LoadAssetAsync<Texture2D>(name + ".png");
				if ((texture = (loader.asset as Texture2D)) != null)
				{
					yield return loader = asset.LoadAssetAsync<AtlasAsset>(name + "_Atlas");
					AtlasAsset atlasAsset = loader.asset as AtlasAsset;
					yield return loader = asset.LoadAssetAsync<SkeletonDataAsset>(name + "_SkeletonData");
					SkeletonDataAsset skelDataAsset = loader.asset as SkeletonDataAsset;
					Material material = null;
					List<Material> materials = new List<Material>();
					// A single _Material is used as stored, without setting its texture. Otherwise
					// pages follow the synchronous pattern inside the bundle: for name bat,
					// bat_bat pairs with bat.png and bat_bat2 with bat2.png, until a material is
					// missing.
					yield return loader = asset.LoadAssetAsync<Material>(name + "_Material");
					if ((material = (loader.asset as Material)) != null)
					{
						// Each material taken from the bundle is handed to MaterialResource as
						// soon as it is loaded.
						MaterialResource.Instance.AddMaterial(material);
						materials.Add(material);
					}
					else
					{
						yield return loader = asset.LoadAssetAsync<Material>(name + "_" + name);
						material = (loader.asset as Material);
						MaterialResource.Instance.AddMaterial(material);
						int i = 1;
						while (material != null)
						{
							material.SetTexture("_MainTex", texture);
							materials.Add(material);
							i++;
							yield return loader = asset.LoadAssetAsync<Material>(name + "_" + name + i);
							material = (loader.asset as Material);
							MaterialResource.Instance.AddMaterial(material);
							yield return loader = asset.LoadAssetAsync<Texture2D>(name + i + ".png");
							texture = (loader.asset as Texture2D);
						}
						atlasAsset.materials = materials.ToArray();
					}
					// The controller may be null when the bundle has none; it is added anyway so
					// ctrls stays index-aligned with skels.
					yield return loader = asset.LoadAssetAsync<RuntimeAnimatorController>(name + "AnimatorController");
					RuntimeAnimatorController ctrl = loader.asset as RuntimeAnimatorController;
					skelDataAsset.scale = 1f;
					skelDataAsset.atlasAssets = new AtlasAsset[]
					{
						atlasAsset
					};
					skels.Add(skelDataAsset);
					ctrls.Add(ctrl);
				}
			}
			AssetBundleRequest dbLoader;
			// The optional db text asset is read last, and a missing one is passed on as an empty
			// string. The bundle is freed before the callback runs, so everything is extracted
			// first.
			yield return dbLoader = asset.LoadAssetAsync<TextAsset>("db");
			TextAsset textAsset = dbLoader.asset as TextAsset;
			SystemResource.Instance.FreeAssetBundle(asset);
			callback(skels.ToArray(), ctrls.ToArray(), (textAsset != null) ? textAsset.text : string.Empty);
			yield break;
		}

		/// <summary>
		/// Linear scan of the NPC table. The id is unboxed as double before the int cast, so the
		/// decoded rows must hold ids as double; returns null when no row has the id.
		/// </summary>
		private Hashtable GetNPCData(int id)
		{
			foreach (object obj in this.mNPCDataList)
			{
				Hashtable hashtable = (Hashtable)obj;
				if ((int)((double)hashtable["id"]) == id)
				{
					return hashtable;
				}
			}
			return null;
		}

		/// <summary>
		/// Same scan as GetNPCData, over the mechanic table.
		/// </summary>
		private Hashtable GetMechanicData(int id)
		{
			foreach (object obj in this.mMechanicDataList)
			{
				Hashtable hashtable = (Hashtable)obj;
				if ((int)((double)hashtable["id"]) == id)
				{
					return hashtable;
				}
			}
			return null;
		}

		/// <summary>
		/// Same scan as GetNPCData, over the stall table.
		/// </summary>
		private Hashtable GetStallData(int id)
		{
			foreach (object obj in this.mStallDataList)
			{
				Hashtable hashtable = (Hashtable)obj;
				if ((int)((double)hashtable["id"]) == id)
				{
					return hashtable;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns true when the caller has to wait: a load was started or is still running, and
		/// callback is queued on the entry. Returns false when the entry is already loaded and
		/// callback, if any, ran before returning. The entry is stored in its slot before the load
		/// starts, so calls arriving mid-load take the Loading branch instead of starting a second
		/// load.
		/// </summary>
		public bool GetNPCAssetAsync(int id, Action<NPCSkelDataAsset> callback = null)
		{
			int index = id - 1;
			NPCSkelDataAsset npcskelDataAsset = this.mNPCSkelDataAsset[index];
			bool result = false;
			if (npcskelDataAsset == null)
			{
				Hashtable npcdata = this.GetNPCData(id);
				string file = (string)npcdata["file"];
				npcskelDataAsset = new NPCSkelDataAsset();
				this.mNPCSkelDataAsset[index] = npcskelDataAsset;
				npcskelDataAsset.Skin = (string)npcdata["skin"];
				npcskelDataAsset.Loading = true;
				// Adding a null callback leaves the event unchanged, so callers may omit it.
				npcskelDataAsset.Callback += callback;
				int monsterId = 0;
				if (npcdata.ContainsKey("monsterid"))
				{
					monsterId = (int)((double)npcdata["monsterid"]);
				}
				// A nonzero monsterid loads the NPC from the monster folder without a prefix;
				// otherwise it loads from npc/ with NPC_. For file X that is bundle monster/X with
				// asset X, or npc/X with asset NPC_X. Units are cached by file only, so an NPC and
				// a monster naming the same file share one entry.
				this.GetUnitAssetAsync((monsterId != 0) ? "monster/" : "npc/", file, (monsterId != 0) ? string.Empty : "NPC_", delegate(UnitSkelDataAsset unit)
				{
					npcskelDataAsset.SkelDataAsset = unit.SkelDataAsset;
					npcskelDataAsset.AnimatorController = unit.AnimatorController;
					npcskelDataAsset.EffectSkelDataAsset = unit.EffectSkelDataAsset;
					npcskelDataAsset.Loading = false;
					npcskelDataAsset.Call();
				});
				result = true;
			}
			else if (npcskelDataAsset.Loading)
			{
				npcskelDataAsset.Callback += callback;
				result = true;
			}
			else if (callback != null)
			{
				callback(npcskelDataAsset);
			}
			return result;
		}

		/// <summary>
		/// Same scan as GetNPCData, over the monster table.
		/// </summary>
		private Hashtable GetMonsterData(int id)
		{
			foreach (object obj in this.mMonsterDataList)
			{
				Hashtable hashtable = (Hashtable)obj;
				if ((int)((double)hashtable["id"]) == id)
				{
					return hashtable;
				}
			}
			return null;
		}

		/// <summary>
		/// Same three-state scheme as GetNPCAssetAsync, except that a first call returns
		/// GetUnitAssetAsync's result. That result is false when the unit was already cached,
		/// because the completion delegate, and with it the callback, then ran before returning.
		/// </summary>
		public bool GetMonsterAssetAsync(int id, Action<MonsterSkelDataAsset> callback = null)
		{
			int index = id - 1;
			MonsterSkelDataAsset monsterSkelDataAsset = this.mMonsterSkelDataAsset[index];
			bool result = false;
			if (monsterSkelDataAsset == null)
			{
				Hashtable monsterData = this.GetMonsterData(id);
				string file = (string)monsterData["file"];
				monsterSkelDataAsset = new MonsterSkelDataAsset();
				this.mMonsterSkelDataAsset[index] = monsterSkelDataAsset;
				monsterSkelDataAsset.Skin = (string)monsterData["skin"];
				// size is stored as a string in the table and parsed, with 1 when the key is
				// missing; "1.5" gives Size 1.5.
				monsterSkelDataAsset.Size = ((!monsterData.ContainsKey("size")) ? 1f : float.Parse((string)monsterData["size"]));
				monsterSkelDataAsset.Loading = true;
				monsterSkelDataAsset.Callback += callback;
				result = this.GetUnitAssetAsync("monster/", file, string.Empty, delegate(UnitSkelDataAsset unit)
				{
					monsterSkelDataAsset.SkelDataAsset = unit.SkelDataAsset;
					monsterSkelDataAsset.AnimatorController = unit.AnimatorController;
					monsterSkelDataAsset.EffectSkelDataAsset = unit.EffectSkelDataAsset;
					monsterSkelDataAsset.Loading = false;
					monsterSkelDataAsset.Call();
				});
			}
			else if (monsterSkelDataAsset.Loading)
			{
				monsterSkelDataAsset.Callback += callback;
				result = true;
			}
			else
			{
				result = false;
				if (callback != null)
				{
					callback(monsterSkelDataAsset);
				}
			}
			return result;
		}

		/// <summary>
		/// Every stall shares the single market unit from stall/market; stalls differ only by Skin
		/// and, for an index above 0, a signboard texture. Return values follow
		/// GetMonsterAssetAsync.
		/// </summary>
		public bool GetStallAssetAsync(int index, Action<StallSkelDataAsset> callback = null)
		{
			StallSkelDataAsset stallSkelDataAsset = null;
			if (this.mStallSkelDataAsset.ContainsKey(index))
			{
				stallSkelDataAsset = this.mStallSkelDataAsset[index];
			}
			bool result = false;
			if (stallSkelDataAsset == null)
			{
				Hashtable stallData = this.GetStallData(index);
				stallSkelDataAsset = new StallSkelDataAsset();
				this.mStallSkelDataAsset[index] = stallSkelDataAsset;
				stallSkelDataAsset.Skin = (string)stallData["skin"];
				stallSkelDataAsset.Loading = true;
				stallSkelDataAsset.Callback += callback;
				result = this.GetUnitAssetAsync("stall/", "market", string.Empty, delegate(UnitSkelDataAsset unit)
				{
					stallSkelDataAsset.SkelDataAsset = unit.SkelDataAsset;
					stallSkelDataAsset.AnimatorController = unit.AnimatorController;
					stallSkelDataAsset.EffectSkelDataAsset = unit.EffectSkelDataAsset;
					// Index 0 gets no signboard. Otherwise the market bundle is loaded again
					// synchronously to fetch <skin>.png and is freed right after.
					if (index > 0)
					{
						AssetBundle assetBundle = SystemResource.Instance.LoadAssetBundle("stall/market");
						stallSkelDataAsset.SignBoardTexture = assetBundle.LoadAsset<Texture2D>(stallSkelDataAsset.Skin + ".png");
						SystemResource.Instance.FreeAssetBundle(assetBundle);
					}
					stallSkelDataAsset.Loading = false;
					stallSkelDataAsset.Call();
				});
			}
			else if (stallSkelDataAsset.Loading)
			{
				stallSkelDataAsset.Callback += callback;
				result = true;
			}
			else
			{
				result = false;
				if (callback != null)
				{
					callback(stallSkelDataAsset);
				}
			}
			return result;
		}

		/// <summary>
		/// Shared loader keyed by file name alone, without folder or prefix. The first request adds
		/// a Loading entry before the bundle load starts, and later requests during loading are
		/// queued on it. Requests after completion get callback invoked synchronously, which is
		/// when false is returned; callback must not be null on that path.
		/// </summary>
		public bool GetUnitAssetAsync(string path, string file, string prefix, Action<UnitSkelDataAsset> callback)
		{
			UnitSkelDataAsset unitSkelDataAsset = null;
			if (this.mUnitSkelDataAsset.ContainsKey(file))
			{
				unitSkelDataAsset = this.mUnitSkelDataAsset[file];
			}
			bool result = false;
			if (unitSkelDataAsset == null)
			{
				unitSkelDataAsset = new UnitSkelDataAsset();
				unitSkelDataAsset.Loading = true;
				unitSkelDataAsset.Callback += callback;
				this.mUnitSkelDataAsset.Add(file, unitSkelDataAsset);
				// The bundle path is path + file, and the only asset name extracted is prefix +
				// file.
				this.LoadSkeletonDataAssetAsync(path + file, (string name) => new string[]
				{
					prefix + name
				}, delegate(SkeletonDataAsset[] skels, RuntimeAnimatorController[] ctrls, string db)
				{
					unitSkelDataAsset.SkelDataAsset = skels[0];
					// These files use the shared NPC controller instead of their own.
					if (file == "main" || file == "knight" || file == "AlcisStormway" || file == "ArinaGriffiths" || file == "Blackhood" || file == "Kinnexreynolds" || file == "LamerDurham" || file == "Lrvine" || file == "Robot" || file == "Spokesman" || file == "Stormway_Guard" || file == "Townsman" || file == "dunguard" || file == "coachman" || file == "malic" || file == "mila" || file == "pipin" || file == "tok")
					{
						unitSkelDataAsset.AnimatorController = this.GetNPCAnimatorController();
					}
					else
					{
						unitSkelDataAsset.AnimatorController = ctrls[0];
					}
					unitSkelDataAsset.EffectSkelDataAsset = ((skels.Length != 2) ? null : skels[1]);
					// Each material of the first atlas gets its shader looked up again by name,
					// replacing the reference from the bundle with the one Shader.Find returns in
					// the running player.
					foreach (Material material in unitSkelDataAsset.SkelDataAsset.atlasAssets[0].materials)
					{
						material.shader = Shader.Find(material.shader.name);
					}
					// Loading is cleared before Call, so a callback that asks for the same file
					// again is served at once. While Loading is still set, such a request would be
					// added to the event that Call clears afterwards, and would never run.
					unitSkelDataAsset.Loading = false;
					unitSkelDataAsset.Call();
				});
				result = true;
			}
			else if (unitSkelDataAsset.Loading)
			{
				unitSkelDataAsset.Callback += callback;
				result = true;
			}
			else
			{
				callback(unitSkelDataAsset);
			}
			return result;
		}

		public bool GetMechanicAssetAsync(int id, Action<MechanicSkelDataAsset> callback)
		{
			int index = id - 1;
			MechanicSkelDataAsset mechanicSkelDataAsset = this.mMechanicSkelDataAsset[index];
			bool result = false;
			if (mechanicSkelDataAsset == null)
			{
				Hashtable mechanicData = this.GetMechanicData(id);
				mechanicSkelDataAsset = new MechanicSkelDataAsset();
				mechanicSkelDataAsset.Loading = true;
				mechanicSkelDataAsset.Callback += callback;
				mechanicSkelDataAsset.Skin = (string)mechanicData["skin"];
				// sizeX and sizeY are parsed from strings, each defaulting to 1 when absent.
				mechanicSkelDataAsset.SizeX = ((!mechanicData.ContainsKey("sizeX")) ? 1f : float.Parse((string)mechanicData["sizeX"]));
				mechanicSkelDataAsset.SizeY = ((!mechanicData.ContainsKey("sizeY")) ? 1f : float.Parse((string)mechanicData["sizeY"]));
				this.mMechanicSkelDataAsset[index] = mechanicSkelDataAsset;
				string file = (string)mechanicData["file"];
				this.LoadSkeletonDataAssetAsync("mechanic/" + file, (string name) => new string[]
				{
					name
				}, delegate(SkeletonDataAsset[] skels, RuntimeAnimatorController[] ctrls, string db)
				{
					mechanicSkelDataAsset.SkelDataAsset = skels[0];
					// Only the first material of the first atlas gets the Hidden/Spine/Bones
					// shader.
					mechanicSkelDataAsset.SkelDataAsset.atlasAssets[0].materials[0].shader = Shader.Find("Hidden/Spine/Bones");
					mechanicSkelDataAsset.Loading = false;
					mechanicSkelDataAsset.Call();
				});
				result = true;
			}
			else if (mechanicSkelDataAsset.Loading)
			{
				mechanicSkelDataAsset.Callback += callback;
			}
			else
			{
				callback(mechanicSkelDataAsset);
			}
			return result;
		}

		/// <summary>
		/// Effects are addressed by id alone: id 7 loads bundle effect/7 and extracts asset 7,
		/// since callNames receives the last path segment. Return values follow
		/// GetMechanicAssetAsync.
		/// </summary>
		public bool GetEffectAssetAsync(int id, Action<EffectSkelDataAsset> callback)
		{
			int index = id - 1;
			EffectSkelDataAsset effectSkelDataAsset = this.mEffectSkelDataAsset[index];
			bool result = false;
			if (effectSkelDataAsset == null)
			{
				effectSkelDataAsset = new EffectSkelDataAsset();
				effectSkelDataAsset.Loading = true;
				effectSkelDataAsset.Callback += callback;
				this.mEffectSkelDataAsset[index] = effectSkelDataAsset;
				this.LoadSkeletonDataAssetAsync("effect/" + id, (string name) => new string[]
				{
					name
				}, delegate(SkeletonDataAsset[] skels, RuntimeAnimatorController[] ctrls, string db)
				{
					effectSkelDataAsset.EffectData = new Dictionary<string, EffectData>();
					// The bundle's db text is a JSON array of settings keyed by name. Hashtable
					// returns null for missing keys, giving Attach true, Slot empty and Layer
					// FRONT unless layer is back. For {name: hit, layer: back}, entry hit gets
					// Attach true, Slot empty and Layer BACK; a repeated name keeps the last row.
					foreach (object obj in (ArrayList)Libraries.JSON.JsonDecode(db))
					{
						Hashtable hashtable = (Hashtable)obj;
						string key = (string)hashtable["name"];
						EffectData effectData = new EffectData();
						effectData.Attach = ((hashtable["attach"] == null) ? true : (bool)hashtable["attach"]);
						effectData.Slot = ((hashtable["slot"] == null) ? string.Empty : (string)hashtable["slot"]);
						effectData.Layer = ((hashtable["layer"] != null && (string)hashtable["layer"] == "back") ? Game.GameBundle.DataModel.EffectLayer.BACK : Game.GameBundle.DataModel.EffectLayer.FRONT);
						effectSkelDataAsset.EffectData[key] = effectData;
					}
					effectSkelDataAsset.SkelDataAsset = skels[0];
					// As with mechanics, only the first material's shader is replaced, here with
					// Spine/Skeleton.
					effectSkelDataAsset.SkelDataAsset.atlasAssets[0].materials[0].shader = Shader.Find("Spine/Skeleton");
					effectSkelDataAsset.Loading = false;
					effectSkelDataAsset.Call();
				});
				result = true;
			}
			else if (effectSkelDataAsset.Loading)
			{
				effectSkelDataAsset.Callback += callback;
			}
			else
			{
				callback(effectSkelDataAsset);
			}
			return result;
		}

		/// <summary>
		/// The fixed assets below load synchronously from Resources on first use and stay cached in
		/// their field until it is cleared.
		/// </summary>
		public SkeletonDataAsset GetDummyAsset()
		{
			if (this.mDummySkelDataAsset == null)
			{
				this.mDummySkelDataAsset = this.LoadSkeletonDataAsset("bundles/game_bundle/dummy/dummy");
			}
			return this.mDummySkelDataAsset;
		}

		public RuntimeAnimatorController GetDummyAnimatorController()
		{
			if (this.mDummyAnimatorController == null)
			{
				this.mDummyAnimatorController = Resources.Load<RuntimeAnimatorController>("bundles/game_bundle/dummy/DummyController");
			}
			return this.mDummyAnimatorController;
		}

		public SkeletonDataAsset GetPlayerAsset()
		{
			if (this.mPlayerSkelDataAsset == null)
			{
				this.mPlayerSkelDataAsset = this.LoadSkeletonDataAsset("bundles/game_bundle/player/Avatar");
			}
			return this.mPlayerSkelDataAsset;
		}

		public RuntimeAnimatorController GetPlayerAnimatorController()
		{
			if (this.mPlayerAnimatorController == null)
			{
				this.mPlayerAnimatorController = Resources.Load<RuntimeAnimatorController>("bundles/game_bundle/player/AvatarAnimatorController");
			}
			return this.mPlayerAnimatorController;
		}

		/// <summary>
		/// Loads the same avatar controller path as GetPlayerAnimatorController but caches it in a
		/// separate field; GetUnitAssetAsync hands it to the files listed there.
		/// </summary>
		public RuntimeAnimatorController GetNPCAnimatorController()
		{
			if (this.mNPCAnimatorController == null)
			{
				this.mNPCAnimatorController = Resources.Load<RuntimeAnimatorController>("bundles/game_bundle/player/AvatarAnimatorController");
			}
			return this.mNPCAnimatorController;
		}

		public SkeletonDataAsset GetPlayerEffectAsset()
		{
			if (this.mPlayerEffectSkelDataAsset == null)
			{
				this.mPlayerEffectSkelDataAsset = this.LoadSkeletonDataAsset("bundles/game_bundle/player_effect/effect");
			}
			return this.mPlayerEffectSkelDataAsset;
		}

		public RuntimeAnimatorController GetPlayerEffectAnimatorController()
		{
			if (this.mPlayerEffectAnimatorController == null)
			{
				this.mPlayerEffectAnimatorController = Resources.Load<RuntimeAnimatorController>("bundles/game_bundle/player_effect/EffectAnimatorController");
			}
			return this.mPlayerEffectAnimatorController;
		}

		/// <summary>
		/// Returns a new copy of the avatar texture on every call, so the caller can change its
		/// pixels without touching the loaded asset; copies are not cached here.
		/// </summary>
		public Texture2D CreatePlayerTexture()
		{
			return UnityEngine.Object.Instantiate<Texture2D>((Texture2D)Resources.Load("bundles/game_bundle/player/Avatar", typeof(Texture2D)));
		}

		public SkeletonDataAsset GetLogoAsset()
		{
			if (this.mLogoSkelDataAsset == null)
			{
				this.mLogoSkelDataAsset = this.LoadSkeletonDataAsset("bundles/game_bundle/interface/ixtador/IXTADOR");
			}
			return this.mLogoSkelDataAsset;
		}

		public SkeletonDataAsset GetWarpAsset()
		{
			if (this.mWarpSkelDataAsset == null)
			{
				this.mWarpSkelDataAsset = this.LoadSkeletonDataAsset("bundles/game_bundle/warp/teleport");
			}
			return this.mWarpSkelDataAsset;
		}

		public SkeletonDataAsset GetCheckpointAsset()
		{
			if (this.mCheckpointSkelDataAsset == null)
			{
				this.mCheckpointSkelDataAsset = this.LoadSkeletonDataAsset("bundles/game_bundle/checkpoint/checkpoint");
			}
			return this.mCheckpointSkelDataAsset;
		}

		public SkeletonDataAsset GetFocusTargetAsset()
		{
			if (this.mFocusTargetSkelDataAsset == null)
			{
				this.mFocusTargetSkelDataAsset = this.LoadSkeletonDataAsset("bundles/game_bundle/target/Target");
			}
			return this.mFocusTargetSkelDataAsset;
		}

		public SkeletonDataAsset GetNPCStatusAsset()
		{
			if (this.mNPCStatusAsset == null)
			{
				this.mNPCStatusAsset = this.LoadSkeletonDataAsset("bundles/game_bundle/npc_status/NPC_Status");
			}
			return this.mNPCStatusAsset;
		}

		public const float DEFAULT_SKELTON_SCALE = 1f;

		private ArrayList mMonsterDataList;

		private ArrayList mNPCDataList;

		private ArrayList mStallDataList;

		private ArrayList mMechanicDataList;

		/// <summary>
		/// Slot k holds the entry for id k + 1, and a non-null slot is either still Loading or
		/// complete.
		/// </summary>
		private MonsterSkelDataAsset[] mMonsterSkelDataAsset;

		private NPCSkelDataAsset[] mNPCSkelDataAsset;

		private EffectSkelDataAsset[] mEffectSkelDataAsset;

		private MechanicSkelDataAsset[] mMechanicSkelDataAsset;

		private Dictionary<int, StallSkelDataAsset> mStallSkelDataAsset;

		/// <summary>
		/// Keyed by file name only; its entries own the skeletons that monster, NPC and stall
		/// entries reference.
		/// </summary>
		private Dictionary<string, UnitSkelDataAsset> mUnitSkelDataAsset;

		private Dictionary<string, Color[]> mPlayerSkinPixelsMaster;

		private Dictionary<string, Material> mMapSpineMaterialData;

		private SkeletonDataAsset mDummySkelDataAsset;

		private RuntimeAnimatorController mDummyAnimatorController;

		private SkeletonDataAsset mPlayerSkelDataAsset;

		private RuntimeAnimatorController mPlayerAnimatorController;

		private RuntimeAnimatorController mNPCAnimatorController;

		private SkeletonDataAsset mPlayerEffectSkelDataAsset;

		private RuntimeAnimatorController mPlayerEffectAnimatorController;

		private SkeletonDataAsset mLogoSkelDataAsset;

		private SkeletonDataAsset mWarpSkelDataAsset;

		private SkeletonDataAsset mCheckpointSkelDataAsset;

		private SkeletonDataAsset mFocusTargetSkelDataAsset;

		private SkeletonDataAsset mNPCStatusAsset;
	}
}
