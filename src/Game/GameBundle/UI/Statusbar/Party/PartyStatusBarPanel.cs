/*
 * Keeps one PartyStatusBar for each party member other than the local player, keyed by character
 * id. Members are added and removed through events from CommunityPlayerListPanel. Bar values come
 * from PartyInfo and PartyStatus packets bound through a PacketBinder, and the scene's selection
 * events slide bars forward or back. Clicks on a bar and both packet kinds are re-dispatched as
 * this panel's own events. The dictionary is built in Create, and every handler relies on it.
 */
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Warp;
using Game.GameBundle.Scene;
using Game.GameBundle.DataModel.MMO;
using UnityEngine.UI;
using UnityEngine;
using System;
using System.Collections.Generic;
using Game.GameBundle.Controller;
using Game.GameBundle.Network;
using Game.GameBundle.UI.Community;

namespace Game.GameBundle.UI.Statusbar.Party
{
    public class PartyStatusBarPanel : BaseUI.BaseUIPanel 
    {
        /// <summary>
        /// The first two numbers are used both to listen on CommunityPlayerListPanel for adds and
        /// removes, and to dispatch this panel's own PartyInfo and status-update events.
        /// </summary>
        public const int EVENT_PARTY_STATUS = 10;
        public const int EVENT_PARTY_STATUS_UPDATE = 11;
        public const int EVENT_PARTY_STATUS_BAR = 12;

        public PacketController cPacket;

        private PacketBinder mPacketBinder;
        private Dictionary<int, PartyStatusBar> mPartyMemberList;
        /// <summary>
        /// The local player's status from the map scene; its CharId keeps the player's own row out
        /// of the list.
        /// </summary>
        private Status mStatus;

        [BaseUI.UIPath("MemberList")]
        private Transform mList;

        public PartyStatusBarPanel() { }

        public override void Create()
        {
            mPartyMemberList = new Dictionary<int, PartyStatusBar>();
        }

        public override void Init(object[] arguments) {
            CommunityPlayerListPanel panel = GetPanel<CommunityPlayerListPanel>();
            panel.AddListener(EVENT_PARTY_STATUS, AddPartyMember);
            panel.AddListener(EVENT_PARTY_STATUS_UPDATE, RemovePartyMember);

            mScene = GetScene<MapScene>();
            mScene.AddListener(MapScene.EVENT_SELECT_MEMBER, OnSelectParty);
            mScene.AddListener(MapScene.EVENT_SELECT_SELF, ClearSelectParty2);

            // Packet handlers are registered through a binder created from cPacket, so cPacket
            // must be assigned before Init.
            var packetEvent = cPacket.GetPacketEvent();
            mPacketBinder = cPacket.CreateBinder();
            mPacketBinder.Add<Action<PacketPartyInfo>>("PartyInfo", packetEvent.PartyInfo, OnPartyInfo);
            mPacketBinder.Add<Action<int, StatusID, object>>("PartyStatus", packetEvent.PartyStatus, OnPartyStatus);

            mStatus = GetScene<MapScene>().GetPlayerStatus();
        }

        /// <summary>
        /// Updates apply only to a known bar that is not disabled, and each value is cast by its
        /// status kind. JOB arrives as an int job id and is turned into its enum name; the others
        /// are plain ints. A known but disabled bar gets Disable set to true again, and an unknown
        /// id changes nothing. In every case the update is re-dispatched.
        /// </summary>
        private void OnPartyStatus(int id, StatusID status, object value)
        {
            PartyStatusBar bar;
            if (mPartyMemberList.TryGetValue(id, out bar) && !bar.Disable)
            {
                switch (status)
                {
                    case StatusID.JOB:
                        bar.JobName = ((JobID)(int)value).ToString();
                        break;
                    case StatusID.LEVEL:
                        bar.Level = (int)value;
                        break;
                    case StatusID.HP:
                        bar.HP = (int)value;
                        break;
                    case StatusID.MAX_HP:
                        bar.MaxHP = (int)value;
                        break;
                    case StatusID.MP:
                        bar.MP = (int)value;
                        break;
                    case StatusID.MAX_MP:
                        bar.MaxMP = (int)value;
                        break;
                }
            }
            else if (bar != null)
            {
                bar.Disable = true;
            }
            Dispatch(EVENT_PARTY_STATUS_UPDATE, id, status, value);
        }

