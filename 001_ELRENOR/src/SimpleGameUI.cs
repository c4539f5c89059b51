/*
 * Provides a base popup for drag gestures and a circular variant. Each gesture keeps a
 * TotalProgress in 0..1. Its nested GestureAction sits on the cursor object, turns pointer drags
 * into progress and decides when the gesture is complete. The popup draws the cursor, the repeat
 * count, an optional gauge and a trail of ants along the path. The runner opens the popup and then
 * calls InitWithParams, which sets up the text, ants and gauge before creating the action. Update
 * polls for completion each frame, and Complete closes the popup and raises onGestureComplete.
 * CircleGesture maps angular finger motion around its centre into progress, either as a draining
 * gauge or as counted turns.
 */
using UnityEngine;
using TMPro;
using ELRENOR;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.Events;

[System.Serializable]
public abstract class BaseGesture : PopupBaseWindow {
	[SerializeField] protected GameObject cursor;
	[SerializeField] protected Image cursorImage;
	[SerializeField] protected Image ringCursorImage;
	[SerializeField] protected Sprite baseCursorSprite;
	[SerializeField] protected Sprite dragCursorSprite;
	[SerializeField] protected TextMeshProUGUI countText;
	[SerializeField] protected GameObject ant;
	[SerializeField] protected SimpleGameGauge simpleGameGauge;
	[SerializeField] protected float antSpeed = 10f;
	[SerializeField] protected string rubText = "RUB";
	/// <summary>
	/// Sits on the cursor object as its pointer handler. It reads and writes progress through its
	/// owner, tracks the drag and hover state, and reports when the gesture is complete.
	/// </summary>
	protected abstract class GestureAction : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {
		protected AnimationCurve increaseCurve;
		protected Vector2 fingerPosition;
		protected float gameTolerance;
		RectTransform rectTransform;
		protected BaseGesture owner;
		Transform moveThisTransform;
		bool cursorDragged;
		bool pointerOnCursor;
		public bool transitionState;
		protected abstract void OnDrag();
		public virtual float AnimProgress => owner.TotalProgress;

		public abstract Vector3 GetAntPos( float f );

		/// <summary>
		/// Projects the screen point onto the plane of the action's RectTransform. The camera is
		/// null, as Unity expects for a screen-space overlay canvas.
		/// </summary>
		void ComputeFingerPosition( Vector2 screenPos ) {
			Vector3 mousePosition;
			RectTransformUtility.ScreenPointToWorldPointInRectangle( rectTransform, screenPos, null, out mousePosition );
			fingerPosition = mousePosition;
		}

		void ComputeFingerPosition( PointerEventData eventData ) {
			ComputeFingerPosition( eventData.position );
		}

		/// <summary>
		/// Drains progress over time but stops once it is full, so a completed gauge never decays.
		/// For example, a speed of 0.5 over a 0.02 s frame subtracts 0.01, and the result never
		/// goes below 0.
		/// </summary>
		protected void UpdateGauge( float decreaseSpeed ) {

			if( Progress >= 1f ) {
				return;
			}

			float progress = Progress;
			
			if( progress > 0f ) {
				Progress = Mathf.Max( 0f, progress - decreaseSpeed * Time.deltaTime );
			}
		}

		/// <summary>
		/// Binds the owner, resets progress and picks the countdown: looping gestures use
		/// repeatCount and all others use a single pass. wantedCount keeps the starting count
		/// because swipe progress is divided by it.
		/// </summary>
		protected void BaseInit( BaseGesture gesture, GestureParameters parameters ) {
			rectTransform = GetComponent<RectTransform>();
			owner = gesture;
			enabled = true;
			moveThisTransform = owner.cursor.transform;
			Progress = 0f;
			owner.cursorImage.sprite = owner.baseCursorSprite;
			gameTolerance = parameters.gameTolerance;
			// A tolerance of zero means unset and falls back to 0.8.
			if( gameTolerance == 0f ) {
				gameTolerance = 0.8f;
			}
			if( parameters.IsLoop ) {
				owner.countText.enabled = true;
				owner.CountToGo = parameters.repeatCount;
			} else {
				owner.countText.enabled = false;
				owner.CountToGo = 1;
			}
			owner.wantedCount = owner.CountToGo;
			increaseCurve = parameters.increaseCurve;
			var animator = owner.ringCursorImage.gameObject.GetComponent<Animator>();
			if(animator != null){
				owner.ringCursorImage.gameObject.GetComponent<Animator>().enabled = true;
			}
		}

