/*
 * Shows the player's community lists for the group types NONE, FRIEND, PARTY and GUILD, keeping a
 * member cache per type filled from server packets and drawing the current type as a column of
 * selectable player slots. A tab click or refresh sends a GroupMember request tagged with a
 * tick-count load id. GroupMember replies carrying that id fill the cache, and the matching
 * GroupMemberCount reply marks the type loaded and draws it if it is still the current tab. Pushed
 * members with load id 0, deletions and offline notices edit the cache and the visible slots in
 * place. Selecting a slot sets the unit-menu buttons, whose friend, party, guild and whisper
 * actions confirm through an alert and then send a packet or dispatch an event.
 */
using System.Collections.Generic;
using System.Linq;
using BaseGame;
using BaseUI;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.DataModel.Party;
using Game.GameBundle.Network;
using Game.GameBundle.Scene;
using Game.GameBundle.UI.ChatBox;
using Game.GameBundle.UI.Statusbar;
using Game.GameBundle.UI.Unit;
using Game.OtherBundle.UI.Stall;
using UnityEngine;
using UnityEngine.UI;

namespace Game.GameBundle.UI.Community
{
    class CommunityPlayerListPanel : BaseUIPanel
    {
        /// <summary>
        /// Event ids this panel dispatches, with payloads as passed to Dispatch: ADD_MEMBER (load
        /// id, member), REMOVE_MEMBER (type, id), INVITE (the invite packet), INVITE_RESPOND (type,
        /// inviter id), WHISPER (target id, name).
        /// </summary>
        public const int EVENT_ADD_MEMBER = 10;
        public const int EVENT_REMOVE_MEMBER = 11;
        public const int EVENT_OFFLINE = 12;
        public const int EVENT_INVITE = 13;
        public const int EVENT_INVITE_RESPOND = 14;
        public const int EVENT_WHISPER = 15;

        [UIPath("PlayerList/Container")]
        private Transform mPlayerContainer;
        [UIPath("PlayerList/Scrollbar")]
        private Scrollbar mScrollbar;
        [UIPath("UpdateButton")]
        private Button mUpdateButton;

        [UIPath("MenuList/AllButton")]
        private Button mAllButton;
        [UIPath("MenuList/FriendButton")]
        private Button mFriendButton;
        [UIPath("MenuList/PartyButton")]
        private Button mPartyButton;
        [UIPath("MenuList/GuildButton")]
        private Button mGuildButton;

        [UIPath("UnitMenuList/FriendAddButton")]
        private Button mFriendAddButton;
        [UIPath("UnitMenuList/FriendRemoveButton")]
        private Button mFriendRemoveButton;

        [UIPath("UnitMenuList/PartyAddButton")]
        private Button mPartyAddButton;
        [UIPath("UnitMenuList/PartyRemoveButton")]
        private Button mPartyRemoveButton;

        [UIPath("UnitMenuList/GuildAddButton")]
        private Button mGuildAddButton;
        [UIPath("UnitMenuList/GuildRemoveButton")]
        private Button mGuildRemoveButton;

        [UIPath("UnitMenuList/WhisperButton")]
        private Button mWhisperButton;

        [UIPath("Loading")]
        private GameObject mLoading;
        [UIPath("None")]
        private GameObject mNone;

        /// <summary>
        /// Tab whose list is shown. LoadGroupMember, LoadGroupMemberForMiniChatBox and
        /// CheckPlayList set it. Replies for other types fill only the cache.
        /// </summary>
        private GroupType mCurType;

        /// <summary>
        /// Member cache per group type, indexed by (int)GroupType and keyed by character id. The
        /// player's own id is never stored here.
        /// </summary>
        private Dictionary<int, GroupMember>[] mMembers;
        /// <summary>
        /// Visible slots keyed by display position 0..Count-1 with no gaps. AddPlayerSlot appends
        /// at key Count and RemovePlayerSlot shifts later slots down, so DisplayMember can index
        /// them directly.
        /// </summary>
        private Dictionary<int, CommunityPlayerSlot> mPlayerSlot;

        private PacketController cPacket;
        private PacketBinder mPacketBinder;

        private Status mStatus;
        private CommunityMenuPanel mMenuPanel;

        /// <summary>
        /// Load state per type index: 0 means a request is needed, -1 means the cache is complete,
        /// and any other value is the tick-count id of the pending request. Indices 0 and 1 start
        /// as needing a load. Indices 2 and 3 start as loaded, so their tabs draw straight from the
        /// cache until Refresh resets them.
        /// </summary>
        private int[] mLoadId = new int[] { 0, 0, -1, -1 };

        /// <summary>
        /// Slot last selected in this list. GetPlayerId and GetPlayerName prefer it over the unit
        /// menu's and the stall viewer's selections.
        /// </summary>
        private CommunityPlayerSlot mCurrentSlot;

        private UnitMenuPanel mUnitMenuPanel;

        private StallViewerPanel mStallViewerPanel;

        private MiniChatBoxPanel mMiniChatBox;

        private Game.GameBundle.UI.Party.PartyPanel mPartyPanel;
        private MapScene mMap;

        /// <summary>
        /// Placeholder slot placed in the mini chat box's container while the shown list is empty.
        /// Only DisplayMember creates and destroys it.
        /// </summary>
        private CommunityPlayerSlot mPlayerNone;

