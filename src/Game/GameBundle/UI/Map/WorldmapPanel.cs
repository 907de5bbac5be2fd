/*
 * Shows a draggable world map with two zoom levels, holding map spots and checkpoint spots, and
 * opens it either from the server's CheckpointActive packet (warp mode) or from MapPanel via
 * ShowFromMapPanel (browse mode). Init binds packet handlers. Checkpoints builds both spot
 * dictionaries and the active-point list, CheckpointInfo fills the warp list, and MapWorldQuest
 * sets quest icons. Selection is the single string mNameMapSelect, looked up first in mMapSpots
 * and then in mCheckPointSpots. Each selection handler stops the previous spot, plays the new one
 * and shifts the map so the new spot sits on mCurrentMapCenter. OnHidePanel tears down the warp
 * list and the icons recorded in mMapEvent, then restores the map's position.
 */
#region

using System;
using System.Collections.Generic;
using BaseGame;
using Components;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel.Quest;
using Game.GameBundle.Map;
using Game.GameBundle.Network;
using Game.GameBundle.Scene;
using Game.OtherBundle.UI.Npc;
using Libraries;
using Service;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace Game.GameBundle.UI.Map
{
    public class WorldmapPanel : BaseUI.BaseUIPanel
    {
        /// <summary>
        /// Values are passed as ints to SetIconShowEvent: PLAYER is 1, QUEST_SUCCEED is 2 and
        /// QUEST_UNFINISHED is 3, matching the numbers OnMapWorldQuest picks.
        /// </summary>
        public enum EventIcon
        {
            NONE,
            PLAYER,
            QUEST_SUCCEED,
            QUEST_UNFINISHED
        }

        #region Event

        /// <summary>
        /// Dispatched by OnHidePanel. It is also the event id that CheckPointInfo rows raise when
        /// tapped, carrying the row's file name in arguments[0].
        /// </summary>
        public const int EVENT_CLOSE_MAP = 10;

        /// <summary>
        /// Dispatched with the spot's map name as the argument when a map spot is tapped or the
        /// player is centred on one.
        /// </summary>
        public const int EVENT_SEND_MAP_NAME = 11;

        /// <summary>
        /// Dispatched with the checkpoint's display name from CheckpointData, not its file name.
        /// </summary>
        public const int EVENT_SEND_CHECKPOINT_NAME = 12;

        public const int EVENT_DESELECT = 13;

        /// <summary>
        /// The same events under the names DescriptionMapPanel listens to.
        /// </summary>
        public enum Event
        {
            CheckMapName = EVENT_SEND_MAP_NAME,
            CheckpointMapName = EVENT_SEND_CHECKPOINT_NAME,
            Mouseout = EVENT_DESELECT,
        }

        #endregion

        #region Variable

        private MapScene mScene;

        #endregion

        #region UI variable

        [BaseUI.UIPath("CloseButton")]
        private Button mCloseButton;

        [BaseUI.UIPath("CenterInMenu")]
        private GameObject mCenterInMenu;

        [BaseUI.UIPath("Frame")]
        private GameObject mFrame;

        [BaseUI.UIPath("Frame")]
        private Image mFrameImage;

        [BaseUI.UIPath("Frame/Border")]
        private Image mBorder;

        [BaseUI.UIPath("Frame/Map")]
        private GameObject mMap;

        [BaseUI.UIPath("CheckPointInfo")]
        private GameObject mCheckPointInfo;

        [BaseUI.UIPath("CheckPointInfo/Container")]
        private Transform mCPInfoTransfom;

        [BaseUI.UIPath("ActivePointInfo")]
        private GameObject mActivePointInfo;

        [BaseUI.UIPath("ActivePointInfo/Container")]
        private Transform mAPInfoTransfom;

        [BaseUI.UIPath("ZoomButton/Icon")]
        private Image mZoomIcon;

        [BaseUI.UIPath("MapInfo")]
        private Image mMapInfo;

        [BaseUI.UIPath("DetailButton")]
        private Button mDetailButton;

        [BaseUI.UIPath("WarpButton")]
        private Button mWarpButton;

        [BaseUI.UIPath("GoMinimapButton")]
        private Button mGoMinimapButton;

        [BaseUI.UIPath("BottomInMenu/X1Button")]
        private Button mX1Button;

        [BaseUI.UIPath("BottomInMenu/X2Button")]
        private Button mX2Button;

        [BaseUI.UIPath("Bottom")]
        private GameObject mBottom;

        [BaseUI.UIPath("Center")]
        private GameObject mCenter;

        /// <summary>
        /// Indexed by checkpoint id; each value is the map-point id threshold tied to that
        /// checkpoint. OnCheckpoints walks it with mCurrentCheckPointMapId starting at 1, so entry
        /// 0 is never a threshold there.
        /// </summary>
        private int[] mCheckPointMapId = new[] { 0, 5, 25, 41, 52, 63 };

        /// <summary>
        /// Warp list built from CheckpointInfo packets; its rows are destroyed and the toggles
        /// cleared on every hide.
        /// </summary>
        private ToggleManager mCPListToggle;
        private List<CheckPointInfo> mCPInfoList;

        /// <summary>
        /// Active-point list of map rows and checkpoint rows built once from the Checkpoints
        /// packet; it is kept across hides.
        /// </summary>
        private ToggleManager mAPListToggle;
        private List<CheckPointInfo> mAPInfoList;

        #endregion

        #region Binding variable

        public PacketController cPacket;
        public PacketBinder mPacketBinder;

        #endregion

        #region Local variable

        /// <summary>
        /// Records the current scale; OnZoom switches to the other scale and flips this value.
        /// </summary>
        private ZoomScale mZoomScale;

        /// <summary>
        /// Offset from the pointer to the map's local position at drag start, so the map keeps its
        /// grab point instead of jumping under the finger.
        /// </summary>
        private Vector3 mDelta;
        /// <summary>
        /// Map's local position captured in Create, restored on zooming out and on hide.
        /// </summary>
        private Vector3 mBasePoint;
        /// <summary>
        /// Panel's world position captured in Create, restored in OnHidePanel.
        /// </summary>
        private Vector3 mBasePanel;

        /// <summary>
        /// Its EVENT_HIDE is subscribed in Init so that hiding MapPanel also closes this panel.
        /// </summary>
        private MapPanel mMapPanel;

        private float mWidthMap;

        private float mHeightMap;

        private int mCurrentTapCPId;

        /// <summary>
        /// Checkpoint id from the last CheckpointActive packet.
        /// </summary>
        private int mCheckPointStay;

        public enum WorldMapMode
        {
            None,
            CheckPointMode,
            MapPanelMode
        }

        /// <summary>
        /// X1..X2 and Y1..Y2 bound the map's local position during drag: ±560 when zoomed out,
        /// ±1050 when zoomed in.
        /// </summary>
        private float X1;
        private float X2;

        private float Y1;
        private float Y2;

        private Vector3 Center;

        /// <summary>
        /// Keyed by map name. If a name is also a checkpoint file name, the map spot wins in every
        /// lookup.
        /// </summary>
        private Dictionary<string, MapSpot> mMapSpots;

        /// <summary>
        /// Keyed by the checkpoint's FileName, the same string used as mNameMapSelect and in
        /// CheckPointInfo row events.
        /// </summary>
        private Dictionary<string, CheckPointSpot> mCheckPointSpots;

        /// <summary>
        /// Names whose spots got a player icon; OnHidePanel hides the icons for these names. Empty
        /// names can be recorded and are skipped there.
        /// </summary>
        private List<string> mMapEvent;

        /// <summary>
        /// Records which entry path opened the panel; set back to None on close.
        /// </summary>
        private WorldMapMode mWorldMapMode;
        /// <summary>
        /// Empty string means nothing is selected; every handler checks this before stopping the
        /// previous spot.
        /// </summary>
        private string mNameMapSelect;
        /// <summary>
        /// World-space point that selections are centred on: mCenter in checkpoint mode,
        /// mCenterInMenu when opened from MapPanel.
        /// </summary>
        private Vector3 mCurrentMapCenter;
        /// <summary>
        /// Cursor into mCheckPointMapId used while OnCheckpoints interleaves checkpoint rows. It
        /// starts at 1 and is never reset, so it must stay below mCheckPointMapId.Length.
        /// </summary>
        private int mCurrentCheckPointMapId;

        #endregion

        #region Zoom variable

        public enum ZoomScale
        {
            ZoomOut,
            ZoomIn
        }

        #endregion

        #region Initiate

        /// <summary>
        /// Seeds the lists and the zoomed-out drag bounds; Init then creates the spot dictionaries
        /// that the packet handlers fill.
        /// </summary>
        public override void Create()
        {
            mCurrentCheckPointMapId = 1;
            // Captured before any drag or zoom has moved the map, so it serves as the reset point.
            mBasePoint = mMap.transform.localPosition;

            mBasePanel = mObject.transform.position;

            mCPListToggle = new ToggleManager(false);
            mAPListToggle = new ToggleManager(false);

            mCPInfoList = new List<CheckPointInfo>();
            mAPInfoList = new List<CheckPointInfo>();

            mMapEvent = new List<string>();

            mZoomScale = ZoomScale.ZoomOut;
            X1 = -560f;
            X2 = 560f;
            Y1 = -560f;
            Y2 = 560f;

            // -1 means no checkpoint is tapped.
            mCurrentTapCPId = -1;

            mWorldMapMode = WorldMapMode.None;
            mNameMapSelect = string.Empty;
        }

        public override void Init(object[] arguments)
        {
            mMapSpots = new Dictionary<string, MapSpot>();
            mCheckPointSpots = new Dictionary<string, CheckPointSpot>();

            // Drag handlers are attached to the map object itself. OnEndDrag does nothing, so the
            // map stays where the last in-range move left it.
            TouchEventComponent mapTouch = mMap.gameObject.AddComponent<TouchEventComponent>();
            mapTouch.OnBeginDragLisenter += OnBeginDrag;
            mapTouch.OnDragLisenter += OnDrag;
            mapTouch.OnEndDragLisenter += OnEndDrag;

            mCloseButton.onClick.AddListener(OnClosePanel);

            PacketEvent packetEvent = cPacket.GetPacketEvent();
            mPacketBinder = cPacket.CreateBinder();
            // Each binding routes one packet event to its handler; replies to requests sent
            // elsewhere in this class arrive through these.
            mPacketBinder.Add<Action<int[]>>("Checkpoints", packetEvent.Checkpoints, OnCheckpoints);
            mPacketBinder.Add<Action<int>>("CheckpointActive", packetEvent.CheckpointActive, OnCheckpointActive);
            mPacketBinder.Add<Action<int, int, bool>>("CheckpointInfo", packetEvent.CheckpointInfo, OnCheckpointInfo);
            mPacketBinder.Add<Action<string, QuestState>>("MapWorldQuest", packetEvent.MapWorldQuest, OnMapWorldQuest);

            mMapPanel.AddListener(BaseUI.BaseUIPanel.EVENT_HIDE, OnCloseMapPanel);

            mDetailButton.onClick.AddListener(OnMapDetail);
            mGoMinimapButton.onClick.AddListener(OnGoMimimap);
            mWarpButton.onClick.AddListener(OnWarp);
            // Both buttons call the same toggle. OnZoom then disables the button matching the new
            // scale, so only the other one stays clickable.
            mX1Button.onClick.AddListener(OnZoomButton);
            mX2Button.onClick.AddListener(OnZoomButton);

            Center = mCenter.gameObject.transform.position;
        }

        /// <summary>
        /// Entry point when the server activates a checkpoint: wide frame, warp list visible, close
        /// button shown and warp disabled until a warp-list row is picked.
        /// </summary>
        private void OnCheckpointActive(int checkpointId)
        {
            //ซ่อน NPC
            this.GetPanel<NPCPopupPanel>().OnHidePanel();

            mCurrentTapCPId = -1;
            mCheckPointStay = checkpointId;

            // Checkpoint-mode frame and border sizes; ShowFromMapPanel uses a narrower frame of
            // the same height.
            mFrameImage.rectTransform.sizeDelta = new Vector3(628.5f, 438.6f);
            mBorder.rectTransform.sizeDelta = new Vector3(580.7f,405.2f);

            mCheckPointInfo.SetActive(true);
            mActivePointInfo.SetActive(false);
            mGoMinimapButton.gameObject.SetActive(false);
            mCloseButton.gameObject.SetActive(true);

            // Only OnSelectCheckpoint turns warp back on, because OnWarp needs a selection that is
            // in the warp list.
            mWarpButton.interactable = false;
            mBottom.SetActive(true);

            Show();
            // After a close, mZoomScale is ZoomIn, so this call zooms out to 0.75 and resets the
            // map to mBasePoint before centring.
            OnZoom();

            // Centring happens after the zoom so spot positions already reflect the new scale;
            // mCurrentMapCenter is set first because OnSetIconPlayerInCenter centres on it.
            mCurrentMapCenter = mCenter.transform.position;

            OnSetIconPlayerInCenter();

            mWorldMapMode = WorldMapMode.CheckPointMode;
        }

        /// <summary>
        /// Entry point from MapPanel: narrow frame, active-point list instead of the warp list,
        /// minimap button instead of close, and bottom bar hidden. It ends by requesting quest
        /// markers, which come back through OnMapWorldQuest.
        /// </summary>
        public void ShowFromMapPanel(Vector3 position)
        {
            mFrameImage.rectTransform.sizeDelta = new Vector3(409.39f, 438.6f);
            mBorder.rectTransform.sizeDelta = new Vector3(378.2f, 404.29f);
            mCheckPointInfo.SetActive(false);
            mActivePointInfo.SetActive(true);
            mGoMinimapButton.gameObject.SetActive(true);
            mCloseButton.gameObject.SetActive(false);
            mWarpButton.interactable = false;
            mBottom.SetActive(false);

            Show();
            OnZoom();

            mCurrentMapCenter = mCenterInMenu.transform.position;

            OnSetIconPlayerInCenter();

            mWorldMapMode = WorldMapMode.MapPanelMode;

            cPacket.MapWorldQuest();
        }


        /// <summary>
        /// Opens the minimap for the selected name and hides this panel; with no selection nothing
        /// happens.
        /// </summary>
        private void OnGoMimimap()
        {
            if ( mNameMapSelect != string.Empty )
            {
                this.GetPanel<MapPanel>().OnOpenMinimapFromWolrdMap(mNameMapSelect);
                OnHidePanel();
            }
            
        }

        #endregion

        #region Event

        /// <summary>
        /// SUCCEED maps to icon 2 and every other state to icon 3. Map spots are checked before
        /// checkpoint spots, and names found in neither dictionary are ignored.
        /// </summary>
        private void OnMapWorldQuest(string mapname, QuestState state)
        {
            int number = state == QuestState.SUCCEED ? 2 : 3;

            if ( mMapSpots.ContainsKey(mapname))
            {
                mMapSpots[mapname].SetIconShowEvent(number); 
            }
            else
            {
                if ( mCheckPointSpots.ContainsKey(mapname))
                {
                    mCheckPointSpots[mapname].SetIconShowEvent(number);
                }
            }
        }

        /// <summary>
        /// Toggles the map info image each press.
        /// </summary>
        private void OnMapDetail()
        {
            if ( mMapInfo.IsActive() )
            {
                mMapInfo.gameObject.SetActive(false);
            }
            else
            {
                mMapInfo.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Zoom scales the map about its pivot, which moves the selected spot on screen, so the
        /// selection is centred again afterwards.
        /// </summary>
        private void OnZoomButton()
        {
            OnZoom();

            OnSetIconSelectInCenter();
        }

        /// <summary>
        /// Worked example from ZoomOut: scale 0.75 becomes 1.5 and the drag bounds grow from ±560
        /// to ±1050. Zooming back out also snaps the map to mBasePoint, while zooming in keeps the
        /// current position.
        /// </summary>
        private void OnZoom()
        {
            switch (mZoomScale)
            {

                case ZoomScale.ZoomOut:
                    X1 = -1050f;
                    X2 = 1050f;
                    Y1 = -1050f;
                    Y2 = 1050f;
                    mMap.gameObject.transform.localScale = new Vector3(1.5f, 1.5f);
                    mZoomIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite("icon_168");
                    mZoomScale = ZoomScale.ZoomIn;
                    mX1Button.interactable = true;
                    mX2Button.interactable = false;
                    break;
                case ZoomScale.ZoomIn:
                    X1 = -560f;
                    X2 = 560f;
                    Y1 = -560f;
                    Y2 = 560f;
                    mMap.gameObject.transform.localScale = new Vector3(0.75f, 0.75f);
                    mZoomIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite("icon_170");
                    mZoomScale = ZoomScale.ZoomOut;
                    mMap.transform.localPosition = mBasePoint; // reset to default
                    mX1Button.interactable = false;
                    mX2Button.interactable = true;
                    break;
            }
        }

        /// <summary>
        /// Converts the pointer to the map's space through the touch component and stores the
        /// difference from the map's position.
        /// </summary>
        private void OnBeginDrag(TouchEventComponent touch, UnityEngine.EventSystems.PointerEventData evt)
        {
            mDelta = mMap.transform.localPosition - touch.GetPositionFromScreen(evt);
        }

        /// <summary>
        /// Each axis is accepted independently. For example, zoomed out with pos.x = 600 beyond X2
        /// = 560, x stays at its last value while y still follows the pointer if it is within
        /// Y1..Y2.
        /// </summary>
        private void OnDrag(TouchEventComponent touch, UnityEngine.EventSystems.PointerEventData evt)
        {
            float halfWidth = mWidthMap / 2f;
            float halfHeight = mHeightMap / 2f;

            Vector3 pos = touch.GetPositionFromScreen(evt) + mDelta;

            if (X1 <= pos.x && pos.x <= X2)
            {
                mMap.transform.localPosition = new Vector3(pos.x, mMap.transform.localPosition.y, mMap.transform.localPosition.z);
            }

            if (Y1 <= pos.y && pos.y <= Y2)
            {
                mMap.transform.localPosition = new Vector3(mMap.transform.localPosition.x, pos.y, mMap.transform.localPosition.z);
            }
        }

        private void OnEndDrag(TouchEventComponent touch, UnityEngine.EventSystems.PointerEventData evt)
        {
        }

        /// <summary>
        /// Clamps the map's local position to ±half of mWidthMap and mHeightMap on each axis.
        /// </summary>
        private void ReScope()
        {
            float halfWidth = mWidthMap / 2f;
            float halfHeight = mHeightMap / 2f;

            Vector3 pos = mMap.transform.localPosition;
            if (pos.x < -halfWidth) { mMap.transform.localPosition = new Vector3(-halfWidth, pos.y, pos.z); }
            if (pos.x > halfWidth) { mMap.transform.localPosition = new Vector3(halfWidth, pos.y, pos.z); }
            if (pos.y < -halfHeight) { mMap.transform.localPosition = new Vector3(pos.x, -halfHeight, pos.z); }
            if (pos.y > halfHeight) { mMap.transform.localPosition = new Vector3(pos.x, halfHeight, pos.z); }
        }

        /// <summary>
        /// Builds spots from MapResource: first one spot per checkpoint with a file name, then map
        /// spots with active-point rows. Checkpoint rows are slotted in between the map rows.
        /// </summary>
        private void OnCheckpoints(int[] checkpoints)
        {
            int size = MapResource.Instance.GetNumberofCheckPoint();
            // Checkpoint ids run from 1 to size (GetCheckpointData is 1-based), and entries with no
            // file name get no spot.
            for (int i = 1; i <= size; i++)
            {
                CheckpointData checkpointData = MapResource.Instance.GetCheckpointData(i);
                if (checkpointData.FileName == string.Empty)
                {
                    continue;
                }
                AddCheckPointSpot(CreateCheckPointSpot(checkpointData));
                
            }

            // Before each map point, if its Id exceeds the current threshold, that checkpoint's
            // row is added first. Example: with the cursor at 1 (threshold 5), map Id 6 adds
            // checkpoint 1's row and moves the cursor to 2 (threshold 25). At most one checkpoint
            // row is added per map point.
            int sizeMap = MapResource.Instance.GetNumberofMapPoint();

            for (int i = 0; i < sizeMap; i++)
            {
                MappointData mappointdata = MapResource.Instance.GetMapPointData(i);
                
                if (mCheckPointMapId[mCurrentCheckPointMapId] < mappointdata.Id)
                {
                    CheckpointData checkpointData = MapResource.Instance.GetCheckpointData(mCurrentCheckPointMapId);
                    OnActivepointInfoForCheckPoint(mCheckPointMapId[mCurrentCheckPointMapId], checkpointData.FileName, checkpointData.Name);
                    mCurrentCheckPointMapId++;
                }

                // The threshold check above runs before this skip, so unnamed map points still
                // trigger checkpoint rows.
                if (mappointdata.Name == string.Empty)
                {
                    continue;
                }

                AddMapSpot(CreateMapSpot(mappointdata));

                // Stops after adding the first map point with Id 46 or more; later points get no
                // spot or row.
                if (mappointdata.Id >= 46)
                {
                    break;
                }
            }


        }


        /// <summary>
        /// The spot's second argument is the map-point id looked up in mCheckPointMapId. Parenting
        /// to mMap makes drag and zoom move the spot with the map.
        /// </summary>
        private CheckPointSpot CreateCheckPointSpot(CheckpointData checkPointData)
        {
            CheckPointSpot cpSpot = new CheckPointSpot(checkPointData.Id, mCheckPointMapId[checkPointData.Id]);
            cpSpot.FileName = checkPointData.FileName;
            cpSpot.Transform.SetParent(mMap.transform);
            cpSpot.SetPosition(checkPointData.Position);

            return cpSpot;


        }

        /// <summary>
        /// Parented to mMap for the same reason; the position comes from the map-point data.
        /// </summary>
        private MapSpot CreateMapSpot(MappointData Mappointdata)
        {
            MapSpot mapSpot = new MapSpot(Mappointdata.Name, Mappointdata.Id);
            mapSpot.Transform.SetParent(mMap.transform);
            mapSpot.SetPosition(Mappointdata.Position);

            return mapSpot;
        }

        private void OnCheckpointList(int checkpointId)
        {
            CheckpointData checkpointData = MapResource.Instance.GetCheckpointData(checkpointId);


        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a FileName already present, so spots can only
        /// be added once per dictionary lifetime.
        /// </summary>
        public void AddCheckPointSpot(CheckPointSpot spot)
        {
            mCheckPointSpots.Add(spot.FileName, spot);
            spot.AddListener(CheckPointSpot.EVENT_REQUEST_CHECKPOINT_DETAIL, OnRequestCheckPointDetail);
        }

        /// <summary>
        /// Every map spot also gets an active-point row, so the list and the map stay in step.
        /// Duplicate map names throw here as well.
        /// </summary>
        public void AddMapSpot(MapSpot spot)
        {
            mMapSpots.Add(spot.MapName, spot);
            OnActivepointInfo(spot.MapId, spot.MapName);
            spot.AddListener(MapSpot.EVENT_REQUEST_MAP_DETAIL, OnRequestMapDetail);
        }

        /// <summary>
        /// The row's display name comes from GetMinimapData for the map name.
        /// </summary>
        private void OnActivepointInfo(int id, string name)
        {
            CheckPointInfo cpInfo = new CheckPointInfo(id, name);
            cpInfo.MapName = MapResource.Instance.GetMinimapData(name);
            AddActivePointList(cpInfo);
        }

        /// <summary>
        /// The row carries the checkpoint's file name as its key and the checkpoint's display name;
        /// its id is the mapped map-point id passed by OnCheckpoints.
        /// </summary>
        private void OnActivepointInfoForCheckPoint(int id, string Filename , string Mapname)
        {
            CheckPointInfo cpInfo = new CheckPointInfo(id, Filename);
            cpInfo.MapName = Mapname;
            AddActivePointListForCheckPoint(cpInfo);
        }

        /// <summary>
        /// Adds one warp row per packet. The cost is stored on the row and read back by OnWarp, and
        /// MapNumber is the mapped map-point id.
        /// </summary>
        private void OnCheckpointInfo(int id, int cost, bool IsSave)
        {
            CheckpointData data = MapResource.Instance.GetCheckpointData(id);
            CheckPointInfo cpInfo = new CheckPointInfo(id, data.FileName);
            cpInfo.MapName = data.Name;
            cpInfo.SetCost(cost);
            cpInfo.MapNumber = mCheckPointMapId[data.Id];
            AddCheckpointList(cpInfo);
        }

        /// <summary>
        /// Toggle keys are ID - 1 for all three list builders. Row taps raise EVENT_CLOSE_MAP,
        /// which this row routes to map-point selection.
        /// </summary>
        private void AddActivePointList(CheckPointInfo cpInfo)
        {
            cpInfo.Object.transform.SetParent(mAPInfoTransfom);
            mAPInfoList.Add(cpInfo);
            mAPListToggle.Add(cpInfo.ID - 1, cpInfo.GetButton);
            cpInfo.AddListener(EVENT_CLOSE_MAP, OnSelectMapPoint);
        }

        /// <summary>
        /// Same as the map-row builder, but tapping selects a checkpoint spot instead.
        /// </summary>
        private void AddActivePointListForCheckPoint(CheckPointInfo cpInfo)
        {
            cpInfo.Object.transform.SetParent(mAPInfoTransfom);
            mAPInfoList.Add(cpInfo);
            mAPListToggle.Add(cpInfo.ID - 1, cpInfo.GetButton);
            cpInfo.AddListener(EVENT_CLOSE_MAP, OnSelectCheckpointInMapList);
        }

        /// <summary>
        /// Warp-list rows go under the checkpoint container; tapping selects the checkpoint and
        /// enables warp.
        /// </summary>
        private void AddCheckpointList(CheckPointInfo cpInfo)
        {
            cpInfo.Object.transform.SetParent(mCPInfoTransfom);
            mCPInfoList.Add(cpInfo);
            mCPListToggle.Add(cpInfo.ID - 1, cpInfo.GetButton);
            cpInfo.AddListener(EVENT_CLOSE_MAP, OnSelectCheckpoint);
        }

        /// <summary>
        /// Warp is disabled for map points. arguments[0] must be a key of mMapSpots, or the indexer
        /// throws KeyNotFoundException.
        /// </summary>
        private void OnSelectMapPoint(int evt, object[] arguments)
        {
            mWarpButton.interactable = false;
            if (mNameMapSelect != string.Empty)
            {
                if (mMapSpots.ContainsKey(mNameMapSelect))
                {
                    mMapSpots[mNameMapSelect].Stop();
                }
                else
                {
                    if (mCheckPointSpots.ContainsKey(mNameMapSelect))
                    {
                        mCheckPointSpots[mNameMapSelect].Stop();
                    }
                }
            }
            string fileName = (string)arguments[0];
            mMapSpots[fileName].Play();
            mNameMapSelect = fileName;

            OnSetIconSelectInCenter();
        }

        /// <summary>
        /// This is the only handler that enables warp; the file name must be a key of
        /// mCheckPointSpots.
        /// </summary>
        private void OnSelectCheckpoint(int evt , object[] arguments)
        {
            mWarpButton.interactable = true;
            if (mNameMapSelect != string.Empty)
            {
                if (mMapSpots.ContainsKey(mNameMapSelect))
                {
                    mMapSpots[mNameMapSelect].Stop();
                }
                else
                {
                    if (mCheckPointSpots.ContainsKey(mNameMapSelect))
                    {
                        mCheckPointSpots[mNameMapSelect].Stop();
                    }
                }
            }
               
            string fileName = (string)arguments[0];
            mCheckPointSpots[fileName].Play();
            mNameMapSelect = fileName;

            OnSetIconSelectInCenter();
        }

        /// <summary>
        /// A checkpoint picked from the active-point list plays its spot but keeps warp off, since
        /// that list is not the warp list OnWarp searches.
        /// </summary>
        private void OnSelectCheckpointInMapList(int evt, object[] arguments)
        {
            mWarpButton.interactable = false;
            if ( mNameMapSelect != string.Empty)
            {
                if (mMapSpots.ContainsKey(mNameMapSelect))
                {
                    mMapSpots[mNameMapSelect].Stop();
                }
                else
                {
                    if ( mCheckPointSpots.ContainsKey(mNameMapSelect))
                    {
                        mCheckPointSpots[mNameMapSelect].Stop();
                    }
                }
            }
            string fileName = (string)arguments[0];
            mCheckPointSpots[fileName].Play();
            mNameMapSelect = fileName;

            OnSetIconSelectInCenter();        

        }

        #endregion

        #region Action_Warp_Checkpoint

        /// <summary>
        /// Matches the selection against warp rows by FileName; with no match, nothing happens.
        /// </summary>
        private void OnWarp()
        {
            CheckPointInfo cpInfo = mCPInfoList.Find(x => x.FileName == mNameMapSelect);
            if (cpInfo != null) OnWarpCheckpoint(cpInfo.ID, cpInfo.Cost);
        }


        /// <summary>
        /// The confirm alert's callback gets the user's choice in pargs[1]; false just closes it.
        /// Gold is checked locally before sending CheckpointRequest. For example, 90 gold against a
        /// cost of 100 shows the second alert and leaves the panel open.
        /// </summary>
        private void OnWarpCheckpoint(int id, int cost)
        {
            CheckpointData data = MapResource.Instance.GetCheckpointData(id);
            
            AlertPanel.AlertShow(
                2,
                "ยืนยันรายการ",
                "วาร์ปไปที่ [" + data.Name + "] \n ราคา " + cost + " Gold.",
                (int pevt, object[] pargs) =>
                {
                    AlertPanel.AlertHide();
                    if ((bool)pargs[1] == false)
                    {
                        return;
                    }

                    if (GetScene<MapScene>().GetPlayerStatus().Gold >= cost)
                    {
                        cPacket.CheckpointRequest(id);
                        OnHidePanel();
                    }
                    else
                    {
                        AlertPanel.AlertShow(
                            3,
                            "ผิดพลาด",
                            "Gold คุณไม่เพียงพอ",
                            true, false);
                    }


                },
                true, 3, false);
        }
        
        #endregion

        #region Action_On_Tap

        /// <summary>
        /// Handles a tap on a checkpoint spot on the map itself: it reports the name, asks the
        /// server to spawn icons for its WarpId and moves the selection. The warp button state is
        /// left unchanged.
        /// </summary>
        private void OnRequestCheckPointDetail(int evt, object[] arguments)
        {
            CheckPointSpot cpSpot = arguments[0] as CheckPointSpot;
            
            if (cpSpot == null)
            {
                return;
            }
            CheckpointData data = MapResource.Instance.GetCheckpointData(cpSpot.WarpId);
            Dispatch(EVENT_SEND_CHECKPOINT_NAME, data.Name);
            cPacket.MapIconSpawnFromCheckPoint(cpSpot.WarpId);


            if (mNameMapSelect != string.Empty)
            {
                if (mMapSpots.ContainsKey(mNameMapSelect))
                {
                    mMapSpots[mNameMapSelect].Stop();
                }
                else
                {
                    if (mCheckPointSpots.ContainsKey(mNameMapSelect))
                    {
                        mCheckPointSpots[mNameMapSelect].Stop();
                    }
                }
            }

            // Moving the spot to the last sibling draws it above the other spots.
            cpSpot.Transform.SetAsLastSibling();
            cpSpot.Play();
            mNameMapSelect = cpSpot.FileName;
        }

        /// <summary>
        /// Handles a tap on a map spot: it reports the name, asks the server to spawn icons for
        /// that map and moves the selection to it.
        /// </summary>
        private void OnRequestMapDetail(int evt,object[] arguments)
        {
            MapSpot spot = arguments[0] as MapSpot;

            if (spot == null)
            {
                return;
            }
            Dispatch(EVENT_SEND_MAP_NAME, spot.MapName);

            cPacket.MapIconSpawn(spot.MapName);

            if (mNameMapSelect != string.Empty)
            {
                if (mMapSpots.ContainsKey(mNameMapSelect))
                {
                    mMapSpots[mNameMapSelect].Stop();
                }
                else
                {
                    mCheckPointSpots[mNameMapSelect].Stop();
                }
            }

            spot.Transform.SetAsLastSibling();
            spot.Play();
            mNameMapSelect = spot.MapName;
        }

        #endregion

        #region PlayerCenter

        /// <summary>
        /// Finds the spot for the player's current map name, gives it the player icon, selects it
        /// and shifts the map by the spot's distance from mCurrentMapCenter. Example: map x = 100,
        /// centre x = 0 and spot x = 250 give a new map x of 100 + (0 - 250) = -150, which puts the
        /// spot at 0.
        /// </summary>
        private void OnSetIconPlayerInCenter()
        {
            MapWorld mapData = this.GetScene<MapScene>().cMap.GetMapWorld();

            if (mapData.Name != null && mapData.Name != string.Empty)
            {
                string key = mapData.Name;
                Vector3 TargetPosition;
                if (mMapSpots.ContainsKey(key))
                {
                    mMapSpots[key].SetIconShowEvent((int)EventIcon.PLAYER);
                    mMapSpots[key].Play();
                    mNameMapSelect = key;


                    TargetPosition = mMapSpots[key].Transform.position;
                    mMapSpots[key].Transform.SetAsLastSibling();

                    Dispatch(EVENT_SEND_MAP_NAME, mapData.Name);
                }
                else
                {
                    if (mCheckPointSpots.ContainsKey(key))
                    {
                        mCheckPointSpots[key].SetIconShowEvent((int)EventIcon.PLAYER);
                        mCheckPointSpots[key].Play();
                        mNameMapSelect = key;

                        TargetPosition = mCheckPointSpots[key].Transform.position;
                        mCheckPointSpots[key].Transform.SetAsLastSibling();

                        CheckpointData data = MapResource.Instance.GetCheckpointData(mCheckPointSpots[key].WarpId);
                        Dispatch(EVENT_SEND_CHECKPOINT_NAME, data.Name);
                    }
                    else
                    {
                        return;
                    }
                }
                Vector3 CurrentPosition = mCurrentMapCenter;


                float offsetX = mMap.transform.position.x + (CurrentPosition.x - TargetPosition.x);
                float offsetY = mMap.transform.position.y + (CurrentPosition.y - TargetPosition.y);
                mMap.transform.position = new Vector3(offsetX, offsetY);
            }
            // Recorded even when the name is empty, so OnHidePanel must skip empty entries.
            mMapEvent.Add(mapData.Name);
        }

        /// <summary>
        /// Same as the parameterless version, but centres on the given world point instead of
        /// mCurrentMapCenter.
        /// </summary>
        private void OnSetIconPlayerInCenter(Vector3 CenterPosition)
        {
            MapWorld mapData = this.GetScene<MapScene>().cMap.GetMapWorld();

            if (mapData.Name != null && mapData.Name != string.Empty)
            {
                string key = mapData.Name;
                Vector3 TargetPosition;
                if (mMapSpots.ContainsKey(key))
                {
                    mMapSpots[key].SetIconShowEvent((int)EventIcon.PLAYER);
                    mMapSpots[key].Play();
                    mNameMapSelect = key;


                    TargetPosition = mMapSpots[key].Transform.position;
                    mMapSpots[key].Transform.SetAsLastSibling();

                    Dispatch(EVENT_SEND_MAP_NAME, mapData.Name);
                }
                else
                {
                    if (mCheckPointSpots.ContainsKey(key))
                    {
                        mCheckPointSpots[key].SetIconShowEvent((int)EventIcon.PLAYER);
                        mCheckPointSpots[key].Play();
                        mNameMapSelect = key;

                        TargetPosition = mCheckPointSpots[key].Transform.position;
                        mCheckPointSpots[key].Transform.SetAsLastSibling();

                        CheckpointData data = MapResource.Instance.GetCheckpointData(mCheckPointSpots[key].WarpId);
                        Dispatch(EVENT_SEND_CHECKPOINT_NAME, data.Name);
                    }
                    else
                    {
                        return;
                    }
                }
                Vector3 CurrentPosition = CenterPosition;


                float offsetX = mMap.transform.position.x + (CurrentPosition.x - TargetPosition.x);
                float offsetY = mMap.transform.position.y + (CurrentPosition.y - TargetPosition.y);
                mMap.transform.position = new Vector3(offsetX, offsetY);
            }
            mMapEvent.Add(mapData.Name);
        }

        /// <summary>
        /// Uses the same offset arithmetic to bring the current selection onto mCurrentMapCenter;
        /// with no selection the map is not moved.
        /// </summary>
        private void OnSetIconSelectInCenter()
        {
            Vector3 TargetPosition;
            if (mNameMapSelect != string.Empty)
            {
                if (mMapSpots.ContainsKey(mNameMapSelect))
                {
                    TargetPosition = mMapSpots[mNameMapSelect].Transform.position;
                }
                else
                {
                    TargetPosition = mCheckPointSpots[mNameMapSelect].Transform.position;
                }

                Vector3 CurrentPosition = mCurrentMapCenter;


                float offsetX = mMap.transform.position.x + (CurrentPosition.x - TargetPosition.x);
                float offsetY = mMap.transform.position.y + (CurrentPosition.y - TargetPosition.y);
                mMap.transform.position = new Vector3(offsetX, offsetY);
            }
        }

        #endregion

        #region Change mode

        /// <summary>
        /// Called on MapPanel's hide; only closes this panel if it is showing.
        /// </summary>
        private void OnCloseMapPanel(int evt, object[] arguments)
        {
            if (IsShow())
            {
                OnClosePanel();
            }
        }

        /// <summary>
        /// Stops the selected spot before OnHidePanel clears mNameMapSelect, because after that the
        /// spot can no longer be found.
        /// </summary>
        public void OnClosePanel()
        {
            if (mNameMapSelect != string.Empty)
            {
                if (mMapSpots.ContainsKey(mNameMapSelect))
                {
                    mMapSpots[mNameMapSelect].Stop();
                }
                else
                {
                    mCheckPointSpots[mNameMapSelect].Stop();
                }
            }

            mWorldMapMode = WorldMapMode.None;

            // Setting ZoomIn makes the next OnZoom on opening go to the zoomed-out scale and reset
            // the position.
            mZoomScale = ZoomScale.ZoomIn;

            

            OnHidePanel();
            
            
        }

        #endregion

        /// <summary>
        /// Clears the selection, destroys the warp rows (the next CheckpointActive receives fresh
        /// CheckpointInfo packets), hides recorded icons, restores the map position and then
        /// notifies listeners. Spots and active-point rows are kept.
        /// </summary>
        public void OnHidePanel()
        {
            Hide();
            mNameMapSelect = string.Empty;
            mObject.transform.position = mBasePanel;

            mMapInfo.gameObject.SetActive(false);

            if (mCPInfoList.Count > 0)
            {
                for (int i = 0; i < mCPInfoList.Count; i++)
                {
                    mCPInfoList[i].Destroy();
                }
                mCPInfoList.Clear();
                mCPListToggle.Clear(false);
            }


            if (mMapEvent.Count > 0)
            {
                for (int i = 0; i < mMapEvent.Count; i++)
                {
                    if (string.IsNullOrEmpty(mMapEvent[i]))
                    {
                        continue;
                    }

                    if (mMapSpots.ContainsKey(mMapEvent[i]))
                    {
                        mMapSpots[mMapEvent[i]].SetIconHideEvent();
                    }
                    else
                    {
                        mCheckPointSpots[mMapEvent[i]].SetIconHideEvent();
                    }
                }

                mMapEvent.Clear();
            }

            mMap.transform.localPosition = mBasePoint; // reset to default
            Dispatch(EVENT_CLOSE_MAP);
        }

        #region Override_Base_Behavior

        public override void Hide()
        {
            base.Hide();
        }

        /// <summary>
        /// Empties both spot dictionaries before base teardown.
        /// </summary>
        public override void Destroy()
        {
            mMapSpots.Clear();
            mCheckPointSpots.Clear();
            base.Destroy();
        }

        #endregion

    }
}
