/*
 * Shows a combo skill icon with a whole-second countdown, hidden until SetSkillCombo starts it.
 * The duration arrives in milliseconds, so 3000 shows as 3. The mRun flag guards the per-frame
 * Update registration so that it is added once and removed once. The combo ends either when the
 * time runs out in Update or through StopSkillCombo. Both paths reset the id, hide the icon and
 * text, and unregister Update.
 */
using BaseUI;
using UnityEngine;
using UnityEngine.UI;

namespace Game.GameBundle.UI.Statusbar
{
    internal class ComboInfo : BaseUI.BaseUI
    {
        [UIPath("")]     private Image mIcon;
        [UIPath("Tick")] private Text mTickText;

        private bool mRun;
        private int mId;
        private float mTick;

        public ComboInfo()
        {
            mRun = false;
            mTick = 0.0f;

            mIcon.enabled = false;
            mTickText.enabled = false;
        }

        public override void Destroy()
        {
            // Removes the update only while it is registered, since StopSkillCombo and expiry
            // already remove it.
            if (mRun == true)
            {
                RemoveOnUpdate(Update);
            }

            base.Destroy();
        }

        public void Reload()
        {
            // Only refreshes while running, since a stopped combo has id 0.
            if (mRun == true)
            {
                mIcon.sprite = Service.MMOResource.Instance.GetSkill(mId).Icon;
            }
        }

        public void SetSkillCombo(int id, int tick)
        {
            mId = id;
            mTick = tick / 1000.0f;
            mIcon.sprite = Service.MMOResource.Instance.GetSkill(mId).Icon;
            mTickText.text = ((int)mTick).ToString();

            if (mRun == false)
            {
                mRun = true;
                mIcon.enabled = true;
                mTickText.enabled = true;
                AddOnUpdate(Update);
            }
        }

        public void StopSkillCombo()
        {
            if (mRun == true)
            {
                mId = 0;
                mTick = 0.0f;
                mRun = false;
                mIcon.enabled = false;
                mTickText.enabled = false;
                RemoveOnUpdate(Update);
            }
        }

        public void Update()
        {
            if (mRun == true)
            {
                if (mTick > 0.0)
                {
                    mTick -= Time.deltaTime;
                    mTickText.text = ((int)mTick).ToString();
                }
                else
                {
                    // mTick is left at zero or below; the next SetSkillCombo overwrites it.
                    mId = 0;
                    mRun = false;
                    mIcon.enabled = false;
                    mTickText.enabled = false;
                    RemoveOnUpdate(Update);
                }
            }
        }
    }
}
