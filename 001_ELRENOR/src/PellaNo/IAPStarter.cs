/*
 * A component whose Awake takes no action.
 */
using UnityEngine;


namespace PellaNo {
	public class IAPStarter : MonoBehaviour {
		void Awake() {
		}
	}
}
