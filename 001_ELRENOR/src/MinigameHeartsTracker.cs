/*
 * Adds each listed minigame's final score to the base tracker's count when that minigame finishes;
 * ShutDown removes every listener registered under this context.
 */
using System.Linq;
using ELRENOR;

internal class MinigameHeartsTracker : CountingDataObjectiveTracker
{
	[UnityEngine.SerializeField]
	private MiniGame[] minigames;
	private bool inMinigame;

	protected override void InitInternal()
	{
		base.InitInternal();
		using (GameEventSystem.Context(this))
		{
			EventHolder events = GameEventSystem.Events;
			events.miniGameFinished.AddListener(OnMinigameFinished);
		}
	}

	private void OnMinigameFinished(MiniGame minigame)
	{
		if (minigames.Contains(minigame))
		{
			Count(minigame.FinalScore);
		}
	}

	public override void ShutDown()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}
}
