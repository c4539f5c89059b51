// Stand-in for Unity's audio: nothing is heard. An AudioSource plays its clip for the clip's length (in real time,
// times its pitch) and then stops unless it loops; mixers keep their exposed parameters and snapshots.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }

        public AudioClip() { }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AudioSource : Behaviour, IFrameTick
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float volume = 1f;
        public float pitch = 1f;
        public float panStereo;
        public AudioMixerGroup outputAudioMixerGroup;

        [System.NonSerialized] bool playing;
        [System.NonSerialized] bool paused;
        [System.NonSerialized] float m_Time;

        public bool isPlaying { get { return playing && !paused; } }

        public float time
        {
            get { return m_Time; }
            set { m_Time = value < 0f ? 0f : value; }
        }

        public void Play()
        {
            // Unity logs a warning when Play is called on a disabled or inactive source. Here the
            // call returns silently and leaves the play state and time unchanged.
            if (!isActiveAndEnabled)
                return;
            playing = clip != null;
            paused = false;
            m_Time = 0f;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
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
            // Unity plays a clip backwards at negative pitch. Here time always moves forward, at
            // the pitch's absolute speed, and Time.timeScale has no effect.
            float dt = Time.unscaledDeltaTime * Mathf.Abs(pitch);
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

}

namespace UnityEngine.Audio
{
    /// <summary>A mixer with the parameters it exposes (set by the host) and its snapshots.</summary>
    public class AudioMixer : Object
    {
        public Dictionary<string, float> exposedParameters = new Dictionary<string, float>();
        public List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();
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

        public AudioMixerSnapshot FindSnapshot(string name)
        {
            return snapshots.Find(s => s.name == name);
        }

        public AudioMixerSnapshot AddSnapshot(string name)
        {
            var s = new AudioMixerSnapshot { name = name, audioMixer = this };
            snapshots.Add(s);
            return s;
        }

    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }

        /// <summary>
        /// Unity blends to the snapshot over timeToReach seconds. Here the switch is immediate and
        /// timeToReach is ignored, and a snapshot with no mixer does nothing.
        /// </summary>
        public void TransitionTo(float timeToReach)
        {
            if (audioMixer != null)
                audioMixer.currentSnapshot = this;
        }
    }
}
