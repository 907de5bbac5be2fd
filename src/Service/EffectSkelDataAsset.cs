using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

namespace Service
{
	public class EffectSkelDataAsset
	{
		public event Action<EffectSkelDataAsset> Callback;

		/// <summary>
		/// Runs every waiting callback once, then clears them.
		/// </summary>
		public void Call()
		{
			if (this.Callback != null)
			{
				this.Callback(this);
				this.Callback = null;
			}
		}

		public SkeletonDataAsset SkelDataAsset;

		public bool Loading;

		/// <summary>
		/// The settings of each animation of the effect, by animation name, from the bundle's db.
		/// </summary>
		public Dictionary<string, EffectData> EffectData;
	}
}
