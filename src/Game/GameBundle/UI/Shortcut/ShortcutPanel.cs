/*
 * Runs the on-screen action panel: a wheel of eight shortcut slots for a single preset, plus dash,
 * jump, attack, rotate and interaction buttons. Create lays out the slots and wires the button
 * callbacks, and Init subscribes to map scene events and binds the dash cooldown timer to the
 * cooldown overlay. Button presses become panel events sent through Dispatch. Before a skill event
 * goes out, the code checks cooldown, affordability, target and control state. OnUpdate runs only
 * while a map is loaded and refreshes the cost state of the four slots that face the player; the
 * rotate button spins the wheel half a turn to swap which four those are.
 */
using System;
using System.Collections.Generic;
using Game.GameBundle.Helper;
using Game.GameBundle.Scene;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BaseGame;
using Service;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Skill;
using System.Linq.Expressions;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.DataModel.Unit;
using BaseUI;

namespace Game.GameBundle.UI.Shortcut
{
	public class ShortcutPanel : BaseUIPanel
	{
		public const int EVENT_DASH = 10;
		public const int EVENT_JUMP = 11;
		public const int EVENT_ATTACK = 12;
		public const int EVENT_USE_SKILL = 13;
		public const int EVENT_CAST_OR_CANCEL = 14;
		public const int EVENT_ATTACK_BUTTON_RELEASE = 15;
		public const int EVENT_AUTO_ATTACK = 16;
		public const int EVENT_ROTATE = 17;
		public const int EVENT_SHORTCUT_ALERT = 18;
		public const int EVENT_INTERACTIVE = 19;
		public const int EVENT_CASUAL_INTERACTIVE = 20;

		/// <summary>
		/// Local positions of the slots around the wheel centre, indexed by slot order. Entries 0-3
		/// lie on the left and top, and entries 4-7 on the right and bottom.
		/// </summary>
		private Vector3[] mSlotPosition = new Vector3[8] {
			new Vector3(-106f, -44f),
			new Vector3(-106f, 44f),
			new Vector3(-44f, 106f),
			new Vector3(44f, 106f),
			new Vector3(106f, 44f),
			new Vector3(106f, -44f),
			new Vector3(44f, -106f),
			new Vector3(-44f, -106f)
		};

		/// <summary>
		/// Seconds taken by the half-turn animation in OnRotate.
		/// </summary>
		private const float TIME_ROTATE = 0.25f;
		private const int SLOT_SIZE = 8;
		private const int PRESET_SIZE = 1;
		public PacketController cPacket;

		private int mLastPresetNumber;
		private int mPresetNumber;
		private List<GameObject> mPresetContent;
		/// <summary>
		/// One list of SLOT_SIZE slots per preset. With PRESET_SIZE 1 only index 0 exists, and
		/// mPresetNumber is never assigned here, so it stays 0.
		/// </summary>
		private List<ShortcutSlot>[] mShortcutSlot;
		private DataBindingBinder mDataBindingBinder;
		private CooldownTimer mDashCooldown = new CooldownTimer();

		/// <summary>
		/// Both this Button and mMainActionImage below resolve from the same object path.
		/// </summary>
		[UIPath("MainActionButton")]
		private Button mMainActionButton;
		[UIPath("MainActionButton")]
		public Image mMainActionImage;
		[UIPath("SubActionButton")]
		private Button mDashButton;
		[UIPath("JumpButton")]
		private Button mJumpButton;
		[UIPath("RotateButton")]
		private Button mRotateButton;
		[UIPath("InteractiveButton")]
		private Button mInteractiveButton;
		[UIPath("CasualInteractiveButton")]
		private Button mCasualInteractiveButton;
		[UIPath("SubActionButton/Image")]
		private Image mSubActionImage;
		[UIPath("SubActionButton/Cooldown")]
		private Image mCooldownImage;
		[UIPath("SubActionButton/Cooldown/Text")]
		private Text mCooldownText;

		private bool mModeTalking = false;
		private bool mRunAnimate;
		private float mSwapTimer;
		private float mSwapRotate;
		/// <summary>
		/// Flips on every swap, so it is true after an odd number of swaps. OnUpdate uses it to
		/// pick which half of the slots is live.
		/// </summary>
		private bool IsRotate = false;

		/// <summary>
		/// Hold time built up from Time.deltaTime while the main action button is held; it is
		/// compared against mHoldTime.
		/// </summary>
		private float mPressTime = 0;
        private bool IsPressAttack = false;
        private bool IsHold = false;
        private bool canSendDashAlert = true;

