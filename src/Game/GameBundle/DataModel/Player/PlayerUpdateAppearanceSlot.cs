/*
 * A queued appearance change: the target slot, the loaded data, and a callback that receives it.
 */
using System;
using Service;

namespace Game.GameBundle.DataModel.Player {
    public class PlayerUpdateAppearanceSlot : PlayerViewSlot {
        public PlayerAppearanceSlot Source;
        public AppearanceData Appearance;
        public Action<AppearanceData> Callback;
    }
}
