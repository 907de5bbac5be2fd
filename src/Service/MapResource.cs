/*
 * Loads map-related tables (decorations, checkpoints, map points, minimap names) once at
 * construction and serves texture atlases, map data and minimap sprites from asset bundles. Map
 * and decoration atlases share one cache keyed by the requested name. Each atlas is built from a
 * texture and an XML descriptor in the same bundle, using a material cloned through
 * MaterialResource. Reset destroys the cached materials and unloads their textures, and later
 * requests rebuild them.
 */
using UnityEngine;
using System.Collections;
using Libraries.Starling;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using Libraries;
using BaseGame;

namespace Service
{
	public class MapResource
	{
		#region Properties

		public static MapResource Instance {
			get ;
			set ;
		}

		/// <summary>
		/// Holds atlases from both GetMapTextureAtlas and GetDecorateTextureAtlas in one
		/// dictionary, so a name already cached by either method returns that atlas.
		/// </summary>
		private Dictionary<string, TextureAtlas> mTextures;

		#endregion Properties

		#region Methods

		private DecorateData[] 			mDecorateDataList;
		private CheckpointData[]		mCheckpointDataList;
		private MappointData[]			mMapPointDataList;
		
		private Dictionary<string, string> mMinimapList;

		// Constructors (1) 

		public MapResource ()
		{
			if (Instance == null) {
				Instance = this;
			}

			mTextures = new Dictionary<string, Libraries.Starling.TextureAtlas> ();

			LoadDecorateData ();
			LoadCheckpointData ();
			LoadMinimapData ();
			LoadMappointData ();
		}

		public void Reset ()
		{
			// DestroyImmediate makes these materials compare equal to null, which is what
			// MaterialResource.Refresh prunes from its list.
			foreach(KeyValuePair<string, TextureAtlas> kvp in mTextures) {
				Material material = kvp.Value.Material;
				Resources.UnloadAsset(material.mainTexture);
				UnityEngine.Object.DestroyImmediate(material);
			}

			mTextures.Clear ();
		}

		public Hashtable GetMapData (string name)
		{
			AssetBundle asset = SystemResource.Instance.LoadAssetBundle ("map/data/" + name);
			string data = asset.LoadAsset<TextAsset> (name).text;
			// Unload(true) also destroys the loaded TextAsset; its text was already copied into
			// data before this call.
			asset.Unload (true);

			return (Hashtable)JSON.JsonDecode (data);
		}

		public TextureAtlas CreateTextureAtlasFromAssetBundle (string path)
		{
			return CreateTextureAtlasFromAssetBundle (path, null);
		}

		public TextureAtlas CreateTextureAtlasFromAssetBundle (string path, Material attachmentMaterial)
		{
			string fileName = SystemResource.Instance.GetFileNameFromPath (path);
			AssetBundle asset = SystemResource.Instance.LoadAssetBundle (path);

			Texture2D texture = asset.LoadAsset<Texture2D> (fileName);

			// The XML descriptor is looked up in the same bundle under the texture's file name
			// plus .xml.
			TextAsset textAsset = asset.LoadAsset<TextAsset> (fileName + ".xml");
			XmlDocument xml = new XmlDocument();
			xml.Load(new StringReader (textAsset.text));

			Material material = attachmentMaterial;
			// Without a supplied material, a fresh copy of the shared map material is created and
			// registered in MaterialResource's list.
			if (attachmentMaterial == null) {
				material = MaterialResource.Instance.CreateMapMaterial (fileName);
			}

			material.SetTexture ("_MainTex", texture);
            Resources.UnloadAsset (textAsset);
            // Unload(false) keeps the texture loaded, so the material still references it after
            // the bundle is freed.
            asset.Unload (false);

			return new TextureAtlas (material, xml);
		}

		public TextureAtlas GetMapTextureAtlas (string name)
		{
			TextureAtlas textureAtlas;
			if (! mTextures.TryGetValue (name, out textureAtlas)) {
				// The bundle path uses the lower-cased name while the cache key keeps the caller's
				// casing, so names differing only by case load separate atlases.
				textureAtlas = CreateTextureAtlasFromAssetBundle ("map/textures/" + name.ToLower());
				mTextures.Add(name, textureAtlas);
			}

			return textureAtlas;
		}

		public TextureAtlas GetDecorateTextureAtlas (string name)
		{
			TextureAtlas textureAtlas;
			if (! mTextures.TryGetValue (name, out textureAtlas)) {
				textureAtlas = CreateTextureAtlasFromAssetBundle ("map/decorates/" + name.ToLower());
				mTextures.Add(name, textureAtlas);
			}

			return textureAtlas;
		}

