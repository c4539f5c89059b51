/*
 * Holds the per-level sprites for the scattered items; the number of sprites is reported as the
 * number of objective steps.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class CollectingScatteredItemsObjectiveSettings : BaseObjectiveSettings
{
    public List<Sprite> ItemsSprites;

    public override int GetObjectiveSteps()
    {
        return ItemsSprites.Count;
    }
}
