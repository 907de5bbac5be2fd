/*
 * Keeps the buff icons of the focused target under the List object, one per buff id, and refreshes
 * the countdown when an id repeats. Unlike BuffInfo, it does not subscribe to the icons' expiry
 * event, so icons leave only through Remove, RemoveBuff or Clear. Init creates the list, so it
 * must run before Add.
 */
using System.Collections.Generic;
using BaseUI;
using Game.GameBundle.DataModel.MMO;
using UnityEngine;

namespace Game.GameBundle.UI.Statusbar.Buff
{
    public class FocusTargetBuffInfo : BaseUIPanel
    {
        [UIPath("List")] private Transform mBuffList;

        private List<BuffIcon> mBuffIconList;

        public FocusTargetBuffInfo() { }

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
        /// The index must be within the list; the id is read before the icon is destroyed.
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
        }

        public void RemoveBuff(int index)
        {
            mBuffIconList[index].Destroy();
            mBuffIconList.RemoveAt(index);
        }

        public void Clear()
        {
            if (mBuffIconList.Count > 0)
            {
                // Walking from the end keeps RemoveAt from shifting entries not yet visited; with
                // three icons it removes indices 2, 1 and 0.
                for (int b = mBuffIconList.Count - 1; b >= 0; b--)
                {
                    RemoveBuff(b);
                }
            }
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
