/*
 * Level-specific names of the product buttons to keep stocked; their count is the step count.
 */
using System.Collections.Generic;
using UnityEngine;

public class KeepInStockObjectiveSettings : BaseObjectiveSettings
{
    public List<string> ProductButtonNames;

    public override int GetObjectiveSteps()
    {
        return ProductButtonNames.Count;
    }
}
