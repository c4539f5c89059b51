/*
 * Drives one game character: its Animator, clip sequences played during cinematics through a
 * SimpleAnimation component, facial blend shapes, a single speech balloon, and carried props.
 * Update runs the frame logic: it pauses the Animator during minigames, pushes the run flag, turns
 * the character toward lookAtTarget, pins the balloon in front of the scene and then calls onTick.
 * LateUpdate writes the expression, blink and mouth blend shapes after the Animator has evaluated,
 * so they sit on top of the animation. ChangeCinematicAnimation starts a sequence coroutine that
 * plays every clip but the last, then hands over to a loop coroutine for the last clip. Cinematic
 * and dialog events stop these coroutines through the two stored handles and can destroy the
 * SimpleAnimation component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using DG.Tweening;
using UnityEngine.Events;
using System;

using UnityEngine.Animations;
using UnityEngine.Playables;
using System.Linq;
using UnityEngine.Audio;
using Debug = UnityEngine.Debug;

public class Character : ELRENORMono
{
    /// <summary>
    /// Default crossfade length in seconds, used when no CineAnimClipInfo gives a BlendLength;
    /// every crossfade is also capped at 40% of the clip's length.
    /// </summary>
    const float BLEND_DURATION = 0.3f;
    /// <summary>
    /// When false, Update disables the Animator while the scheduler reports a minigame and returns
    /// early, so rotation, balloon placement and onTick are skipped too.
    /// </summary>
    public bool AnimateInMinigames { get; set; }
    /// <summary>
    /// Copied into the Animator's "run" bool each frame, but only when hasRun found that parameter.
    /// </summary>
    public bool run { get; set; }
    public bool work { get; set; }

    #region Variables

    //Character
    [Header("Character")]
    [SerializeField] protected CharacterParameters characterParameters;
    [SerializeField] protected internal GameObject characterRenderer;
    /// <summary>
    /// Gates both the start of a new blink in EyeBlinkCoroutine and the writing of blink weights in
    /// EyeBlinkFunction; SetAutoEyeBlink changes it.
    /// </summary>
    [SerializeField] public bool autoEyeBlinkEnabled;
    /// <summary>
    /// AddPropInternal parents props to rightHand or leftHand; if the chosen hand is null, the prop
    /// is parented to this transform instead.
    /// </summary>
    [NotNull("This character won't be able to carry something without right hand")]
    public Transform rightHand;
    [NotNull("This character won't be able to carry something without left hand")]
    public Transform leftHand;
    /// <summary>
    /// The transform that Update turns toward lookAtTarget.
    /// </summary>
    [SerializeField] protected internal Transform characterTransform;
    /// <summary>
    /// A world point; Update overwrites its y with the character's own y, so the turn is only
    /// around the vertical axis.
    /// </summary>
    internal Vector3 lookAtTarget;
    [SerializeField] protected CharacterBodyType bodyType;

    //Outfits
    [Space(6)]
    [Header("Outfits")]
    public CustomerOutfit[] outfits;

    //Facial Expression
    [Header("Facial Expression")]
    protected int facialExpressionBlendStartTime;
    /// <summary>
    /// The snapshot a blend starts from. It is taken from currentFacialExpression, or read from the
    /// mesh when no current expression exists.
    /// </summary>
    protected FacialExpression.Settings previousFacialExpression;
    /// <summary>
    /// The settings LateUpdate applies to the head mesh each frame; while this is null, no
    /// expression is written.
    /// </summary>
    protected FacialExpression.Settings currentFacialExpression;
    /// <summary>
    /// The blend target. It is non-null only while a blend is running and is cleared once
    /// facialExpressionBlendDuration has passed.
    /// </summary>
    protected FacialExpression.Settings blendingFacialExpressionSettings;
    /// <summary>
    /// Written by the EyeBlink coroutine in the range 0 (open) to 100 (closed), and applied in
    /// LateUpdate by EyeBlinkFunction.
    /// </summary>
    protected float eyeBlendShapeWeight;
    protected const float blendShapeEyesOpened = 0f;
    protected const float blendShapeEyesClosed = 100f;

    //Mouth movement
    [Header("Mouth Movement Parameters")]
    protected bool overrideMouthMovement;
    /// <summary>
    /// End time in milliseconds of Time.time; StopMouthMovement resets it to 0.
    /// </summary>
    protected int moveMouthEndTime;

    [Header("Animator")]
    [SerializeField] protected SkinnedMeshRenderer headSkinnedMeshRenderer;

    /// <summary>
    /// animator component on character
    /// </summary>
    [SerializeField] public Animator characterAnimator;
    /// <summary>
    /// Degrees per second passed to Quaternion.RotateTowards; GetRotateSpeed halves it during
    /// cinematics.
    /// </summary>
    [SerializeField] protected float rotateSpeed = 1600f;

    #region Animation
    /// <summary>
    /// Created on demand on the Animator's GameObject by PlayPauseCinematicAnimations and destroyed
    /// by StopCineAnimationCoroutine(true), so the next sequence creates it again.
    /// </summary>
    internal SimpleAnimation cineSimpleAnimation;
    /// <summary>
    /// The first AnimationPlayableOutput of the SimpleAnimation graph, cached when the component is
    /// created.
    /// </summary>
    internal AnimationPlayableOutput cineAnimationOutput;
    /// <summary>
    /// Handle of the running clip sequence; LoopOnClipCoroutine disposes of it as soon as it takes
    /// over.
    /// </summary>
    internal Coroutine cineAnimationCoroutine;
    /// <summary>
    /// Handle of the last-clip loop; OnDialogSkipped starts a new loop only while this is null.
    /// </summary>
    internal Coroutine cineAnimationLoopOnLastCoroutine;
    /// <summary>
    /// Set to the last clip of the most recent list; OnDialogSkipped loops it.
    /// </summary>
    AnimationClip lastPauseClip;
    AnimationClip old;
    AnimatorOverrideController animatorOverrideController;

    /// <summary>
    /// Cached by CheckAvailableAnimatorProperties so Update sets "run" only on controllers that
    /// have it.
    /// </summary>
    bool hasRun;

    #endregion

    #region Balloons
    /// <summary>
    /// anchor que sobe pra cada personagem
    /// </summary>
    [Header("Balloons")]
    [SerializeField] protected Transform balloonAnchor;
    /// <summary>
    /// sobreescreve qual a posição do balão
    /// </summary>
    Transform balloonAnchorOverrideTransform;

    /// <summary>
    /// The one balloon this character owns; SetBalloon and CreateDialogBalloon close the previous
    /// balloon before replacing it.
    /// </summary>
    protected Balloon _balloon;
    [HideInInspector]
    public CinematicDialogBehaviour _balloonOrigin;
    public AnchorPoint luggageArrivePoint;
    public bool hasLuggage;
    public List<Customer> fakeCustomerPrefab;

    AnimationClipPlayable _clipPlayable;
    public List<Customer> fakeCustomersList = new List<Customer>();
    RuntimeAnimatorController originalAnimator;

    /// <summary>
    /// When non-zero, this replaces the balloon anchor position outright as an absolute world
    /// position, not as an offset.
    /// </summary>
    internal Vector3 BalloonShift;
    #endregion

    /// <summary>
    /// Mixer group through which PlaySFX routes this character's sounds.
    /// </summary>
    protected internal AudioMixerGroup audioMixerGroup;
    public CharacterVoicePack voicePack;
    /// <summary>
    /// Invoked at the end of every Update that gets past the scheduler, animator and minigame early
    /// returns.
    /// </summary>
    public Action onTick;
    #endregion

    /// <summary>
    /// Only ever activated, by CheckMask when the current level is listed in LevelsWithMasks.
    /// </summary>
    public GameObject MaskObject;
    /// <summary>
    /// Closes the previous balloon but does not destroy it, then swaps in the new one. The pop-up
    /// sound plays only for a non-null value, so passing null simply drops the reference.
    /// </summary>
    public void SetBalloon(Balloon value)
    {
        CloseBalloon();
        _balloon = value;
        if (_balloon)
        {
            PlaySFX(ScriptableObjectSingleton<GameParameters>.Instance.customerBalloonPopUpSFX);
        }
    }

    /// <summary>
    /// Listener for freezeSceneOnOverlayDialog: true sets the Animator speed to 0, which halts its
    /// playback; false sets it back to 1.
    /// </summary>
    private void SetAnimatorSpeed(bool freeze)
    {
        this.characterAnimator.speed = freeze ? 0 : 1;
    }

    public SkinnedMeshRenderer GetHeadSkinnedMeshRenderer()
    {
        return headSkinnedMeshRenderer;
    }

    /// <summary>
    /// Registers the event listeners inside a GameEventSystem.Context(this) scope. The onClearLevel
    /// listener deactivates the whole GameObject. Because coroutines stop when the object is
    /// disabled, each enable starts the blink coroutine again, but only when characterParameters is
    /// assigned.
    /// </summary>
    protected virtual void OnEnable()
    {
        using (GameEventSystem.Context(this))
        {
            var events = GameEventSystem.Events;
            //Local Event
            events.onClearLevel.AddListener(() =>
            {
                gameObject.SetActive(false);
            });

            events.cinematicSkipped.AddListener(OnCinematicSkippedOrFinished);
            events.introFinished.AddListener(OnCinematicSkippedOrFinished);
            events.outroFinished.AddListener(OnCinematicSkippedOrFinished);

            events.introStarted.AddListener(OnCinematicsStarted);
            events.outroStarted.AddListener(OnCinematicsStarted);
            events.dialogSkipped.AddListener(OnDialogSkipped);

            events.freezeSceneOnOverlayDialog.AddListener(SetAnimatorSpeed);
        }

        CheckMask();
        CheckAvailableAnimatorProperties();

        if (characterParameters)
        {
            StartCoroutine(EyeBlinkCoroutine());
        }
    }

    /// <summary>
    /// Compares each listed level to the scheduler's current level. It never turns the mask off.
    /// </summary>
    private void CheckMask()
    {
        foreach(var item in ScriptableObjectSingleton<GameParameters>.Instance.LevelsWithMasks)
        {
            if(item == LevelScheduler.Instance.CurrentLevel && MaskObject != null)
            {
                MaskObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Refreshed on enable and whenever a cinematic starts, finishes or is skipped.
    /// </summary>
    void CheckAvailableAnimatorProperties()
    {
        hasRun = characterAnimator && characterAnimator.HasProperty("run");
    }

    private void OnCinematicsStarted(bool inGame)
    {
        CheckAvailableAnimatorProperties();
    }


    /// <summary>
    /// Stops lip movement and closes the balloon, unless the in-game cinematic loader is paused. It
    /// then kills the sequence coroutine and destroys the SimpleAnimation component, leaving the
    /// Animator as the only driver.
    /// </summary>
    void OnCinematicSkippedOrFinished()
    {
        StopMouthMovement();
        if (!InGameCinematicSceneLoader.Instance.Pause)
            CloseBalloon();

        StopCineAnimationCoroutine(true);
        CheckAvailableAnimatorProperties();
    }


    /// <summary>
    /// Runs only if a cinematic SimpleAnimation exists and no loop is already running. It cancels
    /// the sequence and loops lastPauseClip with a crossfade; with no option given, that loop lasts
    /// as long as CineDirectorController.CinePlaying is true.
    /// </summary>
    void OnDialogSkipped()
    {
        if (cineSimpleAnimation && cineAnimationLoopOnLastCoroutine == null)
        {
            StopCineAnimationCoroutine();
            this.StopAndStartCoroutine(ref cineAnimationLoopOnLastCoroutine, LoopOnClipCoroutine(lastPauseClip, true)); 
        }
    }


    /// <summary>
    /// A state whose weight is below 0.1 is rewound so it starts from the beginning rather than
    /// resuming. If more than one state has weight, the target is snapped to weight 1 and every
    /// other state is zeroed and stopped, with no blend. Otherwise a normal CrossFade runs over
    /// duration. Example: A has weight 0.6 and B has 0.4, target C, so C plays at full weight at
    /// once. The method always returns true.
    /// </summary>
    private bool TryToCrossfadeTo(string stateName, float duration = BLEND_DURATION)
    {
        if (cineSimpleAnimation.GetState(stateName).weight < 0.1f)
        {
            cineSimpleAnimation.GetState(stateName).normalizedTime = 0;
        }
        if (CharacterBehaviour.ShowDebug.showDebug)
        {
            DisplayAllSimpleCineStates();
        }
        int NbUsedLayers = 0;
        foreach (SimpleAnimation.State state in cineSimpleAnimation.GetStates())
        {
            if (state.weight > 0)
            {
                NbUsedLayers++;
            }
        }

        if (NbUsedLayers > 1)
        {
            foreach (SimpleAnimation.State state in cineSimpleAnimation.GetStates())
            {
                if (state.name == stateName)
                {
                    state.weight = 1;
                    cineSimpleAnimation.Play(state.name);
                }
                else
                {
                    state.weight = 0;
                    cineSimpleAnimation.Stop(state.name);
                }
            }

            cineSimpleAnimation.Play(stateName);
        }
        else
        {
            cineSimpleAnimation.CrossFade(stateName, duration);
        }

        return true;
    }


    /// <summary>
    /// Only the sequence coroutine is stopped here; cineAnimationLoopOnLastCoroutine keeps running.
    /// Passing destroy=true also removes the SimpleAnimation component.
    /// </summary>
    public void StopCineAnimationCoroutine(bool destroy = false)
    {

        if (cineAnimationCoroutine != null)
        {
            this.DestroyCoroutine(ref cineAnimationCoroutine);
        }
        if (destroy && cineSimpleAnimation)
            Destroy(cineSimpleAnimation);
    }

    public event Action onUpdateAnimationParameters;
    /// <summary>
    /// Skipped while the Animator's GameObject is inactive. Subscribers to
    /// onUpdateAnimationParameters get one call per frame to push their own parameters.
    /// </summary>
    private void UpdateAnimatorParameters()
    {
        if (characterAnimator.gameObject.activeInHierarchy)
        {
            if (hasRun) characterAnimator.SetBool("run", run);

            if (onUpdateAnimationParameters != null) onUpdateAnimationParameters.Invoke();
        }
    }

    public Animator GetAnimator()
    {
        return characterAnimator;
    }

    /// <summary>
    /// These setters pass straight to the Animator with no null or parameter checks. The int
    /// overloads take a hash, for example from Animator.StringToHash.
    /// </summary>
    public void AnimatorSetBool(string paramName, bool value)
    {
        characterAnimator.SetBool(paramName, value);
    }

    public void AnimatorSetBool(int paramHash, bool value)
    {
        characterAnimator.SetBool(paramHash, value);
    }


    public void AnimatorSetTrigger(string paramName)
    {
        characterAnimator.SetTrigger(paramName);
    }

    public void AnimatorSetTrigger(int paramHash)
    {
        characterAnimator.SetTrigger(paramHash);
    }


    public void AnimatorSetFloat(string paramName, float value)
    {
        characterAnimator.SetFloat(paramName, value);
    }

    public void AnimatorSetFloat(int paramHash, float value)
    {
        characterAnimator.SetFloat(paramHash, value);
    }


    public void AnimatorSetInt(string paramName, int value)
    {
        characterAnimator.SetInteger(paramName, value);
    }
    public void AnimatorSetInt(int paramHash, int value)
    {
        characterAnimator.SetInteger(paramHash, value);
    }


    /// <summary>
    /// Clamped to at least 0.001, so a request for 0 leaves the output at weight 0.001. Nothing
    /// happens when no SimpleAnimation exists.
    /// </summary>
    public void SetCineAnimationOutputWeight(float newWeight)
    {
        if (cineSimpleAnimation)
            cineAnimationOutput.SetWeight(Mathf.Max(0.001f, newWeight));
    }

    private void OverrideCineAnimationOutput()
    {
        cineAnimationOutput = (AnimationPlayableOutput)cineSimpleAnimation.GetGraph().GetOutputByType<AnimationPlayableOutput>(0);
    }


    /// <summary>
    /// Runs only in play mode. Both the sequence and the loop coroutine are cancelled first, so
    /// only one coroutine drives the SimpleAnimation at a time.
    /// </summary>
    public void ChangeCinematicAnimation(List<AnimationClip> clips, List<CineAnimClipInfo> options)
    {
        if (Application.isPlaying)
        {
            StopCineAnimationCoroutine();

            if (cineAnimationLoopOnLastCoroutine != null)
            {
                this.DestroyCoroutine(ref cineAnimationLoopOnLastCoroutine);
            }

            cineAnimationCoroutine = StartCoroutine(PlayPauseCinematicAnimations(clips, options));
        }
    }

    /// <summary>
    /// A null or empty list stops and zeroes every state and drops the output weight to its
    /// minimum. Otherwise, after the end of the frame, the component is fetched or created, a state
    /// is added for each clip, and every clip except the last plays in order. The last clip is
    /// handed to LoopOnClipCoroutine.
    /// </summary>
    IEnumerator PlayPauseCinematicAnimations(List<AnimationClip> clips, List<CineAnimClipInfo> options)
    {

        if (clips == null || clips.Count == 0)
        {
            if (cineSimpleAnimation)
            {
                foreach (SimpleAnimation.State state in cineSimpleAnimation.GetStates())
                {
                    state.weight = 0;
                    cineSimpleAnimation.Stop(state.name);
                }
                cineSimpleAnimation.Stop();
                SetCineAnimationOutputWeight(0);
            }
            yield break;
        }

        yield return new WaitForEndOfFrame();

        #region SetAnimlocalInfo 

        // Any exception while creating the component leaves cineSimpleAnimation null, so the
        // playback block below is skipped entirely.
        try
        {
            if (!this.cineSimpleAnimation)     // Fetch the SimpleAnimation component   
            {
                cineSimpleAnimation = this.characterAnimator.gameObject.EnsureExists<SimpleAnimation>();
                cineSimpleAnimation.enabled = true;
                OverrideCineAnimationOutput();
            }
        }
        catch (Exception)
        {
            cineSimpleAnimation = null;
        }

        #endregion

        #region PlayAnimations
        if (cineSimpleAnimation)
        {
            #region create states
            foreach (AnimationClip aClip in clips)
            {
                // States are keyed by clip name. A second clip with the same name reuses the state
                // added for the first one.
                bool stateAlreadyExists = cineSimpleAnimation.GetStates().Any(state => state.name == aClip.name);
                if (!stateAlreadyExists)
                {
                    cineSimpleAnimation.AddClip(aClip, aClip.name);
                    cineSimpleAnimation.GetState(aClip.name).weight = 0;
                    cineSimpleAnimation.GetState(aClip.name).normalizedTime = 0;
                }

                // After this loop, lastPauseClip holds the final clip of the list.
                lastPauseClip = aClip;
            }
            #endregion



            // Stops one clip short of the end, so clips[aClipIndex + 1] is always valid.
            for (int aClipIndex = 0; aClipIndex < clips.Count - 1; aClipIndex++)
            {
                AnimationClip aClip = clips[aClipIndex];
                int loopCount = 1;
                int waitTime = 0;
                float duration = BLEND_DURATION;

                // Options are matched to clips by index. Clips beyond options.Count get one loop,
                // no forced wait and BLEND_DURATION.
                if (aClipIndex < options.Count)
                {
                    var option = options[aClipIndex];
                    loopCount = option.loopCount;
                    waitTime = option.ForceClipLength;
                    duration = option.BlendLength;
                }

                // A loopCount of 0 or less skips this clip entirely.
                for (int loop = 0; loop < loopCount; loop++)
                {
                    // Example: a 0.3 s blend on a 0.5 s clip gives min(0.3, 0.2) = 0.2 s.
                    var crossFadeDuration = Mathf.Min(duration, aClip.length * 0.4f);

                    #region Play animation
                    TryToCrossfadeTo(aClip.name, crossFadeDuration);
                    #endregion


                    #region WAIT TIME TO CROSSFADE to next animation (clipToUseIndex + 1)

                    float nextCrossFadeDuration = 0f;

                    // The next fade is capped at 40% of the next clip and at half of this one. The
                    // wait ends early by that amount so the fade overlaps this clip's tail.
                    // Example: a 2 s clip followed by a 1 s clip with a 0.3 s blend gives a 0.3 s
                    // fade and a 1.7 s wait.
                    nextCrossFadeDuration = Mathf.Min(duration, clips[aClipIndex + 1].length * 0.4f);
                    nextCrossFadeDuration = Mathf.Min(nextCrossFadeDuration, aClip.length / 2);

                    // A positive ForceClipLength is in milliseconds and replaces the computed
                    // wait: 1500 gives 1.5 s whatever the clip's length.
                    var delay = waitTime <= 0 ? aClip.length - nextCrossFadeDuration : waitTime / 1000f;
                    yield return new WaitForSeconds(delay);

                    #endregion
                }

            }

            // Uses the last element of options, not the option at the last clip's index. With no
            // options, a fresh CineAnimClipInfo is passed, so the option is still non-null and the
            // loop-while-CinePlaying branch is not taken from here.
            CineAnimClipInfo lastOption = new CineAnimClipInfo();
            if (options.Count > 0)
            {
                lastOption = options.LastOrDefault();
            }
            // The new loop is stored in cineAnimationLoopOnLastCoroutine, the handle that
            // OnDialogSkipped and ChangeCinematicAnimation check.
            this.StopAndStartCoroutine(ref cineAnimationLoopOnLastCoroutine, LoopOnClipCoroutine(clips.Last(), true, lastOption));
        }
        #endregion
    }

    /// <summary>
    /// A null option loops the clip for as long as CineDirectorController.CinePlaying is true; a
    /// non-null option plays it loopCount times, pausing ForceClipLength milliseconds after each loop.
    /// </summary>
    IEnumerator LoopOnClipCoroutine(AnimationClip aClip, bool crossfade = false, CineAnimClipInfo option = null)
    {

        // This runs before the first yield, so the handle of the sequence coroutine that started
        // this loop is disposed of at once.
        this.DestroyCoroutine(ref cineAnimationCoroutine);

        int loopCounter = 0;
        int waitTime = 0;
        float duration = BLEND_DURATION;

        if (option != null)
        {
            waitTime = option.ForceClipLength;
            loopCounter = option.loopCount;
            duration = option.BlendLength;
        }


        // With crossfade and an option, all loopCount passes are spent in the crossfade loop, so
        // the plain Play loop below runs zero times. Example: loopCount 2, ForceClipLength 500 and
        // a 1 s clip give two crossfades 1.5 s apart.
        if (crossfade)
        {
            var crossFadeDuration = Mathf.Min(duration, aClip.length * 0.4f);

            if (option != null)
            {
                while (loopCounter > 0)
                {
                    loopCounter--;
                    TryToCrossfadeTo(aClip.name, crossFadeDuration);
                    yield return new WaitForSeconds(aClip.length + waitTime / 1000f);
                }
            }
            else
            {
                TryToCrossfadeTo(aClip.name, crossFadeDuration);
                yield return new WaitForSeconds(aClip.length);
            }
        }

        if (option != null)
        {
            while (loopCounter > 0)
            {
                loopCounter--;
                cineSimpleAnimation.Play(aClip.name);
                yield return new WaitForSeconds(aClip.length + waitTime / 1000f);
            }
        }
        else
        {
            // Restarts the clip every clip length until the cinematic stops playing.
            while (CineDirectorController.CinePlaying)
            {
                cineSimpleAnimation.Play(aClip.name);
                yield return new WaitForSeconds(aClip.length);
            }
        }
    }



    void DisplayAllSimpleCineStates()
    {
        foreach(SimpleAnimation.State theState in cineSimpleAnimation.GetStates())
        {
        }
    }
					   
	/// <summary>
	/// The canvas z stays where the canvas is when the balloon is set to onCamera; otherwise it
	/// takes the anchor's z. Update later rewrites z every frame.
	/// </summary>
	public void UpdateBalloonPosition()
	{
		if(_balloon && _balloon.parentCanvas)
		{
			float zPos = _balloon.zPosition == Balloon.zPositionEnum.onCamera ? _balloon.parentCanvas.transform.position.z : GetBalloonAnchorPosition().z;
			Vector3 v = new Vector3(GetBalloonAnchorPosition().x, GetBalloonAnchorPosition().y, zPos);
			_balloon.parentCanvas.transform.position = v;
		}
	}

    /// <summary>
    /// The override anchor is cleared before the old balloon closes, so an override applies only to
    /// the balloon created by this call. The direct cast throws if the manager returns a balloon of
    /// another type.
    /// </summary>
    public DialogBalloon CreateDialogBalloon(BalloonParameters.BalloonPointer pointer, string textValue, string overrideAnchor = "", DialogBalloon prefab = null)
    {
        this.balloonAnchorOverrideTransform = null;
        CloseBalloon();
        if (!string.IsNullOrEmpty(overrideAnchor))
        {
            OverrideBalloonAnchorPosition(overrideAnchor);
        }
        this._balloon = Singleton<BalloonManager>.Instance.CreateDialogBalloon(GetBalloonAnchorPosition(), pointer, textValue, prefab);
        return (DialogBalloon)_balloon;
    }

    /// <summary>
    /// Searches the hierarchy under transformCached by name. If the name is missing, a warning is
    /// logged and the default anchor is used.
    /// </summary>
    private void OverrideBalloonAnchorPosition(string overrideAnchor)
    {
        Transform o = transformCached.FindRecursive(overrideAnchor);
        if (o)
        {
            this.balloonAnchorOverrideTransform = o;
        }
        else
        {
            Debug.LogWarning("Could find override anchor named " + overrideAnchor + ". Using default balloon anchor instead");
            this.balloonAnchorOverrideTransform = null;
        }
    }

    /// <summary>
    /// Keeps the reference, so HasBalloon still reports true after a close.
    /// </summary>
    public void CloseBalloon(bool isForced = false)
    {
        if (_balloon != null)
        {
            _balloon.Close(isForced);
        }
    }

    /// <summary>
    /// Does not clear _balloon. Unity's overloaded null check makes it compare equal to null once
    /// the destruction takes effect.
    /// </summary>
    public void DestroyBalloon()
    {
        if (_balloon != null)
        {
            Destroy(_balloon.gameObject);
        }
    }

    /// <summary>
    /// Logs an error and does nothing when the current balloon is not a ServiceBalloon. Product
    /// sprites are passed on in list order.
    /// </summary>
    public void UpdateServiceBalloonProducts(List<Product> products)
    {
        ServiceBalloon balloon = _balloon as ServiceBalloon;
        if (balloon == null)
        {
            Debug.LogErrorFormat("Can't find service ballon on {0}", gameObject);
            return;
        }
        var sprites = new List<Sprite>();
        for (int i = 0; i < products.Count; i++)
        {
            sprites.Add(products[i].sprite);
        }
        balloon.InitWithMultiSprites(sprites);
    }

    public bool HasBalloon()
    {
        return _balloon != null;
    }

    public Balloon GetBalloon()
    {
        return _balloon;
    }

    /// <summary>
    /// The override transform wins first, then a non-zero BalloonShift, then balloonAnchor.
    /// </summary>
    public Vector3 GetBalloonAnchorPosition()
    {
        if (this.balloonAnchorOverrideTransform != null)
        {
            return balloonAnchorOverrideTransform.position;
        }

        Vector3 rv = balloonAnchor.position;
        if (BalloonShift != Vector3.zero)
        {
            rv = BalloonShift;
        }
			
        return rv;
    }

    /// <summary>
    /// Example: the default 1600 degrees per second becomes 800 while a cinematic plays.
    /// </summary>
    public float GetRotateSpeed()
    {
        if (LevelScheduler.Instance.IsPlayingCinematic())
        {
            return rotateSpeed / 2f;
        }
        return rotateSpeed;
    }

    public void PlaySFX(SFX sfx)
    {
        SFXSingletonPlayer.StaticPlay(sfx, audioMixerGroup);
    }

    /// <summary>
    /// Order matters: the Animator is enabled and fed before the rotation, the balloon placement
    /// and onTick.
    /// </summary>
    public void Update()
    {
        LevelScheduler scheduler = LevelScheduler.Instance;
        if (!scheduler)
        {
            return;
        }
        if (!this.characterAnimator)
        {
            Debug.Log(this.name + " has no animator " + transform.HierarchyPath());
            return;
        }
        if (!AnimateInMinigames)
            if (scheduler.IsInMinigame())
            {
                characterAnimator.enabled = false;
                return;
            }
        // Re-enables the Animator on the first frame after a minigame ends, or when
        // AnimateInMinigames is true.
        if (!characterAnimator.enabled)
            {
                characterAnimator.enabled = true;
            }

        UpdateAnimatorParameters();

        // Flattening the target's height keeps LookRotation level. The 0.01 squared-distance
        // threshold ignores targets within 0.1 units, where the direction would be unstable.
        lookAtTarget.y = characterTransform.position.y;
        Vector3 relativePos = lookAtTarget - characterTransform.position;

        // Only rotate if the direction is meaningful
        if (relativePos.sqrMagnitude > 0.01f)
        {
            // Smoothly rotate towards the target point.
            characterTransform.rotation = Quaternion.RotateTowards(
                characterTransform.rotation,
                Quaternion.LookRotation(relativePos),
                Time.deltaTime * GetRotateSpeed()
            );
        }

        if (_balloon != null)
        {
            // The balloon z is forced to -PlaneProj.Instance.Depth + 0.1 each frame. The canvas is
            // only written when the position actually changes.
            Vector3 anchorPos = GetBalloonAnchorPosition();
            //para ter garantia que o balao sempre ta na frente de todo os characters e cenarios
            Vector3 newPos = new Vector3(anchorPos.x, anchorPos.y, -PlaneProj.Instance.Depth + 0.1f); 
            if (newPos != _balloon.parentCanvas.transform.position) _balloon.parentCanvas.transform.position = newPos;
        }

        if (onTick != null) onTick();
    }

    // Update is called once per frame.
    void LateUpdate()
    {
        // The expression runs first, then the blink, which only raises eye shapes 6 and 7, then
        // the mouth on shape 14. So blinking and talking override the expression on those shapes.
        FacialExpressionFunction();
        EyeBlinkFunction();
        MoveMouthFunction();
    }

    /// <summary>
    /// A null expression is ignored.
    /// </summary>
    public void BlendInFacialExpression(FacialExpression facialExpression)
    {
        if (!facialExpression)
        {
            return;
        }
        BlendInFacialExpressionSettings(facialExpression.settings);
    }

    /// <summary>
    /// Snapshots the current state as the blend start. When there is no current expression, it is
    /// read from the mesh first, which also makes currentFacialExpression non-null so the blend
    /// gets applied. The start is recorded in milliseconds.
    /// </summary>
    public void BlendInFacialExpressionSettings(FacialExpression.Settings facialExpressionSettings)
    {
        if (facialExpressionSettings == null)
        {
            return;
        }
        SetPreviousFacialExpression();
        this.blendingFacialExpressionSettings = facialExpressionSettings;
        this.facialExpressionBlendStartTime = (int)(Time.time * 1000f);
    }

    /// <summary>
    /// Applies the settings immediately and cancels any blend in progress.
    /// </summary>
    public void SetCurrentFacialExpressionSettings(FacialExpression.Settings facialExpressionSettings)
    {
        this.SetPreviousFacialExpression();
        this.currentFacialExpression = facialExpressionSettings;
        this.blendingFacialExpressionSettings = null;
    }

    /// <summary>
    /// With current set to null, LateUpdate stops writing expressions until new settings arrive.
    /// </summary>
    public void ClearCurrentFacialExpression()
    {
        previousFacialExpression = this.currentFacialExpression;
        this.currentFacialExpression = null;
    }

    protected void SetPreviousFacialExpression()
    {
        if (this.currentFacialExpression == null)
        {
            this.currentFacialExpression = this.GenerateFacialExpressionSettingsFromSkinnedMesh();
        }
        this.previousFacialExpression = this.currentFacialExpression;
    }

    public FacialExpression.Settings GetCurrentFacialExpressionSettings()
    {
        return this.currentFacialExpression;
    }

    public FacialExpression.Settings GenerateFacialExpressionSettingsFromSkinnedMesh()
    {
        return FacialExpression.Settings.GetSettingsFromSkinnedMesh(this.headSkinnedMeshRenderer);
    }

    /// <summary>
    /// The blend factor is elapsed milliseconds divided by facialExpressionBlendDuration. Example:
    /// 50 ms into a 200 ms blend gives 0.25.
    /// </summary>
    protected void FacialExpressionFunction()
    {
        // Can't do anything without a settings.
        if (this.currentFacialExpression == null)
        {
            return;
        }

        // Lerp into expression?
        if (this.blendingFacialExpressionSettings != null)
        {
            if (this.previousFacialExpression == null)
            {
                this.previousFacialExpression = this.GenerateFacialExpressionSettingsFromSkinnedMesh();
            }
            int currentTime = (int)(Time.time * 1000f);
            this.currentFacialExpression = FacialExpression.Settings.Lerp(this.previousFacialExpression, this.blendingFacialExpressionSettings, (float)(currentTime - this.facialExpressionBlendStartTime) / (float)this.characterParameters.facialExpressionBlendDuration);
            // The target is dropped only after the end time has passed. The last lerped value
            // stays as the current expression.
            if (currentTime > this.facialExpressionBlendStartTime + this.characterParameters.facialExpressionBlendDuration)
            {
                this.blendingFacialExpressionSettings = null;
            }
        }
        this.currentFacialExpression.ApplyToSkinnedMesh(this.headSkinnedMeshRenderer);
    }

    /// <summary>
    /// Only raises eye shapes 6 and 7, never lowers them. At weight 0 it leaves the expression's
    /// eye values untouched.
    /// </summary>
    protected void EyeBlinkFunction()
    {
        if (!this.characterParameters || !this.autoEyeBlinkEnabled)
        {
            return;
        }
        if (!this.headSkinnedMeshRenderer)
        {
            Debug.LogError(this.gameObject.name + " has no headSkinnedMeshRenderer");
            return;
        }

        if (eyeBlendShapeWeight > this.headSkinnedMeshRenderer.GetBlendShapeWeight(6))
        {
            this.headSkinnedMeshRenderer.SetBlendShapeWeight(6, eyeBlendShapeWeight);
        }
        if (eyeBlendShapeWeight > this.headSkinnedMeshRenderer.GetBlendShapeWeight(7))
        {
            this.headSkinnedMeshRenderer.SetBlendShapeWeight(7, eyeBlendShapeWeight);
        }
    }

    /// <summary>
    /// Checks once per frame. Because each blink finishes before the next time is drawn, the
    /// interval is measured from the end of the previous blink.
    /// </summary>
    protected IEnumerator EyeBlinkCoroutine()
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        float nextBlinkTime = NextBlinkTime();
        while (true)
        {
            if (this.autoEyeBlinkEnabled && Time.time >= nextBlinkTime)
            {
                yield return this.EyeBlink();
                nextBlinkTime = this.NextBlinkTime();
            }
            yield return wait;
        }
    }

    /// <summary>
    /// The blink length is split by eyeClosingPercentage. Example: 200 ms at 0.4 gives 80 ms to
    /// close and 120 ms to open. Closing starts at ratio 1, which is open, and heads to 100.
    /// Opening starts at (200-80)/120 = 1, which is closed, and falls to 0.
    /// </summary>
    protected IEnumerator EyeBlink()
    {
        WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

        int currentEyeBlinkDuration = this.characterParameters.eyeBlinkDuration.Value;
        int currentEyeClosingDuration = (int)(currentEyeBlinkDuration * this.characterParameters.eyeClosingPercentage);
        int currentEyeOpeningDuration = (int)(currentEyeBlinkDuration * (1f - this.characterParameters.eyeClosingPercentage));

        int theTime = (int)(Time.time * 1000f);
        int endOfEyeClosingTime = theTime + currentEyeClosingDuration;
        int endOfEyeOpeningTime = theTime + currentEyeBlinkDuration;

        // Eyes Close
        while (theTime < endOfEyeClosingTime)
        {
            this.eyeBlendShapeWeight = Mathf.Lerp(blendShapeEyesClosed, blendShapeEyesOpened, (float)(endOfEyeClosingTime - theTime) / (float)currentEyeClosingDuration);
            yield return waitForEndOfFrame;
            theTime = (int)(Time.time * 1000f);
        }
        this.eyeBlendShapeWeight = blendShapeEyesClosed;
        yield return waitForEndOfFrame;

        // Eyes Open
        theTime = (int)(Time.time * 1000f);
        while (theTime < endOfEyeOpeningTime)
        {
            this.eyeBlendShapeWeight = Mathf.Lerp(blendShapeEyesOpened, blendShapeEyesClosed, (float)(endOfEyeOpeningTime - theTime) / (float)currentEyeOpeningDuration);
            yield return waitForEndOfFrame;
            theTime = (int)(Time.time * 1000f);
        }
        this.eyeBlendShapeWeight = blendShapeEyesOpened;
    }

    /// <summary>
    /// eyeBlinkFrequency is in milliseconds and is converted to seconds.
    /// </summary>
    protected float NextBlinkTime()
    {
        return Time.time + ((float)this.characterParameters.eyeBlinkFrequency.Value / 1000f);
    }

    public void SetAutoEyeBlink(bool enabled)
    {
        this.autoEyeBlinkEnabled = enabled;
    }

    /// <summary>
    /// The end-time check comes before the characterParameters check, so an expired override is
    /// always cleared. The curve is sampled at the fractional second of the scaled time. Example:
    /// speed 2 at 10250 ms gives 20500, then 500 % 1000, so t = 0.5, and the result is written to
    /// shape 14.
    /// </summary>
    protected void MoveMouthFunction()
    {
        if (!this.overrideMouthMovement)
        {
            return;
        }
        int theTime = (int)(Time.time * 1000f);
        if (this.moveMouthEndTime <= theTime)
        {
            StopMouthMovement();
            return;
        }
        if (!this.characterParameters)
        {
            return;
        }
        int scaledTime = (int)(theTime * this.characterParameters.mouthMouvementSpeed);
        float t = (float)(scaledTime % 1000) / 1000f;
        this.headSkinnedMeshRenderer.SetBlendShapeWeight(14, this.characterParameters.mouthOpenAnimationCurve.Evaluate(t));
    }

    /// <summary>
    /// Duration is in milliseconds from now. Calling again replaces the end time.
    /// </summary>
    public void EnableMouthMovement(int duration)
    {
        this.moveMouthEndTime = (int)(Time.time * 1000f) + duration;
        this.overrideMouthMovement = true;
    }

    public void StopMouthMovement()
    {
        this.moveMouthEndTime = 0;
        this.overrideMouthMovement = false;
    }

    public CharacterBodyType BodyType
    {
        get
        {
            return this.bodyType;
        }
    }

    #region Props
    List<AnimationProp> props;

    public AnimationPropsSettings LuggageProp;

    /// <summary>
    /// Releases the prop that AddProp stored last, moved by shiftProp.
    /// </summary>
    public void DropProp(Vector3 shiftProp, bool remove = false)
    {
        if (LuggageProp.Equals(null))
        {
            Debug.LogErrorFormat("luggageProp is not assigned.{0}", LuggageProp.Equals(null));
            return;
        }
        ReleaseProp(LuggageProp, shiftProp, remove);
    }

    /// <summary>
    /// Sets luggageRun at once, even when the prop appears later. A positive show or release time
    /// routes the attach through the delayed coroutine.
    /// </summary>
    public void AddProp(AnimationPropsSettings settings)
    {
        characterAnimator.SetBool("luggageRun", true);
        LuggageProp = settings;
        if (settings.propShowTime > 0 || settings.propReleaseTime > 0)
        {
            StartCoroutine(UpdatePropVisibility(settings));
        }
        else
        {
            AddPropInternal(settings);
        }
    }

    public bool HaveProp()
    {
        if (props == null)
        {
            return false;
        }
        return (props.Count > 0);
    }

    /// <summary>
    /// The release wait is propReleaseTime minus propShowTime, so both times count from the same
    /// start. Example: show 1 and release 3 attach at 1 and release at 3.
    /// </summary>
    private IEnumerator UpdatePropVisibility(AnimationPropsSettings settings)
    {
        if (settings.propShowTime > 0)
        {
            yield return new WaitForDurationInLevel(settings.propShowTime);
        }
        AddPropInternal(settings);
        if (settings.propReleaseTime > 0)
        {
            yield return new WaitForDurationInLevel(settings.propReleaseTime - settings.propShowTime);
            ReleaseProp(settings, Vector3.zero);
        }
    }

    /// <summary>
    /// With characterShouldHaveIt, the prop is found among this character's own props by prefab;
    /// otherwise the manager supplies one. It is removed from any previous carrier's list, then
    /// parented to the chosen hand with its local position reset.
    /// </summary>
    public void AddPropInternal(AnimationPropsSettings settings)
    {
        var anim = settings.characterShouldHaveIt ?
            props.Find(p => p.prefab == settings.propPrefab) :
            AnimationsPropsManager.GetProp(settings, settings.pickupExistingOne);
        if (anim.carrier)
        {
            anim.carrier.props.Remove(anim);
        }
        anim.locked = settings.lockOnCharacter;
        anim.carrier = this;
        props = props ?? new List<AnimationProp>();
        props.Add(anim);

        var hand = settings.rightHand ? rightHand : leftHand;
        if (!hand)
        {
            hand = transform;
        }
        anim.transform.SetParent(hand, false);
        anim.transform.localPosition = Vector3.zero;
        anim.transform.localScale = settings.propScale;
        anim.transform.localEulerAngles = settings.propRotation;
        anim.gameObject.SetActive(true);
    }

    /// <summary>
    /// Scans from the end, so the most recently added matching prop is the one released, and only
    /// that one. luggageRun is cleared even when nothing matched, unless the list was never
    /// created.
    /// </summary>
    public void ReleaseProp(AnimationPropsSettings settings, Vector3 shiftProp, bool remove = false)
    {
        if (props == null)
        {
            return;
        }
        int index = props.Count;
        while (--index >= 0)
        {
            var p = props[index];
            if (p.prefab == settings.propPrefab)
            {
                if (settings.keepInSceneAfterRelease && !remove)
                {
                    p.Drop(shiftProp);
                }
                else
                {
                    AnimationsPropsManager.ReleaseProp(p, shiftProp);
                }
                props.RemoveAt(index);
                break;
            }
        }

        characterAnimator.SetBool("luggageRun", false);
    }
    #endregion

}
