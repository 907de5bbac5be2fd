/*
 * A queued equipment change: the target slot, the loaded data, and a callback that receives it.
 */
using System;
using Service;

namespace Game.GameBundle.DataModel.Player {
    public class PlayerUpdateEquipmentSlot : PlayerViewSlot {
        public PlayerEquipmentSlot Source;
        public EquipmentData Equipment;
        public Action<EquipmentData> Callback;
    }
}
