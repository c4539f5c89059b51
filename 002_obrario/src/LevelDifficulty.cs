namespace obrario
{
	/// <summary>
	/// Difficulty chosen by the player; AppEvent indexes its name table ("easy", "medium", "hard")
	/// by this value.
	/// </summary>
	public enum LevelDifficulty
	{
		kLevelDifficultyEasy,
		kLevelDifficultyMedium,
		kLevelDifficultyHard
	};
} // namespace obrario
