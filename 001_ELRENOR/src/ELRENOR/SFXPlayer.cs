/*
 * Scene component that plays SFX through one mixer group set in the inspector; PlayNoOverlap first
 * stops everything this player is tracking.
 */
using UnityEngine;

namespace ELRENOR
{
    public class SFXPlayer
        : SFXAbstractPlayer
    {
        [NotNull("Please assign an Audio Mixer Group or this SoundPlayer will not play.")]
        [SerializeField]
        protected UnityEngine.Audio.AudioMixerGroup audioMixerGroup;

        public void Play(SFX sfx)
        {
            Internal_Play(sfx, audioMixerGroup);
        }

        public void PlayNoOverlap(SFX sfx)
        {
            StopAll();
            Play(sfx);
        }
    }
}
