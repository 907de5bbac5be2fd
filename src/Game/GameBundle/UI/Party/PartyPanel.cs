/*
 * Manages the party window. It holds four PartyPlayerSlot widgets under a container, a header
 * showing the leader's name and the member count, and leave or kick buttons. Members arrive
 * through events from the community player-list panel, wait in a four-entry pending array and are
 * drawn into the first empty slot, while mPlayerCount and mLeader track what is on screen. Leader
 * changes come from a packet binder. Stat changes come from the party status bar and from
 * data-binding of the local player's status, and both go through UpdateStatus. Init builds the
 * slot list that every later handler searches.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine.UI;

using Game.GameBundle.Controller;
using Game.GameBundle.Scene;
using Game.GameBundle.DataModel;
using Game.GameBundle.UI.Community;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.DataModel.Party;
using Game.GameBundle.Network;
using Game.GameBundle.UI.Statusbar;
using Game.GameBundle.UI.Statusbar.Party;

namespace Game.GameBundle.UI.Party
{
    /// <summary>
    /// Keeps mPartyPlayerList in the same order as the slots' sibling order under mContainer;
    /// SortSlot relies on this and restores it after a removal.
    /// </summary>
    public class PartyPanel : BaseUI.BaseUIPanel
    {
        [BaseUI.UIPath("Header")]
        private UnityEngine.GameObject mHeader;

        [BaseUI.UIPath("Header/Text")]
        private Text mHeaderText;

        private const int MAX_PLAYER = 4;
        /// <summary>
        /// Holds members waiting to be drawn, indexed separately from the UI slots. SetMember nulls
        /// an entry once it is shown, so a non-null entry is a member not yet placed in a slot.
        /// </summary>
        private GroupMember[] mGroupMember = new GroupMember[MAX_PLAYER];

        [BaseUI.UIPath("PlayerList/Container")]
        private UnityEngine.Transform mContainer;

        [BaseUI.UIPath("PlayerList/Scrollbar")]
        private UnityEngine.UI.Scrollbar mScrollbar;

        private PacketController cPacket;
        private PacketBinder mPacketBinder;

        private Status mStatus;
        private BaseGame.DataBindingBinder mDataBindingBinder;

        /// <summary>
        /// Holds the MAX_PLAYER slots created in Init. Outside Destroy the list keeps the same slot
        /// objects; they are only filled (Id set), emptied (Id 0) or reordered.
        /// </summary>
        private List<PartyPlayerSlot> mPartyPlayerList;
        /// <summary>
        /// Character id of the current leader, 0 when none is known; ClearParty resets it.
        /// </summary>
        private int mLeader;
        /// <summary>
        /// Counts occupied slots. It rises only when SetMember fills an empty slot and falls in
        /// RemoveMember, and IsEstablishParty and IsFullMember read it.
        /// </summary>
        private int mPlayerCount;

        public override void Init(object[] arguments)
        {
            mDataBindingBinder = new BaseGame.DataBindingBinder();
            mPartyPlayerList = new List<PartyPlayerSlot>();

            // Each slot gets its starting index i and forwards its leave-button click to
            // OnLeaveParty. Parenting in loop order makes sibling order match list order.
            for (int i = 0; i < MAX_PLAYER; i++)
            {
                PartyPlayerSlot ui = new PartyPlayerSlot(i);
                ui.AddListener(PartyPlayerSlot.EVENT_LEAVE, OnLeaveParty);
                ui.Object.transform.SetParent(mContainer);

                mPartyPlayerList.Add(ui);
            }

            // cPacket must already be set when Init runs. The binder routes PartyUpdateLeader
            // packets to UpdateLeader until Destroy clears it.
            PacketEvent packetEvent = cPacket.GetPacketEvent();
            mPacketBinder = cPacket.CreateBinder();
            mPacketBinder.Add<System.Action<int>>("PartyUpdateLeader", packetEvent.PartyUpdateLeader, UpdateLeader);

            // The menu's PARTY entry opens this panel; picking chat, closing the menu or hiding
            // the menu all hide it.
            CommunityMenuPanel communityMenu = this.GetPanel<CommunityMenuPanel>();
            communityMenu.AddListener((int)CommunityMenuPanel.CommunityMenu.PARTY, OnOpenPanel);
            communityMenu.AddListener((int)CommunityMenuPanel.CommunityMenu.CHAT, (evt, args) => { Hide(); });
            communityMenu.AddListener((int)CommunityMenuPanel.Event.CloseMenu, (evt, args) => { Hide(); });
            communityMenu.AddListener(BaseUI.BaseUIPanel.EVENT_HIDE, (evt, args) => { Hide(); });

            // Party membership reaches this panel only through these two player-list events.
            CommunityPlayerListPanel playerListPanel = this.GetPanel<CommunityPlayerListPanel>();
            playerListPanel.AddListener(CommunityPlayerListPanel.EVENT_ADD_MEMBER, AddMember);
            playerListPanel.AddListener(CommunityPlayerListPanel.EVENT_REMOVE_MEMBER, RemoveMember);

            // These status-bar events carry a member's online state (OnPartyStatus) and single
            // stat changes (OnPartyStatusUpdate).
            PartyStatusBarPanel partyPanel = this.GetPanel<PartyStatusBarPanel>();
            partyPanel.AddListener(PartyStatusBarPanel.EVENT_PARTY_STATUS, OnPartyStatus);
            partyPanel.AddListener(PartyStatusBarPanel.EVENT_PARTY_STATUS_UPDATE, OnPartyStatusUpdate);

            //Data-binding (Player's status)
            mStatus = this.GetScene<MapScene>().GetPlayerStatus();

            // Each entry pairs a getter on the local player's Status with one of the properties at
            // the end of this class. Those properties' setters forward into UpdateStatus with the
            // local character id, so the local player's own slot is updated that way.
            mDataBindingBinder.Add<int, int>(() => mStatus.Level, () => Level, BaseGame.DataBindingFlag.ONE);
            mDataBindingBinder.Add<int, int>(() => mStatus.MaxHP, () => MaxHP, BaseGame.DataBindingFlag.ONE);
            mDataBindingBinder.Add<int, int>(() => mStatus.HP, () => HP, BaseGame.DataBindingFlag.ONE);
            mDataBindingBinder.Add<int, int>(() => mStatus.MaxMP, () => MaxMP, BaseGame.DataBindingFlag.ONE);
            mDataBindingBinder.Add<int, int>(() => mStatus.MP, () => MP, BaseGame.DataBindingFlag.ONE);
        }

        /// <summary>
        /// Undoes Init's subscriptions, clears both binders and destroys every slot before the base
        /// panel is destroyed.
        /// </summary>
        public override void Destroy()
        {
            CommunityMenuPanel communityMenu = this.GetPanel<CommunityMenuPanel>();
            communityMenu.RemoveListener((int)CommunityMenuPanel.CommunityMenu.PARTY, OnOpenPanel);
            communityMenu.RemoveListener((int)CommunityMenuPanel.CommunityMenu.CHAT, (evt, args) => { Hide(); });
            communityMenu.RemoveListener((int)CommunityMenuPanel.Event.CloseMenu, (evt, args) => { Hide(); });
            communityMenu.RemoveListener(BaseUI.BaseUIPanel.EVENT_HIDE, (evt, args) => { Hide(); });

            CommunityPlayerListPanel playerListPanel = this.GetPanel<CommunityPlayerListPanel>();
            playerListPanel.RemoveListener(CommunityPlayerListPanel.EVENT_ADD_MEMBER, AddMember);
            playerListPanel.RemoveListener(CommunityPlayerListPanel.EVENT_REMOVE_MEMBER, RemoveMember);

            PartyStatusBarPanel partyPanel = this.GetPanel<PartyStatusBarPanel>();
            partyPanel.RemoveListener(PartyStatusBarPanel.EVENT_PARTY_STATUS, OnPartyStatus);
            partyPanel.RemoveListener(PartyStatusBarPanel.EVENT_PARTY_STATUS_UPDATE, OnPartyStatusUpdate);

            mDataBindingBinder.Clear();
            mPacketBinder.Clear();

            foreach (PartyPlayerSlot ui in mPartyPlayerList)
            {
                ui.Destroy();
            }

            mPartyPlayerList.Clear();
            base.Destroy();
        }

        /// <summary>
        /// Members still pending are drawn now, before the window is shown.
        /// </summary>
        private void OnOpenPanel(int evt, object[] arguments)
        {
            for (int i = 0; i < MAX_PLAYER; i++)
            {
                if (mGroupMember[i] != null)
                {
                    SetMember(i);
                }
            }

            // The Show call is skipped when the panel is already visible, so choosing PARTY again
            // only draws pending members.
            if (!IsShow())
            {
                Show();
            }
        }

        //_----------_ ---------------- _----------_
        //|  Member  | SyncData/Update  |  Member  |
        //#----------# ---------------- #----------#

        private void AddMember(int evt, object[] arguments)
        {
            int mType = (int)arguments[0];
            // arguments[1] carries the member to add.
            GroupMember mMember = (GroupMember)arguments[1];

            int mSlot = -1;

            // The member is queued in the first free pending entry. If all MAX_PLAYER entries are
            // taken, mSlot stays -1 and SetMember returns at once, so the member is not shown.
            for (int i = 0; i < MAX_PLAYER; i++)
            {
                if (mGroupMember[i] == null)
                {
                    mGroupMember[i] = mMember;
                    mSlot = i;
                    break;
                }
            }

            SetMember(mSlot);
        }

        /// <summary>
        /// Draws pending entry mSlot, then clears it. A member whose id already has a slot is
        /// refreshed in place and the count stays the same. A new member takes the first empty slot
        /// and raises the count; for example, with two members shown, a third id fills the next
        /// empty slot and mPlayerCount becomes 3.
        /// </summary>
        private void SetMember(int mSlot)
        {
            if (mSlot == -1)
            {
                return;
            }

            int yourCharId = this.GetScene<MapScene>().GetPlayerStatus().CharId;

            PartyPlayerSlot ui = mPartyPlayerList.FirstOrDefault((item) => (item.Id == mGroupMember[mSlot].Id));
            if (ui != null)
            {
                ui.SetMemberDetail(mGroupMember[mSlot]);
            }
            else
            {
                // Empty slots are found by Id 0, the value ClearMemberDetail sets.
                PartyPlayerSlot uiNone = mPartyPlayerList.FirstOrDefault((item) => (item.Id == 0));
                if (uiNone != null)
                {
                    uiNone.SetMemberDetail(mGroupMember[mSlot]);
                }

                // The local player is marked online here, overriding the Online flag that
                // SetMemberDetail just copied from the member data.
                if (yourCharId == mGroupMember[mSlot].Id)
                {
                    uiNone.IsOnline = true;
                }

                mPlayerCount++;
            }

            // The cast throws InvalidCastException if the queued member is not a PartyMember.
            PartyMember mMember = (PartyMember)mGroupMember[mSlot];

            // Only the leader's entry updates mLeader and the header. The header shows the
            // leader's name and mPlayerCount out of MAX_PLAYER, such as 3 and 4 with three
            // members.
            if (mMember.Leader)
            {
                mLeader = mMember.Id;
                mHeaderText.text = string.Format("ปาร์ตี้ของ {0} ({1}/{2})", mMember.Name, this.mPlayerCount, MAX_PLAYER);
            }

            // The local player gets a leave button on their own slot.
            if (yourCharId == mMember.Id)
            {
                PartyPlayerSlot newUi = mPartyPlayerList.FirstOrDefault((item) => (item.Id == yourCharId));
                if (newUi != null)
                {
                    newUi.SetLeaveButton(true);
                }
            }

            // When the local player leads, every occupied slot shows its button, which
            // OnLeaveParty then treats as a kick.
            if (mLeader > 0 && mLeader == yourCharId)
            {
                foreach (PartyPlayerSlot ui2 in mPartyPlayerList)
                {
                    if (ui2.Id > 0)
                    {
                        ui2.SetLeaveButton(true);
                    }
                }
            }

            // Clearing the entry lets AddMember reuse it and stops OnOpenPanel from drawing the
            // same member again.
            mGroupMember[mSlot] = null;
        }

        /// <summary>
        /// arguments[1] is the character id to remove; -1 clears the whole party.
        /// </summary>
        private void RemoveMember(int evt, object[] arguments)
        {
            GroupType mType = (GroupType)arguments[0];
            int mCharId = (int)arguments[1];

            // A member still pending has no slot yet, so they are only dropped from the queue and
            // the method returns.
            for (int i = 0; i < MAX_PLAYER; i++)
            {
                if (mGroupMember[i] != null && mGroupMember[i].Id == mCharId)
                {
                    mGroupMember[i] = null;
                    return;
                }
            }

            if (mCharId == -1)
            {
                ClearParty();
            }
            else
            {
                // The matched slot is emptied and moved to the end. The container is hidden while
                // slots are reordered, and SortSlot shows it again.
                for (int i = 0; i < mPartyPlayerList.Count; i++)
                {
                    PartyPlayerSlot ui = mPartyPlayerList[i];
                    if (ui.Id == mCharId)
                    {
                        this.mContainer.gameObject.SetActive(false);
                        ui.ClearMemberDetail();
                        SortSlot(i);
                        mPlayerCount--;
                    }
                }

                // When a single occupied slot is left, ClearParty resets the whole panel.
                if (mPlayerCount == 1)
                {
                    ClearParty();
                }
            }

        }

        //Sort UI
        private void SortSlot(int index)
        {
            // Moves the slot at index to the end of both the container's children and the list,
            // shifting later slots up by one. Example with A,B,C,D and index 1: C and D take
            // sibling indexes 1 and 2, B gets Index 3, and the sort gives A,C,D,B, so empty slots
            // gather at the bottom.
            for (int i = index + 1; i < mPartyPlayerList.Count; i++)
            {
                mPartyPlayerList[i].Transform.SetSiblingIndex(i - 1);
                mPartyPlayerList[i].Index = i - 1;
            }
            mPartyPlayerList[index].Index = mPartyPlayerList.Count - 1;
            // Sorting by the new Index values brings the list back in line with sibling order,
            // which the next call's index depends on.
            mPartyPlayerList.Sort((x, y) => x.Index.CompareTo(y.Index));
            this.mContainer.gameObject.SetActive(true);
        }

        /// <summary>
        /// Empties every slot and resets leader, count and header text. Slot order is left as it
        /// is.
        /// </summary>
        private void ClearParty()
        {
            foreach (PartyPlayerSlot ui in mPartyPlayerList)
            {
                ui.ClearMemberDetail();
            }

            this.mLeader = 0;
            this.mPlayerCount = 0;
            this.mHeaderText.text = "ระบบปาร์ตี้";
        }

        /// <summary>
        /// Applies a leader change from the PartyUpdateLeader packet. If the local player is the
        /// new leader, every occupied slot shows its button and the status bars are told the local
        /// player leads. Otherwise buttons stay only on the local player's slot and the party
        /// status bar gets the leader id. mLeader is set last in both branches.
        /// </summary>
        private void UpdateLeader(int id)
        {
            int yourCharId = this.GetScene<MapScene>().GetPlayerStatus().CharId;
            if (yourCharId == id)
            {
                foreach (PartyPlayerSlot ui in mPartyPlayerList)
                {
                    if (ui.Id > 0)
                    {
                        ui.SetLeaveButton(true);
                        ui.Leader = (ui.Id == id);

                        if (ui.Id == id)
                        {
                            mHeaderText.text = string.Format("ปาร์ตี้ของ {0} ({1}/{2})", ui.Name, this.mPlayerCount, MAX_PLAYER);
                        }
                    }
                }

                this.GetPanel<PlayerStatusBarPanel>().Leader = true;
                this.GetPanel<PartyStatusBarPanel>().SetNoneLeader();
            }
            else
            {
                foreach (PartyPlayerSlot ui2 in mPartyPlayerList)
                {
                    if (ui2.Id > 0)
                    {
                        if (ui2.Id != yourCharId)
                        {
                            ui2.SetLeaveButton(false);
                        }
                        
                        ui2.Leader = (ui2.Id == id);
                    }
                }

                // The header is rewritten with the new leader's slot name; if no slot has that id,
                // the header is left unchanged.
                PartyPlayerSlot newUi = mPartyPlayerList.FirstOrDefault((mem) => (mem.Id == id));
                if (newUi != null)
                {
                    newUi.Leader = true;
                    mHeaderText.text = string.Format("ปาร์ตี้ของ {0} ({1}/{2})", newUi.Name, this.mPlayerCount, MAX_PLAYER);
                }

                this.GetPanel<PlayerStatusBarPanel>().Leader = false;
                this.GetPanel<PartyStatusBarPanel>().SetLeader(id);
            }

            this.mLeader = id;
        }

        /// <summary>
        /// Handles a slot's leave button; the slot is arguments[0]. Clicking one's own slot asks to
        /// leave, and any other slot asks to kick that member. Only a confirmed dialog sends
        /// GroupDelete for the slot's id, and the panel itself is not changed here.
        /// </summary>
        private void OnLeaveParty(int evt, object[] arguments)
        {
            PartyPlayerSlot slot = (PartyPlayerSlot)arguments[0];
            // Empty slots (Id 0) are ignored.
            if (slot.Id > 0)
            {
                int yourCharId = this.GetScene<MapScene>().GetPlayerStatus().CharId;

                string msg = string.Empty;
                if (slot.Id == yourCharId)
                {
                    msg = "ออกจากปาร์ตี้";
                }
                else
                {
                    msg = "ขับไล่สมาชิกปาร์ตี้ \"" + slot.Name + "\"";
                }

                AlertPanel.AlertShow(2, "ยืนยันรายการ", "คุณต้องการ" + msg + " ใช่หรือไม่", (pevt, pargs) =>
                {
                    AlertPanel.AlertHide();
                    // pargs[1] holds the dialog's yes or no answer as a bool.
                    bool result = (bool)pargs[1];

                    if (result)
                    {
                        cPacket.GroupDelete(GroupType.PARTY, slot.Id);
                    }
                }, true, 3, false);
            }
        }

        /// <summary>
        /// Passes the PacketPartyInfo to the slot with the same id, updating its online state and
        /// HP/MP text; unknown ids are ignored.
        /// </summary>
        private void OnPartyStatus(int evt, object[] arguments)
        {
            PacketPartyInfo packet = (PacketPartyInfo)arguments[0];

            PartyPlayerSlot ui = mPartyPlayerList.FirstOrDefault((plySlot) => (plySlot.Id == packet.Id));
            if (ui != null)
            {
                ui.SetOffline(packet);
            }
        }

        private void OnPartyStatusUpdate(int evt, object[] arguments)
        {
            int charId = (int)arguments[0];
            StatusID statusId = (StatusID)arguments[1];

            // NAME changes are ignored. For every other status, arguments[2] must be an int.
            if (statusId != StatusID.NAME)
            {
                int value = (int)arguments[2];
                UpdateStatus(charId, statusId, value);
            }
        }

        //_----------_ --------------- _----------_
        //|  Member  |  StatusBarUI  |  Member  |
        //#----------# --------------- #----------#

        private void UpdateStatus(int id, StatusID status, int value)
        {
            // Drops the update when no party is shown, when no slot has the id, or when that
            // member is offline. Statuses other than the six cases below are ignored.
            if (!IsEstablishParty())
            {
                return;
            }

            PartyPlayerSlot ui = mPartyPlayerList.FirstOrDefault((plySlot) => plySlot.Id == id);
            if (ui != null)
            {
                if (!ui.IsOnline)
                {
                    return; //Target is offline
                }

                switch (status)
                {
                    case StatusID.JOB:
                        ui.Job = (JobID)value;
                        break;
                    case StatusID.LEVEL:
                        ui.Level = value;
                        break;
                    case StatusID.MAX_HP:
                        ui.MaxHp = value;
                        break;
                    case StatusID.MAX_MP:
                        ui.MaxMp = value;
                        break;
                    case StatusID.HP:
                        ui.Hp = value;
                        break;
                    case StatusID.MP:
                        ui.Mp = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the Leader flag of the first slot with this id, or false when none matches.
        /// </summary>
        public bool IsLeader(int id)
        {
            foreach (PartyPlayerSlot ui in mPartyPlayerList)
            {
                if (ui.Id == id)
                {
                    return ui.Leader;
                }
            }

            return false;
        }

        //Flag
        public bool IsEstablishParty() { return (mPlayerCount > 0 ? true : false); }
        /// <summary>
        /// Full means all MAX_PLAYER slots are occupied.
        /// </summary>
        public bool IsFullMember() { return (mPlayerCount == MAX_PLAYER ? true : false); }

        //Data-binding
        public int Level { get { return mStatus.Level; } set { UpdateStatus(mStatus.CharId, StatusID.LEVEL, value); } }
        /// <summary>
        /// The getters read the local Status directly. The setters store nothing and only push the
        /// value into the local player's slot through UpdateStatus, which applies its party and
        /// online checks.
        /// </summary>
        public int MaxHP { get { return mStatus.MaxHP; } set { UpdateStatus(mStatus.CharId, StatusID.MAX_HP, value); } }
        public int MaxMP { get { return mStatus.MaxMP; } set { UpdateStatus(mStatus.CharId, StatusID.MAX_MP, value); } }
        public int HP { get { return mStatus.HP; } set { UpdateStatus(mStatus.CharId, StatusID.HP, value); } }
        public int MP { get { return mStatus.MP; } set { UpdateStatus(mStatus.CharId, StatusID.MP, value); } }
    }
}
