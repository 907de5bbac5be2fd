/*
 * Keeps the player's buff icons under the List object, at most one per buff id. Add refreshes the
 * countdown of an existing icon with the same id or creates a new one. Every new icon is
 * subscribed so that its expiry event removes it here by id. Init creates the list, so it must run
 * before Add.
 */
using System.Collections.Generic;
using BaseUI;
using Game.GameBundle.DataModel.MMO;
using UnityEngine;

namespace Game.GameBundle.UI.Statusbar.Buff
{
    public class BuffInfo : BaseUIPanel
    {
        [UIPath("List")] private Transform mBuffList;

        private List<BuffIcon> mBuffIconList;

        public BuffInfo() { }

        public override void Init(object[] arguments)
        {
            mBuffIconList = new List<BuffIcon>();
        }

        public void Add(BuffID id, int tick)
        {
            if (mBuffIconList.Count > 0)
            {
                for (int b = 0; b < mBuffIconList.Count; b++)
                {
                    if (mBuffIconList[b].BuffId == id)
                    {
                        mBuffIconList[b].UpdateTick(tick);
                        return;
                    }
                }
            }

            AddBuff(new BuffIcon(id, tick));
        }

        /// <summary>
        /// The index must be within the list; the id is read before RemoveBuff destroys the icon.
        /// </summary>
        public BuffID Remove(int index)
        {
            BuffID id = mBuffIconList[index].BuffId;
            RemoveBuff(index);

            return id;
        }

        public void AddBuff(BuffIcon slot)
        {
            slot.Object.transform.SetParent(mBuffList);
            mBuffIconList.Add(slot);
            slot.AddListener(BuffIcon.EVENT_BUFF_REMOVE, OnRemoveBuff);
        }

        public void OnRemoveBuff(int evt, object[] arguments)
        {
            BuffID id = (BuffID)arguments[0];
            // -1 marks an id no longer in the list, for example one already taken out through
            // Remove, so nothing is removed.
            int removeindex = -1;
            for (int b = 0; b < mBuffIconList.Count; b++)
            {
                if (mBuffIconList[b].BuffId == id)
                {
                    removeindex = b;
                    break;
                }
            }

            if (removeindex != -1)
            {
                RemoveBuff(removeindex);
            }
        }

        public void Reload()
        {
            for (int b = 0; b < mBuffIconList.Count; b++)
            {
                mBuffIconList[b].Reload();
            }
        }

        /// <summary>
        /// Destroy stops the icon's per-frame countdown; RemoveAt then drops it, shifting later
        /// indices down by one.
        /// </summary>
        public void RemoveBuff(int index)
        {
            mBuffIconList[index].Destroy();
            mBuffIconList.RemoveAt(index);
        }

        public override void Destroy()
        {
            for (int b = 0; b < mBuffIconList.Count; b++)
            {
                mBuffIconList[b].Destroy();
            }

            base.Destroy();
        }
    }
}
