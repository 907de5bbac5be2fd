/*
 * Shows one checkpoint as a toggle entry with a map number, a name and an optional gold cost, and
 * reports selection through EVENT_SELECT. The constructor wires the toggle so that turning it on
 * dispatches the stored file name. SetButton lets the owner switch the toggle from code through
 * the same listener. Name, file name and cost are filled after construction through the properties
 * and SetCost.
 */
using UnityEngine;
using UnityEngine.UI;
using Service;
using BaseUI;

using Game.GameBundle.Network;

namespace Game.GameBundle.UI.Map
{
    public class CheckPointInfo : BaseUI.BaseUI
	{
        public const int EVENT_SELECT = 10;

        [UIPath("")]
        private Toggle mButton;
        [UIPath("MapNumber")]
        private Text mMapNumber;
        [UIPath("MapName")]
        private Text mMapName;
        [UIPath("Gold")]
        GameObject mGold;
        [UIPath("Gold/Cost")]
        Text mCostText;

        int mId;
        int mCost;
        int mNumberMap;
        string mMapNameFile;

        /// <summary>
        /// Writes id into the number text but leaves mNumberMap at 0, so MapNumber reads 0 until
        /// its setter runs. Only a change to on dispatches; switching off sends nothing.
        /// </summary>
        public CheckPointInfo(int id, string mFileName)
		{
            mId = id;
            mMapNumber.text = id.ToString();
            mMapNameFile = mFileName;

            mButton.onValueChanged.AddListener((bool value) =>
            {
                if (value)
                {
                    Dispatch(EVENT_SELECT, mMapNameFile);
                }
            });

		}

        public override void Destroy()
        {
            base.Destroy();
        }

        void OnClickReady()
		{
            // Sends id and cost as two arguments, while the toggle listener sends only the file
            // name, so EVENT_SELECT arrives with two different argument shapes.
            Dispatch(EVENT_SELECT, mId, mCost);
        }

        public int ID
        {
            get
            {
                return mId;
            }
        }

        public int MapNumber
        {
            get
            {
                return mNumberMap;
            }
            set
            {
                mMapNumber.text = value.ToString();
                mNumberMap = value;
            }
        }

        public int Cost
        {
            get
            {
                return mCost;
            }
        }

        public string MapName
        {
            get
            {
                return mMapName.text;
            }
            set
            {
                mMapName.text = value;
            }
        }

        public string FileName
        {
            get
            {
                return mMapNameFile;
            }
            set
            {
                mMapNameFile = value;
            }
        }

        public string CostText
        {
            get
            {
                return mCostText.text;
            }
            set
            {
                mCostText.text = value;
            }
        }

        public Toggle GetButton
        {
            get
            { 
                return mButton; 
            }
        }

        /// <summary>
        /// Setting isOn fires onValueChanged when the value changes, so passing true here
        /// dispatches EVENT_SELECT.
        /// </summary>
        public bool SetButton
        {
            set
            {
                Debug.Log("SetButton value : " + value);
                mButton.isOn = value;
            }
        }

        /// <summary>
        /// Shows the gold group and formats the cost; for example, 150 becomes "150 G.". Cost reads
        /// 0 until this runs.
        /// </summary>
        public void SetCost(int cost)
        {
            mGold.SetActive(true);
            mCost = cost;
            CostText = cost.ToString() + " G.";
        }
    }

}
