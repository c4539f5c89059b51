using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Audio;

namespace ELRENOR
{
// This manager is script a global script that can manage all musics
// For managing the music on a level, please use a MusicPlayer script
public class MusicManager : Singleton<MusicManager>
{
    public bool DebugSounds;

    [SerializeField] protected List<Music> musics;

    protected Music currentMusic;

    // In case we want to cross fade an upcoming music with the current one
    protected AudioSource sourcePlaying;
    /// <summary>
    /// The source fading in during a cross-fade; null otherwise.
    /// </summary>
    protected AudioSource sourceNext;
    protected Coroutine coroutineMusicPlaying;
    protected Coroutine coroutineNextMusicPlaying;
    protected Coroutine coroutineInterruptCurrentMusic;


    // When a music is ducked by another sound (ambiant or call for help) this variable becomes true
    // This is used to pause the playing of consecutive musics
    protected bool musicPaused = false;


    [Tooltip("in milliseconds.")] [SerializeField] protected int crossFadeDuration = 500;
    [Tooltip("in milliseconds.")] [SerializeField] protected int fadeOutDuration = 500;
    [Tooltip("in milliseconds.")] [SerializeField] protected int fadeInDuration = 500;

	public override IEnumerator Init()
    {
        DontDestroyOnLoad(gameObject);
        return base.Init();
    }

    public int GetIndexOfMusic(string musicName)
    {
        // Searches from the end, so with duplicate names the last entry wins; -1 when not found.
        for (int i = musics.Count; --i >= 0;)
        {
            if (musics[i].name == musicName) {
                return i;
            }
        }

        // Was not found in configured musics
        return -1;
    }

    public void Play(string musicName, bool crossFade = true)
    {
        if (DebugSounds) Debug.LogErrorFormat("Play {0}", musicName);
        Play(GetIndexOfMusic(musicName), crossFade);
    }

    public void Play(int musicIndex, bool crossFade = true)
    { 
        // A negative index means the requested music was not found in the configured musics
        if (musicIndex < 0 || musicIndex >= musics.Count) {
            return;
        }
        if (DebugSounds) Debug.LogErrorFormat("Play {0}", musics[musicIndex]);
        Play(musics[musicIndex], crossFade);
    }

    public void Play(Music music, bool crossFade = true)
    {
        if (DebugSounds) Debug.LogErrorFormat("Play {0} {1}", music, crossFade);
        Internal_Play(music, crossFade);
    }

    protected void Internal_Play(Music music, bool crossFade, bool skipIntro = false)
    {
        if (!music) {
            return;
        }

        musicPaused = false;

        if (crossFade && sourcePlaying)
        {
            Destroy(sourceNext); // If we want to have 3 in transition = cut the second otherwise we'll have a monstrous loop
            sourceNext = SetupAudioSourceForMusic(music, skipIntro);
            // Starts silent; StartPlayingNextMusic ramps it up while lowering the current source.
            sourceNext.volume = 0;

            if (coroutineNextMusicPlaying != null) {
                StopCoroutine(coroutineNextMusicPlaying);
            }
            coroutineNextMusicPlaying = StartCoroutine(StartPlayingNextMusic(music));
        }
        else
        {
            // If we're not crossfading just STOP the playing music
            if (sourcePlaying) Stop();

            //In case we're not crossfading, we want to destroy the source before creating a new one
            Destroy(sourcePlaying);

            sourcePlaying = SetupAudioSourceForMusic(music, skipIntro);

            // Stop cleared currentMusic, so it is set again here after the new source exists.
            currentMusic = music;

            coroutineMusicPlaying = StartCoroutine(MusicPlaying(music, skipIntro));
        }
    }

    protected AudioSource SetupAudioSourceForMusic(Music music, bool skipIntro = false)
    {
        // The intro plays without looping; MusicPlaying or the cross-fade loop swaps in the main
        // clip when it ends.
        bool shouldPlayIntro    = !skipIntro && music.intro;
        AudioSource source      = AudioManager.Instance.Play(shouldPlayIntro ? music.intro : music.main, music.audioMixerGroup);

        // Copy parameter from the Clip and the mixer to the source before playing
        source.loop = shouldPlayIntro ? false : music.loop;
        source.volume = music.volume;
        source.pitch = music.pitch;
        source.panStereo = music.panStereo;

        return source;
    }

