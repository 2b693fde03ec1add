// Stand-in for Unity's player loop (not Unity API): the object registry, lifecycle calls, the frame step,
// coroutines, deferred Destroy and scene loading. Tests and the example drive the game through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class StubRuntime
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(Object obj, float at)> toDestroy = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static int suspended;
        static bool inFrame;
        static string pendingScene;

        public static int Frame { get; private set; }
        public static readonly List<Exception> Errors = new List<Exception>();
        public static event Action Resetting;

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        // Keeps a GameObject and its children out of the scene, as a prefab asset is.
        public static T MakePrefab<T>(T obj) where T : Object
        {
            GameObject go = obj as GameObject ?? (obj as Component).gameObject;
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.isPrefab = true;
            }
            return obj;
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static IEnumerable<GameObject> SceneObjects() => objects.Where(g => !g.isPrefab && !g.destroyed).ToList();

        static IEnumerable<MonoBehaviour> Behaviours() => SceneObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[(type, name)] = m;
            }
            return m;
        }

        static void Call(MonoBehaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name);
            if (m == null)
            {
                return;
            }
            try
            {
                if (m.Invoke(b, null) is IEnumerator routine)
                {
                    b.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogException(e);
        }

        internal static void Suspend() { suspended++; }
        internal static void Resume() { suspended--; }

        static IEnumerable<Behaviour> BehavioursIn(GameObject go) => go.GetComponentsInChildren<Behaviour>(true);

        internal static void Awaken(GameObject root)
        {
            if (suspended > 0)
            {
                return;
            }
            foreach (MonoBehaviour b in BehavioursIn(root).OfType<MonoBehaviour>().ToList())
            {
                Wake(b);
            }
        }

        static void Wake(MonoBehaviour b)
        {
            if (b.awoken || b.destroyed || !b.gameObject.activeInHierarchy)
            {
                return;
            }
            b.awoken = true;
            Call(b, "Awake");
            if (b.isActiveAndEnabled && !b.destroyed)
            {
                Call(b, "OnEnable");
            }
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour b && suspended == 0)
            {
                Wake(b);
            }
        }

        internal static List<Behaviour> EnabledIn(GameObject go) => BehavioursIn(go).Where(b => b.isActiveAndEnabled).ToList();

        internal static void ActiveChanged(GameObject go, List<Behaviour> wereOn)
        {
            foreach (Behaviour b in BehavioursIn(go).ToList())
            {
                MonoBehaviour mb = b as MonoBehaviour;
                if (mb == null)
                {
                    continue;
                }
                bool on = b.isActiveAndEnabled;
                if (wereOn.Contains(b) && !on)
                {
                    mb.StopAllCoroutines();
                    if (mb.awoken)
                    {
                        Call(mb, "OnDisable");
                    }
                }
                else if (!wereOn.Contains(b) && mb.gameObject.activeInHierarchy && suspended == 0)
                {
                    if (!mb.awoken)
                    {
                        Wake(mb);
                    }
                    else if (on)
                    {
                        Call(mb, "OnEnable");
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b is MonoBehaviour mb && mb.awoken && mb.gameObject.activeInHierarchy)
            {
                Call(mb, b.enabled ? "OnEnable" : "OnDisable");
            }
        }

        internal static void ParentChanged(GameObject go)
        {
            Transform p = go.transform.parent;
            if (p != null && p.gameObject.isPrefab != go.isPrefab)
            {
                MakePrefabState(go, p.gameObject.isPrefab);
            }
        }

        static void MakePrefabState(GameObject go, bool prefab)
        {
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.isPrefab = prefab;
            }
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (!(obj is null) && !obj.destroyed)
            {
                toDestroy.Add((obj, Time.time + delay));
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform)
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToList())
                {
                    DestroyComponent(c, go.activeInHierarchy);
                }
                go.destroyed = true;
                go.transform.parent?.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c is MonoBehaviour b && b.awoken)
            {
                b.StopAllCoroutines();
                if (active && b.enabled)
                {
                    Call(b, "OnDisable");
                }
                Call(b, "OnDestroy");
            }
            c.destroyed = true;
        }

        internal static void Advance(Coroutine co)
        {
            co.waitFor = null;
            co.endOfFrame = false;
            co.waitUntil = float.NegativeInfinity;
            while (co.stack.Count > 0 && !co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    more = false;
                    co.stack.Clear();
                    break;
                }
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        co.waitUntil = Time.time + w.seconds;
                        break;
                    case WaitForEndOfFrame _:
                        co.endOfFrame = true;
                        break;
                    case Coroutine other:
                        co.waitFor = other;
                        break;
                    default:
                        co.waitUntil = Time.time + 1e-6f;
                        break;
                }
                return;
            }
            co.done = true;
            co.owner.coroutines.Remove(co);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                foreach (Coroutine co in b.coroutines.ToList())
                {
                    if (co.done || b.destroyed || !b.gameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    bool ready = endOfFrame ? co.endOfFrame : !co.endOfFrame && (co.waitFor != null ? co.waitFor.done : Time.time >= co.waitUntil);
                    if (ready)
                    {
                        Advance(co);
                    }
                }
            }
        }

        // Runs one frame of the player loop with the given deltaTime.
        public static void Step(float deltaTime)
        {
            // A frame here calls only Start, Update, LateUpdate and OnGUI. No FixedUpdate phase
            // runs, whereas Unity calls FixedUpdate on its fixed physics step. OnGUI also runs
            // once per frame here, where Unity may call it several times per frame for its GUI
            // events.
            inFrame = true;
            Frame++;
            Time.Advance(deltaTime);
            Input.NextFrame();
            foreach (MonoBehaviour b in Behaviours())
            {
                if (!b.started && b.awoken && b.isActiveAndEnabled && !b.destroyed)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            Phase("Update");
            RunCoroutines(false);
            Phase("LateUpdate");
            Phase("OnGUI");
            RunCoroutines(true);
            foreach ((Object obj, float at) in toDestroy.ToList())
            {
                if (at <= Time.time)
                {
                    toDestroy.Remove((obj, at));
                    DestroyNow(obj);
                }
            }
            inFrame = false;
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        static void Phase(string name)
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.started && b.isActiveAndEnabled && !b.destroyed)
                {
                    Call(b, name);
                }
            }
        }

        // Runs the given number of seconds of frames at a fixed step.
        public static void Run(float seconds, float step = 1f / 30f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += step)
            {
                Step(step);
            }
        }

        public static void LoadScene(string name)
        {
            // Called outside a Step, the scene is swapped at once, whereas Unity's
            // SceneManager.LoadScene finishes loading in the next frame. Called inside a Step, the
            // load waits until the end of that Step.
            if (inFrame)
            {
                pendingScene = name;
                return;
            }
            if (!scenes.TryGetValue(name, out Action build))
            {
                throw new ArgumentException("Scene '" + name + "' is not registered.");
            }
            foreach (GameObject go in SceneObjects().Where(g => g.transform.parent == null && !g.keepOnLoad))
            {
                DestroyNow(go);
            }
            int before = objects.Count;
            Suspend();
            try
            {
                build();
            }
            finally
            {
                Resume();
            }
            foreach (GameObject go in objects.Skip(before).Where(g => g.transform.parent == null).ToList())
            {
                Awaken(go);
            }
        }

        internal static void Quit()
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.awoken)
                {
                    Call(b, "OnApplicationQuit");
                }
            }
        }

        // Clears every object, pending destroy, input and clock, for a fresh start.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList())
            {
                DestroyNow(go);
            }
            objects.Clear();
            toDestroy.Clear();
            Errors.Clear();
            pendingScene = null;
            Frame = 0;
            Time.Advance(-Time.time);
            Time.deltaTime = 0;
            Input.Clear();
            Screen.SetResolution(1920, 1080, false);
            Application.targetFrameRate = -1;
            Application.ClearQuit();
            Resetting?.Invoke();
        }
    }
}
