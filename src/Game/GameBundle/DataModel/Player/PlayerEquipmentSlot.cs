using Service;

namespace Game.GameBundle.DataModel.Player {
    public class PlayerEquipmentSlot : PlayerViewSlot {
        public EquipmentData Equipment;
    }
}
