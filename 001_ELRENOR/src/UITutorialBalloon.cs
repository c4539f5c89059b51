/*
 * Shows and hides a tutorial balloon. Init activates the balloon, fires the animator's Open
 * trigger, and turns on the optional blocker and spot highlight. Close fires the Close trigger and
 * turns those two extras off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UITutorialBalloon : MonoBehaviour
{
	[SerializeField] protected Animator animator;
	[SerializeField] protected GameObject go;
	[SerializeField] protected GameObject blocker;
	[SerializeField] protected SpotHighlight spotHighlight;
	[SerializeField] protected Button ClickButton;
	[SerializeField] protected bool spotHighlightFade;

	public virtual void Init()
	{
		if (go == null)
			return;

		go.SetActive(true);
		animator.SetTrigger("Open");

		if (blocker != null)
			blocker.SetActive(true);

		if (spotHighlight != null)
		{
			spotHighlight.gameObject.SetActive(true);
			spotHighlight.Init();
		}
	}

	public virtual void Init(UnityAction action)
	{
		Init();

		// Each call adds another listener, so calling Init(action) twice makes one click run the
		// action twice.
		if (ClickButton != null)
			ClickButton.onClick.AddListener(action);
	}

	public virtual void Close()
	{
		if (go == null)
			return;

		if (animator != null)
			animator.SetTrigger("Close");

		if (blocker != null)
			blocker.SetActive(false);

		if (spotHighlight != null)
			spotHighlight.gameObject.SetActive(false);
	}
}