		protected float Progress {
			get {
				return owner.TotalProgress; }
			set {
				owner.TotalProgress = value;
			}
		}

		protected Vector3 HandlePosition {
			get { return moveThisTransform.position; }
			set { moveThisTransform.position = value; }
		}

		/// <summary>
		/// Compares squared distances, so no square root is needed. With the default tolerance of
		/// 0.25 the limit is 0.0625.
		/// </summary>
		protected virtual bool IsFingerInPositionToDrag() {
			Vector2 handlePosition2 = HandlePosition;
			float d = Vector2.SqrMagnitude( handlePosition2 - fingerPosition );
			bool isResult = d < owner.toleranceDistance2;
			return isResult;
		}

		public virtual bool CursorDraged {
			get { return cursorDragged; }
			protected set { 
				cursorDragged = value;
				owner.cursorImage.sprite = value ? owner.dragCursorSprite : owner.baseCursorSprite;
				// Keeps the pointer block on while the cursor is dragged or hovered, and releases
				// it only when neither is true.
				Singleton<PointerManager>.Instance.SetBlockTo( 1, !(!value && !pointerOnCursor) );
			}
		}

		public void OnBeginDrag( PointerEventData eventData ) {
			// A new drag clears transitionState, so it can add progress again.
			transitionState = false;
			CursorDraged = true;
		}

		public void OnDrag( PointerEventData eventData ) {
			if( transitionState )
				return;
			
			if( Progress >= 1f )
				return;
			ComputeFingerPosition( eventData );
			
			if( IsFingerInPositionToDrag() ) 
				OnDrag();
		}

		public void OnEndDrag( PointerEventData eventData ) {
			CursorDraged = false;
			transitionState = false;
			// When a drag ends, the block follows whether the pointer is still over the cursor.
			Singleton<PointerManager>.Instance.SetBlockTo( 1, pointerOnCursor );
		}

		public void OnPointerExit( PointerEventData eventData ) {
			pointerOnCursor = false;
			Singleton<PointerManager>.Instance.SetBlockTo( 1, CursorDraged );
		}

		public void OnPointerEnter( PointerEventData eventData ) {
			Singleton<PointerManager>.Instance.SetBlockTo( 1, true );
			pointerOnCursor = true;
		}
		
		/// <summary>
		/// Progress at or above the tolerance finishes the gesture once the mouse button is
		/// released, or at once when it reaches 1. With a tolerance of 0.8, a progress of 0.85
		/// waits while the button is held.
		/// </summary>
		public bool IsComplete( float f ) {
			if( f >= gameTolerance ) {
				if( !Input.GetMouseButton( 0 ) || f >= 1f ) {
					return true;
				}
			}

			return false;
		}
	}

	/// <summary>
	/// This is the square of toleranceCursorDistance, compared against squared finger distances.
	/// </summary>
	float toleranceDistance2;
	internal GestureParameters GestureParameters;
	TextMeshProUGUI cursorText;

	protected GestureAction gestureAction;
	[HideInInspector] public TimedAnimation heroAnimation;
	[HideInInspector] public GestureParameters.AnimationProgressType animationProgressType;
	GameObject[] ants;

	public event System.Action onGestureComplete;
	int countToGo;
	float totalProgress;
	public int wantedCount;
	[SerializeField] protected int antCount;
	public bool shouldUpdateAnts;
	abstract protected void CreateGestureAction( GestureParameters parameters );

	/// <summary>
	/// The squared tolerance is set before CreateGestureAction, and every per-gesture setting is in
	/// place before the action starts reading the owner.
	/// </summary>
	public void InitWithParams( GestureParameters gestureParameters ) {
		heroAnimation.SetClip( gestureParameters.heroAnimation );
		animationProgressType = gestureParameters.animationProgress;
		cursorText = cursorText ?? cursor.GetComponentInChildren<TextMeshProUGUI>();
		if( cursorText ) {
			// Touch gestures get the localized touch label, gauge swipes get the unlocalized
			// rubText, and everything else gets the localized drag label.
			cursorText.SetText( gestureParameters.IsTouch
				? Localization.Localize( "ui_touch" )
				: gestureParameters.IsGauge && gestureParameters.IsSwipe
					? rubText
					: Localization.Localize( "ui_drag" ) );
			cursorText.gameObject.AddComponent<LocalizedFontOverrider>();
		}
		toleranceDistance2 = toleranceCursorDistance * toleranceCursorDistance;
		InitAnts( gestureParameters );
		InitGauge( gestureParameters );
		CreateGestureAction( gestureParameters );
		this.GestureParameters = gestureParameters;
	}

