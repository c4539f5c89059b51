/*
 * Picks one of several integer values by percentage, using the same falling-threshold draw as
 * OrdersGenerator.GetOrderString.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SmcGeneratorPanel : MonoBehaviour
{
    [SerializeField] private List<InputInfo> smcInputs;

    public int GetRandomValue()
    {
        var random = UnityEngine.Random.value;
        var anotherRandom = 1f;
        foreach (var input in smcInputs)
        {
            int percent;
            int.TryParse(input.Input.text, out percent);
            anotherRandom -= percent/100f;
            if(random > anotherRandom)
                return input.Value;
        }
        // Reached when the percents add up to less than the roll needs, so 0 is returned.
        Debug.LogErrorFormat("Can't find smc value.");
        return 0;
    }
}
