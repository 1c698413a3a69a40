/*
 * Keeps one persistent audio controller that owns a playback channel for each SourceType. Awake
 * builds these channels from a Resources prefab and indexes them by the enum's integer value.
 * PlayAudio looks a key up in a clip table and plays a random clip from the matching group on that
 * source's channel. Gameplay tables come from the GlobalAudio added by LoadLevelAudio and removed
 * by UnloadLevelAudio; music and interface tables come from the UIAudio built in Awake. Music and
 * effects volumes start at 0.5, or at 0 when a stored mute flag is set, and setting either
 * property pushes the new value to the matching channels.
 */
using System;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Holds the first AudioManager whose Awake ran, because any later copy destroys itself before
    /// it assigns this.
    /// </summary>
    public static AudioManager Instance
    {
        get { return _instance; }
    }
    public float VolumeSFX
    {
        get { return _volumeSFX; }
        // Reading returns the last stored value, while setting also pushes the new value to every
        // effects channel.
        set { AdjustVolume(VolumeType.SFX, value); }
    }
    public float VolumeMusic
    {
        get { return _volumeMusic; }
        set { AdjustVolume(VolumeType.MUSIC, value); }
    }
    /// <summary>
    /// Null until LoadLevelAudio runs and null again after UnloadLevelAudio, and PlayAudio reads
    /// its tables for every gameplay source type, so those calls need a loaded level.
    /// </summary>
    private GlobalAudio _globalAudio;
    private UIAudio _uiAudio;
    private float _volumeSFX;
    private float _volumeMusic;
    /// <summary>
    /// Holds one channel per SourceType at the index equal to that enum value, so indexing with
    /// (int)source reaches the matching channel.
    /// </summary>
    private AudioManagerSource[] audioSources;
    private static AudioManager _instance;
    public enum VolumeType
    {
        MUSIC,
        SFX
    }
    /// <summary>
    /// The members must keep the default values 0 to N-1 because they index audioSources, and Awake
    /// sizes that array from Enum.GetValues, so an appended member gets its own channel.
    /// </summary>
    public enum SourceType
    {
        PLAYER_ACTION,
        PLAYER_AMBIENT,
        PLAYER_STATE,
        ENVIRONMENT,
        ENVIRONMENT_OBJECT,
        COLLECTIBLE,
        MATERIAL,
        POWERUP,
        MUSIC,
        USERINTERFACE,
        USERINTERFACEINGAME,
        FOOTSTEP,
        USERINTERFACETRANSITION
    }

    private void Awake()
    {
        // A second instance destroys its own object and returns before it touches any shared
        // state, so only the first instance keeps its channels.
        if (_instance)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;

        // A stored flag of 1 starts music silent, and any other value gives 0.5, including the
        // default 0 when the key is missing.
        if (PlayerPrefs.GetInt("musicMuted", 0) == 1)
        {
            _volumeMusic = 0f;
        }
        else
        {
           _volumeMusic = .5f;
        }

        if (PlayerPrefs.GetInt("SFXMuted", 0) == 1)
        {
            _volumeSFX = 0f;
        }
        else
        {
            _volumeSFX = .5f;
        }

        GameObject go;
        // initialize audio sources
        GameObject sourcePrefab = (GameObject)Resources.Load("Audio/AudioManagerSource", typeof(GameObject));
        // With the 13 members listed here, Awake makes 13 child channels named after the members,
        // for example "MUSIC_Source".
        audioSources = new AudioManagerSource[Enum.GetValues(typeof(SourceType)).Length];
        for (int i = 0; i < audioSources.Length; i++)
        {
            go = (GameObject)Instantiate(sourcePrefab);
            go.transform.parent = gameObject.transform;
            go.name = ((SourceType)i).ToString() + "_Source";
            audioSources[i] = go.GetComponent<AudioManagerSource>();
            // The music channel starts at the music volume and every other channel starts at the
            // effects volume.
            audioSources[i].AdjustVolume(i != (int)SourceType.MUSIC ? _volumeSFX : _volumeMusic);
        }
        
        // initialize UI audio
        GameObject uiAudioPrefab = (GameObject)Resources.Load("Audio/UI_Audio", typeof(GameObject));
        go = (GameObject)Instantiate(uiAudioPrefab);
        go.transform.parent = gameObject.transform;
        _uiAudio = go.GetComponent<UIAudio>();
        // UI audio is set up here, so music and interface sounds can play before any level audio
        // is loaded.
        _uiAudio.Initialize();
    }

    public void LoadLevelAudio()
    {
        GameObject go;
        // initialize Level Audio
        GameObject globalAudioPrefab = (GameObject)Resources.Load("Audio/Global_Audio", typeof(GameObject));
        go = (GameObject)Instantiate(globalAudioPrefab);
        go.transform.parent = gameObject.transform;
        _globalAudio = go.GetComponent<GlobalAudio>();
        _globalAudio.Initialize();
    }

    public void UnloadLevelAudio()
    {
        if (_globalAudio)
        {
            Destroy(_globalAudio.gameObject);
            _globalAudio = null;
        }
    }

    public void StopAllAudio()
    {
        for (int i = 0; i < audioSources.Length; i++)
        {
            audioSources[i].StopAudio();
        }
    }

    /// <summary>
    /// The int overload of Random.Range excludes its upper bound, so three clips give index 0, 1 or
    /// 2, each equally likely, and an empty array gives null.
    /// </summary>
    private AudioClip GetClip(AudioClip[] clips)
    {
        if (clips.Length > 0)
        {
            return clips[UnityEngine.Random.Range(0, clips.Length)];
        }

        return null;
    }

    /// <summary>
    /// A key missing from the selected table makes the method return with nothing played, while
    /// loop and pitch go to the channel unchanged.
    /// </summary>
    public void PlayAudio(SourceType source, string key, bool loop = false, float pitch = 1f)
    {
        AudioGroup group = null;
        switch (source)
        {
            case SourceType.PLAYER_ACTION:
                if (!_globalAudio.PlayerActionSFX.TryGetValue(key, out group))
                {
                    return;
                }
                break;
            case SourceType.PLAYER_AMBIENT:
                if (!_globalAudio.PlayerAmbientSFX.TryGetValue(key, out group))
                {
                    return;
                }
                break;
            case SourceType.PLAYER_STATE:
                if (!_globalAudio.PlayerStateSFX.TryGetValue(key, out group))
                {
                    return;
                }
                break;
            case SourceType.ENVIRONMENT:
                if (!_globalAudio.EnviroSFX.TryGetValue(key, out group))
                {
                    return;
                }
                break;
            case SourceType.ENVIRONMENT_OBJECT:
                if (!_globalAudio.ObstacleSFX.TryGetValue(key, out group))
                {
                    return;
                }
                break;
            case SourceType.COLLECTIBLE:
                if (!_globalAudio.CollectibleSFX.TryGetValue(key, out group))
                {
                    return;
                }
                break;
            case SourceType.MATERIAL:
                if (!_globalAudio.MaterialSFX.TryGetValue(key, out group))
                {
                    return;
                }
                break;
            case SourceType.POWERUP:
                if (!_globalAudio.PowerupSFX.TryGetValue(key, out group))
                {
                    return;
                }
                break;
            case SourceType.FOOTSTEP:
                if (!_globalAudio.FootstepSFX.TryGetValue(key, out group))
                {
                    return;
                }
                break;
            case SourceType.MUSIC:
                if (!_uiAudio.MusicSFX.TryGetValue(key, out group))
                {
                    return;
                }
                break;
            case SourceType.USERINTERFACE:
                if (!_uiAudio.UISFX.TryGetValue(key, out group))
                {
                    return;
                }
                break;
            case SourceType.USERINTERFACEINGAME:
                if (!_uiAudio.UIInGameSFX.TryGetValue(key, out group))
                {
                    return;
                }
                break;
            case SourceType.USERINTERFACETRANSITION:
                if (!_uiAudio.UITransitionSFX.TryGetValue(key, out group))
                {
                    return;
                }
                break;
            default:
                return;
        }

        // A group with null clips is skipped, but an empty array still reaches the channel with a
        // null clip from GetClip.
        if (group.clips != null)
        {
            audioSources[(int)source].PlayAudio(GetClip(group.clips), group.volume, loop, pitch);
        }
    }

    /// <summary>
    /// Pauses or resumes every channel except music, which stays under the control of
    /// PauseMusicAudio.
    /// </summary>
    public void PauseAudio(bool pause)
    {
        for (int i = 0; i < audioSources.Length; i++)
        {
            if (i != (int)SourceType.MUSIC)
            {
                audioSources[i].PauseAudio(pause);
            }
        }
    }

    public void PauseMusicAudio(bool pause)
    {
        for (int i = 0; i < audioSources.Length; i++)
        {
            if (i == (int)SourceType.MUSIC)
            {
                audioSources[i].PauseAudio(pause);
            }
        }
    }
 
    public void FadeAudio(SourceType source, float fade)
    {
        audioSources[(int)source].FadeAudio(fade);
    }

    public void StopAudio(SourceType source)
    {
        audioSources[(int)source].StopAudio();
    }

    /// <summary>
    /// Music changes only the music channel and SFX changes every other channel, so the two volumes
    /// stay independent, and the field is stored after the channels are updated.
    /// </summary>
    private void AdjustVolume(VolumeType t, float v)
    {
        switch (t)
        {
            case VolumeType.MUSIC:
                {
                    audioSources[(int)SourceType.MUSIC].AdjustVolume(v);
                    _volumeMusic = v;
                    break;
                }
            case VolumeType.SFX:
                {
                    for (int i = 0; i < audioSources.Length; i++)
                    {
                        if (i != (int)SourceType.MUSIC)
                        {
                            audioSources[i].AdjustVolume(v);
                        }
                    }

                    _volumeSFX = v;
                    break;
                }
        }
    }
}