		private void LoadDecorateData ()
		{
			AssetBundle asset = SystemResource.Instance.LoadAssetBundle ("map/decorate_db");
			string data = asset.LoadAsset<TextAsset> ("decorate_db").text;
			ArrayList dataList = (ArrayList)JSON.JsonDecode (data);
			asset.Unload (true);

			mDecorateDataList = new DecorateData[dataList.Count];
			for (int i = 0; i < dataList.Count; ++i) {
				Hashtable item = (Hashtable)dataList[i];
				DecorateData decorateData = new DecorateData ();
				decorateData.Id = (int)(double)item["id"];
				decorateData.WidthLeft = (int)(double)item["widthLeft"];
				decorateData.WidthRight = (int)(double)item["widthRight"];
				decorateData.Height = (int)(double)item["height"];
				decorateData.PivotX = (int)(double)item["pivotX"];
				decorateData.PivotY = (int)(double)item["pivotY"];
				
				// Stored at Id - 1, so ids must run from 1 to Count; ids 1, 2 and 3 fill slots 0,
				// 1 and 2.
				mDecorateDataList[decorateData.Id - 1] = decorateData;
			}
		}

		private void LoadMappointData ()
		{
			string data = SystemResource.Instance.GetFileDbData ("mappoint_db");
			ArrayList dataList = (ArrayList)JSON.JsonDecode (data);
			
			mMapPointDataList = new MappointData[dataList.Count];
			for (int i = 0; i < dataList.Count; ++i) {
				Hashtable item = (Hashtable)dataList[i];
				MappointData mappointData = new MappointData ();
				mappointData.Id = (int)(double)item["id"];
				mappointData.Name = (string)item["name"];

				float xx = (float)(double)item["x"];
				float yy = (float)(double)item["y"];
				mappointData.Position = new Vector3(xx, yy);

				// Map points are stored by list position, so GetMapPointData takes a zero-based
				// index, unlike the id-based checkpoint and decoration getters.
				mMapPointDataList[i] = mappointData;
			}
		}

		private void LoadCheckpointData ()
		{
			string data = SystemResource.Instance.GetFileDbData ("check_point_db");
			ArrayList dataList = (ArrayList)JSON.JsonDecode (data);
		
			mCheckpointDataList = new CheckpointData[dataList.Count];
			for (int i = 0; i < dataList.Count; ++i) {
				Hashtable item = (Hashtable)dataList[i];
				CheckpointData checkpointData = new CheckpointData ();
				checkpointData.Id = (int)(double)item["id"];
				checkpointData.Name = (string)item["name"];
				checkpointData.FileName = (string)item["filename"];

				float xx = (float)(double)item["x"];
				float yy = (float)(double)item["y"];
				checkpointData.Position = new Vector3(xx, yy);

				mCheckpointDataList[checkpointData.Id - 1] = checkpointData;
			}
		}

		private void LoadMinimapData ()
		{
			string data = SystemResource.Instance.GetFileDbData ("minimap_db");
			ArrayList dataList = (ArrayList)JSON.JsonDecode (data);

			mMinimapList = new Dictionary<string, string>();
			for (int i = 0; i < dataList.Count; ++i) {
				Hashtable item = (Hashtable)dataList[i];
				// Records with an empty id are skipped, and Dictionary.Add throws on a repeated
				// id.
				if((string)item["id"] == string.Empty) continue;

				mMinimapList.Add((string)item["id"], (string)item["name"]);
			}
		}

		public DecorateData GetDecorateData(int id) {
			return mDecorateDataList[id - 1];
		}

		public int GetNumberofCheckPoint() {
			return mCheckpointDataList.Length;
		}

		public int GetNumberofMapPoint() {
			return mMapPointDataList.Length;
		}

		public MappointData GetMapPointData(int id) {
			return mMapPointDataList[id];
		}

		public CheckpointData GetCheckpointData(int id) {
			return mCheckpointDataList[id - 1];
		}

		public string GetMinimapData(string id) {
			if (! mMinimapList.ContainsKey(id)) {
				return null;
			}

			return mMinimapList[id];
		}

		public Sprite GetMinimap (string mapName)
		{
			// Returns null when no minimap bundle exists for the map, before any load is
			// attempted.
			if(! SystemResource.Instance.DataFileExists("map/minimaps/" + mapName)) {
				return null;
			}

			AssetBundle asset = SystemResource.Instance.LoadAssetBundle ("map/minimaps/" + mapName);
			Sprite sprite = asset.LoadAsset<Sprite> (mapName);
			asset.Unload (false);

			return sprite;	
		}

		~MapResource () {
			Debug.Log ("~MapResource");
		}

		#endregion Methods
	}
}
