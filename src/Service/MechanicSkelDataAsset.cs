/*
 * A model entry with a size, whose Call runs each waiting callback once with this entry and then
 * drops them.
 */
using System;
using UnityEngine;

namespace Service
{
	public class MechanicSkelDataAsset : DataAsset
	{
		public event Action<MechanicSkelDataAsset> Callback;

		public override void Call()
		{
			if (this.Callback != null)
			{
				this.Callback(this);
				this.Callback = null;
			}
		}

		public float SizeX;

		public float SizeY;
	}
}
