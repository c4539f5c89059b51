/*
 * Fires inspector-configured UnityEvents at set level times. At each startOfShift it starts one
 * coroutine per fixed and per random trigger, and each coroutine waits until its level time, then
 * invokes its event once.
 */
using System.Collections;
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;

public class LevelTimeTrigger : ELRENORMono {
	[System.Serializable]
	public class FixedTimeTrigger {
		public string               name = "TimeTrigger";

		[Space(6f)]
		[Tooltip("Time (in level time) at which the functions will be called.")]
		public int                  time;

		[Tooltip(
			"false: The time is from the begining of the level.\ntrue:  The time is from the ending of the level (ex: level finishes at 10 000, time is 2000, the event will be triggered at 8000)")]
		public bool                 timeFromEnding;

		[Space(6f)]
		[Tooltip("Functions to call when the level time is reached.")]
		public UnityEvent           OnReachedLevelTime;

		protected readonly PausableWaitForLevelTime waitForTime = new PausableWaitForLevelTime();

		public IEnumerator WaitCoroutine(LevelBalancing levelBalancing) {
			int levelTime;
			if (timeFromEnding) {
				// Counted back from the end: service 10000 and time 2000 give 8000.
				levelTime = levelBalancing.serviceDuration - time;
			} else {
				levelTime = time;
			}


			// A level time of zero or less skips the wait and invokes at once, as happens when
			// time exceeds the service duration counted from the end.
			if (levelTime > 0) {
				yield return waitForTime.Set(levelTime);
			}
			OnReachedLevelTime.Invoke();
		}
	}

	[System.Serializable]
	public class RandomTimeTrigger {
		public string               name = "TimeTrigger";

		[Space(6f)]
		[Tooltip(
			"Time (in level time) from which the functions can be called.\nThe functions will be called 1 time between 'from' and 'to'.")]
		public int                  from;

		[Tooltip(
			"Time (in level time) until which the functions can be called.\nThe functions will be called 1 time between 'from' and 'to'.")]
		public int                  to;

		[Tooltip(
			"false: The time is from the begining of the level.\ntrue:  The time is from the ending of the level (ex: level finishes at 10 000, time is 2000, the event will be triggered at 8000)")]
		public bool                 timeFromEnding;

		[Space(6f)]
		[Tooltip("Functions to call when the level time is reached.")]
		public UnityEvent           OnReachedLevelTime;

		protected readonly PausableWaitForLevelTime waitForTime = new PausableWaitForLevelTime();

		public IEnumerator WaitCoroutine(LevelBalancing levelBalancing) {
			int levelTime;
			if (timeFromEnding) {
				// The integer Random.Range excludes its upper bound: from 2000 to 5000 picks 2000
				// to 4999. Counted from the end with service 10000, from 2000 and to 1000 picks
				// 8000 to 8999.
				levelTime = Random.Range(levelBalancing.serviceDuration - from, levelBalancing.serviceDuration - to);
			} else {
				levelTime = Random.Range(from, to);
			}

			if (levelTime > 0) {
				yield return waitForTime.Set(levelTime);
			}
			OnReachedLevelTime.Invoke();
		}
	}

	public FixedTimeTrigger[]   fixedTimeTriggers;
	public RandomTimeTrigger[]  randomTimeTriggers;

	protected readonly PausableWaitForLevelTime waitForTime = new PausableWaitForLevelTime();

	private void OnEnable() {
		// Registered with this as owner. OnDisable removes it, so a disabled trigger ignores later
		// shifts.
		GameEventSystem.Events.startOfShift.AddListener(OnStartOfShift, this);
	}

	private void OnDisable() {
		GameEventSystem.Events.startOfShift.RemoveListener(OnStartOfShift);
	}

	protected void OnStartOfShift(LevelComposition levelCompo) {
		// Each shift starts fresh coroutines; ones from an earlier shift aren't stopped here.
		foreach(var t in fixedTimeTriggers) {
			StartCoroutine(t.WaitCoroutine(levelCompo.balancing));
		}

		foreach(var t in randomTimeTriggers) {
			StartCoroutine(t.WaitCoroutine(levelCompo.balancing));
		}
	}
}
