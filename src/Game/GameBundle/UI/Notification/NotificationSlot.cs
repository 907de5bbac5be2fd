/*
 * Drives one notice row that slides in, waits and fades out, then reports its array index so the
 * owning panel can remove it. A Set method places the row at a start position and fills it as an
 * item, alert or whisper; MoveIn tweens it over one second and starts a per-frame timer. OnUpdate
 * fades the row once 3.5 seconds have passed, while MoveUp, called as newer rows arrive, can force
 * the fade early. The fade tweens end by dispatching EVENT_FADE_OUT_COMPLETE with the index.
 */
using UnityEngine;
using UnityEngine.UI;
using BaseUI;
using BaseGame;


namespace Game.GameBundle.UI.Notification
{
    public class NotificationSlot : BaseUI.BaseUI
    {
        public const int EVENT_FADE_OUT_COMPLETE = 10;
        [UIPath()]
        private GameObject mItem;
		[UIPath()]
		private Image mItemImage;
        [UIPath("BG")]
        private Image mBG;
        [UIPath("Icon")]
        private Image mItemIcon;
        [UIPath("Amount/Text")]
        private Text mItemAmount;
        [UIPath("ItemName")]
        private Text mItemName;
        private int mIndex;
        private int mItemId;
        private float mTime;
        private float mFadeOutTime = 3.5f;
        /// <summary>
        /// Set once a fade has begun; after that OnUpdate stops counting and MoveUp's push count no
        /// longer starts a fade.
        /// </summary>
        private bool mRun;
        private int mDis = 0;
        private int mTimeMoveUp = 0;

        public NotificationSlot(int index)
        {
            mIndex = index;
            mItemIcon.enabled = false;
			mItemAmount.text = string.Empty;
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public void ResetItem()
        {
			ItemId = 0;
			ItemAmount = 0;
        }

        public void SetItem(int itemId, Vector3 mPosition)
        {
            ItemId = itemId;
            ItemAmount = 1;
            mItem.transform.position = mPosition;
        }

		public void SetAlert(string text, Vector3 mPosition)
		{
            mItemName.text = text;
			mBG.sprite = Service.UIResource.Instance.GetInterfaceSprite("notification_bg_alert");
            mItemIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite("notification_icon_alert");
            mItemIcon.enabled = true;
			ItemAmount = 0;
			mItem.transform.position = mPosition;
		}

		public void SetWhisper(string name, Vector3 mPosition)
		{
            // The name sits between two fixed pieces of text joined with non-breaking spaces, so
            // the line cannot wrap at those spaces.
            mItemName.text = "คุณ\u00A0" + name + "\u00A0ส่งข้อความกระซิบ";
            mBG.sprite = Service.UIResource.Instance.GetInterfaceSprite("notification_bg_whisper");
            mItemIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite("notification_icon_whisper");
            mItemIcon.enabled = true;
			ItemAmount = 0;
			mItem.transform.position = mPosition;
		}

        public int Index { get { return mIndex; } }

        public int ItemId
        {
            get { return mItemId; }
            set
            {
                // Dropping from a positive id to 0 hides icon and amount; any other change stores
                // the id, shows the amount and reloads the icon, and setting the same id does
                // nothing.
                if(mItemId > 0 && value == 0){
                    mItemId = 0;
                    mItemIcon.enabled = false;
                    mItemAmount.enabled = false;
                } else if (mItemId != value)
                {
                    mItemId = value;
                    mItemAmount.enabled = true;
                    ReloadIcon();
                }
            }
        }

        public int ItemAmount
        {
            // The amount lives only in the text: values of 0 or less write an empty string, which
            // reads back as 0, while 1 writes and reads "1".
            get { return mItemAmount.text == string.Empty ? 0 : int.Parse(mItemAmount.text); }
            set { mItemAmount.text = value <= 0 ? string.Empty : value.ToString(); }
        }

        public void NotShowAmount()
        {
            mItemAmount.enabled = false;
        }

        public void ReloadIcon()
        {
            if (mItemId > 0)
            {
                mItemIcon.enabled = false;
                Service.ItemResource.Instance.LoadItemAsync(mItemId, (Service.ItemData item) => {
                    // The load is asynchronous, so the id is checked again and a result for an id
                    // replaced meanwhile is dropped.
                    if (mItemId == item.Id)
                    {
                        mItemIcon.sprite = item.Icon;
                        mItemName.text = item.Name;
                        mItemIcon.enabled = true;
                    }
                });
            }
        }

		public void MoveIn(Vector3 mPosition)
		{
            iTween.MoveTo(mItem, mPosition, 1);
			mTime = 0;
			AddOnUpdate(OnUpdate);
		}

		public void MoveUp(Vector3 mPosition)
		{
            if (mObject != null){
				iTween.MoveTo(mItem, mPosition, 1);
                // Past 2.5 seconds (3.5 minus 1) a push fades the row at once; otherwise the
                // second push fades it unless a fade is already running.
                if(mTime > mFadeOutTime - 1)
                    ForceFadeOut();
                else{
                    mTimeMoveUp++;
                    if(mTimeMoveUp == 2 && !mRun)
                        ForceFadeOut();
                }
			}
		}

        private void ForceFadeOut()
        {
            mRun = true;
            RemoveOnUpdate(OnUpdate);
            FadeOut();
        }

		public void FadeOut()
		{
			if (mObject != null)
			{
                mBG.gameObject.AddComponent<Components.Tween>().FadeOut(mBG.gameObject, 1, 0, onFadeOutComeplete);
                mItemIcon.gameObject.AddComponent<Components.Tween>().FadeOut(mItemIcon.gameObject, 1, 0, onFadeOutComeplete);
                mItemAmount.gameObject.AddComponent<Components.Tween>().FadeOut(mItemAmount.gameObject, 1, 0, onFadeOutComeplete);
                mItemName.gameObject.AddComponent<Components.Tween>().FadeOut(mItemName.gameObject, 1, 0, onFadeOutComeplete);
			}
		}

		#region private function

		private void onFadeInComeplete(Timer timer, params object[] arguments)
		{
			AddOnUpdate(OnUpdate);
		}

		private void onFadeOutComeplete(Timer timer, params object[] arguments)
		{
			Dispatch(EVENT_FADE_OUT_COMPLETE, Index);
		}

		private void OnUpdate()
		{
            if(!mRun) {
                // Time.deltaTime sums frame times, so at 60 frames per second the fade starts
                // after about 210 frames.
                mTime += Time.deltaTime;
                if (mTime > mFadeOutTime)
                {
                    RemoveOnUpdate(OnUpdate);
                    mRun = true;
                    FadeOut();
                }
            }
		}

        #endregion
    }
}
