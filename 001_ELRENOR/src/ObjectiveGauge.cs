/*
 * Circular HUD gauge for one objective. Init fills in the localized description, the icon and the
 * divider brackets, then opens the popup and briefly shows the description. Each progress update
 * moves the fill and its tip, glows when it follows a pause, and restarts a timer that glows again
 * after attentionTime seconds without change. Clicks toggle the description or step through the
 * event tutorial, and End swaps the icon for a success or failure image. Listeners live from
 * OnEnable to OnDisable, and the object destroys itself when closed or when the level is cleared.
 */
using System.Collections;
using DG.Tweening;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ObjectiveGauge : PopupBaseWindow
{
	private static int showDescriptionTrigger = Animator.StringToHash("show");
	private static int hideDescriptionTrigger = Animator.StringToHash("hide");
	private static int showResultTrigger = Animator.StringToHash("result");
	private static int reduceTrigger = Animator.StringToHash("reduce");
	[SerializeField]
	private TextMeshProUGUI objectiveDescription;
	[SerializeField]
	private Image objectiveImage;
	public Image progressImage;
	[SerializeField]
	private Image resultImage;
	[SerializeField]
	private Sprite successSprite;
	[SerializeField]
	private Sprite failureSprite;
	[SerializeField]
	private float minFillAmount;
	[SerializeField]
	private float maxFillAmount;
	[SerializeField]
	private GameObject bracket;
	[SerializeField]
	private RectTransform fillTip;
	[SerializeField]
	private GameObject iconsGroup;
	[SerializeField]
	private AnimationCurve pauseSizeChangeCurve;
	public GameObject SlidingPart;
	public UITutorialBalloon UiTutorialBalloon;
	public UITutorialBalloon SecondTutorialBalloon;

	[Header("Glow")]
	[SerializeField]
	private Image outerGlowImage;
	[SerializeField]
	private Image additiveGaugeGlowImage;
	[SerializeField]
	private Image iconGlowImage;
	[SerializeField]
	private Image buttonGlowImage;
	[SerializeField]
	private float maxAdditiveAlpha;

	/// <summary>
	/// Milliseconds, divided by 1000 before waiting; attentionTime and glowTimeInterval are in
	/// seconds.
	/// </summary>
	[SerializeField]
	private int descriptionTime = 10000;
	[SerializeField]
	private int showResultTime = 4000;
	[SerializeField]
	private float fillTipOffset = 0.008f;
	[SerializeField]
	private float additiveAlphaDecreaseSpeed = 1;
	[SerializeField]
	private float glowAlphaDecreaseSpeed = 1;
	[SerializeField]
	private float glowTimeInterval = 1;
	[SerializeField]
	private float attentionTime = 7;

	private bool showProgress = true;
	private bool minigameOpened;
	private bool objectivedescriptionOpened;
	private Coroutine showDescriptionCoroutine;
	private bool secondTutorialClick;
	private bool blockInteraction;

	private Color additiveColor, glowColor;
	private Coroutine glowCoroutine, attentionCoroutine;
	private float glowTime;
	private bool ended;
	private CanvasGroup canvasGroup;
	private float? forceAlpha;

	/// <summary>
	/// True whenever no minigame is open; the aboutToOpenMinigame and miniGameFinished listeners
	/// below keep the flag current.
	/// </summary>
	public override bool UnBlocable => !minigameOpened;

    private void OnEnable()
    {
        // Listeners are added under a context for this object, so OnDisable can remove all of them
        // at once.
        canvasGroup = GetComponent<CanvasGroup>();
		minigameOpened = false;
		objectivedescriptionOpened = false;

		using (GameEventSystem.Context(this))
		{
			EventHolder events = GameEventSystem.Events;
			events.aboutToOpenMinigame.AddListener((mini) => { minigameOpened = true; });
			events.miniGameFinished.AddListener((mini) => { minigameOpened = false; });
			events.phoneAppMinigameFinished.AddListener(() => { Invoke("OnEventProgress", 1); });
			// Click order: a click during the one-second block is ignored, and a second tutorial
			// click ends the tutorial. Otherwise the description toggles, and a hide that comes
			// while the timed display is still running cuts it short and plays the reduce trigger
			// at once.
			events.objectveGaugeClicked.AddListener(() =>
			{
				if (blockInteraction)
					return;
				if (secondTutorialClick)
				{
					EndGaugeTutorial();
					return;
				}
				StartCoroutine(ShowTutorialBar());
				if (objectivedescriptionOpened)
				{
					HideDescription();
					if (showDescriptionCoroutine != null)
					{
						SetTrigger(reduceTrigger);
						StopCoroutine(showDescriptionCoroutine);
						showDescriptionCoroutine = null;
					}
				}
				else
				{
					if (showDescriptionCoroutine == null)
					{
						// Make sure the gauge (only this gauge) is on top of the other gauges
						transform.SetAsLastSibling();
						showDescriptionCoroutine = StartCoroutine(ShowDescriptionForAWhile(descriptionTime));
					}
				}
				objectivedescriptionOpened = !objectivedescriptionOpened;
			});
			events.levelFinished.AddListener(Close);
			events.onClearLevel.AddListener(() =>
			{
				Destroy(gameObject);
			});
			events.pauseMenuChangeSize.AddListener(ChangeAlpha);
			events.cinematicSkipped.AddListener(EndGaugeTutorial);
		}
	}

	/// <summary>
	/// Ignores gauge clicks for one second after a tutorial step, so two quick clicks cannot run
	/// both steps.
	/// </summary>
	private IEnumerator BlockInteraction()
	{
		blockInteraction = true;
		yield return new WaitForSeconds(1);
		blockInteraction = false;
	}

	private void EndGaugeTutorial()
	{
		// Acts only during an event tutorial. Because it also answers cinematicSkipped, skipping
		// closes both balloons, re-enables the animator frozen by ShowTutorialBar and resumes the
		// director.
		if (!IsEventTutorial)
			return;
		StartCoroutine(BlockInteraction());
		SecondTutorialBalloon.Close();
		UiTutorialBalloon.Close();
		_animator.enabled = true;
		HideDescription();
		secondTutorialClick = false;
		IsEventTutorial = false;
		CineDirectorController.Instance.Director.Play();
	}

	private IEnumerator ShowTutorialBar()
	{
		// On the first tutorial click, the next click is routed to EndGaugeTutorial. After the
		// description has animated in for a second, the animator is frozen and the second balloon
		// opens.
		if (!IsEventTutorial)
			yield break;
		StartCoroutine(BlockInteraction());
		secondTutorialClick = true;
		if (UiTutorialBalloon)
			UiTutorialBalloon.Close();
		ShowDescription();
		yield return new WaitForSeconds(1);
		_animator.enabled = false;
		SecondTutorialBalloon.Init();
	}

	void LateUpdate()
    {
		// Runs after the frame's other updates and multiplies whatever alpha the canvas group has
		// by the curve value.
		if (!forceAlpha.HasValue)
			return;

		canvasGroup.alpha *= pauseSizeChangeCurve.Evaluate(forceAlpha.Value);
    }

	private void ChangeAlpha(float f)
	{
		if (f < 1)
			forceAlpha = f;
		else
			forceAlpha = null;
	}

	public override void OnClosed()
	{
		base.OnClosed();
		Destroy(gameObject);
	}

	public void OnEventProgress()
    {
		GameEventSystem.Events.vfx.Invoke(new VFXPosition(this.transform, "minigameClickParticlesPool"));
    }

    private void OnDisable()
    {
		GameEventSystem.UnregisterFromAllEvents(this);
    }

	public void HideIcons()
	{
		if (iconsGroup)
		{
		}
	}

	public void Init(BaseObjective objective)
	{
		blockInteraction = false;
		// Takes the objective's override text when it is set, else its MaxCount, as the value
		// inserted into the level's description.
		var secondObjectiveCount = string.IsNullOrEmpty(objective.overrideXValueParser) ? objective.MaxCount.ToString() : objective.overrideXValueParser;
		string description = ELRENOR.Localization.Localize(LevelScheduler.Instance.CurrentLevel.objectiveDescription, secondObjectiveCount);
		objectiveDescription.SetText(description);
		SetProgress(0f);
		resultImage.enabled = false;
		// The sprite assignment converts to a bool, so the image is enabled only when the
		// objective has a sprite.
		objectiveImage.enabled = objectiveImage.sprite = objective.descriptionSprite;
		showProgress = objective.showProgress;
		if (showProgress)
		{
			GenerateBrackets(objective.MaxCount);
		}
		else
		{
			SetProgress(1f);
		}
		Open();
		if (!IsEventTutorial)
		{
			showDescriptionCoroutine = StartCoroutine(ShowDescriptionForAWhile(descriptionTime));
		}
	}

	private void HideProgress()
	{
		iconsGroup.SetActive(false);
	}

	public void ShowDescription()
	{
		ResetTrigger(hideDescriptionTrigger);
		SetTrigger(showDescriptionTrigger);
	}
	public void HideDescription()
	{
		ResetTrigger(showDescriptionTrigger);
		SetTrigger(hideDescriptionTrigger);
	}

	/// <summary>
	/// Shows the description for duration milliseconds, then hides it, shrinks the gauge and clears
	/// the handle so that a later click can start it again.
	/// </summary>
	private IEnumerator ShowDescriptionForAWhile(int duration)
	{
		ShowDescription();
		yield return new WaitForSeconds(duration / 1000f);
		HideDescription();
		SetTrigger(reduceTrigger);
		showDescriptionCoroutine = null;
	}

	private void GenerateBrackets(int count)
	{
		// Draws count minus one dividers over the arc between minFillAmount and its mirror; with
		// one segment or fewer, only the template divider is hidden.
		if (count <= 1)
		{
			bracket.gameObject.SetActive(false);
			return;
		}
		GameObject[] brackets = new GameObject[count - 1];
		brackets[0] = bracket;
		for (int i = 1; i < brackets.Length; i++)
		{
			brackets[i] = Instantiate(bracket, bracket.transform.parent, false);
		}

		// Example: minFillAmount 0.1 and count 4 give startAngle 36, endAngle 324 and offset 72,
		// so the template and two clones sit at -108, -180 and -252 degrees on z.
		float startAngle = minFillAmount * 360f;
		float endAngle = 360 - startAngle;
		float offset = (endAngle - startAngle) / count;
		float start = -startAngle;

		Quaternion rotation = new Quaternion();
		for (int i = 0; i < brackets.Length; i++)
		{
			start -= offset;
			rotation.eulerAngles = new Vector3(0, 0, start);
			brackets[i].transform.rotation = rotation;
			brackets[i].SetActive(true);
		}
	}

	public void SetProgress(float progress)
	{
		// between min and max, decale a bit the visual to have plain color only on the outline (Easier to read)
		float trueProgress = Mathf.Lerp(minFillAmount, maxFillAmount, progress) - fillTipOffset;
		// Example: minFillAmount 0.1, maxFillAmount 0.9 and progress 0.5 give 0.5 - 0.008 = 0.492.
		if (progressImage != null)
		{
			progressImage.fillAmount = trueProgress;
		}
		if (fillTip != null)
		{
			fillTip.gameObject.SetActive(progress > 0);
			// The angle falls as the fill grows; for 0.492 the tip turns to 180 - 177.12 = 2.88
			// degrees.
			float offset = 180;
			fillTip.transform.rotation = Quaternion.Euler(new Vector3(0, 0, offset - trueProgress * 360));
		}
		AnimateProgress();

		// Each update restarts the attention timer, so its glow fires only after attentionTime
		// seconds without a new SetProgress. The restart is skipped on an inactive object, where
		// Unity cannot run coroutines.
		if (attentionCoroutine != null)
		{
			StopCoroutine(attentionCoroutine);
		}
		if (gameObject.activeInHierarchy)
		{
			attentionCoroutine = StartCoroutine(AttentionCoroutine());
		}
	}

	public void End(bool success)
	{
		ended = true;
		StartCoroutine(ShowResult(success));
		if (!showProgress)
		{
			SetProgress(success ? 1 : 0);
		}
		Glow();
		if (attentionCoroutine != null)
		{
			StopCoroutine(attentionCoroutine);
		}
	}

	private IEnumerator ShowResult(bool success)
	{
		objectiveImage.enabled = false;
		resultImage.sprite = success ? successSprite : failureSprite;
		resultImage.enabled = true;
		SetTrigger(showResultTrigger);
		yield return new WaitForSeconds(showResultTime / 1000f);
		ResetTrigger(showResultTrigger);
		SetTrigger(reduceTrigger);
	}

	private IEnumerator AttentionCoroutine()
	{
		while (true)
		{
			yield return new WaitForSeconds(attentionTime);
			if (!ended && LevelScheduler.Instance && LevelScheduler.Instance.ShouldUpdate())
			{
				Glow();
			}
		}
	}

	private void AnimateProgress()
	{
		// glowTime holds the time of the previous update and is zero before the first, so the
		// first update never glows. With glowTimeInterval 1, updates at 5.0 and 5.4 seconds do not
		// glow, and one at 7.0 does.
		if (glowTime > 0 && Time.time - glowTime > glowTimeInterval)
		{
			Glow();
		}
		glowTime = Time.time;
	}

	private void Glow()
	{
		if (glowCoroutine != null)
		{
			StopCoroutine(glowCoroutine);
		}
		glowCoroutine = StartCoroutine(GlowCoroutine());
	}

	private IEnumerator GlowCoroutine()
	{
		additiveColor = new Color(1, 1, 1, maxAdditiveAlpha);
		glowColor = new Color(1, 1, 1, 1);
		// Both alphas fall linearly each frame at their own speeds. With glowAlphaDecreaseSpeed 1
		// the outer glow fades from 1 to 0 in one second, and the loop stops once both alphas
		// reach 0.
		while (glowColor.a > 0 || additiveColor.a > 0)
		{
			glowColor.a = Mathf.Clamp01(glowColor.a - glowAlphaDecreaseSpeed * Time.deltaTime);
			additiveColor.a = Mathf.Clamp01(additiveColor.a - additiveAlphaDecreaseSpeed * Time.deltaTime);
			if (additiveGaugeGlowImage)
			{
				additiveGaugeGlowImage.color = additiveColor;
			}
			if (outerGlowImage)
			{
				outerGlowImage.color = glowColor;
			}
			if (iconGlowImage)
			{
				iconGlowImage.color = glowColor;
			}
			if (buttonGlowImage)
			{
				buttonGlowImage.color = glowColor;
			}
			yield return new WaitForEndOfFrame();
		}
	}
}