		MapScene cMap;
		JoyPanel mJoyPanel;
		/// <summary>
		/// Per-slot click flags in slot order. The first four start clickable to match the left and
		/// top positions, and SetAnimationShortcutSlot flips every entry on each swap.
		/// </summary>
		private bool[] mSwapInteractable = new bool[8] {
			true, true, true, true,
			false, false, false, false,
		};
		private float mHoldTime = 0.5f;
		private bool IsFirstLoad = true;

		public ShortcutPanel() : base() { }

		public override void Create()
		{
			cMap = GetScene<MapScene>();
			mPresetContent = new List<GameObject>();
			mShortcutSlot = new List<ShortcutSlot>[PRESET_SIZE];

			mDataBindingBinder = new DataBindingBinder();

			for (var i = 0; i < PRESET_SIZE; i++)
			{
				// Each preset container must exist as SkillWheel/Preset1, Preset2 and so on; a
				// missing child makes Find return null and the .gameObject access throws.
				mPresetContent.Add(mObject.transform.Find("SkillWheel/Preset" + (i + 1)).gameObject);
				mShortcutSlot[i] = new List<ShortcutSlot>();
				for (var j = 0; j < SLOT_SIZE; j++)
				{
					// The slot gets its 1-based position j + 1, while the list index stays
					// 0-based.
					var slot = new ShortcutSlot(j + 1, false);
					slot.Object.transform.SetParent(mPresetContent[i].transform);
					slot.Object.transform.localPosition = mSlotPosition[j];
					slot.Icon.raycastTarget = mSwapInteractable[j];
					// The listener is registered on the slot's own events under the code
					// EVENT_DASH, so a slot raising that code reaches OnSelectSlot, not OnDash.
					slot.AddListener(EVENT_DASH, OnSelectSlot);
					mShortcutSlot[i].Add(slot);
				}
			}

			mDashButton.onClick.AddListener(OnDash);
			mJumpButton.onClick.AddListener(OnJump);
			mMainActionButton.onClick.AddListener(OnAction);
			mInteractiveButton.onClick.AddListener(OnInteractive);
			mCasualInteractiveButton.onClick.AddListener(OnCasualInteractive);

			mMainActionButton.gameObject.AddComponent<Components.ButtonComponent>();
			mDashButton.gameObject.AddComponent<Components.ButtonComponent>();
			mJumpButton.gameObject.AddComponent<Components.ButtonComponent>();
			mRotateButton.gameObject.AddComponent<Components.ButtonComponent>();

			// On the first hold callback this dispatches auto attack at once. Each callback then
			// adds Time.deltaTime, and when the total reaches mHoldTime (0.5 s) it dispatches
			// again and clears both the time and the flag. The callback after that therefore
			// starts a new cycle with another immediate dispatch.
			mMainActionButton.gameObject.AddComponent<Components.HoldComponent>().OnHoldLisenter += (hold, evt) =>
            {
				if (!IsPressAttack) {
					Dispatch(EVENT_AUTO_ATTACK);
				}
				IsPressAttack = true;
                mPressTime += Time.deltaTime;
                if (mPressTime >= mHoldTime)
                {
					Dispatch(EVENT_AUTO_ATTACK);
                  	mPressTime = 0;
					IsPressAttack = false;
                }
            };

			// Release clears all hold state, so the next press starts fresh with an immediate auto
			// attack dispatch.
			mMainActionButton.gameObject.AddComponent<Components.HoldComponent>().OnReleaseLisenter += (release, evt) => {
				Dispatch(EVENT_ATTACK_BUTTON_RELEASE);
				IsPressAttack = false;
				IsHold = false;
				mPressTime = 0;
			};

			mRotateButton.onClick.AddListener(OnSwap);

			// Applies the non-talk sprites. This relies on cMap being set at the top of Create.
			SetTalkMode(mModeTalking);
		}

		public override void Init(object[] arguments)
		{
			// Destroy removes these same three handlers. OnUpdate is added only when a map load
			// ends and is removed when a map change begins.
			mScene.AddListener(MapScene.EVENT_CHANGE_MAP_END, OnChangeMapEnd);
			mScene.AddListener(MapScene.EVENT_CHANGE_MAP_BEGIN, OnChangeMapBegin);
			mScene.AddListener(MapScene.EVENT_LOAD_MAP_END, OnLoadMapEnd);

			// Binds the timer's remaining time and fill rate to the private DashCooldown and
			// DashCooldownRate properties, which format the text and show or hide the overlay.
			mDataBindingBinder.Add<float, float>(() => mDashCooldown.CooldownTime, () => DashCooldown, DataBindingFlag.ONE);
			mDataBindingBinder.Add<float, float>(() => mDashCooldown.CooldownRate, () => DashCooldownRate, DataBindingFlag.ONE);
		}

