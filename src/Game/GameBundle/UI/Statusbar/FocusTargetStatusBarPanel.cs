/*
 * Shows the name, HP fraction, cast progress and buffs of the focused player or monster reported
 * by the map scene, or of an NPC or checkpoint passed to its public methods. Init subscribes to
 * the scene's focus, no-target and map-load events. Each focus handler first clears the buff
 * strip, unhooks the previous unit through ClearListerner and stops any cast bar. It then binds
 * the new unit's status fields to this panel's properties and subscribes to that unit's cast-begin
 * and cast-end events. The locked unit fields remember which unit holds those subscriptions, so
 * the next focus change or a no-target event can remove them.
 */
using BaseGame;
using Game.GameBundle;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Monster;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Network;
using Game.GameBundle.Scene;
using System;
using Game.GameBundle.DataModel.Warp;
using Game.GameBundle.DataModel.NPC;
using UnityEngine.UI;
using UnityEngine;
using Game.GameBundle.UI.Statusbar.Buff;
using Game.GameBundle.DataModel.MMO;

namespace Game.GameBundle.UI.Statusbar
{
    public class FocusTargetStatusBarPanel : BaseUI.BaseUIPanel
    {
        [BaseUI.UIPath("Icon")]
        private Image mIcon;
        [BaseUI.UIPath("Name")]
        private Text mName;
        [BaseUI.UIPath("ImageHPBar")]
        private Image mHpBar;
        [BaseUI.UIPath("ImageHPBar/Image")]
        private Image mHpImage;
        [BaseUI.UIPath("Cast")]
        private GameObject mCast;
        [BaseUI.UIPath("Cast/Image")]
        private Image mCastImage;
        [BaseUI.UIPath("BuffInfo")]
        private GameObject mBuffInfo;

        private PacketController cPacket;
        private DataBindingBinder mBinder;
        private TimerUpdate mCastTimer;
        /// <summary>
        /// Set by each cast-begin event and read only when a new cast timer is created. True hands
        /// CastEnd to the timer as its final callback, so the bar hides itself when the timer runs
        /// out.
        /// </summary>
        private bool mAutoCastEnd = false;

        /// <summary>
        /// Status objects of the current target. The HP property setters read them to compute the
        /// bar fraction, so they are assigned before the binder is created.
        /// </summary>
        MonsterStatus mStatusMob;
        PlayerStatus mStatusPly;
        JobID mJobID;

        FocusTargetBuffInfo mFocusTargetBuffInfo;

        /// <summary>
        /// The unit whose cast events are subscribed, kept so ClearListerner can unsubscribe
        /// exactly that unit. A focus handler sets one of them only after adding its listeners.
        /// </summary>
        DataModel.Player.Player mPlayerLock;
        DataModel.Monster.Monster mMonsterLock;

        /// <summary>
        /// Set from outside this class. While true, OnFocusNpc leaves the panel unchanged and
        /// OnFocusCheckpoint hides it.
        /// </summary>
        public bool IsTalkNpc;

        public FocusTargetStatusBarPanel() { }

        public override void Create()
        {
        }

        public override void Init(object[] arguments)
        {
            MapScene mapScene = GetScene<MapScene>();
            // The buff strip is a child panel built on the BuffInfo object. Every focus handler
            // clears it, and the player and monster handlers show it again.
            mFocusTargetBuffInfo = mapScene.AddPanel<FocusTargetBuffInfo>(mBuffInfo);
            mapScene.AddListener(MapScene.EVENT_LOAD_MAP_BEGIN, OnLoadMapBegin);
            mapScene.AddListener(MapScene.EVENT_FOCUS_MONSTER, OnFocusMonster);
            mapScene.AddListener(MapScene.EVENT_FOCUS_PLAYER, OnFocusPlayer);
            mapScene.AddListener(MapScene.EVENT_NO_TARGET, OnNonTarget);
        }

        private void OnSelectMainMenu(int evt, object[] arguments)
        {
            mFocusTargetBuffInfo.Hide();
        }

        private void OnDeSelectMainMenu(int evt, object[] arguments)
        {
            mFocusTargetBuffInfo.Show();
        }

        private void OnLoadMapBegin(int evt, object[] arguments)
        {
            mIcon.gameObject.SetActive(false);
            // Clearing the binder stops status changes of the old target from writing into this
            // panel.
            if (mBinder != null) mBinder.Clear();
            mBinder = null;
            // Hide also stops a running cast bar, through the override below.
            Hide();
        }

        private void OnNonTarget(int evt, object[] arguments)
        {
            mFocusTargetBuffInfo.Hide();
            mIcon.gameObject.SetActive(false);
            // Unhooking happens before Hide, so the old unit's bindings and cast events stop
            // reaching the hidden panel.
            ClearListerner();
            Hide();
        }