        public CommunityPlayerListPanel() : base()
        {

        }

        public override void Create()
        {


            // Four caches, one per type index, matching the length of mLoadId. A GroupType whose
            // int value is 4 or more would index past both arrays.
            mMembers = new Dictionary<int, GroupMember>[4];
            for (int i = 0, size = 4; i < size; i++)
            {
                mMembers[i] = new Dictionary<int, GroupMember>(); 
            }

            mPlayerSlot = new Dictionary<int, CommunityPlayerSlot>();

            // The tab buttons go through LoadGroupMember, which draws from the cache when the type
            // is already loaded. Only the update button forces a new request.
            mAllButton.onClick.AddListener(() => {

                LoadGroupMember(GroupType.NONE);

            });

            mFriendButton.onClick.AddListener(() => {

                LoadGroupMember(GroupType.FRIEND);

            });

            mPartyButton.onClick.AddListener(() => {

                LoadGroupMember(GroupType.PARTY);

            });

            mGuildButton.onClick.AddListener(() => {

                LoadGroupMember(GroupType.GUILD);

            });

            mUpdateButton.onClick.AddListener(() => {

                Refresh();

            });

        }

        public override void Init(object[] arguments)
        {

            mMap = GetScene<MapScene>();

            mStatus = GetScene<MapScene>().GetPlayerStatus();

            mScrollbar.OnInitializePotentialDrag(Settings.EventSetting.Pointer);

            PacketEvent bind = cPacket.GetPacketEvent();

            mPacketBinder = cPacket.CreateBinder();

            // Each packet event goes to one handler. The member count ends a load, member entries
            // fill the cache, and invite, delete and offline notices act at once. Destroy clears
            // the binder.
            mPacketBinder.Add<System.Action<int, GroupType, int>>("GroupMemberCount", bind.GroupMemberCount, AddMemberFinish);
            mPacketBinder.Add<System.Action<int, GroupMember>>("GroupMember", bind.GroupMember, AddMember);
            mPacketBinder.Add<System.Action<PacketGroupInvite>>("GroupInvite", bind.GroupInvite, GroupInvite);
            mPacketBinder.Add<System.Action<GroupType, int>>("GroupDelete", bind.GroupDelete, RemoveMember);
            mPacketBinder.Add<System.Action<GroupType, int, bool>>("GroupOffline", bind.GroupOffline, MemberOffline);

            // These panel buttons call the GroupType overloads further down. The unit-menu events
            // instead pass the type in their argument array.
            mFriendAddButton.onClick.AddListener(() => { OnGroupInvite(GroupType.FRIEND); });
            mFriendRemoveButton.onClick.AddListener(() => { OnGroupRemove(GroupType.FRIEND); });

            mPartyAddButton.onClick.AddListener(() => { OnGroupInvite(GroupType.PARTY); });
            mPartyRemoveButton.onClick.AddListener(() => { OnGroupRemove(GroupType.PARTY); });

            mGuildAddButton.onClick.AddListener(() => { OnGroupInvite(GroupType.GUILD); });
            mGuildRemoveButton.onClick.AddListener(() => { OnGroupRemove(GroupType.GUILD); });

            mWhisperButton.onClick.AddListener(() => { OnWhisper();  });


        }

        public override void Run()
        {

            mMenuPanel = GetPanel<CommunityMenuPanel>();

            // Choosing the player-list entry in the community menu opens and reloads this panel,
            // and CloseMenu hides it.
            mMenuPanel.AddListener((int)CommunityMenuPanel.CommunityMenu.PLAYER_LIST, OnOpenPanel);
            mMenuPanel.AddListener((int)CommunityMenuPanel.Event.CloseMenu, (evt, args) => { this.Hide(); });
            // EVENT_HIDE from the menu panel closes the list and resets the current type to NONE.
            mMenuPanel.AddListener(BaseUIPanel.EVENT_HIDE, OnClosePanel);

            // Looked up here rather than in Init. GetPlayerId, GetPlayerName and AddMenuListener
            // use this field without a null check, so Run must have been called first.
            mUnitMenuPanel = GetPanel<UnitMenuPanel>();

            mStallViewerPanel = GetPanel<StallViewerPanel>();

        }

        /// <summary>
        /// If the panel was hidden, Show already loads the NONE list. Refresh then reloads the
        /// current type under a new load id, so replies to the first request are dropped as stale.
        /// </summary>
        private void OnOpenPanel(int evt, object[] arguments)
        {

            OnSelectMenu(GroupType.NONE);

            if (!IsShow())
            {
                this.Show();
            }

            Refresh();

        }

        private void OnClosePanel(int evt, object[] arguments)
        {

            // With the tab reset to NONE, later replies for any other type fill only the cache and
            // create no slots.
            mCurType = GroupType.NONE;

            Hide();

        }

