/*
 * A single mole driven by animator triggers. Show pops it up and starts a level-time timer that
 * hides it after the parent challenge's delay, while a click plays the found animation instead.
 * Both paths notify the parent at once, but the mole is only marked hidden after the current
 * animator state's length, so it is not picked again mid-animation. clicked blocks repeated clicks
 * once the mole is hiding or hidden. SetParentChallenge must be called before Show, Hide or a
 * click.
 */
using ELRENOR;
using System.Collections;
using UnityEngine;

public class Mole : ELRENORMono
{
	static protected int showTriggerHash = Animator.StringToHash("Show");
	static protected int hideTriggerHash = Animator.StringToHash("Hide");
	static protected int foundTriggerHash = Animator.StringToHash("Found");
	static protected int fastHideTriggerHash = Animator.StringToHash("FastHide");

	[SerializeField]
	[NotNull]
	protected Animator myAnimator = null;
	[SerializeField]
	protected Pointable myPointable = null;

	protected ChallengeWhackAMole parentChallenge;

	protected bool clicked = false;
	protected bool hidden = false;
	protected Coroutine selfHideCoroutine;
	protected Coroutine waitForEndOdAnimationCoroutine;

	public void SetParentChallenge(ChallengeWhackAMole challenge)
	{
		parentChallenge = challenge;
	}

	/// <summary>
	/// Hides at once: hidden is set immediately and the parent is not notified; used at setup and
	/// at the end of the challenge.
	/// </summary>
	public void FastHide()
	{
		clicked = true;
		hidden = true;
		if (selfHideCoroutine != null)
		{
			StopCoroutine(selfHideCoroutine);
		}
		myAnimator.SetTrigger(fastHideTriggerHash);
	}

	public void Show()
	{
		clicked = false;
		hidden = false;
		myAnimator.SetTrigger(showTriggerHash);
		SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.mousePopsSFX, ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);

		if (selfHideCoroutine != null)
		{
			StopCoroutine(selfHideCoroutine);
		}
		selfHideCoroutine = StartCoroutine(SelfHide());

		// Stops any end-of-animation coroutine left from an earlier hide, so it cannot mark this
		// newly shown mole as hidden.
		if (waitForEndOdAnimationCoroutine != null)
		{
			StopCoroutine(waitForEndOdAnimationCoroutine);
		}
	}

	protected IEnumerator SelfHide()
	{
		// Waits the parent's delayBeforeMoleHide in level time.
		yield return new WaitForDurationInLevel(parentChallenge.delayBeforeMoleHide);
		Hide();
	}

	/// <summary>
	/// Leaves hidden false; WaitForEndOdAnimation sets it once the hide animation has run.
	/// </summary>
	public void Hide()
	{
		clicked = true;
		if (selfHideCoroutine != null)
		{
			StopCoroutine(selfHideCoroutine);
		}

		myAnimator.SetTrigger(hideTriggerHash);
		parentChallenge.OnMoleStartsHiding(this);

		if (waitForEndOdAnimationCoroutine != null)
		{
			StopCoroutine(waitForEndOdAnimationCoroutine);
		}
		waitForEndOdAnimationCoroutine = StartCoroutine(WaitForEndOdAnimation());
	}

	public bool IsHidden()
	{
		return hidden;
	}

	/// <summary>
	/// Ignored once the mole is already clicked, hiding or fast-hidden; otherwise it raises
	/// moleFound with this transform.
	/// </summary>
	public void Onclicked()
	{
		if (clicked)
		{
			return;
		}
		clicked = true;
		if (selfHideCoroutine != null)
		{
			StopCoroutine(selfHideCoroutine);
		}

		myAnimator.SetTrigger(foundTriggerHash);
		parentChallenge.OnMoleStartsHiding(this);

		if (waitForEndOdAnimationCoroutine != null)
		{
			StopCoroutine(waitForEndOdAnimationCoroutine);
		}
		waitForEndOdAnimationCoroutine = StartCoroutine(WaitForEndOdAnimation());
		
		SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.mouseCatchedSFX, ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
		GameEventSystem.Events.moleFound.Invoke(transformCached);
	}

	protected IEnumerator WaitForEndOdAnimation()
	{
		// Waits the length of the state that is current on layer 0 when the coroutine starts.
		yield return new WaitForSeconds(myAnimator.GetCurrentAnimatorStateInfo(0).length);
		hidden = true;
	}
}
