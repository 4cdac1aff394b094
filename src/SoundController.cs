/*
 * Plays one-shot sounds and fades background music through static calls on the instance set in
 * Awake. PlaySound starts the AudioSource at the enum's index in soundClips; SwitchMusic and
 * StopMusic only pick the wanted track, and Update eases each track's volume every frame toward
 * musicVolume for that track and zero for the rest.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Pool;

public class SoundController : MonoBehaviour
{
    public enum SoundType
    {
        RewardCelebrate,
        ClockTicking,
        VoteUp,
        VoteDown,
        
        ButtonBack,
        ButtonConfirm,
        ButtonChoose,
        ButtonUpload,

        RewindPopup,
        WindowShow,
        WindowHide,
        AlertPopup,
        TimeAlert,
    }

    public enum MusicType
    {
        Lobby,
        Gaming,
        Rewinding,
    }


    static SoundController controller;

    [SerializeField] List<AudioSource> musics;
    /// <summary>
    /// SmoothDamp velocity per track, kept between frames and built on the first Update to match
    /// musics.
    /// </summary>
    List<float> musicVolumeDamps;
    [SerializeField] List<AudioSource> soundClips;
    [SerializeField] float soundVolume;
    [SerializeField] float musicVolume;

    int currentMusicIndex;

    public static void PlaySound(SoundType sound)
    {
        if(controller == null)
        {
            return;
        }
        
        // soundClips must be ordered like SoundType, since the enum value is the index.
        controller.soundClips[(int)sound].Play();
    }

    public static void SwitchMusic(MusicType music)
    {
        if (controller == null)
        {
            return;
        }

        controller.currentMusicIndex = (int)music;
    }

    public static void StopMusic()
    {
        if (controller == null)
        {
            return;
        }

        // -1 matches no track, so every track fades out.
        controller.currentMusicIndex = -1;
    }

    private void Update()
    {
        var volumes = CollectionPool<List<float>,float>.Get();
        foreach (var s in musics)
        {
            volumes.Add(s.volume);
        }

        if(musicVolumeDamps == null)
        {
            musicVolumeDamps = new List<float>(volumes.Count);
            for(int i = 0; i < volumes.Count; ++i)
            {
                // Every track starts at rest.
                musicVolumeDamps.Add(0);
            }
        }

        for(int i = 0; i < volumes.Count; ++i)
        {
            float dt = Time.unscaledDeltaTime;

            float velocity = musicVolumeDamps[i];
            float target = i == currentMusicIndex ? musicVolume : 0;

            float newVolume;
            // Near silence on both sides snaps to zero, so the fade ends instead of creeping
            // toward it.
            if (target <= 0.025f && volumes[i] <= 0.025f)
            {
                newVolume = 0;
            }
            else
            {
                // 0.5 s smoothing on unscaled time, so fades continue while the time scale is 0.
                newVolume = Mathf.SmoothDamp(volumes[i], target, ref velocity,
                 0.5f, float.PositiveInfinity, dt);
            }
            musicVolumeDamps[i] = velocity;

            volumes[i] = newVolume;
            musics[i].volume = newVolume;
            // Quiet tracks are disabled; a chosen track still rises because its volume keeps being
            // set.
            musics[i].enabled = newVolume > 0.025f;
        }
        CollectionPool<List<float>, float>.Release(volumes);
    }

    private void Awake()
    {
        controller = this;
        currentMusicIndex = -1;
    }

    private void OnDestroy()
    {
        controller = null;
    }
}
