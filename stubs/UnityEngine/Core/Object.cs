// Engine stand-in: the base of every engine object, with the engine's null rule for destroyed objects.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Gives every engine object an id, a name and a destroyed flag, and makes a destroyed object
    /// compare equal to null. Destruction and cloning are built on these; cloning copies a whole
    /// object tree and remaps references inside it to the copies.
    /// </summary>
    public enum HideFlags { None = 0, HideInHierarchy = 1, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int sNextId = 1;
        readonly int mId = sNextId++;
        internal bool mDestroyed;
        string mName;

        public virtual string name { get { return mName; } set { mName = value; } }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return mId; }
        public override int GetHashCode() { return mId; }
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override string ToString() { return (mName ?? "") + " (" + GetType().Name + ")"; }

        static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.mDestroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(b, null)) return !IsAlive(a);
            if (ReferenceEquals(a, null)) return !IsAlive(b);
            return false;
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return IsAlive(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            Engine.QueueDestroy(obj, Time.time + t);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// The allowDestroyingAssets flag is ignored here, whereas Unity refuses to destroy an
        /// asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!IsAlive(obj)) return;
            obj.DestroyNow();
        }

        /// <summary>
        /// This does nothing here, unlike Unity, which keeps the target alive when a new scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        internal virtual void DestroyNow() { mDestroyed = true; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Instantiate((Object)original, parent, worldPositionStays);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original);
            Transform t = copy is GameObject ? ((GameObject)(Object)copy).transform : copy is Component ? ((Component)(Object)copy).transform : null;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return copy;
        }

        public static Object Instantiate(Object original) { return Instantiate(original, null, false); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Instantiate<Object>(original, position, rotation); }
        public static Object Instantiate(Object original, Transform parent) { return Instantiate(original, parent, false); }
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp != null) go = comp.gameObject;
            if (go == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                Cloner.CopyFields(original, copy, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            // worldPositionStays is not passed on here, whereas in Unity a true value keeps the
            // clone's world position under the new parent.
            GameObject clone = Cloner.CloneTree(go, parent);
            clone.name = go.name + "(Clone)";
            if (comp != null) return clone.GetComponent(comp.GetType());
            return clone;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject root in Engine.Roots())
                Collect(root, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found) where T : Object
        {
            if (!go.activeInHierarchy) return;
            if (go is T) found.Add((T)(Object)go);
            foreach (Component c in go.Components)
                if (c is T) found.Add((T)(Object)c);
            foreach (Transform child in go.transform.Children)
                Collect(child.gameObject, found);
        }
    }

    /// <summary>Deep copy of an object tree: components are copied field by field, and references into the copied tree point at the copies.</summary>
    static class Cloner
    {
        public static GameObject CloneTree(GameObject source, Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CreateShell(source, map);
            foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, map);
            if (parent != null) clone.transform.SetParent(parent, false);
            else Engine.AddRoot(clone);
            clone.WakeTree();
            return clone;
        }

        static GameObject CreateShell(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, source.transform is RectTransform, false);
            copy.mActiveSelf = source.mActiveSelf;
            copy.mPlaceholder = source.mPlaceholder;
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            Transform st = source.transform, ct = copy.transform;
            ct.CopyTransformValues(st);
            map[st] = ct;
            foreach (Component c in source.Components)
            {
                if (c is Transform) continue;
                Component cc = copy.AttachRaw(c.GetType());
                map[c] = cc;
            }
            foreach (Transform child in st.Children)
            {
                GameObject cchild = CreateShell(child.gameObject, map);
                cchild.transform.AttachTo(ct);
            }
            return copy;
        }

        static readonly Dictionary<Type, List<FieldInfo>> sFields = new Dictionary<Type, List<FieldInfo>>();

        static List<FieldInfo> FieldsOf(Type type)
        {
            List<FieldInfo> list;
            if (sFields.TryGetValue(type, out list)) return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    list.Add(f);
            }
            sFields[type] = list;
            return list;
        }

        public static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
        {
            target.name = source.name;
            if (source is Behaviour) ((Behaviour)target).mEnabled = ((Behaviour)source).mEnabled;
            foreach (FieldInfo f in FieldsOf(source.GetType()))
            {
                object value = f.GetValue(source);
                Object uo = value as Object;
                Object mapped;
                if (uo != null && map != null && map.TryGetValue(uo, out mapped)) value = mapped;
                else if (value is Events.UnityEventBase || (value != null && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    object fresh = Activator.CreateInstance(value.GetType());
                    if (value is System.Collections.IList && !(value is Events.UnityEventBase))
                        foreach (object item in (System.Collections.IList)value) ((System.Collections.IList)fresh).Add(item);
                    value = fresh;
                }
                f.SetValue(target, value);
            }
        }
    }
}
