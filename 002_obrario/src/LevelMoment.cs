namespace obrario
{
	/// <summary>
	/// When a cinematic or story plays relative to its level; AppEvent indexes its name table
	/// ("before", "after") by this value.
	/// </summary>
	public enum LevelMoment
	{
		kLevelMomentBefore,
		kLevelMomentAfter
	};
} // namespace obrario
