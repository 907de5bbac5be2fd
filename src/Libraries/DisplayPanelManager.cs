/*
 * Keeps a set of panels under integer ids and shows one at a time, hiding all the others.
 */
using BaseUI;
using System.Collections.Generic;

namespace Libraries
{
    public class DisplayPanelManager
    {

        Dictionary<int, BaseUIPanel> mPanelGroup = new Dictionary<int, BaseUIPanel>();
        List<BaseUIPanel> mPanelList = new List<BaseUIPanel>();

        public DisplayPanelManager()
        {

        }

        public void Add(int id, BaseUIPanel panel)
        {
            // A repeated id throws from Dictionary.Add; a panel stored under several ids is listed
            // only once.
            mPanelGroup.Add(id, panel);
            if (!mPanelList.Contains(panel))
                mPanelList.Add(panel);
        }
        public void Show(int id)
        {
            // An unknown id throws KeyNotFoundException; every other panel is hidden before the
            // chosen one is shown.
            var currentPanel = mPanelGroup[id];
            foreach (var panel in mPanelList)
            {
                if (panel == currentPanel)
                    continue;

                if (panel.IsShow())
                    panel.Hide();
            }
            if (!currentPanel.IsShow())
                currentPanel.Show();
        }

        public void Hide()
        {
            foreach (var panel in mPanelList)
            {
                if (panel.IsShow())
                    panel.Hide();
            }
        }
    }

}