	void InitGauge( GestureParameters parameters ) {
		if( !simpleGameGauge ) {
			return;
		}
		simpleGameGauge.InitWithParams( parameters, this );
	}

	/// <summary>
	/// Resets progress before each opening. Listeners are registered under this object so that
	/// OnClosed can remove them all at once.
	/// </summary>
	public override void OnOpening() {
		totalProgress = 0f;
		base.OnOpening();
		using( var context = GameEventSystem.Context( this ) ) {
			EventHolder events = (EventHolder)context;
			events.onClearLevel.AddListener( OnClearLevel );
			events.pauseChanged.AddListener( OnPause );
		}
	}

	void OnPause( bool pause ) {
		canvas.enabled = !pause;
	}

	void OnClearLevel() {
		Close();
	}

	public override void OnClosed() {
		base.OnClosed();
		GameEventSystem.UnregisterFromAllEvents( this );
	}

	/// <summary>
	/// Builds the ant array only once. Existing children under the ant's parent are reused and the
	/// rest are instantiated: with antCount 5 and 2 children, 2 are reused and 3 are created.
	/// </summary>
	void InstantiateAnts() {
		var nAnts = ant.transform.parent;
		if (ants == null) {
			ants = new GameObject[antCount];
			int len = Mathf.Min( nAnts.childCount, antCount );
			int i = 0;
			for (; i < len; i++) {
				ants[i] = nAnts.GetChild( i ).gameObject;
			}
			// If the parent already holds more children than antCount, only the first antCount
			// are reused.
			for (; i < antCount; i++) {
				ants[i] = Instantiate( ant.gameObject, nAnts );
			}
			// After filling, the parent should hold exactly antCount children; an error is logged
			// otherwise.
			if (nAnts.childCount != antCount) {
				Debug.LogError( "What ? wrong ants count" );
			}
		}
	}
	[SerializeField] [UnityEngine.Serialization.FormerlySerializedAs("toleranceCursorRadius")] protected float toleranceCursorDistance = 0.25f;

	/// <summary>
	/// Updates the "x3"-style label while it is shown and hides it at zero. Reaching zero sets
	/// TotalProgress to 1, which Update then treats as complete.
	/// </summary>
	public int CountToGo {
		get { return countToGo; }
		set {
			countToGo = value;
			if( countText && countText.enabled ) {
				countText.SetText( string.Format( "x{0}", value.ToString() ) );
				countText.enabled = value > 0;
			}
			if( countToGo == 0 ) {
				TotalProgress = 1f;
			}
		}
	}

	/// <summary>
	/// Clamps to 0..1 and fires the progress event only on a real change. The cursor is hidden once
	/// progress is full.
	/// </summary>
	public float TotalProgress {
		get {
			return totalProgress; }
		protected set {
			value = Mathf.Clamp01( value );
			bool isDifferent = System.Math.Abs( totalProgress - value ) > float.Epsilon;
			totalProgress = value;
			if( isDifferent ) {
				GameEventSystem.Events.onGestureProgress.Invoke( this );
			}
			
			CursorEnabled = totalProgress < 1f;
		}
	}

	bool CursorEnabled {
		set {
			cursorImage.enabled = value;
			if( cursorText ) {
				cursorText.enabled = value;
			}
		}
	}

	/// <summary>
	/// Falls back to TotalProgress until an action exists.
	/// </summary>
	public virtual float AnimProgess {
		get {
			return gestureAction == null ? TotalProgress : gestureAction.AnimProgress;
		}
	}

	/// <summary>
	/// Resets the trail phase. Touch gestures hide the ant parent and get no trail.
	/// </summary>
	void InitAnts( GestureParameters parameters ) {
		antProgress = 0f;
		if( !ant ) {
			return;
		}
		if( antCount <= 0 ){
			return;
		}
		shouldUpdateAnts = !parameters.IsTouch;
		ant.transform.parent.gameObject.SetActive( shouldUpdateAnts );
		if( shouldUpdateAnts ) {
			InstantiateAnts();
		}
	}

	float antProgress;

