using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Balancing of one mini-game round, picked per level by MiniGameWindow. Times are in milliseconds.
/// </summary>
public class MiniGamePreset : ScriptableObject
{
	public enum eMiniGameDifficulty
	{
		Easy,
		Medium,
		Hard
	}

	public int gameDuration;
	/// <summary>
	/// A heart is kept for each time below the time left when the game ends.
	/// </summary>
	public int[] heartsTimes = new int[0];
	/// <summary>
	/// Index 0 is the score for one heart, index 1 for two, and so on.
	/// </summary>
	public List<int> scoreForHeart = new List<int>();
	/// <summary>
	/// Localization key of the objective shown in the top bar; "none" shows nothing.
	/// </summary>
	public string Description = string.Empty;
	public Sprite BackgroundOverride;
}