        /// <summary>
        /// Unhooks cast events and bindings from whichever unit was locked, so a retargeted unit
        /// cannot drive this panel's bars.
        /// </summary>
        private void ClearListerner()
        {
            if (mBinder != null) mBinder.Clear();
            mBinder = null;
            if (mPlayerLock != null)
            {
                mPlayerLock.RemoveListener(MapScene.EVENT_UNIT_CAST_BEGIN, CastBegin);
                mPlayerLock.RemoveListener(MapScene.EVENT_UNIT_CAST_END, CastEnd);
                mPlayerLock = null;
            }
            if (mMonsterLock != null)
            {
                mMonsterLock.RemoveListener(MapScene.EVENT_UNIT_CAST_BEGIN, CastBegin);
                mMonsterLock.RemoveListener(MapScene.EVENT_UNIT_CAST_END, CastEnd);
                mMonsterLock = null;
            }
        }

        /// <summary>
        /// The old subscriptions and cast bar are dropped before the null check. A null player
        /// therefore leaves the previous name and bar on screen, but no longer bound to any unit.
        /// </summary>
        private void OnFocusPlayer(int evt, object[] arguments)
        {
            mFocusTargetBuffInfo.Clear();
            ClearListerner();
            CastEnd();

            var player = (DataModel.Player.Player)arguments[0];
            if (player == null)
            {
                return;
            }
            if (!IsShow())
            {
                Show();
            }

            mStatusPly = player.Status;
            mBinder = new DataBindingBinder();
            // HP and MaxHP are both bound to PlayerInfoHP, whose setter ignores the pushed value
            // and recomputes HP / MaxHP, so a change to either refreshes the bar. Binding Job to
            // JobID sets and shows the job icon.
            mBinder.Add(() => mStatusPly.Name, () => Name, DataBindingFlag.ONE);
            mBinder.Add(() => mStatusPly.HP, () => PlayerInfoHP, DataBindingFlag.ONE);
            mBinder.Add(() => mStatusPly.MaxHP, () => PlayerInfoHP, DataBindingFlag.ONE);
            mBinder.Add(() => mStatusPly.Job, () => JobID, DataBindingFlag.ONE);
            player.AddListener(MapScene.EVENT_UNIT_CAST_BEGIN, CastBegin);
            player.AddListener(MapScene.EVENT_UNIT_CAST_END, CastEnd);
            cPacket.BuffTarget(UnitType.PLAYER, player.Id);

            mFocusTargetBuffInfo.Show();
            // Recorded last, after AddListener, so ClearListerner later removes the same handlers
            // from the same unit.
            mPlayerLock = player;
        }

        private void OnFocusMonster(int evt, object[] arguments)
        {
            mFocusTargetBuffInfo.Clear();
            ClearListerner();
            CastEnd();

            var mob = (DataModel.Monster.Monster)arguments[0];
            if (mob == null)
            {
                return;
            }
            // Monsters get no job binding, so an icon left by an earlier player target is hidden
            // here.
            mIcon.gameObject.SetActive(false);
            if (!IsShow())
            {
                Show();
            }

            mStatusMob = mob.Status;
            mBinder = new DataBindingBinder();
            mBinder.Add(() => mStatusMob.Name, () => Name, DataBindingFlag.ONE);
            mBinder.Add(() => mStatusMob.HP, () => MonsterInfoHP, DataBindingFlag.ONE);
            mBinder.Add(() => mStatusMob.MaxHP, () => MonsterInfoHP, DataBindingFlag.ONE);
            mob.AddListener(MapScene.EVENT_UNIT_CAST_BEGIN, CastBegin);
            mob.AddListener(MapScene.EVENT_UNIT_CAST_END, CastEnd);
            cPacket.BuffTarget(UnitType.MONSTER, mob.Id);

            mFocusTargetBuffInfo.Show();
            mMonsterLock = mob;
        }

        /// <summary>
        /// NPCs get no binding and no cast subscription. The name is set once, and the bar is shown
        /// full (1 is 100 percent).
        /// </summary>
        public void OnFocusNpc(NPC npc)
        {
            if (IsTalkNpc)
            { //if you talk with npc, I don't want to show Npc HP
                return;
            }
            mFocusTargetBuffInfo.Clear();
            ClearListerner();
            CastEnd();

            if (npc == null)
            {
                return;
            }
            mIcon.gameObject.SetActive(false);
            if (!IsShow())
            {
                Show();
            }

            Name = npc.NPCName;
            HPPercent = 1;
        }

        /// <summary>
        /// Unlike OnFocusNpc, an active talk hides the whole panel here. Otherwise a checkpoint
        /// shows a fixed label with a full bar.
        /// </summary>
        public void OnFocusCheckpoint(Checkpoint checkpoint)
        {
            if (IsTalkNpc)
            {
                Hide();
                return;
            }

            mFocusTargetBuffInfo.Clear();
            ClearListerner();
            CastEnd();

            if (checkpoint == null)
            {
                return;
            }
            mIcon.gameObject.SetActive(false);
            if (!IsShow())
            {
                Show();
            }

            Name = "จุดเซฟ";
            HPPercent = 1;
        }

