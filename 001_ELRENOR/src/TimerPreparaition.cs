/*
 * Shows a clock balloon over a self-cooking item, driven by level time. Update moves the pointer
 * and filler through three equal thirds: preparing until CookingDuration ends, ready for the first
 * readyTimeProportion of ReadyDuration, then time pressure with a warning pulse. Once the total
 * duration has passed, the balloon starts closing. Pressing the parent button pauses the clock and
 * either closes it with the success animation or destroys it at once, and the outro start destroys
 * the balloon. Closing also destroys the parent object unless DontDestroyParent is set.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using ELRENOR;

public class TimerPreparaition : ELRENORMono
{
   

    public enum TimerPreparationState
    {
        Preparing,
        Ready,
        TimePressure
    }

    /// <summary>
    /// All four timing values are compared with LevelScheduler.levelTime, so they share its units.
    /// </summary>
    [HideInInspector]
    public int StartTime;
    [HideInInspector]
    public int CookingDuration;
    [HideInInspector]
    public int ReadyDuration;
    [HideInInspector]
    public int DecayDuration;

    /// <summary>
    /// Indexed by the TimerPreparationState value, so it needs one zone per state, in enum order.
    /// </summary>
    [SerializeField] private List<GameObject> preparationZones;
    [SerializeField] private GameObject clockPointer;
    [HideInInspector] public SelfCookingItemButton parentButton;
    /// <summary>
    /// Split into six waits before a successful close; because of integer division, 1000 gives six
    /// waits of 166, 996 in total.
    /// </summary>
    [SerializeField] private int PauseDuration = 1000;
    [SerializeField] public bool animateSuccess = true;
    internal bool DontDestroyParent;
    [SerializeField] public ColorPulse warningPulse;
    /// <summary>
    /// Share of ReadyDuration shown as Ready; the rest is TimePressure.
    /// </summary>
    [SerializeField] public float readyTimeProportion = 0.6f;

    private bool isPaused;

    private Image backgroundFiller;
    private bool isClosing;

    /// <summary>
    /// Starts as Preparing; SetState turns off the current zone before turning on the new one.
    /// </summary>
    private TimerPreparationState currentState = TimerPreparationState.Preparing;

    private void OnEnable()
    {
        GameEventSystem.Events.selfCookingItemButtonPressed.AddListener(OnSelfCookingButtonPressed, this);
        using (GameEventSystem.Context(this))
        {
            var m_EventHolder = GameEventSystem.Events;
            m_EventHolder.outroStarted.AddListener(HideBalloon);
        }
    }

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    void HideBalloon(bool started)
    {
        Destroy(gameObject);
    }

    private void OnSelfCookingButtonPressed(SelfCookingItemButton arg0)
    {
        if (parentButton == arg0)
        {
            isPaused = true;
            if (animateSuccess)
            {
                StartCoroutine(ScaleDownAndClose(true));
            }
            else
            {
                DestroyWithParent();
            }
        }
    }

    public virtual IEnumerator ScaleDownAndClose(bool success)
    {
        isClosing = true;
        // The pause runs only on success with a positive duration. After it the balloon grows to
        // 1.4 over 0.1 s and shrinks to zero over 0.5 s, separated by level-time waits of 100 and
        // 500.
        if (PauseDuration > 0 && success)
        {
            for (int i = 0; i < 3; i++)
            {
                yield return new WaitForDurationInLevel(PauseDuration / 6);
                yield return new WaitForDurationInLevel(PauseDuration / 6);
            }
        }

        transform.DOScale(1.4f, 0.1f);

        yield return new WaitForDurationInLevel(100);

        transform.DOScale(0f, 0.5f);

        yield return new WaitForDurationInLevel(500);

        DestroyWithParent();
    }

    public void ForceClose()
    {
        StartCoroutine(ScaleDownAndClose(false));
    }

    protected void SetState(TimerPreparationState state)
    {
        // Returning early when the state has not changed avoids toggling the zones every frame.
        if (currentState == state)
        {
            return;
        }

        preparationZones[(int)currentState].SetActive(false);
        preparationZones[(int)state].SetActive(true);
        currentState = state;
    }

    int TotalDuration()
    {
        return CookingDuration + ReadyDuration + DecayDuration;
    }

    private void Update()
    {
        if(isPaused)
        {
            return;
        }

        // isClosing keeps later frames from starting the close coroutine again.
        if (LevelScheduler.levelTime >= StartTime + TotalDuration())
        {
            if (!isClosing)
            {
                StartCoroutine(ScaleDownAndClose(false));
            }

            return;
        }

        float anglePercent = 0;

        if (LevelScheduler.levelTime < StartTime + CookingDuration)
        {
            // With StartTime 0, CookingDuration 3000, ReadyDuration 2000 and proportion 0.6: at
            // 1500 the pointer is at 0.5/3 ≈ 0.167 of a turn; at 4000 the ready window is 3000 to
            // 4200, so 1/3 + (1000/1200)/3 ≈ 0.611, which is about −220 degrees.
            anglePercent = Mathf.InverseLerp(StartTime, StartTime + CookingDuration, LevelScheduler.levelTime) / 3f;
            SetState(TimerPreparationState.Preparing);
        }
        else if (LevelScheduler.levelTime < StartTime + CookingDuration + ReadyDuration * readyTimeProportion)
        {
            anglePercent = 1f / 3f + Mathf.InverseLerp(StartTime + CookingDuration, StartTime + CookingDuration + ReadyDuration * readyTimeProportion, LevelScheduler.levelTime) / 3;
            SetState(TimerPreparationState.Ready);
        }
        else if (LevelScheduler.levelTime < StartTime + CookingDuration + ReadyDuration)
        {
            anglePercent = 2f / 3f + Mathf.InverseLerp(StartTime + CookingDuration + ReadyDuration * readyTimeProportion, StartTime + CookingDuration + ReadyDuration, LevelScheduler.levelTime) / 3;
            SetState(TimerPreparationState.TimePressure);

            if (warningPulse != null && !warningPulse.Pulsing)
            {
                warningPulse.StartPulse();
            }
        }

        if (backgroundFiller != null)
        {
            backgroundFiller.fillAmount = anglePercent;
        }

        // A negative angle turns the pointer clockwise, reaching a full turn at the end of
        // ReadyDuration. During the decay span no branch matches, so the pointer sits back at zero
        // and the state stays TimePressure.
        clockPointer.transform.eulerAngles = new Vector3(0,0,-360 * Mathf.Clamp01(anglePercent));
    }

    private void DestroyWithParent()
    {
        if (DontDestroyParent)
        {
            Destroy(gameObject);
            return;
        }

        // Destroys the parent object along with this one.
        Destroy(gameObject.transform.parent.gameObject);
    }
}
