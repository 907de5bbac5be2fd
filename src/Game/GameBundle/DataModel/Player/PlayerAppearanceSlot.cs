/*
 * A view slot that also carries the loaded appearance data for one part.
 */
using Service;

namespace Game.GameBundle.DataModel.Player {
    public class PlayerAppearanceSlot : PlayerViewSlot {
        public AppearanceData Appearance;
    }
}
