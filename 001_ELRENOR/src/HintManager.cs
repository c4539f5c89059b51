using ELRENOR;
using UnityEngine;

/// <summary>
/// Shows one hint at a time: a pointer placed on the hint point of a GameButton. Each frame it
/// takes the enabled GameHint of highest Priority that wants to show and whose time has come,
/// unless a hint was forced on a button, which stays until HideHint.
/// </summary>
public class HintManager : Singleton<HintManager>
{
	[Tooltip("The pointer shown on the hinted button.")]
	[SerializeField]
	private GameObject hintPointer;

	private GameHint shownHint;
	private bool forced;

	protected override void Awake()
	{
		base.Awake();
		if (hintPointer)
		{
			hintPointer.SetActive(false);
		}
	}

	private void Update()
	{
		if (forced)
		{
			return;
		}

		GameHint bestHint = null;
		foreach (GameHint hint in GameHint.ActiveHints)
		{
			if (!hint.IsTimeToShowHint() || !hint.WantToShowHint())
			{
				continue;
			}
			if (bestHint == null || hint.Priority > bestHint.Priority)
			{
				bestHint = hint;
			}
		}

		GameButton button = bestHint ? bestHint.GetGameButtonHint() : null;
		if (!button || button.HideHint)
		{
			Hide();
			return;
		}

		Show(button);
		shownHint = bestHint;
	}

	public void ForceShowHint(GameButton button)
	{
		forced = true;
		shownHint = null;
		Show(button);
	}

	public void HideHint()
	{
		forced = false;
		Hide();
	}

	/// <summary>
	/// Hides the pointer only when it shows this hint.
	/// </summary>
	public void RequestHideHint(GameHint hint)
	{
		if (!forced && shownHint == hint)
		{
			Hide();
		}
	}

	private void Show(GameButton button)
	{
		if (!hintPointer)
		{
			return;
		}

		AnchorPoint point = button.hintPoint;
		if (point != null)
		{
			Vector2 direction = point.ScreenDirection;
			hintPointer.transform.position = point.WorldPosition;
			hintPointer.transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
		}
		else
		{
			hintPointer.transform.position = button.transform.position;
		}
		hintPointer.SetActive(true);
	}

	private void Hide()
	{
		shownHint = null;
		if (hintPointer)
		{
			hintPointer.SetActive(false);
		}
	}
}
