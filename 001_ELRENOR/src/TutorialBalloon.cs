/*
 * Tutorial dialog balloon with Yes and No choices. Yes restarts the cinematic director on
 * timelineAsset, No reports that the tutorial was not started, and both raise dialogSkipped.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.Timeline;

public class TutorialBalloon : DialogBalloon
{
    [SerializeField] Vector2 textOffset;
    public TimelineAsset timelineAsset;

    protected override void OnEnable()
    {
        // The fit runs 0.05 s later through Invoke, not at once. Opening also raises
        // tutorialBalloonOpened.
        Invoke(nameof(FitToText), 0.05f);
        zPosition = zPositionEnum.overCharacter;

        GameEventSystem.Events.tutorialBalloonOpened.Invoke();
    }

    protected override Vector2 TextOffset()
    {
        return textOffset;
    }

    public void OnYesButtonPressed()
    {
        // Stops the director before swapping in the new asset, rebinds the tracks for it, then
        // starts 0.15 s into the timeline.
        CineDirectorController.Instance.Director.Stop();
        CineDirectorController.Instance.Director.playableAsset = timelineAsset;
        CineDirectorController.Instance.RebindTracks();

        CineDirectorController.Instance.Director.time = 0.15f;

        CineDirectorController.Instance.Director.Play();

        GameEventSystem.Events.dialogSkipped.Invoke();
    }

    public void OnNoButtonPressed()
    {
        GameEventSystem.Events.dialogSkipped.Invoke();
        GameEventSystem.Events.tutorialNotStarted.Invoke();
    }

    public void Close()
    {
        // Raises the overlay and closed events before the base close.
        GameEventSystem.Events.overlayDialog.Invoke(true);
        GameEventSystem.Events.tutorialBalloonClosed.Invoke();
        base.Close();
    }
}
