/*
 * Keeps at most one live scene, building it with its panels and registered extension objects and
 * tearing it down again. Extension types arrive through the LoadDependencyInjection event and are
 * grouped by the scene type they extend. Create<T> destroys the current scene, instantiates the
 * new one and its extensions, wires injection and panel fields, then drives the Panel, Create,
 * Init, Hide and Run phases in a fixed order. Disconnect and leave-channel events feed back into
 * Create or Destroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BaseGame;
using BaseUI;
using Game.GameBundle.DataModelHelper;
using Game.GameBundle.Scene;
using UnityEngine;

namespace Game.GameBundle.Controller
{
	public class SceneController : BaseController
	{

		private GameController cGame;

		private PacketController cPacket;

		private IScene mScene;

		/// <summary>
		/// Maps a scene type to its extension types in registration order; registering the same
		/// type twice creates two instances of it.
		/// </summary>
		private Dictionary<Type, List<Type>> mSceneDependencyInjection;

		private List<ISceneExtension> mExtensions;

		public SceneController (IBundle bd) : base (bd)
		{
			mSceneDependencyInjection = new Dictionary<Type, List<Type>> ();
		}

		public override void OnListener ()
		{
			mBundle.AddListener ((int)BaseGameEvent.Disconnect, OnDisconnect);
			mBundle.AddListener ((int)BaseUIEvent.LeaveChannel, OnLeaveChannel);
			mBundle.AddListener ((int)BaseUIEvent.LoadDependencyInjection, OnLoadDependencyInjection);
		}

		/// <summary>
		/// Registration needs three things: the namespace contains "&lt;bundle
		/// key&gt;.SceneExtension" for some bundle key, the direct base is
		/// BaseSceneExtension&lt;S&gt;, and S's direct base is BaseScene. Anything else is ignored
		/// without error.
		/// </summary>
		private void OnLoadDependencyInjection (int evt, params object[] arguments)
		{
			Type type = (Type)arguments [0];
			if (string.IsNullOrEmpty (type.Namespace)) {
				return;
			}

			bool inBundle = false;
			foreach (string ns in mGameManager.GetBundles().Keys) {
				if (type.Namespace.Contains (string.Format ("{0}.SceneExtension", ns))) {
					inBundle = true;
					break;
				}
			}
			if (!inBundle) {
				return;
			}

			// Only the immediate base is inspected, so a type that reaches BaseSceneExtension<S>
			// through an intermediate class is not registered.
			if (type.BaseType == null || !type.BaseType.IsGenericType || type.BaseType.GetGenericTypeDefinition () != typeof(BaseSceneExtension<>)) {
				return;
			}

			Type[] types = type.BaseType.GetGenericArguments ();
			if (types.Length == 0 || types [0].BaseType != typeof(BaseScene)) {
				return;
			}

			Type baseType = types [0];
			List<Type> dependencyInjection;
			if (!mSceneDependencyInjection.TryGetValue (baseType, out dependencyInjection)) {
				dependencyInjection = new List<Type> ();
				mSceneDependencyInjection.Add (baseType, dependencyInjection);
			}
			dependencyInjection.Add (type);
		}

		/// <summary>
		/// Finds a public method by name on each object and calls it with the same arguments;
		/// objects lacking the method are skipped.
		/// </summary>
		private void CallExtension(List<object> extensions, string name, params object[] arguments)
		{
			foreach (object temp in extensions) {
				MethodInfo method = temp.GetType ().GetMethod (name);
				if (method == null) {
					continue;
				}
				method.Invoke (temp, arguments);
			}
		}

		public T Create<T>(params object[] arguments) where T : IScene
		{
			// Tearing down first keeps a single scene alive.
			Destroy();

			Type type = typeof(T);

			mExtensions = new List<ISceneExtension> ();
			// Extensions are built with parameterless constructors, so their scene reference is
			// written into the private mScene field by reflection.
			FieldInfo mSceneField = typeof(BaseSceneExtension<T>).GetField ("mScene", BindingFlags.NonPublic | BindingFlags.Instance);
			List<Type> dependencyInjection;
			if (mSceneDependencyInjection.TryGetValue (type, out dependencyInjection)) {
				foreach (Type extType in dependencyInjection) {
					mExtensions.Add ((ISceneExtension)Activator.CreateInstance (extType));
				}
			}

			// The scene type must have a constructor taking the game manager.
			mScene = (T)Activator.CreateInstance (type, new object[] { GetGameManager () });
			mGameManager.Injection (mScene);
			mScene.Panel ();
			foreach (ISceneExtension ext in mExtensions) {
				mSceneField.SetValue (ext, mScene);
				ext.Panel ();
			}
			// Panels exist only after mScene.Panel() and extension Panel() calls, so scene
			// assignment and injection follow them.
			foreach (KeyValuePair<string, IUIPanel> pair in mScene.GetPanels()) {
				pair.Value.SetScene (mScene);
				mGameManager.Injection (pair.Value);
			}
			foreach (ISceneExtension ext in mExtensions) {
				mGameManager.Injection (ext);
			}

			// Every panel is created before any PanelInjection, so injected panel fields point at
			// created panels.
			foreach (KeyValuePair<string, IUIPanel> pair in mScene.GetPanels()) {
				pair.Value.Create ();
			}
			PanelInjection (mScene);
			mScene.Init (arguments);
			foreach (KeyValuePair<string, IUIPanel> pair in mScene.GetPanels()) {
				PanelInjection (pair.Value);
				pair.Value.Init (arguments);
			}
			foreach (ISceneExtension ext in mExtensions) {
				PanelInjection (ext);
				ext.Init ();
			}
			// All panels are hidden after every Init and before any Run.
			foreach (KeyValuePair<string, IUIPanel> pair in mScene.GetPanels()) {
				pair.Value.Hide ();
			}
			mScene.Run ();
			foreach (KeyValuePair<string, IUIPanel> pair in mScene.GetPanels()) {
				pair.Value.Run ();
			}
			foreach (ISceneExtension ext in mExtensions) {
				ext.Run ();
			}
			mScene.ReadyCounter ();
			return (T)mScene;
		}

		public void Destroy()
		{
			// Does nothing when no scene exists, so repeated calls are harmless.
			if (mScene != null) {
				BaseGame.BaseGame.Instance.Reset ();
				SpineHelper.Reset ();
				cGame.FreeCamera ();
				// Extensions are destroyed and un-injected before the scene they reference.
				foreach (ISceneExtension ext in mExtensions) {
					ext.Destroy ();
					mGameManager.ClearInjection (ext);
				}
				mExtensions.Clear ();
				mExtensions = null;
				mScene.Destroy ();
				mGameManager.ClearInjection (mScene);
				mScene = null;
				cGame.ClearResourceAsset ();
			}
		}

		public T GetScene<T>() where T : BaseScene
		{
			// Returns null when no scene is live or it is not a T.
			return mScene as T;
		}

		private void OnDisconnect (int evt, params object[] arguments)
		{
			mGameManager.GetStoreData ().Clear ();
			// arguments[3] must be a bool or the cast throws. The login scene is recreated only
			// when no error is to be shown and it is not already active.
			bool isShowError = (bool)arguments [3];
			if (!isShowError && !(mScene is LoginScene)) {
				Create<LoginScene> ();
			}
		}

		private void OnLeaveChannel (int evt, params object[] arguments)
		{
			Destroy ();
		}

		public void OnCharacterListScene ()
		{
			Create<CharacterListScene> ();
		}

		/// <summary>
		/// Fills each field whose type's direct base is BaseUIPanel with the scene panel keyed by
		/// that field type's name; it needs mScene to be set.
		/// </summary>
		private void PanelInjection (object instance)
		{
			foreach (FieldInfo field in instance.GetType().GetFields(BindingFlags.Public|BindingFlags.NonPublic|BindingFlags.Instance)) {
				if (field.FieldType.BaseType == typeof(BaseUIPanel)) {
					BaseUIPanel panel = mScene.GetPanel<BaseUIPanel> (field.FieldType.Name);
					field.SetValue (instance, panel);
				}
			}
		}

	}
}
