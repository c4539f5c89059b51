/*
 * Component holding Inspector references to a balloon anchor transform, a target character, a
 * service and station parameters.
 */
using UnityEngine;

public class BalloonDebugger : MonoBehaviour {
	#region FIELDS

	[SerializeField]
	private Transform balloonAnchor;
	
	[SerializeField]
	private Character targetCharacter;
	[SerializeField]
	private Service debugService;

	[SerializeField]
	private StationParameters debugStation;
	#endregion

	#region METHODS

	#endregion
}
