/// <summary>
/// Difficulty set on a photo preset and copied into its window on init.
/// </summary>
public enum MinigameDifficulty
{
	Easy,
	Medium,
	Hard
}
