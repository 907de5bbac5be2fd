/*
 * Runs the fishing minigame on the map scene. The start panel turns fishing on, and the server
 * then answers with FishData, which arms a bait timer of 5 to 8 seconds. When the bite lands, a
 * Fish is created along with a timeout of 2 or 3 seconds. A pull before the bite ends the cast,
 * while the first pull after it opens the fight panel and drives the meter and wire each frame
 * until the fish escapes or is caught. A catch is confirmed by the server through FishingEnd, and
 * mIsFishing, mFish and both timers are shared by every step.
 */
namespace Game.CasualBundle.SystemExtension {
    using BaseGame;
    using BaseUI;
    using Game.CasualBundle.UI.Fishing;
    using Game.GameBundle;
    using Game.GameBundle.Controller;
    using Game.GameBundle.DataModel.Fish;
    using Game.GameBundle.DataModel.Player;
    using Game.GameBundle.DataModel.Unit;
    using Game.GameBundle.Network;
    using Game.GameBundle.Scene;
    using Game.GameBundle.UI;
    using Game.GameBundle.UI.Shortcut;
    using Libraries;
    using System;
    using UnityEngine;
    using Service;

    public class FishingExtension : BaseSystemExtension<MapScene> {
        private PacketController cPacket;
        private PacketBinder mPacketBinder;
        private Player mPlayer;
        private bool mIsFishing;
        private FishingPanel mFishingPanel;
        private System.Random mRnd;
        private Fish mFish;
        private Timer mBaitTimer;
        private Timer mTimeoutTimer;
        /// <summary>
        /// Drift applied on each frame while the reel is not held: the meter drops and the wire
        /// tension rises.
        /// </summary>
        private float mDefaultMeter = 0.05f;
        private float mDefaultWire = 0.005f;
        /// <summary>
        /// mMeter, mWire and mStamina are indexed by the fish's current mode, so they need one
        /// entry per mode, four here. For example, holding the reel in mode 3 adds 0.008 to the
        /// meter, removes 0.0064 from the wire and removes 2 from stamina on each frame.
        /// </summary>
        private float[] mMeter = new float[]{0.032f, 0.024f, 0.016f, 0.008f};
        private float[] mWire = new float[]{ 0f, 0.0016f, 0.0032f, 0.0064f};
        private int[] mStamina = new int[]{ 0, 0, 2, 2 };
        private bool mIsPull;
        private FishMode mMode;

        public FishingExtension(MapScene scene) : base(scene) {
        }

        public override void Panel() {
           AddPanel<FishingStartPanel>();
           AddPanel<FishingPanel>();
           AddPanel<FishingReelPanel>();
        }

        public override void Init() {
            // Server packets are bound through mPacketBinder so that Destroy can drop both
            // handlers with one Clear.
            PacketEvent incoming = cPacket.GetPacketEvent();
            mPacketBinder = cPacket.CreateBinder();
            mPacketBinder.Add<Action<FishData>>("FishingStart", incoming.FishingStart,OnFishingStart);
            mPacketBinder.Add<Action<bool>>("FishingEnd", incoming.FishingEnd, OnFishingEnd);
          
            
            GetPanel<FishingStartPanel>().AddListener(FishingStartPanel.EVENT_FISHING_START, OnStart);
            FishingReelPanel reel = GetPanel<FishingReelPanel>();
            reel.AddListener(FishingReelPanel.EVENT_FISHING_PULL, OnPull);
            reel.AddListener(FishingReelPanel.EVENT_FISHING_RELEASE, OnRelease);
            mFishingPanel = GetPanel<FishingPanel>();
            // The joystick stays hidden for the length of a fight and comes back when it ends.
            mFishingPanel.AddListener(FishingPanel.EVENT_BEGIN_FIGHT, (evt, args) => {
                GetPanel<JoyPanel>().Hide();
            });
            mFishingPanel.AddListener(FishingPanel.EVENT_END_FIGHT, (evt, args) => {
                GetPanel<JoyPanel>().Show();
            });
            mScene.AddListener(MapScene.EVENT_PLAYER_SPAWN, OnPlayerSpawn);
            mRnd = new System.Random();
            
        }

        /// <summary>
        /// Either result leaves fishing through SetFishing(false), which also clears mFish. On
        /// success, the fish's data id is used to load the item whose name is shown.
        /// </summary>
        private void OnFishingEnd(bool isSucess) {
            if (isSucess) {
                    ItemData item = ItemResource.Instance.LoadItemAsync(mFish.Data.Id);
                    AlertPanel.AlertShow(1, "ตกปลาสำเร็จ", "คุณได้ปลา\n " + item.Name);
                    SetFishing(false);
            } else {
                AlertPanel.AlertShow(1, "Error", "error!");
                SetFishing(false);
            }
        }

        /// <summary>
        /// Only called from SetFishing when the state actually changes.
        /// </summary>
        private void UpdateUI() {
            if (mIsFishing) {
                mFishingPanel.Initialize();
                GetPanel<ShortcutPanel>().Hide();
                GetPanel<QuickSlotPanel>().Hide();
                GetPanel<FishingStartPanel>().Hide();
                GetPanel<FishingReelPanel>().Show();
            }
            else {
                mFishingPanel.Hide();
                GetPanel<ShortcutPanel>().Show();
                GetPanel<QuickSlotPanel>().Show();
                GetPanel<FishingReelPanel>().Hide();
            }
        }