        /// <summary>
        /// Handles an invite sent by another player. It dispatches EVENT_INVITE first and then asks
        /// for confirmation. A group type other than friend, party or guild gets an empty message.
        /// </summary>
        private void GroupInvite(PacketGroupInvite packet)
        {

            Dispatch(EVENT_INVITE, packet);

            string message = string.Empty;

            switch (packet.GroupType)
            {
                case GroupType.FRIEND:
                    message = packet.Name + " ต้องการเป็นเพื่อนกับคุณ";
                    break;
                case GroupType.PARTY:
                    message = packet.Name + " ต้องการชวนคุณเข้าร่วมปาร์ตี้";
                    break;
                case GroupType.GUILD:
                    message = packet.Name + " ต้องการชวนคุณเข้าร่วมกิลด์";
                    break;
            }

            AlertPanel.AlertShow(2, "ยืนยันรายการ", message, (evt, args) => {

                AlertPanel.AlertHide();

                // args[1] is the dialog's yes/no answer. GroupAccept is sent with either answer,
                // so a refusal also reaches the server, and EVENT_INVITE_RESPOND fires in both
                // cases.
                bool flag = (bool)args[1];

                cPacket.GroupAccept(packet.GroupType, packet.Id, flag);

                Dispatch(EVENT_INVITE_RESPOND, packet.GroupType, packet.Id);

            }, false, 3, true);

        }

        private void OnSelectMenu(GroupType type)
        {

        }

        /// <summary>
        /// Switches the shown tab, then requests its members or draws them from the cache. If a
        /// request is already pending, the loading view stays on until AddMemberFinish draws the
        /// list.
        /// </summary>
        private void LoadGroupMember(GroupType type)
        {
            
            // True unless both the current and the requested type are NONE. For example, clicking
            // NONE while on FRIEND plays the sound, but clicking NONE while on NONE does not.
            if (mCurType != GroupType.NONE || type != mCurType)
            {
                mMap.OnSoundActive(1005);
            }

            mCurType = type;

            mLoading.SetActive(true);

            mPlayerContainer.gameObject.SetActive(false);

            mUpdateButton.interactable = false;

            int _lastType = (int)type;

            // State 0: old slots are cleared and a request goes out tagged with the tick count.
            // AddMember and AddMemberFinish accept only replies that carry this tag.
            if (mLoadId[_lastType] == 0)
            {

                ClearPlayerSlot();

                mLoadId[_lastType] = System.Environment.TickCount;

                cPacket.GroupMember(mLoadId[_lastType], type);

            }
            else if (mLoadId[_lastType] == -1)
            {

                // State -1: the cache is complete, so it is drawn without a request. Any other
                // value means a request is pending, and nothing more happens here.
                DisplayMember(mMembers[_lastType], type);

            }

        }

        /// <summary>
        /// Performs the same load as LoadGroupMember, but without the sound, the loading view or
        /// the update-button change.
        /// </summary>
        public void LoadGroupMemberForMiniChatBox(GroupType type)
        {

            mCurType = type;

            int _lastType = (int)type;

            if (mLoadId[_lastType] == 0)
            {

                ClearPlayerSlot();

                mLoadId[_lastType] = System.Environment.TickCount;

                cPacket.GroupMember(mLoadId[_lastType], type);

            }
            else if (mLoadId[_lastType] == -1)
            {

                DisplayMember(mMembers[_lastType], type);

            }

        }

        /// <summary>
        /// Forces a reload of the current tab. It resets the unit-menu buttons, empties that type's
        /// cache and sets its state to 0 so LoadGroupMember sends a new request.
        /// </summary>
        public void Refresh()
        {

            SetUnitMenuInActive();

            int _lastType = (int)mCurType;

            mUpdateButton.interactable = false;

            mLoadId[_lastType] = 0;

            // Because the cache is emptied before the request, members pushed with load id 0
            // during the load land in the new cache. The matching reply then overwrites them
            // instead of adding duplicates.
            mMembers[_lastType].Clear();

            LoadGroupMember(mCurType);

        }

        /// <summary>
        /// Destroys every visible slot. The mPlayerNone placeholder sits in another container and
        /// is left alone.
        /// </summary>
        private void ClearPlayerSlot()
        {
            foreach (KeyValuePair<int, CommunityPlayerSlot> entry in mPlayerSlot)
            {
                entry.Value.Destroy();
            }
            mPlayerSlot.Clear();
        }

        /// <summary>
        /// Stores one member reply. Load id 0 marks a pushed single change: it is added only if
        /// new, and gets a slot at once when its type is already loaded. A nonzero id must match
        /// that type's pending request and then adds or replaces the entry. Any other id is
        /// dropped.
        /// </summary>
        private void AddMember(int loadId, GroupMember member)
        {

            int _lastType = (int)member.Type;

            Dictionary<int, GroupMember> list = mMembers[_lastType];

            if (mStatus.CharId != member.Id)
            {

                if (loadId == 0)
                {

                    if (!list.ContainsKey(member.Id))
                    {

                        list.Add(member.Id, member);

                        if (mLoadId[_lastType] == -1)
                        {

                            AddPlayerSlot(member);

                        }

                    }

                }
                else if(mLoadId[_lastType] == loadId)
                {

                    if (!list.ContainsKey(member.Id))
                    {

                        list.Add(member.Id, member);

                    }
                    else
                    {

                        list[member.Id] = member;

                    }

                }

            }
            else
            {

                // The player's own entry is not cached. It is cast to PartyMember only to raise
                // the leader flag on the status bar, and this method never lowers that flag.
                PartyMember self = (PartyMember)member;

                if(self.Leader)
                {

                    this.GetPanel<PlayerStatusBarPanel>().Leader = true;

                }

            }

            // For type index 2, every reply is forwarded to listeners, including stale ones and
            // the player's own entry, because this dispatch sits outside the checks above.
            if(_lastType == 2)
            {

                Dispatch(EVENT_ADD_MEMBER, loadId, member);

            }

        }

