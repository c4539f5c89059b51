/*
 * Configures a deposit's slide to pickup: the matched station, an optional easing curve and a
 * duration in milliseconds.
 */
using UnityEngine;

public class PickupSettings : ScriptableObject
{
    public StationParameters station;
    public AnimationCurve curve;
    public int moveDuration = 1000;
}