    public IEnumerator FadeOutMusic()
    {
        int step = 20;
        // Twenty equal steps over half a second: each step lowers the volume by one twentieth and
        // waits 25 ms.
        float volumeStep = sourcePlaying.volume / step;
        float time = 0.5f;
        float timestep = time / step;

        for (int i = 0; i < step; i++)
        {
            if (sourcePlaying == null) {
                yield break;
            }

            sourcePlaying.volume -= volumeStep;
            yield return new WaitForSeconds(timestep);
        }
    }

    protected IEnumerator MusicPlaying(Music music, bool skipIntro = false)
    {
        //This is a long time for the coroutine to pass alive if not needing and or, no intro
        if (!skipIntro)
        {
            if (music.intro)
            {
                // Relies on the source finishing the intro after its length in seconds; the main
                // clip then starts from the beginning.
                float introLeft = music.intro.length - sourcePlaying.time;
                while (introLeft > 0f)
                {
                    if (!musicPaused) introLeft -= Time.deltaTime;
                    yield return null;
                }
                sourcePlaying.clip  = music.main;
                sourcePlaying.loop  = music.loop;
                sourcePlaying.Play();
            }
        }

        // in the case of the music being played is not a looping music
        if (!music.loop)
        {
            // A non-looping track stops everything after one play of the main clip.
            yield return new WaitForSeconds(music.main.length);

            // Don't loop, so we destroy this manually (a running cross-fade stops this source itself)
            if (!sourceNext) Stop();
        }
    }

    protected IEnumerator StartPlayingNextMusic(Music music)
    {
        // used for cross fading musics
        sourceNext.volume = 0;
        bool shouldSkipIntro = false;

        // Fade time is taken in unscaled time, while the volume steps use scaled deltaTime, so
        // with a time scale other than 1 the fade can end before the volumes reach their targets.
        float endTime = Time.realtimeSinceStartup + crossFadeDuration / 1000f;

        while(true)
        {
            // Waits one frame while paused, then carries on with the volume changes in the same
            // pass.
            if(musicPaused) {
                yield return null;
            }

            // Set volumes
            sourceNext.volume   += Time.deltaTime * music.volume / (crossFadeDuration / 1000f);
            sourcePlaying.volume-= Time.deltaTime * currentMusic.volume / (crossFadeDuration / 1000f);

            // Also finishes early if the current source has been destroyed.
            if (Time.realtimeSinceStartup >= endTime || !sourcePlaying) // force having a volume of 1 after a crossfade and anyway if music is destroyed
            {
                // End of cross-fade so kill current sources
                if(sourcePlaying) {
                    AudioManager.Instance.Stop(sourcePlaying);
                }

                // and replace them with next ones
                sourcePlaying   = sourceNext;
                // The new source is set to the track's full volume whatever the ramp reached.
                sourcePlaying.volume    = music.volume;

                sourceNext      = null;
                currentMusic    = music;

                if(coroutineMusicPlaying != null) {
                    StopCoroutine(coroutineMusicPlaying);
                }
                // Intro handling continues on the new source; it is skipped if the main clip
                // already started during the fade.
                coroutineMusicPlaying = StartCoroutine(MusicPlaying(music, shouldSkipIntro));
                yield break;
            }

            // Wait a bit to play main part
            if (music.intro && !shouldSkipIntro && !musicPaused && !sourceNext.isPlaying)
            {
                sourceNext.clip = music.main;
                sourceNext.loop = music.loop;
                sourceNext.Play();
                shouldSkipIntro = true;
            }
            yield return null;
        }
    }

    public void FadeIn(Music music)
    {
        if (DebugSounds) Debug.LogErrorFormat("FadeIn {0}", music);
        if (!music) {
            return;
        }

        //Next music is set to play and when done
        //the current source is stopped after a fade out
        //the next is replaced like any other music
        if (sourcePlaying)
        {
            Play(music);
        }
        else
        {
            Play(music, false); //no cross fade
            // Starts silent and FadeInMusic raises it to the track volume over the cross-fade
            // duration.
            sourcePlaying.volume = 0;
            StartCoroutine(FadeInMusic());
        }
    }

