/*
 * Places a tutorial hint balloon next to HintPoint and plays its open animation. When more than
 * one side variant exists, the one matching Side is kept and faded in and the others are hidden.
 * Close plays the close animation and, unless forced, destroys the balloon one second later.
 */
using System.Collections;
using UnityEngine;

public class MinigameTutorialHintBalloon : TutorialHintBalloon {		

	[HideInInspector]
	public Vector2 HintPoint;

	public override IEnumerator Init() {

		if (sideInfo.Count > 1) {

			TutorialSideInfo currSideInfo = null;
			foreach (var sInfo in sideInfo) {
				if (sInfo.Side == Side) {
					currSideInfo = sInfo;
					continue;
				}
				sInfo.Go.SetActive(false);
			}

			if (currSideInfo == null) {
				Debug.LogErrorFormat("Can't find this side {0}", Side);
			}

			// The balloon's distance from the side's anchor is reapplied around HintPoint, with
			// each axis scaled by the side's multiplier. For example, a balloon at x 5 with its
			// anchor at x 3 gives a distance of 2, and with HintPoint.x 10 and a multiplier of -1
			// it ends up at x 8.
			var diffX = Mathf.Abs(transform.position.x - currSideInfo.AnchorRect.position.x);
			var diffY = Mathf.Abs(transform.position.y - currSideInfo.AnchorRect.position.y);

			transform.position = new Vector3(HintPoint.x + diffX * currSideInfo.Multiplier.x,
				HintPoint.y + diffY * currSideInfo.Multiplier.y,
				transform.position.z);

			LeanTween.alpha(currSideInfo.Go.GetComponent<RectTransform>(), 1f, 0.5f).setDelay(0.5f);
		}

		BalloonAnimator.enabled = true;
		yield return null;
		BalloonAnimator.SetTrigger(wobbles ? "OpenWobble" : "Open");
	}

	public override void Close(bool isForced = false) {
		BalloonAnimator.SetTrigger("Close");
		if (!isForced && this && gameObject)
			Destroy(gameObject, 1f);
	}
}
