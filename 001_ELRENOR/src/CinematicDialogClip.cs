/*
 * Holds the inspector settings for one dialog line. Each time a playable is created, it copies
 * them into a new CinematicDialogBehaviour, together with the owner's PlayableDirector. The last
 * created behaviour is kept in theBehaviour.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;

[System.Serializable]
public class CinematicDialogClip : CharacterClip
{
    public bool forceCloseBalloonClip;
    public string textToDisplay;
    public string localizationId;
    public int pointerIndex;
    public float anchorOffsett;
    public string overrideAnchor;
    public bool moveMouthOfCharacter;
    [Tooltip("in milliseconds.")]
    public int moveMouthDuration = 1000;
    public bool upsideDown;
    public bool doesntPause;
    public bool overrideBalloonType;
    public bool multiBalloon;
    public bool deliveryBalloon;
    public int balloonPrefabIndex;
    public DialogBalloon balloonPrefab;
    public DialogBalloon.eTypeOfDialog TypeOfDialog;
    public Sprite characterSprite;
    public string characterName;
    public string phoneTimeText;
    public TimelineAsset timelineAsset;
    public string hintButtonName;
    public Color dyeTutorialBalloonColor = Color.white;
    public Sprite balloonSprite;
    public TutorialBalloonSide TutorialBalloonSide;
    public bool isCoinRewarded;
    public float BubbleYOffset;
    
    [HideInInspector]
    public CinematicDialogBehaviour theBehaviour;

    /// <summary>
    /// Every playable is created from this single instance, and the settings are then written onto
    /// each created behaviour.
    /// </summary>
    private CinematicDialogBehaviour template = new CinematicDialogBehaviour();

    public ClipCaps clipCaps => ClipCaps.None;
    /// <summary>
    /// New clips of this type get a default length of 0.5 seconds.
    /// </summary>
    public override double duration => 0.5;

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<CinematicDialogBehaviour>.Create(graph, template);
        theBehaviour = playable.GetBehaviour();
        theBehaviour.textToDisplay = textToDisplay;
        theBehaviour.anchorOffset = anchorOffsett;
        theBehaviour.pointerIndex = pointerIndex;
        theBehaviour.overrideBalloonType = overrideBalloonType;
        theBehaviour.deliveryBalloon = deliveryBalloon;
        theBehaviour.overrideAnchor = overrideAnchor;
        theBehaviour.balloonPrefab = balloonPrefab;
        theBehaviour.balloonPrefabIndex = balloonPrefabIndex;
        theBehaviour.characterName = characterName;
        theBehaviour.characterSprite = characterSprite;
        theBehaviour.phoneTimeText = phoneTimeText;
        theBehaviour.TypeOfDialog = TypeOfDialog;
        theBehaviour.TimelineAsset = timelineAsset;
        theBehaviour.hintButtonName = hintButtonName;
        theBehaviour.localizationID = localizationId;
        theBehaviour.doesntPause = doesntPause;
        theBehaviour.multiBalloon = multiBalloon;
        theBehaviour.upsideDown = upsideDown;
        // GetComponent returns null when the owner has no PlayableDirector, and only then does the
        // behaviour's director getter search the scene.
        theBehaviour.director = owner.GetComponent<PlayableDirector>();
        theBehaviour.balloonSprite = balloonSprite;
        theBehaviour.forceCloseBalloonClip = forceCloseBalloonClip;
        theBehaviour.TutorialBalloonSide = TutorialBalloonSide;
        theBehaviour.overrideMouthMovementOfCharacter = moveMouthOfCharacter;
        theBehaviour.dyeTutorialBalloonColor = dyeTutorialBalloonColor;
        theBehaviour.BubbleYOffset = BubbleYOffset;
        // The mouth duration is copied only when mouth movement is enabled; otherwise the
        // behaviour keeps its own value, which is -1 for a new instance and means no mouth
        // movement.
        if (moveMouthOfCharacter)
        {
            theBehaviour.moveMouthDuration = moveMouthDuration;
        } 
        // isCoinRewarded is copied only when it is true, so a false value leaves the behaviour's
        // value unchanged.
        if (isCoinRewarded)
        {
            theBehaviour.isCoinRewarded = isCoinRewarded;
        }

        return playable;
    }
}
