/*
 * Plays a list of video files in order through MediaPlayerCtrl and calls back when done. A State
 * value links the player's events to the coroutines: loading waits while LOADING, playback waits
 * while PLAYING, and OnReady, OnEnd and OnVideoError move it on. During the sequence the screen is
 * kept awake and the previous sleep timeout is then restored, and an optional skip button ends
 * everything early. Missing volume keys are written to PlayerPrefs with a value of 1 on enable.
 */
using System;
using System.Collections;
using ELRENOR;
using static TestAnimaticPlayer;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class SplashScreenPlayer : MonoBehaviour
{
    [HideInInspector] public string[] splashes;

    [SerializeField] private MediaPlayerCtrl mediaPlayerCtrl;
    [SerializeField] private GameObject      mediaPlayerRoot;
    [SerializeField] private Button          skipButton;

    [SerializeField] protected string globalMusicVolumeParameter  = "GlobalMusicVolume";
    protected                  string globalMasterVolumeParameter = "GlobalMasterVolume";
    [SerializeField] protected string globalSFXVolumeParameter    = "GlobalSFXVolume";
    private                    State  state                       = State.IDLE;

    private void OnEnable()
    {
        InitGlobalParameter(globalMasterVolumeParameter);
        InitGlobalParameter(globalMusicVolumeParameter);
        InitGlobalParameter(globalSFXVolumeParameter);
    }

    private void SetSound()
    {
        // Applies the stored music volume to the video player, falling back to 0 when the key is
        // absent.
        float musicVolume = PlayerPrefs.GetFloat(globalMusicVolumeParameter, 0);
        mediaPlayerCtrl.SetVolume(musicVolume);
    }

    private void InitGlobalParameter(string paramName)
    {
        if (PlayerPrefs.HasKey(paramName))
        {
            float value = PlayerPrefs.GetFloat(paramName, 0);
        }
        else
            PlayerPrefs.SetFloat(paramName, 1);

        PlayerPrefs.Save();
    }

    public void PlaySplashScreens(Action callback, bool skipAllowed)
    {
        StartCoroutine(UseMediaPlayer(callback, skipAllowed));
    }

    private void AddListeners()
    {
        mediaPlayerCtrl.OnEnd        += Stop;
        mediaPlayerCtrl.OnVideoError += OnError;
        mediaPlayerCtrl.OnReady      += SetReady;
    }

    private void CheckSettings()
    {
    }

    private void OnError(MediaPlayerCtrl.MEDIAPLAYER_ERROR error,
                         MediaPlayerCtrl.MEDIAPLAYER_ERROR extra)
    {
        Debug.LogError(error);
        Debug.LogError(extra);
        this.state = State.ERROR;
    }

    IEnumerator PlayVideo()
    {
        // PLAYING is set before Play so an end event fired right away still switches the state to
        // IDLE and ends the wait.
        state = State.PLAYING;
        mediaPlayerCtrl.Play();
        yield return WaitUntilFinishedPlaying();
    }

    private void RemoveListeners()
    {
        mediaPlayerCtrl.OnEnd        -= Stop;
        mediaPlayerCtrl.OnVideoError -= OnError;
        mediaPlayerCtrl.OnReady      -= SetReady;
    }

    private void SetReady()
    {
        state = State.READY;
    }

    IEnumerator ShowSplashScreens()
    {
        foreach (string splash in splashes)
        {
            yield return TryPlaySplash(splash);
        }
    }

    private void Stop()
    {
        Debug.Log("stop");
        this.state = State.IDLE;
    }

    private void StopVideo()
    {
        mediaPlayerCtrl.Stop();
        mediaPlayerCtrl.UnLoad();
    }

    IEnumerator TryLoadVideo(string file)
    {
        // Set before Load so that a ready or error notification raised during Load is not
        // overwritten; a thrown exception ends in ERROR, which makes WaitUntilReady return at
        // once.
        state = State.LOADING;

        try
        {
            mediaPlayerCtrl.Load(file);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            state = State.ERROR;
        }

        yield return WaitUntilReady();
    }

    IEnumerator TryPlaySplash(string file)
    {
        yield return TryLoadVideo(file);

        // Only a file that reached READY is played; a file that failed to load is still unloaded
        // and the next one is tried.
        if (state == State.READY)
            yield return PlayVideo();

        StopVideo();
    }

    IEnumerator UseMediaPlayer(Action callback, bool skipAllowed)
    {
        // Captured so the sleep timeout can be restored after the forced NeverSleep, on both the
        // normal and the skip path.
        int timeout = UnityEngine.Screen.sleepTimeout;
        if (skipButton && skipAllowed)
        {
            skipButton.gameObject.SetActive(true);
            // Skipping ends the sequence, hides the player and invokes the callback straight away.
            skipButton.onClick.AddListener(() =>
            {
                // StopAllCoroutines halts the running sequence, so the normal ending below never
                // runs after a skip.
                StopAllCoroutines();
                UnityEngine.Screen.sleepTimeout = timeout;
                GameEventSystem.Events.animaticEnd.Invoke();
                AnimaticEventData data = new AnimaticEventData {Skipped = true, Name = "intro"};
                GameEventSystem.Events.animaticFinished.Invoke(data);

                mediaPlayerCtrl.Stop();
                mediaPlayerCtrl.DeleteVideoTexture();
                mediaPlayerRoot.gameObject.SetActive(false);
                skipButton.gameObject.SetActive(false);
                if (callback != null)
                    callback();
            });
        }

        CheckSettings();
        AddListeners();
        UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;

        mediaPlayerRoot.SetActive(true);
        yield return ShowSplashScreens();

        UnityEngine.Screen.sleepTimeout = timeout;

        // A non-skipped animaticFinished is raised only when skipping was allowed.
        if (skipAllowed)
        {
            AnimaticEventData data = new AnimaticEventData {Skipped = false, Name = "intro"};
            GameEventSystem.Events.animaticFinished.Invoke(data);
        }


        mediaPlayerRoot.SetActive(false);
        if (callback != null)
            callback();
    }

    IEnumerator WaitUntilFinishedPlaying()
    {
        while (state == State.PLAYING)
            yield return null;
    }

    IEnumerator WaitUntilReady()
    {
        while (state == State.LOADING)
        {
            // Besides the OnVideoError event, the player's own state is polled every frame so an
            // error it reports without the event still ends the wait.
            if (mediaPlayerCtrl.GetCurrentState() ==
                MediaPlayerCtrl.MEDIAPLAYER_STATE.ERROR)
                OnError(MediaPlayerCtrl.MEDIAPLAYER_ERROR.MEDIA_ERROR_UNKNOWN,
                        MediaPlayerCtrl.MEDIAPLAYER_ERROR.MEDIA_ERROR_UNKNOWN);
            yield return null;
        }
    }

    /// <summary>
    /// IDLE is both the starting value and what OnEnd sets, so a finished video ends
    /// WaitUntilFinishedPlaying.
    /// </summary>
    enum State
    {
        READY,
        PLAYING,
        ERROR,
        LOADING,
        IDLE
    }
}
