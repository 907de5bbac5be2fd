/*
 * NPC skeleton entry; Call invokes every queued Callback subscriber once, then clears them.
 */
using System;
using UnityEngine;

namespace Service
{
	public class NPCSkelDataAsset : DataAsset
	{
		public event Action<NPCSkelDataAsset> Callback;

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
