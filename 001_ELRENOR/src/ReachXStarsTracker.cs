/// <summary>
/// Ends with success when a score change reaches the level's star threshold at index maxCount minus
/// one.
/// </summary>
public class ReachXStarsTracker : CountingDataObjectiveTracker
{
	private LevelBalancing level;
	private int wantedIndex;

	private void OnScoreChanged(int newScore)
	{
		for (int i = 0; i < level.starScore.Length; i++)
		{
			// For maxCount 3 and starScore {100, 200, 300}, a score of 250 returns at index 2,
			// while 300 reaches index 2 and ends the objective.
			if (newScore < level.starScore[i])
			{
				return;
			}
			if (i == wantedIndex)
			{
				this.End(true);
			}
		}
	}

	public override void ShutDown()
	{
		ELRENOR.GameEventSystem.UnregisterFromAllEvents(this);
	}

	protected override void InitInternal()
	{
		base.InitInternal();
		using (ELRENOR.GameEventSystem.Context(this))
		{
			ELRENOR.GameEventSystem.Events.scoreChanged.AddListener(OnScoreChanged);
		}
		level = LevelScheduler.Instance.CurrentLevel;
		wantedIndex = maxCount - 1;
	}
}
