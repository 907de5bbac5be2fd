/*
 * Holds an empty constructor and a ConvertToUI method whose body does nothing.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

namespace Libraries
{
	public class SpineConvert
	{
		public SpineConvert()
		{
			
		}

		public void ConvertToUI(SkeletonAnimation spineOrigin)
		{
			
		}
	}

}
