/*
 * Counts created cocktails toward a target and completes the objective when the target is met.
 * Initialize, run at each start of shift, takes the target from the level's
 * CreateCocktailsObjectiveSettings, or uses defaultCreationsCount when there are none. Each
 * cocktailCreated event advances the gauge by one step, filtered by cocktail type when settings
 * exist.
 */
using ELRENOR;
using System;
using UnityEngine;
using UnityEngine.Serialization;

public class CreateCocktailsObjective : BaseObjective
{
    [SerializeField]
    private int defaultCreationsCount = 4;

    private int creationsMaxCount;
    private int creationsCount;
    private CreateCocktailsObjectiveSettings objectiveSettings;

    public override int MaxCount
    {
        get
        {
            return creationsMaxCount;
        }
    }

    protected override void Initialize()
    {
        objectiveSettings = ELRENOR.Singleton<LevelScheduler>.Instance.CurrentLevel.ObjectiveSettings != null
            ? ELRENOR.Singleton<LevelScheduler>.Instance.CurrentLevel.ObjectiveSettings as CreateCocktailsObjectiveSettings
            : null;
        creationsMaxCount = objectiveSettings ? objectiveSettings.creationsCount : defaultCreationsCount;

        base.Initialize();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        using (GameEventSystem.Context(this))
        {
            EventHolder events = GameEventSystem.Events;

            events.startOfShift.AddListener(StartOfShift);
            events.cocktailCreated.AddListener(OnCocktailCreated);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        ELRENOR.GameEventSystem.UnregisterFromAllEvents(this);
    }

    void StartOfShift(LevelComposition levelCompo)
    {
        Initialize();
    }

    void OnCocktailCreated(CoctailController.CoctailType coctailType)
    {
        // Creations beyond the target are ignored.
        if (creationsCount < creationsMaxCount)
        {
            // With settings, only listed types count, so an empty type list counts nothing;
            // without settings, every type counts.
            if (objectiveSettings && !objectiveSettings.coctailTypes.Contains(coctailType))
            {
                return;
            }

            creationsCount++;
            // Example: a target of 5 moves the gauge by 0.2 per cocktail, and the fifth one calls
            // End(true).
            float progress = ((float)creationsCount / (float)MaxCount);

            gauge.SetProgress(progress);

            if (creationsCount == MaxCount)
            {
                End(true);
            }
        }
    }

    public override void End(bool success)
    {
        base.End(success);

        if (success && progressEvents.Length > 0)
        {
            progressEvents[0].OnReachedPercentage.Invoke();
        }
    }
}
