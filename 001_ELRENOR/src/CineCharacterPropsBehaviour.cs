/*
 * Holds the left- and right-hand prop prefabs that one timeline clip requests.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class CineCharacterPropsBehaviour : PlayableBehaviour
{
    public GameObject leftHandProp;
    public GameObject rightHandProp;

    public override void OnGraphStart(Playable playable)
    {        
    }
}
