/*
 * Drives a clock dial for a self-cooking item. Each frame, Update maps LevelScheduler.levelTime
 * onto three equal thirds of one pointer turn (cooking, ready, decay), and it shows the ready
 * sprite only during the ready third. Pressing the matching SelfCookingItemButton pauses the clock
 * and then either plays a blink-and-shrink close or destroys it at once. Running past all three
 * durations closes it without the blink. Both paths end by destroying the parent GameObject, so
 * the clock must sit under the object that owns it.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class DecayClock_UI : ELRENORMono
{
	[HideInInspector]
	public int StartTime;
	[HideInInspector]
	public int CookingDuration;
	[HideInInspector]
	public int ReadyDuration;
	[HideInInspector]
	public int DecayDuration;
	bool isPaused;

	[SerializeField]
	private int PauseDuration = 1000;

	[SerializeField]
	private Image backgroundImage;

	[SerializeField]
	private Sprite normalBGSprite;

	[SerializeField]
	private Sprite readyBGSprite;

	[SerializeField]
	private GameObject clockPointer;

	[HideInInspector]
	public SelfCookingItemButton parentButton;
	bool isClosing;

	[SerializeField]
    public bool animateSuccess = true;

    private void OnEnable()
	{
        GameEventSystem.Events.selfCookingItemButtonPressed.AddListener(OnSelfCookingButtonPressed, this);
	}

	private void OnDisable()
	{
        GameEventSystem.UnregisterFromAllEvents(this);
	}

    private void OnSelfCookingButtonPressed(SelfCookingItemButton arg0)
    {
        if (parentButton == arg0)
        {
            isPaused = true;
            if(animateSuccess)
                StartCoroutine(ScaleDownAndClose(true));
            else
                DestroyWithParent();
        }
    }

    protected virtual IEnumerator ScaleDownAndClose(bool success)
    {
	    isClosing = true;
	    // The blink plays only on a pressed close with a positive PauseDuration. It runs three
	    // cycles of two waits of PauseDuration / 6 each; for example, 1000 gives six waits of 166
	    // ms, about one second in total.
	    if (PauseDuration > 0 && success)
	    {
		    for (int i = 0; i < 3; i++)
		    {
			    backgroundImage.sprite = normalBGSprite;
			    yield return new WaitForMilliseconds(PauseDuration / 6);
			    backgroundImage.sprite = readyBGSprite;
			    yield return new WaitForMilliseconds(PauseDuration / 6);
		    }
	    }
        transform.DOScale(1.4f, 0.1f);
        yield return new WaitForSeconds(0.1f);
        transform.DOScale(0f, 0.5f);
        yield return new WaitForSeconds(0.5f);
        DestroyWithParent();
    }

    int TotalDuration()
	{
		return CookingDuration + ReadyDuration + DecayDuration;
	}

	private void Update()
	{
        // isPaused is set only on a matching button press, and it freezes the pointer while the
        // close animation runs.
        if (isPaused)
            return;

		if (LevelScheduler.levelTime >= StartTime + TotalDuration())
		{
			// isClosing stops every later frame from starting another close coroutine once time
			// has run out.
			if (!isClosing)
				StartCoroutine(ScaleDownAndClose(false));

			return;
		}

		float Ratio = 0f;
		// Example: with StartTime 0 and durations 3000, 2000 and 4000, a levelTime of 4000 lands
		// in the ready branch. The ratio is 0.3333 + InverseLerp(3000, 5000, 4000) = 0.5 × 0.3333,
		// which gives 0.5, a half turn.
		if (LevelScheduler.levelTime < StartTime + CookingDuration)
		{
			Ratio = Mathf.InverseLerp(StartTime, StartTime + CookingDuration, LevelScheduler.levelTime) * 0.33333334f;
			backgroundImage.sprite = normalBGSprite;
		}
		else if (LevelScheduler.levelTime < StartTime + CookingDuration + ReadyDuration)
		{
			Ratio = 0.33333334f + Mathf.InverseLerp(StartTime + CookingDuration, StartTime + CookingDuration + ReadyDuration, LevelScheduler.levelTime) * 0.33333334f;
			backgroundImage.sprite = readyBGSprite;
		}
		else if(LevelScheduler.levelTime < StartTime + TotalDuration())
		{
			Ratio = 0.6666667f + Mathf.InverseLerp(StartTime + CookingDuration + ReadyDuration, StartTime + TotalDuration(), LevelScheduler.levelTime) * 0.33333334f;
			backgroundImage.sprite = normalBGSprite;
		}

		// A negative Z angle turns the pointer clockwise as the ratio grows, so one full cycle of
		// all three phases is exactly one turn.
		clockPointer.transform.eulerAngles = new Vector3(0, 0, -360 * Mathf.Clamp01(Ratio));
	}

	private void DestroyWithParent()
	{
		Destroy(gameObject.transform.parent.gameObject);
	}
}
