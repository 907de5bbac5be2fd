using System;
using UnityEngine;
using Spine.Unity;

namespace Service
{
	/// <summary>
	/// A skeleton entry of SpineResource: what a unit needs to show its model, and whether its load
	/// is still running. Each subclass keeps its own callbacks and runs them in Call.
	/// </summary>
	public abstract class DataAsset
	{
		public SkeletonDataAsset SkelDataAsset;

		public RuntimeAnimatorController AnimatorController;

		public SkeletonDataAsset EffectSkelDataAsset;

		public string Skin;

		public bool Loading;

		public abstract void Call();
	}
}
