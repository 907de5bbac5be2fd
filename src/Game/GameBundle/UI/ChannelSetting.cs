/*
 * Option panel with background-music and sound-effect switches, plus buttons that return to the
 * character list or log out. Create restores both switches from saved config before any listener
 * exists, and Init then wires the buttons. Each switch is a pair of On text/button and Off
 * text/button objects, and at any time one pair is visible and the other hidden. Choosing a pair
 * through SetSoundBGTap or SetSoundEffectTap also writes the matching flag on SoundResource.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Game.GameBundle.Controller;
using Game.GameBundle.Network;
using Game.GameBundle.DataModel.Player;

namespace Game.GameBundle.UI
{
    class ChannelSetting : BaseUI.BaseUIPanel
    {
        public SceneController cScene;
        public ServerController cServer;
        public PacketController cPacket;

        PacketBinder mPacketBinder;


        [BaseUI.UIPath("ChangeCharacterButton")]
        Button mChangeCharacterButton;
        [BaseUI.UIPath("LogOutButton")]
        Button mLogOutButton;

        [BaseUI.UIPath("SoundBG/SoundBGTapImage/SoundBGOnText")]
        Text mSoundBGOnText;
        [BaseUI.UIPath("SoundBG/SoundBGTapImage/SoundBGOffText")]
        Text mSoundBGOffText;
        [BaseUI.UIPath("SoundBG/SoundBGTapImage/SoundBGTapOn")]
        Button mSoundBGTapOn;
        [BaseUI.UIPath("SoundBG/SoundBGTapImage/SoundBGTapOff")]
        Button mSoundBGTapOff;

        [BaseUI.UIPath("SoundEffect/SoundEffectTapImage/SoundEffectOnText")]
        Text mSoundEffectOnText;
        [BaseUI.UIPath("SoundEffect/SoundEffectTapImage/SoundEffectOffText")]
        Text mSoundEffectOffText;
        [BaseUI.UIPath("SoundEffect/SoundEffectTapImage/SoundEffectTapOn")]
        Button mSoundEffectTapOn;
        [BaseUI.UIPath("SoundEffect/SoundEffectTapImage/SoundEffectTapOff")]
        Button mSoundEffectTapOff;

        [BaseUI.UIPath("CloseButton")]
        Button mCloseButton;

        Components.TouchEventComponent OnDragSoundBG;
        Components.TouchEventComponent OnDragSoundEffect;

        /// <summary>
        /// Runs LoadSoundCofig here, so the UIPath fields must already be bound when Create is
        /// called. The listeners added later in Init do not fire for this initial state.
        /// </summary>
        public override void Create()
        {
         
            LoadSoundCofig();

        }

        public override void Init(object[] arguments)
        {
            // Cancel
            mCloseButton.onClick.AddListener(() =>
            {
                // Close does not hide this panel itself; it asks OptionBarPanel to deselect its
                // toggle.
                GetPanel<OptionBarPanel>().DeselectToggle();
            });


            // The visible button of each pair switches to the other pair. The On button passes
            // true, which shows the Off pair, and the Off button passes false, which shows the On
            // pair again.
            mSoundBGTapOn.onClick.AddListener(() => { SetSoundBGTap(true); });
            mSoundBGTapOff.onClick.AddListener(() => { SetSoundBGTap(false); });
            

            mSoundEffectTapOn.onClick.AddListener(() => { SetSoundEffectTap(true); });
            mSoundEffectTapOff.onClick.AddListener(() => { SetSoundEffectTap(false); });
            

            // Change Character
            mChangeCharacterButton.onClick.AddListener(() =>
            {
                // Scene creation runs in the callback handed to LoadingShow rather than in the
                // click handler itself; logout below follows the same pattern.
                LoadingPanel.LoadingShow((evt2, args2) =>
                {
                    cScene.Create<Scene.CharacterListScene>();
                });
            });

            // Log Out
            mLogOutButton.onClick.AddListener(() =>
            {
                LoadingPanel.LoadingShow((evt2, args2) =>
                {
                    cServer.Logout();
                });
            });
        }

        /// <summary>
        /// Tap is stored as SoundResource.CloseSoundBG and also picks the pair to show. With Tap
        /// true the On text and button are hidden and the Off ones shown; with Tap false it is the
        /// reverse.
        /// </summary>
        void SetSoundBGTap(bool Tap)
        {
            Service.SoundResource.Instance.CloseSoundBG = Tap;

            bool check = !Tap;

            mSoundBGOnText.transform.gameObject.SetActive(check);
            mSoundBGTapOn.transform.gameObject.SetActive(check);

            mSoundBGOffText.transform.gameObject.SetActive(Tap);
            mSoundBGTapOff.transform.gameObject.SetActive(Tap);
        }

        /// <summary>
        /// Same shape as SetSoundBGTap, but it writes CloseSoundEffect and toggles the effect pair.
        /// </summary>
        void SetSoundEffectTap(bool Tap)
        {
            Service.SoundResource.Instance.CloseSoundEffect = Tap;

            bool check = !Tap;

            mSoundEffectOnText.transform.gameObject.SetActive(check);
            mSoundEffectTapOn.transform.gameObject.SetActive(check);

            mSoundEffectOffText.transform.gameObject.SetActive(Tap);
            mSoundEffectTapOff.transform.gameObject.SetActive(Tap);
        }

        /// <summary>
        /// For each key, a stored bool goes through the setter, so SoundResource receives it as
        /// well. With no stored key, only the On pair is shown and SoundResource is left as it is.
        /// Example: SoundBG stored as true shows the Off text and button and sets CloseSoundBG to
        /// true.
        /// </summary>
        void LoadSoundCofig()
        {

            string sConfig = "SoundBG";
            if (Service.SystemResource.Instance.HasConfig(sConfig))
            {
                bool ConfigSound = Service.SystemResource.Instance.GetConfigBool(sConfig);
                SetSoundBGTap(ConfigSound);
            }
            else
            {
                //set first
                mSoundBGOnText.transform.gameObject.SetActive(true);
                mSoundBGTapOn.transform.gameObject.SetActive(true);

                mSoundBGOffText.transform.gameObject.SetActive(false);
                mSoundBGTapOff.transform.gameObject.SetActive(false);
            }


            sConfig = "SoundEffect";
            if (Service.SystemResource.Instance.HasConfig(sConfig))
            {
                bool ConfigSound = Service.SystemResource.Instance.GetConfigBool(sConfig);
                SetSoundEffectTap(ConfigSound);
            }
            else
            {
                //set first
                mSoundEffectOnText.transform.gameObject.SetActive(true);
                mSoundEffectTapOn.transform.gameObject.SetActive(true);

                mSoundEffectOffText.transform.gameObject.SetActive(false);
                mSoundEffectTapOff.transform.gameObject.SetActive(false);
            }

        }

        void OnBeginDrag(Components.TouchEventComponent drag, PointerEventData evt)
        {

        }

        void OnDrag(Components.TouchEventComponent drag, PointerEventData evt)
        {
            


        }

        void OnEndDrag(Components.TouchEventComponent drag, PointerEventData evt)
        {





        }

        

        public override void Destroy()
        {
            




            base.Destroy();
        }

        void OnHidePanel(int evt, params object[] arguments)
        {





        }

        
    }
}
