using LanriTec;
using UnityEngine;
using UnityEngine.Timeline;

/// <summary>
/// Placed in a level's scenes: holds the level's intro and outro timelines and animatics, the
/// tutorial that follows the story, and the phone app the story unlocks.
/// </summary>
public class CinematicsHolder : MonoBehaviour
{
    [SerializeField] private TimelineAsset introAsset;
    [SerializeField] private TimelineAsset outroAsset;
    [SerializeField] private TimelineAsset tutorialAfterStoryAsset;

    [Tooltip("The intro itself is a tutorial.")]
    public bool introTutorial;

    [Tooltip("Set on the holder of a cinematic scene loaded over the level.")]
    [SerializeField] private bool isAdditive;

    [Header("Animatics")]
    [SerializeField] private string introAnimaticPath;
    [SerializeField] private string outroAnimaticPath;
    [Tooltip("Played after the outro timeline, skipped or not.")]
    [SerializeField] private string animaticOutroAfterTimeline;
    [SerializeField] private AnimaticInfo animaticInfo;

    [Header("Phone")]
    [Tooltip("The story of cineType unlocks the next post or chat of appType.")]
    public bool phoneAppNextUnlock;
    public PhonePopup.PhoneApp appType;
    public CineDirectorController.eCinematicToPlay cineType;
    [SerializeField] private string twinkleChatId;

    /// <summary>
    /// Set once the tutorial has been chained after the story, so it is chained only once.
    /// </summary>
    [HideInInspector]
    public bool tutorialPlayed;

    public TimelineAsset IntroAsset
    {
        get { return introAsset; }
        set { introAsset = value; }
    }

    public TimelineAsset OutroAsset
    {
        get { return outroAsset; }
        set { outroAsset = value; }
    }

    public TimelineAsset TutorialAfterStoryAsset
    {
        get { return tutorialAfterStoryAsset; }
    }

    public bool IsAdditive
    {
        get { return isAdditive; }
    }

    public string AnimaticOutroAfterTiemeline
    {
        get { return animaticOutroAfterTimeline; }
    }

    public AnimaticInfo AnimaticInfo
    {
        get { return animaticInfo; }
    }

    public string TwinkleChatId
    {
        get { return twinkleChatId; }
    }

    /// <summary>
    /// The intro is a tutorial, or a tutorial follows it.
    /// </summary>
    public bool IsTutorial()
    {
        return introTutorial || tutorialAfterStoryAsset != null;
    }

    public TimelineAsset GetTimelineAssetFor(CineDirectorController.eCinematicToPlay cinematic)
    {
        switch (cinematic)
        {
            case CineDirectorController.eCinematicToPlay.intro:
                return introAsset;
            case CineDirectorController.eCinematicToPlay.outro:
                return outroAsset;
            default:
                return null;
        }
    }

    /// <summary>
    /// An empty path means the cinematic has no animatic.
    /// </summary>
    public string GetAnimaticPath(CineDirectorController.eCinematicToPlay cinematic)
    {
        switch (cinematic)
        {
            case CineDirectorController.eCinematicToPlay.intro:
                return introAnimaticPath;
            case CineDirectorController.eCinematicToPlay.outro:
                return outroAnimaticPath;
            default:
                return string.Empty;
        }
    }
}