		public override void Destroy()
		{
			mScene.RemoveListener(MapScene.EVENT_CHANGE_MAP_END, OnChangeMapEnd);
			mScene.RemoveListener(MapScene.EVENT_CHANGE_MAP_BEGIN, OnChangeMapBegin);
			mScene.RemoveListener(MapScene.EVENT_LOAD_MAP_END, OnLoadMapEnd);
			RemoveOnUpdate(OnUpdate);

			mDataBindingBinder.Clear();
			for (var i = 0; i < PRESET_SIZE; i++)
			{
				for (var j = 0; j < SLOT_SIZE; j++)
				{
					mShortcutSlot[i][j].Destroy();
				}
			}
			base.Destroy();
		}

		void OnChangeMapBegin(int evt, object[] arguments)
		{
			RemoveOnUpdate(OnUpdate);
		}

		void OnLoadMapEnd(int evt, object[] arguments)
		{
			AddOnUpdate(OnUpdate);
		}

		void OnChangeMapEnd(int evt, object[] arguments)
		{
			// After a map change every slot in every preset reloads its contents.
			foreach (var shortcutSlot in mShortcutSlot)
			{
				foreach (var slot in shortcutSlot)
				{
					slot.Reload();
				}
			}
		}

		public bool IsInteractive
		{
			get
			{
				return mInteractiveButton.gameObject.activeSelf;
			}
			set
			{
				mInteractiveButton.gameObject.SetActive(value);
			}
		}

		public bool IsCasualInteractive
		{
			get
			{
				return mCasualInteractiveButton.gameObject.activeSelf;
			}
			set
			{
				mCasualInteractiveButton.gameObject.SetActive(value);
			}
		}

		public void ShowJumpButton(bool value)
		{
			mJumpButton.gameObject.SetActive(value);
		}

		void OnSwap()
		{
			// Presses during a running spin are ignored until OnRotate clears mRunAnimate.
			if (mRunAnimate)
				return;

			mRunAnimate = true;
			mSwapTimer = 0;
			// The target angle is the current z plus 180. From 0 that gives 180, and from 180 it
			// gives 360, which OnRotate stores as 0.
			mSwapRotate = mPresetContent[mPresetNumber].transform.eulerAngles.z + 180;
			AddOnUpdate(OnRotate);
			SetAnimationShortcutSlot(mPresetNumber);
			IsRotate = !IsRotate;
			Dispatch(EVENT_ROTATE);
		}

		void OnRotate()
		{
			mSwapTimer += Time.deltaTime;
			var euler = mPresetContent[mPresetNumber].transform.eulerAngles;
			// Interpolates over TIME_ROTATE. Starting from 0, at mSwapTimer 0.125 z is 180 * 0.5 =
			// 90; starting from 180, the same time gives 270.
			if (euler.z < 180)
			{
				euler.z = 180 * (mSwapTimer / TIME_ROTATE);
			}
			else
			{
				euler.z = 180 + 180 * (mSwapTimer / TIME_ROTATE);
			}

			if (mSwapTimer >= TIME_ROTATE)
			{
				// On the last frame the angle snaps to the target, with 360 wrapped to 0 so the
				// next swap starts again from the first branch.
				euler.z = mSwapRotate == 360F ? 0F : mSwapRotate;
				mRunAnimate = false;
				RemoveOnUpdate(OnRotate);
			}
			mPresetContent[mPresetNumber].transform.eulerAngles = euler;
		}

		public void SetTalkMode(bool isTalk)
		{
			mModeTalking = isTalk;
			var spriteState = mMainActionButton.spriteState;
			if (mModeTalking)
			{
				mMainActionImage.sprite = UIResource.Instance.GetInterfaceSprite("GUI_Main_001_Talk");
				spriteState.pressedSprite = UIResource.Instance.GetInterfaceSprite("GUI_Main_001_Talk_Press");
			}
			else
			{
				// When a focus target exists, the action sprites are left as they are.
				var target = cMap.FocusTarget;
				if (target == null)
				{
					mMainActionImage.sprite = UIResource.Instance.GetInterfaceSprite("GUI_Main_001_Action");
					spriteState.pressedSprite = UIResource.Instance.GetInterfaceSprite("GUI_Main_001_Action_Press");
				}
			}
			mMainActionButton.spriteState = spriteState;
		}

