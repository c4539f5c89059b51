/*
 * Serializable playable data: two flags and a character material; graph start does nothing here.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class CineUnflattenBehaviour : PlayableBehaviour
{
    public bool placeHolderAutoBlink;
    public bool isUnflatten;
    public Material characterMaterial;

    public override void OnGraphStart (Playable playable)
    {
    }
}
