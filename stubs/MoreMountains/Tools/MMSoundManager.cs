// Stand-in for MoreMountains Tools' MMSoundManager events and play options: no audio; Trigger hands what
// it is given to the listeners registered with Register (a play listener may return the AudioSource used).
using UnityEngine;

namespace MoreMountains.Tools
{
    /// <summary>
    /// Holds only the track enum here. The asset's MMSoundManager is a component that listens for
    /// these events and plays the clips, so here a Trigger with no listener registered plays
    /// nothing and returns null.
    /// </summary>
    public static class MMSoundManager
    {
        public enum MMSoundManagerTracks { Music, Sfx, UI }
    }

    public struct MMSoundManagerPlayOptions
    {
        public MMSoundManager.MMSoundManagerTracks MmSoundManagerTrack;
        public int ID;
        public float Volume;
        public float Pitch;
        public bool Loop;
        public AudioSource RecycleAudioSource;

        public static MMSoundManagerPlayOptions Default => new MMSoundManagerPlayOptions
        {
            MmSoundManagerTrack = MMSoundManager.MMSoundManagerTracks.Sfx,
            Volume = 1f,
            Pitch = 1f
        };
    }

    public struct MMSoundManagerSoundPlayEvent
    {
        public delegate AudioSource Delegate(AudioClip clip, MMSoundManagerPlayOptions options);

        private static event Delegate OnEvent;

        public static void Register(Delegate callback) => OnEvent += callback;
        public static void Unregister(Delegate callback) => OnEvent -= callback;
        public static AudioSource Trigger(AudioClip clip, MMSoundManagerPlayOptions options) => OnEvent?.Invoke(clip, options);
    }

    public enum MMSoundManagerSoundControlEventTypes { Stop }

    public struct MMSoundManagerSoundControlEvent
    {
        public delegate void Delegate(MMSoundManagerSoundControlEventTypes eventType, int soundID);

        private static event Delegate OnEvent;

        public static void Register(Delegate callback) => OnEvent += callback;
        public static void Unregister(Delegate callback) => OnEvent -= callback;
        public static void Trigger(MMSoundManagerSoundControlEventTypes eventType, int soundID) => OnEvent?.Invoke(eventType, soundID);
    }
}