        private void OnPlayerSpawn(int evt,object[] arguments) {
            // Moving or taking a hit cancels fishing. The call on spawn clears any timers, but it
            // refreshes the UI only if fishing was on.
            mPlayer = arguments[0] as Player;
            mPlayer.AddListener(BaseUnitMove.EVENT_MOVE_BEGIN, (move, unit, args) => { SetFishing(false); });//On Move
            mPlayer.AddListener(BaseUnitMove.EVENT_HIT, (move, unit, args)=> { SetFishing(false); });
            SetFishing(false);
        }

        private void OnStart(int evt,object[] arguments) {
            SetFishing(true);
            GetPanel<JoyPanel>().Hide();
            // The joystick is shown again as the completion callback of the casting animation.
            mPlayer.Animation.FishingStart(GetPanel<JoyPanel>().Show);
        }

        private void OnFishingStart(FishData fish) {
            // Random.Next excludes its upper bound, so the bite comes after 5 to 8 seconds. The
            // timer destroys itself before acting.
            mBaitTimer = AddTimer(mRnd.Next(5,9),(t,a)=> {
                t.Destory();
                OnBait(fish);
            });
        }

        private void OnBait(FishData fishData) {
                mPlayer.Animation.Bait();
                mFish = new Fish();
                mFish.Data = fishData;
                mFish.Stamina = fishData.Stamina;
                // NextModeTime starts at the moment of the bite, so the first mode change happens
                // on the first update frame after the bite.
                mFish.NextModeTime = Time.time;
                mFish.Period = 5;
                // The player has 2 or 3 seconds to pull before the bite is lost.
                mTimeoutTimer = AddTimer(mRnd.Next(2,4), (t, a) => {
                    t.Destory();
                    OnTimeout();
                });
        }

        private void OnTimeout() {
            mPlayer.Animation.Fishing();
            // Turning fishing off and back on clears the fish, timers and UI, then sends the start
            // flag to the server again.
            SetFishing(false);
            SetFishing(true);
        }

        private void OnRelease(int evt,object[] arguments) {
            mIsPull = false;
        }

        private void OnPull(int evt, object[] arguments) {
            // With no bite yet, a pull reels in empty and ends the cast after the catch animation.
            if (mFish == null) {
                if (mBaitTimer != null) {
                    mBaitTimer.Destory();
                }
                mPlayer.Animation.Catch(()=> {
                    SetFishing(false);
                });
            }
            else {
                // Only the first pull of a fight starts it. It cancels the timeout, opens the
                // panel facing the player's direction and registers the per-frame update. Later
                // pulls only set mIsPull.
                if (!mFishingPanel.IsShow()) {
                    mTimeoutTimer.Destory();
                    mPlayer.Animation.Pull();
                    mFishingPanel.Show(mScene.GetPlayer().Direction);
                    AddOnUpdate(OnUpdateFrame);
                    cPacket.PlayerAnimation(PlayerAnimationID.PULL, 0);
                }
            }
            mIsPull = true;
        }

        private void SetFishing(bool isFishing) {
            // The packet and UI refresh are sent only on a real change, but the timers are cleared
            // on every call, including repeated calls with false.
            if (mIsFishing != isFishing) {
                mIsFishing = isFishing;
                cPacket.FishingStart(isFishing);
                if (!isFishing) {
                    mFish = null;
                }
                UpdateUI();
            }
            DestroyTimer();
        }

        private void DestroyTimer() {
            if (mBaitTimer != null) {
                mBaitTimer.Destory();
            }
            mBaitTimer = null;
            if (mTimeoutTimer != null) {
                mTimeoutTimer.Destory();
            }
            mTimeoutTimer = null;
        }

        private void OnEsc() {
            mPlayer.Animation.Catch(()=> {
                AlertPanel.AlertShow(2, "ตกปลาล้มเหลว", "ปลาหนีไปละนะ");
                SetFishing(false);
            });
        }

        private void OnCatch() {
           mPlayer.Animation.Catch(()=>{
               // The catch is not final here. The hash of Key and Id is sent, and the result
               // arrives through OnFishingEnd.
               string md5 = Util.GetMd5Hash(mFish.Data.Key + mFish.Data.Id);
               cPacket.FishingEnd(md5);
           });
        }

        public void OnUpdateFrame() {
            if (mFish == null) { return; }
            // Adding Period keeps mode changes on a fixed schedule. For example, with a bite at
            // 10.0, the first frame changes the mode and schedules the next change for 15.0.
            if (Time.time > mFish.NextModeTime) {
                mFish.NextModeTime += mFish.Period;
                mFish.NextMode();
                mFishingPanel.FishIcon = mFish.Mode;
            }
            if (mIsPull) {
             
                mFishingPanel.MeterGauge += mMeter[(int)mFish.Mode];
                mFishingPanel.WireValue -= mWire[(int)mFish.Mode];
                mFish.Stamina -= mStamina[(int)mFish.Mode];
            }
            else {
                mFishingPanel.MeterGauge -= mDefaultMeter;
                mFishingPanel.WireValue += mDefaultWire;
            }
            

            // Both end checks also remove this update, so no further frames run after either
            // result.
            if (mFishingPanel.IsMeterEmpty()||mFishingPanel.IsWireFull()) {
                OnEsc();
                RemoveOnUpdate(OnUpdateFrame);
            }
            if (mFishingPanel.IsMeterFull()) {
                OnCatch();
                RemoveOnUpdate(OnUpdateFrame);
            }
        }

        public override void Destroy() {
            // Clearing the binder first stops server packets from reaching this extension while
            // its state is being released.
            mPacketBinder.Clear();
            mRnd = null;
            mFish = null;
            DestroyTimer();
            base.Destroy();
        }
    }
}
