/*
 * Offers a story that the hero can tell a set number of times. appearances decides when to ask,
 * and asking shows an objective balloon, makes the object clickable and raises tellStoryAsked.
 * Work plays one cinematic on the PlayableDirector and raises the events that fade the UI. It then
 * either ends the objective after the last story or resumes appearances. Each startOfShift resets
 * the counters and restarts appearances.Tick with the service duration stored from the last
 * levelLoaded event.
 */
using System;
using System.Collections;
using System.Linq;
using ELRENOR;
using ELRENOR.Cinematics;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.Playables;

[RequireComponent(typeof(TellStoryDirectorController))]
[RequireComponent(typeof(PlayableDirector))]
public class TellStoryObjective : BaseObjective
{
    [AnchorRef(iconName="balloon")]
    [SerializeField]
    public AnchorReference balloonPoint;
    [SerializeField]
    private PlayableDirector director;
    [SerializeField, HideInInspector]
    private PlayableAsset[] cinematics;
    [SerializeField]
    private Character storyTeller;
    public MultipleAppearanceParameters appearances;

    [SerializeField]
    private bool noPointerReaction;
	/// <summary>
	/// Set by levelLoaded and passed to appearances.Tick at shift start; it stays 0 if no level has
	/// loaded yet.
	/// </summary>
	private int shiftDuration;
	private bool isAskingToTell;
	private ObjectiveBallon objectiveBalloon;
	private int progressCount;
	private int storyIndex;
    public override int MaxCount { get { return appearances.Count; } }

	/// <summary>
	/// Changing the value turns the balloon and the pointable on or off together. Setting the same
	/// value again does nothing, which is why Initialize disables pointable separately.
	/// </summary>
	private bool IsAskingToTellStory
	{
		get { return isAskingToTell; }
		set
		{
			if (isAskingToTell == value)
				return;
			
			if(value)
			{
                ELRENOR.GameEventSystem.Events.tellStoryAsked.Invoke();
				objectiveBalloon = BalloonManager.Instance.CreateObjectiveBalloon(balloonPoint.WorldPosition, this);
			}
			else
			{
				if (objectiveBalloon)
					objectiveBalloon.Close(false);
				objectiveBalloon = null;
			}
			
			pointable.enabled = value;
			isAskingToTell = value;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	    using (GameEventSystem.Context(this))
	    {
            var handler = GameEventSystem.Events;
            handler.startOfShift.AddListener(OnStartOfShift);
	        handler.levelLoaded.AddListener(OnLevelLoaded);
	        handler.objectiveClicked.AddListener(OnObjectiveClicked);
	    }
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GameEventSystem.UnregisterFromAllEvents(this);
	}
	
	/// <summary>
	/// Runs for any clicked objective, not only this one, so clicking elsewhere also withdraws the
	/// offer and resets the press scale.
	/// </summary>
	private void OnObjectiveClicked(BaseObjective arg0)
	{
		SetPointerReaction(0);
		IsAskingToTellStory = false;
	}

	/// <summary>
	/// Ignored unless the offer is up; the objectiveClicked raised here also reaches
	/// OnObjectiveClicked, which closes the balloon.
	/// </summary>
	public override void OnClicked()
	{
		if (IsAskingToTellStory)
            ELRENOR.GameEventSystem.Events.objectiveClicked.Invoke(this);
	}
	
	protected void OnStartOfShift(LevelComposition levelCompo)
	{
		Initialize();
	}
	
	protected override void Initialize()
	{
		base.Initialize();
		pointable.enabled = false;
		IsAskingToTellStory = false;
		progressCount = 0;
		storyIndex = 0;
		// Runs on every shift start, so the handler is removed before being added again.
		appearances.show -= AskToTellStory;
		appearances.show += AskToTellStory;
		StartCoroutine(appearances.Tick(shiftDuration));
	}

    /// <summary>
    /// Pauses appearances so no further show happens until Work resumes it.
    /// </summary>
    private void AskToTellStory()
    {
        appearances.SetPause(true);
        IsAskingToTellStory = true;
    }

    private void OnLevelLoaded(LevelComposition level)
	{
		shiftDuration = level.balancing.serviceDuration;
	}

	/// <summary>
	/// The cinematic is chosen by storyIndex through Modulo. WaitForPlayableEnd finishes as soon as
	/// director.time is 0, so the loop first waits for playback to advance time. Progress is
	/// stories told over appearances.Count: with 3 appearances the second story sets 2/3, and the
	/// third ends the objective.
	/// </summary>
	public override IEnumerator Work(CharacterBehaviour worker)
	{
        progressCount++;

        ELRENOR.GameEventSystem.Events.tellStoryStarted.Invoke();
	    ELRENOR.GameEventSystem.Events.startUiFade.Invoke();
        var cinematic = cinematics.Modulo(storyIndex);
	    if (cinematic.duration > 0)
	    {
	        WaitForPlayableEnd wait = new WaitForPlayableEnd(director, cinematic);
	        while (director.time == 0)
	            yield return null;
	        yield return wait;
	    }
	    ELRENOR.GameEventSystem.Events.tellStoryFinished.Invoke();
        SetProgress((float)progressCount / appearances.Count);
        storyIndex++;
	    if (storyIndex >= appearances.Count)
	        End(true);
	    else
            appearances.SetPause(false);
    }

	public override BaseParam[] CreateStateParams()
	{
		return new[]{new WorkOnObjectiveStateParam(this)};
	}

	/// <summary>
	/// Unity's implicit bool on each asset counts only assigned, live assets.
	/// </summary>
	public bool HasCinematics()
	{
		return cinematics != null && cinematics.Any(asset => asset);
	}
	
	/// <summary>
	/// Shows the offer on the first TellStoryObjective found, whatever its current state.
	/// </summary>
	[CheatFunction(CheatCategory.InGame, true)]
	private static void TellNextStory()
	{
		var storyInProgress = FindObjectOfType<TellStoryObjective>();
		if (!storyInProgress)
			return;
		
		storyInProgress.AskToTellStory();
	}

    #region Interaction

	/// <summary>
	/// Restores the pressed look when a held pointer comes back over the object.
	/// </summary>
	public override void OnPointerEnter()
    {
        base.OnPointerEnter();
        if (pointable.isPressed)
            SetPointerReaction(1);
    }

    /// <summary>
    /// f 0 gives scale 1 and f 1 gives the configured pressed scale; noPointerReaction skips
    /// scaling entirely.
    /// </summary>
    private void SetPointerReaction(float f)
    {
        if(noPointerReaction)
            return;
        
        pointable.transformCached.localScale = Vector3.Lerp(new Vector3(1,1,1), ScriptableObjectSingleton<GameParameters>.Instance.itemButtonScaleOnPressed, f);
    }

    public override void OnPointerExit()
    {
        base.OnPointerExit();
        SetPointerReaction(0);
    }

    public override void OnPointerPressed()
    {
        base.OnPointerPressed();
        SetPointerReaction(1);
    }

   public override void OnPointerReleased()
    {
        base.OnPointerReleased();
        SetPointerReaction(0);
    }
    #endregion
}
