/*
 * Instantiates the SkillHilight prefab from Resources under a given parent, keeping its local
 * transform values, and destroys it immediately instead of at frame end.
 */
using UnityEngine;

namespace Game.GameBundle.DataModel.Other
{
	public class SkillHilight
	{
		private GameObject	mObject;

		public SkillHilight(Transform parent)
		{
			mObject = UnityEngine.Object.Instantiate(Resources.Load("bundles/game_bundle/skill_hilight/SkillHilight")) as GameObject;
			mObject.transform.SetParent(parent, false);
		}

		public GameObject Object { get { return mObject; } }

		public void Destroy()
		{
			UnityEngine.Object.DestroyImmediate(mObject);
		}
	}
}
