using System;
using UnityEngine;

namespace Service
{
	/// <summary>
	/// One loaded model file, shared by every monster, NPC or stall entry that names it.
	/// </summary>
	public class UnitSkelDataAsset : DataAsset
	{
		public event Action<UnitSkelDataAsset> Callback;

		/// <summary>
		/// Runs every waiting callback once, then clears them.
		/// </summary>
		public override void Call()
		{
			if (this.Callback != null)
			{
				this.Callback(this);
				this.Callback = null;
			}
		}
	}
}