	/// <summary>
	/// antProgress cycles from 0 to 1 at antSpeed per second. The ants are spaced 1/len apart along
	/// the path, and the whole trail is shifted by antProgress/len. With 4 ants at phase 0.5, the
	/// positions passed are 0.125, 0.375, 0.625 and 0.875.
	/// </summary>
	void UpdateAnts() {
		if (ants == null) {
			return;
		}

		int len = ants.Length;
		// Hides the trail once the gesture is full.
		if (TotalProgress >= 1f) {
			var antsParent = ants[0].transform.parent.gameObject;
			if (antsParent.activeSelf) {
				antsParent.SetActive( false );
			}

			return;
		}
		antProgress += antSpeed * Time.deltaTime;
		if( antProgress > 1f ) {
			antProgress = 0f;
		}
		float progress = antProgress / len;
		float pos = 0f;
		float step = 1f / len;
		while( --len >= 0 ) {
			ants[len].transform.position = gestureAction.GetAntPos( pos + progress );
			pos += step;
		}
	}
	void Update() {
		// If the finger is still dragging at completion, transitionState makes OnDrag ignore that
		// drag until a new one begins.
		if( gestureAction != null && gestureAction.IsComplete( TotalProgress ) ) {
			gestureAction.transitionState = gestureAction.CursorDraged;
			Complete();
		}
		if( gestureAction != null && gestureAction && shouldUpdateAnts ) {
			UpdateAnts();
		}
	}
	/// <summary>
	/// Closes the popup before raising the event, so the runner's next gesture opens after this one
	/// is gone.
	/// </summary>
	void Complete() {
		Close();
		if( onGestureComplete != null ) {
			onGestureComplete();
		}
	}
	/// <summary>
	/// Releases the pointer block when the popup is disabled.
	/// </summary>
	void OnDisable() {
		PointerManager pm = Singleton<PointerManager>.Instance;
		if( pm )
			pm.SetBlockTo( 1, false );
	}

	public void CheatFinish() {
		TotalProgress = 1f;
		Complete();
	}
}

[System.Serializable]
public class CircleGesture : BaseGesture {
	/// <summary>
	/// These two values multiply the cursor's radius to give the ring in which a finger can drag.
	/// </summary>
	[SerializeField] float toleranceMinRadius = 0.8f;
	[SerializeField] float toleranceMaxRadius = 1.4f;
	[SerializeField] float cursorSpeed = 0.01f;
	/// <summary>
	/// This is the starting gauge level for gauge-mode circles.
	/// </summary>
	[SerializeField] float initialGaugeProgressForSwipe = 0.25f;

	protected override void CreateGestureAction( GestureParameters parameters ) {
		// Reuses an action already on the cursor rather than adding a second one.
		CircleGestureAction action = cursor.gameObject.GetComponent<CircleGestureAction>();
		if( !action ) {
			action = cursor.gameObject.AddComponent<CircleGestureAction>();
		}
		action.InitCircle( this, parameters );
		gestureAction = action;
	}

	class CircleGestureAction : GestureAction {

		Vector2 centerPosition;
		float radius;
		float z;
		float startAngle;
		protected CircleDirection direction;

		float cursorSpeed;
		float decreaseSpeed;
		float minRadius;
		float maxRadius;

		protected float PI2 = (float)(2D * System.Math.PI);

		/// <summary>
		/// The finger must lie inside the ring. With a radius of 100 and the default factors, that
		/// means a distance from 80 to 140 from the centre.
		/// </summary>
		protected override bool IsFingerInPositionToDrag() {
			float fingerDistance = ( fingerPosition - centerPosition ).magnitude;
			if( fingerDistance > maxRadius )
				return false;
			if( fingerDistance < minRadius ) {
				return false;
			}
			return base.IsFingerInPositionToDrag();
		}

		/// <summary>
		/// The radius is the cursor's initial distance from the popup centre. The start angle is
		/// converted to radians and wrapped into (-π, π] to match the range of Atan2: 270° becomes
		/// about -1.57.
		/// </summary>
		public void InitCircle( CircleGesture circleGesture, GestureParameters parameters ) {
			BaseInit( circleGesture, parameters );
			Vector3 wp = circleGesture.transform.position;
			centerPosition = wp;
			z = wp.z;
			Vector2 point = HandlePosition;
			radius = ( centerPosition - point ).magnitude;
			minRadius = radius * circleGesture.toleranceMinRadius;
			maxRadius = radius * circleGesture.toleranceMaxRadius;
			startAngle = parameters.startAngle * Mathf.Deg2Rad;
			if( startAngle > Mathf.PI ) {
				startAngle -= PI2;
			}
			cursorAngle = startAngle;
			// Moves the cursor onto the circle at the start angle.
			wp += new Vector3(
				radius * Mathf.Cos( startAngle ),
				radius * Mathf.Sin( startAngle ),
				0f
			);
			HandlePosition = wp;

			direction = parameters.circleDirection;
			// Only gauge mode drains, because a zero speed skips UpdateGauge in FixedUpdate.
			decreaseSpeed = parameters.IsGauge ? parameters.decreaseSpeed : 0f;
			cursorSpeed = circleGesture.cursorSpeed;

			if( parameters.IsGauge ) {
				if( increaseCurve == null ) {
					AddProgress = AddProgressForGauge;
				} else {
					AddProgress = AddProgressForGaugeWithCurve;
				}
				Progress = circleGesture.initialGaugeProgressForSwipe;
			} else {
				AddProgress = AddProgressForSwipe;
			}
		}

