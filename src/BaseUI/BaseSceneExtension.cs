/*
 * Base for scene extensions: holds a field for a scene of type T and offers overridable Panel,
 * Init, Run and Destroy hooks that do nothing.
 */
using UnityEngine;

namespace BaseUI
{
	public class BaseSceneExtension<T> : ISceneExtension where T : IScene
	{
		protected T mScene;
		
		public BaseSceneExtension()
		{}
		
		public virtual void Panel()
		{}

		public virtual void Init()
		{}

		public virtual void Run()
		{}
		
		public virtual void Destroy()
		{}
	}
}
