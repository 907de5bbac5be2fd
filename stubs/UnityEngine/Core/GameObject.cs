// Engine stand-in: game objects, their components, activation and the messages that follow from it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Models game objects that each own a list of components headed by their transform and keep
    /// their own active flag; activation, component lookups and messages are pushed down the
    /// transform tree to child objects.
    /// </summary>
    public sealed class GameObject : Object
    {
        readonly List<Component> mComponents = new List<Component>();
        Transform mTransform;
        internal bool mActiveSelf = true;
        internal bool mPlaceholder;
        internal bool mAsset;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, true) { }
        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0, true)
        {
            foreach (Type t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        internal GameObject(string name, bool rect, bool addToScene)
        {
            this.name = name;
            mTransform = rect ? new RectTransform() : new Transform();
            mTransform.mGameObject = this;
            mComponents.Add(mTransform);
            if (addToScene) Engine.AddRoot(this);
        }

        internal List<Component> Components { get { return mComponents; } }

        public Transform transform { get { return mTransform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return mActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (mAsset || mDestroyed) return false;
                for (Transform t = mTransform; t != null; t = t.parent)
                    if (!t.gameObject.mActiveSelf || t.gameObject.mAsset) return false;
                return true;
            }
        }
        public bool isStatic { get; set; }
        /// <summary>
        /// This always gives null, unlike Unity, where scene gives the Scene value that the object
        /// belongs to.
        /// </summary>
        public GameObject scene { get { return null; } }

        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value) return;
            bool wasActive = activeInHierarchy;
            mActiveSelf = value;
            bool nowActive = activeInHierarchy;
            if (wasActive != nowActive) PropagateActive(nowActive);
        }

        internal void PropagateActive(bool active)
        {
            if (!mActiveSelf) return;
            foreach (Component c in mComponents.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b == null) continue;
                if (active) b.OnBecameActive();
                else b.OnBecameInactive();
            }
            foreach (Transform child in mTransform.Children.ToArray())
                child.gameObject.PropagateActive(active);
        }

        /// <summary>Sends Awake and OnEnable to a freshly built tree, parents first.</summary>
        internal void WakeTree()
        {
            if (!activeInHierarchy) return;
            PropagateActive(true);
        }

        /// <summary>
        /// A name without a slash is matched only against active root objects here, whereas Unity
        /// searches the whole hierarchy for that name.
        /// </summary>
        public static GameObject Find(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string p = path.TrimStart('/');
            int slash = p.IndexOf('/');
            string rootName = slash < 0 ? p : p.Substring(0, slash);
            foreach (GameObject root in Engine.Roots())
            {
                if (root.name != rootName || !root.activeInHierarchy) continue;
                if (slash < 0) return root;
                Transform t = root.transform.FindExisting(p.Substring(slash + 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }
        /// <summary>
        /// A tag that is not defined gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in FindObjectsOfType<GameObject>())
                if (go.tag == tag) list.Add(go);
            return list.ToArray();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(mTransform is RectTransform))
            {
                RectTransform rt = new RectTransform();
                rt.mGameObject = this;
                mTransform.ReplaceWith(rt);
                mComponents[mComponents.IndexOf(mTransform)] = rt;
                mTransform = rt;
                return rt;
            }
            if (typeof(Transform).IsAssignableFrom(type)) return mTransform;
            Component c = AttachRaw(type);
            Behaviour b = c as Behaviour;
            if (b != null && activeInHierarchy) b.OnBecameActive();
            return c;
        }

        /// <summary>Attaches a component without sending it any message.</summary>
        internal Component AttachRaw(Type type)
        {
            if (type.IsAbstract || type.IsInterface) throw new ArgumentException("Cannot add an abstract component: " + type.Name);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.mGameObject = this;
            c.name = name;
            mComponents.Add(c);
            return c;
        }

        internal void RemoveComponent(Component c) { mComponents.Remove(c); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in mComponents)
                if (!c.mDestroyed && type.IsInstanceOfType(c)) return c;
            // On a placeholder object this creates, attaches and returns a missing concrete
            // component, unlike Unity, where GetComponent never adds anything.
            if (mPlaceholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface)
                return AddComponent(type);
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in mComponents)
                if (!c.mDestroyed && c.GetType().Name == type) return c;
            return null;
        }

        public T[] GetComponents<T>() { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c); }

        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in mComponents)
                if (!c.mDestroyed && type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy && !mAsset) return null;
            foreach (Component c in mComponents)
                if (!c.mDestroyed && type.IsInstanceOfType(c)) return c;
            foreach (Transform child in mTransform.Children)
            {
                Component found = child.gameObject.GetComponentInChildren(type, includeInactive);
                if (found != null) return found;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(typeof(T), includeInactive, list);
            return list.ToArray();
        }

        void CollectInChildren<T>(Type type, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !mActiveSelf) return;
            foreach (Component c in mComponents)
                if (!c.mDestroyed && type.IsInstanceOfType(c)) list.Add((T)(object)c);
            foreach (Transform child in mTransform.Children)
                child.gameObject.CollectInChildren(type, includeInactive, list);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = mTransform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponents<T>().Length > 0 ? t.gameObject.GetComponents<T>()[0] : default(T);
                if (found != null) return found;
            }
            return default(T);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in mComponents.ToArray())
                if (c is MonoBehaviour) Engine.Send(c, methodName, value);
        }

        public void BroadcastMessage(string methodName, object value = null)
        {
            SendMessage(methodName, value);
            foreach (Transform child in mTransform.Children.ToArray())
                child.gameObject.BroadcastMessage(methodName, value);
        }

        internal override void DestroyNow()
        {
            if (mDestroyed) return;
            bool active = activeInHierarchy;
            foreach (Transform child in mTransform.Children.ToArray())
                child.gameObject.DestroyNow();
            foreach (Component c in mComponents.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null && active && b.mEnabled) b.SendDisable();
                if (c is MonoBehaviour && ((MonoBehaviour)c).mAwoken) Engine.Send(c, "OnDestroy", null);
                c.mDestroyed = true;
                if (c is MonoBehaviour) ((MonoBehaviour)c).StopAllCoroutines();
            }
            if (mTransform.parent != null) mTransform.Detach();
            else Engine.RemoveRoot(this);
            mDestroyed = true;
        }
    }
}
