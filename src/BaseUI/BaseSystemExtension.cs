/*
 * Serves as the base for a scene's UI extension: the constructor collects the panels added during
 * Panel and gives each the scene, its mExtension back-reference and injection. It then creates
 * them all, fills panel-typed fields on the extension and on every panel from the scene, runs
 * Init, hides the panels and calls Run. Ready tracking counts panels that expose an Action field
 * named mReady and fires Ready once enough reports arrive. Show and Hide remember which panels
 * were visible, and the remaining members forward updates, timers, HTTP requests and coroutines to
 * the BaseGame singleton.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;

using BaseGame;
using Service;

namespace BaseUI
{
	/// <summary>
	/// Builds its panels at construction and registers each with the scene, so scene lookups see
	/// them too.
	/// </summary>
	public abstract class BaseSystemExtension<TScene> : BaseListener, ISystemExtension where TScene : IScene
	{
		protected IGameManager mGameManager;
		protected TScene mScene;
		/// <summary>
		/// Keyed by the name passed to AddPanel, which is the same key used when the panel is added
		/// to the scene.
		/// </summary>
		protected Dictionary<string, IUIPanel> mPanels = new Dictionary<string, IUIPanel>();
		
		private List<IUIPanel> mLastVisibleList = null;
		/// <summary>
		/// Counts panels hooked to ReadyCounter through mReady; each report lowers it, and Ready
		/// fires once it drops below zero.
		/// </summary>
		private int mReadyCount = 0;
		private List<string> mReadyList = new List<string>();
		
		public BaseSystemExtension(TScene scene)
		{
			mGameManager = scene.GetGameManager();
			mScene = scene;
			
			// Injection runs before Panel, so dependencies exist when panels are added.
			mGameManager.Injection(this);
			this.Panel();
			
			object[] args = { };
			
			foreach (KeyValuePair<string, IUIPanel> pair in mPanels)
			{
				pair.Value.SetScene(mScene);
				
				// Every panel must declare a non-public mExtension field; otherwise field is null
				// and SetValue throws.
				FieldInfo field = pair.Value.GetType().GetField("mExtension", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
				field.SetValue(pair.Value, this);

				mGameManager.Injection(pair.Value);
			}
			
			// All panels are created before any receives panel references or Init, so
			// cross-references point at created panels.
			foreach (KeyValuePair<string, IUIPanel> pair in mPanels) { pair.Value.Create(); }
			
			foreach (FieldInfo field in this.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
			{
				// Only fields whose direct base type is BaseUIPanel are filled; deeper subclasses
				// are skipped.
				if (field.FieldType.BaseType == typeof(BaseUIPanel))
				{
					// The scene is queried with the field's type name as the key.
					BaseUIPanel panel = mScene.GetPanel<BaseUIPanel>(field.FieldType.Name);
					field.SetValue(this, panel);
				}
			}
			
			this.Init();
			foreach (KeyValuePair<string, IUIPanel> pair in mPanels)
			{
				foreach (FieldInfo field in pair.Value.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
				{
					if (field.FieldType.BaseType == typeof(BaseUIPanel))
					{
						BaseUIPanel panel = mScene.GetPanel<BaseUIPanel>(field.FieldType.Name);
						field.SetValue(pair.Value, panel);
					}
				}
				pair.Value.Init(args);
			}
			// Panels start hidden after Init, and the extension decides what to show in Run.
			foreach (KeyValuePair<string, IUIPanel> pair in mPanels) { pair.Value.Hide(); }
			
			this.Run();
			foreach (KeyValuePair<string, IUIPanel> pair in mPanels) { pair.Value.Run(); }
			
			// The extension reports itself once, which is why Ready needs one report beyond the
			// hooked panels.
			this.ReadyCounter();
		}
		
		public IGameManager GetGameManager()
		{
			return mGameManager;
		}
		
		public virtual void Panel()
		{}
		
		public virtual void Init()
		{}

		public virtual void Run()
		{}
		
		/// <summary>
		/// Records the class name of the calling method, taken from the stack frame above this one,
		/// so IsReady can later check it by type name. With two hooked panels, mReadyCount goes 2,
		/// 1, 0, then -1 on the third report, which fires Ready on the extension and on every
		/// panel; any later call fires it again, as the count stays negative.
		/// </summary>
		public void ReadyCounter()
		{
			StackTrace trace = new StackTrace();
			string source = trace.GetFrame(1).GetMethod().ReflectedType.Name;
			if (mReadyList.IndexOf(source) == -1) mReadyList.Add(source);

			// Every call is passed on to each panel's own ReadyCounter before the count is
			// lowered.
			foreach (KeyValuePair<string, IUIPanel> pair in mPanels)  { pair.Value.ReadyCounter(); }
			if (--mReadyCount < 0)
			{
				this.Ready();
				foreach (KeyValuePair<string, IUIPanel> pair in mPanels) { pair.Value.Ready(); }
			}
		}
		
		public virtual void Ready()
		{}

		public virtual void Destroy()
		{
			this.RemoveListeners();
			
			foreach (KeyValuePair<string, IUIPanel> pair in mPanels)
			{
				// Removes from the scene so the scene's dictionary no longer holds the destroyed
				// panel.
				mScene.RemovePanel(pair.Key);
				// Destroys the panel's object immediately rather than at the end of the frame,
				// then clears its injection.
				UnityEngine.Object.DestroyImmediate(pair.Value.Object);
				mGameManager.ClearInjection(pair.Value);
			}
			
			// Nulls any field of the extension still holding a panel or BaseUI, so destroyed
			// objects are no longer reached through it.
			foreach (FieldInfo field in this.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
			{
				object instance = field.GetValue(this);
				if (instance == null) { continue; }
				else if (instance is BaseUIPanel || instance is BaseUI)
				{
					field.SetValue(this, null);
				}
			}
			
			mPanels.Clear();
		}
		
		public T AddPanel<T>(GameObject parent = null) where T : IUIPanel
		{
			Type type = typeof(T);
			// The bundle is the second dot-separated part of the full type name with "Bundle"
			// removed and lowercased, e.g. Game.ShopBundle.ShopPanel gives bundle shop and name
			// ShopPanel; a full name with no dot makes the index throw.
			string name = typeof(T).FullName.Split('.')[1].Replace("Bundle", string.Empty).ToLower();
			
			return this.AddPanel<T>(name, type.Name, parent);
		}
		
		public T AddPanel<T>(string bundle, GameObject parent = null) where T : IUIPanel
		{
			return this.AddPanel<T>(bundle, typeof(T).Name, parent);
		}
		
		public T AddPanel<T>(string bundle, string name, GameObject parent = null) where T : IUIPanel
		{
			IUIPanel panel = null;
			// A name already held by the scene returns null here instead of the scene's panel.
			if (mScene.GetPanel<T>(name) == null && mPanels.TryGetValue(name, out panel) == false)
			{
				panel = UIResource.Instance.CreateUIPanel<T>(bundle, name, parent);
				mPanels.Add(name, panel);
				mScene.AddPanel(name, panel);
				
				// Panels that declare an Action field named mReady get ReadyCounter as its value
				// and raise the count needed before Ready fires; other panels are not waited for.
				FieldInfo field = panel.GetType().GetField("mReady", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (field != null && field.FieldType == typeof(Action))
				{
					field.SetValue(panel, new Action(ReadyCounter));
					mReadyCount++;
				}
			}

			// When this extension already holds the name, that panel is returned and no new one is
			// created.
			return (T)panel;
		}

		public T GetPanel<T>() where T : IUIPanel
		{
			return mScene.GetPanel<T>();
		}

		public T GetPanel<T>(string name) where T : IUIPanel
		{
			return mScene.GetPanel<T>(name);
		}

		public Dictionary<string, IUIPanel> GetPanels(bool global = false)
		{
			// With global set, returns every panel in the scene instead of only those this
			// extension added.
			return global == true ? mScene.GetPanels() : mPanels;
		}

		public void RemovePanel<T>() where T : IUIPanel
		{
			this.RemovePanel(typeof(T).Name);
		}
		
		public void RemovePanel(string name)
		{
			IUIPanel panel;
			// Only panels this extension added are removed; the panel object is neither destroyed
			// nor hidden here.
			if (mPanels.TryGetValue(name, out panel))
			{
				mScene.RemovePanel(name);
				mPanels.Remove(name);
			}
		}
		
		public bool IsReady<T>() where T : IUIPanel
		{
			return mReadyList.IndexOf(typeof(T).Name) != -1;
		}
		
		public bool IsReady(string name)
		{
			return mReadyList.IndexOf(name) != -1;
		}
		
		public void Show()
		{
			// Reshows only the panels the last Hide found visible, then forgets them, so a second
			// Show without a Hide does nothing.
			if (mLastVisibleList != null)
			{
				foreach(IUIPanel panel in mLastVisibleList) panel.Show();
				mLastVisibleList.Clear();
				mLastVisibleList = null;
			}
		}
		
		public void Hide()
		{
			// The list ends up holding just the panels visible at this call, so panels that were
			// already hidden stay hidden on the next Show.
			if (mLastVisibleList != null) mLastVisibleList.Clear();
			else mLastVisibleList = new List<IUIPanel>();
			
			foreach (KeyValuePair<string, IUIPanel> pair in mPanels)
			{
				if (pair.Value.IsShow())
				{
					pair.Value.Hide();
					mLastVisibleList.Add(pair.Value);
				}
			}
		}
		
		public void AddOnUpdate(UpdateCallback handler)
		{
			// BaseGame is named twice because the namespace and the class share that name.
			BaseGame.BaseGame.Instance.OnUpdateHandler += handler;
		}
		
		public void RemoveOnUpdate(UpdateCallback handler)
		{
			BaseGame.BaseGame.Instance.OnUpdateHandler -= handler;
		}
		
		public void AddOnGUI(GUICallback handler)
		{
			BaseGame.BaseGame.Instance.OnGUIHandler += handler;
		}
		
		public void AddTimer(Timer timer)
		{
			BaseGame.BaseGame.Instance.AddTimer(timer);
		}
		
		public Timer AddTimer(float seconds, TimerCallback callback, params object[] arguments)
		{
			return BaseGame.BaseGame.Instance.AddTimer(seconds, callback, arguments);
		}

		public Timer AddTimer(float seconds, bool interval, TimerCallback callback, params object[] arguments)
		{
			return BaseGame.BaseGame.Instance.AddTimer(seconds, interval, callback, arguments);
		}

		public void AddHttpRequest(string url, Action<WWW> callback, WWWForm form = null, bool modal = false)
		{
			BaseGame.BaseGame.Instance.AddHttpRequest(url, callback, form, modal);
		}
		
		public new Coroutine StartCoroutine(IEnumerator routine)
		{
			// Runs the coroutine on the BaseGame singleton, hiding the inherited member of the
			// same name.
			return BaseGame.BaseGame.Instance.StartCoroutine(routine);
		}
		
		public new void StopCoroutine(IEnumerator routine)
		{
			BaseGame.BaseGame.Instance.StopCoroutine(routine);
		}
	}
}
