using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace ELRENOR
{
//This script allow the user to go through all the scene and play clip in any mixer group
//It require the sample type to be identical
//Even at runtime changing for example from mono to stereo is not supported 
//It also has a pool of Audio Source to prevent the malloc caused by Instantiate / Destroy
public class AudioManager : MonoBehaviour {

    public static AudioManager  Instance;
       
    protected AudioSourcePool               audioSourcePool;

    [Header("Mixers")]
    [NotNull("Please assign a Master Mixer.")]  public AudioMixer       masterMixer;
    [SerializeField] protected List<AudioMixer>  childrenMixers;
    
    [Tooltip("If set to null, the transform of the AudioManager will be used.")]
    [SerializeField] protected Transform            audioSourcePoolParent;

    [Space(6)]
    [SerializeField] protected string masterGroupName = "Master";

    [Header("Exposed Parameters")]
    [SerializeField] protected string globalMasterVolumeParameter = "GlobalMasterVolume";
    [SerializeField] protected string globalMusicVolumeParameter = "GlobalMusicVolume";
    [SerializeField] protected string globalSFXVolumeParameter = "GlobalSFXVolume";

    [Header("Audio Manager Settings")]
    [SerializeField] protected int audioSourcePoolSize = 30;

    public bool initialized { get; protected set; }

    protected void Awake()
    {
        // A second instance destroys its own GameObject, so only the first one survives scene
        // loads.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        
        Instance = this;
        StartCoroutine(Init());
    }

    public IEnumerator Init()
    {
        DontDestroyOnLoad(gameObject);

        audioSourcePoolParent   = audioSourcePoolParent ? audioSourcePoolParent : transform;
        audioSourcePool = new AudioSourcePool();
        audioSourcePool.InitWithSize(audioSourcePoolSize, audioSourcePoolParent);

        InitGlobalParameter(globalMasterVolumeParameter);
        InitGlobalParameter(globalMusicVolumeParameter);
        InitGlobalParameter(globalSFXVolumeParameter);

        // Play and Stop need the pool from Init; calling them earlier throws.
        initialized = true;
        yield return null;
    }
    #region Pool
    public virtual AudioSource Play(AudioClip clip, AudioMixerGroup mixerGroup)
    {
        var source = GetAndSetupAudioSource(clip, mixerGroup);
        source.Play();
        return source;
    }

    protected virtual AudioSource GetAndSetupAudioSource(AudioClip clip, AudioMixerGroup mixerGroup)
    {
        var source = audioSourcePool.Spawn();
        source.outputAudioMixerGroup = mixerGroup;
        source.clip = clip;

        return source;
    }

    public virtual void Stop(AudioSource source)
    {
        audioSourcePool.Despawn(source);
    }
    #endregion
    #region Snapshot
    public virtual void ApplySnapshot(AudioMixer mixer, string snapshotName, float delay = 0.5f)
    {
        var snapshot = mixer.FindSnapshot(snapshotName);
        if (snapshot == null) { Debug.LogError("Snapshot '"+snapshotName+"' not found. Transition aborted."); return; }
        snapshot.TransitionTo(delay);
    }

    public virtual AudioMixer GetMixerByName(string mixerName)
    {
        for (int i = childrenMixers.Count; --i >= 0;)
        {
            if (childrenMixers[i].name == mixerName) {
                return childrenMixers[i];
            }
        }
        return null;
    }

    #endregion

    #region Volume
    public virtual void ChangeGlobalParameter(string paramName, float value)
    {
        // SetFloat fails for a parameter the mixer does not expose; nothing is saved then. The
        // mixer gets the 0 to 1 value in decibels; the value itself is saved.
        if (!masterMixer.SetFloat(paramName, ValueToDecibel(value))) {
            return;
        }

        PlayerPrefs.SetFloat(paramName, value);
    }

    public float GetGlobalParameter(string paramName)
    {
        // Settings are saved as 0 to 1 slider values, not decibels.
        return PlayerPrefs.GetFloat(paramName, 0);
    }

    private void InitGlobalParameter(string paramName)
    {
        // Most of these sets of calls are redundant, but it's the safest way to initialize the Mixer's Global values
        if (PlayerPrefs.HasKey(paramName))
        {
            var theVolume = PlayerPrefs.GetFloat(paramName, 0);
            masterMixer.SetFloat(paramName, ValueToDecibel(theVolume));
        }
        else
        {
            // A first run stores full volume, 1, which maps to 0 dB.
            PlayerPrefs.SetFloat(paramName, 1);
            masterMixer.SetFloat(paramName, ValueToDecibel(1));
        }
    }

    public float GetGlobalVolume()
    {
        return GetGlobalParameter(globalMasterVolumeParameter);
    }

    public float GetGlobalMusicVolume()
    {
        return GetGlobalParameter(globalMusicVolumeParameter);
    }

    public float GetGlobalSFXVolume()
    {
        return GetGlobalParameter(globalSFXVolumeParameter);
    }

    public virtual void ChangeGlobalVolume(float volume)
    {
        ChangeGlobalParameter(globalMasterVolumeParameter, volume);
    }

    public void SetMixerMusicVolume(float value)
    {
        masterMixer.SetFloat(globalMusicVolumeParameter, ValueToDecibel(value));
    }

    public void ResumeMusicWithPreviousVolume()
    {
        // Restores the saved music setting after SetMixerMusicVolume changed only the mixer, for
        // example after a temporary fade.
        masterMixer.SetFloat(globalMusicVolumeParameter, ValueToDecibel(GetGlobalMusicVolume()));
    }

    public void ChangeGlobalMusicVolume(float volume)
    {
        ChangeGlobalSoundVolumeParameter(globalMusicVolumeParameter, volume);
    }

    public void ChangeGlobalSFXVolume(float volume)
    {
        ChangeGlobalSoundVolumeParameter(globalSFXVolumeParameter, volume);
    }

    /// <summary>
    /// Maps a linear 0 to 1 value to decibels: 1 gives 0 dB, 0.5 gives about -6 dB, 0.1 gives -20
    /// dB, and 0 or less gives the -80 dB floor.
    /// </summary>
    private float ValueToDecibel(float value)
    {
        // an AudioMixer's volume value ranges from -80.0f to 0.0f
        if (value <= 0)
        {
            // If the specified value is 0 or smaller, directly return the minimum volume level
            return -80.0f;
        }
        else
        {
            // But if the specified value is larger than 0, we translate the UI slider's value to the AudioMixer's range
            var newValue = 20.0f * Mathf.Log10(value);
            return newValue;
        }
    }
    #endregion

    private void OnApplicationFocus(bool hasFocus)
    {
        // Losing focus mutes the master; on regain the stored value is sent to the mixer.
        float dbValue = ValueToDecibel(!hasFocus? 0 : GetGlobalVolume());
        masterMixer.SetFloat(globalMasterVolumeParameter, dbValue);
    }

    //Use this method when changing value of a slider: clamp the value before calling this method
    public void ChangeGlobalSoundVolumeParameter(string key, float volume)
    {
        // Values must be within -80 to 0 for Audio Mixer parameters
        float dbValue = ValueToDecibel(volume);
        if (!masterMixer.SetFloat(key, dbValue)) {
            return;
        }
        // Only the linear value is saved, and written to disk at once.
        PlayerPrefs.SetFloat(key, volume);
        PlayerPrefs.Save();
    }
}
}
