/*
 * Holds the settings for one gesture mini-game: the ordered gesture parameters, an optional
 * shuffle and the quick-action window. Play creates a fresh host GameObject with a
 * SimpleGameRunner. It calls the provider's start hook before the runner opens the first gesture.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimpleGame : ResultGame {
	public bool Randomize;
	public GestureParameters[] gesturesParameters;
	public int quickActionTime = 4000;
	/// <summary>
	/// The runner rebuilds this list on every Execute and reorders it when Randomize is set.
	/// </summary>
	internal List<GestureParameters> inGameGesturesParameters = new List<GestureParameters>();

	/// <summary>
	/// This is an editor-time clamp that keeps each gameTolerance in 0..1, the range that gesture
	/// progress is compared against.
	/// </summary>
	void OnValidate() {
		foreach( var p in gesturesParameters ) {
			p.gameTolerance = Mathf.Clamp01( p.gameTolerance );
		}
	}
	
	public override int GetMaxMoodGain() {
		return ELRENOR.ScriptableObjectSingleton<GameParameters>.Instance.maxMoodGainForSimpleGame;
	}

	public SimpleGameRunner Play( ISimpleGameDataProvider dataProvider ) {
		GameObject gameObject = new GameObject( "SG_" + name );
		dataProvider.OnStartGame();
		var runner = gameObject.AddComponent<SimpleGameRunner>();
		runner.Execute( this, dataProvider );
		return runner;
	}

	[ELRENOR.CheatFunction( ELRENOR.CheatCategory.InGame )]
	static void FinishSimpleGame() {
		var gestures = FindObjectsOfType<BaseGesture>();
		foreach( var gesture in gestures ) {
			gesture.CheatFinish();
		}
	}
}
