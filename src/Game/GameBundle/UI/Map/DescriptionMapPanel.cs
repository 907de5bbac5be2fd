/*
 * Shows the name of the map under the pointer on the world map, together with icons for the units
 * on that map. WorldmapPanel events open the panel and fill in the name, and Mouseout empties it.
 * MapIconSpawn packets add icons under the MapIconInfo transform. The icons pile up until Clear
 * destroys them on the next name event, on Mouseout or on Hide. Init creates the icon list, so it
 * has to run before any of these handlers or Clear.
 */
using System.Collections.Generic;


using System;

using UnityEngine;
using UnityEngine.UI;
using Service;
using BaseUI;

using Game.GameBundle.Network;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.DataModel.Unit;

namespace Game.GameBundle.UI.Map
{
    public class DescriptionMapPanel : BaseUIPanel
    {
        [UIPath("")]
        RectTransform mRectTransform;

        [UIPath("Icon")]
        Image mIcon;

        [UIPath("Icon/Equip")]
        GameObject mEquip;

        [UIPath("Name")]
        Text mName;

        [UIPath("Area")]
        GameObject mAroundArea;

        [UIPath("Button")]
        Button mButton;
        [UIPath("Button/Image")]
        Image mButtonImage;

        [UIPath("MapIconInfo")]
        Transform mMapIconTransform;

        public Controller.PacketController cPacket;
        PacketBinder 		mPacketBinder;

        Equipment.EquipmentBoard mEquipmentBoard;

        ItemDetail mDetail;
        int mCurrentDetailId;

        WorldmapPanel mMapPanel;

        Dictionary<string,MapIcon> mMapIcons;

        List<MapIcon> mMapIconList;
        bool mButtonFlag = false;

        public DescriptionMapPanel()
        {
        }

        /// <summary>
        /// cPacket must be assigned before Init. The packet binder made here is cleared again in
        /// Destroy.
        /// </summary>
        public override void Init(object[] arguments)
		{
            var packetEvent = cPacket.GetPacketEvent();
            mPacketBinder = cPacket.CreateBinder();
            mPacketBinder.Add("MapIconSpawn", packetEvent.MapIconSpawn, OnMapIconSpawn);
            mMapPanel.AddListener(
                 (int)WorldmapPanel.Event.CheckMapName,OnMapName);
            mMapPanel.AddListener(
                 (int)WorldmapPanel.Event.CheckpointMapName, OnCheckPointName);
            mMapPanel.AddListener(
                 (int)WorldmapPanel.Event.Mouseout, OnDeselect);

            mMapIcons = new Dictionary<string, MapIcon>();
            mMapIconList = new List<MapIcon>();
        }

        /// <summary>
        /// Looks the map file name up through GetMinimapData for the display text, whereas
        /// OnCheckPointName shows its argument as is. Both expect a string as the first argument.
        /// </summary>
        void OnMapName(int evt, object[] arguments)
        {
            if (!IsShow())
            {
                Show();
            }
            Clear();
            string mapFileName = (string)arguments[0];
            string s = Service.MapResource.Instance.GetMinimapData(mapFileName);
            mName.text = s;

            mIcon.enabled = true;
            mAroundArea.SetActive(true);
        }

        void OnCheckPointName(int evt, object[] arguments)
        {
            if (!IsShow())
            {
                Show();
            }
            Clear();
            string mapFileName = (string)arguments[0];
            mName.text = mapFileName;

            mIcon.enabled = true;
            mAroundArea.SetActive(true);
        }

        /// <summary>
        /// Empties the name and icons but leaves the panel itself shown.
        /// </summary>
        void OnDeselect(int evt, object[] arguments)
        {

            Clear();
            HideDescription();
        }

        void OnButton()
        {
        }



        public void Clear()
        {
            if (mMapIconList.Count > 0)
            {
                for (int i = 0; i < mMapIconList.Count; ++i)
                {
                    mMapIconList[i].Destroy();
                }
                mMapIconList.Clear();
            }
        }

        /// <summary>
        /// Player units are skipped. The two-argument MapIcon gives a bare icon with no quest badge
        /// and no click action. An NPC with a nonzero State also gets a separate icon for its quest
        /// state, so one NPC can add two entries.
        /// </summary>
        private void OnMapIconSpawn(PacketMinimapUnit unit)
        {
            if (unit as PacketMinimapPlayer != null)
                return;
            MapIcon newCheckPointInfo = new MapIcon(unit, false);
            AddCheckpointList(newCheckPointInfo);
            if (unit.Type == UnitType.NPC)
            {
                PacketMinimapNPC NPC = (PacketMinimapNPC)unit;
                if (NPC.State != 0)
                {
                    MapIcon newMapIconInfo = new MapIcon(NPC.State);
                    AddCheckpointList(newMapIconInfo);
                }
            }
        }
            

        private void AddCheckpointList(MapIcon cpInfo)
        {
            cpInfo.Object.transform.SetParent(mMapIconTransform);
            mMapIconList.Add(cpInfo);
        }

        public void HideDescription()
        {
            mIcon.enabled = false;
            mName.text = string.Empty;

            mAroundArea.SetActive(false);
        }

        /// <summary>
        /// Clears the text and destroys the icons before the base hide runs.
        /// </summary>
        public override void Hide()
        {
            HideDescription();
            Clear();
            base.Hide();
        }
        public override void Destroy()
        {
            mPacketBinder.Clear();
           
            base.Destroy();
        }
    }
}
