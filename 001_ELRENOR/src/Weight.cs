/*
 * A serializable weight equal to its category's integer value plus borderProximity. For example,
 * category value 2 and proximity 0.3 give 2.3.
 */
using System;
using DG.Tweening;
using ELRENOR.Core;
using UnityEngine;

[Serializable]
public class Weight
{
    public LuggageWeightCategory category;
    [Range(0.05f, 0.95f), Tooltip("Proximity with the side of the weight category.\n0 means the weight is completely on the left side of the category.\n1 means the weight is completely on the right side of the category.\n0.5 means the weight is half way.")]
    public float borderProximity;

    public float weight => (int)category + borderProximity;
}
