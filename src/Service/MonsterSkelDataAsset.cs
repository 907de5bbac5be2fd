/*
 * Monster skeleton entry; Call invokes queued Callback subscribers once, then drops them, and Size
 * holds a value.
 */
using System;
using UnityEngine;

namespace Service
{
	public class MonsterSkelDataAsset : DataAsset
	{
		public event Action<MonsterSkelDataAsset> Callback;

		public override void Call()
		{
			if (this.Callback != null)
			{
				this.Callback(this);
				this.Callback = null;
			}
		}

		public float Size;
	}
}
