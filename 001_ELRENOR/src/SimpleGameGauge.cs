/*
 * Draws a fill gauge for a single gesture. While enabled it listens to the global gesture-progress
 * event, ignores other gestures and scales the fill by progress. InitWithParams binds the gesture
 * and hides the container unless the parameters describe a gauge.
 */
using UnityEngine;
using UnityEngine.Events;
using ELRENOR;

public class SimpleGameGauge : MonoBehaviour {

	[SerializeField] Transform gaugeContainer;
	[SerializeField] Transform gaugeFill;
	BaseGesture myGesture;
	[SerializeField] float minScale = 0.5f;
	[SerializeField] float maxScale = 1f;

	void OnEnable() {
		GameEventSystem.Events.onGestureProgress.AddListener( OnProgress, this );
	}

	void OnDisable() {
		GameEventSystem.Events.onGestureProgress.RemoveListener( OnProgress );
	}

	void OnProgress( BaseGesture gesture ) {
		if( gesture == myGesture ) {
			// With the default scales of 0.5 and 1, a progress of 0.5 gives a fill scale of 0.75.
			gaugeFill.localScale = Mathf.Lerp( minScale, maxScale, gesture.TotalProgress ) * Vector3.one;
		}
	}

	public void InitWithParams( GestureParameters parameters, BaseGesture gesture ) {
		myGesture = gesture;
		gaugeContainer.gameObject.SetActive( parameters.IsGauge );
		gaugeFill.localScale = new Vector3( minScale, minScale, minScale );
	}
}
