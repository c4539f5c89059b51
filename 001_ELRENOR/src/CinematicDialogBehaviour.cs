/*
 * Shows one dialog line for a character, either as a speech balloon or as a subtitle, and by
 * default pauses the director until the dialog is skipped. On play, it localizes the text and can
 * split it into several texts. It then builds and configures the balloon, including phone,
 * tutorial, hint and service variants, and records itself on the character as the balloon's
 * origin. Listeners registered at creation close the balloon when the dialog is skipped, which
 * also resumes the director, or when timeline props are destroyed. After a skip,
 * dialogHasBeenSkipped stops later plays from reopening the dialog.
 */
using UnityEngine.Playables;
using System;
using System.Collections.Generic;
using UnityEngine;
using ELRENOR;
using static ELRENOR.GameEventSystem;
using UnityEngine.Timeline;
using Object = UnityEngine.Object;
using Application = UnityEngine.Application;

[Serializable]
public class CinematicDialogBehaviour : CharacterPlayableBehaviour
{
    /// <summary>
    /// behaviourIsPlaying is true from the moment a balloon or subtitle is opened until a skip, a
    /// pause or a force close clears it, and IsPlayingBalloon returns it.
    /// </summary>
    private bool behaviourIsPlaying;

    public bool forceCloseBalloonClip;
    /// <summary>
    /// Once this flag is set, OnBehaviourPlay returns early and the pause and skip handlers stop
    /// acting, so the dialog shows at most once per instance.
    /// </summary>
    private bool dialogHasBeenSkipped;
    /// <summary>
    /// When doesntPause is true, the director keeps running and the balloon's pausesGame is false.
    /// CreateBalloonIfNone forces it to true during an in-game cinematic.
    /// </summary>
    public bool doesntPause;
    private bool isMultiText;
    public string textToDisplay;
    public string localizationID;
    public float anchorOffset;
    public int pointerIndex;
    public DialogBalloon.eTypeOfDialog TypeOfDialog;
    public bool overrideMouthMovementOfCharacter;
    /// <summary>
    /// A value of zero or less, including the default of -1, means no mouth movement is started.
    /// </summary>
    public int moveMouthDuration = -1;
    public bool upsideDown;
    public string overrideAnchor;
    public bool overrideBalloonType;
    public bool multiBalloon;
    public bool deliveryBalloon;
    public DialogBalloon balloonPrefab;
    public int balloonPrefabIndex;
    public TutorialBalloonSide TutorialBalloonSide;
    public Sprite characterSprite;
    public string characterName;
    public string phoneTimeText;
    public Color dyeTutorialBalloonColor;
    public TimelineAsset TimelineAsset;
    public string hintButtonName;
    public bool isCoinRewarded;
    public Sprite balloonSprite;
    public float BubbleYOffset;
    /// <summary>
    /// This list is created or cleared on every play, and it is filled from the '%'-separated parts
    /// of textToDisplay when multiBalloon is set.
    /// </summary>
    private List<string> MultiBalloonTexts;
    
    [SerializeField] private PlayableDirector _director;

    /// <summary>
    /// Without an assigned director, the getter falls back to the first PlayableDirector found in
    /// the scene. CinematicDialogClip normally assigns the owner's director.
    /// </summary>
    public PlayableDirector director
    {
        get
        {
            if (_director == null)
            {
                Debug.LogWarning("_director not set ");
                _director = GameObject.FindObjectOfType<PlayableDirector>();
            }

            return _director;
        }

        set { _director = value; }
    }

    public override void OnPlayableCreate(Playable playable)
    {
        // The listeners are registered with this behaviour as owner, so that OnPlayableDestroy can
        // remove them all at once.
        Events.dialogSkipped.AddListener(OnDialogSkipped, this);

        Events.destroyTimelineProps.AddListener(ForceCloseBalloon, this);
    }

    public override void OnPlayableDestroy(Playable playable)
    {
        this.UnregisterFromAllEvents();
    }

    /// <summary>
    /// Leaving the clip closes its balloon or subtitle only when the dialog does not hold the
    /// director, which happens when doesntPause is set or an in-game cinematic runs. A dialog that
    /// pauses the director stays open until it is skipped.
    /// </summary>
    public override void OnBehaviourPause(Playable playable, FrameData info)
    {
        base.OnBehaviourPause(playable, info);
        var isInShow = false;
        if (CineDirectorController.Instance)
        {
            isInShow = CineDirectorController.Instance.inGameCine;
        }

        if (doesntPause || isInShow)
        {
            var stillPlaying = IsPlayingBalloon();
            if (!dialogHasBeenSkipped && characterBehaviour && stillPlaying)
            {
                dialogHasBeenSkipped = true;
                behaviourIsPlaying = false;

                // A force-close clip closes with the true argument and skips the close that
                // depends on the dialog type.
                if (forceCloseBalloonClip)
                {
                    characterBehaviour.Character.CloseBalloon(true);
                    return;
                }

                if (TypeOfDialog == DialogBalloon.eTypeOfDialog.balloon)
                {
                    characterBehaviour.Character.CloseBalloon();
                }
                else if (TypeOfDialog == DialogBalloon.eTypeOfDialog.subtitle)
                {
                    Singleton<SubtitleManager>.Instance.CloseSubtitle();
                }
            }
        }
    }

