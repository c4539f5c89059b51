/*
 * Spawns a friend character who walks to a set point, after which a gauge drains and the friend's
 * facial expression follows it. Once the friend arrives, a delayed callback starts the drain.
 * Clicked sends the hero to the objective, and a full second of uninterrupted Work refills the
 * gauge and schedules the next drain. If the gauge empties, the friend walks to the exit and the
 * objective fails, while reaching end of shift unfinished counts as success. Listeners come from
 * the game event system plus the static MoveToState.ArrivedEvent.
 */
using ELRENOR;
using ELRENOR.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class ConsoleFriendObjective : BaseObjective
{
	[AnchorRef ( iconNameFunction="clientIcon", mustBeOnNavmesh=true )]
	public AnchorReference FriendPoint;

	[AnchorRef ( iconNameFunction="clientIcon", mustBeOnNavmesh=true )]
	public AnchorReference ExitPoint;

	[AnchorRef ( iconNameFunction="heroIcon", mustBeOnNavmesh=true )]
	public AnchorReference SpawnPlace;

	[SerializeField]
	private Customer friendPrefab;

	/// <summary>
	/// This wait applies after the friend arrives and again after each refill, before draining
	/// begins.
	/// </summary>
	[SerializeField]
	private int dropTimeDelay = 5000; //Tiempo expresado en milisegundos.

	[SerializeField]
	private float dropSpeed = 1f;

	/// <summary>
	/// Milliseconds for the gauge to drain from full to empty at dropSpeed 1.
	/// </summary>
	[SerializeField]
	private int dropTimeDuration = 10000;

	[SerializeField]
	private List<FacialExpressionInfo> facialExpressionInfos;

	[SerializeField]
	private float sadEmotionFillValue = 0.7f;

	private int maxCount;
	private Customer friendCharacter;
	private MoveToParam heroMoveParam;
	private VIPCustomerObjectiveSettings objectiveSettings;
	private bool dropping = false;
	private float fillAmount = 0;
	private bool heroMoving;
	private FacialExpression currentFacialExpression;

	public override int MaxCount
	{
		get
		{
			return maxCount;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		using ( GameEventSystem.Context( this ) )
		{
			EventHolder events = GameEventSystem.Events;

			events.startOfShift.AddListener(StartOfShift);
			events.endOfShift.AddListener(EndOfShift);
		}

		// Because this is a static event, CustomerArrivedAtPoint receives the arrivals of other
		// characters too, and it checks for this friend.
		MoveToState.ArrivedEvent += CustomerArrivedAtPoint;
	}

	void StartOfShift(LevelComposition level)
	{
		//Instanciamos el pj de amiga.
		friendCharacter = Instantiate(friendPrefab);
		friendCharacter.transform.position = SpawnPlace.WorldPosition;
		friendCharacter.IsDummy = true;
		friendCharacter.ForceSeated = true;
		friendCharacter.MoveTo(new MoveToParam(FriendPoint));
		friendCharacter.EnqueueStateParam(new ParamForState<IdleState>());

		//Reseteo la barra de progreso a lleno.
		fillAmount = 1;
		gauge.SetProgress( fillAmount );

		//Reseteo la expresión facial a la que corresponde a barra llena.
		UpdateFacialExpression( fillAmount );

		Initialize();
	}

	void EndOfShift()
	{
		if( IsFinished == false )
			End(true);
	}

	void CustomerArrivedAtPoint( CharacterBehaviour characterBehaviour )
	{
		if(characterBehaviour == friendCharacter)
		{
            CustomInvoke.Invoke(this, () => dropping = true, dropTimeDelay);
        }
	}

	void Update ()
	{
		if( !ShouldUpdate() )
			return;

		//Si ya el jugador empieza a hacer la acción, empieza a descender the progress.
		if(dropping == true)
		{
			// With dropTimeDuration 10000 and dropSpeed 1, the gauge loses 0.1 per second and
			// empties in 10 seconds.
			fillAmount -= dropSpeed * Time.deltaTime / ((float) dropTimeDuration / 1000);
			UpdateFacialExpression( fillAmount );

			if (fillAmount <= 0)
			{
				fillAmount = 0;
				friendCharacter.MoveTo( new MoveToParam( ExitPoint ) );
				End( false );
			}

			gauge.SetProgress( fillAmount );
		}
		else
		{
			// Until draining starts, the gauge is held at full.
			gauge.SetProgress(fillAmount = 1);
		}
	}

	void UpdateFacialExpression( float progress )
	{
		// Entries are checked in list order, and the first one whose progressValue is below the
		// current progress wins. Listing them from the highest threshold down gives distinct
		// bands: with 0.7 and 0.3, the first expression shows above 0.7 and the second between 0.3
		// and 0.7.
		for( int i = 0; i < facialExpressionInfos.Count; i++ )
		{
			if( progress > facialExpressionInfos[i].progressValue )
			{
				// The expression is blended only when it changes, not every frame.
				if( currentFacialExpression != facialExpressionInfos[i].facialExpression )
				{
					currentFacialExpression = facialExpressionInfos [i].facialExpression;
					friendCharacter.Character.BlendInFacialExpression( currentFacialExpression );
				}
				return;
			}
		}
	}

	public void Clicked()
	{
		// Clicks are ignored once the objective is finished or while the gauge is still full.
		// Setting heroMoving pauses Update, so the gauge stops dropping while the hero walks over.
		if( IsFinished == false && fillAmount < 1f )
		{
			heroMoving = true;
			GameEventSystem.Events.objectiveClicked.Invoke(this);
		}
	}

	public override IEnumerator Work( CharacterBehaviour worker )
	{
		heroMoving = false;

		// Draining stops for the duration of the work.
		dropping = false;

		// Time is summed in milliseconds from frame deltas; a full second of work is needed for a
		// refill.
		int time = 0;
		while( time < 1000 )
		{
			yield return new WaitForEndOfFrame();

			time += (int)( Time.deltaTime * 1000f );

			// More than one queued state means the worker has something else to do, so the refill
			// is cancelled and draining resumes at once.
			if( worker.StateQueueCount() > 1 )
			{
				dropping = true;
				yield break;
			}
		}

		gauge.SetProgress(fillAmount = 1);
		UpdateFacialExpression( fillAmount );

        // After a refill, the next drain starts after the same delay as on arrival.
        CustomInvoke.Invoke(this, () => dropping = true, dropTimeDelay);
    }

	public override BaseParam[] CreateStateParams()
	{
		return new BaseParam[1] {
			new WorkOnObjectiveStateParam(this)
		};
	}

	protected override bool ShouldUpdate()
	{
		return IsFinished == false && heroMoving == false && base.ShouldUpdate();
	}

	public override void End(bool success)
	{
		// Success looks up the expression for a full gauge. Failure looks it up at 0, which keeps
		// the current expression unless an entry's threshold is below 0.
		UpdateFacialExpression(success ? 1 : 0);
		base.End(success);

		if( success && progressEvents.Length > 0 )
		{
			progressEvents[0].OnReachedPercentage.Invoke();
		}
	}

	[Serializable]
	class FacialExpressionInfo
	{
		/// <summary>
		/// Exclusive lower bound of the gauge value above which this expression can show.
		/// </summary>
		public float progressValue;
		public FacialExpression facialExpression;
	}
}
