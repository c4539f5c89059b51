using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A product the hero builds by working on ingredients in a set order. Step 0 is the first
/// ingredient; the result is looted when the last step is done.
/// </summary>
[Serializable]
public class CompoundRecipe
{
    /// <summary>
    /// One ingredient of the recipe and what the compound looks like once it is added.
    /// </summary>
    [Serializable]
    public class Step
    {
        public IngredientButton button;
        [Tooltip("The compound as it is once this step is done.")]
        public Sprite balloonSprite;
        [Tooltip("Offset of the compound balloon from the ingredient.")]
        public Vector3 balloonShift;
    }

    public List<Step> steps = new List<Step>();
    public LootObject result;

    public Step GetStep(int step)
    {
        return steps[step];
    }

    public bool IsLastStep(int step)
    {
        return step >= steps.Count - 1;
    }

    public LootObject GetResult()
    {
        return result;
    }
}
