/*
 * Runs the skill assignment wheel: one preset of eight assigning ShortcutSlots laid out on a ring,
 * beside a scrolling list of active skills taken from the scene's skill manager. Drops and
 * removals on the wheel go through SetShortcut. It rebinds the wheel slot and the HUD slot at the
 * same preset and index from ShortcutPanel, and it writes or removes a per-character config entry.
 * LoadShortcut and LoadJobChange read those entries back through SetShortcutFromLoad. Scene events
 * drive the rest: a config load fills the wheel, a skill tree load or level update rebuilds the
 * list after three seconds, and a map load refreshes icons. Create must run before Init, and
 * Destroy removes every listener Init adds.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

using Game.GameBundle.Scene;
using Game.GameBundle.UI;
using Game.GameBundle.UI.Shortcut;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.DataModel.Skill;

using Service;
using BaseUI;
using Libraries;

namespace Game.GameBundle.UI.Skill
{
    public class AssignSkillPanel : BaseUIPanel
    {
        #region Slot Position Constant

        /// <summary>
        /// Slots per preset and number of presets; the load loops hard-code the same 8 and 1.
        /// </summary>
        private const int SLOT_SIZE = 8;
        private const int PRESET_SIZE = 1;
        /// <summary>
        /// Local positions of the eight wheel slots, going clockwise from the lower left on a ring
        /// of radius about 135, since sqrt(125² + 52²) ≈ 135.4.
        /// </summary>
        private Vector3[] mSlotPosition = new Vector3[]
        {
			new Vector3(-125, -52),
			new Vector3(-125, 52),
			new Vector3(-52, 125),
			new Vector3(52, 125),
			new Vector3(125, 52),
			new Vector3(125, -52),
			new Vector3(52, -125),
			new Vector3(-52, -125)
        };
        #endregion

        private PacketController cPacket;

        /// <summary>
        /// Preset used by every drop, removal and rotation, both as the list index and inside
        /// config keys.
        /// </summary>
        private int mPresetNumber;

        /// <summary>
        /// Target z angle of the preset container, set by OnRotate to the current angle plus 180.
        /// </summary>
        private float mSwapRotate;

        private List<GameObject> mPresetContent;
        /// <summary>
        /// One list of wheel slots per preset; position j holds the slot created with Index j + 1.
        /// </summary>
        private List<ShortcutSlot>[] mShortcutSlot;
        /// <summary>
        /// List entries in creation order; mIndexCount grows and resets together with this list, so
        /// an entry's toggle id equals its position here, which OnSelect relies on.
        /// </summary>
        private List<AssignSkillSlot> mAssignSlot;
        /// <summary>
        /// Last list entry selected; Hide turns its toggle off.
        /// </summary>
        private AssignSkillSlot mCurrentSlot;

        private ToggleManager mSlotManager;

        private int mCurrentDetailId;
        private int mIndexCount;

        [UIPath("SkillList/Container")]
        private Transform mAvailableSkillList;

        [UIPath("SkillList/Scrollbar")]
        private Scrollbar mSkillListScrollbar;

        [UIPath("Loading")]
        private GameObject mLoadingObject;

        private MapScene mapScene;

        public AssignSkillPanel()
        {
        }

        public override void Create()
        {
            // Instanciate shortcut slot

            mPresetContent = new List<GameObject>();
            mShortcutSlot = new List<ShortcutSlot>[PRESET_SIZE];
            mAssignSlot = new List<AssignSkillSlot>();

            for (int i = 0; i < PRESET_SIZE; i++)
            {
                mPresetContent.Add(mObject.transform.Find("SkillWheel/Preset" + (i + 1)).gameObject);

                mShortcutSlot[i] = new List<ShortcutSlot>();
                for (int j = 0; j < SLOT_SIZE; j++)
                {
                    // Wheel slots get 1-based indices and assigning mode, so the drop and remove
                    // handlers subtract 1 to reach mShortcutSlot.
                    ShortcutSlot slot = new ShortcutSlot(j + 1, true);
                    slot.Object.transform.SetParent(mPresetContent[i].transform);
                    slot.Object.transform.localPosition = mSlotPosition[j];

                    slot.SetSlotInAssighSkill();

                    // Only drop and remove are handled; select and up events from these slots are
                    // ignored.
                    slot.AddListener(ShortcutSlot.EVENT_DROP_ITEM, OnDropItem);
                    slot.AddListener(ShortcutSlot.EVENT_REMOVE, OnResetItem);

                    mShortcutSlot[i].Add(slot);
                }
            }

            mSlotManager = new ToggleManager(true);
            mSlotManager.OnSelect += OnSelect;
            mSlotManager.OnDeselect += OnDeselect;
        }

        public override void Init(object[] arguments)
        {
            mSkillListScrollbar.OnInitializePotentialDrag(Settings.EventSetting.Pointer);

            mapScene = GetScene<MapScene>();
            mapScene.AddListener(MapScene.EVENT_LOAD_CONFIG, LoadShortcut);
            mapScene.AddListener(MapScene.EVENT_LOAD_MAP, OnLoadMapEnd);
            mapScene.AddListener(MapScene.EVENT_END_LOAD_SKILL_TREE, OnEndLoadSkillTree);
            // Skill level updates share the skill tree handler, so both rebuild the list.
            mapScene.AddListener(MapScene.EVENT_UPDATE_SKILL_LEVEL, OnEndLoadSkillTree);
            mapScene.AddListener(MapScene.EVENT_PLAYER_UPDATE_VIEW, LoadJobChange);

            GetPanel<ShortcutPanel>().AddListener(ShortcutPanel.EVENT_ROTATE, OnRotate);

            // When SkillPanel hides, this panel saves its config and hides as well.
            GetPanel<SkillPanel>().AddListener(BaseUIPanel.EVENT_HIDE, OnClosePanel);
        }

        public override void Destroy()
        {
            // Removes the same listeners Init added, then destroys the wheel slots and list
            // entries.
            mSlotManager.Clear(false);

            mapScene.RemoveListener(MapScene.EVENT_LOAD_CONFIG, LoadShortcut);
            mapScene.RemoveListener(MapScene.EVENT_LOAD_MAP, OnLoadMapEnd);
            mapScene.RemoveListener(MapScene.EVENT_END_LOAD_SKILL_TREE, OnEndLoadSkillTree);
            mapScene.RemoveListener(MapScene.EVENT_UPDATE_SKILL_LEVEL, OnEndLoadSkillTree);
            mapScene.RemoveListener(MapScene.EVENT_PLAYER_UPDATE_VIEW, LoadJobChange);

            GetPanel<ShortcutPanel>().RemoveListener(ShortcutPanel.EVENT_ROTATE, OnRotate);

            GetPanel<SkillPanel>().RemoveListener(BaseUIPanel.EVENT_HIDE, OnClosePanel);

            for (int i = 0; i < PRESET_SIZE; i++)
            {
                for (int j = 0; j < SLOT_SIZE; j++)
                {
                    mShortcutSlot[i][j].Destroy();
                }
            }

            ClearAllAvailableSkillList();

            base.Destroy();
        }

        private void OnClosePanel(int evt, object[] arguments)
        {
            // Writes out the SetConfig and RemoveConfig changes SetShortcut made while the panel
            // was open.
            SystemResource.Instance.SaveConfig();

            Hide();
        }

        public override void Hide()
        {
            // Leaves no list entry selected once hidden.
            if(mCurrentSlot != null && mCurrentSlot.getToggle){
                mCurrentSlot.SetToggleOff();
            }

            base.Hide();
        }

        private void OnSelect(int id)
        {
            // Toggle ids are positions in mAssignSlot. Entries with Id 0 are ignored; otherwise
            // the entry becomes current and its skill detail is requested by job, stance and slot.
            var index = mAssignSlot[id];

            if (index.Id == 0)
            {
                return;
            }

            mCurrentSlot = index;

            cPacket.SkillDetail(JobType.MAIN,
                index.Job,
                index.Stance,
                index.Slot);
        }

        private void OnDeselect(int id)
        {
        }

        #region Shortcut Slot

        /// <summary>
        /// Ons the drop item.
        /// </summary>
        /// <param name="evt">Evt.</param>
        /// <param name="arguments">Arguments.</param>
        private void OnDropItem(int evt, object[] arguments)
        {
            // arguments hold the 1-based target index and the dragged object. A match in
            // mAssignSlot means the skill came from the list and is simply assigned; otherwise the
            // object is taken as another wheel slot.
            mapScene.OnSoundActive(1002);

            int index = (int)arguments[0];
            GameObject obj = (GameObject)arguments[1];

            AssignSkillSlot am = mAssignSlot.FirstOrDefault(i => i.Object == obj);
            if (am != null)
            {
                SetShortcut(mPresetNumber, index - 1, am.GetSlot());
            }
            else
            {
                ShortcutSlot smove = mShortcutSlot[mPresetNumber].FirstOrDefault(i => i.Object == obj);

                // An occupied target swaps the two slots. For example, dragging slot 2 holding A
                // onto slot 5 holding B stores A at index 4 and B at index 1; B is read before the
                // first SetShortcut overwrites slot 5.
                if (mShortcutSlot[mPresetNumber][index - 1].Id != 0)
                {
                    int tempIndex = smove.Index;
                    IShortcutSlot tempSlot = mShortcutSlot[mPresetNumber][index - 1].GetSlot();

                    SetShortcut(mPresetNumber, index - 1, smove.GetSlot());
                    SetShortcut(mPresetNumber, tempIndex - 1, tempSlot);
                }
                else
                {
                    SetShortcut(mPresetNumber, index - 1, smove.GetSlot());
                    // A move into an empty slot clears the source: its view, its HUD slot and its
                    // saved config entry.
                    SetShortcut(mPresetNumber, smove.Index - 1, null);
                }
            }
        }

        /// <summary>
        /// Ons the reset item.
        /// </summary>
        /// <param name="evt">Evt.</param>
        /// <param name="arguments">Arguments.</param>
        private void OnResetItem(int evt, object[] arguments)
        {
            // EVENT_REMOVE carries the slot and then the index, so the index is the second
            // argument; clearing also removes the config entry.
            int index = (int)arguments[1];

            SetShortcut(mPresetNumber, index - 1, null);
        }

        private void LoadShortcut(int evt, params object[] obj)
        {

            // Fills the wheel and HUD from config. Keys have the form
            // CharId_shortcut_2_job_preset-index, so char id 7, job 3, preset 0 and index 4 give
            // "7_shortcut_2_3_0-4". Slots without an entry are left as they are.
            InventoryManager inventory = GetScene<MapScene>().GetInventoryManager();
  
            Status mStatus = GetScene<MapScene>().GetPlayerStatus();

            // Checking for first login,
            // adding default skill.
            if(mStatus.Level == 1)
            {
                // At level 1, two entries for job 0 and preset 0 are written and saved at indexes
                // 1 and 2, holding stance 1 and 2. int.Parse accepts the spaces after the commas,
                // and these keys are read only when the player's job is 0.
                SystemResource.Instance.SetConfig(mStatus.CharId + "_shortcut_2_0_0-1", "0, 0, 1, 0");
                SystemResource.Instance.SetConfig(mStatus.CharId + "_shortcut_2_0_0-2", "0, 0, 2, 0");
                SystemResource.Instance.SaveConfig();
            }

            for (int s = 0; s < 1; s++)
            {
                for (int i = 0; i < 8; i++)
                {
                    string key = mStatus.CharId + "_shortcut_" + 2 + "_" + (int)mStatus.Job + "_" + s + "-" + i;

                    if (SystemResource.Instance.HasConfig(key))
                    {
                        // Values are ordered type, job, stance, slot, matching what SetShortcut
                        // writes; an entry is used only if its stored job equals the current job.
                        string[] split = SystemResource.Instance.GetConfigString(key).Split(',');
                        JobID p = (JobID)int.Parse(split[1]);

                        if (p == mStatus.Job)
                        {
                            int a = int.Parse(split[0]);
                            int b = int.Parse(split[2]);
                            int c = int.Parse(split[3]);

                            SetShortcutFromLoad(s, i, new int[] { a, (int)p, b, c });
                        }
                    }
                }
            }
        }

        private void OnRotate(int evt, object[] arguments)
        {
            // Adds 180 to the container's current angle; each slot then calls RotateLeftNow before
            // the container's angle is set.
            mSwapRotate = mPresetContent[mPresetNumber].transform.eulerAngles.z + 180;
            SetAnimationShortcutSlot(mPresetNumber);

            OnRotate();
        }

        private void OnRotate()
        {
            Vector3 rotation = mPresetContent[mPresetNumber].transform.eulerAngles;
            if (rotation.z < 180)
            {
                rotation.z = 0;
            }
            else
            {
                rotation.z = 360;
            }

            // 360 maps to 0, so the container alternates: from 0 the target is 180, and from 180
            // it is 360, stored as 0.
            rotation.z = (mSwapRotate == 360f) ? 0 : mSwapRotate;

            mPresetContent[mPresetNumber].transform.eulerAngles = rotation;
        }

        private void SetAnimationShortcutSlot(int presetNumber)
        {
            int k = 0, count = mShortcutSlot[presetNumber].Count;
            while (k < count)
            {
                mShortcutSlot[presetNumber][k].RotateLeftNow();
                k++;
            }
        }

        private void LoadJobChange(int evt, params object[] obj)
        {
            // Unlike LoadShortcut, every wheel and HUD slot is reset first, so after a job change
            // the slots with no entry for the new job end up empty.
            InventoryManager inventory = GetScene<MapScene>().GetInventoryManager();

            Status mStatus = GetScene<MapScene>().GetPlayerStatus();

            for (int s = 0; s < 1; s++)
            {
                for (int i = 0; i < 8; i++)
                { 
                    string key = mStatus.CharId + "_shortcut_" + 2 + "_" + (int)mStatus.Job + "_" + s + "-" + i;

                    ShortcutSlot currentSlot = mShortcutSlot[s][i];
                    ShortcutSlot shortcutSlot = GetPanel<ShortcutPanel>().GetSlot(s,i);
                    currentSlot.ResetSlot();
                    shortcutSlot.ResetSlot();

                    if (SystemResource.Instance.HasConfig(key))
                    {
                        string[] split = SystemResource.Instance.GetConfigString(key).Split(',');
                        JobID p = (JobID)int.Parse(split[1]);

                        if (p == mStatus.Job)
                        {
                            int a = int.Parse(split[0]);
                            int b = int.Parse(split[2]);
                            int c = int.Parse(split[3]);

                            SetShortcutFromLoad(s, i, new int[] { a, (int)p, b, c });
                        }
                    }
                }
            }
        }

        private void OnLoadMapEnd(int evt, object[] arguments)
        {
            // Each wheel slot and list entry re-fetches its sprite after a map load.
            foreach (var slot in mShortcutSlot)
            {
                foreach(var skill in slot)
                {
                    skill.Reload();
                }
            }

            foreach (var slot in mAssignSlot)
            {
                slot.Reload();
            }
        }

        /// <summary>
        /// Sets the shortcut from load.
        /// </summary>
        /// <param name="preset">Preset.</param>
        /// <param name="index">Index.</param>
        /// <param name="args">Arguments.</param>
        private void SetShortcutFromLoad(int preset, int index, params int[] args)
        {
            // args are type, job, stance and slot; with none, both slots are only reset. Otherwise
            // both are reset to drop old bindings and then bound to the same SkillSlot from the
            // skill manager. Nothing is written to config here.
            ShortcutSlot currentSlot = mShortcutSlot[preset][index];
            ShortcutSlot shortcutSlot = GetPanel<ShortcutPanel>().GetSlot(preset, index);
            Status mStatus = GetScene<MapScene>().GetPlayerStatus();

            if (args.Length == 0)
            {
                currentSlot.ResetSlot();
                shortcutSlot.ResetSlot();
            }
            else
            {
                currentSlot.ResetSlot();
                shortcutSlot.ResetSlot();

                JobType type = (JobType)args[0];
                JobID job = (JobID)args[1];
                int stance = args[2];
                int slot = args[3];

                SkillSlot skill = GetScene<MapScene>().GetSkillManager().GetSkillSlot(type, job, stance, slot);

                currentSlot.SetSlot(skill);
                shortcutSlot.SetSlot(skill);
            }
        }

        /// <summary>
        /// Sets the shortcut.
        /// </summary>
        /// <param name="preset">Preset.</param>
        /// <param name="index">Index.</param>
        /// <param name="currentSlot">Current slot.</param>
        private void SetShortcut(int preset, int index, IShortcutSlot currentSlot)
        {
            // null clears both slots and removes the config key. Otherwise currentSlot must be a
            // SkillSlot, since the cast throws for other types; both slots are bound to it and the
            // key is set to "type,job,stance,slot". The change is persisted only when SaveConfig
            // later runs.
            ShortcutSlot slot = mShortcutSlot[preset][index];
            ShortcutSlot shortcutSlot = GetPanel<ShortcutPanel>().GetSlot(preset, index);
            Status mStatus = GetScene<MapScene>().GetPlayerStatus();

            if (currentSlot == null)
            {
                slot.ResetSlot();
                shortcutSlot.ResetSlot();

                SystemResource.Instance.RemoveConfig(mStatus.CharId + "_shortcut_" + 2 + "_" + (int)mStatus.Job + "_" + preset + "-" + index);
            }
            else
            {
                slot.ResetSlot();
                shortcutSlot.ResetSlot();

                SkillSlot s = (SkillSlot)currentSlot;
                slot.SetSlot(s);
                shortcutSlot.SetSlot(s);

                SystemResource.Instance.SetConfig(mStatus.CharId + "_shortcut_" + 2 + "_" + (int)mStatus.Job + "_" + preset + "-" + index,
                    s.Type + "," + s.Job + "," + s.Stance + "," + s.Slot);
            }
        }
        #endregion
        private void OnEndLoadSkillTree(int evt, object[] arguments){
            // Shows the loading overlay; DelaySkillLoad rebuilds the list three seconds later and
            // hides it.
            mLoadingObject.SetActive (true);
            AddTimer (3f, DelaySkillLoad);
        }

        private void DelaySkillLoad (BaseGame.Timer timer, params object[] arguments){
            RefreshAvailableSkill ();
            mLoadingObject.SetActive (false);
        }

        private void SetAssignSlot(SkillSlot slot)
        {
            // Only skills with Value above 0 whose info is SkillType.ACTIVE get a list entry.
            if (slot.Value > 0 && MMOResource.Instance.GetSkillInfo(slot.Id).SkillType == SkillType.ACTIVE)
            {
                // The entry index comes from mIndexCount, and the entry stores job, stance and
                // slot for OnSelect's detail request.
                AssignSkillSlot skillSlot = new AssignSkillSlot(mIndexCount);
                skillSlot.Object.transform.SetParent(mAvailableSkillList);
                skillSlot.SetSlot(slot);
                skillSlot.SaveValue((JobID)slot.Job, slot.Stance, slot.Slot);
                mAssignSlot.Add(skillSlot);

                mSlotManager.Add(skillSlot.getIndex, skillSlot.getToggle);

                mIndexCount++;
            }
        }

        private void ClearAllAvailableSkillList()
        {
            foreach (AssignSkillSlot slot in mAssignSlot)
            {
                slot.Destroy();
            }
            mAssignSlot.Clear();
            mSlotManager.Clear(false);

            // Resetting the counter restarts indices at 0, matching the emptied list.
            mIndexCount = 0;
        }

        private void RefreshAvailableSkill()
        {
            // Rebuilds from scratch: walks the skill manager's Skill map four levels down and
            // offers every SkillSlot to SetAssignSlot.
            ClearAllAvailableSkillList();

            var skill = mapScene.GetSkillManager().Skill;

            foreach (var job in skill.Values)
            {
                foreach (var list in job.Values)
                {
                    foreach (var slot in list)
                    {
                        foreach(var s in slot)
                        {
                            SetAssignSlot(s);
                        }
                    }
                }
            }
        }
    }
}
