// Stand-in for Unity's UnityEngine.Object: identity, fake null after Destroy, Instantiate (deep clone), Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName = "";
        [NonSerialized] readonly int instanceId = ++lastId;
        static int lastId;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o is null && destroyed;
        public override int GetHashCode() => instanceId;
        public override string ToString() => objectName + " (" + GetType().Name + ")";

        public static void Destroy(Object obj) => StubRuntime.Destroy(obj, 0f);

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.keepOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => FindObjectsOfType<T>(includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in StubRuntime.SceneObjects())
            {
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T g)
                {
                    found.Add(g);
                }
                foreach (Component c in go.components)
                {
                    if (c is T t && (includeInactive || !(c is Behaviour b) || b.enabled))
                    {
                        found.Add(t);
                    }
                }
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, true);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return Clone(original, go =>
            {
                if (parent != null)
                {
                    Vector3 p = go.transform.localPosition;
                    Quaternion r = go.transform.localRotation;
                    go.transform.SetParent(parent, false);
                    if (worldPositionStays)
                    {
                        go.transform.SetPositionAndRotation(p, r);
                    }
                }
            });
        }

        static T Clone<T>(T original, Action<GameObject> place) where T : Object
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // MemberwiseClone also copies the readonly instance id, so this shallow copy
                // returns the same hash code as its original, whereas Unity gives every
                // instantiated object a new instance ID.
                T copy = (T)original.MemberwiseClone();
                copy.objectName = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            StubRuntime.Suspend();
            GameObject clone;
            try
            {
                clone = CloneTree(source, map);
                clone.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map.ToList())
                {
                    if (pair.Key is Component c)
                    {
                        Cloner.CopyFields(c, (Component)pair.Value, map);
                    }
                }
                place(clone);
            }
            finally
            {
                StubRuntime.Resume();
            }
            StubRuntime.Awaken(clone);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            if (source.transform is RectTransform)
            {
                go.AddComponent<RectTransform>();
            }
            go.layer = source.layer;
            go.tag = source.tag;
            go.SetActiveRaw(source.activeSelf);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    map[c] = go.AddComponent(c.GetType());
                }
            }
            foreach (Transform child in source.transform)
            {
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }
    }

    // Copies what Unity serializes when it clones: public and [SerializeField] fields of the project's types,
    // every field of the stand-ins' own types; references into the cloned hierarchy point at the clone's parts.
    static class Cloner
    {
        static readonly Assembly stubs = typeof(Cloner).Assembly;

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly)
                    {
                        continue;
                    }
                    if (t.Assembly == stubs || f.IsPublic || f.IsDefined(typeof(SerializeField)))
                    {
                        yield return f;
                    }
                }
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                if (Copy(f.GetValue(from), map, 0, out object v))
                {
                    f.SetValue(to, v);
                }
            }
        }

        static bool Copy(object value, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = value;
            switch (value)
            {
                case null:
                case string _:
                    return true;
                case Object o:
                    if (map.TryGetValue(o, out Object m))
                    {
                        result = m;
                    }
                    return true;
                case Delegate _:
                    return false;
            }
            Type t = value.GetType();
            if (t.IsValueType)
            {
                return true;
            }
            if (depth > 8)
            {
                return false;
            }
            if (value is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    Copy(a.GetValue(i), map, depth + 1, out object e);
                    na.SetValue(e, i);
                }
                result = na;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)value)
                {
                    Copy(e, map, depth + 1, out object ne);
                    nl.Add(ne);
                }
                result = nl;
                return true;
            }
            if (t.IsDefined(typeof(SerializableAttribute)) || t.Assembly == stubs)
            {
                object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true)
                    : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                foreach (FieldInfo f in Fields(t))
                {
                    if (Copy(f.GetValue(value), map, depth + 1, out object v))
                    {
                        f.SetValue(copy, v);
                    }
                }
                result = copy;
                return true;
            }
            return false;
        }
    }
}
