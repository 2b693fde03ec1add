// Stand-in for Unity's immediate-mode GUILayout: draws nothing; a button reports the click a test fed it.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUILayout
    {
        static readonly HashSet<string> clicks = new HashSet<string>();
        public static readonly List<string> Shown = new List<string>();

        // Stand-in only: the next Button with this text reports a click.
        public static void StubClick(string text) { clicks.Add(text); }

        public static void BeginArea(Rect area) { Shown.Clear(); }
        public static void EndArea() { }

        public static bool Button(string text)
        {
            Shown.Add(text);
            return clicks.Remove(text);
        }
    }
}
