/*
 * Pages through several localized hints in one balloon, cross-fading between two stacked text
 * fields. Init shows the first hint when there is more than one and removes it from the list. Each
 * NextText shows the next hint; once none remain, it calls the action given to Init(action). The
 * blend coroutine swaps the fields' roles and sets blocked while it runs.
 */
using TMPro;
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using System.Collections.Generic;

public class UITutorialMultiTextBalloon : UITutorialBalloon
{
	[SerializeField] private TextMeshProUGUI lowerHintTextfield;
	[SerializeField] private TextMeshProUGUI upperHintTextfield;
	[SerializeField] private List<string> hints;

	private bool isMultiText = false;
	private bool closed;
	private UnityAction onBalloonClose;
	private bool blocked = false;
	private float textChangeAnimTiming = 0.1f;

	public override void Init()
	{
		if (go == null)
			return;

		if (hints.Count > 1)
		{
			isMultiText = true;
			string t = ELRENOR.Localization.Localize(this.hints[0]);
			lowerHintTextfield.text = t;
			this.hints.RemoveAt(0);
		}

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

	public override void Init(UnityAction action)
	{
		Init();
		// Unlike the base class, the action is stored rather than added to ClickButton.
		onBalloonClose = action;
	}

	public void NextText()
	{
		// While a blend runs, a click is ignored.
		if (blocked)
			return;
		if (isMultiText && hints.Count > 0)
			SetNextText();
		else
		{
			onBalloonClose();
		}
	}

	private void SetNextText()
	{
		string t = ELRENOR.Localization.Localize(this.hints[0]);

		upperHintTextfield.text = t;
		StartCoroutine(TextBlendCoroutine(2));

		hints.RemoveAt(0);

		if (hints.Count == 0)
		{
			isMultiText = false;
		}
	}
	
	private IEnumerator TextBlendCoroutine(float blendSpeed = 1)
	{
		blocked = true;
		Color colorLower = lowerHintTextfield.color;
		Color colorUpper = upperHintTextfield.color;

		float alpha = colorUpper.a;
		while (alpha < 1)
		{
			colorUpper.a = alpha;
			colorLower.a = 1 - alpha;
			upperHintTextfield.color = colorUpper;
			lowerHintTextfield.color = colorLower;
			alpha += Time.deltaTime * blendSpeed;
			yield return null;
		}

		colorUpper.a = 1;
		colorLower.a = 0;
		upperHintTextfield.color = colorUpper;
		lowerHintTextfield.color = colorLower;
		
		// The faded-out field, now at alpha 0, is moved to draw on top and becomes the upper
		// field. The next blend therefore starts from alpha 0, which at speed 2 takes about half a
		// second.
		lowerHintTextfield.transform.SetAsLastSibling();

		var textTmp = lowerHintTextfield;
		lowerHintTextfield = upperHintTextfield;
		upperHintTextfield = textTmp;

		blocked = false;
		yield break;
	}
}
