/*
 * Tuning asset for the lift, read through LiftStation.Instance.Settings by the keypad and the lift
 * doors for blink, auto-close and crossfade values, along with customer and door delays.
 */
using UnityEngine;

public class LiftSettings : ScriptableObject
{
    [Header("customer in lift delay")]
    [Range(0f, 30f)]
    public float MinCustomerDelay;
    [Range(1f, 60f)]
    public float MaxCustomerDelay;

    [Header("lift travel delay on customer come in")]
    public float DelayAtDoorClosing;

    [Header("Keypad")]
    public float KeypadErrorBlinkDuration;
    public int KeypadErrorBlinkCount;
    [Header("keypad autoclose on no action delay")]
    public float KeypadAutoCloseDelay;

    [HideInInspector]
    public float KeypadAnimCrossfadeSpeed = 0.1f;
    [HideInInspector]
    public float DoorsAnimCrossfadeSpeed = 0.2f;
}
