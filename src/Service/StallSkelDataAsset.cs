/*
 * Stall skeleton entry; Call invokes queued Callback subscribers once, then clears them, and
 * SignBoardTexture holds the stall's sign image.
 */
using System;
using UnityEngine;

namespace Service
{
	public class StallSkelDataAsset : DataAsset
	{
		public event Action<StallSkelDataAsset> Callback;

		public override void Call()
		{
			if (this.Callback != null)
			{
				this.Callback(this);
				this.Callback = null;
			}
		}

		public Texture2D SignBoardTexture;
	}
}
