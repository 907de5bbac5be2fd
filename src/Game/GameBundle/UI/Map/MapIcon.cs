/*
 * Builds one minimap icon from a unit packet and picks its sprite by unit type. The full
 * constructor also adds an NPC quest badge, a warp's destination name, and a click that dispatches
 * EVENT_CLICK with the warp's next map. The constructor with the extra bool gives only the base
 * sprite. The QuestState constructor draws a quest-state sprite alone and leaves mId and mType at
 * their defaults. Destroy also removes the icon's object.
 */
using System;
using System.IO;

using UnityEngine;
using UnityEngine.UI;
using Service;
using BaseUI;

using Game.GameBundle.Network;
using Game.GameBundle.DataModel.Unit;

namespace Game.GameBundle.UI.Map
{
	public class MapIcon : BaseUI.BaseUI
    {
        public const int EVENT_CLICK = 11;
        [UIPath("")]
        Image mIcon;
        [UIPath("Quest")]
        Image mQuestIcon;
        [UIPath("MapName")]
        Text mMapNameText;
        [UIPath("")]
        Button mButton;

        int mId;
        UnitType mType;
        string mMapName;

        public MapIcon(PacketMinimapUnit unit)
        {
            mId = unit.Id;
            mType = unit.Type;

            // PLAYER picks the player or party sprite by IsSelf. NPC looks up its Icon in
            // NPCType.File and falls back to minimap-none when the key is missing. WARP,
            // CHECKPOINT and MONSTER have fixed sprites, and any other type keeps minimap-none.
            string textureName = "minimap-none";
            string questIconName = null;
            switch (mType)
            {
                case UnitType.PLAYER:
                    // The casts assume a packet's Type matches its class; a mismatch throws
                    // InvalidCastException.
                    PacketMinimapPlayer player = (PacketMinimapPlayer)unit;
                    if (player.IsSelf)
                    {
                        textureName = "minimap_player";
                    }
                    else
                    {
                        textureName = "minimap_party";
                    }
                    break;
                case UnitType.NPC:
                    PacketMinimapNPC npc = (PacketMinimapNPC)unit;
                    textureName = (Game.GameBundle.DataModel.NPC.NPCType.File.ContainsKey(npc.Icon)) ? Game.GameBundle.DataModel.NPC.NPCType.File[npc.Icon] : "minimap-none";
                    // AVAILABLE, UNFINISHED and SUCCEED each pick a badge. Any other state leaves
                    // questIconName null, and the badge stays inactive.
                    switch (npc.State)
                    {
                        case Game.GameBundle.DataModel.Quest.QuestState.AVAILABLE:
                            questIconName = "minimap_receive_quest";
                            break;
                        case Game.GameBundle.DataModel.Quest.QuestState.UNFINISHED:
                            questIconName = "minimap_unsend_quest";
                            break;
                        case Game.GameBundle.DataModel.Quest.QuestState.SUCCEED:
                            questIconName = "minimap_unreceive_quest";
                            break;
                    }
                    break;
                case UnitType.WARP:
                    textureName = "minimap_warp";
                    PacketMinimapWarp warp = (PacketMinimapWarp)unit;
                    // Only warps fill the name text, from the next map's minimap data;
                    // SetActiveMapName shows or hides it.
                    string s = Service.MapResource.Instance.GetMinimapData(warp.NextMap);
                    mMapNameText.text = s;
                    break;
                case UnitType.CHECKPOINT:
                    textureName = "minimap_save";
                    break;
                case UnitType.MONSTER:
                    textureName = "notification_red";
                    break;
            }

            mIcon.sprite = UIResource.Instance.GetInterfaceSprite(textureName);
            mIcon.gameObject.SetActive(true);

            if (questIconName != null)
            {
                mQuestIcon.sprite = UIResource.Instance.GetInterfaceSprite(questIconName);
                mQuestIcon.gameObject.SetActive(true);
            }
            // The listener is added for every unit but acts only for warps. It reads the captured
            // packet at click time.
            mButton.onClick.AddListener(() =>
            {
                
                if (unit.Type == UnitType.WARP)
                {
                    PacketMinimapWarp warp = (PacketMinimapWarp)unit;
                    Dispatch(EVENT_CLICK,warp.NextMap);
                }
            });
        }

        /// <summary>
        /// The bool is never read; it only selects this overload, which sets the base sprite and
        /// adds no badge, no name text and no click listener.
        /// </summary>
        public MapIcon(PacketMinimapUnit unit, bool dummy)
        {
            mId = unit.Id;
            mType = unit.Type;

            string textureName = "minimap-none";
            switch (mType)
            {
                case UnitType.PLAYER:
                    PacketMinimapPlayer player = (PacketMinimapPlayer)unit;
                    if (player.IsSelf)
                    {
                        textureName = "minimap_player";
                    }
                    else
                    {
                        textureName = "minimap_party";
                    }
                    break;
                case UnitType.NPC:
                    PacketMinimapNPC npc = (PacketMinimapNPC)unit;
                    textureName = (Game.GameBundle.DataModel.NPC.NPCType.File.ContainsKey(npc.Icon)) ? Game.GameBundle.DataModel.NPC.NPCType.File[npc.Icon] : "minimap-none";
                    break;
                case UnitType.WARP:
                    textureName = "minimap_warp";
                    break;
                case UnitType.CHECKPOINT:
                    textureName = "minimap_save";
                    break;
                case UnitType.MONSTER:
                    textureName = "notification_red";
                    break;
            }

            mIcon.sprite = UIResource.Instance.GetInterfaceSprite(textureName);
            mIcon.gameObject.SetActive(true);
        }

        /// <summary>
        /// Uses the same state-to-sprite mapping as the badge in the full constructor, but on the
        /// main icon; any other state shows minimap-none.
        /// </summary>
        public MapIcon(Game.GameBundle.DataModel.Quest.QuestState State)
        {

            string textureName = "minimap-none";

            if (State == Game.GameBundle.DataModel.Quest.QuestState.AVAILABLE)
            {
                textureName = "minimap_receive_quest";
            }
            else if (State == Game.GameBundle.DataModel.Quest.QuestState.UNFINISHED)
            {
                textureName = "minimap_unsend_quest";
            }
            else if(State == Game.GameBundle.DataModel.Quest.QuestState.SUCCEED)
            {
                textureName = "minimap_unreceive_quest";
            }
            mIcon.sprite = UIResource.Instance.GetInterfaceSprite(textureName);
            mIcon.gameObject.SetActive(true);
        }


        public void SetActiveMapName(bool value)
        {
            mMapNameText.gameObject.SetActive(value);
        }
        /// <summary>
        /// The Vector3 is converted to the Vector2 sizeDelta, so only width and height take effect.
        /// </summary>
        public void SetSize(float width, float height)
        {
            mIcon.rectTransform.sizeDelta = new Vector3(width, height);
        }

        /// <summary>
        /// Destroys Object through Unity, which takes effect at the end of the current frame, and
        /// then runs the base teardown.
        /// </summary>
        public override void Destroy()
        {
            MonoBehaviour.Destroy(Object);
            base.Destroy();
        }
    }
}
