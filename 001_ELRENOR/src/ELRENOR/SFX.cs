/*
 * Describes one sound effect as an asset: a set of clip variants, each with its own volume and
 * pitch, plus SFX-wide volume, pitch and pan, optional random offsets and a loop flag. Players
 * call GetSoundIndex once and pass that index to GetAudioClip, GetVolume and GetPitch so the clip
 * and its settings come from the same variant; GetSound bundles those calls. Before serialization,
 * entries not yet flagged as initialized get their volume and pitch reset to 1.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

namespace ELRENOR
{
    public class SFX 
        : ScriptableObject, ISerializationCallbackReceiver
    {
        [System.Serializable]
        protected class Sound
        {
            [Tooltip("The audio file of this clip.")]
            public AudioClip clip;

            #region Volume

            [Tooltip("The volume applied to this clip.")]
            [Range(0f, 1f)]
            public float volume = 1f;

            /// <summary>
            /// Marks that ReInitValues has run, so OnBeforeSerialize resets each entry at most once
            /// and later edits stay.
            /// </summary>
            [HideInInspector]
            public bool initialized = false;

            #endregion

            #region Pitch

            [Tooltip("The pitch applied to this clip.")]
            [Range(-10, 10f)]
            public float pitch = 1f;

            #endregion


            /// <summary>
            /// Sets volume and pitch to 1 and flags the entry so it is not reset again.
            /// </summary>
            public void ReInitValues()
            {
                volume = 1f;
                pitch = 1f;
                initialized = true;
            }
        }


        #region Audio Clips

        [Header("Audio Clips")]
        [Tooltip("The SFX can have multiple versions of its sound." + "\n" +
            "A 'walk' SFX for example, has multiple versions of its 'steps' sound.")]
        [SerializeField]
        protected Sound[] sounds;

        #endregion

        #region Volume

        [Header("Volume")]
        [Tooltip("The volume applied to all of the audio clips.")]
        [Range(0, 1f)]
        [SerializeField]
        protected float globalVolume = 1f;

        [Space(6)]
        [Tooltip("Whether or not to randomize the volume of the SFX.")]
        [SerializeField]
        protected bool randomizeVolume;

        [Tooltip("The volume will be modified by additionning it with a random value within this range.")]
        [MinMaxRange(-1f, 1f)]
        [SerializeField]
        protected Core.MinMaxRange randomVolumeRange;

        #endregion

        #region Pitch

        [Header("Pitch")]
        [Tooltip("The pitch applied to all of the audio clips.")]
        [Range(minPitch, maxPitch)]
        [SerializeField]
        protected float globalPitch = 1f;

        [Space(6)]
        [Tooltip("Whether or not to randomize the pitch of the SFX.")]
        [SerializeField]
        protected bool randomizePitch;

        [Tooltip("The pitch will be modified by additionning it with a random value within this range.")]
        [MinMaxRange(-maxPitch, maxPitch)]
        [SerializeField]
        protected Core.MinMaxRange randomPitchRange;

        /// <summary>
        /// Clamp bounds used by GetPitch and by the inspector ranges of the pitch fields.
        /// </summary>
        private const float minPitch = 0.05f;
        private const float maxPitch = 10;

        #endregion

        #region Pan Stereo

        [Header("Pan Stereo")]
        [Tooltip("The pan stereo of the SFX.")]
        [Range(-1, 1f)]
        [SerializeField]
        protected float panStereo;

        #endregion

        #region Misc

        [Header("Misc")]
        [Tooltip("When played, should the SFX keep looping until it is manually stopped?" + "\n" +
            "If looping, at each loop the SFX will be randomized if the randomize settings have been checked.")]
        [SerializeField]
        protected bool loop;

        #endregion

        protected bool nbSoundsChecked = false;
        /// <summary>
        /// Once true, GetSoundIndex returns 0 without drawing a random index.
        /// </summary>
        protected bool onlyOneSound = false;

        public void GetSound(out AudioClip clip, out float volume, out float pitch, out float panStereo)
        {
            // One index is drawn and reused so the clip, volume and pitch all come from the same
            // variant.
            int soundIndex = GetSoundIndex();

            clip = GetAudioClip(soundIndex);

            volume = GetVolume(soundIndex);
            pitch = GetPitch(soundIndex);

            panStereo = GetPanStereo();
        }

        public int GetSoundIndex()
        {
            if (onlyOneSound) return 0;
            if (nbSoundsChecked == false)
            {
                // Only a one-element array sets the shortcut; with several variants a random index
                // in [0, Length) is drawn on each call.
                onlyOneSound = (sounds.Length == 1);
            }

            int soundIndex = UnityEngine.Random.Range(0, sounds.Length);
            return soundIndex;
        }

        public AudioClip GetAudioClip(int soundIndex)
        {
            return sounds[soundIndex].clip;
        }

        public float GetVolume(int soundIndex)
        {
            // Worked example: variant volume 0.8, global 0.5 and a random offset of 0.2 give
            // 0.8*0.5+0.2 = 0.6; results outside [0, 1] are clamped.
            float random = randomizeVolume ? randomVolumeRange.Value : 0f;
            return Mathf.Clamp(sounds[soundIndex].volume * globalVolume + random, 0f, 1f);
        }

        public float GetPitch(int soundIndex)
        {
            float random = randomizePitch ? randomPitchRange.Value : 0f;
            // Worked example: variant pitch 1, global 1.5 and offset -0.3 give 1.2; a result below
            // 0.05, such as from a negative variant pitch, is raised to 0.05, and anything above
            // 10 is capped.
            return Mathf.Clamp(sounds[soundIndex].pitch * globalPitch + random, minPitch, maxPitch);
        }

        public float GetPanStereo()
        {
            return panStereo;
        }

        public bool GetLoop()
        {
            return loop;
        }

        // <ISerializationCallbackReceiver>
        public void OnBeforeSerialize()
        {
            // A null array leaves nothing to initialize.
            if (sounds == null)
            {
                return;
            }
            int _size = sounds.Length;
            // Walks the array from last to first; only entries whose initialized flag is still
            // false are reset.
            while (--_size >= 0)
            {
                if (sounds[_size].initialized == false)
                {
                    sounds[_size].ReInitValues();
                }
            }
        }

        public void OnAfterDeserialize()
        {
        }
        // </ISerializationCallbackReceiver>
    }
}