        /// <summary>
        /// Marks the type as loaded even when the count is 0. The list is drawn only if that type
        /// is still the selected tab. The end of a stale reply is dropped like its members (opening
        /// the panel loads the list twice).
        /// </summary>
        private void AddMemberFinish(int loadId, GroupType type, int count)
        {
            if (mLoadId[(int)type] != loadId) return;

            mLoadId[(int)type] = -1;

            if (mCurType == type)
            {

                DisplayMember(mMembers[(int)type], type);

            }

        }

        /// <summary>
        /// Id -1 removes every cached member of the type, sending one EVENT_REMOVE_MEMBER per
        /// member for PARTY. Any other id removes one member. The player's own id is ignored. Slots
        /// change only while the panel is shown on that tab.
        /// </summary>
        private void RemoveMember(GroupType type, int id)
        {

            if (mStatus.CharId != id)
            {
                if (id == -1)
                {
                    // Copied to an array first because the loop removes entries from the same
                    // dictionary.
                    GroupMember[] list = mMembers[(int)type].Values.ToArray();
                    foreach (GroupMember mem in list)
                    {
                        mMembers[(int)type].Remove(mem.Id);

                        if(type == GroupType.PARTY)
                        {
                            Dispatch(EVENT_REMOVE_MEMBER, type, mem.Id);
                        }
                    }
                }
                else
                {
                    mMembers[(int)type].Remove(id);

                    if (type == GroupType.PARTY)
                    {
                        Dispatch(EVENT_REMOVE_MEMBER, type, id);
                    }
                }

                if (IsShow() && mCurType == type)
                {
                    RemovePlayerSlot(type, id);
                }

            }

        }

        private void MemberOffline(GroupType type, int id, bool flag)
        {

            // Searches the visible slots by id on whatever tab is shown, ignoring the type. The
            // cache is not touched, and a flag of true marks the slot inactive.
            CommunityPlayerSlot slot = mPlayerSlot.Values.FirstOrDefault((CommunityPlayerSlot _slot) => { return _slot.Id == id; });

            if (slot != null)
            {

                slot.ActivePlayer = !flag;

            }

        }

        /// <summary>
        /// Appends a slot at key Count, but only for members of the current tab and never for the
        /// player. The slot's select and deselect events drive the unit menu.
        /// </summary>
        private void AddPlayerSlot(GroupMember member)
        {

            if (mCurType != member.Type || mStatus.CharId == member.Id)
            {

                return;

            }

            CommunityPlayerSlot slot = new CommunityPlayerSlot();
            slot.Object.transform.SetParent(this.mPlayerContainer);
            slot.AddListener(CommunityPlayerSlot.EVENT_SELECT, OnSelect);
            slot.AddListener(CommunityPlayerSlot.EVENT_DESELECT, OnDeselect);

            slot.UpdateDetail(member);

            mPlayerSlot.Add(mPlayerSlot.Count, slot);

        }

        /// <summary>
        /// With id -1, every slot is destroyed. Otherwise the first slot with that id is destroyed,
        /// each later slot moves down one key, and the last key is removed. For example, with keys
        /// 0..3 and the id found at 1, slot 2 moves to key 1, slot 3 moves to key 2, and key 3 is
        /// removed.
        /// </summary>
        private void RemovePlayerSlot(GroupType type, int id)
        {

            if (id == -1)
            {

                for (int i = 0, size = mPlayerSlot.Count; i < size; i++)
                {

                    mPlayerSlot[i].Destroy();

                }

                mPlayerSlot.Clear();

            }
            else
            {

                for (int i = 0, size = mPlayerSlot.Count; i < size; i++)
                {

                    if (mPlayerSlot[i].Id == id)
                    {

                        mPlayerSlot[i].Destroy();

                        for (int j = i + 1; j < size; j++)
                        {
                            mPlayerSlot[j - 1] = mPlayerSlot[j];
                        }

                        mPlayerSlot.Remove(size - 1);

                        break;

                    }

                }

            }

        }

