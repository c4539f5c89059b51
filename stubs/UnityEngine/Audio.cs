// Stand-in for Unity's audio: nothing is heard. An AudioSource plays its clip for the clip's length (in real time,
// times its pitch) and then stops unless it loops; mixers keep their exposed parameters and snapshots.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
        public int frequency { get; set; } = 44100;
        public int channels { get; set; } = 2;
        public int samples { get { return (int)(length * frequency); } }

        public AudioClip() { }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip(name, frequency > 0 ? (float)lengthSamples / frequency : 0f) { channels = channels, frequency = frequency };
        }
    }

    public class AudioSource : Behaviour, IFrameTick
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float volume = 1f;
        public float pitch = 1f;
        public float panStereo;
        public float spatialBlend;
        public bool mute;
        public bool ignoreListenerPause;
        public int priority = 128;
        public AudioMixerGroup outputAudioMixerGroup;

        [System.NonSerialized] bool playing;
        [System.NonSerialized] bool paused;
        [System.NonSerialized] float m_Time;
        readonly List<float> oneShots = new List<float>();

        public bool isPlaying { get { return (playing && !paused) || oneShots.Count > 0; } }

        public float time
        {
            get { return m_Time; }
            set { m_Time = value < 0f ? 0f : value; }
        }

        public void Play()
        {
            if (!isActiveAndEnabled)
                return;
            playing = clip != null;
            paused = false;
            m_Time = 0f;
        }

        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { Play(); }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null && isActiveAndEnabled)
                oneShots.Add(clip.length);
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            oneShots.Clear();
            m_Time = 0f;
        }

        public void Pause()
        {
            if (playing)
                paused = true;
        }

        public void UnPause()
        {
            paused = false;
        }

        void OnEnable()
        {
            if (playOnAwake && clip != null)
                Play();
        }

        void OnDisable()
        {
            Stop();
        }

        void IFrameTick.FrameTick()
        {
            if (AudioListener.pause && !ignoreListenerPause)
                return;
            float dt = Time.unscaledDeltaTime * Mathf.Abs(pitch);
            for (int i = oneShots.Count - 1; i >= 0; i--)
            {
                oneShots[i] -= dt;
                if (oneShots[i] <= 0f)
                    oneShots.RemoveAt(i);
            }
            if (!playing || paused)
                return;
            if (clip == null)
            {
                Stop();
                return;
            }
            m_Time += dt;
            if (m_Time >= clip.length)
            {
                if (loop && clip.length > 0f)
                    m_Time %= clip.length;
                else
                    Stop();
            }
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }
}

namespace UnityEngine.Audio
{
    /// <summary>A mixer with the parameters it exposes (set by the host) and its snapshots.</summary>
    public class AudioMixer : Object
    {
        public Dictionary<string, float> exposedParameters = new Dictionary<string, float>();
        public List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();
        public List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        public AudioMixerGroup outputAudioMixerGroup;
        public AudioMixerSnapshot currentSnapshot;

        /// <summary>False when the mixer exposes no parameter of that name.</summary>
        public bool SetFloat(string name, float value)
        {
            if (name == null || !exposedParameters.ContainsKey(name))
                return false;
            exposedParameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return exposedParameters.TryGetValue(name ?? "", out value);
        }

        public bool ClearFloat(string name)
        {
            return name != null && exposedParameters.ContainsKey(name);
        }

        public AudioMixerSnapshot FindSnapshot(string name)
        {
            return snapshots.Find(s => s.name == name);
        }

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            return groups.FindAll(g => subPath == null || g.name.Contains(subPath)).ToArray();
        }

        public AudioMixerSnapshot AddSnapshot(string name)
        {
            var s = new AudioMixerSnapshot { name = name, audioMixer = this };
            snapshots.Add(s);
            return s;
        }

        public AudioMixerGroup AddGroup(string name)
        {
            var g = new AudioMixerGroup { name = name, audioMixer = this };
            groups.Add(g);
            return g;
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }

        public void TransitionTo(float timeToReach)
        {
            if (audioMixer != null)
                audioMixer.currentSnapshot = this;
        }
    }
}