    public override void OnBehaviourPlay(Playable playable, FrameData info)
    {
        // A skipped dialog never reopens when the playhead enters the clip again.
        if (dialogHasBeenSkipped)
            return;

        // Nothing is shown without a BalloonManager, which supplies the pointer and prefab lists
        // used when the balloon is built.
        if (Singleton<BalloonManager>.Instance == null)
            return;

        CreateBalloonIfNone();

        base.OnBehaviourPlay(playable, info);
    }

    /// <summary>
    /// Each '%'-separated part is localized and added to the list, so 'a%b' adds the localizations
    /// of 'a' and of 'b'. Null or empty input adds nothing.
    /// </summary>
    private void TryParse(string stringToParse)
    {
        if (string.IsNullOrEmpty(stringToParse))
        {
            return;
        }

        string[] values = stringToParse.Split('%');
        foreach (var text in values)
        {
            MultiBalloonTexts.Add(Localization.Localize(text));
        }
    }

    /// <summary>
    /// The steps run in this order: reset the list, split the text, localize it and set the
    /// multi-text flag. Then it returns if a cinematic is being skipped or a balloon is already
    /// open, forces doesntPause during an in-game cinematic, picks the text to show and finally
    /// opens the balloon or subtitle.
    /// </summary>
    private void CreateBalloonIfNone()
    {
        if (MultiBalloonTexts != null)
        {
            MultiBalloonTexts.Clear();
        }
        else
        {
            MultiBalloonTexts = new List<string>();
        }

        if (multiBalloon)
        {
            TryParse(textToDisplay);
        }

        string textToShow;
        // In play mode the localized text is used, while in edit mode the raw text is kept. A
        // missing key appends ' {loca error}' to the raw text.
        if (Localization.HasKey(localizationID))
        {
            textToShow = Application.isPlaying ? Localization.Localize(localizationID) : textToDisplay;
        }
        else
        {
            textToShow = textToDisplay + " {loca error}";
        }
        textToDisplay = textToShow;

        if (MultiBalloonTexts.Count > 1)
        {
            isMultiText = true;
        }

        // Outside an in-game cinematic, nothing is shown while a LevelScheduler exists but is not
        // playing a cinematic.
        if (SkippingCinematic())
            return;

        // This check stops a second balloon from opening while this behaviour's balloon is still
        // open.
        if (IsPlayingBalloon())
            return;

        if (CineDirectorController.Instance && CineDirectorController.Instance.inGameCine)
        {
            doesntPause = true;
        }

        // For multi-text, only the first part is shown here, and the tutorial multi-text balloon
        // receives the whole list below.
        textToShow = isMultiText ? MultiBalloonTexts[0] : textToDisplay;
        
        if (characterBehaviour)
        {
            // A force-close clip only closes the current balloon. It neither marks itself as
            // playing nor pauses the director.
            if (forceCloseBalloonClip)
            {
                characterBehaviour.Character.CloseBalloon(true);
                return;
            }
            else if (overrideMouthMovementOfCharacter && moveMouthDuration > 0)
            {
                characterBehaviour.Character.EnableMouthMovement(moveMouthDuration);
            }

            if (TypeOfDialog == DialogBalloon.eTypeOfDialog.subtitle)
            {
                Singleton<SubtitleManager>.Instance.OpenWithText(textToShow, !doesntPause);
            }
            else
            {
                DialogBalloon customPrefab = null;
                if (overrideBalloonType)
                {
                    // balloonPrefabIndex selects from the manager's extraDialogBalloons, and
                    // pointerIndex selects from its pointers, so both indexes must be in range.
                    customPrefab = Singleton<BalloonManager>.Instance.Parameters.extraDialogBalloons[balloonPrefabIndex]
                        .prefab;
                }

                var balloon = characterBehaviour.Character.CreateDialogBalloon(
                    Singleton<BalloonManager>.Instance.Parameters.pointers[pointerIndex], textToShow, overrideAnchor,
                    customPrefab);

                // The extra setup applies only to an override prefab and depends on the runtime
                // balloon type. At most one branch runs, and they are tested in the order phone,
                // multi-text, hint, service.
                if (customPrefab != null && balloon as PhoneDialogBalloon != null)
                {
                    (balloon as PhoneDialogBalloon).SetCharacterSpriteAndName(characterSprite, characterName);
                    (balloon as PhoneDialogBalloon).SetTimeText(phoneTimeText);
                }
                else if (customPrefab != null && (balloon as TutorialMultiTextBalloon) != null)
                {
                    (balloon as TutorialMultiTextBalloon).mutliHintBalloonTexts = MultiBalloonTexts;
                    (balloon as TutorialMultiTextBalloon).hintButtonName = hintButtonName;
                    (balloon as TutorialMultiTextBalloon).Side = TutorialBalloonSide;
                }
                else if (customPrefab != null && (balloon as TutorialHintBalloon) != null)
                {
                    (balloon as TutorialHintBalloon).hintButtonName = hintButtonName;
                    (balloon as TutorialHintBalloon).Side = TutorialBalloonSide;
                    (balloon as TutorialHintBalloon).isCoinRewarded = isCoinRewarded;
                }
                else if (customPrefab != null && (balloon as TutorialServiceBalloon) != null)
                {
                    TutorialServiceBalloon tutorialBalloon = balloon as TutorialServiceBalloon;
                    tutorialBalloon.ChangeBalloonDisplayedSprite(balloonSprite);
                    tutorialBalloon.Dye(dyeTutorialBalloonColor);

                    if (deliveryBalloon)
                    {
                        tutorialBalloon.GetComponent<ColorPulse>().enabled = true;
                    }
                }

                if (upsideDown)
                {
                    balloon.Flip();
                }

                // These settings apply to every balloon type after the variant setup above.
                balloon.BubbleYOffset = BubbleYOffset;
                balloon.pausesGame = !doesntPause;
                balloon.SetOffset(anchorOffset);
                balloon.SETBALLOONPOSITION();

                characterBehaviour.Character.UpdateBalloonPosition();

                // A hint balloon with empty text is closed right after it is created.
                if (balloon is TutorialHintBalloon && string.IsNullOrEmpty(textToShow))
                {
                    characterBehaviour.Character.CloseBalloon(true);
                }
            }

            //Note that this target script is now responsible for this balloon
            characterBehaviour.Character._balloonOrigin = this;

            // From here on, the pause and skip handlers treat the dialog as open. A pausing dialog
            // stops the director until OnDialogSkipped resumes it.
            behaviourIsPlaying = true;
            if (!doesntPause)
            {
                this.director.Pause();
            }
        }
    }

