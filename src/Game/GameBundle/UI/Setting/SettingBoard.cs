/*
 * Settings board for the map scene, with two slide switches that turn background music and sound
 * effects on or off, plus buttons to change character or log out. Init wires every click handler,
 * binds the server's LeaveChannel packet and follows two events: the settings panel's hide event
 * and the map scene's config-load event. LoadSoundCofig then applies the stored "SoundBG" and
 * "SoundEffect" values through SetSoundBGTap and SetSoundEffectTap. Each switch has an on knob and
 * an off knob, and one is active at a time; dragging the active knob far enough sideways flips the
 * switch. Both switches share the drag start position and drag bounds, but each has its own
 * in-drag flag.
 */
using UnityEngine;
using Components;
using Game.GameBundle.Controller;
using Game.GameBundle.Scene;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Service;
using UnityEngine.EventSystems;
using BaseGame;
using System;
using Game.GameBundle.Network;
using BaseUI;

namespace Game.GameBundle.UI.Setting
{
    /// <summary>
    /// The board is hidden whenever SettingPanel raises its hide event, so it closes together with
    /// that panel.
    /// </summary>
    class SettingBoard : BaseUI.BaseUIPanel
    {
        public SceneController cScene;
        public ServerController cServer;
        public PacketController cPacket;
        /// <summary>
        /// Holds the server packet subscription created in Init, which sends the LeaveChannel
        /// packet to OnLeaveChannel.
        /// </summary>
        PacketBinder mPacketBinder;
        public MapScene mScene;

        [UIPath("ChangeCharacterButton")]
        Button mChangeCharacterButton;
        [UIPath("LogOutButton")]
        Button mLogOutButton;

        //背景
        [UIPath("SoundBG/SoundBGTapImage")]
        Image mSoundBGImg;
        [UIPath("SoundBG/SoundBGTapImage/SoundBGOnText")]
        Button mSoundBGOnText;
        [UIPath("SoundBG/SoundBGTapImage/SoundBGOffText")]
        Button mSoundBGOffText;
        [UIPath("SoundBG/SoundBGTapImage/SoundBGTapOn")]
        Button mSoundBGTapOn;
        [UIPath("SoundBG/SoundBGTapImage/SoundBGTapOff")]
        Button mSoundBGTapOff;
        //音效
        [UIPath("SoundEffect/SoundEffectTapImage/SoundEffectOnText")]
        Button mSoundEffectOnText;
        [UIPath("SoundEffect/SoundEffectTapImage/SoundEffectOffText")]
        Button mSoundEffectOffText;
        [UIPath("SoundEffect/SoundEffectTapImage/SoundEffectTapOn")]
        Button mSoundEffectTapOn;
        [UIPath("SoundEffect/SoundEffectTapImage/SoundEffectTapOff")]
        Button mSoundEffectTapOff;

        Image mDragOnImage;
        Image mDragImage;
        //背景
        bool mIsDragSoundBG = false;
        //效果
        bool mIsDragSoundEffect = false;
        /// <summary>
        /// Screen position of the knob when a drag began. The end-of-drag and click handlers move
        /// the knob back here and measure the 60-unit flip threshold from this x.
        /// </summary>
        float xBeginDrug;
        float yBeginDrug;
        /// <summary>
        /// Horizontal limits for the dragged knob, set when a drag starts. For the on knob they are
        /// 67 units left and 1 right of the start; for the off knob, 1 left and 67 right. The knob
        /// can therefore only slide toward the other side.
        /// </summary>
        float mDrugBorderLeft;
        float mDrugBorderRight;

        /// <summary>
        /// Map scene used to play UI sounds by id.
        /// </summary>
        MapScene mMap;

        public SettingBoard()
        {

        }
        public override void Create()
        {
        }

