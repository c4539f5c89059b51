/*
 * Timeline clip that copies its minigame preset, skip-after-dialog flag and tutorial flag into
 * each CineMinigameBehaviour it creates, and keeps the last created behaviour in theBehaviour.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;

public class CineMinigameClip : CharacterClip
{
    public bool ShowSkipAfterDialog = true;
    public StartGame MinigamePreset;
    public bool IsTutorial;

    [HideInInspector]
    public CineMinigameBehaviour theBehaviour;

    CineMinigameBehaviour template = new CineMinigameBehaviour();

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<CineMinigameBehaviour>.Create(graph, template);
        theBehaviour = playable.GetBehaviour();
        theBehaviour.MinigamePreset = MinigamePreset;
        theBehaviour.ShowSkipAfterDialog = ShowSkipAfterDialog;
        theBehaviour.IsTutorial = IsTutorial;
        return playable;
    }
}
