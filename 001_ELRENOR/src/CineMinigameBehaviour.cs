/*
 * The first time its clip starts playing, this behaviour pauses the cinematic director and hides
 * the dialog overlay. If a minigame preset is set, it also starts that minigame. It listens to
 * hideSkipDialogPanel so that a skip block can stop it from acting.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;
using static ELRENOR.GameEventSystem;
using ELRENOR;

public class CineMinigameBehaviour : CharacterPlayableBehaviour
{
    public bool ShowSkipAfterDialog = true;
    public StartGame MinigamePreset;
    public bool IsTutorial;
    private bool skipped, dialogPlayed;
    
    [SerializeField] private PlayableDirector _director;

    /// <summary>
    /// With no director assigned, the getter falls back to the scene's PlayableDirector named
    /// CinematicDirector, and First throws if no director has that name.
    /// </summary>
    public PlayableDirector director
    {
        get
        {
            if (_director == null)
            {
                Debug.LogWarning("_director not set ");
                PlayableDirector[] l = GameObject.FindObjectsOfType<PlayableDirector>();
                PlayableDirector playableDirector = l.First((o) => { return o.name == "CinematicDirector"; });
                _director = playableDirector;
            }

            return _director;
        }

        set { _director = value; }
    }

    public override void OnGraphStart(Playable playable)
    {
        using (this.Context()){
            var E = Events;
            // Invoking hideSkipDialogPanel with false sets skipped, so later plays do nothing, and
            // invoking it with true clears skipped.
            E.hideSkipDialogPanel.AddListener(SetSkipBlock);
        }
    }

    private void SetSkipBlock(bool skip)
    {
        skipped = !skip;
    }

    public override void OnBehaviourPlay(Playable playable, FrameData info)
    {
        if (skipped)
        {
            return;
        }

        // dialogPlayed lets the rest of this method run at most once per behaviour instance.
        if (dialogPlayed)
            return;

        dialogPlayed = true;
        director.Pause();

        Skip.ShowSkipAfterDialog = ShowSkipAfterDialog;
        Events.overlayDialog.Invoke(false);

        if (MinigamePreset != null)
        {
            // Passing true here also clears this behaviour's own skipped flag through
            // SetSkipBlock.
            Events.hideSkipDialogPanel.Invoke(true);

            StartGameWithClient startMinigameClient = new StartGameWithClient
                {gameToStart = MinigamePreset};
            startMinigameClient.Execute(IsTutorial);
        }
    }
}