        public override void Init(object[] arguments)
        {
            mMap = GetScene<MapScene>();
            var evt = cServer.GetPacketEvent();
            mPacketBinder = cServer.CreateBinder();
            // Ties the server's LeaveChannel event to OnLeaveChannel, which finishes the
            // change-character request sent by that button.
            mPacketBinder.Add<Action>("LeaveChannel", evt.LeaveChannel, OnLeaveChannel);

            var settingPanel = GetPanel<SettingPanel>();

            // Hiding the settings panel also hides this board.
            settingPanel.AddListener(BaseUIPanel.EVENT_HIDE, OnCloseSettingBoard);

            ////背景
            mSoundBGOnText.onClick.AddListener(() =>
            {
                SetSoundBGTap(true);
            });
            mSoundBGOffText.onClick.AddListener(() =>
            {
                SetSoundBGTap(false);
            });
            // A click on the on knob first sets the flag to true. If the click arrives while a
            // drag is still marked active, the knob returns to its start point and size, and the
            // flag goes back to false unless the knob had moved more than 60 units left. Example:
            // start x 200, knob at 180; 180 is greater than 140, so the final call is
            // SetSoundBGTap(false).
            mSoundBGTapOn.onClick.AddListener(() =>
            {
                SetSoundBGTap(true);
                //拖拽效果
                if (mIsDragSoundBG)
                {
                    float x = mSoundBGTapOn.image.transform.position.x;
                    mSoundBGTapOn.image.transform.position = new UnityEngine.Vector2(xBeginDrug, yBeginDrug);
                    mSoundBGTapOn.image.rectTransform.sizeDelta = new UnityEngine.Vector2(35f, 35f);
                    if (x > xBeginDrug - 60f)
                    {
                        SetSoundBGTap(false);
                    }
                    mIsDragSoundBG = false;
                }
            });
            // Mirror of the on-knob click: it sets the flag to false first. After an active drag
            // it sets the flag back to true unless the knob moved at least 60 units right of the
            // start.
            mSoundBGTapOff.onClick.AddListener(() =>
            {
                SetSoundBGTap(false);
                //拖拽效果
                if (mIsDragSoundBG)
                {
                    float x = mSoundBGTapOff.image.transform.position.x;
                    mSoundBGTapOff.image.transform.position = new UnityEngine.Vector2(xBeginDrug, yBeginDrug);
                    mSoundBGTapOff.image.rectTransform.sizeDelta = new UnityEngine.Vector2(35f, 35f);
                    if (x < xBeginDrug + 60f)
                    {
                        SetSoundBGTap(true);
                    }
                    mIsDragSoundBG = false;
                }
            });
            ////音效
            mSoundEffectOnText.onClick.AddListener(() =>
            {
                SetSoundEffectTap(true);
            });
            mSoundEffectOffText.onClick.AddListener(() =>
            {
                SetSoundEffectTap(false);
            });
            // Same click-after-drag handling as the background on knob, applied to the
            // sound-effect switch and its own drag flag.
            mSoundEffectTapOn.onClick.AddListener(() =>
            {
                SetSoundEffectTap(true);
                //拖拽效果
                if (mIsDragSoundEffect)
                {
                    float x = mSoundEffectTapOn.image.transform.position.x;
                    mSoundEffectTapOn.image.transform.position = new UnityEngine.Vector2(xBeginDrug, yBeginDrug);
                    mSoundEffectTapOn.image.rectTransform.sizeDelta = new UnityEngine.Vector2(35f, 35f);
                    if (x > xBeginDrug - 60f)
                    {
                        SetSoundEffectTap(false);
                    }
                    mIsDragSoundEffect = false;
                }
            });
            mSoundEffectTapOff.onClick.AddListener(() =>
            {
                SetSoundEffectTap(false);
                //拖拽效果
                if (mIsDragSoundEffect)
                {
                    float x = mSoundEffectTapOff.image.transform.position.x;
                    mSoundEffectTapOff.image.transform.position = new UnityEngine.Vector2(xBeginDrug, yBeginDrug);
                    mSoundEffectTapOff.image.rectTransform.sizeDelta = new UnityEngine.Vector2(35f, 35f);
                    if (x < xBeginDrug + 60f)
                    {
                        SetSoundEffectTap(true);
                    }
                    mIsDragSoundEffect = false;
                }
            });

            // Plays sound 1004, then shows the loading panel, and only in its callback asks to
            // leave the channel. The scene switch happens later, in OnLeaveChannel, when the
            // LeaveChannel packet arrives.
            mChangeCharacterButton.onClick.AddListener(() =>
            {
                mMap.OnSoundActive(1004);
                LoadingPanel.LoadingShow((evt2, args2) =>
                {
                    cPacket.LeaveChannel();
                });
            });
            // Same sequence as change character, but the loading callback logs out through the
            // server controller.
            mLogOutButton.onClick.AddListener(() =>
            {
                mMap.OnSoundActive(1004);
                LoadingPanel.LoadingShow((evt2, args2) =>
                {
                    cServer.Logout();
                });
            });

            MapScene scene = GetScene<MapScene>();

            // Sound settings are applied only when the map scene raises its config-load event, not
            // here in Init.
            scene.AddListener(MapScene.EVENT_LOAD_CONFIG, LoadSoundCofig);
        }