		/// <summary>
		/// Eases the cursor toward cursorAngle by the cursorSpeed fraction on each physics step,
		/// then drains the gauge if it has a decrease speed.
		/// </summary>
		void FixedUpdate() {
			Vector3 target = new Vector3(
				radius * Mathf.Cos( cursorAngle ),
				radius * Mathf.Sin( cursorAngle ),
				z
			);
			Vector3 current = HandlePosition - owner.transform.position;
			target = Vector3.Slerp( current, target, cursorSpeed ) ;
			HandlePosition = owner.transform.position + target;
			
			if( decreaseSpeed > 0f ) {
				UpdateGauge( decreaseSpeed );
			}
		}

		public float fingerAngle;
		public float cursorAngle;

		/// <summary>
		/// Projects the finger onto the circle and returns the signed shortest angle from the
		/// cursor. A cursor at 170° and a finger at -170° give +20°, not -340°.
		/// </summary>
		protected float ComputeFingerPositionAndAngle() {
			fingerPosition -= centerPosition;
			fingerPosition.Normalize();
			fingerAngle = Mathf.Atan2( fingerPosition.y, fingerPosition.x );
			fingerPosition = fingerPosition * radius + centerPosition;
			float delta = fingerAngle - cursorAngle;
			while( delta > Mathf.PI ) {
				delta -= PI2;
			}
			while( delta < -Mathf.PI ) {
				delta += PI2;
			}
			return delta;
		}

		System.Action<float> AddProgress;
		void AddProgressForGaugeWithCurve( float delta ) {
			delta = increaseCurve.Evaluate( delta );
			Progress += delta;
		}
		void AddProgressForGauge( float delta ) {
			Progress += delta;
		}

		public float localProgress;
		/// <summary>
		/// localProgress counts turns, and each time it passes gameTolerance one repeat is used up.
		/// Overall progress grows by the delta divided by wantedCount, so with 3 repeats one full
		/// turn adds 1/3.
		/// </summary>
		void AddProgressForSwipe( float delta ) {
			localProgress += delta;
			if( localProgress > gameTolerance ){
				localProgress -= gameTolerance;
				owner.CountToGo--;
			}
			Progress += delta / owner.wantedCount;
			GameEventSystem.Events.minigameCircleSpin.Invoke(localProgress);
		}

		public override float AnimProgress {
			get {
				return owner.animationProgressType == GestureParameters.AnimationProgressType.Local ? localProgress : base.AnimProgress;
			}
		}

		/// <summary>
		/// Only motion in the configured direction counts, as a fraction of a turn: 18° adds 0.05.
		/// Motion the wrong way leaves cursorAngle unchanged, so the cursor does not follow it.
		/// </summary>
		protected override void OnDrag() {
			float delta = ComputeFingerPositionAndAngle();
			bool goodDirection = direction == CircleDirection.AntiClockWise
				? delta > 0
				: delta < 0;
			if (goodDirection)
			{
				AddProgress( Mathf.Abs( delta ) / PI2 );
				cursorAngle = fingerAngle;
			}
		}

		/// <summary>
		/// f is measured in turns from the start angle in the gesture's direction. For an
		/// anticlockwise gesture, f = 0.25 gives the start angle plus 90°.
		/// </summary>
		public override Vector3 GetAntPos( float f ) {
			float angle = ( direction == CircleDirection.AntiClockWise ? f * PI2 : f * -PI2 ) + startAngle;
			return new Vector3(
				centerPosition.x + radius * Mathf.Cos( angle ),
				centerPosition.y + radius * Mathf.Sin( angle ),
				z
			);
		}
	}
}