    protected IEnumerator FadeInMusic()
    {
        float endTime = Time.realtimeSinceStartup + crossFadeDuration / 1000f;

        while (Time.realtimeSinceStartup < endTime)
        {
            if (!sourcePlaying || !currentMusic) {
                yield break;
            }

            sourcePlaying.volume += Time.deltaTime * currentMusic.volume / (crossFadeDuration / 1000f);
            yield return null;
        }

        sourcePlaying.volume    = currentMusic.volume;
    }

    public void Pause()
    {
        musicPaused = true;

        if (!sourcePlaying) {
            return;
        }

        sourcePlaying.Pause();

        if (sourceNext) {
            sourceNext.Pause();
        }
    }

    public void Resume()
    {
        UnPause();
    }

    public void UnPause()
    {
        musicPaused = false;

        if (!sourcePlaying) {
            return;
        }

        sourcePlaying.UnPause();

        if (sourceNext) {
            sourceNext.UnPause();
        }
    }

    public void Stop(bool fadeOut = false)
    {
        if (DebugSounds) Debug.LogErrorFormat("Stop {0}", fadeOut);
        musicPaused = false;

        if (coroutineMusicPlaying != null)          StopCoroutine(coroutineMusicPlaying);
        if (coroutineNextMusicPlaying != null)      StopCoroutine(coroutineNextMusicPlaying);
        if (coroutineInterruptCurrentMusic != null) StopCoroutine(coroutineInterruptCurrentMusic);

        //If there is an audio source that is preparing to be played, stop it
        if (sourceNext)
        {
            AudioManager.Instance.Stop(sourceNext);
        }
        // Cleared even if the source was already destroyed, so later calls see no pending source.
        sourceNext = null;

        // This allows to stop AND keep the source for a potential cross-fade later ! :D
        if (fadeOut) {
            // The fading source is handed to the coroutine, which stops it on its own after this
            // reference is cleared.
            StartCoroutine(StopWithFadeOut(sourcePlaying, currentMusic));
        }
        else {
            if(sourcePlaying) {
                AudioManager.Instance.Stop(sourcePlaying);
            }
        }
        sourcePlaying = null;
        currentMusic = null;
    }

    protected IEnumerator StopWithFadeOut(AudioSource audioSource, Music music)
    {
        if (!audioSource || !music) {
            yield break;
        }

        while (audioSource.volume > 0f)
        {
            // At 500 ms and a track volume of 1, the volume falls by 2 per second, silent after
            // about half a second.
            audioSource.volume -= Time.deltaTime * music.volume / (fadeOutDuration / 1000f);
            yield return null;
        }

        AudioManager.Instance.Stop(audioSource);
    }

    public void InterruptWithMusic(Music music, bool crossFade = true)
    {
        if (music == null) {
            return;
        }

        // If no music is playing, play the provided music "normally"
        if(!sourcePlaying) {
            Play(music, crossFade);
            return;
        }

        if (coroutineInterruptCurrentMusic != null) {
            StopCoroutine(coroutineInterruptCurrentMusic);
        }
        coroutineInterruptCurrentMusic = StartCoroutine(InterruptCurrentMusic(music, crossFade));
    }

    protected IEnumerator InterruptCurrentMusic(Music newMusic, bool crossFade)
    {
        Music oldMusic          = currentMusic;
        // The position is saved before Play replaces or stops the source.
        float oldMusicTime      = sourcePlaying.time;

        Play(newMusic, crossFade);
        
        // wait for introMusic
        if (newMusic.intro) yield return new WaitForSeconds(newMusic.intro.length);

        // Wait for the end of the Main part (by removing the fade time we leave a bit earlier to give time to the audio source to fade)
        float fadeDuration = crossFade ? crossFadeDuration / 1000f : 0.0f;
        // Returns one cross-fade early, so the old track is fully back as the new one ends; a main
        // clip shorter than the fade waits zero seconds.
        yield return new WaitForSeconds(newMusic.main.length - fadeDuration);

        // Play previous music at start, skipping the intro
        Internal_Play(oldMusic, crossFade, true);

        // Restore time
        if (crossFade) {
            // With cross-fade the old track comes back on the incoming source; without it, on the
            // current one.
            sourceNext.time = oldMusicTime;
        } else {
            sourcePlaying.time = oldMusicTime;
        }
    }

    public void ChangeMusicVolume(float volume)
    {
        AudioManager.Instance.ChangeGlobalMusicVolume(volume);
    }
}
}
