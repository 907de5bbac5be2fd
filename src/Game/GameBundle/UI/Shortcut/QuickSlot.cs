/*
 * Drives one shortcut slot's widget: it shows an item's icon, stack count and cooldown, and turns
 * pointer input into events for a listener. A slot is built in one of two modes. A plain slot
 * dispatches a select event when the pointer is released. An assigning slot accepts dropped
 * objects, can be dragged as a floating copy of its icon, and asks to be removed when released
 * away from any quick slot. SetSlot binds an IShortcutSlot's value and cooldown to the Amount,
 * Cooldown and CooldownRate properties, and ResetSlot clears those bindings and empties the
 * display.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using System.Collections.Generic;
using Components;
using Service;
using BaseGame;
using BaseUI;

using Game.GameBundle.DataModel;


namespace Game.GameBundle.UI.Shortcut
{
    class QuickSlot : BaseUI.BaseUI
    {
        /// <summary>
        /// Event ids passed to Dispatch: EVENT_SELECT carries this slot, its index and item id;
        /// EVENT_REMOVE carries this slot and its index; EVENT_DROP_ITEM carries the index and the
        /// dragged object.
        /// </summary>
        public const int EVENT_SELECT = 10;
        public const int EVENT_REMOVE = 11;
        public const int EVENT_DROP_ITEM = 12;

        [UIPath("Icon")]
        private Image mIcon;

        [UIPath("Cooldown")]
        private Image mCooldownImage;

        [UIPath("Cooldown/Text")]
        private Text mCooldownText;

        [UIPath("AmountBG")]
        private Image mAmountBG;

        [UIPath("Amount")]
        private Text mAmountText;

        private DataBindingBinder mDataBindingBinder;
        private Image mDragImage;

        private IShortcutSlot mCurrentSlot;
        private int mCurrentId;
        private int mIndex;

        /// <summary>
        /// Set once in the constructor; the Id setter reads it to decide whether an empty slot
        /// shows the placeholder sprite or hides its icon.
        /// </summary>
        private bool mIsAssigning;

        public QuickSlot(int index, bool isAssigning = false)
        {
            mIndex = index;

            // The binder must exist before ResetSlot, which clears it. ResetSlot runs while
            // mIsAssigning is still false, so its Id = 0 takes the hiding branch; the assigning
            // branch below then restores the placeholder and re-enables the icon.
            mDataBindingBinder = new DataBindingBinder();
            ResetSlot();

            mIsAssigning = isAssigning;
            if (mIsAssigning)
            {
                SetDefaultAssignSlot();
                mIcon.enabled = true;

                DropComponent drop = mObject.AddComponent<DropComponent>();
                drop.OnDropLisenter += (DropComponent comp, PointerEventData evt) =>
                {
                    Dispatch(EVENT_DROP_ITEM, mIndex, evt.pointerDrag);
                };

                TouchEventComponent touch = mObject.AddComponent<TouchEventComponent>();
                touch.OnPointerUpLisenter += (TouchEventComponent comp, PointerEventData evt) =>
                {
                    // Releasing the pointer anywhere not over a quick slot asks the listener to
                    // remove this slot's shortcut.
                    if (!CheckOnSlot())
                    {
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
                touch.OnPointerUpLisenter += (TouchEventComponent comp, PointerEventData evt) =>
                {
                    Dispatch(EVENT_SELECT, this, mIndex, mCurrentId);
                };
            }

        }

        public override void Destroy()
        {
            // A drag copy that is still alive is parented to the UI root rather than to this slot,
            // so it is destroyed explicitly here.
            if (mDragImage != null)
            {
                GameObject.Destroy(mDragImage.gameObject);
                mDragImage = null;
            }

            mDataBindingBinder.Clear();

            base.Destroy();
        }

        public int Index { get { return mIndex; } }

        public void SetSlot(IShortcutSlot slot)
        {
            Id = slot.Id;
            mCurrentSlot = slot;

            // This size is set after the Id assignment, so a bound slot is 50x50 even when the Id
            // setter applied the 32x32 placeholder size for id 0 in assigning mode.
            mIcon.rectTransform.sizeDelta = new Vector2(50f, 50f);

            // Each binding pairs a source on the shortcut slot with a property of this widget;
            // only ResetSlot clears them.
            mDataBindingBinder.Add(() => slot.Value, () => Amount, DataBindingFlag.ONE);
            mDataBindingBinder.Add(() => slot.CooldownTimer.CooldownTime, () => Cooldown, DataBindingFlag.ONE);
            mDataBindingBinder.Add(() => slot.CooldownTimer.CooldownRate, () => CooldownRate, DataBindingFlag.ONE);
        }

        public void ResetSlot()
        {
            mDataBindingBinder.Clear();

            IsCooldown = false;
            Amount = 0;
            Id = 0;
        }

        public void Reload()
        {
            // Only the icon sprite is reloaded; the amount and cooldown are left to the bindings.
            if (mCurrentId > 0)
            {
                ItemResource.Instance.LoadItemAsync(mCurrentId, (ItemData item) =>
                {
                    mIcon.sprite = item.Icon;
                });
            }
        }

        public IShortcutSlot GetSlot()
        {
            return mCurrentSlot;
        }

        public int Id
        {
            get { return mCurrentId; }
            set
            {
                mCurrentId = value;

                // An id of 0 means the slot is empty.
                if (mCurrentId == 0)
                {
                    if(mIsAssigning)
                    {
                        SetDefaultAssignSlot();
                    }
                    else
                    {
                        mIcon.enabled = false;
                        mAmountBG.enabled = false;
                        mAmountText.enabled = false;
                    }
                }
                else
                {
                    mIcon.enabled = true;
                    mAmountBG.enabled = true;
                    mAmountText.enabled = true;

                    ItemResource.Instance.LoadItemAsync(mCurrentId, (ItemData item) =>
                    {
                        mIcon.sprite = item.Icon;
                    });
                    // The count text starts at "0" until a binding or a caller sets Amount.
                    mAmountText.text = "0";
                }
            }
        }

        public int Amount
        {
            get
            {
                // The value is read back from the displayed text, so a capped "99+" returns 99:
                // setting 150 shows "99+", and reading it gives 99.
                string text = mAmountText.text.TrimEnd('+');
                return System.Convert.ToInt32(text);
            }
            set { mAmountText.text = value > 99 ? "99+" : value.ToString(); }
        }

        public float Cooldown
        {
            get { return System.Convert.ToSingle(mCooldownText.text); }
            // Below one second, one decimal is shown, so 0.3 gives "0.3"; from one second up, the
            // value is rounded to a whole number, so 2.6 gives "3".
            set { mCooldownText.text = value.ToString( ( value < 1 ) ? "0.0" : "#" ); }
        }

        public float CooldownRate
        {
            get { return mCooldownImage.fillAmount; }
            set
            {
                // A rate of zero or less hides the overlay, and a positive rate shows it if it is
                // hidden. Because IsCooldown reads the overlay's visibility, this is what marks
                // the slot as cooling down.
                if (value <= 0)
                {
                    mCooldownImage.gameObject.SetActive(false);
                }
                else if (!IsCooldown)
                {
                    mCooldownImage.gameObject.SetActive(true);
                }

                mCooldownImage.fillAmount = value;
            }
        }

        public float CooldownTime
        {
            // Reads the bound shortcut slot directly, so SetSlot must have been called first.
            get { return mCurrentSlot.CooldownTimer.CooldownTime; }
        }

        public bool IsCooldown
        {
            get { return mCooldownImage.gameObject.activeSelf; }
            set { mCooldownImage.gameObject.SetActive(value); }
        }

        private void SetDefaultAssignSlot()
        {
            mIcon.rectTransform.sizeDelta = new Vector2(32f, 32f);
            mIcon.sprite = UIResource.Instance.GetInterfaceSprite("empty_slot");
            mAmountBG.enabled = false;
            mAmountText.enabled = false;
        }

        private void OnBeginDrag(TouchEventComponent touch, PointerEventData evt)
        {
            // Only a slot holding an item can be dragged, and only one copy exists at a time.
            if (mDragImage == null && mCurrentId != 0)
            {
                mDragImage = GameObject.Instantiate(mIcon);
                mDragImage.transform.SetParent(Core.UI.transform);
                mDragImage.transform.position = touch.GetPositionFromScreen(evt);
                // The copy must not block raycasts; otherwise it would sit under the pointer and
                // hide the drop targets beneath it.
                mDragImage.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
            }
        }

        private void OnDrag(TouchEventComponent touch, PointerEventData evt)
        {
            if(mDragImage != null)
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
            // Raycasts at the current mouse position and returns true when the parent of any hit
            // object has a name containing "QuickSlot"; with no hits it returns false.
            EventSystem eventSystem = EventSystem.current;

            PointerEventData pointer = new PointerEventData(eventSystem);
            pointer.position = Input.mousePosition;
            List<RaycastResult> results = new List<RaycastResult>();
            eventSystem.RaycastAll(pointer, results);
            
            foreach (RaycastResult result in results)
            {
                string name = result.gameObject.transform.parent.gameObject.name;
                if (name.Contains("QuickSlot"))
                {
                    return true;
                }
            }

            return false;
        }

        public void ScaleFrom()
        {

        }
    }
}
