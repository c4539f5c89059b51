/*
 * Fails as soon as a tracked product button that has stock is consumed down to zero or below; it
 * has no success path of its own. StartOfShift replaces the serialized name list with the list
 * from the level's KeepInStockObjectiveSettings when that list is present and non-empty, then
 * calls Initialize.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class KeepInStockObjective : BaseObjective
{
    [SerializeField]
    private List<string> productButtonNamesToKeepInStock;

    private int _maxCount;
    private KeepInStockObjectiveSettings objectiveSettings;

    public override int MaxCount
    {
        get
        {
            return _maxCount;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        using (ELRENOR.GameEventSystem.Context(this))
        {
            ELRENOR.EventHolder events = ELRENOR.GameEventSystem.Events;

            events.productButtonConsumed.AddListener(OnProductButtonConsumed);
            events.startOfShift.AddListener(StartOfShift);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        ELRENOR.GameEventSystem.UnregisterFromAllEvents(this);
    }

    void StartOfShift(LevelComposition levelCompo)
    {
        objectiveSettings = ELRENOR.Singleton<LevelScheduler>.Instance.CurrentLevel.ObjectiveSettings as KeepInStockObjectiveSettings;
        if (objectiveSettings != null && objectiveSettings.ProductButtonNames != null &&
            objectiveSettings.ProductButtonNames.Count > 0)
        {
            // A missing or empty settings list keeps the names set in the inspector.
            productButtonNamesToKeepInStock = objectiveSettings.ProductButtonNames;
        }

        Initialize();
    }

    void OnProductButtonConsumed(ProductButton productButton)
    {
        // Buttons are matched by their Unity object name, so renaming a button takes it out of
        // tracking.
        if (productButton.hasStock
            && productButtonNamesToKeepInStock.Contains(productButton.name)
            && productButton.CurrentQuantity <= 0)
        {
            End( false );
        }
    }
}
