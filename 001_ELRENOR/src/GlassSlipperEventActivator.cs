/*
 * Listens for ended objectives while enabled and raises the glass slipper achievement event for
 * each objective that ended successfully, whichever objective it is.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;

public class GlassSlipperEventActivator : MonoBehaviour
{
	private void OnEnable()
	{
		using (GameEventSystem.Context(this))
		{
			EventHolder events = GameEventSystem.Events;
			events.objectiveEnded.AddListener(new UnityAction<BaseObjective>(this.OnObjectiveEnded));
		}
	}
	private void OnDisable()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}
	private void OnObjectiveEnded(BaseObjective objective)
	{
		if (objective.IsSuccessfull)
		{
			GameEventSystem.Events.glassSlipperAchievement.Invoke();
		}
	}
}
