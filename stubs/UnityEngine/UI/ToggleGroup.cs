// Engine stand-in (UI part): a group of toggles of which at most one is on.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;

        readonly List<Toggle> mToggles = new List<Toggle>();

        public ToggleGroup() { }

        /// <summary>The registered toggles that still belong to this group (a copied group may hold the original's list).</summary>
        List<Toggle> Members()
        {
            mToggles.RemoveAll(t => t == null || t.group != this);
            return new List<Toggle>(mToggles);
        }

        public void RegisterToggle(Toggle toggle)
        {
            if (toggle != null && !mToggles.Contains(toggle)) mToggles.Add(toggle);
        }

        public void UnregisterToggle(Toggle toggle)
        {
            mToggles.Remove(toggle);
        }

        /// <summary>Turns every other toggle of the group off.</summary>
        public void NotifyToggleOn(Toggle toggle) { NotifyToggleOn(toggle, true); }

        public void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            if (toggle == null || !mToggles.Contains(toggle)) return;
            foreach (Toggle other in Members())
            {
                if (other == toggle || !other.isOn) continue;
                if (sendCallback) other.isOn = false;
                else other.SetIsOnWithoutNotify(false);
            }
        }

        internal bool AnyOtherOn(Toggle toggle)
        {
            foreach (Toggle t in Members())
                if (t != toggle && t.isOn) return true;
            return false;
        }

        public bool AnyTogglesOn()
        {
            foreach (Toggle t in Members())
                if (t.isOn) return true;
            return false;
        }

        public IEnumerable<Toggle> ActiveToggles()
        {
            List<Toggle> on = new List<Toggle>();
            foreach (Toggle t in Members())
                if (t.isOn) on.Add(t);
            return on;
        }

        public Toggle GetFirstActiveToggle()
        {
            foreach (Toggle t in Members())
                if (t.isOn) return t;
            return null;
        }

        /// <summary>Turns every toggle of the group off, even when the group does not allow switching off.</summary>
        public void SetAllTogglesOff() { SetAllTogglesOff(true); }

        public void SetAllTogglesOff(bool sendCallback)
        {
            bool old = allowSwitchOff;
            allowSwitchOff = true;
            try
            {
                foreach (Toggle t in Members())
                {
                    if (sendCallback) t.isOn = false;
                    else t.SetIsOnWithoutNotify(false);
                }
            }
            finally
            {
                allowSwitchOff = old;
            }
        }
    }
}
