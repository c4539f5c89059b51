/*
 * Globally reachable SFX player that takes the mixer group on each call, with static wrappers that
 * act only in play mode. Instance reuses the cached object, otherwise searches the scene, and
 * otherwise creates a new GameObject unless the application is quitting, in which case it may
 * return null.
 */
using UnityEngine;

namespace ELRENOR
{
    public class SFXSingletonPlayer
        : SFXAbstractPlayer
    {
        protected static SFXSingletonPlayer _Instance;
        public static SFXSingletonPlayer Instance
        {
            get
            {
                if (_Instance) return _Instance;

                _Instance = FindObjectOfType<SFXSingletonPlayer>();
                // After OnApplicationQuit no new object is created, so calls during shutdown get
                // whatever the search found.
                if (_Instance || applicationQuitting)
                {
                    return _Instance;
                }

                _Instance = new GameObject("SFXSingletonPlayer", typeof(SFXSingletonPlayer)).GetComponent<SFXSingletonPlayer>();

                return _Instance;
            }
        }
        public static bool HasInstance
        {
            get
            {
                // Uses Unity's object-to-bool conversion, so a destroyed instance reads as false.
                return _Instance;
            }
        }

        private static bool applicationQuitting = false;
        private void OnApplicationQuit()
        {
            applicationQuitting = true;
        }

        protected override void Awake()
        {
            // A second instance logs an error and returns before base.Awake, leaving the
            // registered instance unchanged.
            if (HasInstance && _Instance != this)
            {
                Debug.LogError("Multiple instances of SFXSingletonPlayer!", this);
                return;
            }
            _Instance = this;

            base.Awake();
        }

        public void Play(SFX sfx, UnityEngine.Audio.AudioMixerGroup audioMixerGroup)
        {
            Internal_Play(sfx, audioMixerGroup);
        }

        public void PlayNoOverlap(SFX sfx, UnityEngine.Audio.AudioMixerGroup audioMixerGroup)
        {
            StopAll();
            Play(sfx, audioMixerGroup);
        }

        public static void StaticPlay(SFX sfx, UnityEngine.Audio.AudioMixerGroup audioMixerGroup)
        {
            // Logs each call when MusicManager's DebugSounds flag is on, through the error
            // channel.
            if (MusicManager.Instance.DebugSounds)
            {
                Debug.LogErrorFormat("StaticPlay {0}", sfx);
            }
            // Outside play mode the call does nothing, so this path never creates an instance in
            // the editor.
            if (Application.isPlaying)
            {
                Instance.Play(sfx, audioMixerGroup);
            }
        }

        public static void StaticStop(SFX sfx)
        {
            if (Application.isPlaying)
            {
                Instance.Stop(sfx);
            }
        }

        public static void StaticPlayNoOverlap(SFX sfx, UnityEngine.Audio.AudioMixerGroup audioMixerGroup)
        {
            if (Application.isPlaying)
            {
                Instance.PlayNoOverlap(sfx, audioMixerGroup);
            }
        }
    }

}
