/*
 * Base class for a scene that owns a set of UI panels keyed by name and forwards update, timer,
 * HTTP and coroutine requests to the BaseGame singleton. Panels created through AddPanel that
 * expose an Action field named mReady get ReadyCounter injected, and each such panel adds one
 * signal that Ready waits for. Hide and Show remember which panels were visible so they can be
 * restored together. Destroy tears down every panel and nulls the fields that still point at UI
 * objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;

using UnityEngine;

using BaseGame;
using Service;

namespace BaseUI
{
	public abstract class BaseScene : BaseListener, IScene
	{
		protected IGameManager mGameManager;
		protected Dictionary<string, IUIPanel> mPanels = new Dictionary<string, IUIPanel>();

		private List<IUIPanel> mLastVisibleList = null;
		private int mReadyCount = 0;
		private List<string> mReadyList = new List<string>();

		public BaseScene(IGameManager gm)
		{
			mGameManager = gm;
		}

		public IGameManager GetGameManager()
		{
			return mGameManager;
		}

		public virtual void Panel()
		{}
		
		public virtual void Init(params object[] arguments)
		{}
		
		public virtual void Run()
		{}
		
		/// <summary>
		/// Fires Ready for the scene and for every panel once the calls outnumber the registered
		/// panels. With two panels the count goes 2, 1, 0 and then -1 on the third call, which
		/// fires Ready. Every later call fires Ready again, since the count stays below zero.
		/// </summary>
		public void ReadyCounter()
		{
			// Records the type name of the calling method, one stack frame up, which IsReady later
			// looks up.
			StackTrace trace = new StackTrace();
			string source = trace.GetFrame(1).GetMethod().ReflectedType.Name;
			if (mReadyList.IndexOf(source) == -1) mReadyList.Add(source);
			
			foreach (KeyValuePair<string, IUIPanel> pair in mPanels) { pair.Value.ReadyCounter(); }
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
				pair.Value.Destroy();
				UnityEngine.Object.DestroyImmediate(pair.Value.Object);
				mGameManager.ClearInjection(pair.Value);
			}
			
			// Nulls every instance field, public or not, that holds a BaseUIPanel or BaseUI, so
			// the scene keeps no references to destroyed panels.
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
		
		public void AddPanel(string name, IUIPanel panel)
		{
			// Throws on a duplicate name and does no ready wiring, unlike the generic overloads.
			mPanels.Add(name, panel);
		}
		
		public T AddPanel<T>(GameObject parent = null) where T : IUIPanel
		{
			Type type = typeof(T);
			// The bundle name comes from the second part of the full type name.
			// Game.ShopBundle.ShopPanel gives "ShopBundle", which becomes "shop" once "Bundle" is
			// removed and the rest is lowercased. A type whose full name has no dot throws here.
			string name = type.FullName.Split('.')[1].Replace("Bundle", string.Empty).ToLower();
			
			return this.AddPanel<T>(name, type.Name, parent);
		}
		
		public T AddPanel<T>(string bundle, GameObject parent = null) where T : IUIPanel
		{
			return this.AddPanel<T>(bundle, typeof(T).Name, parent);
		}
		
		public T AddPanel<T>(string bundle, string name, GameObject parent = null) where T : IUIPanel
		{
			IUIPanel panel;
			// A panel already stored under this name is returned as it is, without being created
			// or counted again. A panel of another type under the same name makes the cast throw.
			if (mPanels.TryGetValue(name, out panel) == false)
			{
				panel = UIResource.Instance.CreateUIPanel<T>(bundle, name, parent);
				mPanels.Add(name, panel);
				
				FieldInfo field = panel.GetType().GetField("mReady", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				// Only panels with an mReady field of exactly type Action take part in the ready
				// count.
				if (field != null && field.FieldType == typeof(Action))
				{
					field.SetValue(panel, new Action(ReadyCounter));
					mReadyCount++;
				}
			}
			
			return (T)panel;
		}
		
		public T GetPanel<T>() where T : IUIPanel
		{
			return this.GetPanel<T>(typeof(T).Name);
		}
		
		public T GetPanel<T>(string name) where T : IUIPanel
		{
			IUIPanel panel;
			// A missing name gives default(T), which is null for reference types.
			return mPanels.TryGetValue(name, out panel) == false ? default(T) : (T)panel;
		}

		public Dictionary<string, IUIPanel> GetPanels()
		{
			return mPanels;
		}

		public void RemovePanel<T>() where T : IUIPanel
		{
			this.RemovePanel(typeof(T).Name);
		}
		
		public void RemovePanel(string name)
		{
			IUIPanel panel;
			if (mPanels.TryGetValue(name, out panel))
			{
				// Only the panel's own Destroy runs here. Its Unity object and injection are left
				// as they are, unlike in the scene's Destroy.
				panel.Destroy();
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
		
		/// <summary>
		/// Restores only the panels that the last Hide hid; without a prior Hide it does nothing.
		/// </summary>
		public void Show()
		{
			if (mLastVisibleList != null)
			{
				foreach(IUIPanel panel in mLastVisibleList) panel.Show();
				mLastVisibleList.Clear();
				mLastVisibleList = null;
			}
		}
		
		/// <summary>
		/// Calling Hide twice in a row leaves the list empty, because no panel is still shown the
		/// second time, so a following Show restores nothing.
		/// </summary>
		public void Hide()
		{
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
		
		/// <summary>
		/// The coroutine runs on the BaseGame instance, so its lifetime follows that object, not
		/// the scene. Stopping it needs the same enumerator object.
		/// </summary>
		public new Coroutine StartCoroutine(IEnumerator routine)
		{
			return BaseGame.BaseGame.Instance.StartCoroutine(routine);
		}
		
		public new void StopCoroutine(IEnumerator routine)
		{
			BaseGame.BaseGame.Instance.StopCoroutine(routine);
		}
	}
}