        /// <summary>
        /// Reuses existing slots by position, following the dictionary's enumeration order. Extra
        /// members get new slots, and extra slots are destroyed from the end. For example, 5 slots
        /// and 3 members update slots 0 to 2, then destroy slots 4 and 3.
        /// </summary>
        private void DisplayMember(Dictionary<int, GroupMember> list, GroupType type)
        {
            
            // Resets the scrollbar to full size and to value 1 before the content changes.
            mScrollbar.size = 1f;
            mScrollbar.value = 1f;


            if (mPlayerSlot.Count < list.Count)
            {
                int loop = 0;
                foreach (KeyValuePair<int, GroupMember> entry in list)
                {
                    if (mPlayerSlot.ContainsKey(loop))
                    {
                        mPlayerSlot[loop].UpdateDetail(entry.Value);
                    }
                    else
                    {
                        // AddPlayerSlot appends at key Count, which equals loop here as long as
                        // every earlier member got a slot.
                        AddPlayerSlot(entry.Value);
                    }
                    loop++;
                }
            }
            else if (mPlayerSlot.Count > list.Count)
            {
                int loop = 0;
                foreach (KeyValuePair<int, GroupMember> entry in list)
                {
                    mPlayerSlot[loop].UpdateDetail(entry.Value);
                    loop++;
                }

                for (int i = mPlayerSlot.Count - 1; i >= loop; i--)
                {
                    mPlayerSlot[i].Destroy();
                    mPlayerSlot.Remove(i);
                }
            }
            else
            {
                int loop = 0;
                foreach (KeyValuePair<int, GroupMember> entry in list)
                {
                    mPlayerSlot[loop].UpdateDetail(entry.Value);
                    loop++;
                }
            }

            // An empty list shows the mNone marker and a placeholder slot in the mini chat box. A
            // non-empty list removes the placeholder.
            if (mPlayerSlot.Count > 0)
            {
                mNone.SetActive(false);
                if(mPlayerNone != null)
                {
                    mPlayerNone.Destroy();
                    mPlayerNone = null;
                }
            }
            else
            {
                mNone.SetActive(true);
                if(mPlayerNone == null)
                {
                    CommunityPlayerSlot playerNone = new CommunityPlayerSlot();
                    playerNone.SetNone();
                    playerNone.Object.transform.SetParent(mMiniChatBox.mPlayerContainer);
                    mPlayerNone = playerNone;
                }
            }

            // LoadGroupMember, Refresh and CheckPlayList turn these states off, and only this
            // method turns them back on.
            mLoading.SetActive(false);

            mPlayerContainer.gameObject.SetActive(true);

            mUpdateButton.interactable = true;

            // With the default id 0, this untoggles every toggled slot whose id is not 0.
            ClearToggle();

        }

        /// <summary>
        /// Checks the cache rather than the slots, so a type that has not been loaded reports
        /// false.
        /// </summary>
        public bool FindPlayer(GroupType type, int id)
        {

            return mMembers[(int)type].ContainsKey(id);

        }

        /// <summary>
        /// args[0] is the slot and args[1] its offline flag, which is passed to SetUnitMenu as its
        /// active argument. The other slots are untoggled so that only one stays selected.
        /// </summary>
        private void OnSelect(int evt, object[] arguments)
        {

            CommunityPlayerSlot slot = (CommunityPlayerSlot)arguments[0];

            bool isOffline = (bool)arguments[1];

            ClearToggle(slot.Id);

            mCurrentSlot = slot;

            SetUnitMenu(mCurrentSlot.Id, isOffline);

        }

        /// <summary>
        /// Resets the unit-menu buttons only when this list holds a selection.
        /// </summary>
        private void OnDeselect(int evt, object[] arguments)
        {

            if (mCurrentSlot != null)
            {

                SetUnitMenuInActive();

                mCurrentSlot = null;

            }

        }

        /// <summary>
        /// Uses the unit menu panel's own target id instead of this list's selection. An id of 0 or
        /// less does nothing.
        /// </summary>
        private void OnViewDetail(int evt, object[] arguments)
        {
            int targetId = mUnitMenuPanel.getPlyID;

            int selectedId = GetPlayerId();

            if (targetId > 0)
            {
                GetPanel<PlayerDetailPanel>().LoadPlayerStatus(targetId);
            }
        }

        /// <summary>
        /// Unit-menu version of the invite, where the type comes in args[0]. The name is read
        /// before the dialog opens, and the invite is sent only if the player confirms.
        /// </summary>
        private void OnGroupInvite(int evt, object[] arguments)
        {

            string targetName = GetPlayerName();

            if(targetName == null)
            {

                return;

            }

            GroupType type = (GroupType)arguments[0];

            string action = string.Empty;

            switch (type)
            {

                case GroupType.FRIEND:
                    action = "คำเชิญขอเป็นเพื่อน";
                    break;
                case GroupType.PARTY:
                    action = "คำเชิญเข้าร่วมปาร์ตี้";
                    break;
                case GroupType.GUILD:
                    action = "คำเชิญเข้าร่วมกิลด์";
                    break;

            }

            AlertPanel.AlertShow(2, "ยืนยันรายการ", "คุณต้องการส่ง" + action + "ให้กับ \"" + targetName + "\" ใช่หรือไม่", (pevt, pargs) => {

                AlertPanel.AlertHide();

                bool flag = (bool)pargs[1];

                if (flag)
                {

                    cPacket.GroupInvite(type, targetName);

                }

            }, true, 3);

        }

        /// <summary>
        /// Unlike the invite, the delete packet carries an id. GetPlayerId is called when the
        /// player confirms, so the id sent belongs to whoever is selected at that moment.
        /// </summary>
        private void OnGroupRemove(int evt, object[] arguments)
        {

            string targetName = GetPlayerName();

            if (targetName == null)
            {

                return;

            }

            GroupType type = (GroupType)arguments[0];

            string action = string.Empty;

            switch (type)
            {

                case GroupType.FRIEND:
                    action = "ลบเพื่อน";
                    break;
                case GroupType.PARTY:
                    action = "ขับไล่สมาชิกปาร์ตี้";
                    break;
                case GroupType.GUILD:
                    action = "ขับไล่สมาชิกกิลด์";
                    break;

            }

            AlertPanel.AlertShow(2, "ยืนยันรายการ", "คุณต้องการ" + action + " \"" + targetName + "\" ใช่หรือไม่", (pevt, pargs) => {

                AlertPanel.AlertHide();

                bool flag = (bool)pargs[1];

                if (flag)
                {

                    cPacket.GroupDelete(type, GetPlayerId());

                }

            }, true, 3);

        }

