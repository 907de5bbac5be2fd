/*
 * Draws a map image with unit icons in two layouts: a full view that can show any named map
 * (Display), and a compact view of the current map that follows the player (DisplayForMiniMenu).
 * Both layouts clear the old icons, set the map sprite, call cPacket.MiniMapSpawn and add the
 * player's own spot. Spawn and unspawn packet events then add, move or remove MapIcon entries
 * keyed by unit id plus unit type. Tile coordinates are projected onto the map image with a
 * diamond-shaped transform scaled by mSize over the map height. In the compact view a timed update
 * moves the player icon, and in the full view the frame can be dragged within fixed bounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BaseUI;
using UnityEngine;
using UnityEngine.UI;
using BaseGame;
using Game.GameBundle.Controller;
using Game.GameBundle.Network;
using Game.GameBundle.Scene;
using Game.GameBundle.Map;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.UI.Statusbar.Party;
using Service;
using Game.GameBundle.DataModel.Unit;
using Components;
using UnityEngine.EventSystems;

namespace Game.GameBundle.UI.Map
{
	public class MinimapPanel : BaseUIPanel
	{
		[UIPath("Minimap")]
		GameObject mObjectMinimap;
		[UIPath("Minimap/MapPositionForSize256")]
		GameObject mMapPositionForSize256;
		[UIPath("Minimap/MapPositionForSize512")]
		GameObject mMapPositionForSize512;
		[UIPath("Minimap/Frame")]
		Image mMapBorder;
		[UIPath("Minimap/Frame/Border/Map")]
		Image mMinimap;
		[UIPath("MapName/Text")]
		GameObject mMapName;
		[UIPath("MapName/Text")]
		Text mMapNameText;
		[UIPath("MinimapForMinimenu")]
		GameObject mObjectMinimapF;
		[UIPath("MinimapForMinimenu/ZoomButton")]
		Button mZoomButton;
		[UIPath("MinimapForMinimenu/ZoomButton")]
		Image mZoomImg;
		[UIPath("MinimapForMinimenu/")]
		GameObject mCenter;
		[UIPath("MinimapForMinimenu/Frame/Map")]
		Image mMinimapForMiniMap;
		[UIPath("MinimapForMinimenu/QuestionButton")]
		Button mQuestionButton;

		public PacketController cPacket;

		PacketBinder mPacketBinder;
		/// <summary>
		/// Holds the latest monster area packet until the next Display or DisplayForMiniMenu draws
		/// it once and sets it back to null.
		/// </summary>
		PacketMinimapMonsterArea mPacketMiniMapMobArea;

		MapPanel mMapPanel;

		/// <summary>
		/// The pixel side of the drawn map: the texture height in the full view and a fixed 340 in
		/// the compact view. Clear sets it to 0.
		/// </summary>
		int mSize;

		/// <summary>
		/// Keys are the unit id followed by the UnitType name, so a player with id 42 gives
		/// "42PLAYER". A spawn with an existing key moves that icon instead of adding a new one.
		/// </summary>
		Dictionary<string, MapIcon> mMapIcons;

		/// <summary>
		/// Set when the full view shows a map other than the current one; OnSpawnUnit then ignores
		/// player packets.
		/// </summary>
		bool isOtherMap;
		bool isFollowQuest;
		/// <summary>
		/// True while the compact view is active. It decides which map image new icons are parented
		/// to, and it starts player tracking in AddPlayerSpot.
		/// </summary>
		bool isMiniMenuPanel;
		/// <summary>
		/// The world position of the draggable frame at Init, restored when the panel hides or a
		/// warp opens another map.
		/// </summary>
		Vector3 FixPositionMap;
		/// <summary>
		/// The offset between the frame and the pointer, taken at drag start so that the frame
		/// keeps its grab point while it is dragged.
		/// </summary>
		Vector3 mDelta;
		MapScene mMapScene;
		string mPlayerkeyicon;
		float mTime;
		bool mRun;
		Vector3 Center;
		/// <summary>
		/// The tile-to-pixel scale set by the most recent OnSpawnUnit and reused by OnUpdate.
		/// </summary>
		float delta;

		public MinimapPanel() { }

		public override void Create()
        {
      
		}

		public override void Init(params System.Object[] arguments)
		{
			mMapScene = GetScene<MapScene>();

			PacketEvent Event = cPacket.GetPacketEvent();

			mPacketBinder = cPacket.CreateBinder();
			mPacketBinder.Add<Action<PacketMinimapUnit>>("MinimapSpawn", Event.MinimapSpawn, OnSpawnUnit);
			mPacketBinder.Add<Action<int, UnitType>>("MinimapUnspawn", Event.MinimapUnspawn, OnUnspawnUnit);
			mPacketBinder.Add<Action>("MinimapRemoveParty", Event.MinimapRemoveParty, OnRemoveParty);
			mPacketBinder.Add<Action<PacketMinimapMonsterArea>>("MinimapMonsterArea", Event.MinimapMonsterArea, OnMinimapMonsterArea);

			// On a map change the update loop stops, and after the load the compact view is
			// rebuilt if it was active, then again with the player's spot once the player spawns.
			mMapScene.AddListener(MapScene.EVENT_LOAD_MAP_BEGIN, OnChangeMapBegin);
			mScene.AddListener(MapScene.EVENT_LOAD_MAP_END, OnLoadMapEnd);
			mMapScene.AddListener(MapScene.EVENT_PLAYER_SPAWN, OnLoadMapEnd);

			// mMapPanel must already refer to the map menu here, or Init fails on this call.
			mMapPanel.AddListener(MapPanel.EVENT_OPEN_MINI_MAP, OnOpenMinimap);
			mMapPanel.AddListener(MapPanel.EVENT_CLOSE_MAP, OnCloseMapPanel);

			GetPanel<PartyStatusBarPanel>().AddListener(PartyStatusBarPanel.EVENT_PARTY_STATUS, OnPartyStatus);

			mQuestionButton.onClick.AddListener(() =>
			{
				// Flips whether warp icons show their target map names. Init sets it to true.
				IsNextMapName = IsNextMapName ? false : true;
				if (mWarpIconList.Count > 0)
				{
					for (int i = 0; i < mWarpIconList.Count; i++)
					{
						mWarpIconList[i].SetActiveMapName(IsNextMapName);
					}
				}
			});

			mZoomButton.onClick.AddListener(() =>
			{
				// When zoomed, the compact map is shrunk to half size while the icons are scaled
				// to 1.4. The button sprite switches between minus and plus, and SetMapIconScale
				// affects only icons stored in mMapIcons.
				if (IsZoom)
				{
					mMinimapForMiniMap.rectTransform.localScale = new Vector3(1, 1);
					SetMapIconScale(1f);
					mZoomImg.sprite = UIResource.Instance.GetInterfaceSprite("button_minus");
					IsZoom = false;
				}
				else
				{
					mMinimapForMiniMap.rectTransform.localScale = new Vector3(0.5f, 0.5f);
					SetMapIconScale(1.4f);
					mZoomImg.sprite = UIResource.Instance.GetInterfaceSprite("button_plus");
					IsZoom = true;
				}
			});


			mMapIcons = new Dictionary<String, MapIcon>();

			var touch = mMapBorder.gameObject.AddComponent<TouchEventComponent>();
			touch.OnBeginDragLisenter += OnBegintouchMapBorder;
			touch.OnDragLisenter += OntouchMapBorder;
			touch.OnEndDragLisenter += OnEndtouchMapBorder;

			FixPositionMap = mMapBorder.transform.position;
			Center = mCenter.gameObject.transform.position;

			IsNextMapName = true;
			// Clear and the question button both read this list, so it must exist before either
			// one runs.
			mWarpIconList = new List<MapIcon>();

		}

		private void OnBegintouchMapBorder(TouchEventComponent touch, PointerEventData evt)
		{
			// Stores the frame position minus the pointer position so that OntouchMapBorder can
			// add it back to each new pointer position.
			mDelta = mMapBorder.transform.localPosition - touch.GetPositionFromScreen(evt);
		}

		private void OnLoadMapEnd(int evt, params System.Object[] arguments)
		{
			// Only the compact view is rebuilt after a load or a player spawn; the full view is
			// left as it is.
			if (!isMiniMenuPanel) return;
			OnShowFromMiniMenu();
		}

		private void OnChangeMapBegin(int evt, params System.Object[] arguments)
		{
			RemoveOnUpdate(OnUpdate);
			mRun = false;
		}

		private void OntouchMapBorder(TouchEventComponent touch, PointerEventData evt)
		{
			// Each axis is moved only when the frame's current local coordinate plus the new one
			// lies within -225..225 on x and -300..300 on y. ReScope then clamps the result.
			float minX = -225;
			float maxX = 225;

            float minY = -300;
			float maxY = 300;

			Vector3 pos = touch.GetPositionFromScreen(evt) + mDelta;

			if (minX <= mMapBorder.transform.localPosition.x + pos.x)
			{
				if (mMapBorder.transform.localPosition.x + pos.x <= maxX)
				{
					mMapBorder.transform.localPosition = new Vector3(pos.x, mMapBorder.transform.localPosition.y, mMapBorder.transform.localPosition.z);
				}
			}

            if (minY <= mMapBorder.transform.localPosition.y + pos.y)
			{
				if (mMapBorder.transform.localPosition.y + pos.y <= maxY)
				{
					mMapBorder.transform.localPosition = new Vector3(mMapBorder.transform.localPosition.x, pos.y, mMapBorder.transform.localPosition.z);
				}
			}

			ReScope();
		}

		private void OnEndtouchMapBorder(TouchEventComponent touch, PointerEventData evt)
		{
			ReScope();
		}

		/// <summary>
		/// Clamps the frame's local position to x in -225..225 and y in -300..300. The checks read
		/// pos as it was captured before any write.
		/// </summary>
		private void ReScope()
		{
			float minX = -225;
			float maxX = 225;

            float minY = -300;
			float maxY = 300;

			Vector3 pos = mMapBorder.transform.localPosition;

			if (pos.x < minX)
			{
				mMapBorder.transform.localPosition = new Vector3(minX, pos.y, pos.z);
			}

			if (pos.x > maxX)
			{
				mMapBorder.transform.localPosition = new Vector3(maxX, pos.y, pos.z);
			}

			if (pos.y < minY)
			{
				mMapBorder.transform.localPosition = new Vector3(pos.x, minY, pos.z);
			}

			if (pos.y > maxY)
			{
				mMapBorder.transform.localPosition = new Vector3(pos.x, maxY, pos.z);
			}
		}

		private void OnRemoveParty()
		{
		}

		private void OnUnspawnUnit(int id, UnitType type)
		{
			// Built the same way as the keys in OnSpawnUnit. The local player's own icon is never
			// removed here, and a player unspawn is ignored while there is no player.
			String key = id.ToString() + type.ToString();

			if (type == UnitType.PLAYER)
			{
				Player player = GetScene<MapScene>().GetPlayer();
				if (player == null) return;
				if (player.Id == id) return;
			}
			if (mMapIcons.ContainsKey(key))
			{
				mMapIcons[key].Destroy();
				mMapIcons.Remove(key);
			}
		}

		private void OnOpenMinimap(int evt, params System.Object[] arguments)
		{
			// The map name dispatched by the map menu with EVENT_OPEN_MINI_MAP.
			String map = (String)arguments[0];
            Display(map);
			Show();
		}

		private void OnCloseMapPanel(int evt, params System.Object[] arguments)
		{
			Hide();
		}

		public void OnShow()
		{
			// The full view is moved to the last sibling so it draws above its siblings, while the
			// compact view is moved to the first sibling so it draws below them.
			Object.transform.SetAsLastSibling();
			MapWorld mapworld = GetScene<MapScene>().cMap.GetMapWorld();
			// When the current map has no name, nothing is redrawn and the panel shows its
			// previous content.
			if (mapworld.Name != null && mapworld.Name != String.Empty)
			{
				Display(mapworld.Name);
			}
			Show();
		}

		public void OnShowFromMiniMenu()
		{
			Object.transform.SetAsFirstSibling();
			MapWorld mapworld = GetScene<MapScene>().cMap.GetMapWorld();
			if (mapworld.Name != null && mapworld.Name != String.Empty)
			{
				// mHeight is taken from the live map's tile height here, while Display reads it
				// from the map data table.
				mHeight = mapworld.MapTile.Height;
				DisplayForMiniMenu(mapworld.Name);
			}
			Object.SetActive(true);
		}   

		public override void Show()
		{
			base.Show();
		}

		public void OnHidePanel()
		{
			// Cleared first so that OnLoadMapEnd stops rebuilding the compact view after the panel
			// closes.
			isMiniMenuPanel = false;
			if (IsShow())
			{
				// Only a visible panel calls MiniMapEnd, puts the frame back at its Init position
				// and stops tracking.
				cPacket.MiniMapEnd();
				mMapBorder.transform.position = FixPositionMap;
				mRun = false;
			}

			Hide();
		}

		public override void Hide()
		{
			base.Hide();
		}

		private void OnMinimapMonsterArea(PacketMinimapMonsterArea MonsterArea)
		{
			mPacketMiniMapMobArea = MonsterArea;
		}

		public void AddPlayerSpot(String map)
		{
		
			var player = GetScene<MapScene>().GetPlayer();
			if (player == null) return;

			// Builds a self packet from the player's current tile and sends it through
			// OnSpawnUnit, so the player icon uses the same key and placement as other units.
			var packet = new PacketMinimapPlayer();
			packet.Id = player.Id;
			packet.Type = UnitType.PLAYER;
			packet.X = player.Tile.x;
            packet.Y = player.Tile.y;
            packet.IsSelf = true;
			OnSpawnUnit(packet);

			// In the compact view this also starts OnUpdatePlayer, which sends a fresh self packet
			// every 0.15 seconds.
			if (isMiniMenuPanel)
			{
				mPlayerkeyicon = player.Id.ToString() + UnitType.PLAYER.ToString();
				mRun = true;
				mTime = 0;
				AddOnUpdate(OnUpdatePlayer);
			}
		}

		private int mHeight;
		private void Display(string map)
		{
			// Player packets are skipped later when the displayed map is not the one the player is
			// on.
			isOtherMap = map != GetScene<MapScene>().cMap.GetMapWorld().Name;

			// Clear runs first and resets isMiniMenuPanel, so the icons added below are parented
			// to the full-view map.
			Clear();

			mObjectMinimapF.SetActive(false);
			mObjectMinimap.SetActive(true);
			mMapName.SetActive(true);

			var mini = Service.MapResource.Instance.GetMinimap(map);
			var minidata = Service.MapResource.Instance.GetMinimapData(map);

			if (mini != null)
			{
				// The texture height sets the square display size. A size of 256 uses one anchor
				// position, and any other size uses the 512 anchor.
				mSize = mini.texture.height;
				mMinimap.rectTransform.sizeDelta = new Vector3(mSize, mSize);

                if(mSize == 256) mMinimap.transform.position = mMapPositionForSize256.transform.position;
				else mMinimap.transform.position = mMapPositionForSize512.transform.position;

                mMinimap.sprite = mini;

				var mapData = Service.MapResource.Instance.GetMapData(map);
				Hashtable tile = (Hashtable)mapData["tile"];
				// The height is read as a double from the parsed map data and truncated to an int.
				// It is the divisor in the tile projection, so it must be set before MiniMapSpawn
				// and AddPlayerSpot.
				mHeight = (int)((double)tile["height"]);

				cPacket.MiniMapSpawn(map);
				AddPlayerSpot(map);
				
				// minidata is shown as the map title. A fixed fallback text is used when it is
				// null, and a different one when the minimap image is missing.
				if (minidata != null)
				{
					mMapNameText.text = minidata;
				}
				else
				{
                    mMapNameText.text = "แผนที่ไม่มีชื่อ";
				}
			}
			else
			{
				mMapNameText.text = "ไม่พบไฟล์แผนที่";			
			}

			// A pending monster area is drawn once and then dropped, even when the image was
			// missing.
			if (mPacketMiniMapMobArea != null)
			{
				OnSpawnMonsterArea();
				mPacketMiniMapMobArea = null;
			}
		}

		private void DisplayForMiniMenu(string map)
		{


			// The compact view always shows the current map, so player packets are accepted.
			isOtherMap = false;
			Clear();
			// Set after Clear, because Clear resets it, so that AddPlayerSpot and OnSpawnUnit put
			// icons on the compact map and start tracking.
			isMiniMenuPanel = true;

			mObjectMinimap.SetActive(false);
			mObjectMinimapF.SetActive(true);
			mMapName.SetActive(false);

			var mini = Service.MapResource.Instance.GetMinimap(map);
			var minidata = Service.MapResource.Instance.GetMinimapData(map);

			if (mini != null)
			{
				// The size is a fixed 340 whatever the texture size. mHeight must already be set
				// by OnShowFromMiniMenu.
				mSize = 340;
				mMinimapForMiniMap.rectTransform.sizeDelta = new Vector3(mSize, mSize);
				mMinimapForMiniMap.sprite = mini;


          
                cPacket.MiniMapSpawn(map);

				AddPlayerSpot(map);
			}

			if (mPacketMiniMapMobArea != null)
			{
				OnSpawnMonsterArea();
				mPacketMiniMapMobArea = null;
			}
		}

		private void Clear()
		{
			isMiniMenuPanel = false;
			mRun = false;
			mSize = 0;

			mMinimap.sprite = null;
			mMinimapForMiniMap.sprite = null;

			// Children are collected first and destroyed afterwards, so no object is destroyed
			// while its parent's children are being enumerated.
			List<GameObject> children = new List<GameObject>();
			foreach (Transform t in mMinimap.gameObject.transform)
			{
				children.Add(t.gameObject);
			}
			foreach (Transform t in mMinimapForMiniMap.gameObject.transform)
			{
				children.Add(t.gameObject);
			}

			children.ForEach(child => GameObject.Destroy(child));

			// Icon objects are children of either map image and are destroyed above, so the
			// dictionary only needs emptying. Warp icons also get MapIcon.Destroy.
			mMapIcons.Clear();
			if (mWarpIconList.Count > 0)
			{
				for (int i = 0; i < mWarpIconList.Count; i++)
				{
					mWarpIconList[i].Destroy();
				}
				mWarpIconList.Clear();
			}
		}

		private bool IsNextMapName;
		private bool IsZoom;
		private List<MapIcon> mWarpIconList;

		private void OnPartyStatus(int evt, params System.Object[] arguments)
		{
		}

		private void OnSpawnMonsterArea()
		{
			var packet = new PacketMinimapUnit();
			packet.Id = 0;
			packet.Type = UnitType.MONSTER;
			// The area becomes one icon at the centre of its rectangle; for example, x1 10 and x2
			// 30 give X 20.
			packet.X = (mPacketMiniMapMobArea.x1 + mPacketMiniMapMobArea.x2) / 2;
			packet.Y = (mPacketMiniMapMobArea.y1 + mPacketMiniMapMobArea.y2) / 2;

			// Uses the same projection as OnSpawnUnit with a local scale. The icon's size is the
			// centre coordinates times three times that scale, and the icon is always placed on
			// the full-view image.
			float delta = mSize / 2f / mHeight;
			float unitPosX = (packet.Y - packet.X) * delta;
			float unitPosY = ((packet.X * -1) * delta) + (packet.Y * -1) * delta;

			delta *= 3f;
			float mmW = packet.X * delta;
			float mmH = packet.Y * delta;

			MapIcon mapIcon = new MapIcon(packet);
			mapIcon.Object.transform.SetParent(mMinimap.gameObject.transform);
			mapIcon.Object.transform.localPosition = new Vector2(unitPosX + (mSize / 2), unitPosY);
			mapIcon.SetSize(mmW, mmH);
		}

		private void OnSpawnUnit(PacketMinimapUnit unit)
		{
			if (unit is PacketMinimapPlayer && isOtherMap)
			{
				return;
			}

			// Tile (x, y) maps to px = (y - x)·d + mSize/2 and py = -(x + y)·d, where d =
			// mSize/2/mHeight. For example, mSize 256 and mHeight 64 give d = 2, so tile (10, 20)
			// lands at (148, -60).
			delta = mSize / 2f / mHeight;
			float unitPosX = (unit.Y - unit.X) * delta;
			float unitPosY = ((unit.X * -1) * delta) + (unit.Y * -1) * delta;

			String key = unit.Id.ToString() + unit.Type.ToString();
			// An existing key only moves its icon, and in the compact view also rescales it to the
			// current zoom.
			if (mMapIcons.ContainsKey(key))
			{
				MapIcon mapIcon = mMapIcons[key];
				mapIcon.Object.transform.localPosition = new Vector2(unitPosX + (mSize / 2), unitPosY);
				if (isMiniMenuPanel)
				{
					var scale = IsZoom ? 1.4f : 1f;
					mapIcon.Object.transform.localScale = new Vector2(scale, scale);
				}
			}
			else
			{
				MapIcon mapIcon = new MapIcon(unit);
				if (isMiniMenuPanel)
				{
					mapIcon.Object.transform.SetParent(mMinimapForMiniMap.gameObject.transform);
					mapIcon.Object.transform.localPosition = new Vector2(unitPosX + (mSize / 2), unitPosY);
					var scale = IsZoom ? 1.4f : 1f;
					mapIcon.Object.transform.localScale = new Vector2(scale, scale);

					// Warp icons in the compact view are kept in a list so that the question
					// button can toggle their map names.
					if (unit.Type == UnitType.WARP)
					{
						mapIcon.SetActiveMapName(IsNextMapName);
						mWarpIconList.Add(mapIcon);
					}
				}
				else
				{
					mapIcon.Object.transform.SetParent(mMinimap.gameObject.transform);
					mapIcon.Object.transform.localPosition = new Vector2(unitPosX + (mSize / 2), unitPosY);
					// Only full-view icons forward MapIcon.EVENT_CLICK to OnNextMap, letting a warp
					// open its target map.
					mapIcon.AddListener(MapIcon.EVENT_CLICK, OnNextMap);
				}
				mMapIcons.Add(key, mapIcon);
			}
		}

		private void SetMapIconScale(float scale)
		{
			foreach(var item in mMapIcons.Values)
			{
				item.Object.transform.localScale = new Vector2(scale,scale);
			}
		}

		private void SetPlayerInCenter()
		{
			// Shifts the compact map by the gap between the Center anchor and the player icon, so
			// the icon lands on Center.
			if (mMapIcons.ContainsKey(mPlayerkeyicon))
			{
				MapIcon mapIcon = mMapIcons[mPlayerkeyicon];

				Vector3 IconPosition = mapIcon.Object.transform.position;

				float PositionX = mMinimapForMiniMap.transform.position.x + (Center.x - IconPosition.x);
				float PositionY = mMinimapForMiniMap.transform.position.y + (Center.y - IconPosition.y);

				mMinimapForMiniMap.transform.position = new Vector3(PositionX, PositionY);
			}
		}

		private void OnNextMap(int evt, params System.Object[] arguments)
		{
			// The dragged frame is reset first, and arguments[0] is turned into the map name
			// passed to Display.
			mMapBorder.transform.position = FixPositionMap;
			Display(arguments[0].ToString());
		}

		public void ContinueOnUpdate()
		{
			// Tracking resumes only while the panel is shown.
			if (IsShow())
			{
				mRun = true;
				AddOnUpdate(OnUpdatePlayer);
			}
		}

		public void RemoveUpdate()
		{
			// Only clears the flag; OnUpdatePlayer unregisters itself on its next call.
			mRun = false;
		}

		public void OnUpdate()
		{
			// Every 0.3 seconds this moves the player icon using the stored delta and shifts the
			// compact map so the icon sits on Center. When mRun is false it resets the timer and
			// unregisters itself.
			if (mRun)
			{
				mTime += Time.deltaTime;
				if (mTime >   0.3f)
				{
					
					Player player = GetScene<MapScene>().GetPlayer();
					float unitPosX = (player.Tile.y - player.Tile.x) * delta;
					float unitPosY = ((player.Tile.x * -1) * delta) + (player.Tile.y * -1) * delta;

					if (mMapIcons.ContainsKey(mPlayerkeyicon))
					{
						MapIcon mapIcon = mMapIcons[mPlayerkeyicon];
						mapIcon.Object.transform.localPosition = new Vector2(unitPosX + (mSize / 2), unitPosY);

						Vector3 IconPosition = mapIcon.Object.transform.position;

						float PositionX = mMinimapForMiniMap.transform.position.x + (Center.x - IconPosition.x);
						float PositionY = mMinimapForMiniMap.transform.position.y + (Center.y - IconPosition.y);

						iTween.MoveTo(mMinimapForMiniMap.gameObject, new Vector3(PositionX, PositionY), 0.25f);
						mMinimapForMiniMap.transform.position = new Vector3(PositionX, PositionY);
					}


					mTime = 0;
				}
			}
			else
			{
				mTime = 0;
				RemoveOnUpdate(OnUpdate);
			}
		}

		public void OnUpdatePlayer()
		{
			// Every 0.15 seconds this rebuilds a self packet from the player's tile and passes it
			// to OnSpawnUnit, which moves the existing icon. It shares mTime with OnUpdate.
			if (mRun)
			{
				mTime += Time.deltaTime;
				if (mTime > 0.15f)
				{
					Player player = GetScene<MapScene>().GetPlayer();


					var packet = new PacketMinimapPlayer();
					packet.Id = player.Id;
					packet.Type = UnitType.PLAYER;
					packet.X = player.Tile.x;
					packet.Y = player.Tile.y;
					packet.IsSelf = true;

					OnSpawnUnit(packet);

					mTime = 0;
				}
			}
			else
			{
				mTime = 0;
				RemoveOnUpdate(OnUpdatePlayer);
			}
		}

		private void OnUnSpawnUnit(int evt, params System.Object[] arguments)
		{
		}

		public override void Destroy()
		{
			// Icons are destroyed and the binder is cleared before base.Destroy. Both mMapIcons
			// and mPacketBinder are created in Init, so Init must have run before Destroy.
			foreach (MapIcon mapIcon in mMapIcons.Values)
			{
				mapIcon.Destroy();
			}
			mMapIcons.Clear();
			mPacketBinder.Clear();

			base.Destroy();
		}
	}
}
