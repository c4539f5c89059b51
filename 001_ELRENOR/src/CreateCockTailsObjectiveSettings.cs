/*
 * Per-level target for cocktail creations, and the cocktail types that count toward it; the target
 * is reported as the objective's step count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class CreateCocktailsObjectiveSettings : BaseObjectiveSettings
{
    public int creationsCount;
    public List<CoctailController.CoctailType> coctailTypes = new List<CoctailController.CoctailType>();

    public override int GetObjectiveSteps()
    {
        return creationsCount;
    }
}
