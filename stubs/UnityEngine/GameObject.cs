// Stand-in for Unity's GameObject, Component, Behaviour and MonoBehaviour (lifecycle driven by StubRuntime).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool keepOnLoad;
        [NonSerialized] internal bool isPrefab;
        [NonSerialized] bool active = true;
        [NonSerialized] Transform tf;
        public int layer;
        public string tag = "Untagged";

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            tf = new Transform();
            Attach(tf);
            StubRuntime.Register(this);
            foreach (Type t in types)
            {
                AddComponent(t);
            }
        }

        void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        public Transform transform => tf;
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !isPrefab && !destroyed && (tf.parent == null || tf.parent.gameObject.activeInHierarchy);

        internal void SetActiveRaw(bool value) { active = value; }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            List<Behaviour> wereOn = StubRuntime.EnabledIn(this);
            active = value;
            StubRuntime.ActiveChanged(this, wereOn);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type t)
        {
            // Asking for a second Transform returns the existing one here, whereas Unity refuses
            // to add it and returns null. Adding a RectTransform swaps it in for the Transform, as
            // Unity does.
            if (t == typeof(Transform) || t == typeof(RectTransform))
            {
                if (t == typeof(RectTransform) && !(tf is RectTransform))
                {
                    RectTransform rt = new RectTransform();
                    rt.CopyFrom(tf);
                    components[components.IndexOf(tf)] = rt;
                    rt.go = this;
                    tf = rt;
                }
                return tf;
            }
            Component c = (Component)Activator.CreateInstance(t, true);
            Attach(c);
            foreach (RequireComponent req in t.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type r in new[] { req.m_Type0, req.m_Type1 })
                {
                    if (r != null && GetComponent(r) == null)
                    {
                        AddComponent(r);
                    }
                }
            }
            StubRuntime.Added(c);
            return c;
        }

        public T GetComponent<T>() => tf.GetComponent<T>();
        public Component GetComponent(Type t) => tf.GetComponent(t);
        public T[] GetComponents<T>() => tf.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => tf.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => tf.GetComponentsInChildren<T>(includeInactive);
        public bool TryGetComponent<T>(out T component) => tf.TryGetComponent(out component);

        /// <summary>
        /// Only the exact name is compared here; Unity also reads a name containing '/' as a path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => StubRuntime.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go?.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.tag == t;

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type t) => go.components.FirstOrDefault(c => t.IsInstanceOfType(c) && !c.destroyed);
        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }
        public T[] GetComponents<T>() => go.components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeSelf)
            {
                return;
            }
            found.AddRange(t.gameObject.components.OfType<T>());
            foreach (Transform child in t)
            {
                Collect(child, includeInactive, found);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default;
        }

        public T[] GetComponentsInParent<T>()
        {
            List<T> found = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
            {
                found.AddRange(t.GetComponents<T>());
            }
            return found.ToArray();
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                StubRuntime.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && gameObject.activeInHierarchy;
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal float waitUntil;
        internal bool endOfFrame;
        internal Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
        [NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // The coroutine starts even if the object is inactive; Unity logs an error for an
            // inactive object and starts nothing.
            Coroutine co = new Coroutine(this, routine);
            coroutines.Add(co);
            StubRuntime.Advance(co);
            return co;
        }

        public void StopCoroutine(Coroutine co)
        {
            if (co != null)
            {
                co.done = true;
                coroutines.Remove(co);
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                StopCoroutine(co);
            }
        }
    }
}
