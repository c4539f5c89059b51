/*
 * Plays a SimpleGame's gestures one at a time. Execute copies the gesture parameters, optionally
 * shuffles them, records the quick-action deadline, announces the start and calls NextGesture.
 * Each popup's completion event calls NextGesture again, which unhooks the finished popup, opens
 * the next one and lets the provider place it. After the last gesture, EndGame notifies the
 * provider, raises the finished event and destroys the runner's own host object. Cancel and a
 * level clear also destroy that object.
 */
using System.Collections.Generic;
using ELRENOR;
using System.Linq;
using UnityEngine;

public class SimpleGameRunner : ELRENORMono {
	/// <summary>
	/// Holds the shuffled order of parameter indices, which is passed to the provider's Randomize.
	/// </summary>
	List<int> indexes = new List<int>();
	public ISimpleGameDataProvider dataProvider { get; private set; }
	SimpleGame simpleGame;
	int current;
	int quickActionDeadLine;
	BaseGesture currentGesture;

	void OnEnable() {
		GameEventSystem.Events.onClearLevel.AddListener( OnClearLevel, this );
	}

	void OnClearLevel() {
		if( gameObject ) {
			Destroy( gameObject );
		}
	}

	void OnDisable() {
		GameEventSystem.UnregisterFromAllEvents( this );
	}

	public void Execute( SimpleGame game, ISimpleGameDataProvider provider ) {
		dataProvider = provider;
		simpleGame = game;
		
		simpleGame.inGameGesturesParameters.Clear();
		foreach( var param in simpleGame.gesturesParameters ) {
			simpleGame.inGameGesturesParameters.Add( param );
		}
		
		if( simpleGame.Randomize ) {
			simpleGame.inGameGesturesParameters.Clear();
			var m = new List<int>();
			for( int i = 0; i < simpleGame.gesturesParameters.Length; i++ ) {
				m.Add( i );
			}
			// Draws without replacement: each pass picks one of the remaining indices and removes
			// it, so the result is a permutation. For example, three parameters might give
			// [2,0,1].
			for( int i = 0; i < simpleGame.gesturesParameters.Length; i++ ) {
				int randomIndex = m[Random.Range( 0, m.Count )];
				indexes.Add( randomIndex );
				m.Remove( randomIndex );
			}
			var copy = simpleGame.gesturesParameters.ToList();
			var inGameParams = new List<GestureParameters>();
			for( int i = 0; i < simpleGame.gesturesParameters.Length; i++ ) {
				int index = indexes[i];
				var param = copy[index];
				inGameParams.Add( param );
			}
			dataProvider.Randomize(indexes);

			simpleGame.inGameGesturesParameters = inGameParams;
		}

		// The deadline is in level-time units; the provider compares it with the level time when
		// the game ends.
		quickActionDeadLine = LevelScheduler.levelTime + game.quickActionTime;
		current = 0;
		GameEventSystem.Events.simpleGameStarted.Invoke( simpleGame );
		
		SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.simpleGamePopsSFX, ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);

		NextGesture();
	}

	void NextGesture() {
		if( currentGesture ) {
			currentGesture.onGestureComplete -= NextGesture;
		}

		// Both branches of Execute leave inGameGesturesParameters with the same count as
		// gesturesParameters, so this bound holds for either order.
		if( current >= simpleGame.gesturesParameters.Length ) {
			EndGame();
			return;
		}

		var param = simpleGame.inGameGesturesParameters[current];
		var prefab = dataProvider.GetPrefab( param.gestureType );
		
		currentGesture = PopupManager.PopWindow<BaseGesture>( prefab );
		// The hint is closed only from the second gesture on.
		if (current > 0)
		{
			GameEventSystem.Events.closeMinigameHint.Invoke();
		}
		dataProvider.OnNewGesture( current, currentGesture );
		
		currentGesture.InitWithParams( param );
		// The counter goes up after OnNewGesture, so the provider gets the zero-based index of the
		// gesture it is placing.
		current++;
		// Completion of this popup hands control back to NextGesture.
		currentGesture.onGestureComplete += NextGesture;
	}

	void EndGame() {

		dataProvider.OnEndGame( quickActionDeadLine );
		
		GameEventSystem.Events.simpleGameFinished.Invoke( simpleGame );
		
		SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.simpleGameCompletedSFX, ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
		
		if( gameObject  != null ) {
			DestroyImmediate( gameObject );
		}
	}
	/// <summary>
	/// Closes any open popup first, so that no orphan gesture stays on screen once the runner is
	/// destroyed.
	/// </summary>
	public void Cancel() {
		if( currentGesture ) {
            currentGesture.Close();
            currentGesture = null;
		}
		if( gameObject != null ) {
			DestroyImmediate( gameObject );
		}
	}
}
