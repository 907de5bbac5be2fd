/*
 * Runs the top option bar with the crystal count, the account name and a settings toggle. A
 * ToggleManager reports toggle selection to OnSelectMenu and deselection to OnDeselectMenu, which
 * show or hide the ChannelSetting and MenuBackgroundPanel panels and dispatch open or close
 * events. Init binds the stored account's Crystal value to the Crystal property.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using BaseUI;
using BaseGame;
using Libraries;
using Game.GameBundle.Controller;

namespace Game.GameBundle.UI
{
    public class OptionBarPanel : BaseUIPanel
    {
        public const int NONE = 0;
        public const int SETTING = 1;

        public const int EVENT_OPEN_OPTION_BAR = 10;
        public const int EVENT_CLOSE_OPTION_BAR = 11;

        [UIPath("CrystalValue")]
        private Text mCrystal;
        [UIPath("AccountName")]
        private Text mAccountName;
        [UIPath("SettingButton")]
        private Toggle mSettingButton;
        private ToggleManager mToggleManager;
        private DataBindingBinder mDataBinder;
        public ServerController cServer;
        private int mCurrentToggle;
        public Game.GameBundle.Controller.SceneController cScene;

        public override void Create()
        {
            mDataBinder = new DataBindingBinder();
            mToggleManager = new ToggleManager(true);
			// SETTING is the id the toggle manager passes back for this toggle.
			mToggleManager.Add(SETTING, mSettingButton);
            mToggleManager.OnSelect += OnSelectMenu;
            mToggleManager.OnDeselect += OnDeselectMenu;
        }

        public override void Init(object[] arguments)
        {
            var account = mGameManager.GetStoreData<Game.GameBundle.DataModel.Account>("account");
            mDataBinder.Add<int, int>(() => account.Crystal, () => Crystal, DataBindingFlag.ONE);
        }

        public void OnSelectMenu(int id)
        {
            // The previous menu is closed first, so listeners get a close event before the open
            // event, even when mCurrentToggle is NONE and no panel matches.
            OnDeselectMenu(mCurrentToggle);
            mCurrentToggle = id;
            Dispatch(EVENT_OPEN_OPTION_BAR);
            switch(id){
                case SETTING: this.GetPanel<ChannelSetting>().Show(); break;
            }
            this.GetPanel<MenuBackgroundPanel>().Show();
        }

        public void OnDeselectMenu(int id)
        {
            Dispatch(EVENT_CLOSE_OPTION_BAR);
            switch(id){
                case SETTING: this.GetPanel<ChannelSetting>().Hide(); break;
            }
            mCurrentToggle = NONE;
            this.GetPanel<MenuBackgroundPanel>().Hide();
        }

        public void DeselectToggle()
        {
            mToggleManager.Deselect();
        }

        private void OnLogoutComplete(int evt, params object[] args)
        {
            // args[1] carries the alert answer; both answers hide the alert and only true logs
            // out.
            bool answer = (bool)args[1];
            if(answer){
                AlertPanel.AlertHide();
                cServer.Logout();
            }else{
                AlertPanel.AlertHide();
            }
        }

        public void SetNameHeader(string name) {
            mAccountName.text = name;
        }

        public int Crystal {
            // Under a culture that groups with commas, "#,0" turns 12345 into "12,345", and the
            // getter strips the commas before parsing to get 12345 back.
            get { return int.Parse(mCrystal.text.Replace(",", string.Empty)); }
            set { mCrystal.text = value.ToString("#,0"); }
        }

        public override void Destroy()
        {
            mDataBinder.Clear();
            base.Destroy();
        }
    }
}
