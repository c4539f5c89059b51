/*
 * Runs a find-the-mouse mini-game: the object pops up at nest points at scheduled times during a
 * shift, steps through idle calls while shown, and counts how often the player catches it.
 * levelLoaded stores the shift duration. startOfShift then reads the level's frog count, resets
 * the count and starts the appearances schedule, whose show and hide events call Show and Hide.
 * Found raises the mouseFound events, saves a per-level best count, and ends the game once the
 * count reaches the frog count. levelLoaded must come before startOfShift, or Tick gets an earlier
 * or zero shift duration.
 */
using System.Collections;
using ELRENOR;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class FindTheMouseGame : ELRENORMono
{
    [SerializeField] private string messageMouseFound = "You've found Carl!";
    [SerializeField] private int    idlesAmount = 2;

    [SerializeField]
    public MultipleAppearanceParameters appearances;

    [SerializeField] private CarlsNests carlsNests;

    /// <summary>
    /// Set once the tutorial finishes on the mouse tutor level. While true, OnStartOfShift
    /// schedules nothing, and no code here clears it.
    /// </summary>
    private bool                    blocked = false;
    private bool                    hidden;
    private bool                    found;
    private int                     foundTimes;
    private int                     showTotalTimes;
    private Coroutine               idleCoroutine;
    private CarlsNests.CarlsNestInfo currentNest;
    private int                     shiftDuration;
    private Animator                animator;
    /// <summary>
    /// Scales appearances.Duration only when spacing idle steps; the hide time in the schedule is
    /// not affected. Set from the mouseUpgrade event.
    /// </summary>
    private float                   mouseDurationModifyer = 1f;

    public string MessageMouseFound => messageMouseFound;

    public CarlsNests.CarlsNestInfo CurrentNest => currentNest;

    protected void Awake()
    {
        animator = GetComponent<Animator>();

        if (carlsNests == null)
        {
            carlsNests = Singleton<CarlsNests>.Instance;
        }
    }

    public void Show()
    {
        if (carlsNests != null)
        {
            currentNest = carlsNests.GetNest();

            transform.position = currentNest.Point.position;
        }

        hidden = false;

        animator.SetTrigger("Show");

        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.mousePopsSFX,
            ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
        idleCoroutine = StartCoroutine(IdleCoroutine(idlesAmount));
    }

    public void Hide()
    {
        // Found also sets hidden, so the scheduled Hide after a found appearance skips the Hide
        // trigger.
        if (hidden)
        {
            return;
        }

        hidden = true;

        animator.SetTrigger("Hide");

        if (idleCoroutine != null)
        {
            StopCoroutine(idleCoroutine);
        }
    }

    public void Found()
    {
        if (found)
        {
            return;
        }

        foundTimes++;

        animator.SetTrigger("Found");

        if (idleCoroutine != null)
        {
            StopCoroutine(idleCoroutine);
        }

        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.mouseCatchedSFX,
            ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);

        // Keeps the best count per level name: with 3 saved and 2 found this shift, nothing is
        // written; a 4th find overwrites it with 4.
        var key = "BalanceFrog_" + Singleton<LevelScheduler>.Instance.CurrentLevel.name;
        var bestFrogs = PlayerData.LoadInt(key, 0);
        if (foundTimes > bestFrogs)
        {
            PlayerData.SaveInt(key, foundTimes);
        }

        GameEventSystem.Events.mouseFound.Invoke(this);
        GameEventSystem.Events.mouseFoundAchievement.Invoke();

        hidden = true;
        // With frogsAmount 3, the third find sets found, after which Found returns early.
        // StopAllCoroutines also ends appearances.Tick, which runs on this component, so no
        // further appearances come.
        if (foundTimes >= showTotalTimes)
        {
            found = true;
            StopAllCoroutines();

            return;
        }
    }

    public void Idle()
    {
    }

    private void OnLevelLoaded(LevelComposition level)
    {
        shiftDuration = level.balancing.serviceDuration;
    }

    private void OnEnable()
    {
        // hidden starts false, so this first Hide does set the trigger and stop any idle
        // coroutine.
        Hide();

        using (GameEventSystem.Context(this))
        {
            var events = GameEventSystem.Events;
            events.startOfShift  .AddListener(OnStartOfShift);
            events.levelLoaded  .AddListener(OnLevelLoaded);
            events.tutorialFinished.AddListener(OnTutorFinished);
            events.mouseUpgrade.AddListener(OnMouseUpgrade);
        }
    }

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    [CheatFunction(CheatCategory.InGame, true)]
    private static void ShowMouse()
    {
        var mouse = FindObjectOfType<FindTheMouseGame>();
        if (!mouse)
        {
            CheatMessages.Display("No active mouse found".InColor(Color.red));
            return;
        }

        mouse.CheatShowForDuration();
    }

    private void CheatShowForDuration()
    {
        StopAllCoroutines();
        StartCoroutine(CheatShowCoroutine());
    }

    private IEnumerator CheatShowCoroutine()
    {
        // Leaves the count one find short of the total, so the next Found ends the game:
        // showTotalTimes 3 gives 2, then Found makes it 3.
        foundTimes = showTotalTimes - 1;

        Show();

        yield return new WaitForDurationInLevel(appearances.Duration);

        Hide();
    }

    private void OnStartOfShift(LevelComposition levelCompo)
    {
        if (appearances != null && !blocked)
        {
            showTotalTimes = levelCompo.balancing.frogsAmount;
            foundTimes     = 0;

            // The schedule is raised to at least the frog count but never lowered.
            if (showTotalTimes > appearances.Count)
            {
                appearances.Count = showTotalTimes;
            }

            // Handlers are removed before being added each shift, so each appearance calls Show
            // and Hide once.
            appearances.show -= Show;
            appearances.hide -= Hide;
            appearances.show += Show;
            appearances.hide += Hide;

            StartCoroutine(appearances.Tick(shiftDuration));
        }
    }

    private void OnTutorFinished()
    {
        if (Singleton<LevelScheduler>.Instance.CurrentLevel == ScriptableObjectSingleton<GameParameters>.Instance.MouseTutorLevel)
        {
            blocked = true;
        }
    }

    private IEnumerator IdleCoroutine(int idlesAmount)
    {
        // The cast applies before the division: Duration 1000, modifier 1.5 and 2 idles give 1500
        // / 3 = 500, so Idle runs at 500 and 1000.
        var        waitFor = (int)(appearances.Duration * mouseDurationModifyer) / (idlesAmount + 1);
        for (int i          = 0; i < idlesAmount; i++)
        {
            yield return new WaitForDurationInLevel(waitFor);

            Idle();
        }
    }

    private void OnMouseUpgrade(float value)
    {
        mouseDurationModifyer = value;
    }
}
