/*
 * Runs a cinematic character through a loop driven by a state machine. The character plays a
 * waiting animation, then runs along the gotoTarget anchors. If it is clicked before the last
 * anchor, it stops, waits for a hero to work on it, talks, and walks back to where it started.
 * Each return raises Count and the progress, and reaching maxCount ends the objective as won and
 * sends the character home to idle. Reaching the last anchor ends it as lost and hides the
 * character. The nested states call back into the owner, which sets moveToParam before each move
 * state begins, and every shift start rebuilds it all through Initialize.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using ELRENOR.Core;using UnityEngine;using Prime31.StateKit;using UnityEngine.Events;

/// <summary>
/// The StayAlertObjective makes a character try to run away; clicking it sends the hero
/// to talk to it and bring it back to its position.
/// </summary>
public class StayAlertObjective : BaseObjective
{
	/// <summary>
	/// Ordered anchors of the escape path; RunAwayState visits them from index 0 upward, and
	/// arriving at the last one without a click loses the objective.
	/// </summary>
	[Header("StayAlertObjective")]
	[AnchorRef(iconName="AngryArrow", mustBeOnNavmesh = true)]
	[SerializeField]
	private AnchorReference gotoTarget;
	[SerializeField]
	private float reachDistance = 0.05f;
	[SerializeField]
	private TimedAnimation movingAnimation;
	[SerializeField]
	private TimedAnimation waitingToRunAnimation;
	/// <summary>
	/// Copied to character.Speed on every Initialize.
	/// </summary>
	[SerializeField]
	//in character unit (~= meter)
	private float characterSpeed = 3.0f; 
	[SerializeField]
	private TimedAnimation talkToHeroAnimation;
	[SerializeField]
	private TimedAnimation waitForHeroAnimation;
	[SerializeField]
	private TimedAnimation idleAnimation;
	/// <summary>
	/// Horizontal screen offset of the point where the hero stands to talk, relative to the
	/// character's screen position; used through heroPoint in GetNearestCharacterPoint.
	/// </summary>
	[SerializeField]
	private float heroOffsetToTalk = -0.75f;

	[ELRENOR.NotNull("Missing object reference for property.")]
	[SerializeField] private CinematicCharacter character;
	/// <summary>
	/// Number of successful returns needed to win; it is also the divisor of the progress fraction
	/// in the Count setter.
	/// </summary>
	[SerializeField]
	private int maxCount;
	
	public override int MaxCount { get { return maxCount; } }
	
	/// <summary>
	/// Null until Initialize and again after the character ran away, which stops Update from
	/// driving any state.
	/// </summary>
	private SKStateMachine<CharacterBehaviour> machine;
	/// <summary>
	/// Destination for the next move state; GotoState.begin reads it, so it must be assigned before
	/// the ChangeState call that enters a move state.
	/// </summary>
	private MoveToParam moveToParam;
	/// <summary>
	/// A single AnchorPoint that GetNearestCharacterPoint refreshes and returns on each call.
	/// </summary>
	private AnchorPoint heroPoint;
	/// <summary>
	/// True only while Work runs its timed wait; WaitForHeroState polls it to move on to talking.
	/// </summary>
	private bool heroIsWorking;
	private Vector3 originalPosition;
	private int targetIndex;

	private int _count;
	/// <summary>
	/// True only while machine.update runs, so ChangeState can report a transition made from inside
	/// a state's update.
	/// </summary>
	private bool inupdate;
	
	/// <summary>
	/// Clamped to 0..maxCount, and a changed value updates the progress. With maxCount 3, going
	/// from 1 to 2 sets progress 0.667, and reaching 3 calls End(true). With maxCount 0 the clamped
	/// value stays 0 and equals _count, so nothing is set and no division happens.
	/// </summary>
	private int Count 
	{
		get {return _count; }
		set
		{
			value = Mathf.Clamp(value, 0, maxCount);
			if (_count == value)
				return;
				
			_count = value;
			SetProgress((float)_count / maxCount);
			if (_count == maxCount)
				End(true);
		}
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
        // Registered with this as owner, so UnregisterFromAllEvents in OnDisable removes it.
        ELRENOR.GameEventSystem.Events.startOfShift.AddListener(OnStartOfShift, this); 
	}

    protected override void OnDisable()
	{
		base.OnDisable();
		GameEventSystem.UnregisterFromAllEvents(this);
	}
		
	private void OnStartOfShift(LevelComposition levelCompo)
	{
		Initialize();
	}

	protected override void Initialize()
	{
		base.Initialize();

		heroIsWorking = false;
		// Written through the field rather than Count, so the reset neither reports progress nor
		// calls End.
		_count = 0;
		previousProgress = 1;
		character.Speed = characterSpeed;
		character.gameObject.SetActive(true);
		// Only the screen offset is fixed here; the position is filled in each time
		// GetNearestCharacterPoint is called.
		heroPoint = new AnchorPoint{ ScreenOffset = new Vector2(heroOffsetToTalk, 0.0f)};
		
		// The machine is rebuilt on every shift with WaitToRunState as its first state, so the
		// previous loop is dropped.
		InitStateMachine();
		InitPosition();
		InitPointable();
	}

	/// <summary>
	/// Set the position of the character to the "original position", i.e the world position
	/// of the defined character position in the scene. 
	/// We don't use the plane because the hidden position of the character is not always
	/// on plane 0.
	/// </summary>
	private void InitPosition()
	{
		originalPosition = PlaneProj.Instance.ScreenToWorld(character.transform.position);
		character.transform.position = originalPosition;
	}

	private void InitPointable()
	{
		// Found even on an inactive child; it stays disabled until RunAwayState makes the
		// character clickable.
		pointable = character.GetComponentInChildren<DynamicPointable>(true);
		pointable.OnPointerClicked.AddListener(OnClicked);
		pointable.OnPointerEnter.AddListener(OnPointerEnter);
		pointable.OnPointerExit.AddListener(OnPointerExit);
		pointable.OnPointerPressed.AddListener(OnPointerPressed);
		pointable.OnPointerReleased.AddListener(OnPointerReleased);
		pointable.enabled = false;
	}

	private void InitStateMachine()
	{
		// The second argument is the starting state; every state gets the character as context and
		// calls back into this owner.
		machine = new SKStateMachine<CharacterBehaviour>(
			character,
			new WaitToRunState(waitingToRunAnimation, this));
		machine.addState(new RunAwayState(RanAway, this));
		machine.addState(new GoBackState(ArrivedBackToPosition, this));
		machine.addState(new GoToRestState(Idle, this));
		machine.addState(new WaitForHeroState(waitForHeroAnimation, this));
		machine.addState(new TalkToHeroState(talkToHeroAnimation, this));
		machine.addState(new RestState(idleAnimation, this));
		machine.addState(new NoopState());
	}

	/// <summary>
	/// Ticks the machine with the level's own delta time; nothing runs once machine is null.
	/// </summary>
	private void Update()
	{
		if (machine != null)
		{
			inupdate = true;
			machine.update(LevelScheduler.floatLevelDeltaTime);
			inupdate = false;
		}
	}
	
	/// <summary>
	/// The error is only logged and the state still changes; transitions are expected from state
	/// coroutines, not from inside machine.update.
	/// </summary>
	private void ChangeState<T>() where T : CharacterState
	{		
		if (inupdate)
			Debug.LogError("Changeing state " + typeof(T).Name + " while in update");
		machine.changeState<T>();
	}

	private void GoToRest()
	{
		moveToParam = new MoveToParam( originalPosition, NavmeshPoint.SpaceParam.WorldSpace );
		ChangeState<GoToRestState>();
		return;
	}

	private void Idle()
	{
		ChangeState<RestState>();
	}
	
	/// <summary>
	/// Called when the talk animation ends. Count++ runs the setter first, so on the last return
	/// End(true) fires before the character is sent to GoToRestState instead of GoBackState. Both
	/// walk to originalPosition, but only GoBackState leads back to WaitToRunState. With maxCount
	/// 2, the first return waits to run again and the second heads to rest.
	/// </summary>
	private void GoBackToStartPosition()
	{
		targetIndex = 0;
		moveToParam = new MoveToParam( originalPosition, NavmeshPoint.SpaceParam.WorldSpace );
		Count++;
		if (Count >= maxCount)
			ChangeState<GoToRestState>();
		else
			ChangeState<GoBackState>();
	}

	private void ArrivedBackToPosition()
	{
		ChangeState<WaitToRunState>();
	}

	/// <summary>
	/// Starts the escape at the first anchor; RunAwayState then walks the remaining anchors itself.
	/// </summary>
	private void RunAway()
	{
		moveToParam = new MoveToParam(gotoTarget[0]);
		ChangeState<RunAwayState>();
	}
	
	/// <summary>
	/// Reached when the last anchor is reached without a click: the objective is lost, the machine
	/// is dropped so Update stops, and the character is hidden.
	/// </summary>
	private void RanAway()
	{
		End(false);
		machine = null;
		character.gameObject.SetActive(false);
	}

	private void WaitForHero()
	{
		ChangeState<WaitForHeroState>();
	}

	private void TalkToHero()
	{
		ChangeState<TalkToHeroState>();
	}
	
	public override void OnPointerEnter()
	{
		if (IsFinished)
			return;
		character.OnPointerEnter();
	}
	
	public override void OnPointerExit()
	{
		if (IsFinished)
			return;
		character.OnPointerExit();
	}

	public override void OnClicked()
	{
		if (IsFinished)
			return;
			
        ELRENOR.GameEventSystem.Events.objectiveClicked.Invoke(this);
		character.HighlightBlink();
	}
	
	public override BaseParam[] CreateStateParams()
	{
		return new []{new WorkOnObjectiveStateParam(this)};
	}

	/// <summary>
	/// While the objective is not finished, heroIsWorking stays set for workAnimation.duration of
	/// level time, which lets WaitForHeroState finish. When the objective is already finished, the
	/// method only clears the worker's work flag.
	/// </summary>
	public override IEnumerator Work(CharacterBehaviour worker)
	{
		if (!IsFinished)
		{		
			heroIsWorking = true;
			worker.Character.work = true;					
			yield return new WaitForDurationInLevel(workAnimation.duration);
			heroIsWorking = false;
		}
		worker.Character.work = false;
	}

	//In term of character interaction, the objective is the character, so the "InteractPosition" is its current position
	public override AnchorPoint GetNearestCharacterPoint(CharacterBehaviour hero)
	{
		// Returns the same heroPoint instance on every call, re-anchored to the character's
		// current screen position, so the hero's target follows wherever the character has run to.
		var p = PlaneProj.Instance;
		heroPoint.Initialize(p.WorldToScreen(character.transform.position), p);
		return heroPoint;
	}

	/// <summary>
	/// Only RunAwayState turns this on (in begin) and off (in end), so the character can be clicked
	/// and shows an objective balloon only while it is running.
	/// </summary>
	private void SetInteractible(bool value)
	{
		pointable.enabled = value;
		if (value)
		{
			var balloon = BalloonManager.Instance.CreateObjectiveBalloon(
				character.Character.GetBalloonAnchorPosition(), this);
			character.Character.SetBalloon(balloon);
		}
		else
		{
			character.Character.CloseBalloon(false);
		}
	}

	public override Vector3 MessagePosition
	{
		get
		{
			return character.Character.GetBalloonAnchorPosition();
		}
	}

	#region StateMachine
	
	private class NoopState : CharacterState
	{
		public override void OnSelected() {}
		public override void OnDeselected() {}
	}
	
	/// <summary>
	/// Base for states that play one timed animation, wait, stop it and then call Finish, which
	/// picks the next state. Wait defaults to the animation's duration in level time, and
	/// subclasses override it to wait for a condition or forever.
	/// </summary>
	private abstract class AnimatedState : CharacterState
	{
		protected TimedAnimation animation;
		protected readonly StayAlertObjective owner;
		protected abstract void Finish();

		protected override bool updateInStory { get { return false; } }
		
		protected AnimatedState(TimedAnimation playThis, StayAlertObjective owner)
		{
			animation = playThis;
			this.owner = owner;
		}
		
		protected virtual IEnumerator Wait()
		{
			yield return new WaitForDurationInLevel(animation.duration);
		}
		
		/// <summary>
		/// Finish runs only after the stop coroutine completes, so the next state never begins
		/// while this animation is still stopping.
		/// </summary>
		private IEnumerator Play()
		{
			animation.StartPlayOn(_context.Character);
			yield return Wait();			
	        yield return animation.Stop(_context.Character);
			Finish();
		}

		public override void begin()
		{
			base.begin();
			_context.SetLookAtCamera();
			StartCoroutine(Play());
		}
		

		public override void OnSelected() {}
		public override void OnDeselected() {}
	}

	private class WaitForHeroState : AnimatedState
	{
		private CustomYieldInstruction wait;
		public WaitForHeroState(TimedAnimation playThis, StayAlertObjective owner) : base(playThis, owner) {}

		protected override void Finish()
		{
			owner.TalkToHero();
		}

		/// <summary>
		/// Entered after a click interrupts the run. It polls every frame until Work sets
		/// heroIsWorking, and only then stops its animation and moves on to TalkToHeroState.
		/// </summary>
		protected override IEnumerator Wait()
		{
			while (!owner.heroIsWorking)
				yield return null;
		}
	}

	/// <summary>
	/// Plays the talk animation for its duration, then sends the character back, which counts one
	/// return.
	/// </summary>
	private class TalkToHeroState : AnimatedState
	{
		public TalkToHeroState(TimedAnimation playThis, StayAlertObjective owner) : base(playThis, owner) {}
		protected override void Finish()
		{
			owner.GoBackToStartPosition();
		}

	}

	/// <summary>
	/// After the waiting animation, starts the escape and then raises stayAlertRunAway.
	/// </summary>
	private class WaitToRunState : AnimatedState
	{
		public WaitToRunState(TimedAnimation animation, StayAlertObjective owner) : base(animation, owner) {}

		protected override void Finish()
		{
			owner.RunAway();
            ELRENOR.GameEventSystem.Events.stayAlertRunAway.Invoke();
		}
	}

	/// <summary>
	/// End state after a win: Wait never completes, so the idle animation keeps playing and Finish
	/// is never reached.
	/// </summary>
	private class RestState : AnimatedState
	{
		public RestState(TimedAnimation playThis, StayAlertObjective owner) : base(playThis, owner) {}

		protected override System.Collections.IEnumerator Wait()
		{
			while (true)
				yield return null;
		}

		protected override void Finish() {}
	}

	/// <summary>
	/// Base for the three move states. It plays the owner's moving animation while walking and, on
	/// arrival, waits for that animation to stop before calling onArrived.
	/// </summary>
	private abstract class GotoState : MoveToState
	{
		protected StayAlertObjective owner;
		protected Action onArrived;
		
		protected GotoState(Action onArrived, StayAlertObjective owner)
		{
			this.owner = owner;
			this.onArrived = onArrived;
		}
		
		protected override void OnStartMoving()
		{
			owner.movingAnimation.StartPlayOn(
				_context.Character);
		}
		
		protected override void Arrived()
		{
			StartCoroutine(Stop(onArrived));
		}

		protected IEnumerator Stop(Action onStopped)
		{
			yield return owner.movingAnimation.Stop(_context.Character);
			onStopped();
		}

		/// <summary>
		/// Takes the owner's moveToParam before MoveToState starts, so the destination the owner
		/// set last is the one used.
		/// </summary>
		public override void begin()
		{
			baseParam = owner.moveToParam;
			base.begin();
		}
	}

	private class RunAwayState : GotoState
	{
		private int currentIndex;
		
		public RunAwayState(Action onArrived, StayAlertObjective owner) : base(onArrived, owner) {}

		/// <summary>
		/// Chains the anchors. With three anchors, arrivals at 0 and 1 only set the next
		/// destination and rebuild the path. Arrival at 2 makes currentIndex 3, and base.Arrived
		/// then stops the animation and calls RanAway.
		/// </summary>
		protected override void Arrived()
		{
			currentIndex++;
			if (currentIndex >= owner.gotoTarget.Count)
				base.Arrived();
			else
			{
				myParam = new MoveToParam(owner.gotoTarget[currentIndex]);
				InitPath();
			}
		}

		/// <summary>
		/// currentIndex resets before moving starts. The character then becomes clickable and
		/// listens for objectiveClicked, registered with this state as context.
		/// </summary>
		public override void begin()
		{
			currentIndex = 0;
			base.begin();
			owner.SetInteractible(true);
		    using (ELRENOR.GameEventSystem.Context(this))
		        ELRENOR.GameEventSystem.Events.objectiveClicked.AddListener(ObjectiveClicked);
		}

		public override void end()
		{
			base.end();
			owner.SetInteractible(false);
		}

		/// <summary>
		/// Only a click on this objective interrupts the run: the moving animation is stopped and
		/// WaitForHero is called instead of RanAway.
		/// </summary>
		private void ObjectiveClicked(BaseObjective objective)
		{
			if (objective == owner)
				StartCoroutine(Stop(owner.WaitForHero));
		}
	}

	/// <summary>
	/// Same movement as GotoState; the separate types let the machine tell the return trip, which
	/// ends in WaitToRunState, from the final walk to rest.
	/// </summary>
	private class GoBackState : GotoState
	{
		public GoBackState(Action onArrived, StayAlertObjective owner) : base(onArrived, owner) {}
	}
	
	private class GoToRestState : GotoState
	{
		public GoToRestState(Action onArrived, StayAlertObjective owner) : base(onArrived, owner) {}
	}
	
	#endregion
}