        /// <summary>
        /// Asks to hand party leadership to the selected player. As with removal, the id is read at
        /// confirm time.
        /// </summary>
        private void OnChangePartyLeader(int evt, object[] arguments)
        {

            string targetName = GetPlayerName();

            if (targetName == null)
            {

                return;

            }

            AlertPanel.AlertShow(2, "ยืนยันรายการ", "คุณต้องการมอบสิทธิ์หัวหน้าปาร์ตี้ให้กับ \"" + targetName + "\" ใช่หรือไม่", (pevt, pargs) => {

                AlertPanel.AlertHide();

                bool flag = (bool)pargs[1];

                if (flag)
                {

                    cPacket.PartyUpdateLeader(GetPlayerId());

                }

            }, true, 3);

        }

        /// <summary>
        /// Requires an id other than 0 and a non-null name. The pair is passed on through
        /// EVENT_WHISPER.
        /// </summary>
        private void OnWhisper(int evt, object[] arguments)
        {
            int targetId = GetPlayerId();

            string targetName = GetPlayerName();

            if (targetId == 0 || targetName == null)
            {

                return;

            }

            Dispatch(EVENT_WHISPER, targetId, targetName);
        }

        /// <summary>
        /// Untoggles the selected slot but leaves mCurrentSlot set.
        /// </summary>
        private void OnClose(int evt, object[] arguments)
        {

            if(mCurrentSlot != null)
            {

                mCurrentSlot.IsToggle = false;

            }

        }

        /// <summary>
        /// Picks the target in a fixed order: this list's selected slot, then the unit menu's
        /// selected player, then the stall viewer's slot. Returns 0 when none of them is set.
        /// </summary>
        private int GetPlayerId()
        {

            int targetId = 0;

            if (mCurrentSlot != null)
            {
                
                targetId = mCurrentSlot.Id;

            }
            else if (mUnitMenuPanel.SelectPlayer != null)
            {

                targetId = mUnitMenuPanel.SelectPlayer.Id;

            }
            else if (mStallViewerPanel != null && mStallViewerPanel.CurrentSlot != null)
            {

                targetId = mStallViewerPanel.CurrentSlot.CharId;

            }else if(mStallViewerPanel == null)
            {

                // The stall viewer is looked up again when the lookup in Run found none.
                mStallViewerPanel = this.GetPanel<StallViewerPanel>();

                if(mStallViewerPanel != null && mStallViewerPanel.CurrentSlot != null)
                {

                    targetId = mStallViewerPanel.CurrentSlot.CharId;

                }

            }
            return targetId;
        }

        /// <summary>
        /// Uses the same order as GetPlayerId, so both name the same player while the selection is
        /// unchanged. Returns null when nothing is selected, which the invite, remove and whisper
        /// handlers treat as having no target.
        /// </summary>
        private string GetPlayerName()
        {

            string targetName = null;

            if (mCurrentSlot != null)
            {

                targetName = mCurrentSlot.Name;

            }
            else if (mUnitMenuPanel.SelectPlayer != null)
            {

                targetName = mUnitMenuPanel.SelectPlayer.Status.Name;

            }
            else if (mStallViewerPanel != null && mStallViewerPanel.CurrentSlot != null)
            {

                targetName = mStallViewerPanel.CurrentSlot.CharName;

            }else if(mStallViewerPanel == null)
            {

                mStallViewerPanel = this.GetPanel<StallViewerPanel>();

                if(mStallViewerPanel != null && mStallViewerPanel.CurrentSlot != null)
                {

                    targetName = mStallViewerPanel.CurrentSlot.CharName;

                }

            }
            return targetName;
        }

        private void ClearToggle(int id = 0)
        {

            foreach(CommunityPlayerSlot slot in mPlayerSlot.Values)
            {

                if(slot.Id != id && slot.IsToggle)
                {

                    slot.IsToggle = false;

                }

            }

        }

        /// <summary>
        /// Clears all three selection sources that GetPlayerId and GetPlayerName read, so they then
        /// return 0 and null.
        /// </summary>
        private void ClearAfterSelect()
        {

            mCurrentSlot = null;

            mUnitMenuPanel.SelectPlayer = null;

            if (mStallViewerPanel != null)
            {

                mStallViewerPanel.CurrentSlot = null;

            }
            else
            {

                mStallViewerPanel = this.GetPanel<StallViewerPanel>();

                if (mStallViewerPanel != null)
                {

                    mStallViewerPanel.CurrentSlot = null;

                }

            }

        }


        /// <summary>
        /// The ids 20 to 25 must match the events the unit menu panel dispatches.
        /// RemoveMenuListener must list the same pairs so the handlers come off again; it runs
        /// first so a menu shown again does not add the handlers twice.
        /// </summary>
        public void AddMenuListener()
        {
            RemoveMenuListener();
            mUnitMenuPanel.AddListener(UnitMenuPanel.EVENT_VIEW_DETAIL, OnViewDetail);
            mUnitMenuPanel.AddListener(UnitMenuPanel.EVENT_GROUP_INVITE, OnGroupInvite);
            mUnitMenuPanel.AddListener(UnitMenuPanel.EVENT_GROUP_REMOVE, OnGroupRemove);
            mUnitMenuPanel.AddListener(UnitMenuPanel.EVENT_CHANGE_PARTY_LEADER, OnChangePartyLeader);
            mUnitMenuPanel.AddListener(UnitMenuPanel.EVENT_WHISPER, OnWhisper);
            mUnitMenuPanel.AddListener(UnitMenuPanel.EVENT_CLOSE, OnClose);
        }

