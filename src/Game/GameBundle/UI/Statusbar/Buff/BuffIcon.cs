/*
 * Shows one buff's icon and a whole-second countdown. Add takes the duration in milliseconds, so
 * 5500 becomes 5.5 seconds and shows as 5. The mRun flag ensures Update is registered for
 * per-frame calls at most once. Update subtracts the frame time. Once the time is at or below
 * zero, it dispatches EVENT_BUFF_REMOVE with the buff id on every call until the owner destroys
 * the icon, which unregisters Update.
 */
using BaseUI;
using Game.GameBundle.DataModel.MMO;
using UnityEngine;
using UnityEngine.UI;

namespace Game.GameBundle.UI.Statusbar.Buff
{
    public class BuffIcon : BaseUI.BaseUI
    {
        [UIPath("")] private Image mIcon;
        [UIPath("Tick")] private Text mTickText;

        public const int EVENT_BUFF_REMOVE = 10;

        private BuffID mBuffId;
        private bool mRun;
        private float mTick;

        public BuffIcon(BuffID id, int tick)
        {
            mRun = false;
            mTick = 0.0f;
            Add(id, tick);
        }

        public BuffID BuffId
        {
            get { return mBuffId; }
        }

        public override void Destroy()
        {
            if (mRun == true)
            {
                RemoveOnUpdate(Update);
            }

            base.Destroy();
        }

        public void Add(BuffID id, int tick)
        {
            mBuffId = id;
            mTick = tick / 1000.0f;
            mIcon.sprite = Service.MMOResource.Instance.GetBuff((int)id).Icon;
            mTickText.text = ((int)mTick).ToString();

            if (mRun == false)
            {
                mRun = true;
                AddOnUpdate(Update);
            }
        }

        public void Reload()
        {
            mIcon.sprite = Service.MMOResource.Instance.GetBuff((int)BuffId).Icon;
        }

        /// <summary>
        /// Only resets the remaining time; the text catches up on the next Update.
        /// </summary>
        public void UpdateTick(int tick)
        {
            mTick = tick / 1000.0f;
        }

        public void Update()
        {
            if (mRun == true)
            {
                if (mTick > 0.0)
                {
                    mTick -= Time.deltaTime;

                    if (mTickText != null)
                    {
                        // The cast truncates toward zero, so 0.4 seconds left shows 0.
                        mTickText.text = ((int)mTick).ToString();
                    }
                }
                else
                {
                    Dispatch(EVENT_BUFF_REMOVE, new object[] { mBuffId });
                }
            }
        }
    }
}
