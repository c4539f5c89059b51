using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A reason to point the player at a GameButton. Every enabled hint is polled by the HintManager,
/// which shows the wanted hint of highest Priority once the level time reaches its
/// showHintAtLevelTime.
/// </summary>
public abstract class GameHint : MonoBehaviour
{
	/// <summary>
	/// Enabled hints, in the order they were enabled.
	/// </summary>
	public static readonly List<GameHint> ActiveHints = new List<GameHint>();

	public abstract int Priority { get; }

	/// <summary>
	/// Level time, in milliseconds, from which the hint may show.
	/// </summary>
	protected abstract int showHintAtLevelTime { get; }

	public virtual void OnEnable()
	{
		if (!ActiveHints.Contains(this))
		{
			ActiveHints.Add(this);
		}
	}

	public virtual void OnDisable()
	{
		ActiveHints.Remove(this);
	}

	public abstract bool WantToShowHint();

	public abstract GameButton GetGameButtonHint();

	public bool IsTimeToShowHint()
	{
		return LevelScheduler.levelTime >= showHintAtLevelTime;
	}
}
