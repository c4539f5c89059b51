/*
 * One star of a score bar. It switches between its filled image and its own background image, and
 * can recolor its threshold text once unlocked. Its score label shows only while it is the next
 * target. It also reports its center for placing effects.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScoreBarStar : MonoBehaviour
{
	[SerializeField] private GameObject filledImage;
	[SerializeField] private Animator animator;
	[SerializeField] private GameObject scoreLabel;

	[Header("Level popups only"), Space]
	[SerializeField, Tooltip("If you need to display the score needed to unlock the star")]
	new private TextMeshProUGUI scoreText;
	public bool changeTextColorIfUnlocked;
	[ELRENOR.ConditionalHide("changeTextColorIfUnlocked")] public Material unlockedTextMaterial;
	[SerializeField] private bool disableBackgroundOnFill;

	private Image backgroundImage;

	private void Awake()
	{
		backgroundImage = GetComponent<Image>();
	}

	/// <summary>
	/// Turns the star's animator on.
	/// </summary>
	public void Play()
	{
		if(!!animator) animator.enabled = true;
	}

	/// <summary>
	/// The label is hidden whether the star is shown or not; only SetAsNextTarget shows it.
	/// </summary>
	public void ShowStar(bool show)
	{
		filledImage.gameObject.SetActive(show);
		if(backgroundImage != null) backgroundImage.enabled = !show;
		if(show && changeTextColorIfUnlocked)
		{
			scoreText.fontMaterial = unlockedTextMaterial;
			scoreText.color = Color.white;
		}
		if(!!scoreLabel) scoreLabel.SetActive(false);
	}

	public void SetAsNextTarget()
	{
		if(!!scoreLabel) scoreLabel.SetActive(true);
	}

	public void SetScore(int scoreValue)
	{
		if(!!scoreText) scoreText.text = scoreValue.ToString();
	}

	/// <summary>
	/// Adding rect.center corrects for a pivot that isn't centered, giving the star's middle in its
	/// parent's anchored space.
	/// </summary>
	public Vector2 GetStarCenter()
	{
		RectTransform rect = filledImage.GetComponent<RectTransform>();
		return rect.anchoredPosition + rect.rect.center;
	}
}
