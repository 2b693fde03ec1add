// Stand-in for Unity's Input, Time, Cursor, Screen, QualitySettings, Application and Debug.
// Input is fed by the stand-in-only setters; their state is seen from the next frame on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> feedKeys = new HashSet<KeyCode>();
        /// <summary>
        /// Only buttons 0 to 2 are tracked, so asking for button 3 throws here; Unity also reads
        /// further mouse buttons.
        /// </summary>
        static readonly bool[] feedMouse = new bool[3];
        static readonly Dictionary<string, float> feedAxes = new Dictionary<string, float>();
        static Vector3 feedMousePosition;
        static Vector2 feedScroll;
        static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static HashSet<KeyCode> lastKeys = new HashSet<KeyCode>();
        static bool[] mouse = new bool[3];
        static bool[] lastMouse = new bool[3];
        static Dictionary<string, float> axes = new Dictionary<string, float>();

        public static void StubSetMousePosition(Vector3 p) { feedMousePosition = p; }
        public static void StubSetMouseButton(int button, bool down) { feedMouse[button] = down; }
        public static void StubSetAxis(string axis, float value) { feedAxes[axis] = value; }
        public static void StubSetScroll(Vector2 delta) { feedScroll = delta; }

        public static void StubSetKey(KeyCode key, bool down)
        {
            if (down)
            {
                feedKeys.Add(key);
            }
            else
            {
                feedKeys.Remove(key);
            }
        }

        internal static void NextFrame()
        {
            lastKeys = keys;
            keys = new HashSet<KeyCode>(feedKeys);
            lastMouse = mouse;
            mouse = (bool[])feedMouse.Clone();
            axes = new Dictionary<string, float>(feedAxes);
            mousePosition = feedMousePosition;
            mouseScrollDelta = feedScroll;
        }

        internal static void Clear()
        {
            feedKeys.Clear();
            Array.Clear(feedMouse, 0, 3);
            feedAxes.Clear();
            feedScroll = Vector2.zero;
            NextFrame();
            NextFrame();
        }

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta { get; private set; }
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !lastKeys.Contains(key);
        public static bool GetMouseButton(int b) => mouse[b];
        public static bool GetMouseButtonDown(int b) => mouse[b] && !lastMouse[b];
        public static bool GetMouseButtonUp(int b) => !mouse[b] && lastMouse[b];
        /// <summary>
        /// Any name that was never fed reads 0 here; Unity throws an ArgumentException for an axis
        /// that is not set up.
        /// </summary>
        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0f;
        public static bool anyKey => keys.Count > 0 || mouse.Any(m => m);
        public static bool anyKeyDown => keys.Except(lastKeys).Any() || Enumerable.Range(0, 3).Any(GetMouseButtonDown);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// This stub has no time scale, so this always equals deltaTime; in Unity the two differ
        /// whenever timeScale is not 1.
        /// </summary>
        public static float unscaledDeltaTime => deltaTime;
        public static float time { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
        }
    }

    public enum CursorMode
    {
        Auto = 0
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1
    }

    public static class Cursor
    {
        public static Texture2D texture { get; private set; }
        public static Vector2 hotspot { get; private set; }
        public static CursorLockMode lockState;

        public static void SetCursor(Texture2D tex, Vector2 hot, CursorMode mode)
        {
            texture = tex;
            hotspot = hot;
        }
    }

    public enum FullScreenMode
    {
        Windowed = 3
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; }

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }

        public static void SetResolution(int w, int h, FullScreenMode mode) => SetResolution(w, h, mode != FullScreenMode.Windowed);
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        LinuxPlayer = 13
    }

    public static class Application
    {
        static string persistent = Path.Combine(Path.GetTempPath(), "aquarium-stub", "persistent");

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(persistent);
                return persistent;
            }
        }

        /// <summary>
        /// This is always LinuxPlayer here, whatever the host is.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate = -1;
        public static string OpenedURL { get; private set; }
        public static bool QuitRequested { get; private set; }

        public static void StubSetPaths(string persistentPath)
        {
            persistent = persistentPath;
        }

        /// <summary>
        /// This only records the URL; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { OpenedURL = url; }

        public static void Quit()
        {
            QuitRequested = true;
            StubRuntime.Quit();
        }

        internal static void ClearQuit() { QuitRequested = false; }
    }

    public static class Debug
    {
        public static readonly List<string> Logged = new List<string>();

        static void Write(string kind, object message)
        {
            string line = kind + message;
            Logged.Add(line);
            Console.WriteLine(line);
        }

        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogException(Exception e) => Write("Exception: ", e);
    }
}
