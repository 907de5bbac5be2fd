/*
 * Provides the base for UI panels whose game object is handed in from outside and which belong to
 * a scene. A caller first sets Object, which also takes its RectTransform, then calls SetScene,
 * which stores the scene, asks it for the game manager and fills the UIPath-tagged fields by
 * reflection. Panel lookups and readiness checks go to the stored scene, while timers, update and
 * GUI handlers, HTTP requests and coroutines go to BaseGame.BaseGame.Instance. Show, ShowTop,
 * ShowModal and Hide switch the object's active flag and dispatch EVENT_SHOW or EVENT_HIDE, and
 * Destroy removes listeners, destroys the object and clears fields that hold other panels or
 * windows.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using BaseGame;
using Service;

namespace BaseUI
{
    /// <summary>
    /// Base for panels whose object is given from outside. Object must be set before SetScene,
    /// because SetScene runs PathInjection on mObject.
    /// </summary>
    public abstract class BaseUIPanel : BaseListener, IUIPanel
    {
        /// <summary>
        /// These carry the same values as BaseUI's constants, so a listener gets 0 for show and 1
        /// for hide from either kind of window.
        /// </summary>
        public const int EVENT_SHOW = 0;
        public const int EVENT_HIDE = 1;

        protected GameObject mObject;
        protected RectTransform mTransform;
        protected IGameManager mGameManager;
        protected IScene mScene;
        /// <summary>
        /// Nothing in this class assigns mExtension, so it stays null unless a subclass sets it
        /// before GetExtension is used.
        /// </summary>
        protected ISystemExtension mExtension;
        protected UIModal mModal;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseUI.BaseUIPanel"/> class.
        /// </summary>
        protected BaseUIPanel()
        {
           
        }

        /// <summary>
        /// 设置父级系统上下文对象
        /// </summary>
        /// <param name="scene">Scene.</param>
        public void SetScene(IScene scene)
        {
            this.mScene = scene;
            // GetGameManager is called on the scene straight away, so a null scene throws here,
            // before any field is filled.
            this.mGameManager = this.mScene.GetGameManager();
            // Tagged fields are filled only here, not at construction. Calling SetScene before
            // Object is set fails when it reaches mObject.
            this.PathInjection();
        }

        /// <summary>
        /// Follows the same lookup rules as BaseUI.PathInjection: a Path of "/" means the root, an
        /// empty Path means the object itself, and a missing child gives null.
        /// </summary>
        private void PathInjection()
        {
            // With these flags, private fields declared in a base class between this one and the
            // runtime type are not returned, so a tagged private field there is never filled.
            FieldInfo[] fields = this.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (FieldInfo info in fields)
            {
                // Inherited attributes are included, but only the first UIPathAttribute found is
                // used.
                object[] attributes = info.GetCustomAttributes(typeof(UIPathAttribute), true);
                if (attributes.Length == 0)
                    continue;

                UIPathAttribute attr = (UIPathAttribute)attributes[0];
                // A comma list in Multiple gives one slot per name, in the listed order, whether
                // or not each child is found.
                if (attr.Multiple != string.Empty && info.FieldType.IsArray)
                {
                    // Names are not trimmed, so Multiple "A, B" looks up "A" and " B" with a
                    // leading space, and the second lookup fails unless a child is named that way.
                    string[] transformPath = attr.Multiple.Split(new char[] { ',' });
                    if (transformPath.Length == 0) continue;

                    object[] objects = new object[transformPath.Length];
                    if (attr.Path == "/")
                    {
                        if (info.FieldType.GetElementType() == typeof(GameObject))
                        {
                            for (int i = 0; i < transformPath.Length; i++)
                            {
                                // Find takes a path relative to the root, so a name such as
                                // "Top/A" reaches a grandchild.
                                Transform t = this.mObject.transform.Find(transformPath[i]);
                                objects[i] = (t != null) ? t.gameObject : null;
                            }
                        }
                        else {
                            for (int i = 0; i < transformPath.Length; i++)
                            {
                                Transform t = this.mObject.transform.Find(transformPath[i]);
                                objects[i] = (t != null) ? t.GetComponent(info.FieldType.GetElementType()) : null;
                            }
                        }
                    }
                    else
                    {
                        if (info.FieldType.GetElementType() == typeof(GameObject))
                        {
                            for (int i = 0; i < transformPath.Length; i++)
                            {
                                // For example, Path "Top" with Multiple "A,B" looks up "Top/A" and
                                // then "Top/B".
                                Transform t = this.mObject.transform.Find(attr.Path + "/" + transformPath[i]);
                                objects[i] = (t != null) ? t.gameObject : null;
                            }
                        }
                        else {
                            for (int i = 0; i < transformPath.Length; i++)
                            {
                                Transform t = this.mObject.transform.Find(attr.Path + "/" + transformPath[i]);
                                objects[i] = (t != null) ? t.GetComponent(info.FieldType.GetElementType()) : null;
                            }
                        }
                    }

                    // Multiple "A,B,C" always gives a length of 3, with a null slot for each name
                    // that was not found.
                    Array instance = Array.CreateInstance(info.FieldType.GetElementType(), transformPath.Length);
                    Array.Copy(objects, instance, transformPath.Length);
                    info.SetValue(this, instance);
                }
                else if (info.FieldType.IsArray)
                {
                    // Without Multiple, an array field collects the direct children of the group
                    // in sibling order.
                    List<object> items = new List<object>();
                    if (attr.Path == string.Empty)
                    {
                        if (info.FieldType.GetElementType() == typeof(GameObject))
                        {
                            items.Add(this.mObject);
                        }
                        else {
                            items.Add(this.mObject.GetComponent(info.FieldType.GetElementType()));
                        }
                    }
                    else {
                        // If the group is not found, the loop is skipped and the field gets an
                        // empty array, not null.
                        Transform group = (attr.Path == "/") ? this.mObject.transform : this.mObject.transform.Find(attr.Path);
                        if (group != null)
                        {
                            if (info.FieldType.GetElementType() == typeof(GameObject))
                            {
                                // Iterating a Transform visits only its direct children, so
                                // grandchildren are not collected.
                                foreach (Transform trans in group)
                                {
                                    items.Add(trans.gameObject);
                                }
                            }
                            else {
                                foreach (Transform trans in group)
                                {
                                    items.Add(trans.GetComponent(info.FieldType.GetElementType()));
                                }
                            }
                        }
                    }

                    Array instance = Array.CreateInstance(info.FieldType.GetElementType(), items.Count);
                    Array.Copy(items.ToArray(), instance, items.Count);
                    info.SetValue(this, instance);

                }
                else {
                    // Any other Path is looked up below the root, and a missing child leaves the
                    // field null.
                    Transform transform = (attr.Path == string.Empty || attr.Path == "/") ? this.mObject.transform : this.mObject.transform.Find(attr.Path);
                    if (info.FieldType == typeof(GameObject))
                    {
                        info.SetValue(this, (transform != null) ? transform.gameObject : null);
                    }
                    else {
                        // The component is looked up by the field's own type, on the one transform
                        // found.
                        info.SetValue(this, (transform != null) ? transform.GetComponent(info.FieldType) : null);
                    }
                }
            }
        }

        public T GetScene<T>() where T : IScene
        {
            // A direct cast, so it throws if the scene is not of type T.
            return (T)mScene;
        }

        public T GetExtension<T>() where T : ISystemExtension
        {
            return (T)mExtension;
        }

        /// <summary>
        /// Panel lookups go to mScene, so calling them before SetScene throws a
        /// NullReferenceException.
        /// </summary>
        public T GetPanel<T>() where T : IUIPanel
        {
            return mScene.GetPanel<T>();
        }

        public T GetPanel<T>(string name) where T : IUIPanel
        {
            return mScene.GetPanel<T>(name);
        }

        public Dictionary<string,IUIPanel> GetPanels()
        {
            return mScene.GetPanels();
        }

        public bool IsReady<T>() where T : IUIPanel
        {
            return mScene.IsReady<T>();
        }

        /// <summary>
        /// Asks the scene about this panel by its runtime class name, so the registered name must
        /// match that class name.
        /// </summary>
        public bool IsReady()
        {
            // For example, a subclass named ShopPanel asks IsReady("ShopPanel"), whatever name the
            // panel was registered under.
            return mScene.IsReady(GetType().Name);
        }

        public GameObject Object
        {
            get { return this.mObject; }
            // The RectTransform is taken again each time, so the property always matches the
            // current object.
            set { 
                this.mObject = value; 
                // Setting null throws on GetComponent after mObject has already been cleared,
                // leaving mTransform pointing at the old object.
                this.mTransform = this.mObject.GetComponent<RectTransform> ();
            }
        }

        public RectTransform Transform
        {
            // Stays null until Object has been set.
            get { return this.mTransform; }
        }

        /// <summary>
        /// The setter does nothing, so mModal is never set in this class and the getter stays
        /// false.
        /// </summary>
        public bool Modal
        {
            get { return this.mModal != null; }
            set
            {
            }
        }

        /// <summary>
        /// Create, Init, Run, ReadyCounter and Ready do nothing here, so a subclass overrides only
        /// the hooks it needs and needs no base call.
        /// </summary>
        public virtual void Create()
        {

        }

        public virtual void Init(object[] arguments)
        {

        }

        public virtual void Run()
        {

        }

        public virtual void ReadyCounter()
        {
            
        }

        public virtual void Ready()
        {
            
        }

        public bool IsShow()
        {
            // activeSelf reads the object's own flag, so this returns true even when a parent is
            // inactive and nothing is drawn.
            return this.mObject.activeSelf;
        }

        public virtual void Show()
        {
            this.mObject.SetActive(true);
            Dispatch(EVENT_SHOW, this);
        }

        /// <summary>
        /// Shows at top.
        /// </summary>
        public virtual void ShowTop()
        {
            // Moving the object to last sibling before activating it makes it draw above the
            // earlier siblings under the same parent.
            this.mObject.transform.SetAsLastSibling();
            this.mObject.SetActive(true);
            Dispatch(EVENT_SHOW, this);
        }


        /// <summary>
        /// Shows the modal.
        /// </summary>
        public virtual void ShowModal()
        {
            // Loads the sound config and plays sound 1004 on each call. No overlay is created,
            // unlike in BaseUI.ShowModal.
            SoundResource.Instance.LoadConfigSound();
            SoundResource.Instance.OnSoundActive(1004);
            this.mObject.transform.SetAsLastSibling();
            this.mObject.SetActive(true);
            Dispatch(EVENT_SHOW, this);
        }

        /// <summary>
        /// Unlike BaseUI.Hide, this does not check for null and does not touch the modal.
        /// </summary>
        public virtual void Hide()
        {
            // The sibling order is left as it is, so a later Show brings the panel back at its old
            // depth, unlike ShowTop.
            this.mObject.SetActive(false);
            Dispatch(EVENT_HIDE, this);
        }

        public virtual void Toggle()
        {
            // The choice depends on activeSelf, and Show or Hide is called virtually, so overrides
            // in a subclass run here too.
            if (!this.mObject.activeSelf)
            {
                this.Show();
            }
            else
            {
                this.Hide();
            }
        }

        public virtual void Destroy()
        {
            this.RemoveListeners();
            // DestroyImmediate removes the object at once, so the mObject reference no longer
            // points to a live object from here on.
            UnityEngine.Object.DestroyImmediate(this.mObject);
            if (this.mModal != null)
            {
                this.mModal.Destory();
            }

            // Only fields holding a BaseUIPanel or BaseUI are cleared; fields holding GameObjects,
            // components, the scene or the game manager keep their values.
            FieldInfo[] fields = this.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (FieldInfo info in fields)
            {
                object field = info.GetValue(this);
                if (field == null)
                    continue;

                if (field is BaseUIPanel || field is BaseUI)
                {
                    info.SetValue(this, null);
                }
            }
        }

        public void AddOnUpdate(BaseGame.UpdateCallback handler)
        {
            // The handler is added to the shared event on the BaseGame instance, and Destroy does
            // not remove it, so RemoveOnUpdate must be called with the same delegate to stop the
            // calls.
            BaseGame.BaseGame.Instance.OnUpdateHandler += handler;
        }

        public void RemoveOnUpdate(BaseGame.UpdateCallback handler)
        {
            BaseGame.BaseGame.Instance.OnUpdateHandler -= handler;
        }

        public void AddOnGUI(BaseGame.GUICallback handler)
        {
            BaseGame.BaseGame.Instance.OnGUIHandler += handler;
        }

        public void AddTimer(BaseGame.Timer timer)
        {
            BaseGame.BaseGame.Instance.AddTimer(timer);
        }

        /// <summary>
        /// Returns the timer that the BaseGame instance creates, so the caller can keep it.
        /// </summary>
        public BaseGame.Timer AddTimer(float seconds, BaseGame.TimerCallback callback, params object[] arguments)
        {
            return BaseGame.BaseGame.Instance.AddTimer(seconds, callback, arguments);
        }

        public BaseGame.Timer AddTimer(float seconds, bool interval, BaseGame.TimerCallback callback, params object[] arguments)
        {
            return BaseGame.BaseGame.Instance.AddTimer(seconds, interval, callback, arguments);
        }

        public void AddHttpRequest(string url, Action<WWW> callback, WWWForm form = null, bool modal = false)
        {
            BaseGame.BaseGame.Instance.AddHttpRequest(url, callback, form, modal);
        }

        /// <summary>
        /// Coroutines run on the BaseGame instance rather than on this panel, so they keep running
        /// after the panel is hidden or destroyed unless stopped.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return BaseGame.BaseGame.Instance.StartCoroutine(routine);
        }

        /// <summary>
        /// Passes the call to the same BaseGame instance that StartCoroutine uses, so it can stop a
        /// routine started through this class.
        /// </summary>
        public new void StopCoroutine(IEnumerator routine)
        {
            BaseGame.BaseGame.Instance.StopCoroutine(routine);
        }
    }
}
