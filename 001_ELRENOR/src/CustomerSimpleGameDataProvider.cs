/*
 * Binds a mini-game run to a Customer. It stops the customer updating while the game runs and puts
 * each gesture popup at a point on the customer's current station. At the end it resumes the
 * customer, and if the game finished inside the quick-action window it also raises mood and fires
 * the quick-action event.
 */
using UnityEngine;

public class CustomerSimpleGameDataProvider : ISimpleGameDataProvider {

	private readonly Customer customer;

	public CustomerSimpleGameDataProvider( Customer customer ) {
		this.customer = customer;
	}

	public void OnStartGame() {
		if( customer )
			customer.SetUpdatable( false );
	}

	public void OnEndGame( int quickActionDeadLine ) {
		if( customer ) {
			// The runner sets the deadline to the level time at start plus the game's
			// quickActionTime, so only a finish inside that window earns the bonus.
			if( LevelScheduler.levelTime < quickActionDeadLine ) {
				customer.mood.IncreaseMood( CustomerMood.MoodSource.Station, 1 );
				ELRENOR.GameEventSystem.Events.quickAction.Invoke( customer );
			}
			customer.SetUpdatable( true );
		}
	}

	public void OnNewGesture( int index, BaseGesture gesture ) {
		gesture.transform.position = RectTransformUtility.WorldToScreenPoint( Camera.main, customer.currentStation.simpleGamePoint.Modulo( index ).WorldPosition );
	}

	public void Randomize( System.Collections.Generic.List<int> indexes ) { }

	public BaseGesture GetPrefab( GestureType paramGestureType ) {
		return ELRENOR.ScriptableObjectSingleton<GameParameters>.Instance.GetPrefabForGesture( paramGestureType );
	}
}
