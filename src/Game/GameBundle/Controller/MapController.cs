/*
 * Builds and removes the single current MapWorld. Unit types carrying MapWorldUnitRegister, except
 * Decorate, are gathered from LoadDependencyInjection events and added to every world built later.
 * Create replaces any existing world and starts background music, while CreateMapScene does
 * neither. Both announce the new world with LoadMapComplete.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.Collections.Generic;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Decorate;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.Map;
using BaseGame;
using Libraries;

namespace Game.GameBundle.Controller
{
	public class MapController : BaseController
	{
		private ServerController cServer;
		private MapWorld mMapWorld;
		private List<Type> mUnitTypeList;
		
		public MapController (IBundle bd) : base(bd)
		{
			mUnitTypeList = new List<Type>();
		}
		public override void OnListener ()
		{
			// Must be registered before LoadController dispatches the types, or they are missed
			// and worlds get no unit types.
			mBundle.AddListener((int)SystemEvent.LoadDependencyInjection, OnLoadDependencyInjection);
		}
		public override void OnDestroy ()
		{
			Destroy();
		}
		
		private void OnLoadDependencyInjection(int evt, object[] arguments)
		{
			Type type = (Type)arguments[0];
			// The true argument makes the lookup include inherited attributes.
			var attributeList = type.GetCustomAttributes(typeof(MapWorldUnitRegister), true);
			if (attributeList.Length == 0) return;
			if (type == typeof(Decorate)) return;
			mUnitTypeList.Add(type);
		}
		
		public MapWorld GetMapWorld()
		{
			return mMapWorld;
		}
		
		private GameObject mSoundEffect;
		public void Create(string name)
		{
			Destroy();
			mMapWorld = new MapWorld(name);
			foreach (var type in mUnitTypeList)
				mMapWorld.AddUnitType(type, false);

			// The camera clear colour follows the stage colour, which is stored as an ARGB
			// integer.
			Camera.main.backgroundColor = ColorConvert.FromARGBInt(mMapWorld.ColorStage);
			
			int soundIndex;
			// The listed city maps use sound index 13 and every other map uses 14. The clip loads
			// asynchronously and plays in the callback.
			if (name == "rolan_city_commercial" || 
			    name == "rolan_city_market" || 
			    name == "rolan_city_square" || 
			    name == "rolan_city_resident" || 
			    name == "rolan_city_government" || 
			    name == "rolan_city_tavern" || 
			    name == "rolan_city_industrial" ||
			    name == "rolan_city_southgate")
			{
				soundIndex = 13;
			} else {
				soundIndex = 14;
			}
			Service.SoundResource.Instance.LoadSoundAsyncBGM(soundIndex, (sound) => {
				Service.SoundResource.Instance.PlaySoundBGM(sound.Sound);
			});
			
			mBundle.Dispatch((int)SystemEvent.LoadMapComplete, mMapWorld);
		}
		
		public void CreateMapScene(string name)
		{
			mMapWorld = new MapWorld(name);
			foreach (var type in mUnitTypeList)
				mMapWorld.AddUnitType(type, false);
			
			Camera.main.backgroundColor = ColorConvert.FromARGBInt(mMapWorld.ColorStage);
			
			mBundle.Dispatch((int)SystemEvent.LoadMapComplete, mMapWorld);
		}
		
		/// <summary>
		/// Hide and Show need a world built by Create or CreateMapScene, because Destroy leaves the
		/// field null.
		/// </summary>
		public void Hide()
		{
			mMapWorld.Hide();
		}
		
		public void Show()
		{
			mMapWorld.Show();
		}
		
		public void Destroy()
		{
			if(mMapWorld != null)
			{
				mMapWorld.Destroy();
				mMapWorld = null;
			}
		}
		
		/// <summary>
		/// Labels each tile with its x,y and Order at its screen point. Screen y counts from the
		/// bottom and GUI y from the top, so y is flipped. The shared label style is restored after
		/// each label.
		/// </summary>
		void OnGUI()
		{
			if (mMapWorld == null)
				return;
			for (int i = 0; i < mMapWorld.MapTile.Width * mMapWorld.MapTile.Height; ++i)
			{
				Tile tile = mMapWorld.MapTile.Tiles[i];
				Vector3 point = Camera.main.WorldToScreenPoint(tile.Point);
				point = new Vector3(point.x, Screen.height - point.y, point.z);
				string data = tile.x + "," + tile.y + "(" + tile.Order + ")";
				int size = GUI.skin.label.fontSize;
				Color color = GUI.skin.label.normal.textColor;
				GUI.skin.label.fontSize = 8;
				GUI.skin.label.normal.textColor = Color.black;
				Vector2 vector = GUI.skin.label.CalcSize(new GUIContent(data));
				Rect rect = new Rect(point.x - vector.x / 2.0F, point.y + vector.y / 2.0F, vector.x, vector.y);
				GUI.Label(rect, data);
				GUI.skin.label.fontSize = size;
				GUI.skin.label.normal.textColor = color;
			}
		}
	}
}
