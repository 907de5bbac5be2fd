/*
 * Builds a UI view around an object that UIResource.Instance.CreateUI creates for the concrete
 * subclass type, then uses reflection to fill fields marked with UIPathAttribute with child
 * GameObjects or components. Show, ShowTop, ShowModal and Hide switch the object's active state
 * and dispatch EVENT_SHOW or EVENT_HIDE, passing this view as the argument. The Modal property
 * owns a UIModal: it creates one on demand and destroys it when set to false, which Hide does.
 * Destroy removes listeners, destroys the object and the modal, and clears fields that hold other
 * views. The remaining methods forward update, GUI, timer, HTTP and coroutine work to the BaseGame
 * singleton.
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

    public abstract class BaseUI : BaseListener, IUI
    {
        /// <summary>
        /// Event ids for Dispatch: every Show variant sends EVENT_SHOW and Hide sends EVENT_HIDE,
        /// each with this view as its argument.
        /// </summary>
        public const int EVENT_SHOW = 0;
        public const int EVENT_HIDE = 1;

        protected GameObject mObject;
        protected RectTransform mTransform;
        /// <summary>
        /// Non-null exactly while the view is modal; the Modal property is the only code that sets
        /// it.
        /// </summary>
        protected UIModal mModal;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseUI.BaseUI"/> class.
        /// </summary>
        public BaseUI()
        {
            // GetType gives the runtime subclass, so each derived view gets its own object,
            // created here with a null parent. PathInjection has to run after mObject is set,
            // because every lookup starts from its transform.
            this.mObject = UIResource.Instance.CreateUI(this.GetType(), null);
            this.mTransform = this.mObject.GetComponent<RectTransform>();
            this.PathInjection();
        }

        public BaseUI(GameObject parent)
        {
            this.mObject = UIResource.Instance.CreateUI(this.GetType(), parent);
            this.mTransform = this.mObject.GetComponent<RectTransform>();
            this.PathInjection();
        }

        /// <summary>
        /// Handles three cases for each attributed field. An array field with a non-empty Multiple
        /// gets the named children found under Path. Any other array field gets every direct child
        /// of the Path node. A non-array field gets a single node. Nodes that are not found become
        /// null.
        /// </summary>
        private void PathInjection()
        {
            // Type.GetFields does not return private fields declared in a base class, so private
            // attributed fields are filled only when declared on the runtime type itself.
            FieldInfo[] fields = this.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (FieldInfo info in fields)
            {
                object[] attributes = info.GetCustomAttributes(typeof(UIPathAttribute), true);
                if (attributes.Length == 0)
                    continue;

                UIPathAttribute attr = (UIPathAttribute)attributes[0];
                // Example: [UIPath("Panel", "A,B")] on a Button[] field looks up "Panel/A" and
                // "Panel/B" and stores their Button components in that order.
                if (attr.Multiple != string.Empty && info.FieldType.IsArray)
                {
                    string[] transformPath = attr.Multiple.Split(new char[] { ',' });
                    if (transformPath.Length == 0) continue;

                    object[] objects = new object[transformPath.Length];
                    // With Path "/", names are resolved directly under the root rather than as
                    // "//name".
                    if (attr.Path == "/")
                    {
                        if (info.FieldType.GetElementType() == typeof(GameObject))
                        {
                            for (int i = 0; i < transformPath.Length; i++)
                            {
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
                    else {
                        if (info.FieldType.GetElementType() == typeof(GameObject))
                        {
                            for (int i = 0; i < transformPath.Length; i++)
                            {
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

                    // The lookups produce an object[], so the values are copied into an array of
                    // the field's element type (for example Button[]), which SetValue needs for a
                    // typed array field.
                    Array instance = Array.CreateInstance(info.FieldType.GetElementType(), transformPath.Length);
                    Array.Copy(objects, instance, transformPath.Length);
                    info.SetValue(this, instance);
                }
                else if (info.FieldType.IsArray)
                {
                    // Iterating a Transform yields only direct children in sibling order, so
                    // grandchildren are not collected.
                    List<object> items = new List<object>();
                    // An empty Path on an array field gives a one-element array holding the root
                    // or the root's component.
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
                        Transform group = (attr.Path == "/") ? this.mObject.transform : this.mObject.transform.Find(attr.Path);
                        // If the Path node is not found, the field gets an empty array, not null.
                        if (group != null)
                        {
                            if (info.FieldType.GetElementType() == typeof(GameObject))
                            {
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
                    // For single fields, an empty Path and "/" both mean the root object itself.
                    Transform transform = (attr.Path == string.Empty || attr.Path == "/") ? this.mObject.transform : this.mObject.transform.Find(attr.Path);
                    if (info.FieldType == typeof(GameObject))
                    {
                        info.SetValue(this, (transform != null) ? transform.gameObject : null);
                    }
                    else {
                        info.SetValue(this, (transform != null) ? transform.GetComponent(info.FieldType) : null);
                    }
                }
            }
        }

        public GameObject Object
        {
            get { return this.mObject; }
        }

        public RectTransform Transform
        {
            get { return this.mTransform; }
        }

        /// <summary>
        /// Setting true creates the modal and moves this view to the end of its siblings, so it
        /// draws above siblings created earlier. Setting false destroys the modal. Setting the
        /// value it already has does nothing.
        /// </summary>
        public bool Modal
        {
            get { return this.mModal != null; }
            set
            {
                if (value && this.mModal == null)
                {
                    this.mModal = new UIModal();
                    this.mObject.transform.SetAsLastSibling();
                }
                else if (!value && this.mModal != null)
                {
                    this.mModal.Destory();
                    this.mModal = null;
                }
            }
        }

        /// <summary>
        /// activeSelf ignores whether a parent is inactive.
        /// </summary>
        public bool IsShow()
        {
            return this.mObject.activeSelf;
        }

        public virtual void Show()
        {
            this.mObject.SetActive(true);
            Dispatch(EVENT_SHOW, this);
        }

        public virtual void ShowTop()
        {
            this.mObject.transform.SetAsLastSibling();
            this.mObject.SetActive(true);
            Dispatch(EVENT_SHOW, this);
        }

        /// <summary>
        /// The Modal setter only reorders when it creates the modal, so the view is moved last
        /// again here to also raise a view that was already modal.
        /// </summary>
        public virtual void ShowModal()
        {
            this.Modal = true;
            this.mObject.transform.SetAsLastSibling();
            this.mObject.SetActive(true);
            Dispatch(EVENT_SHOW, this);
        }

        public virtual void Hide()
        {
            // GameObject uses Unity's overloaded null comparison, so after Destroy this check
            // fails and Hide does nothing.
            if (mObject != null)
            {
                this.mObject.SetActive(false);
                // Hiding tears the modal down, so a later plain Show brings the view back without
                // modality.
                this.Modal = false;
                Dispatch(EVENT_HIDE, this);
            }
        }

        public virtual void Toggle()
        {
            if (!this.mObject.activeSelf)
            {
                this.Show();
            }
            else
            {
                this.Hide();
            }
        }

        /// <summary>
        /// Listeners are removed before the object is destroyed. Fields holding BaseUI or
        /// BaseUIPanel values are then set to null without calling Destroy on those views.
        /// </summary>
        public virtual void Destroy()
        {
            this.RemoveListeners();
            UnityEngine.Object.DestroyImmediate(this.mObject);
            if (this.mModal != null)
            {
                this.mModal.Destory();
            }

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

        /// <summary>
        /// The handler is added to the BaseGame singleton, and Destroy does not remove it;
        /// RemoveOnUpdate has to be called with the same delegate.
        /// </summary>
        public void AddOnUpdate(BaseGame.UpdateCallback handler)
        {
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
        /// Coroutines run on the BaseGame instance rather than on this view's object, so
        /// deactivating mObject does not stop them.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return BaseGame.BaseGame.Instance.StartCoroutine(routine);
        }

        public new void StopCoroutine(IEnumerator routine)
        {
            BaseGame.BaseGame.Instance.StopCoroutine(routine);
        }
    }
}
