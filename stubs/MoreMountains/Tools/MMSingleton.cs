// Stand-in for MoreMountains Tools' MMSingleton<T> and MMPersistentSingleton<T>: Instance (and Current)
// return the scene's one, found with FindObjectOfType or created on a new GameObject; the persistent one
// survives scene loads and a later copy destroys itself in Awake.
using UnityEngine;

namespace MoreMountains.Tools
{
    public class MMSingleton<T> : MonoBehaviour where T : Component
    {
        protected static T _instance;

        public static T Current => Instance;

        public static T Instance => _instance = SingletonLookup.Find(_instance);

        protected virtual void Awake()
        {
            _instance = this as T;
        }
    }

    public class MMPersistentSingleton<T> : MonoBehaviour where T : Component
    {
        protected static T _instance;

        public static T Instance => _instance = SingletonLookup.Find(_instance);

        protected virtual void Awake()
        {
            if (_instance == null)
            {
                _instance = this as T;
            }
            if (_instance != this)
            {
                Destroy(gameObject);
                return;
            }
            DontDestroyOnLoad(gameObject);
        }
    }

    static class SingletonLookup
    {
        // The one already known, else the scene's one, else a new one.
        internal static T Find<T>(T known) where T : Component
        {
            if (known == null)
            {
                known = Object.FindObjectOfType<T>();
            }
            return known != null ? known : new GameObject(typeof(T).Name + "_AutoCreated").AddComponent<T>();
        }
    }
}
