/*
 * Registers an extra bundle that adds nothing beyond BaseBundle.
 */
using BaseGame;

namespace Game.OtherBundle {
	class OtherBundle : BaseBundle {
		public OtherBundle(IGameManager gm) : base(gm) {}
	}
}
