/*
 * Controls the skip UI during cinematics: the main panel, the cutscene skip button, the dialog
 * skip button and the click-to-continue prompt. OnEnable attaches handlers to GameEventSystem
 * events inside a context tied to this object, and OnDisable removes them all at once. The panel
 * appears through the ShowPanel coroutine, which checks the disabled and showPanel flags after its
 * delay. SkipEnable resets those flags and stops every pending coroutine. Pressing skip fades the
 * camera, then stops the director. After that, either a tutorial timeline starts or
 * cinematicSkipped is raised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class Skip : ELRENORMono
{
    /// <summary>
    /// Set on each OnEnable, so the most recently enabled Skip is the one CheatSkip drives.
    /// </summary>
    public static Skip Instance;
    /// <summary>
    /// Set to true when an intro or outro starts. While it is false, HideAllPanel swallows one show
    /// request and sets it back to true.
    /// </summary>
    public static bool ShowSkipAfterDialog;

    private bool showPanel = true;

    /// <summary>
    /// Milliseconds: 2500 gives a 2.5 second wait before the skip button reappears. A value of 0 or
    /// less turns the delayed reveal off.
    /// </summary>
    [SerializeField] private int hideSkipButtonDuration = 2500;
    [SerializeField] GameObject clickToContinue;
    [SerializeField] GameObject DialogSkipPanel;
    private bool disabled;
    [FormerlySerializedAs("SkipDialogPanel")]
    [SerializeField] GameObject MainPanel;
    [SerializeField] CanvasGroup skipButtonCanvasGroup;
    [SerializeField] Button SkipCutSceneButton;
    [SerializeField] Button SkipDialogButton;

    [SerializeField] private Image skipScreenTapImage;
    /// <summary>
    /// True only during the 0.5 second camera fade in SkipFade.
    /// </summary>
    public static bool Fading;

    private void AnimaticEnd ()
    {
        SkipCutSceneButton.gameObject.SetActive (true);
    }

    private void AnimaticStart ()
    {
        SkipCutSceneButton.gameObject.SetActive (false);
    }

    /// <summary>
    /// Shows or hides the panel according to the flag. It also stores that flag in showPanel, so a
    /// ShowPanel coroutine still waiting out its delay aborts after a hide.
    /// </summary>
    private void HideAllPanel(bool show)
    {
        if (disabled)
            return;

        showPanel = show;
        if (show && !ShowSkipAfterDialog)
        {
            ShowSkipAfterDialog = true;
            return;
        }

        MainPanel.SetActive(show);
    }

    /// <summary>
    /// Stopping coroutines prevents a delayed ShowPanel or ShowSkipButtonLater from reopening the
    /// panel or hiding the button afterwards.
    /// </summary>
    private void HidePanel()
    {
        SkipCutSceneButton.gameObject.SetActive(true);
        MainPanel.SetActive(false);
        StopAllCoroutines();
    }

    /// <summary>
    /// In-game cinematics get no panel. Otherwise the panel opens after 0.5 seconds, with the skip
    /// button held back for hideSkipButtonDuration.
    /// </summary>
    private void OnCinematicStarted(bool inGame)
    {
        ShowSkipAfterDialog = true;
        if (inGame)
            return;
        StartCoroutine(ShowPanel(true, 0.5f));
    }

    void OnDisable ()
    {
        GameEventSystem.UnregisterFromAllEvents(this);

        SkipCutSceneButton.onClick.RemoveListener (OnSkipCutsceneButtonPressed);
        SkipDialogButton.onClick.RemoveListener (OnSkipDialogButtonPressed);
    }

    private void OnEnable ()
    {
        Instance = this;

        SkipCutSceneButton.onClick.AddListener (OnSkipCutsceneButtonPressed);
        SkipDialogButton.onClick.AddListener (OnSkipDialogButtonPressed);

        // Listeners added inside this context are recorded against this object, which is what lets
        // OnDisable unregister them in one call.
        using (GameEventSystem.Context(this))
        {
            EventHolder o = GameEventSystem.Events;
            o.introStarted.AddListener(OnCinematicStarted);
            o.introFinished.AddListener(HidePanel);
            o.introFinished.AddListener(SkipEnable);
            o.outroStarted.AddListener(OnCinematicStarted);
            o.outroFinished.AddListener(HidePanel);
            o.tellStoryStarted.AddListener(OnTellStoryStarted);
            o.tellStoryFinished.AddListener(HidePanel);
            o.dialogShown.AddListener(ShowDialogButton);
            o.overlayDialog.AddListener(HideAllPanel);
            o.hideSkipDialogPanel.AddListener(DialogSkipSet);
            o.timelineSkipDisable.AddListener(SkipDisable);
            o.mapQuitSkipEnable.AddListener(HidePanel);
            o.mapQuitSkipEnable.AddListener(EnableBoolsForQuitMap);
            o.restartLevel.AddListener(ShowPanelOnRestartInTimeline);
            o.restartLevel.AddListener(SkipEnable);
            o.animaticStart.AddListener(AnimaticStart);
            o.animaticEnd.AddListener(AnimaticEnd);
        }
    }

    void OnSkipCutsceneButtonPressed ()
    {
        StartCoroutine (SkipFade ());
    }

    private void OnSkipDialogButtonPressed()
    {
        SkipDialogButton.gameObject.SetActive(false);
        GameEventSystem.Events.dialogSkipped.Invoke();
    }

    /// <summary>
    /// Passes showSkip false, so ShowPanel hides the cutscene skip button and never starts the
    /// delayed reveal.
    /// </summary>
    private void OnTellStoryStarted()
    {
        StartCoroutine(ShowPanel(false));
    }

    /// <summary>
    /// Static entry point. It throws if no Skip has been enabled yet, because Instance is still
    /// null.
    /// </summary>
    [CheatFunction(CheatCategory.InGame, true)]
    public static void CheatSkip ()
    {
        Instance.OnSkipCutsceneButtonPressed ();
    }


    /// <summary>
    /// show true hides the click-to-continue prompt and stops the tap image from catching clicks.
    /// show false does the reverse.
    /// </summary>
    public void DialogSkipSet (bool show)
    {
        clickToContinue.SetActive (!show);
        skipScreenTapImage.raycastTarget = !show;
    }

    public void EnableBoolsForQuitMap ()
    {
		SkipEnable ();
    }

    private void ShowDialogButton ()
    {
        SkipDialogButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Starts the coroutine that hides the skip buttons for 2 seconds and then fades them back in.
    /// </summary>
    public void SkipDisable (bool disable)
    {
        StartCoroutine (SkipDisableCoroutine());
    }

    /// <summary>
    /// StopAllCoroutines cancels any pending ShowPanel, ShowSkipButtonLater or SkipDisableCoroutine
    /// started by this component.
    /// </summary>
    public void SkipEnable()
    {
        disabled = false;
        showPanel = true;
        skipButtonCanvasGroup.alpha = 1;
        StopAllCoroutines();

	    DialogSkipPanel.SetActive(true);
    }

    /// <summary>
    /// The flags are read after the delay, so a hide or disable that arrives during the wait takes
    /// effect.
    /// </summary>
    IEnumerator ShowPanel (bool showSkip, float showDelay = 0)
    {
        yield return new WaitForSeconds(showDelay);
        if (disabled)
            yield break;

        if (!showPanel)
            yield break;

        MainPanel.SetActive (true);
        SkipCutSceneButton.gameObject.SetActive (false);

        if (showSkip && hideSkipButtonDuration > 0)
            StartCoroutine (ShowSkipButtonLater ());

        disabled = false;
    }

	/// <summary>
	/// On a level restart, reopens the panel only while a cinematic is playing.
	/// </summary>
	private void ShowPanelOnRestartInTimeline()
    {
	    if (!CineDirectorController.CinePlaying)
		    return;

	    MainPanel.SetActive (true);
	}

	private IEnumerator ShowSkipButtonLater ()
    {
        SkipCutSceneButton.gameObject.SetActive (false);
        // Divides by 1000 to convert milliseconds to the seconds WaitForSeconds expects.
        yield return new WaitForSeconds (hideSkipButtonDuration / 1000f);
        SkipCutSceneButton.gameObject.SetActive (true);
    }

    /// <summary>
    /// Sets alpha to 0 at once. After 2 seconds it hides the dialog skip button and panel, shows
    /// the main panel, and tweens alpha from 0 to 1 over 1 second.
    /// </summary>
    IEnumerator SkipDisableCoroutine ()
    {
        skipButtonCanvasGroup.alpha = 0;

        yield return new WaitForSeconds(2f);

        Action<float> changeAlpha = (f) =>
        {
            skipButtonCanvasGroup.alpha = f;
        };

        SkipDialogButton.gameObject.SetActive(false);
        MainPanel.SetActive(true);
        DialogSkipPanel.SetActive(false);
        LeanTween.value(gameObject, changeAlpha, 0f, 1f, 1f);
    }

    /// <summary>
    /// The director is stopped only after the 0.5 second fade completes.
    /// </summary>
    IEnumerator SkipFade ()
    {
        GameEventSystem.Events.destroyTimelineProps.Invoke();
        // Through the listener registered in OnEnable, this calls DialogSkipSet(false), which
        // shows click-to-continue and turns the tap image raycast back on.
        GameEventSystem.Events.hideSkipDialogPanel.Invoke (false);
        MainPanel.SetActive (false);
        Singleton<CameraGroup>.Instance.FadeCamera (true, 0.5f);
        Fading = true;
        yield return new WaitForSeconds (0.5f);
        Fading = false;
        CineDirectorController.Instance.Director.Stop ();

        // A true result means a tutorial timeline has taken over, so cinematicSkipped is not
        // raised.
        if (CineDirectorController.Instance.StartTutorialTimeline())
            yield break;

        GameEventSystem.Events.cinematicSkipped.Invoke();
    }
}
