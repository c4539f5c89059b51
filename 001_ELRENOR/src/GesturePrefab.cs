/*
 * Serializable pair of one GestureType and one BaseGesture prefab.
 */
using System;
using UnityEngine;

[Serializable]
public class GesturePrefab
{
    public GestureType type;
    public BaseGesture prefabForType;
}