        /// <summary>
        /// Listeners are removed by matching the delegate, so this list must name the same event
        /// and handler pairs as AddMenuListener.
        /// </summary>
        public void RemoveMenuListener()
        {
            mUnitMenuPanel.RemoveListener(UnitMenuPanel.EVENT_VIEW_DETAIL, OnViewDetail);
            mUnitMenuPanel.RemoveListener(UnitMenuPanel.EVENT_GROUP_INVITE, OnGroupInvite);
            mUnitMenuPanel.RemoveListener(UnitMenuPanel.EVENT_GROUP_REMOVE, OnGroupRemove);
            mUnitMenuPanel.RemoveListener(UnitMenuPanel.EVENT_CHANGE_PARTY_LEADER, OnChangePartyLeader);
            mUnitMenuPanel.RemoveListener(UnitMenuPanel.EVENT_WHISPER, OnWhisper);
            mUnitMenuPanel.RemoveListener(UnitMenuPanel.EVENT_CLOSE, OnClose);
        }

        /// <summary>
        /// Every show empties the index 0 cache, resets its load state to 0 and then loads NONE, so
        /// that list is requested again each time the panel opens.
        /// </summary>
        public override void Show()
        {

            base.Show();

            mMembers[0].Clear();
            mLoadId[0] = 0;

            LoadGroupMember(GroupType.NONE);

        }

        public override void Hide()
        {

            base.Hide();

        }

        /// <summary>
        /// Starts a friend request without touching the view. The replies fill the cache, and
        /// AddMemberFinish draws them only if FRIEND is the current tab. A pending friend request
        /// is replaced, so its replies become stale.
        /// </summary>
        public void LoadFriend()
        {

            int type = (int)GroupType.FRIEND;

            mLoadId[type] = System.Environment.TickCount;

            cPacket.GroupMember(mLoadId[type], GroupType.FRIEND);

        }

        /// <summary>
        /// Clears the packet binder first so no reply reaches the caches as they are emptied. Then
        /// it removes the menu listeners, destroys the slots and clears every cache.
        /// </summary>
        public override void Destroy()
        {

            mPacketBinder.Clear();

            mMenuPanel.RemoveListener((int)CommunityMenuPanel.CommunityMenu.PLAYER_LIST, OnOpenPanel);
            mMenuPanel.RemoveListener((int)CommunityMenuPanel.Event.CloseMenu, (evt, args) => { this.Hide(); });
            mMenuPanel.RemoveListener(BaseUIPanel.EVENT_HIDE, OnClosePanel);

            foreach (KeyValuePair<int, CommunityPlayerSlot> entry in mPlayerSlot)
            {

                entry.Value.Destroy();

            }

            mPlayerSlot.Clear();
            
            for (int i = 0; i < mMembers.Length; i++)
            {

                mMembers[i].Clear();

            }

            base.Destroy();
        }

        /// <summary>
        /// Switches to the party tab and reports whether id is in the party cache. It can return
        /// true only when that cache is already loaded. If the cache is unloaded, a request is sent
        /// and false is returned, and while a request is pending it also returns false.
        /// </summary>
        public bool CheckPlayList(int id)
        {
            GroupType type = GroupType.PARTY;

            mCurType = type;

            mLoading.SetActive(true);

            mPlayerContainer.gameObject.SetActive(false);

            mUpdateButton.interactable = false;

            int _lastType = (int)type;

            if (mLoadId[_lastType] == 0)
            {
                ClearPlayerSlot();

                mLoadId[_lastType] = System.Environment.TickCount;

                cPacket.GroupMember(mLoadId[_lastType], type);

            }
            else if (mLoadId[_lastType] == -1)
            {
                Dictionary<int, GroupMember> list = mMembers[_lastType];
                foreach (KeyValuePair<int, GroupMember> entry in list)
                {
                    // Writes each compared pair to the Unity console.
                    Debug.Log(entry.Value.Id + " == " + id);
                    if (entry.Value.Id == id)
                    {
                        return true;
                    }
                }
            }

            return false;

        }

        #region Unit Menu

