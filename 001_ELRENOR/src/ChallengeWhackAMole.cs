/*
 * Whack-a-mole challenge over the Mole children. Each frame while it runs, it rebuilds the list of
 * hidden moles and shows a random hidden one if fewer than simultaneousMoles are up. A mole that
 * starts hiding calls back through OnMoleStartsHiding, which shows a replacement at once.
 */
using ELRENOR;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChallengeWhackAMole : ChallengeBase
{
	protected bool active;
	protected Mole[] moles;
	protected int nbMoles;

	[SerializeField]
	protected int simultaneousMoles = 2;
	public int delayBeforeMoleHide = 3000;

	List<Mole> hiddenMoles = new List<Mole>();

	protected override void OnEnable()
	{
		base.OnEnable();

		moles = GetComponentsInChildren<Mole>();

		// active gates OnMoleStartsHiding: it is off until the moles are set up and again after
		// Play ends.
		active = false;
		nbMoles = moles.Length;
		foreach (var mole in moles)
		{
			mole.SetParentChallenge(this);
			mole.FastHide();
		}
		active = true;
	}

	protected override void Initialize()
	{
		base.Initialize();
		PointerManager.ClearPointableList();
	}

	protected override IEnumerator Play(LevelComposition level)
	{
		var endOfFrame = new WaitForEndOfFrame();

		while (isRunning)
		{
			RefreshHiddenMoles();

			// Visible count is nbMoles minus hidden; for example, 5 moles with 4 hidden leaves 1
			// up, which is below 2, so one more is shown. At most one mole is added per frame
			// here.
			if (nbMoles - hiddenMoles.Count < simultaneousMoles)
			{
				ShowAMole();
			}

			yield return endOfFrame;
		}

		// Cleared before the final FastHide so no hiding callback can show a new mole after the
		// end.
		active = false;
		foreach (var mole in moles)
		{
			mole.FastHide();
		}
		SendFinishedEvent();
	}

	protected void RefreshHiddenMoles()
	{
		hiddenMoles.Clear();
		var i = nbMoles;
		while (--i >= 0)
		{
			if (moles[i].IsHidden())
			{
				hiddenMoles.Add(moles[i]);
			}
		}
	}

	protected void ShowAMole()
	{
		if (hiddenMoles.Count < 1)
		{
			return;
		}

		var mole = hiddenMoles[UnityEngine.Random.Range(0, hiddenMoles.Count)];
		mole.Show();
		// Removed so a later pick from the same list cannot choose it again.
		hiddenMoles.Remove(mole);
	}

	public void OnMoleStartsHiding(Mole mole)
	{
		if (!active)
		{
			return;
		}

		// A mole that is just starting to hide still counts as not hidden until its animation
		// ends, so it cannot be chosen as its own replacement.
		RefreshHiddenMoles();
		ShowAMole();
	}

}
