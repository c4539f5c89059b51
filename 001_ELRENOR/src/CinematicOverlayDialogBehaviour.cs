using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// Opens an overlay dialog from a cinematic, once per graph. The director waits while the dialog
/// shows and OverlayDialogPopup resumes it on closing; meanwhile OverlayDialogOn keeps the camera
/// fader track off, since the popup fades the camera itself.
/// </summary>
public class CinematicOverlayDialogBehaviour : PlayableBehaviour
{
    public static bool OverlayDialogOn;

    public OverlayDialog Dialog;
    private bool dialogPlayed;

    public override void OnPlayableCreate(Playable playable)
    {
        GameEventSystem.Events.overlayDialog.AddListener(OnOverlayDialog, this);
    }

    public override void OnPlayableDestroy(Playable playable)
    {
        this.UnregisterFromAllEvents();
    }

    public override void OnBehaviourPlay(Playable playable, FrameData info)
    {
        if (dialogPlayed || !Application.isPlaying)
            return;

        // Set before pausing, since pausing the director pauses this clip too.
        dialogPlayed = true;
        OverlayDialogOn = true;

        PlayableDirector director = playable.GetGraph().GetResolver() as PlayableDirector;
        director.Pause();
        GameEventSystem.Events.freezeSceneOnOverlayDialog.Invoke(true);

        var popup = PopupManager.PopWindow<OverlayDialogPopup>(PopupManager.popupList.overlayDialogPopup);
        popup.StartCoroutine(popup.Init(Dialog, director));
    }

    /// <summary>
    /// The popup sends true once it has resumed the director.
    /// </summary>
    private void OnOverlayDialog(bool closed)
    {
        if (closed)
        {
            OverlayDialogOn = false;
        }
    }
}
