/*
 * Detail panel beside the character list that shows the selected slot's stats, a larger preview
 * and a play button. Init binds the displayed crystal to the stored account, clears the labels,
 * and subscribes OnSelect to CharacterListPanel's EVENT_SELECT. Each selection fills the labels
 * from the slot packet and clones the slot's preview image. Play saves the chosen slot under the
 * character_slot config key and moves to the channel scene, while HideCharacter clears the panel
 * after a deletion.
 */
using UnityEngine;
using UnityEngine.UI;
using BaseUI;
using BaseGame;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Controller;
using Game.GameBundle.Network;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Player;

namespace Game.GameBundle.UI.CharacterList
{
	public class CharacterInfoPanel : BaseUIPanel
    {
        public SceneController cScene;

		/// <summary>
		/// The binder is created here because Init adds to it, so Init must run after Create.
		/// </summary>
		public override void Create()
		{
			mDataBinder = new DataBindingBinder();
		}

        public override void Init(object[] arguments)
		{

			Account account = mGameManager.GetStoreData<Account>("account");
			// Keeps Crystal in step with account.Crystal, so when an unlock reply changes the
			// account's crystal, the label follows.
			mDataBinder.Add<int, int>(() => account.Crystal, () => Crystal, DataBindingFlag.ONE);


            Service.SoundResource.Instance.LoadConfigSound();

            SetCharacter(false);
            mPlayButton.onClick.AddListener(ActivePlayer);
            GetPanel<CharacterListPanel>().AddListener(CharacterListPanel.EVENT_SELECT, OnSelect);
        }

        public override void Destroy()
        {
            if (mPlayerImage != null)
            {
                mPlayerImage.Destory();
            }
			base.Destroy();
        }

        [UIPath("NameText")]
        Text mName;
        [UIPath("JobText")]
        Text mJob;
        [UIPath("JobImage")]
        Image mJobImage;
        [UIPath("JobText/LevelText")]
        Text mLevel;
        [UIPath("JobPointImage/Point")]
        Text mPointImp;
        [UIPath("JobPointImage/JobPointText")]
        Text mJobPoint;
        [UIPath("HpImage/Text")]
        Text mHp;
        [UIPath("HpImage/HP")]
        Text mHpImp;
        [UIPath("MpImage/Text")]
        Text mMp;
        [UIPath("MpImage/MP")]
        Text mMpImp;
        [UIPath("ExpImage/Text")]
        Text mExp;
        [UIPath("ExpImage/EXP")]
        Text mExpImp;
        [UIPath("PlayButton")]
        Button mPlayButton;
        
        [UIPath("ViewPoint")]
        GameObject mViewPoint;
        [UIPath("Gold")]
        GameObject mGoldObj;
        [UIPath("Crystal")]
        GameObject mCrystalObj;
        [UIPath("Gold/Text")]
        Text mGold;
        [UIPath("Crystal/Text")]
        Text mCrystal;

        int mSlot;
        PlayerImage mPlayerImage;
        private DataBindingBinder mDataBinder;
        int i;

        void SetCharacter(bool value)
        {
            if(!IsShow())
            {
                Show();
            }

            // Placeholders are written only when clearing; with true, OnSelect fills the real
            // values. The crystal is the account's: the binding keeps it, whatever the slot.
            if(!value)
            {
                mName.text = "-----";
                mJob.text = "----------";
                mLevel.text = "--";
                mHp.text = "-----";
                mMp.text = "-----";
                mExp.text = "-----";
                mGold.text = "-----";
            }

            mJobImage.gameObject.SetActive(value);
            mJobPoint.gameObject.SetActive(value);
            mPointImp.gameObject.SetActive(value);
            mViewPoint.gameObject.SetActive(value);
            mPlayButton.gameObject.SetActive(value);
        }

        void ActivePlayer()
        {
            Service.SoundResource.Instance.OnSoundActive(WORLD_CONST.SC1004);

            // mSlot is set by OnSelect from the chosen entry's id. A negative value shows an error
            // alert and returns before anything is saved.
            if (mSlot < 0)
            {
                AlertPanel.AlertShow(AlertPanel.TYPE_ERROR, "ผิดพลาด", "กรุณาเลือกตัวละคร", true);
                return;
            }

            // CharacterListPanel reads this key in its Init to reopen the slot on a later visit.
            // The config is saved before the scene change starts.
            Service.SystemResource.Instance.SetConfig("character_slot", mSlot);
            Service.SystemResource.Instance.SaveConfig();

            LoadingPanel.LoadingShow((evt2, args2) =>
            {
                cScene.Create<Scene.ChannelScene>();
            });
        }

        /// <summary>
        /// The label holds the value. The setter formats it with group separators and the getter
        /// strips commas before parsing, so 12345 shows as 12,345 and reads back as 12345. While
        /// the placeholder is shown, int.Parse throws on it.
        /// </summary>
        public int Gold
        {
            get
            {
                return int.Parse(mGold.text.Replace(",", string.Empty));
            }
            set
            {
                mGold.text = value.ToString("#,0");
            }
        }

        public int Crystal
        {
            get
            {
                return int.Parse(mCrystal.text.Replace(",", string.Empty));
            }
            set
            {
                mCrystal.text = value.ToString("#,0");
            }
        }

        private void OnSelect(int evt, params object[] arguments)
		{

            // i counts selections since the last HideCharacter, so the selection sound plays on
            // every selection except the first.
            if(i>0)
            {
                Service.SoundResource.Instance.OnSoundActive(WORLD_CONST.SC1005);
            }
            i++;

			SetCharacter(true);

            CharacterChoice choice = (CharacterChoice)arguments[0];
			PacketPlayerSlot slot = choice.Info;
            JobData job = Service.MMOResource.Instance.GetJob(slot.Job);

            mSlot = choice.Id;
            mName.text = System.Text.Encoding.UTF8.GetString(slot.Name);
            mJob.text = job.Name;
            mJobImage.sprite = Service.UIResource.Instance.GetSmallJobIcon(job.Id);
            mLevel.text = slot.Level.ToString();
            mJobPoint.text = slot.JobPoint.ToString();
            mHp.text = string.Format("{0} / {1}", slot.Hp, slot.MaxHp);
            mMp.text = string.Format("{0} / {1}", slot.Mp, slot.MaxMp);
           
            // This is float division, so a MaxExp of zero raises no exception. Example: Exp 250
            // and MaxExp 1000 give 25.00%.
            float per =  (float)slot.Exp / (float)slot.MaxExp * 100;
            mExp.text = per.ToString("#0.00") + "%";
            Gold = slot.Gold;

            if (mPlayerImage != null)
            {
                mPlayerImage.Destory();
            }
            // The list entry keeps its own image, and this panel works on a clone at 2.5 scale.
            // The previous clone is destroyed first, so only one large preview exists.
            mPlayerImage = choice.Image.Clone();
            mPlayerImage.SetParent(mViewPoint);
            mPlayerImage.SetScale(2.5f, 2.5f);
		}

        /// <summary>
        /// Resetting i makes the next selection silent, like the first one after Init.
        /// </summary>
        public void HideCharacter()
        {
            i = 0;
            SetCharacter(false);
        }
    }
}
