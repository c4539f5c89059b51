/*
 * Challenge whose progress follows a set of timed appearances. Play subscribes Occur to their show
 * callback and ticks them over the level's service duration, then reports that it has finished.
 * Each occurrence adds one appearance's share to the progress.
 */
using ELRENOR;
using System;
using System.Collections;
using UnityEngine;

public class RecuringChallenge : ChallengeBase
{
	[SerializeField]
	public MultipleAppearanceParameters appearances;

	int count;

	[ContextMenuItem("Break", "Break")]
	public string debugState;

	protected override IEnumerator Play(LevelComposition level)
	{
		count = 0;
		// Removed before being added, so each Play run keeps one Occur.
		appearances.show -= Occur;
		appearances.show += Occur;
		debugState = "Ticking";
		yield return appearances.Tick(level.balancing.serviceDuration);
		debugState = "Finished";
		SendFinishedEvent();
	}

	protected virtual void Occur()
	{
		count++;
		// With 4 appearances, the third occurrence gives 0.75.
		SetProgress(count / (float)appearances.Count);
	}

	/// <summary>
	/// Run from the inspector context menu on debugState to break into an attached debugger.
	/// </summary>
	void Break()
	{
		Debug.DebugBreak();
	}
}
