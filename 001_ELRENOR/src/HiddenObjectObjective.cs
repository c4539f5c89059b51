/*
 * Runs a hidden object hunt. After a delay in milliseconds at shift start, it activates every
 * object to find and listens for clicks on each one. Each click hides that object, records it for
 * message placement, raises the found event and sets progress to found over total. The objective
 * ends with success when all are found.
 */
using ELRENOR;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class HiddenObjectObjective : BaseObjective
{
	public GameObject lastHiddenFound { get; private set; }

	[SerializeField] private Pointable[] objectsToFind;
	[SerializeField] private int delay;

	private int foundCount = 0;

	public override int MaxCount
	{
		get
		{
			return this.objectsToFind.Length;
		}
	}
	
	protected override void OnEnable()
	{
		// With nothing to find, the objective deactivates itself and never registers for shift
		// start.
		if (this.objectsToFind == null || this.objectsToFind.Length == 0)
		{
			gameObject.SetActive(false);
			return;
		}
		
		base.OnEnable();
		GameEventSystem.Events.startOfShift.AddListener(OnStartOfShift, this);
	}

	protected override void OnDisable()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	private void OnStartOfShift(LevelComposition levelCompo)
	{
		StartCoroutine(DelayedInitialize());
	}

	private IEnumerator DelayedInitialize()
	{
		yield return new WaitForSeconds(delay/1000f);
		Initialize();
	}

	protected override void Initialize()
	{
		base.Initialize();
		
		foundCount = 0;
		for (int i = objectsToFind.Length; --i >= 0; )
		{
			var pt = objectsToFind[i];
			pt.gameObject.SetActive(true);
			// pt is declared inside the loop, so each lambda captures its own object.
			pt.OnPointerClicked.AddListener(() => OnClic(pt));
		}
	}
	
	public override Vector3 MessagePosition {
		get {
			return lastHiddenFound.transform.position;
		}
	}

	private void OnClic(Pointable pointableObject)
	{
		foundCount++;
		lastHiddenFound = pointableObject.gameObject;
		GameEventSystem.Events.hiddenObjectFound.Invoke(this);
		var c = objectsToFind.Length;
		pointableObject.gameObject.SetActive(false);
		SetProgress((float)foundCount / c);
		if (foundCount == c)
		{
			End(true);
		}
	}
}