        /// <summary>
        /// Reached through the packet binder after the server reports LeaveChannel; switches to the
        /// character list scene.
        /// </summary>
        void OnLeaveChannel()
        {
            cScene.OnCharacterListScene();
        }

        /// <summary>
        /// After the base show, attaches a touch component to whichever knob of each switch is
        /// active. The component gets begin, drag and end handlers, and the drag handler chosen
        /// matches that knob.
        /// </summary>
        public override void Show()
        {
            base.Show();

            //背景    
            if (mSoundBGTapOn.IsActive())
            {
                var trade = mSoundBGTapOn.gameObject.AddComponent<TouchEventComponent>();
                trade.OnBeginDragLisenter += OnBeginDragSoundBG;
                trade.OnDragLisenter += OnDragSoundBGTapOn;
                trade.OnEndDragLisenter += OnEndDragSoundBG;
            }
            else
            {
                var trade = mSoundBGTapOff.gameObject.AddComponent<TouchEventComponent>();
                trade.OnBeginDragLisenter += OnBeginDragSoundBG;
                trade.OnDragLisenter += OnDragSoundBGTapOff;
                trade.OnEndDragLisenter += OnEndDragSoundBG;
            }
            ////音效
            if (mSoundEffectTapOn.IsActive())
            {
                var trade = mSoundEffectTapOn.gameObject.AddComponent<TouchEventComponent>();
                trade.OnBeginDragLisenter += OnBeginDragSoundEffect;
                trade.OnDragLisenter += OnDragSoundEffectTapOn;
                trade.OnEndDragLisenter += OnEndDragSoundEffect;
            }
            else
            {
                var trade = mSoundEffectTapOff.gameObject.AddComponent<TouchEventComponent>();
                trade.OnBeginDragLisenter += OnBeginDragSoundEffect;
                trade.OnDragLisenter += OnDragSoundEffectTapOff;
                trade.OnEndDragLisenter += OnEndDragSoundEffect;
            }
        }

