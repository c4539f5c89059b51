/*
 * When a clip starts in play mode, plays its music through MusicManager and raises
 * timelineMusicPlay. This happens once per behaviour and is skipped after the cinematic has been
 * skipped.
 */
using UnityEngine;
using ELRENOR;
using UnityEngine.Playables;

[System.Serializable]
public class TimelineMusicBehaviour : PlayableBehaviour
{
    public Music music;
    private bool playing;
    private bool played;

    public override void OnBehaviourPlay (Playable playable, FrameData info)
    {
        if (CineDirectorController.Instance && CineDirectorController.Instance.skipped)
            return;

        if (!Application.isPlaying)
            return;

        if (playing)
            return;

        // With null music, the current track is stopped first, and Play is still called below.
        if (music == null)
            Singleton<MusicManager>.Instance.Stop (false);

        playing = true;
        MusicManager musicManager = Singleton<MusicManager>.Instance;
        musicManager.Play (music, true);
        GameEventSystem.Events.timelineMusicPlay.Invoke ();
    }
}
