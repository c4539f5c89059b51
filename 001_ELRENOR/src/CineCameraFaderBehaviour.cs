/*
 * Clip data holding a fade colour, black by default.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class CineCameraFaderBehaviour : PlayableBehaviour
{
    public Color color = Color.black;
}