        void OnCloseSettingBoard(int evt, params object[] obj)
        {
            Hide();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        void OnHidePanel(int evt, object[] arguments)
        {


        }
        //背景
        void SetSoundBGTap(bool Tap)
        {
            // Writes the flag straight to SoundResource.CloseSoundBG, so true means background
            // sound is closed. True shows the off text and off knob and hides the on pair; false
            // does the opposite.
            SoundResource.Instance.CloseSoundBG = Tap;
            bool b = !Tap;
            mSoundBGOnText.transform.gameObject.SetActive(b);
            mSoundBGTapOn.transform.gameObject.SetActive(b);
            mSoundBGOffText.transform.gameObject.SetActive(Tap);
            mSoundBGTapOff.transform.gameObject.SetActive(Tap);

            // A touch component with the matching drag handlers is then added to a knob chosen by
            // the flag: the on knob when true, the off knob when false.
            if (Tap)
            {
                var trade = mSoundBGTapOn.gameObject.AddComponent<TouchEventComponent>();
                trade.OnBeginDragLisenter += OnBeginDragSoundBG;
                trade.OnDragLisenter += OnDragSoundBGTapOn;
                trade.OnEndDragLisenter += OnEndDragSoundBG;
            }
            else
            {
                var trade = mSoundBGTapOff.gameObject.AddComponent<TouchEventComponent>();
                trade.OnBeginDragLisenter += OnBeginDragSoundBG;
                trade.OnDragLisenter += OnDragSoundBGTapOff;
                trade.OnEndDragLisenter += OnEndDragSoundBG;
            }
        }
        //音效
        void SetSoundEffectTap(bool Tap)
        {
            // Same as SetSoundBGTap, but for effects: the flag is written to CloseSoundEffect, and
            // true shows the off pair and hides the on pair.
            SoundResource.Instance.CloseSoundEffect = Tap;
            bool b = !Tap;
            mSoundEffectOnText.transform.gameObject.SetActive(b);
            mSoundEffectTapOn.transform.gameObject.SetActive(b);
            mSoundEffectOffText.transform.gameObject.SetActive(Tap);
            mSoundEffectTapOff.transform.gameObject.SetActive(Tap);

            if (Tap)
            {
                var trade = mSoundEffectTapOn.gameObject.AddComponent<TouchEventComponent>();
                trade.OnBeginDragLisenter += OnBeginDragSoundEffect;
                trade.OnDragLisenter += OnDragSoundEffectTapOn;
                trade.OnEndDragLisenter += OnEndDragSoundEffect;
            }
            else
            {
                var trade = mSoundEffectTapOff.gameObject.AddComponent<TouchEventComponent>();
                trade.OnBeginDragLisenter += OnBeginDragSoundEffect;
                trade.OnDragLisenter += OnDragSoundEffectTapOff;
                trade.OnEndDragLisenter += OnEndDragSoundEffect;
            }
        }


        /// <summary>
        /// Runs on the map scene's config-load event. For each of the "SoundBG" and "SoundEffect"
        /// keys, the stored bool is passed straight to the setter as the close flag. A missing key
        /// is treated as false, which leaves that sound on.
        /// </summary>
        void LoadSoundCofig(int evt, params object[] obj)
        {
            //设置
            string strconfig = "SoundBG";
            //背景音乐设置
            if (SystemResource.Instance.HasConfig(strconfig))
            {
                bool isOpen = SystemResource.Instance.GetConfigBool(strconfig);
                SetSoundBGTap(isOpen);
            }
            else
            {
                SetSoundBGTap(false);
            }
            //音效设置
            strconfig = "SoundEffect";
            if (SystemResource.Instance.HasConfig(strconfig))
            {
                bool isOpen = SystemResource.Instance.GetConfigBool(strconfig);
                SetSoundEffectTap(isOpen);
            }
            else
            {
                SetSoundEffectTap(false);
            }
        }
        //背景
        void OnBeginDragSoundBG(Components.TouchEventComponent drag, PointerEventData evt)
        {
            // Only the first begin-drag counts until the drag ends or a click handler clears the
            // flag. The active knob is widened from 35 to 42 units, its position is saved, and the
            // bounds are set. For example, a start x of 200 on the on knob allows x from 133 to
            // 201.
            if (!mIsDragSoundBG)
            {
                mIsDragSoundBG = true;
                if (mSoundBGTapOn.IsActive())
                {
                    mSoundBGTapOn.image.rectTransform.sizeDelta = new UnityEngine.Vector2(42f, 35f);
                    xBeginDrug = mSoundBGTapOn.image.transform.position.x;
                    yBeginDrug = mSoundBGTapOn.image.transform.position.y;

                    mDrugBorderLeft = xBeginDrug - 67f;
                    mDrugBorderRight = xBeginDrug + 1f;
                }
                else
                {
                    mSoundBGTapOff.image.rectTransform.sizeDelta = new UnityEngine.Vector2(42f, 35f);
                    xBeginDrug = mSoundBGTapOff.image.transform.position.x;
                    yBeginDrug = mSoundBGTapOff.image.transform.position.y;

                    mDrugBorderLeft = xBeginDrug - 1f;
                    mDrugBorderRight = xBeginDrug + 67f;
                }
            }
        }
        /// <summary>
        /// Moves the knob to the pointer's x, as converted by the touch component, and keeps the
        /// start y. Positions outside the bounds are ignored rather than clamped, so the knob stays
        /// at its last in-range spot.
        /// </summary>
        void OnDragSoundBGTapOn(Components.TouchEventComponent drag, PointerEventData evt)
        {
            if (mIsDragSoundBG)
            {
                float x = drag.GetPositionFromScreen(evt).x;
                if (x >= mDrugBorderLeft && x <= mDrugBorderRight)
                {
                    mSoundBGTapOn.image.transform.position = new UnityEngine.Vector2(x, yBeginDrug);
                }
            }
        }
        void OnDragSoundBGTapOff(Components.TouchEventComponent drag, PointerEventData evt)
        {
            if (mIsDragSoundBG)
            {
                float x = drag.GetPositionFromScreen(evt).x;
                if (x >= mDrugBorderLeft && x <= mDrugBorderRight)
                {
                    mSoundBGTapOff.image.transform.position = new UnityEngine.Vector2(x, yBeginDrug);
                }
            }
        }
        /// <summary>
        /// On release the knob always returns to its start point and its 35x35 size. The switch
        /// flips only if the pointer ended at least 60 units toward the other side. Example: the on
        /// knob started at 200, so a release at 130 (at most 140) calls SetSoundBGTap(true) and
        /// closes background sound; a release at 150 changes nothing.
        /// </summary>
        void OnEndDragSoundBG(Components.TouchEventComponent drag, PointerEventData evt)
        {
            if (mIsDragSoundBG)
            {
                float x = drag.GetPositionFromScreen(evt).x;
                if (mSoundBGTapOn.IsActive())
                {
                    mSoundBGTapOn.image.transform.position = new UnityEngine.Vector2(xBeginDrug, yBeginDrug);
                    mSoundBGTapOn.image.rectTransform.sizeDelta = new UnityEngine.Vector2(35f, 35f);
                    if (x <= xBeginDrug - 60f)
                    {
                        SetSoundBGTap(true);
                    }
                }
                else
                {
                    mSoundBGTapOff.image.transform.position = new UnityEngine.Vector2(xBeginDrug, yBeginDrug);
                    mSoundBGTapOff.image.rectTransform.sizeDelta = new UnityEngine.Vector2(35f, 35f);
                    if (x >= xBeginDrug + 60f)
                    {
                        SetSoundBGTap(false);
                    }
                }
                // Clearing the flag lets the next begin-drag record a new start.
                mIsDragSoundBG = false;
            }
        }
        //音效
        void OnBeginDragSoundEffect(Components.TouchEventComponent drag, PointerEventData evt)
        {
            // Same start-of-drag setup as the background switch, but guarded by the sound-effect
            // flag. It overwrites the start position and bounds shared with that switch.
            if (!mIsDragSoundEffect)
            {
                mIsDragSoundEffect = true;
                if (mSoundEffectTapOn.IsActive())
                {
                    mSoundEffectTapOn.image.rectTransform.sizeDelta = new UnityEngine.Vector2(42f, 35f);
                    xBeginDrug = mSoundEffectTapOn.image.transform.position.x;
                    yBeginDrug = mSoundEffectTapOn.image.transform.position.y;

                    mDrugBorderLeft = xBeginDrug - 67f;
                    mDrugBorderRight = xBeginDrug + 1f;
                }
                else
                {
                    mSoundEffectTapOff.image.rectTransform.sizeDelta = new UnityEngine.Vector2(42f, 35f);
                    xBeginDrug = mSoundEffectTapOff.image.transform.position.x;
                    yBeginDrug = mSoundEffectTapOff.image.transform.position.y;

                    mDrugBorderLeft = xBeginDrug - 1f;
                    mDrugBorderRight = xBeginDrug + 67f;
                }
            }
        }
        /// <summary>
        /// Moves the sound-effect on knob along x within the bounds, as for the background switch.
        /// </summary>
        void OnDragSoundEffectTapOn(Components.TouchEventComponent drag, PointerEventData evt)
        {
            if (mIsDragSoundEffect)
            {
                float x = drag.GetPositionFromScreen(evt).x;
                if (x >= mDrugBorderLeft && x <= mDrugBorderRight)
                {
                    mSoundEffectTapOn.image.transform.position = new UnityEngine.Vector2(x, yBeginDrug);
                }
            }
        }
        /// <summary>
        /// Off-knob counterpart, with the same bounds check.
        /// </summary>
        void OnDragSoundEffectTapOff(Components.TouchEventComponent drag, PointerEventData evt)
        {
            if (mIsDragSoundEffect)
            {
                float x = drag.GetPositionFromScreen(evt).x;
                if (x >= mDrugBorderLeft && x <= mDrugBorderRight)
                {
                    mSoundEffectTapOff.image.transform.position = new UnityEngine.Vector2(x, yBeginDrug);
                }
            }
        }
        /// <summary>
        /// Sound-effect counterpart of OnEndDragSoundBG. It restores the knob, then closes effects
        /// if released 60 or more units left of the on knob's start, or opens them if released 60
        /// or more units right of the off knob's start.
        /// </summary>
        void OnEndDragSoundEffect(Components.TouchEventComponent drag, PointerEventData evt)
        {
            if (mIsDragSoundEffect)
            {
                float x = drag.GetPositionFromScreen(evt).x;
                if (mSoundEffectTapOn.IsActive())
                {
                    mSoundEffectTapOn.image.transform.position = new UnityEngine.Vector2(xBeginDrug, yBeginDrug);
                    mSoundEffectTapOn.image.rectTransform.sizeDelta = new UnityEngine.Vector2(35f, 35f);
                    if (x <= xBeginDrug - 60f)
                    {
                        SetSoundEffectTap(true);
                    }
                }
                else
                {
                    mSoundEffectTapOff.image.transform.position = new UnityEngine.Vector2(xBeginDrug, yBeginDrug);
                    mSoundEffectTapOff.image.rectTransform.sizeDelta = new UnityEngine.Vector2(35f, 35f);
                    if (x >= xBeginDrug + 60f)
                    {
                        SetSoundEffectTap(false);
                    }
                }
                mIsDragSoundEffect = false;
            }
        }
    }
}
