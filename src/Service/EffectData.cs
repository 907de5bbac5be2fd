using System;
using Game.GameBundle.DataModel;

namespace Service
{
	/// <summary>
	/// How one effect animation is shown: attached to its owner or left in place, the bone it
	/// follows (empty for none) and the sorting layer, front or back.
	/// </summary>
	public class EffectData
	{
		public bool Attach = true;

		public string Slot = string.Empty;

		public EffectLayer Layer = EffectLayer.FRONT;
	}
}
