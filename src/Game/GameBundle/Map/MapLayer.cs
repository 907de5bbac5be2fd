/*
 * Builds one named layer of the map scene from parsed material data. The constructor creates an
 * empty GameObject with a mesh filter and renderer, then passes the material list to AddMaterials.
 * Each texture entry of a material becomes a child sprite through CreateObject, a light record
 * through CreateLight, or both. All entries share the running mOrder counter, so sprites get
 * increasing sorting orders and distinct names. Light records collect in Lights for other code to
 * read, while LightData and LightConfig only carry values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game.GameBundle.DataModel.Event;
using Libraries;
using Libraries.Starling;
namespace Game.GameBundle.Map
{
	/// <summary>
	/// <b>地圖層結構</b>
	/// <p>地圖層結構資料保存</p>
	/// </summary>
	public class MapLayer
	{
		#region 參數宣告
		// 層結構名稱
		private string mName;
		// Unity物件
		private GameObject mObject;
		// 世界物件
		private MapWorld mMapWorld;
		//order
		private int mOrder;
		//light
		private List<LightData> mLights;		
		#endregion

		#region 建構式
		/// <summary>
		/// 初始化 <see cref="Game.GameBundle.Map.MapLayer"/> class.
		/// </summary>
		/// <param ArrayList="name">名稱.</param>
		public MapLayer(MapWorld mapWorld, string name, ArrayList materials)
		{
			// mMapWorld has to be set before AddMaterials runs, because CreateObject reads its
			// Animator.
			mMapWorld = mapWorld;
			mName = name;
			mObject = new GameObject(name);
			mObject.AddComponent<MeshFilter>();
			mObject.AddComponent<MeshRenderer>();
			mOrder = 0;
			mLights = new List<LightData>();
			// A null list leaves the layer empty, and materials can still be added later through
			// AddMaterials.
			if (materials != null) {
				AddMaterials(materials);
			}
		}
		#endregion
		
		#region 存取子
		public string Name {
			get { return mName; }
		}
		
		public GameObject Object {
			get { return mObject; }
		}

		public int Order {
			get { return mOrder; }
			set { mOrder = value;}
		}
		#endregion
		
		#region 公開函式

		public void AddMaterials(ArrayList materials)
		{
			// Every element must be a Hashtable, or the foreach cast throws InvalidCastException.
			foreach (Hashtable material in materials) {
				AddMaterial(material);
			}
		}

        // <summary>
        /// 增加材質.
        /// </summary>
        /// <param ArrayList="material">材質數據</param>
        public void AddMaterial(Hashtable material)
        {
			// "textures" must be present and be an ArrayList; each entry may hold an image, a
			// sprite, both or neither.
			ArrayList textures = (ArrayList)material["textures"];			
			foreach (Hashtable texData in textures) {
				if (texData.ContainsKey ("image")) {
					CreateObject(texData);
				}

				if (texData.ContainsKey ("sprite")) {
					CreateLight(texData);
				}
				// The counter advances for every entry, even one with neither key. Starting from 0
				// with three entries, the sprites get sorting orders 0, 1 and 2, and the next
				// material continues from 3.
				mOrder++;
			}
		}

		/// <summary>
		/// After this call the layer can no longer build content, because CreateObject needs
		/// mMapWorld and CreateLight adds to mLights; Lights then returns null. The layer's
		/// GameObject is left as it is.
		/// </summary>
		public void Destroy(){
			mMapWorld = null;
			mLights.Clear();
			mLights = null;
		}

		#endregion

		#region 公開函數	

		public void CreateObject(Hashtable texData){
			Service.MapResource resource = Service.MapResource.Instance;
			MapAnimation animator = mMapWorld.Animator;
			// Numbers must arrive boxed as double, since unboxing straight to int would throw.
			// Each one is unboxed as double and then truncated toward zero, so 12.9 becomes 12.
			int x = (int)(double)texData["x"];
			int y = (int)(double)texData["y"];
			int scaleX = (int)(double)texData["scaleX"];
			int time = texData.ContainsKey ("timeUse") ? (int)(double)texData["timeUse"] : -1;
			string image = (string) (texData.ContainsKey("image") ? texData["image"] : null);
			int frameRate = (int)(double)texData["frameRate"];
			string textureName =  (string)texData["tag"];
			// The atlas key is the image name up to its first dot, so "trees.png" looks up
			// "trees". A name with no dot makes IndexOf return -1, and Substring then throws.
			int split = image.IndexOf('.');
			string imageName = image.Substring(0, split);
			TextureAtlas textureAtlas = resource.GetMapTextureAtlas(imageName);							
			
			// An animated atlas gets no frame name here. The object name joins the layer name, the
			// current order and the tag, e.g. "ground3rock".
			Image staringImage = new Image(mName + mOrder + textureName,
			                               textureAtlas,
			                               textureAtlas.IsAnimation ? null : textureName,
			                               0, 0); 				
			                               
			GameObject gameObject = staringImage.Object;	
			MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
			MeshRenderer meshRenderer = gameObject.GetComponent<MeshRenderer>();
			// The sorting layer is the layer's name and the order is the entry counter, so sprites
			// within one layer draw in data order.
			meshRenderer.sortingLayerName = mName;
			meshRenderer.sortingOrder = mOrder;
			
			gameObject.transform.SetParent(mObject.transform);
			// Data y grows downward, so it is negated for Unity's upward y; a negative scaleX
			// mirrors the sprite horizontally.
			gameObject.transform.position = new Vector3(x, -y, 0) * 1f;
			gameObject.transform.localScale = new Vector3(scaleX, 1, 1);
			// Only animated atlases register with the world's animator, which receives this
			// sprite's mesh filter, the tag's frames and frameRate.
			if (textureAtlas.IsAnimation) {
				animator.Add(meshFilter, textureName, frameRate, textureAtlas.GetFrames(textureName));
			} 

			// Any entry with "timeUse" is redrawn with an additive particle shader over the atlas
			// texture, tinted with the normal light colour; the -1 default marks entries without
			// that key.
			if (time != -1) {
				Material newMaterial = new Material(Shader.Find("Particles/Additive"));
				newMaterial.SetTexture("_MainTex", textureAtlas.Material.mainTexture);
				// The renderer gets its own material copy, so the tint set next affects only this
				// sprite.
				meshRenderer.sharedMaterial = new Material(newMaterial);
				meshRenderer.sharedMaterial.SetColor("_TintColor", Settings.ColorSettings.NORMAL_LIGHT_COLOR);
			}	
		}

		public void CreateLight(Hashtable texData){
			// The same double-unboxing rule as CreateObject applies here, and both scale axes come
			// from the data.
			int x = (int)(double)texData["x"];
			int y = (int)(double)texData["y"];
			int scaleX = (int)(double)texData["scaleX"];
			int scaleY = (int)(double)texData["scaleY"];
			int time = texData.ContainsKey ("timeUse") ? (int)(double)texData["timeUse"] : -1;
			GameObject light = new GameObject("light");			
			light.transform.SetParent(mObject.transform);
			light.transform.position = new Vector3(x, y, 0) * 1f;
			light.transform.localScale = new Vector3(scaleX, scaleY, 1);

			// Channels are stored from 0 to 255 and scaled into Unity's 0 to 1 range, so colorR
			// 255 gives 1 and 51 gives 0.2.
			Color color = new Color( ((float)(double)texData["colorR"])/ 255.0f, ((float)(double)texData["colorG"]) / 255.0f, ((float)(double)texData["colorB"]) / 255.0f,((float)(double)texData["colorA"]) / 255.0f);
			LightConfig config = null;
			// Only "LightCycle" entries get a wave config; for every other type, Config stays
			// null.
			if ((string)texData["type"] == "LightCycle") {
				config = new LightConfig();
				// Parsing ignores case, so "perlinnoise" matches; an unknown name throws
				// ArgumentException.
				config.WaveFunction = (Prime31.SLKWaveFunctions)System.Enum.Parse(typeof(Prime31.SLKWaveFunctions), (string)texData["waveFunction"], true); 
				config.Amplitude = (float)(double)texData["amplitude"];		
				config.Phase = (float)(double)texData["phase"];
				config.Offset = (float)(double)texData["offset"];				
				config.Frequencey = (float)(double)texData["frequency"];
			}	
			// Time is -1 when "timeUse" is absent, and the texture name comes from "sprite".
			mLights.Add(new LightData(light, time, (string)texData["sprite"], color, config));	
		}
		#endregion	

		#region 存取子
		public List<LightData> Lights {
			get {return this.mLights;}
		}
		#endregion
	}

	/// <summary>
	/// Holds one light's GameObject, timing value, sprite name, colour and optional wave settings.
	/// </summary>
	public class LightData{
		public GameObject Light;
		public LightConfig Config;
		public string TextureName;
		public int Time;
		public Color color;

		public LightData(GameObject	light, int time, string texture, Color color, LightConfig config){
			this.Light = light;		
			this.Time = time;	
			this.TextureName = texture;
			this.Config = config;
			this.color = color;
		}
		
	}

	public class LightConfig{

		/// <summary>
		/// Defaults to PerlinNoise when built directly; CreateLight always overwrites it from the
		/// data.
		/// </summary>
		public Prime31.SLKWaveFunctions WaveFunction = Prime31.SLKWaveFunctions.PerlinNoise;
		public float Offset;
		/// <summary>
		/// 振幅
		/// </summary>
		public float Amplitude;
		public float Phase;
		public float Frequencey;

	}
}