        /// <summary>
        /// Decides which add or remove buttons appear for the selected player and which accept
        /// clicks. Nothing changes when the target is the player.
        /// </summary>
        private void SetUnitMenu(int unitId, bool active = true)
        {

            int targetPlayerId = unitId;

            // targetStatusId is the player's own id, so the IsLeader calls below ask whether the
            // player leads the party.
            int targetStatusId = mMap.GetPlayerStatus().CharId;

            if (targetStatusId != targetPlayerId)
            {

                // A non-friend gets the add button, enabled only when active is true. A friend
                // gets the remove button.
                if (!FindPlayer(GroupType.FRIEND, targetPlayerId))
                {
                    if (active)
                    {
                        mFriendAddButton.interactable = true;
                        mFriendAddButton.gameObject.SetActive(true);
                        mFriendRemoveButton.gameObject.SetActive(false);
                    }
                    else
                    {
                        mFriendAddButton.interactable = false;
                        mFriendAddButton.gameObject.SetActive(true);
                        mFriendRemoveButton.gameObject.SetActive(false);
                    }
                }
                else
                {
                    mFriendRemoveButton.gameObject.SetActive(true);
                    mFriendAddButton.gameObject.SetActive(false);
                }

                // In an established party, a member gets the remove button, enabled only when the
                // player leads. A non-member gets an enabled add button only if the player leads
                // and the party is not full; otherwise the party buttons stay as they were. With
                // no party, the add button shows, enabled according to active.
                if (mPartyPanel.IsEstablishParty())
                {
                    if (FindPlayer(GroupType.PARTY, targetPlayerId))
                    {
                        if (mPartyPanel.IsLeader(targetStatusId))
                        {
                            mPartyRemoveButton.interactable = true;
                            mPartyRemoveButton.gameObject.SetActive(true);
                            mPartyAddButton.gameObject.SetActive(false);
                        }
                        else
                        {
                            mPartyRemoveButton.interactable = false;
                            mPartyRemoveButton.gameObject.SetActive(true);
                            mPartyAddButton.gameObject.SetActive(false);
                        }
                    }
                    else if (mPartyPanel.IsLeader(targetStatusId))
                    {
                        if (!mPartyPanel.IsFullMember())
                        {
                            mPartyAddButton.interactable = true;
                            mPartyAddButton.gameObject.SetActive(true);
                            mPartyRemoveButton.gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    if (active)
                    {
                        mPartyAddButton.interactable = true;
                        mPartyAddButton.gameObject.SetActive(true);
                        mPartyRemoveButton.gameObject.SetActive(false);
                    }
                    else
                    {
                        mPartyAddButton.interactable = false;
                        mPartyAddButton.gameObject.SetActive(true);
                        mPartyRemoveButton.gameObject.SetActive(false);
                    }
                }

                // The guild add button is shown but disabled for every target, and the guild
                // remove button is left untouched.
                mGuildAddButton.gameObject.SetActive(true);
                mGuildAddButton.interactable = false;

                mWhisperButton.gameObject.SetActive(true);

                if (active)
                {
                    mWhisperButton.interactable = true;
                }
                else
                {
                    mWhisperButton.interactable = false;
                }

            }

        }

        /// <summary>
        /// Twin of the event-driven invite above, for the panel's own buttons, taking the type
        /// directly.
        /// </summary>
        private void OnGroupInvite(GroupType type)
        {

            string targetName = GetPlayerName();

            if (targetName == null)
            {

                return;

            }

            string action = string.Empty;

            switch (type)
            {

                case GroupType.FRIEND:
                    action = "คำเชิญขอเป็นเพื่อน";
                    break;
                case GroupType.PARTY:
                    action = "คำเชิญเข้าร่วมปาร์ตี้";
                    break;
                case GroupType.GUILD:
                    action = "คำเชิญเข้าร่วมกิลด์";
                    break;

            }

            AlertPanel.AlertShow(2, "ยืนยันรายการ", "คุณต้องการส่ง" + action + "ให้กับ \"" + targetName + "\" ใช่หรือไม่", (pevt, pargs) => {

                AlertPanel.AlertHide();

                bool flag = (bool)pargs[1];

                if (flag)
                {

                    cPacket.GroupInvite(type, targetName);

                }

            }, true, 3);

        }

        /// <summary>
        /// Twin of the event-driven removal. Here too, the id is read when the dialog is confirmed.
        /// </summary>
        private void OnGroupRemove(GroupType type)
        {

            string targetName = GetPlayerName();

            if (targetName == null)
            {

                return;

            }

            string action = string.Empty;

            switch (type)
            {

                case GroupType.FRIEND:
                    action = "ลบเพื่อน";
                    break;
                case GroupType.PARTY:
                    action = "ขับไล่สมาชิกปาร์ตี้";
                    break;
                case GroupType.GUILD:
                    action = "ขับไล่สมาชิกกิลด์";
                    break;

            }

            AlertPanel.AlertShow(2, "ยืนยันรายการ", "คุณต้องการ" + action + " \"" + targetName + "\" ใช่หรือไม่", (pevt, pargs) => {

                AlertPanel.AlertHide();

                bool flag = (bool)pargs[1];

                if (flag)
                {

                    cPacket.GroupDelete(type, GetPlayerId());

                }

            }, true, 3);

        }

        private void OnWhisper()
        {

            int targetId = GetPlayerId();

            string targetName = GetPlayerName();

            if (targetId == 0 || targetName == null)
            {

                return;

            }

            Dispatch(EVENT_WHISPER, targetId, targetName);

        }

        /// <summary>
        /// Resting state of the unit menu: the add buttons and whisper are shown but disabled, and
        /// the remove buttons are hidden. Refresh and OnDeselect return the menu to this state.
        /// </summary>
        private void SetUnitMenuInActive()
        {

            mFriendAddButton.interactable = false;
            mPartyAddButton.interactable = false;
            mGuildAddButton.interactable = false;
            mWhisperButton.interactable = false;

            mFriendAddButton.gameObject.SetActive(true);
            mPartyAddButton.gameObject.SetActive(true);
            mGuildAddButton.gameObject.SetActive(true);
            mWhisperButton.gameObject.SetActive(true);

            mFriendRemoveButton.gameObject.SetActive(false);
            mPartyRemoveButton.gameObject.SetActive(false);
            mGuildRemoveButton.gameObject.SetActive(false);

        }

        #endregion

    }

}
