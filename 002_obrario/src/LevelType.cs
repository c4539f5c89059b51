namespace obrario
{
	/// <summary>
	/// Kind of level; Level indexes its name table ("story", "bonus", "challenge") by this value,
	/// and kLevelUnknown, past the table, has no name.
	/// </summary>
	public enum LevelType
	{
		kLevelNormal,
		kLevelBonus,
		kLevelChallenge,
		kLevelUnknown
	};
} // namespace obrario