        private void AddPartyMember(int evt, object[] arguments)
        {
            var evtID = (int)arguments[0];
            var m = (GroupMember)arguments[1];
            // The local player and ids already in the list are skipped, so repeated add events
            // never create a second row.
            if (mStatus.CharId == m.Id)
            {
                return;
            }

            PartyStatusBar statusbar;
            mPartyMemberList.TryGetValue(m.Id, out statusbar);

            if (statusbar != null)
            {
                return;
            }
            // The member must actually be a PartyMember, or the cast throws.
            var p = (DataModel.Party.PartyMember)m;
            statusbar = new PartyStatusBar();
            statusbar.Object.transform.SetParent(mList);
            statusbar.Id = p.Id;
            statusbar.JobName = p.Job.ToString();
            statusbar.Level = p.Level;
            statusbar.Name = p.Name;
            statusbar.MaxHP = p.MaxHP;
            statusbar.HP = p.HP;
            statusbar.MaxMP = p.MaxMP;
            statusbar.MP = p.MP;
            statusbar.Leader = p.Leader;
            // Disable is set false after the values, so the new row's bars grow from empty toward
            // the member's current HP and MP fractions.
            statusbar.Disable = false;
            mPartyMemberList.Add(m.Id, statusbar);
            statusbar.AddListener(EVENT_PARTY_STATUS, OnClickPartyStatusbar);
        }

        /// <summary>
        /// Slides every bar back to its rest point.
        /// </summary>
        private void ClearSelectParty()
        {
            foreach (int groupMemberId in mPartyMemberList.Keys)
            {
                PartyStatusBar groupMember;
                mPartyMemberList.TryGetValue(groupMemberId, out groupMember);
                groupMember.moveBack();
            }
        }

        private void ClearSelectParty2(int evt, object[] arguments)
        {
            foreach (int groupMemberId in mPartyMemberList.Keys)
            {
                PartyStatusBar groupMember;
                mPartyMemberList.TryGetValue(groupMemberId, out groupMember);
                groupMember.moveBack();
            }
        }

        /// <summary>
        /// arguments[0] is a character id. Null or 0 only slides all bars back, and an id with no
        /// bar leaves them all back.
        /// </summary>
        private void OnSelectParty(int evt, object[] arguments)
        {
            ClearSelectParty();
            if (arguments[0] != null)
            {
                object param10 = arguments[0];
                if ((int)param10 != 0)
                {
                    PartyStatusBar groupMember;
                    mPartyMemberList.TryGetValue((int)param10, out groupMember);
                    if (groupMember == null)
                    {
                        return;
                    }
                    groupMember.moveFront();
                }
            }

        }

        private void OnClickPartyStatusbar(int evt, object[] arguments)
        {
            var charId = arguments[0];
            Dispatch(EVENT_PARTY_STATUS_BAR, charId);
        }

        /// <summary>
        /// arguments[1] is the character id, and -1 removes every bar. An unknown id is ignored.
        /// </summary>
        private void RemovePartyMember(int evt, object[] arguments)
        {
            var charId = (int) arguments[1];

            if (mStatus.CharId == charId)
            {
                return;
            }

            // The self check runs first. After it, -1 destroys every bar and then empties the
            // dictionary.
            if (charId == -1)
            {
                foreach (var id in mPartyMemberList.Keys)
                {
                    mPartyMemberList[id].Destroy();
                }
                mPartyMemberList.Clear();
                return;
            }

            PartyStatusBar bar;
            if (mPartyMemberList.TryGetValue(charId, out bar))
            {
                bar.Destroy();
                mPartyMemberList.Remove(charId);
            }
        }

        /// <summary>
        /// For an online member, maxima are set before current values and the bar is re-enabled, so
        /// the fade-in grows toward the fresh fractions. An offline member is disabled and keeps
        /// its last numbers. The packet is re-dispatched whether or not a bar exists.
        /// </summary>
        private void OnPartyInfo(PacketPartyInfo packet)
        {
            PartyStatusBar bar;
            if (mPartyMemberList.TryGetValue(packet.Id, out bar))
            {
                if (packet.IsOnline)
                {
                    bar.MaxHP = packet.MaxHp;
                    bar.HP = packet.Hp;
                    bar.MaxMP = packet.MaxMp;
                    bar.MP = packet.Mp;
                }
                bar.Disable = !packet.IsOnline;
            }
            Dispatch(EVENT_PARTY_STATUS, packet);
        }

        /// <summary>
        /// Gives the leader marker to the bar whose Id matches and clears it on all others; an id
        /// with no bar clears every marker.
        /// </summary>
        public void SetLeader(int id)
        {
            foreach (var bar in mPartyMemberList.Values)
            {
                if (id == bar.Id)
                {
                    bar.Leader = true;
                }
                else
                {
                    bar.Leader = false;
                }
            }
        }

        public void SetNoneLeader()
        {
            foreach (var bar in mPartyMemberList.Values)
            {
                bar.Leader = false;
            }
        }

        /// <summary>
        /// Destroys each row before the base panel teardown.
        /// </summary>
        public override void Destroy()
        {
            foreach (var bar in mPartyMemberList.Values)
            {
                bar.Destroy();
            }
            base.Destroy();
        }
    }
}
