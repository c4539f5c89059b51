/*
 * Counts presses of self-cooking buttons that yield a chosen product, and completes the objective
 * once the target count is reached. Initialize, called at each start of shift, reads the target
 * from the level's ServeObjectiveSettings when the current level has them, and otherwise uses
 * defaultUsesCount. Each matching press raises the gauge by one step. The final press calls
 * End(true), which also fires the first progress event.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.Serialization;

public class CoffeeMachineObjective : BaseObjective
{
    [SerializeField]
    private Product desiredProduct;
    [SerializeField]
    private int defaultUsesCount = 4;

    private int usesMaxCount;
    private int usesCount;
    private ServeObjectiveSettings objectiveSettings;

    public override int MaxCount
    {
        get
        {
            return usesMaxCount;
        }
    }

    protected override void Initialize()
    {
        objectiveSettings = ELRENOR.Singleton<LevelScheduler>.Instance.CurrentLevel.ObjectiveSettings != null
            ? ELRENOR.Singleton<LevelScheduler>.Instance.CurrentLevel.ObjectiveSettings as ServeObjectiveSettings
            : null;
        // The as-cast yields null for settings of another type, and the Unity object truth test
        // then picks the default count.
        usesMaxCount = objectiveSettings ? objectiveSettings.ServesCount : defaultUsesCount;

        base.Initialize();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        using (GameEventSystem.Context(this))
        {
            EventHolder events = GameEventSystem.Events;

            events.startOfShift.AddListener(StartOfShift);
            events.selfCookingItemButtonPressed.AddListener(SelfCookingItemPressed);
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

    void SelfCookingItemPressed(SelfCookingItemButton itemButton)
    {
        // Presses after the target is met are ignored, so the count never passes the maximum.
        if (usesCount < usesMaxCount)
        {
            foreach (SelfCookingItemButton.CookingToLoot ctl in itemButton.cookingToLootItems)
            {
                // A press counts only once even if several of the button's entries yield the
                // desired product, because the method returns after the first match.
                if (ctl.loot.product == desiredProduct)
                {
                    usesCount++;
                    // With a target of 4 the gauge steps through 0.25, 0.5, 0.75 and 1.
                    float progress = ((float)usesCount / (float)MaxCount);

                    gauge.SetProgress(progress);

                    if (usesCount == MaxCount)
                    {
                        End(true);
                    }
                    return;
                }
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