		void SetAnimationShortcutSlot(int presetNumber)
		{
			// Each slot rotates and its click flag flips. The four slots moving to the facing half
			// become clickable and the other four stop.
			for (int i = 0, l = mShortcutSlot[presetNumber].Count; i < l; i++)
			{
				mShortcutSlot[presetNumber][i].RotateLeft();
				mSwapInteractable[i] = !mSwapInteractable[i];
				mShortcutSlot[presetNumber][i].Icon.raycastTarget = mSwapInteractable[i];
			}
		}

		public ShortcutSlot GetSlot(int preset, int slotId)
		{
			return mShortcutSlot[preset][slotId];
		}

		public List<ShortcutSlot>[] GetAllSlot()
		{
			return mShortcutSlot;
		}

		void OnSlotButtonUp(int evt, object[] arguments)
		{
			// Acts only while the map scene is IDLE, and ignores arguments that are not a
			// ShortcutSlot.
			if (GetScene<MapScene>().State != ActionState.IDLE)
				return;
			var slot = arguments[0] as ShortcutSlot;
			if (slot != null)
			{
				Dispatch(EVENT_CAST_OR_CANCEL, slot.GetSlot());
			}
		}

		/// <summary>
		/// Guards run in order: empty slot, cooldown, unaffordable cost, missing or wrong target,
		/// control state, the skillDelay flag and a zero skill value. Only a slot that passes all
		/// of them plays its scale effect and dispatches EVENT_USE_SKILL with its SkillSlot.
		/// </summary>
		void OnSelectSlot(int evt, object[] arguments)
		{
			var slot = (ShortcutSlot)arguments[0];

			var target = cMap.GetTarget();

			if (slot.CurrentId == 0)
				return;

			if (slot.IsCooldown)
			{
				return;
			}
			else
			{
				slot.canSendAlertCooldown = true;
			}

			if (!slot.IsActive)
			{
				// The alert is sent once per stretch of inactivity; the flag is re-armed only
				// after the slot is found active again.
				if (slot.canSendAlertMP)
				{
					Dispatch(EVENT_SHORTCUT_ALERT, "MP ไม่พอ");
					slot.canSendAlertMP = false;
				}
				return;
			}
			else
			{
				slot.canSendAlertMP = true;
			}

			// A TargetType of 0 is treated as needing no target. Type 1 rejects player targets,
			// and type 2 rejects monster targets.
			if (target == null && slot.TargetType != 0)
			{
				Dispatch(EVENT_SHORTCUT_ALERT, "กรุณาเลือกเป้าหมาย");
				return;
			}

			if (target != null)
			{
				if (slot.TargetType == 1 && target.Type == UnitType.PLAYER)
				{
					Dispatch(EVENT_SHORTCUT_ALERT, "ประเภทเป้าหมายไม่ถูกต้อง");
					return;
				}
				else if (slot.TargetType == 2 && target.Type == UnitType.MONSTER)
				{
					Dispatch(EVENT_SHORTCUT_ALERT, "ประเภทเป้าหมายไม่ถูกต้อง");
					return;
				}
			}

			if (!GetScene<MapScene>().ControlAvaliable(ControlState.SKILL))
				return;

			if (!GetScene<MapScene>().skillDelay)
				return;
			
			var skillslot = (SkillSlot)slot.GetSlot();

			if (skillslot.Value == 0)
				return;

			slot.ScaleFrom();
			Dispatch(EVENT_USE_SKILL, skillslot);
		}

		void OnDash()
		{
			// Cooldown is read from the overlay's visibility. The alert, which carries the
			// remaining time, is sent once until a dash goes through and re-arms it.
			if (mCooldownImage.IsActive())
			{
				if (canSendDashAlert)
				{
					Dispatch(EVENT_SHORTCUT_ALERT, "Dash คลูดาวน์", mDashCooldown.CooldownTime);
					canSendDashAlert = false;
				}
				return;
			}
			canSendDashAlert = true;
			Dispatch(EVENT_DASH);
		}

		void OnJump()
		{
			Dispatch(EVENT_JUMP);
		}

		void OnInteractive()
		{
			Dispatch(EVENT_INTERACTIVE);
		}

		void OnCasualInteractive()
		{
			Dispatch(EVENT_CASUAL_INTERACTIVE);
		}

