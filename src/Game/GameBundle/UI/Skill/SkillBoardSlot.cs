/*
 * Displays one skill entry of a skill board: icon, name, level text, three level markers, a
 * selection toggle, and alert and lock icons. Callers must assign a SkillSlot through Skill first,
 * because SkillID, Level, Maximum and Reload all dereference it and the constructor leaves it
 * null. The SkillID setter fills the icon and name from the resource service. The Level and
 * Maximum setters redraw the level display and dispatch EVENT_SKILL_LEVEL with this slot. Toggle
 * changes, including those made through IsSelectSkill and SetToggleOff, reach listeners as select
 * or unselect events.
 */
using BaseGame;
using BaseUI;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.DataModel.Skill;
using Settings;
using UnityEngine;
using UnityEngine.UI;

namespace Game.GameBundle.UI.Skill
{
    internal class SkillBoardSlot : BaseUI.BaseUI
    {
        [UIPath("BG")]               private Image mBG;
        [UIPath("Icon")]             private Image mSkillIcon;
        [UIPath("NameText")]         private Text mSkillNameText;
        [UIPath("LevelText")]        private Text mSkillLevelText;
        [UIPath("Toggle")]           private Toggle mToggle;
        [UIPath("PlusButton")]       private Button mPlusButton;
        [UIPath("AlertIcon")]        private GameObject mAlertIcon;
        [UIPath("LockIcon")]         private GameObject mLockIcon;
        [UIPath("LevelList/Level1")] private Button mLevel1;
        [UIPath("LevelList/Level2")] private Button mLevel2;
        [UIPath("LevelList/Level3")] private Button mLevel3;

        /// <summary>
        /// Event ids passed to Dispatch. For plus, select and level, listeners receive this slot as
        /// the only argument; for new and unselect they receive an empty array.
        /// </summary>
        public const int EVENT_SKILL_PLUS = 10;
        public const int EVENT_SKILL_SELECT = 11;
        public const int EVENT_SKILL_LEVEL = 12;
        public const int EVENT_SKILL_NEW = 13;
        public const int EVENT_SKILL_UNSELECT = 14;

        private SkillSlot mSkill;

        public SkillBoardSlot()
        {
            Skill = null;
            // The toggle listener is the only path to the select and unselect events, so Destroy
            // removes it before the base teardown.
            mToggle.onValueChanged.AddListener(OnSkillSelect);
        }

        public override void Hide()
        {
            base.Hide();
        }

        public override void Destroy()
        {
            mToggle.onValueChanged.RemoveAllListeners();
            mSkill = null;
            base.Destroy();
        }

        public void SetToggleOff()
        {
            mToggle.isOn = false;
        }

        public Toggle getToggle
        {
            get { return mToggle; }
        }

        public SkillSlot Skill
        {
            get { return mSkill; }
            set { mSkill = value; }
        }

        /// <summary>
        /// The getter reads the id from Skill, but the setter only draws: it looks up the icon and
        /// name for the given id and leaves Skill unchanged.
        /// </summary>
        public SkillID SkillID
        {
            get { return (SkillID)Skill.Id; }
            set
            {
                mSkillIcon.sprite = Service.MMOResource.Instance.GetSkill(value).Icon;
                mSkillNameText.text = Service.MMOResource.Instance.GetSkillInfo(value).SkillName;
            }
        }

        public int Maximum
        {
            get { return Skill.Maximum; }
            set { SkillLevel(Skill.Value, value); }
        }

        /// <summary>
        /// Both setters leave Skill untouched and only redraw, pairing the new value with the other
        /// value read from Skill, so the getter still returns Skill.Value afterwards.
        /// </summary>
        public int Level
        {
            get { return Skill.Value; }
            set { SkillLevel(value, Skill.Maximum); }
        }

        private void SkillLevel(int level, int maximum)
        {
            TextLevel(level, maximum);
            Dispatch(EVENT_SKILL_LEVEL, new object[] { this });
        }

        /// <summary>
        /// Level 0 shows NEW! in the inactive colour. The alert and EVENT_SKILL_NEW fire only when
        /// the text was empty, so the first call fires and a repeat call, which sees NEW!, stays
        /// quiet. Locking clears the text, so unlocking at level 0 fires again.
        /// </summary>
        private void TextLevel(int level, int maximum)
        {
            if (level == 0)
            {
                if (mSkillLevelText.text == string.Empty)
                {
                    mAlertIcon.SetActive(true);
                    Dispatch(EVENT_SKILL_NEW, new object[0]);
                }
                mSkillLevelText.text = "NEW!";
                mSkillIcon.color = ColorSettings.MENU_INACTIVE_COLOR;
            }
            else
            {
                mSkillLevelText.text = "LV." + level;
                mSkillIcon.color = ColorSettings.MENU_ACTIVE_COLOR;
                mBG.enabled = true;
                mLevel1.gameObject.SetActive(true);
                mLevel2.gameObject.SetActive(true);
                mLevel3.gameObject.SetActive(true);

                // Markers are only switched on here, never off: for level 2, Level1 and Level2
                // become interactable and Level3 keeps whatever state it had.
                if (level >= 1) mLevel1.interactable = true;
                if (level >= 2) mLevel2.interactable = true;
                if (level >= 3) mLevel3.interactable = true;
            }
        }

        public bool IsSelectSkill
        {
            get { return mToggle.isOn; }
            // Assigning isOn raises onValueChanged when the value changes, so this setter also
            // dispatches the select or unselect event.
            set
            {
                SetOnOffPlusButton(value);
                mToggle.isOn = value;
            }
        }

        public bool IsLockSkill
        {
            // The lock icon holds the state: the setter shows or hides it and the getter reads it.
            get { return mLockIcon.activeSelf; }
            set
            {
                mLockIcon.SetActive(value);
                if (value == true)
                {
                    mSkillLevelText.text = string.Empty;
                    mSkillIcon.color = ColorSettings.MENU_INACTIVE_COLOR;
                    mAlertIcon.SetActive(false);
                }
                else
                {
                    TextLevel(Level, Maximum);
                }
            }
        }

        public void SetOnoffAlertButton(bool value)
        {
            mAlertIcon.gameObject.SetActive(value);
        }

        public void SetOnOffPlusButton(bool value) { }

        public void Reload()
        {
            SkillData skill = Service.MMOResource.Instance.GetSkill(mSkill.Id);
            mSkillIcon.sprite = skill.Icon;
        }

        private void OnSkillUpgrade()
        {
            Dispatch(EVENT_SKILL_PLUS, new object[] { this });
        }

        private void OnSkillSelect(bool select)
        {
            if (select)
            {
                Dispatch(EVENT_SKILL_SELECT, new object[] { this });
            }
            else
            {
                SetOnOffPlusButton(false);
                Dispatch(EVENT_SKILL_UNSELECT, new object[0]);
            }
        }
    }
}
