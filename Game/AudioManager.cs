/*
 * Plays clips at world positions on pooled AudioSource objects, scaling each by the saved sound
 * volume and an optional per-clip multiplier. Start loads the saved volumes, starts the pool and
 * builds a clip-to-settings lookup from the inspector list. Every PlaySoundAtPos overload ends in
 * the single-clip, looping version. While in game, LateUpdate hands finished sources back to the
 * pool, and the static SetVolume saves a new volume and reapplies it to every pooled source.
 */
using System;
using System.Collections.Generic;
using Valbezo;
using Valbezo.Game;
using UnityEngine;

using Random = UnityEngine.Random;

public class AudioManager : MonoBehaviour, IAudioManager
{
    [SerializeField]
    private Pool audioSourcePool;

    [SerializeField]
    private List<AudioConfiguration> _audioConfig;

    /// <summary>
    /// Filled from _audioConfig in Start; clips without an entry play at the plain sound volume.
    /// </summary>
    private Dictionary<AudioClip, AudioParam> _audioConfigDic = new Dictionary<AudioClip, AudioParam>();

    /// <summary>
    /// Both start at 1 and keep that value when no setting has been stored.
    /// </summary>
    private Single _soundVolume = 1f;
    private Single _musicVolume = 1f;

    private void OnDestroy()
    {
        CavemenSingleton.AudioManagerInstance = null;
    }

    void Awake()
    {
        // Instance reads this registration, so SetVolume refreshes live sources only while a
        // manager exists between Awake and OnDestroy.
        CavemenSingleton.AudioManagerInstance = this;
        AudioManagerHelper.SetAudioManager( this );
    }

    public static AudioManager Instance
    {
        get { return CavemenSingleton.AudioManagerInstance; }
    }

    void Start()
    {
        Single val;
        Boolean success = UserSettings.Instance.GetStoredValue(EEnvDict.Options, "SoundVolume", out val);
        if (success)
        {
            _soundVolume = val;
        }

        success = UserSettings.Instance.GetStoredValue(EEnvDict.Options, "MusicVolume", out val);
        if (success)
        {
            _musicVolume = val;
        }

        audioSourcePool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction,
                              DisposeAudioSource);

        foreach (AudioConfiguration audioConfiguration in _audioConfig)
        {
            // Dictionary.Add throws if the same clip appears twice in the list.
            _audioConfigDic.Add(audioConfiguration.audioClip, audioConfiguration.audioParam);
        }
    }

    public AudioSource PlaySoundAtPos( List< AudioClip > clipList , Vector3 position )
    {
        if( clipList.Count > 0 )
        {
            // Integer Random.Range excludes its upper bound, so a list of 3 clips picks index 0, 1
            // or 2; an empty list returns null without touching the pool.
            return PlaySoundAtPos( clipList[ Random.Range( 0 , clipList.Count ) ] , position , false );
        }
        return null;
    }

    public AudioSource PlaySoundAtPos( List< AudioClip > clipList , Vector3 position , Boolean loop )
    {
        if( clipList.Count > 0 )
        {
            return PlaySoundAtPos( clipList[ Random.Range( 0 , clipList.Count ) ] , position , loop );
        }
        return null;
    }

    public AudioSource PlaySoundAtPos(AudioClip clip, Vector3 position, Boolean loop)
    {
        GameObject currentSourceGameObject = audioSourcePool.GetInstance();

        if (clip == null)
        {
            Debug.LogError("[AudioManager][PlaySoundAtPos] Trying to play an audioclip but it's null...");
            return null;
        }

        if (currentSourceGameObject)
        {
            AudioSource currentSource = currentSourceGameObject.GetComponent<AudioSource>();

            currentSourceGameObject.transform.position = position;
            currentSource.clip = clip;
            currentSource.loop = loop;

            // Final volume is the sound volume times the clip's modifier, e.g. 0.8 with a modifier
            // of 0.5 gives 0.4; RefreshVolume applies the same rule later.
            currentSource.volume = _soundVolume;

            if (_audioConfigDic.ContainsKey(clip))
            {
                currentSource.volume *= _audioConfigDic[clip].volumeModifier;
            }

            currentSource.Play();

            return currentSource;
        }
        return null;
    }

    public AudioSource PlaySoundAtPos(AudioClip clip, Vector3 position)
    {
        return PlaySoundAtPos(clip, position, false);
    }

    private void DisposeAudioSource( GameObject go )
    {
        // Reparenting keeps returned sources under the manager's transform.
        go.transform.parent = gameObject.transform;
        Pool.DeactivateBasicFunction( go );
    }

    void LateUpdate()
    {
        if (CavemenSingleton.InGameFlow.InGame)
        {
            // The predicate selects pooled objects whose AudioSource has stopped; a looping source
            // keeps isPlaying true until it is stopped.
            audioSourcePool.DisposeAll(delegate(GameObject p) { return !p.GetComponent<AudioSource>().isPlaying; });
        }
    }

    // On Scene change, put audiosource hierarachy in a temporary place which won't be destroyed.
    public void RetrieveAllSources()
    {
        audioSourcePool.ApplyOnAll(delegate(GameObject go) { go.transform.parent = transform; });
    }

    // sets the volume of all ongoing sound sources, changing a setting
    public static void SetVolume( Single newVal )
    {
        UserSettings.Instance.SetStoredValue( EEnvDict.Options, "SoundVolume", newVal );

        NGUITools.soundVolume = newVal;

        if( Instance != null )
        {
            // The field must be set before SetVolumeInternal, because RefreshVolume reads
            // _soundVolume rather than the passed value.
            Instance._soundVolume = newVal;
            Instance.SetVolumeInternal( newVal );
        }
    }

    private void SetVolumeInternal( Single newVolume )
    {
        audioSourcePool.ApplyOnAll( RefreshVolume  );
    }

    private void RefreshVolume( GameObject go )
    {
        AudioSource audioSource = go.audio;
        // set volume to actual volume
        if ( audioSource.clip != null && _audioConfigDic.ContainsKey(audioSource.clip))
        {
            // Same formula as PlaySoundAtPos; the clip null check comes first because a pooled
            // source may never have been given a clip.
            audioSource.volume = _soundVolume * _audioConfigDic[audioSource.clip].volumeModifier;
        }
        else
        {
            audioSource.volume = _soundVolume;
        }
    }
}