    private bool SkippingCinematic()
    {
        // An in-game cinematic always counts as not skipping, and so does a scene with no
        // LevelScheduler.
        if (CineDirectorController.Instance && CineDirectorController.Instance.inGameCine) return false;
        
        return Singleton<LevelScheduler>.Instance && !Singleton<LevelScheduler>.Instance.IsPlayingCinematic();
    }

    /// <summary>
    /// Resizes the character's current balloon to fit its text and repositions it, which requires
    /// the balloon to be a DialogBalloon.
    /// </summary>
    public void FitToText()
    {
        if (characterBehaviour != null && characterBehaviour.Character.HasBalloon())
        {
            (characterBehaviour.Character.GetBalloon() as DialogBalloon).FitToText();
            characterBehaviour.Character.UpdateBalloonPosition();
        }
    }

    public bool IsPlayingBalloon()
    {
        return behaviourIsPlaying;
    }

    /// <summary>
    /// This method runs on destroyTimelineProps. Unlike OnDialogSkipped, it acts even when no
    /// balloon is open, and it does not resume the director.
    /// </summary>
    public void ForceCloseBalloon()
    {
        dialogHasBeenSkipped = true;
        behaviourIsPlaying = false;
        if (characterBehaviour)
        {
            characterBehaviour.Character.CloseBalloon();
            characterBehaviour.Character.StopMouthMovement();
        }
        
        if (TypeOfDialog == DialogBalloon.eTypeOfDialog.subtitle)
        {
            Singleton<SubtitleManager>.Instance.CloseSubtitle();
        }
    }

    /// <summary>
    /// Every dialog behaviour receives this event, but only the one whose balloon is open closes it
    /// and resumes the director. Mouth movement is stopped for any behaviour that has a character.
    /// </summary>
    void OnDialogSkipped()
    {
        if (!dialogHasBeenSkipped && characterBehaviour != null && IsPlayingBalloon())
        {
            dialogHasBeenSkipped = true;
            behaviourIsPlaying = false;
            characterBehaviour.Character.CloseBalloon();
            director.Resume();
        }
        if(characterBehaviour)
            characterBehaviour.Character.StopMouthMovement();
    }
}
