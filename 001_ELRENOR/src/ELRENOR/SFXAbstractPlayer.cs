/*
 * Base component that plays SFX assets through AudioManager and keeps a list of what it started,
 * pairing each SFX with its AudioSource and the coroutine that watches it. Internal_Play draws one
 * variant, gets a source from AudioManager, applies that variant's volume, pitch and pan, then
 * starts either a one-shot coroutine that stops and unregisters the source once the clip's length
 * has elapsed, or a looping coroutine that re-randomizes and replays. Stop, StopAll and the
 * setters all search that list, so Awake must run before any play call; disabling the component
 * stops everything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ELRENOR
{
    public abstract class SFXAbstractPlayer
        : ELRENORMono
    {
        protected class SFXPlaying
        {
            public SFX sfx;
            public AudioSource audioSource;
            public Coroutine coroutine;

            public SFXPlaying(SFX sfx, AudioSource audioSource, Coroutine coroutine)
            {
                this.sfx = sfx;
                this.audioSource = audioSource;
                this.coroutine = coroutine;
            }
        }

        /// <summary>
        /// Entries are added by Internal_Play and removed by StopAudioSource, Stop and StopAll.
        /// </summary>
        protected List<SFXPlaying> currentlyPlaying;

        protected virtual void Awake()
        {
            currentlyPlaying = new List<SFXPlaying>();
        }

        protected virtual void OnDisable()
        {
            StopAll();
        }

        #region Setup audio source

        protected virtual AudioSource GetAndSetupAudioSource(SFX sfx, UnityEngine.Audio.AudioMixerGroup audioMixerGroup)
        {
            int sfxSoundIndex = sfx.GetSoundIndex();
            AudioSource audioSource = AudioManager.Instance.Play(sfx.GetAudioClip(sfxSoundIndex), audioMixerGroup);

            SetupAudioSource(audioSource, sfx, sfxSoundIndex);

            return audioSource;
        }

        protected virtual void SetupAudioSource(AudioSource audioSource, SFX sfx, int sfxSoundIndex, bool getAudioClip = false)
        {
            // Only the loop coroutine asks for the clip to be set, because on the first play
            // AudioManager already received it.
            if (getAudioClip) audioSource.clip = sfx.GetAudioClip(sfxSoundIndex);

            // Looping is driven by the LoopingSound coroutine rather than the source, so each
            // repeat can pick a new variant and new random offsets.
            audioSource.loop = false;
            audioSource.volume = sfx.GetVolume(sfxSoundIndex);
            audioSource.pitch = sfx.GetPitch(sfxSoundIndex);
            audioSource.panStereo = sfx.GetPanStereo();
        }

        #endregion

        protected virtual void Internal_Play(SFX sfx, UnityEngine.Audio.AudioMixerGroup audioMixerGroup)
        {
            // An unassigned mixer group counts as missing through Unity's object-to-bool
            // conversion, and then nothing is played or tracked.
            if (sfx == null || !audioMixerGroup) return;

            AudioSource audioSource = GetAndSetupAudioSource(sfx, audioMixerGroup);

            if (sfx.GetLoop())
            {
                currentlyPlaying.Add(new SFXPlaying(sfx, audioSource, StartCoroutine(LoopingSound(audioSource, sfx))));
            }
            else
            {
                currentlyPlaying.Add(new SFXPlaying(sfx, audioSource, StartCoroutine(WaitForEndOfSound(audioSource))));
            }
        }

        protected virtual void Internal_PlayNoOverlap(SFX sfx, UnityEngine.Audio.AudioMixerGroup audioMixerGroup)
        {
            StopAll();
            Internal_Play(sfx, audioMixerGroup);
        }

        #region Coroutines

        protected virtual IEnumerator WaitForEndOfSound(AudioSource audioSource)
        {
            // Waits the clip's length in scaled time, then stops the source and removes its entry.
            yield return new WaitForSeconds(audioSource.clip.length);

            StopAudioSource(audioSource);
        }

        protected virtual IEnumerator LoopingSound(AudioSource audioSource, SFX sfx)
        {
            // Keep looping until the SFX is either stopped manually or interrupted.
            while (true)
            {
                yield return new WaitForSeconds(audioSource.clip.length);

                // Each pass draws a new index and reapplies clip, volume, pitch and pan before
                // replaying the same source; the loop only ends when its coroutine is stopped.
                SetupAudioSource(audioSource, sfx, sfx.GetSoundIndex(), true);
                audioSource.Play();
            }
        }

        #endregion


        public virtual void StopAll()
        {
            // Coroutines are stopped first so no pending loop restarts a source that is about to
            // be stopped.
            StopAllCoroutines();

            if (currentlyPlaying == null) return;

            AudioManager audioManager = AudioManager.Instance;
            // Sources are handed back to AudioManager only if its instance exists; the list is
            // cleared either way.
            if (audioManager)
            { 
                int _size = currentlyPlaying.Count;
                while (--_size >= 0)
                {
                    audioManager.Stop(currentlyPlaying[_size].audioSource);
                }
            }

            currentlyPlaying.Clear();
        }

        public virtual void Stop(SFX sfx)
        {
            if (sfx == null) return;

            int _size = currentlyPlaying.Count;
            // Iterating from the end lets RemoveAt run inside the loop without skipping entries;
            // every entry for this SFX is stopped, not just one.
            while (--_size >= 0)
            {
                if (currentlyPlaying[_size].sfx == sfx)
                {
                    AudioManager.Instance.Stop(currentlyPlaying[_size].audioSource);

                    StopCoroutine(currentlyPlaying[_size].coroutine);
                    currentlyPlaying.RemoveAt(_size);
                }
            }
        }

        protected virtual void StopAudioSource(AudioSource audioSource)
        {
            AudioManager.Instance.Stop(audioSource);

            int _size = currentlyPlaying.Count;
            while (--_size >= 0)
            {
                // Removes only the first match found from the end, as each source is expected in
                // at most one entry.
                if (currentlyPlaying[_size].audioSource == audioSource)
                {
                    currentlyPlaying.RemoveAt(_size);
                    break;
                }
            }
        }

        public void SetPitch(SFX sfx, float pitch)
        {
            if (sfx == null) return;

            int _size = currentlyPlaying.Count;
            // Searching from the end with a break changes only the most recently added entry for
            // this SFX; earlier overlapping plays keep their pitch.
            while (--_size >= 0)
            {
                if (currentlyPlaying[_size].sfx == sfx)
                {
                    currentlyPlaying[_size].audioSource.pitch = pitch;
                    break;
                }
            }
        }

        public void SetVolume(SFX sfx, float volume)
        {
            if (sfx == null) return;

            int _size = currentlyPlaying.Count;
            // Same rule as SetPitch: only the newest entry for this SFX gets the new volume.
            while (--_size >= 0)
            {
                if (currentlyPlaying[_size].sfx == sfx)
                {
                    currentlyPlaying[_size].audioSource.volume = volume;
                    break;
                }
            }
        }
    }
}
