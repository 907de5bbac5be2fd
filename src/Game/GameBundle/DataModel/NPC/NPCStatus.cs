/*
 * Supplies minimap icon names for NPC kinds and shows a Spine-animated quest marker above an NPC.
 * NPCStatus builds a child object with a SkeletonAnimation. The State setter picks the marker's
 * skin from the quest state. SetTalk switches to a talking skin and, when talk ends, reapplies the
 * remembered state, so the marker always reflects the latest state once talk is over.
 */
using Game.GameBundle.DataModel.Quest;
using Spine.Unity;
using UnityEngine;

namespace Game.GameBundle.DataModel.NPC
{

    public class NPCType
    {
        /// <summary>
        /// Looking up an icon that has no entry here with the indexer throws KeyNotFoundException.
        /// </summary>
        public static System.Collections.Generic.Dictionary<NPCIcon, string> File = new System.Collections.Generic.Dictionary<NPCIcon, string>()
        {
            {NPCIcon.DUNGEON, "minimap_dungeon"},
            {NPCIcon.HOUSE, "minimap_house"},
            {NPCIcon.QUEST, "minimap_quest_bar"},
            {NPCIcon.ACCESSORIES, "minimap_shop_acc"},
            {NPCIcon.ANIMAL, "minimap_shop_animal"},
            {NPCIcon.ARMOR, "minimap_shop_armor"},
            {NPCIcon.CLOTH, "minimap_shop_clothes"},
            {NPCIcon.ETC, "minimap_shop_etc"},
            {NPCIcon.FOOD, "minimap_shop_food"},
            {NPCIcon.FURNITURE, "minimap_shop_furniture"},
            {NPCIcon.HAIR, "minimap_shop_hair"},
            {NPCIcon.PLANT, "minimap_shop_plant"},
            {NPCIcon.UPGRADE, "minimap_shop_upgade"},
            {NPCIcon.ITEM, "minimap_shop_useitem"},
            {NPCIcon.WEAPON, "minimap_shop_weapon"},
        };
    }

    public class NPCImage
    {
        public Sprite[] Action;
        public Sprite[] Eye;
    }

    public class NPCStatus
    {
        private GameObject mObject;

        /// <summary>
        /// Visibility of the marker is the GameObject's active flag.
        /// </summary>
        public bool isOn
        {
            get { return mObject.activeSelf; }
            set { mObject.SetActive(value); }
        }

        SkeletonAnimation mAnimation;
        QuestState mState;
        /// <summary>
        /// While true, State changes are recorded but not displayed.
        /// </summary>
        bool isTalk;

        public NPCStatus(NPC npc)
        {
            mObject = new GameObject("NPCStatus");
            mObject.transform.SetParent(npc.Info.Object.transform);
            // The marker sits 30 units above the NPC's origin in the parent's local space.
            mObject.transform.localPosition = Vector2.up * 30;
            mAnimation = mObject.AddComponent<SkeletonAnimation>();
            mAnimation.skeletonDataAsset = Service.SpineResource.Instance.GetNPCStatusAsset();
            var renderer = mObject.GetComponent<Renderer>();
            // Moves the renderer that comes with the SkeletonAnimation onto this sorting layer so
            // the marker draws in that layer's order.
            renderer.sortingLayerName = "frontEffect";
        }

        public void SetSkin(string skin)
        {
            isOn = true;
            mAnimation.initialSkinName = skin;
            // Reinitialising rebuilds the skeleton so the new initial skin takes effect; the loop
            // on track 0 then restarts.
            mAnimation.Initialize(true);
            mAnimation.state.SetAnimation(0, "animation", true);
        }

        public void SetTalk(bool value)
        {
            // Skips repeated calls with the same value, so the skin is not reset needlessly.
            if (isTalk == value)
                return;

            isTalk = value;
            if (value)
                SetSkin("Silent");
            else
                State = mState;
        }

        public QuestState State
        {
            get { return mState; }
            set
            {
                // Stored before the talk check so SetTalk(false) restores the latest state.
                mState = value;
                if (isTalk)
                    return;
                // Any value not listed leaves the marker as it is.
                switch (value)
                {
                    case QuestState.NONE:
                        isOn = false;
                        break;
                    case QuestState.UNFINISHED:
                        SetSkin("I_Blue");
                        break;
                    case QuestState.AVAILABLE:
                        SetSkin("What");
                        break;
                    case QuestState.SUCCEED:
                        SetSkin("I_Yellow");
                        break;
                }
            }
        }

        public GameObject Object
        {
            get { return mObject; }
        }

        public void Destroy()
        {
            UnityEngine.Object.Destroy(mObject);
        }
    }
}
