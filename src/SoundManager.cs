/*
 * Wraps MMSoundManager events for one background-music track and for one-shot effects. Music
 * always uses ID 100 and keeps the returned AudioSource, so later calls can reuse it or skip
 * restarting the same clip. Effects go to the Sfx track at volume 1 or to the UI track at volume
 * 0.3 by default. The int overloads pick clips from SeList.
 */
using System.Collections.Generic;
using MoreMountains.Tools;
using UnityEngine;

public class SoundManager : MMSingleton<SoundManager>
{
    /// <summary>
    /// The source returned by the last music play. Passing it back as RecycleAudioSource reuses it.
    /// </summary>
    private AudioSource SoloBGMRecycleSource;
    private List<AudioSource> SERecycleSource;

    public List<AudioClip> SeList = new List<AudioClip>();
    public List<AudioClip> BgmList = new List<AudioClip>();

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void PlaySoloMusic(AudioClip BGM,MMSoundManagerPlayOptions option)
    {
        // Fixed ID so that the stop events below only hit the music played here.
        int bgmID = 100;

        option.ID = bgmID;
        option.MmSoundManagerTrack = MMSoundManager.MMSoundManagerTracks.Music;
        // Caller values for ID, track, volume and pitch are overwritten, so only the other option
        // fields take effect.
        option.Volume = 0.2f;
        option.Pitch = 1f;

        if(SoloBGMRecycleSource != null)
        {
            option.RecycleAudioSource = SoloBGMRecycleSource;
            // Reactivated before the same-clip check, so an early return still leaves the source's
            // object active.
            if (!SoloBGMRecycleSource.gameObject.activeSelf)
            {
                SoloBGMRecycleSource.gameObject.SetActive(true);
            }

            // Clips are compared by name, so a different asset with the same name also counts as
            // already playing.
            if(BGM != null && SoloBGMRecycleSource.clip.name == BGM.name)
            {
                return;
            }
        }

        if(BGM != null)
        {
            MMSoundManagerSoundControlEvent.Trigger(MMSoundManagerSoundControlEventTypes.Stop, bgmID);

            SoloBGMRecycleSource = MMSoundManagerSoundPlayEvent.Trigger(BGM, option);
        }
        else
        {
            // A null clip only stops the music. The stored source is kept for the next play.
            MMSoundManagerSoundControlEvent.Trigger(MMSoundManagerSoundControlEventTypes.Stop, bgmID);
        }

    }

    /// <summary>
    /// Unlike PlaySoloMusic, this keeps the caller's track and volume, does not stop the current
    /// music, and does not skip an already-playing clip.
    /// </summary>
    public void ControlSoloMusic(AudioClip BGM, MMSoundManagerPlayOptions option)
    {
        int bgmID = 100;

        option.ID = bgmID;
        if (SoloBGMRecycleSource != null)
        {
            option.RecycleAudioSource = SoloBGMRecycleSource;
        }
        SoloBGMRecycleSource = MMSoundManagerSoundPlayEvent.Trigger(BGM, option);
    }

    public void StopSoloMusic()
    {
        int bgmID = 100;
        MMSoundManagerSoundControlEvent.Trigger(MMSoundManagerSoundControlEventTypes.Stop, bgmID);
    }

    /// <summary>
    /// Indexes SeList directly. An id outside 0..Count−1 throws ArgumentOutOfRangeException.
    /// </summary>
    public void PlaySfx(int id)
    {
        PlaySfx(SeList[id], 1f);
    }

    public void PlaySfx(AudioClip SE, float volume = 1f)
    {
        MMSoundManagerPlayOptions option = MMSoundManagerPlayOptions.Default;
        // All default effects share ID 50, so a stop by ID 50 affects every effect sent this way.
        option.ID = 50;
        option.MmSoundManagerTrack = MMSoundManager.MMSoundManagerTracks.Sfx;
        option.Loop = false;
        option.Volume = volume;

        MMSoundManagerSoundPlayEvent.Trigger(SE, option);
    }

    /// <summary>
    /// Takes a caller-chosen ID so that one effect can be controlled on its own.
    /// </summary>
    public void PlaySfxID(AudioClip SE, int id, float volume = 1f)
    {
        MMSoundManagerPlayOptions option = MMSoundManagerPlayOptions.Default;
        option.ID = id;
        option.MmSoundManagerTrack = MMSoundManager.MMSoundManagerTracks.Sfx;
        option.Loop = false;
        option.Volume = volume;

        MMSoundManagerSoundPlayEvent.Trigger(SE, option);
    }

    public void PlaySe(int id)
    {
        // Uses the 0.3 default volume, whereas PlaySfx(int) passes 1.
        PlaySe(SeList[id]);
    }

    public void PlaySe(AudioClip SE, float volume = 0.3f)
    {
        MMSoundManagerPlayOptions option = MMSoundManagerPlayOptions.Default;
        option.ID = 50;
        option.MmSoundManagerTrack = MMSoundManager.MMSoundManagerTracks.UI;
        option.Loop = false;
        option.Volume = volume;

        MMSoundManagerSoundPlayEvent.Trigger(SE, option);
    }

    public void PlaySeID(AudioClip SE, int id, float volume = 0.3f)
    {
        MMSoundManagerPlayOptions option = MMSoundManagerPlayOptions.Default;
        option.ID = id;
        option.MmSoundManagerTrack = MMSoundManager.MMSoundManagerTracks.UI;
        option.Loop = false;
        option.Volume = volume;

        MMSoundManagerSoundPlayEvent.Trigger(SE, option);
    }
}
