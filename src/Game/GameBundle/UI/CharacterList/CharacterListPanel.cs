/*
 * Character-select list that builds one CharacterChoice per account slot from the server's slot
 * list and fills the occupied slots with their data and preview images. Each slot's unlock, create
 * and delete buttons go through a confirmation alert, then to the server or to the create scene.
 * Init binds four packet handlers and reads the saved character_slot. OnLoadAccountSlot creates
 * the entries, then OnLoadPlayerSlot runs once per filled slot and decides, after each preview
 * renders, whether to reopen the saved slot or offer the back button. Selecting a filled slot
 * dispatches EVENT_SELECT, which CharacterInfoPanel handles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using BaseUI;
using BaseGame;
using Libraries;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Controller;
using Game.GameBundle.Network;
using Game.GameBundle.DataModel;
using Game.GameBundle.Scene;

namespace Game.GameBundle.UI.CharacterList
{
	public class CharacterListPanel : BaseUIPanel
	{
		public const int EVENT_SELECT = 10;
		const int NO_PLAYER_ON_SLOT = -1;

        public GameBundle bGame;
		public ServerController cServer;
        public SceneController cScene;

        [UIPath("Container/List")]
        GameObject mContainer;
        [UIPath("Scrollbar")]
        Scrollbar mScrollbar;
        [UIPath("BackButton")]
        Button mBackButton;
        [UIPath("Text")]
        Text mText;
        [UIPath("UpButton")]
        Button mUpButton;
        [UIPath("DownButton")]
        Button mDownButton;

        /// <summary>
        /// Keyed by slot index. CheckPlayerOnSlot reads it with keys 0..Count-1, which works
        /// because OnLoadAccountSlot creates ids from 0 upward without gaps.
        /// </summary>
        Dictionary<int, CharacterChoice> mChoiceList;

        PacketBinder mServerBinder;
        ToggleManager mChoiceManager;
        int mCrystalUnlock;
        int mCharCount;
        int mCharLoad;
        int mSlot;
        bool IsCharacter;

        Action mReady;

        public override void Create()
        {
            IsCharacter = false;

            mChoiceList = new Dictionary<int, CharacterChoice>();
            mChoiceManager = new ToggleManager(false);

            mBackButton.gameObject.SetActive(false);
            mUpButton.interactable = false;
            mDownButton.interactable = false;
        }

		public override void Init(object[] arguments)
		{

            mText.text = "เลือกตัวละครที่ต้องการ หรือกดปุ่ม <color=purple><b>สร้างตัวละคร</b></color> เพื่อสร้างตัวละครใหม่";


            Service.SoundResource.Instance.LoadConfigSound();


            mBackButton.onClick.AddListener(ActivePlayer);

			// Add Drag Event
            mScrollbar.OnInitializePotentialDrag(Settings.EventSetting.Pointer);

            // The toggle manager reports a slot id, and the matching entry is dispatched so
            // CharacterInfoPanel can read its Info and Image. The back button is hidden while a
            // character is selected.
            mChoiceManager.OnSelect += (id) =>
            {
                Dispatch(EVENT_SELECT, mChoiceList[id]);
                mBackButton.gameObject.SetActive(false);
            };

            PacketEvent evt = cServer.GetPacketEvent();

            mServerBinder = cServer.CreateBinder();
            mServerBinder.Add<Action<PacketPlayerList>>("LoadPlayerList", evt.LoadPlayerList, OnLoadAccountSlot);
            mServerBinder.Add<Action<PacketPlayerSlot>>("LoadPlayerSlot", evt.LoadPlayerSlot, OnLoadPlayerSlot);
            mServerBinder.Add<Action<int, bool, string>>("DeletePlayer", evt.DeletePlayer, OnDeletePlayer);
            mServerBinder.Add<Action<PacketUnlockPlayerSlot>>("UnlockPlayerSlot", evt.UnlockPlayerSlot, OnUnlockPlayerSlot);

            // A missing key means NO_PLAYER_ON_SLOT; a stored value picks the slot that
            // OnLoadPlayerSlot will reopen.
            mSlot = Service.SystemResource.Instance.HasConfig("character_slot") ? Service.SystemResource.Instance.GetConfigInt("character_slot") : NO_PLAYER_ON_SLOT;

		}

        /// <summary>
        /// Leaves without a character: it stores -1, the same value as NO_PLAYER_ON_SLOT, and goes
        /// to the channel scene.
        /// </summary>
        void ActivePlayer()
        {
            Service.SystemResource.Instance.SetConfig("character_slot", -1);
            Service.SystemResource.Instance.SaveConfig();

            LoadingPanel.LoadingShow((evt2, args2) =>
            {
                cScene.Create<ChannelScene>();
            });
        }

        void OnLoadAccountSlot(PacketPlayerList data)
        {
            mCharCount = 0;
            mCrystalUnlock = data.CrystalUnlock;

            List<int> playerIds= new List<int>();

            // Each entry of Slots is cast straight to CharacterChoiceState. Locked slots get the
            // unlock price, and filled slots are counted for a detail load. AddCharacter throws on
            // a repeated id, so this handler expects one slot list per panel.
            for (int i = 0, l = data.Slots.Length; i < l; ++i)
            {
                CharacterChoiceState state = (CharacterChoiceState)data.Slots[i];
                CharacterChoice choice = new CharacterChoice(i);

                choice.State = state;

                switch (state)
                {
                    case CharacterChoiceState.UNLOCK:
                        choice.CrystalUnlock = mCrystalUnlock;
                        break;
                    case CharacterChoiceState.INFO:
                        playerIds.Add(i);
                        break;
                }

                AddCharacter(choice);
            }

            // With filled slots, readiness waits for OnLoadPlayerSlot, which counts replies
            // against mCharCount. With none, the panel is ready now, and CheckPlayerOnSlot leaves
            // the back button shown.
            if (playerIds.Count > 0)
            {
                mCharCount = playerIds.Count;
                mCharLoad = 0;
                cServer.LoadPlayerSlots();
            }
            else
            {
                if (mReady != null) mReady();
                CheckPlayerOnSlot();
            }
            
        }

        void OnUnlockPlayerSlot(PacketUnlockPlayerSlot data)
        {

            // Pairs with the LockUI in OnChoiceUnlock. It runs before the error check, so a failed
            // unlock also releases the UI.
            Core.UnLockUI();

            if (data.ErrorCode != 0)
            {
                AlertPanel.AlertShow(AlertPanel.TYPE_ERROR, "ผิดพลาด", "ไม่สามารถปลดล๊อคได้", true);
                return;
            }

            Account account = mGameManager.GetStoreData<Account>("account");
            // Writing the account's crystal updates CharacterInfoPanel through its data binding.
            // The slot then moves to the create display.
            account.Crystal = data.Crystal;

            mChoiceList[data.Slot].State = CharacterChoiceState.CREATE;
        }

        void OnLoadPlayerSlot(PacketPlayerSlot data)
        {
            CharacterChoice choice = mChoiceList[data.Slot];
            choice.Info = data;

            //load image
            int slot = data.Slot;

            // A temporary Player is built from gender, appearance and equipment only to render a
            // preview. Once Apply completes, its skeleton becomes the entry's image and the player
            // is destroyed.
            Player ply = new Player(data.Slot);
            ply.Gender = (Gender)data.Gender;

            ply.View.Appearance.SetBodySkin("default", data.Appearance.HeadColor);
            ply.View.Appearance.SetView(data.Appearance);
            ply.View.Equipment.SetView(data.Equipment);

            ply.View.Apply(() =>
            {
                choice.Image = ply.Spine.ToImage();

                ply.Destroy();

                // Three checks run for each rendered preview. Example with saved slot 1 and filled
                // slots 0 and 1: when slot 0 finishes, mCharLoad is 1 and nothing matches. When
                // slot 1 finishes, slot 1 opens, the back button hides and IsCharacter is set;
                // mCharLoad now equals mCharCount and IsCharacter is true, so the back button
                // stays hidden. If the saved slot is not among the filled ones, the last check
                // shows the back button.
                mCharLoad = mCharLoad + 1;

                if (mSlot == NO_PLAYER_ON_SLOT)
                {
                    if (mReady != null) mReady();
                    mBackButton.gameObject.SetActive(true);
                }

                if (slot == mSlot)
                {
                    if (mReady != null) mReady();
                    mChoiceManager.Open(mSlot);
                    mBackButton.gameObject.SetActive(false);

                    IsCharacter = true;
                }

                if (mCharCount == mCharLoad)
                {
                    if (mReady != null) mReady();

                    if (!IsCharacter)
                    {
                        mBackButton.gameObject.SetActive(true);
                    }
                }
            });
        }

        void OnDeletePlayer(int slot, bool success, string message)
        {

            // Unlocks first, pairing with the LockUI in OnChoiceDelete, so a failure also releases
            // the UI. The server's message is shown as is.
            Core.UnLockUI();

            if (!success)
            {
                AlertPanel.AlertShow(AlertPanel.TYPE_ERROR, "ผิดพลาด", message, true);
                return;
            }

            // The saved slot is forgotten only when it is the deleted one, so a later visit does
            // not try to reopen an empty slot.
            if (Service.SystemResource.Instance.HasConfig("character_slot"))
            {
                int config = Service.SystemResource.Instance.GetConfigInt("character_slot");
                if (config == slot)
                {
                    Service.SystemResource.Instance.RemoveConfig("character_slot");
                }
            }

            GetPanel<CharacterInfoPanel>().HideCharacter();

            // The toggle is removed before the entry switches to CREATE. Leaving INFO also
            // destroys the entry's preview.
            mChoiceManager.Remove(slot);
            mChoiceList[slot].State = CharacterChoiceState.CREATE;

            CheckPlayerOnSlot();
        }

        /// <summary>
        /// Scans slots in id order. Each non-filled slot shows the back button, while the first
        /// filled slot hides it, turns its toggle on and stops. Example: [UNLOCK, INFO, CREATE]
        /// shows the button at 0, then hides it and selects slot 1. With no filled slot, the button
        /// stays visible.
        /// </summary>
        public void CheckPlayerOnSlot()
        {
            for (var x = 0; x < mChoiceList.Count; x++)
            {
                if (mChoiceList[x].State != CharacterChoiceState.INFO)
                {
                    mBackButton.gameObject.SetActive(true);
                }
                else
                {
                    mBackButton.gameObject.SetActive(false);
                    mChoiceList[x].InfoButton.isOn = true;
                    break;
                }
            }
        }

        public void AddCharacter(CharacterChoice choice)
        {

			choice.Object.transform.SetParent(mContainer.transform);
            // EVENT_SELECT and CharacterChoice.EVENT_UNLOCK are both 10, so this registration is
            // what receives the entry's unlock press.
            choice.AddListener(EVENT_SELECT, OnChoiceUnlock);
            choice.AddListener(CharacterChoice.EVENT_CREATE, OnChoiceCreate);
            choice.AddListener(CharacterChoice.EVENT_DELETE, OnChoiceDelete);

            // Only filled slots join the toggle group, so only they can be selected, but every
            // entry is stored in mChoiceList.
            if (choice.State == CharacterChoiceState.INFO)
            {
                mChoiceManager.Add(choice.Id, choice.InfoButton);
            }

            mChoiceList.Add(choice.Id, choice);
        }

        void OnChoiceUnlock(int evt, params object[] arguments)
        {
            CharacterChoice choice = arguments[0] as CharacterChoice;

            Service.SoundResource.Instance.OnSoundActive(WORLD_CONST.SC1004);

            AlertPanel.AlertShow(AlertPanel.TYPE_NOTICE, "ยืนยันรายการ", "คุณต้องการปลดล๊อคใช่หรือไม่", (pevt, pargs) =>
            {
                AlertPanel.AlertHide();

                // pargs[1] carries the confirm answer. A decline plays a sound and does nothing
                // else, as in the create and delete handlers.
                if (!(bool)pargs[1])
                {
                    Service.SoundResource.Instance.OnSoundActive(WORLD_CONST.SC1001);
                    return;
                }

                Account account = mGameManager.GetStoreData<Account>("account");
                int crystal = account.Crystal;

                // Checked locally against the price from the slot list; the server reply in
                // OnUnlockPlayerSlot still decides the outcome.
                if (crystal < mCrystalUnlock)
                {
                    AlertPanel.AlertShow(AlertPanel.TYPE_ERROR, "ผิดพลาด", "คุณมีคริสตัลไม่พอ", true);
                    Service.SoundResource.Instance.OnSoundActive(WORLD_CONST.SC1010);
                    return;
                }

                Service.SoundResource.Instance.OnSoundActive(WORLD_CONST.SC1004);

                Core.LockUI();
                cServer.UnlockPlayerSlot(choice.Id);

            }, true, AlertPanel.BUTTON_ALL);

        }

        void OnChoiceCreate(int evt, params object[] arguments)
        {

            Service.SoundResource.Instance.OnSoundActive(WORLD_CONST.SC1004);

            CharacterChoice choice = arguments[0] as CharacterChoice;

            AlertPanel.AlertShow(AlertPanel.TYPE_NOTICE, "ยืนยันรายการ", "คุณต้องการสร้างตัวละครใหม่ใช่หรือไม่", (pevt, pargs) =>
            {
                AlertPanel.AlertHide();

                if (!(bool)pargs[1])
                {
                    Service.SoundResource.Instance.OnSoundActive(WORLD_CONST.SC1001);
                    return;
                }

                // Sets the background of the SpriteLightKit camera under the main camera to white
                // before the loading panel starts the create scene for this slot id.
                var childTransform = Camera.main.transform.Find("SpriteLightKit");
                var mainCamera = childTransform.GetComponent<Camera>();
                mainCamera.backgroundColor = Color.white;

                Service.SoundResource.Instance.OnSoundActive(WORLD_CONST.SC1004);

                LoadingPanel.LoadingShow((evt2, args2) =>
                {
                    cScene.Create<CreateCharacterScene>(choice.Id);
                });
            }, true, AlertPanel.BUTTON_ALL);

        }

        void OnChoiceDelete(int evt, params object[] arguments)
        {
            Service.SoundResource.Instance.OnSoundActive(WORLD_CONST.SC1004);

            CharacterChoice choice = arguments[0] as CharacterChoice;

            AlertPanel.AlertShow(AlertPanel.TYPE_NOTICE, "ยืนยันรายการ", "คุณต้องการลบตัวละครนี้ใช่หรือไม่", (pevt, pargs) =>
            {
                AlertPanel.AlertHide();

                if (!(bool)pargs[1])
                {
                    Service.SoundResource.Instance.OnSoundActive(WORLD_CONST.SC1001);
                    return;
                }

                Service.SoundResource.Instance.OnSoundActive(WORLD_CONST.SC1004);

                // The UI stays locked until OnDeletePlayer runs.
                Core.LockUI();
                cServer.DeletePlayer(choice.Id);
            }, true, AlertPanel.BUTTON_ALL);
        }

        public override void Destroy()
        {
            // Packet bindings are cleared first, so no server reply reaches this panel while its
            // entries are being destroyed. Each entry's Destroy also frees its preview image.
            mServerBinder.Clear();
            mChoiceManager.Clear(true);

            foreach (var pair in mChoiceList)
            {
                pair.Value.Destroy();
            }

            mChoiceList.Clear();

            base.Destroy();
        }

	}
}