        public string Name
        {
            get { return mName.text; }
            set { mName.text = value; }
        }

        private int MonsterInfoHP
        {
            get { return mStatusMob.HP; }
            // The assigned value is ignored and the fraction is recomputed from the current
            // status, e.g. HP 250 and MaxHP 1000 give 0.25.
            set { HPPercent = (float)mStatusMob.HP / mStatusMob.MaxHP; }
        }

        private int PlayerInfoHP
        {
            get { return mStatusPly.HP; }
            set { HPPercent = (float)mStatusPly.HP / mStatusPly.MaxHP; }
        }

        public float HPPercent
        {
            get { return mHpImage.fillAmount; }
            set { mHpImage.fillAmount = value; }
        }

        private void CastBegin(int evt, BaseUnit unit, object[] args)
        {
            // args[0] and args[1] are milliseconds and become seconds below, e.g. 1500 becomes
            // 1.5. args[3] is optional; without it, the cast ends on its own.
            var castId = (int)args[0];
            var castInt = (int)args[1];
            mAutoCastEnd = true;

            if (args.Length > 3)
            {
                mAutoCastEnd = (bool)args[3];
            }
            CastBegin(castId / 1000.0f, castInt / 1000.0f);
        }

        private void CastEnd(int evt, BaseUnit unit, object[] args)
        {
            CastEnd();
        }

        /// <summary>
        /// If a timer already runs, it is reset to the new duration instead of being replaced. The
        /// callbacks given at creation, including the auto-end choice, therefore stay in force. On
        /// creation each tick sets time / castTime, e.g. 0.5 s into a 2 s cast gives 0.25.
        /// </summary>
        public void CastBegin(float castTime, float startTime)
        { // seconds
            if (mCastTimer == null)
            {
                mCast.SetActive(true);
                if (mAutoCastEnd)
                {
                    mCastTimer = new TimerUpdate(castTime, startTime, (timer, time) =>
                    {
                        mCastImage.fillAmount = time / castTime;
                    }, CastEnd);
                }
                else
                {
                    mCastTimer = new TimerUpdate(castTime, startTime, (timer, time) =>
                    {
                        mCastImage.fillAmount = time / castTime;
                    }, null);
                }
            }
            else
            {
                mCastTimer.Reset(castTime);
            }
            // Every begin, new or reset, starts the cast image empty.
            mCastImage.fillAmount = 0;
        }

        /// <summary>
        /// Does nothing when no cast runs, which is why every focus handler, Hide and Destroy call
        /// it unconditionally.
        /// </summary>
        public void CastEnd()
        {
            if (mCastTimer != null)
            {
                mCastTimer.Destory();
                mCastTimer = null;
                mCast.SetActive(false);
            }
        }

        /// <summary>
        /// The icon is looked up by the enum member's name in lowercase. Setting it also shows the
        /// icon, which the monster, NPC and checkpoint handlers hide again.
        /// </summary>
        public JobID JobID
        {
            get { return mJobID; }
            set
            {
                mIcon.sprite = Service.UIResource.Instance.GetJobIcon(value.ToString().ToLower());
                mIcon.gameObject.SetActive(true);

                mJobID = value;
            }
        }

        /// <summary>
        /// Buffs are held by the child FocusTargetBuffInfo panel; this panel only forwards to it.
        /// </summary>
        public void AddBuff(BuffID id, int tick)
        {
            mFocusTargetBuffInfo.Add(id, tick);
        }

        public void RemoveBuff(int index)
        {
            mFocusTargetBuffInfo.Remove(index);
        }

        /// <summary>
        /// Stopping the cast first keeps a running timer from filling a hidden bar.
        /// </summary>
        public override void Hide()
        {
            CastEnd();
            base.Hide();
        }

        /// <summary>
        /// Removes the scene listeners added in Init and the main-menu listeners, then stops any
        /// cast before the base teardown.
        /// </summary>
        public override void Destroy()
        {
            MapScene mapScene = GetScene<MapScene>();
            mapScene.RemoveListener(MapScene.EVENT_LOAD_MAP_BEGIN, OnLoadMapBegin);
            mapScene.RemoveListener(MapScene.EVENT_FOCUS_MONSTER, OnFocusMonster);
            mapScene.RemoveListener(MapScene.EVENT_FOCUS_PLAYER, OnFocusPlayer);
            mapScene.RemoveListener(MapScene.EVENT_NO_TARGET, OnNonTarget);

            MainMenuPanel panel = GetPanel<MainMenuPanel>();
            panel.RemoveListener(MainMenuPanel.EVENT_SELECT_MAIN_MENU, OnSelectMainMenu);
            panel.RemoveListener(MainMenuPanel.EVENT_DESELECT_MAIN_MENU, OnDeSelectMainMenu);

            CastEnd();
            base.Destroy();
        }
    }
}
