/*
 * Draws one skill shortcut button: an icon, a background and a cooldown overlay fed by an
 * IShortcutSlot's cooldown timer, plus an optional combo highlight with a short scale pop. The
 * constructor wires one of two input modes. An assigning slot accepts drops, drags a copy of its
 * icon and dispatches EVENT_DROP_ITEM or EVENT_REMOVE, while a plain slot dispatches EVENT_SELECT
 * on press and EVENT_UP on release. Setting Id switches between the empty look and the skill's
 * icon, and SetSlot adds cooldown bindings that stay until ResetSlot clears them, which is why
 * callers reset a slot before reassigning it. Update is registered with the frame loop only while
 * a combo highlight runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using System.Collections.Generic;

using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.DataModel.Other;

using Components;
using BaseUI;
using Service;

namespace Game.GameBundle.UI.Shortcut
{
    public class ShortcutSlot : BaseUI.BaseUI
    {
        /// <summary>
        /// Event codes passed to Dispatch; AssignSkillPanel listens for EVENT_DROP_ITEM and
        /// EVENT_REMOVE on its wheel slots.
        /// </summary>
        public const int EVENT_SELECT = 10;
        public const int EVENT_REMOVE = 11;
        public const int EVENT_UP = 12;

        public const int EVENT_DROP_ITEM = 13;

        /// <summary>
        /// Seconds that the iTween turn in RotateLeft takes.
        /// </summary>
        const float TIME_ROTATE = 0.25f;

        /// <summary>
        /// Position given by the creator, 1-based in AssignSkillPanel, and sent with the select,
        /// drop and remove events so listeners subtract 1 to index their lists.
        /// </summary>
        private int mIndex;

        [UIPath("BG")]
        private GameObject mBG;
        [UIPath("BG")]
        private Image mBGImage;
        [UIPath("Icon")]
        private Image mIcon;
        [UIPath("Cooldown/Text")]
        private Text mCooldownText;
        [UIPath("Cooldown")]
        private Image mCooldownImage;

        /// <summary>
        /// Copy of the icon that follows the pointer; it is non-null only between OnBeginDrag and
        /// OnEndDrag or Destroy.
        /// </summary>
        private Image mDragImage;

        /// <summary>
        /// Holds the cooldown bindings that SetSlot adds; ResetSlot and Destroy clear it, which
        /// stops an old timer from writing into this view.
        /// </summary>
        BaseGame.DataBindingBinder mDataBindingBinder;

        /// <summary>
        /// Chooses the input mode in the constructor and whether an empty slot shows the
        /// placeholder sprite or hides its icon.
        /// </summary>
        private bool mIsAssigning;

        private bool mIsActive;

        public bool canSendAlertCooldown = true;
        public bool canSendAlertMP = true;

        private int mCurrentId;
        /// <summary>
        /// Last slot passed to SetSlot; ResetSlot leaves it in place, so GetSlot and CooldownTime
        /// still see the previous skill after a reset.
        /// </summary>
        private IShortcutSlot mCurrentSlot;

        #region Hilight

        /// <summary>
        /// Seconds of highlight left, seconds of scale pop left, and the scale applied on the
        /// current frame.
        /// </summary>
        private float mComboTick;
        private float mScaleTick;
        private float mScale;

        private bool mIsCombo;
        private bool mIsHilight;

        #endregion

        /// <summary>
        /// Overlay under this slot's object, visible only while a combo tick is counting down.
        /// </summary>
        SkillHilight mSkillHilight;

        private int mTargetType;

        /// <summary>
        /// Icon side in pixels applied by SetSlot and OnBeginDrag; SetSlotInAssighSkill raises it
        /// from 64 to 80.
        /// </summary>
        private int mIconSize = 64;

        public ShortcutSlot(int index, bool isAssigning=false)
        {
            mIndex = index;

            // Skill Hilight
            mSkillHilight = new SkillHilight(mObject.transform);
            // Kept hidden until HilightIcon starts a combo.
            mSkillHilight.Object.SetActive(false);

            mDataBindingBinder = new BaseGame.DataBindingBinder();

            // Runs while mIsAssigning is still false, so the empty state hides the icon; the
            // assigning branch below then applies the placeholder and re-enables the icon.
            ResetSlot();

            mIsAssigning = isAssigning;
            if (mIsAssigning)
            {
                SetDefaultAssignSlot();
                mIcon.enabled = true;

                // The drop carries this slot's index and the dragged GameObject, which the
                // listener matches against its own wheel slots and list entries.
                mObject.AddComponent<DropComponent>().OnDropLisenter += (_, evt) =>
                {
                    Dispatch(EVENT_DROP_ITEM, mIndex, evt.pointerDrag);
                };

                TouchEventComponent touch = mObject.AddComponent<TouchEventComponent>();
                touch.OnPointerUpLisenter += (_, evt) =>
                {
                    // A release away from every ShortcutSlot empties this slot and reports
                    // EVENT_REMOVE with this and the index, so dragging a skill off the wheel
                    // removes it.
                    if (!CheckOnSlot())
                    {
                        ResetSlot();

                        Dispatch(EVENT_REMOVE, this, mIndex);
                    }
                };
                touch.OnBeginDragLisenter += OnBeginDrag;
                touch.OnEndDragLisenter += OnEndDrag;
                touch.OnDragLisenter += OnDrag;
            }
            else
            {
                TouchEventComponent touch = mObject.AddComponent<TouchEventComponent>();
                touch.OnPointerDownLisenter += (_, evt) =>
                {
                    // Also sends the current skill id, which is 0 when the slot is empty.
                    Dispatch(EVENT_SELECT, this, mIndex, mCurrentId);
                };

                touch.OnPointerUpLisenter += (_, evt) =>
                {
                    Dispatch(EVENT_UP, this);
                };
            }
        }

        public override void Destroy()
        {
            // A slot destroyed mid-drag would otherwise leave its floating icon under Core.UI.
            if (mDragImage != null)
            {
                GameObject.Destroy(mDragImage.gameObject);

                mDragImage = null;
            }

            if (mIsCombo)
            {
                RemoveOnUpdate(Update);
            }

            mDataBindingBinder.Clear();

            mSkillHilight.Destroy();

            base.Destroy();
        }

        public int Index { get { return mIndex; } }

        public Image Icon { get { return mIcon; } }

        public void ResetSlot()
        {

            // Clearing the bindings first stops the previous timer from overwriting the text and
            // fill; Id = 0 then applies the empty visuals for the current mode.
            mDataBindingBinder.Clear();

            IsCooldown = false;
            Id = 0;
        }

        public void SetSlotInAssighSkill()
        {
            // Enlarges the background to 85 and sets the icon size used by later SetSlot and drag
            // calls; the icon itself is not resized here.
            mBGImage.rectTransform.sizeDelta = new Vector2(85f, 85f);
            mIconSize = 80;
        }

        public void SetSlot(IShortcutSlot slot)
        {
            // The Id setter loads the skill's icon before the bindings start pushing CooldownTime
            // into Cooldown and CooldownRate into CooldownRate.
            Id = slot.Id;
            mCurrentSlot = slot;

            // The Id setter does not size the icon, so it is sized here, for example 80 by 80
            // after SetSlotInAssighSkill.
            mIcon.rectTransform.sizeDelta = new Vector2(mIconSize, mIconSize);

            mDataBindingBinder.Add(() => slot.CooldownTimer.CooldownTime, () => Cooldown, BaseGame.DataBindingFlag.ONE);
            mDataBindingBinder.Add(() => slot.CooldownTimer.CooldownRate, () => CooldownRate, BaseGame.DataBindingFlag.ONE);
        }

        public IShortcutSlot GetSlot()
        {
            return mCurrentSlot;
        }

        public void ResetAnimation()
        {
            mObject.transform.eulerAngles = Vector3.zero;
        }

        public void RotateLeft()
        {
            // Tweens the z angle to the current angle plus 360 over TIME_ROTATE, a full turn that
            // ends where it started.
            iTween.RotateTo(mObject, Vector3.forward * (mObject.transform.eulerAngles.z + 360f), TIME_ROTATE);
        }

        public void RotateLeftNow()
        {
            // Transform.Rotate is relative, so the turn depends on the current angle: from 0 it
            // turns 180, and from 180 it turns 360 and stays at 180.
            mObject.transform.Rotate(Vector3.forward * (mObject.transform.eulerAngles.z + 180f));
        }

        public int Id
        {
            get { return mCurrentId; }
            set
            {
                mCurrentId = value;

                // 0 means empty: an assigning slot shows its placeholder, a plain slot hides its
                // icon, and both hide the background.
                if (mCurrentId == 0)
                {
                    if (mIsAssigning)
                    {
                        SetDefaultAssignSlot();
                    }
                    else
                    {
                        mIcon.enabled = false;
                    }

                    mBG.SetActive(false);
                }
                else
                {
                    mBG.SetActive(true);
                    mIcon.enabled = true;

                    // Any non-zero id is looked up in MMOResource, and the slot is marked active
                    // with the enabled icon.
                    SkillData data = MMOResource.Instance.GetSkill(mCurrentId);
                    mIcon.sprite = data.Icon;

                    IsActive = true;
                }
            }
        }

        public void SetIcon(bool flag)
        {
            // true shows the normal icon and false shows the IconDisable sprite; IsActive follows
            // the flag.
            if (flag)
            {
                SkillData data = MMOResource.Instance.GetSkill(mCurrentId);
                mIcon.sprite = data.Icon;
            }
            else
            {
                SkillData data = MMOResource.Instance.GetSkill(mCurrentId);
                mIcon.sprite = data.IconDisable;
            }

            IsActive = flag;
        }

        public bool IsActive
        {
            get { return mIsActive; }
            set { mIsActive = value; }
        }

        public int TargetType
        {
            get { return mTargetType; }
            set { mTargetType = value; }
        }

        public float Cooldown
        {
            get { return System.Convert.ToSingle(mCooldownText.text); }
            set
            {
                // Below one second the text keeps one decimal, so 0.3 becomes "0.3" and 0 becomes
                // "0.0"; from 1 up it is rounded to a whole number, so 4.6 becomes "5". The getter
                // parses this text back.
                mCooldownText.text = value < 1f ? value.ToString("0.0") : value.ToString("#");
            }
        }

        public float CooldownRate
        {
            get { return mCooldownImage.fillAmount; }
            set
            {
                // A rate of 0 or less hides the overlay, and a positive rate shows it if hidden;
                // the fill is set in every case, so 0.5 fills half. Because IsCooldown reads the
                // overlay's active state, a zero rate also ends the cooldown state.
                if (value <= 0f)
                {
                    mCooldownImage.gameObject.SetActive(false);
                }
                else
                    if (!IsCooldown)
                    {
                        mCooldownImage.gameObject.SetActive(true);
                    }

                mCooldownImage.fillAmount = value;
            }
        }

        public float CooldownTime{
            // Reads straight from mCurrentSlot, which is null until the first SetSlot, so a call
            // before that throws.
            get { return mCurrentSlot.CooldownTimer.CooldownTime; }
        }

        public bool IsCooldown
        {
            // The overlay's active state serves as the cooldown flag; there is no separate field.
            get { return mCooldownImage.gameObject.activeSelf; }
            set { mCooldownImage.gameObject.SetActive(value); }
        }

        public int CurrentId
        {
            // Unlike Id, this setter changes the id without touching the icon or background.
            get { return mCurrentId; }
            set { mCurrentId = value; }
        }

        public void Reload()
        {
            // Re-fetches the sprite only for an occupied slot; AssignSkillPanel calls it on
            // MapScene.EVENT_LOAD_MAP.
            if (mCurrentId > 0)
            {
                mIcon.sprite = MMOResource.Instance.GetSkill(mCurrentId).Icon;
            }
        }

        #region Assigning Slot

        private void SetDefaultAssignSlot()
        {
            // A 32 by 32 placeholder from the interface sprites, with the background hidden so the
            // slot reads as empty.
            mIcon.rectTransform.sizeDelta = new Vector2(32, 32);
            mIcon.sprite = UIResource.Instance.GetInterfaceSprite("empty_slot");
            mBG.SetActive(false);
        }

        private void OnBeginDrag(TouchEventComponent touch, PointerEventData evt)
        {
            mIcon.rectTransform.sizeDelta = new Vector2(mIconSize, mIconSize);

            // A clone is made only for an occupied slot that has no clone yet; it is parented to
            // Core.UI so it draws above the wheel, and it is placed at the pointer.
            if (mDragImage == null && mCurrentId != 0)
            {
                mDragImage = GameObject.Instantiate(mIcon);
                mDragImage.transform.SetParent(Core.UI.transform);
                mDragImage.rectTransform.sizeDelta = new Vector2(mIconSize + 20, mIconSize + 20);
                mDragImage.transform.position = touch.GetPositionFromScreen(evt);
                // Raycasts pass through the clone, so the slot under the pointer receives the drop
                // and CheckOnSlot can find it.
                mDragImage.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;

                // Final size while dragging is 128 by 128.
                mDragImage.rectTransform.sizeDelta = new Vector2(128, 128);
                // The source shows the placeholder during the drag but keeps its Id; the panel's
                // drop handler decides what the slot holds afterwards.
                SetDefaultAssignSlot();
            }
        }

        private void OnDrag(TouchEventComponent touch, PointerEventData evt)
        {
            if (mDragImage != null)
            {
                mDragImage.transform.position = touch.GetPositionFromScreen(evt);
            }
        }

        private void OnEndDrag(TouchEventComponent touch, PointerEventData evt)
        {
            if (mDragImage != null)
            {
                GameObject.DestroyImmediate(mDragImage.gameObject);
                mDragImage = null;
            }
        }

        private bool CheckOnSlot()
        {
            // Raycasts from the current mouse position and returns true when any hit object's
            // parent name contains "ShortcutSlot".
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.position = Input.mousePosition;
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, results);

            foreach (RaycastResult obj in results)
            {
                string name = obj.gameObject.transform.parent.gameObject.name;
                if (name.Contains("ShortcutSlot"))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Animation

        public void HilightIcon(int tick)
        {
            // tick is in milliseconds, so 1500 gives 1.5 seconds of highlight; each call restarts
            // the highlight and a 0.3 second pop that starts at scale 1.6.
            mComboTick = tick / 1000f;
            mScaleTick = 0.3f;
            mScale = 1.6f;

            // The flag keeps Update registered only once, however often a combo restarts.
            if (!mIsCombo)
            {
                mIsCombo = true;
                AddOnUpdate(Update);
            }
        }

        public void StopHilightIcon()
        {
            if (mIsCombo)
            {
                ClearHilightValue();
            }
        }

        private void ClearHilightValue()
        {
            mIsCombo = false;
            mIsHilight = false;

            mSkillHilight.Object.SetActive(false);

            // Undoes any pop left half-way before the frame loop stops calling Update.
            mObject.transform.localScale = Vector3.one;

            RemoveOnUpdate(Update);
        }

        public void ScaleFrom()
        {
        }

        public void Update()
        {
            if (mIsCombo)
            {
                // Counts the highlight down by frame time and shows the overlay once; at 0 or
                // below, ClearHilightValue resets the state and unregisters Update.
                if (mComboTick > 0)
                {
                    mComboTick -= Time.deltaTime;

                    if (!mIsHilight)
                    {
                        mIsHilight = true;
                        mSkillHilight.Object.SetActive(true);
                    }
                }
                else
                {
                    ClearHilightValue();
                }

                if (mObject != null)
                {
                    // The pop shrinks by 2 per second for 0.3 seconds, from 1.6 down to about 1.0,
                    // and the scale then snaps to 1.
                    if (mScaleTick > 0)
                    {
                        mObject.transform.localScale = new Vector3(mScale, mScale, 1);
                        mScaleTick -= Time.deltaTime;
                        mScale -= Time.deltaTime * 2;
                    }
                    else
                    {
                        mObject.transform.localScale = Vector3.one;
                    }
                }
            }
        }

        #endregion
    }
}