		void OnAction()
		{
		}

		public CooldownTimer DashCooldownTimer
		{
			get
			{
				return mDashCooldown;
			}
			set
			{
				mDashCooldown = value;
			}
		}

		float DashCooldown
		{
			get
			{
				return Convert.ToSingle(mCooldownText.text);
			}
			set
			{
				// Values below 1 get one decimal, so 0.46 shows "0.5". Larger values round to a
				// whole number, so 2.6 shows "3".
				mCooldownText.text = value.ToString(value < 1 ? "0.0" : "#");
			}
		}

		float DashCooldownRate
		{
			get
			{
				return mCooldownImage.fillAmount;
			}
			set
			{
				// A value of zero or less hides the overlay, and a positive value shows it if it
				// is hidden. The fill is updated in both cases.
				if (value <= 0)
				{
					mCooldownImage.gameObject.SetActive(false);
				}
				else if (!IsDashCooldown)
				{
					mCooldownImage.gameObject.SetActive(true);
				}
				mCooldownImage.fillAmount = value;
			}
		}

		public bool IsDashCooldown
		{
			get
			{
				return mCooldownImage.gameObject.activeSelf;
			}
			set
			{
				mCooldownImage.gameObject.SetActive(value);
			}
		}

		/// <summary>
		/// Level skillLV reads the cost arrays at skillLV - 1, so level 1 uses index 0; OnUpdate
		/// passes only positive levels. An item need is met by the sum over all main inventory
		/// stacks, so stacks of 3 and 4 meet a need of 5.
		/// </summary>
		bool CheckSkillCondition(SkillInfoData skillInfo, int skillLV)
		{

			if (skillInfo.UseMP != null && skillInfo.UseMP[skillLV - 1] > GetScene<MapScene>().GetPlayerStatus().MP)
			{
				return false;
			}
			if (skillInfo.UseHP != null && skillInfo.UseHP[skillLV - 1] > GetScene<MapScene>().GetPlayerStatus().HP)
			{
				return false;
			}
			if (skillInfo.UseItem != null)
			{
				// check item
				var inventoryManager = GetScene<MapScene>().GetInventoryManager();
				var stackResult = inventoryManager.FindAll(InventoryType.MAIN, (item) =>
				{
					return skillInfo.UseItem.ContainsKey(item.Id);
				});
				var stackCount = new Dictionary<int, int>();// key: itemId, value: amount
				foreach (var item in stackResult)
				{
					if (!stackCount.ContainsKey(item.Item.Id))
					{
						stackCount.Add(item.Item.Id, item.Item.Amount);
					}
					else
					{
						stackCount[item.Item.Id] += item.Item.Amount;
					}
				}

				// Each required item must be present and in at least the required amount; one
				// shortfall fails the whole check.
				foreach (var condition in skillInfo.UseItem)
				{
					if (!stackCount.ContainsKey(condition.Key))
					{
						return false;
					}
					if (condition.Value > stackCount[condition.Key])
					{
						return false;
					}
				}
			}
			return true;
		}

		public void OnUpdate()
		{
			if (mShortcutSlot != null)
			{
				foreach (var shortcutSlot in mShortcutSlot)
				{
					foreach (var slot in shortcutSlot)
					{
						// Slots with Id 0 are skipped. Slots at positions 1-4 are live when the
						// wheel is unrotated and positions 5-8 when it is rotated; the others are
						// made non-clickable.
						if (slot.Id != 0)
						{
							if ((slot.Index <= 4 && !IsRotate) || (slot.Index > 4 && IsRotate))
							{
								var skillInfo = MMOResource.Instance.GetSkillInfo(slot.Id);
								var skillValue = ((SkillSlot)slot.GetSlot()).Value;
								if (skillInfo != null && skillValue > 0)
								{
									slot.TargetType = skillInfo.TargetType;
									var activePredicate = CheckSkillCondition(skillInfo, skillValue);
									// The icon and raycast flag are written only when they differ
									// from the new result, so unchanged slots are not touched each
									// frame.
									if (slot.IsActive != activePredicate)
									{
										slot.SetIcon(activePredicate);
									}
									if (slot.Icon.raycastTarget != activePredicate)
									{
										slot.Icon.raycastTarget = activePredicate;
									}
								}
							}
							else if (slot.Icon.raycastTarget)
							{
								slot.Icon.raycastTarget = false;
							}
						}
					}
				}
			}
		}
	}
}
