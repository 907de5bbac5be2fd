/*
 * Runs the map menu, whose two toggles switch between the minimap panel and the world map panel.
 * Create registers both toggles in a ToggleManager, and its OnSelect handler hides one child panel
 * and shows the other. The choice is kept in mCurrentId so that OnHidePanel closes the right
 * child. Init binds the QuestFollow packet event to OnOpenMinimapFromWolrdMap, which shows this
 * panel and dispatches EVENT_OPEN_MINI_MAP with the map name. Create must run before any open
 * call, and Init must run before Destroy, which clears the binder that Init creates.
 */
using System;
using BaseUI;
using UnityEngine;
using UnityEngine.UI;
using BaseGame;
using Libraries;
using Game.GameBundle.Controller;
using Game.GameBundle.Network;
using Game.GameBundle.Scene;
using Game.GameBundle.DataModel.Player;

namespace Game.GameBundle.UI.Map
{
	public class MapPanel : BaseUIPanel
	{
		/// <summary>
		/// EVENT_OPEN_MINI_MAP is dispatched with the map name as its one argument, and listeners
		/// read it from arguments[0].
		/// </summary>
		public const int EVENT_OPEN_MINI_MAP = 10;
		public const int EVENT_OPEN_WORLD_MAP = 11;
		public const int EVENT_CLOSE_MAP = 12;

		public const int MINI_MAP_MANU = 0;
		public const int WORLD_MAP_MANU = 1;

		[UIPath("WorldMapPosition")]
		GameObject mWorldMapPosition;

		[UIPath("MiniMap")]
		Toggle mMiniMap;
		[UIPath("WolrdMap")]
		Toggle mWorldMap;

		MapScene mMapScene;

		public PacketController cPacket;

		PacketBinder mPacketBinder;

		ToggleManager mListMapMenu;

		int mCurrentId;

		public MapPanel() { }

		public override void Create()
		{
			mListMapMenu = new ToggleManager(false);
			mListMapMenu.Add(MINI_MAP_MANU, mMiniMap);
			mListMapMenu.Add(WORLD_MAP_MANU, mWorldMap);
			mListMapMenu.OnSelect += OnSelect;
		}

		public override void Init(params System.Object[] arguments)
		{
			PacketEvent Event = cPacket.GetPacketEvent();
			mPacketBinder = cPacket.CreateBinder();

			mMapScene = GetScene<MapScene>();

			mPacketBinder.Add<Action<String>>("QuestFollow", Event.QuestFollow, OnOpenMinimapFromWolrdMap);
		}

		void OnSelect(int id)
		{
			mMapScene.OnSoundActive(1013);
			// Remembered so that OnHidePanel closes the panel that this selection opened.
			mCurrentId = id;
			switch (id)
			{
				case MINI_MAP_MANU:
					GetPanel<WorldmapPanel>().OnClosePanel();
					GetPanel<MinimapPanel>().OnShow();
					break;
				case WORLD_MAP_MANU:
					GetPanel<MinimapPanel>().Hide();
					// The world map panel is given the world position of the WorldMapPosition
					// anchor to place itself.
					GetPanel<WorldmapPanel>().ShowFromMapPanel(mWorldMapPosition.transform.position);
					break;
			}
		}

		public void OnHidePanel()
		{
			switch (mCurrentId)
			{
				case MINI_MAP_MANU:
					GetPanel<MinimapPanel>().Hide();
					break;
				case WORLD_MAP_MANU:
					GetPanel<WorldmapPanel>().OnClosePanel();
					break;
			}

			Hide();
		}

		public override void Hide()
		{
			base.Hide();
		}

		public override void Show()
		{
			base.Show();
		}

		public void OnOpenMinimap()
		{
			Show();
			// The toggle group is reset with First and the minimap is then selected directly, so
			// its panel is shown even if the toggle raises no event.
			mListMapMenu.First();
			OnSelect(MINI_MAP_MANU);
		}

		public void OnOpenMinimapFromWolrdMap(String mapname)
		{
			Show();
			mListMapMenu.First();
			Dispatch(EVENT_OPEN_MINI_MAP, mapname);
		}

		private void OnOpenMinimapFromQuestFollow(String mapname)
		{
			Show();
			mListMapMenu.First();
			Dispatch(EVENT_OPEN_MINI_MAP, mapname);
		}

		void Clear()
		{
		}

		public override void Destroy()
		{
			mPacketBinder.Clear();
			base.Destroy();
		}
	}
}
