/*
 * Drives a score bar that turns a score into a fill amount through a curve built on the level's
 * star thresholds, and lights stars as thresholds are reached (diamonds in challenge levels).
 * InitWithBalancing must run first: it picks the star set, builds the score-to-fill curve and its
 * inverse, and shows score zero. SetForScore jumps straight to a score. AnimateForScore and
 * FillWithAnimation instead advance a fill value over time, turn it back into a displayed score,
 * and fire star effects, coin counts and sounds at each threshold crossed. Glow fades the glow
 * overlays alongside, sharing glowColor with FillScoreBarImage.
 */
using ELRENOR;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScoreBar_UI : ELRENORMono
{

	[SerializeField]
	private FillImage fillImage;

	[SerializeField]
	private Image scoreImage;
	[SerializeField]
	private RectTransform scoreBGTransform;

	//The next two components are used for the glow on stars completion
	[SerializeField]
	private Image additiveScoreImage;
	[SerializeField]
	private Image glowImage;
	[SerializeField]
	private float additiveAlphaDecreaseSpeed = 1f;
	[SerializeField]
	private float glowAlphaDecreaseSpeed = 1f;
	[SerializeField]
	private float maxAdditiveAlpha;

	[SerializeField]
	private ScoreBarStar[] stars;
	[SerializeField]
	private ScoreBarStar[] diamonds;

	/// <summary>
	/// Holds either stars or diamonds, chosen in InitWithBalancing; every later star lookup goes
	/// through this array, indexed in step with the level's starScore.
	/// </summary>
	private ScoreBarStar[] currentScoreBarStars;

	//time in seconds wo wait before starting to fill the bar
	[SerializeField]
	private float scoreFillDelay = 0.25f;

	//time in seconds of the fill animation
	[SerializeField]
	private float scoreFillDuration = 3f;

	//Lowest values to reach 1,2 and 3 stars, respectively
	[Space]
	[SerializeField]
	private float[] fillForStar;

	[SerializeField]
	private TextMeshProUGUI scoreText;

	//temporary GameObject for VFX
	[SerializeField]
	private GameObject starUnlockVFX;
	[SerializeField]
	private GameObject moneyUnlockVFX;
	[SerializeField]
	private GameObject mouseUnlock;

	[SerializeField]
	private Text dayText;

	[SerializeField]
	private TextMeshProUGUI coinsReceivedText;
	[SerializeField]
	private Animator coinsReceivedAnimator;
	private int coinsAnimationSpeed = 2;

	/// <summary>
	/// Score currently shown; it is kept between calls, so a later fill animation continues from
	/// here rather than from zero.
	/// </summary>
	private float currentScoreDisplayValue;

	private AnimationCurve fillCurve;
	private AnimationCurve invertFillCurve;
	/// <summary>
	/// Bar fill reached by the running animation; it grows by scoreFillSpeed per second and is
	/// reset to zero only in InitWithBalancing.
	/// </summary>
	private float scoreCurveEvaluation;
	private float scoreFillSpeed;

	private LevelBalancing currentBalancing;

	private Color additiveColor;
	/// <summary>
	/// Shared by Glow and FillScoreBarImage; until Glow first runs it holds the default transparent
	/// black, so filling the bar before that leaves the glow invisible.
	/// </summary>
	private Color glowColor;

	//used to display previously rewarded stars on result screen
	private int totalCoinsDisplayValue;
	private int totalDiamondDisplayValue;
	private int previousBestStars = 0;

	private Vector2 initialFillImageSize;

	private RectTransform _fillRectTransform;

	/// <summary>
	/// Rect of scoreImage, fetched on first use and cached.
	/// </summary>
	public RectTransform FillRectTransform
	{
		get
		{
			if (!_fillRectTransform)
			{
				_fillRectTransform = scoreImage.GetComponent<RectTransform>();
			}
			return _fillRectTransform;
		}
	}

	[HideInInspector]
	public EndOfShiftCamera endOfShiftCamera;

	/// <summary>
	/// Must be called before the other scoring methods, since it sets currentBalancing and the
	/// curves they read; starScore needs at least as many entries as the chosen star array, and at
	/// least three for the curves.
	/// </summary>
	public void InitWithBalancing(LevelBalancing balancing)
	{
		currentScoreBarStars = balancing.isChallenge ? diamonds : stars;

		if (!balancing.isChallenge)
		{
			// Normal levels show the saved coin total; challenge levels hide the stars, show the
			// diamonds and show the diamond total instead.
			totalCoinsDisplayValue = PlayerData.LoadInt("PlayerMoney");
			if (coinsReceivedText)
			{
				coinsReceivedText.text = totalCoinsDisplayValue.ToString();
			}
		}
		else
		{
			for (var i = 0; i < stars.Length; i++)
				stars[i].gameObject.SetActive(false);

			for (var i = 0; i < diamonds.Length; i++)
				diamonds[i].gameObject.SetActive(true);

			totalDiamondDisplayValue = PlayerData.LoadInt("PlayerDiamonds");
			if (coinsReceivedText)
			{
				coinsReceivedText.text = totalDiamondDisplayValue.ToString();
			}
		}

		initialFillImageSize = FillRectTransform.sizeDelta;

		scoreCurveEvaluation = 0f;
		currentScoreDisplayValue = 0;
		currentBalancing = balancing;

		if (dayText)
		{
			dayText.text = "D " + balancing.levelNumber;
		}

		FillScoreBarImage(0f);
		if (additiveScoreImage != null)
		{
			additiveScoreImage.fillAmount = 0f;
		}
		CreateFillCurve();

		for (var i = 0; i < currentScoreBarStars.Length; i++)
		{
			if (!currentScoreBarStars[i])
			{
				Debug.LogError("You haven't set the stars in the ScoreBar component");
			}
			currentScoreBarStars[i].SetScore(balancing.starScore[i]);
		}

		// Fill runs from 0 to 1 in scoreFillDuration seconds; with 3 s that is about 0.33 per
		// second.
		scoreFillSpeed = 1 / scoreFillDuration;

		SetForScore((int)currentScoreDisplayValue);

		// The first star is marked as the goal, and FillWithAnimation moves the mark forward as
		// each star is reached.
		currentScoreBarStars[0].SetAsNextTarget();
	}

	/// <summary>
	/// Builds fillCurve (score to bar fill) and invertFillCurve (fill to score) through the same
	/// points; needs five fillForStar entries. Example: starScore 100, 200, 300 and fillForStar 0,
	/// 0.3, 0.6, 0.9, 1 give fill 0.3 at 100, 0.6 at 200, 0.9 at 300 and 1 at 450, and the inverse
	/// maps those fills back.
	/// </summary>
	private void CreateFillCurve()
	{
		fillCurve = new AnimationCurve();

		fillCurve.AddKey(0f, fillForStar[0]);
		fillCurve.AddKey(currentBalancing.starScore[0], fillForStar[1]);
		fillCurve.AddKey(currentBalancing.starScore[1], fillForStar[2]);
		fillCurve.AddKey(currentBalancing.starScore[2], fillForStar[3]);
		//needed so the last star has the a "fill out" animation
		fillCurve.AddKey(currentBalancing.starScore[2] * 1.5f, fillForStar[4]);

		invertFillCurve = new AnimationCurve();
		invertFillCurve.AddKey(fillForStar[0], 0f);
		invertFillCurve.AddKey(fillForStar[1], currentBalancing.starScore[0]);
		invertFillCurve.AddKey(fillForStar[2], currentBalancing.starScore[1]);
		invertFillCurve.AddKey(fillForStar[3], currentBalancing.starScore[2]);
		invertFillCurve.AddKey(fillForStar[4], currentBalancing.starScore[2] * 1.5f);
		// Extra key past full fill, fill 1.1 to 4500 in the example above; FillWithAnimation reads
		// its value as the cap on the displayed score.
		invertFillCurve.AddKey(fillForStar[4] * 1.1f, currentBalancing.starScore[2] * 15f);
	}

	public void SetPreviousBestStars(int value)
	{
		previousBestStars = value;
	}

	//tooltip is displayed when hovering the bar with the mouse
	//position is a bit complicated so let's put it there
	public Vector2 BarPositionForCurrentFill(RectTransform parentCanvas)
	{
		// A Filled image places the point along the long axis in proportion to fillAmount, so a
		// 400-wide bar at 0.5 gives +200 on x; any other image type uses the full size. The offset
		// is added to the fill transform's position as converted by WorldToRect into parentCanvas.
		if (scoreImage.type == Image.Type.Filled)
		{
			Vector2 offset = IsHorizontal()
			? new Vector2(FillRectTransform.sizeDelta.x * scoreImage.fillAmount, 0)
			: new Vector2(0, FillRectTransform.sizeDelta.y * scoreImage.fillAmount);

			return Singleton<PlaneProj>.Instance.WorldToRect(FillRectTransform.position, parentCanvas) + offset;
		}
		else
		{
			Vector2 offset = IsHorizontal()
			? new Vector2(FillRectTransform.sizeDelta.x, 0)
			: new Vector2(0, FillRectTransform.sizeDelta.y);

			return Singleton<PlaneProj>.Instance.WorldToRect(FillRectTransform.position, parentCanvas) + offset;
		}
	}

	/// <summary>
	/// Jumps without animation; stars at or above their threshold are shown and the others hidden.
	/// </summary>
	public void SetForScore(int score)
	{
		// The clamp only lifts negative scores: -5 becomes 0, while 120 stays 120.
		score = Mathf.Clamp(score, 0, score);

		FillScoreBarImage(fillCurve.Evaluate(score));
		for (var i = 0; i < currentBalancing.starScore.Length; i++)
		{
			currentScoreBarStars[i].ShowStar(score >= currentBalancing.starScore[i]);
		}

		scoreText.text = score.ToString();
		currentScoreDisplayValue = score;
	}

	public void AnimateForScore(int playerScore)
	{
		StartCoroutine(FillWithAnimation(playerScore));
		// Glow runs only when at least one of its images is assigned.
		if (glowImage || additiveScoreImage)
		{
			StartCoroutine(Glow());
		}
	}

	//used to animate the glow coming out of our stars
	public IEnumerator Glow()
	{
		additiveColor = new Color(1, 1, 1, maxAdditiveAlpha);
		glowColor = new Color(1, 1, 1, 1);

		// Alphas fall per second, so with speed 1 the glow fades out in about one second; the loop
		// ends once both reach 0, and meanwhile the additive overlay keeps matching the bar's
		// current fill.
		while (glowColor.a > 0f || additiveColor.a > 0f)
		{
			glowColor.a = Mathf.Clamp01(glowColor.a - glowAlphaDecreaseSpeed * Time.deltaTime);
			additiveColor.a = Mathf.Clamp01(additiveColor.a - additiveAlphaDecreaseSpeed * Time.deltaTime);

			if (additiveScoreImage)
			{
				additiveScoreImage.color = additiveColor;
				additiveScoreImage.fillAmount = scoreImage.fillAmount;
			}

			if (glowImage)
			{
				glowImage.color = glowColor;
			}
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Advances the bar fill, derives the displayed score from invertFillCurve, and stops when the
	/// display reaches playerScore or the cap; result-screen mode adds coin rewards and sounds.
	/// With the curve above and playerScore 250, the fill rises until its inverse reaches 250, and
	/// the drawn fill never exceeds the fill for 250.
	/// </summary>
	public IEnumerator FillWithAnimation(int playerScore, bool isResultScreen = false)
	{
		yield return new WaitForSeconds(scoreFillDelay);

		var waitForEndOfFrame = new WaitForEndOfFrame();
		float maximumDisplayedValue = 0;
		// Key 5 is the extra key added in CreateFillCurve; without it the cap stays 0 and the loop
		// never runs.
		if (invertFillCurve != null && invertFillCurve.length > 5)
		{
			maximumDisplayedValue = invertFillCurve[5].value;
		}

		while (currentScoreDisplayValue < playerScore && currentScoreDisplayValue < maximumDisplayedValue)
		{
			scoreCurveEvaluation += scoreFillSpeed * Time.deltaTime;
			var previousDisplayValue = currentScoreDisplayValue;
			currentScoreDisplayValue = invertFillCurve.Evaluate(scoreCurveEvaluation);
			currentScoreDisplayValue = Mathf.Clamp(currentScoreDisplayValue, 0, playerScore);
			// The bar is drawn straight from scoreCurveEvaluation but capped at the fill matching
			// playerScore, so it stops at the right point even though the counter is derived from
			// the curve.
			FillScoreBarImage(Mathf.Min(scoreCurveEvaluation, fillCurve.Evaluate(playerScore)));

			var score = (int)currentScoreDisplayValue;
			scoreText.text = score.ToString();

			for (var i = 0; i < currentBalancing.starScore.Length; i++)
			{
				// A star fires only on the frame the display crosses its threshold, so each star
				// plays once per climb, and stars passed before this call are not replayed.
				if (currentScoreDisplayValue >= currentBalancing.starScore[i] && previousDisplayValue < currentBalancing.starScore[i])
				{
					currentScoreBarStars[i].ShowStar(true);
					currentScoreBarStars[i].Play();
					if (starUnlockVFX != null)
					{
						var VFX = Instantiate(starUnlockVFX);
						VFX.transform.SetParent((currentScoreBarStars[i]).gameObject.transform, false);
						VFX.GetComponent<RectTransform>().anchoredPosition = currentScoreBarStars[i].GetStarCenter();
						VFX.transform.localScale = Vector3.one;
					}
					if (i < currentBalancing.starScore.Length - 1)
					{
						currentScoreBarStars[i + 1].SetAsNextTarget();
					}

					// Only stars beyond the previous best give a reward: with previousBestStars 1,
					// reaching stars 2 and 3 adds two rewards. Both counters grow, and the text
					// shows coins or diamonds depending on the level type.
					if (isResultScreen && coinsReceivedText && i + 1 > previousBestStars)
					{
						var VFX = Instantiate(moneyUnlockVFX);
						VFX.transform.SetParent(this.coinsReceivedText.transform, false);
						VFX.GetComponent<RectTransform>().anchoredPosition = coinsReceivedText.GetComponent<RectTransform>().rect.center;
						VFX.transform.localScale = Vector3.one;
						totalCoinsDisplayValue += ScriptableObjectSingleton<GameParameters>.Instance.moneyForEachStarReached;
						totalDiamondDisplayValue++;
						coinsReceivedText.text = !currentBalancing.isChallenge ? totalCoinsDisplayValue.ToString() : totalDiamondDisplayValue.ToString();

						if (coinsReceivedAnimator)
						{
							coinsReceivedAnimator.SetTrigger("Increment");
						}
					}

					if (isResultScreen)
					{
						// The star index picks the sound: first star, second star, and any later
						// star uses the third-star sound.
						if (i < 1)
						{
							SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.result1StarReached, ScriptableObjectSingleton<GameParameters>.Instance.resultScreenAMG);
						}
						else if (i == 1)
						{
							SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.result2StarReached, ScriptableObjectSingleton<GameParameters>.Instance.resultScreenAMG);
						}
						else
						{
							//last star is reached
							SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.result3StarReached, ScriptableObjectSingleton<GameParameters>.Instance.resultScreenAMG);
						}
					}
				}
			}
			yield return waitForEndOfFrame;
		}
		//at this point the score is filled
		yield return new WaitForSeconds(0.5f);
	}
	public void AnimateMouseFound()
	{
		mouseUnlock.SetActive(true);

	}
	/// <summary>
	/// Sends the fill to the FillImage and slides the glow to the same point along the background's
	/// long axis; 0.25 on a 400-wide bar puts it 100 to the right.
	/// </summary>
	public void FillScoreBarImage(float fillAmount)
	{
		if (fillImage != null)
		{
			fillImage.Fill(fillAmount);
		}
		if (glowImage)
		{
			glowImage.GetComponent<RectTransform>().anchoredPosition = IsHorizontal()
			? new Vector2(scoreBGTransform.sizeDelta.x * fillAmount, 0)
			: new Vector2(0, scoreBGTransform.sizeDelta.y * fillAmount);
			glowImage.color = glowColor;
		}
	}

	/// <summary>
	/// Wider than tall counts as horizontal, so a square bar is treated as vertical.
	/// </summary>
	private bool IsHorizontal()
	{
		return FillRectTransform.sizeDelta.x > FillRectTransform.sizeDelta.y;
	}

}
