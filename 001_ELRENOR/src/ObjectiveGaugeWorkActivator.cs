/*
 * On enable, tweens the shared gauge's fill from 0.06 to 0.45 over four seconds.
 */
using System;
using UnityEngine;

public class ObjectiveGaugeWorkActivator : MonoBehaviour
{
    private void OnEnable()
    {
        Action<float> action = f => { ObjectiveGaugeActivator.ObjectiveGauge.progressImage.fillAmount = f; };
        LeanTween.value(gameObject, action, 0.06f, 0.45f, 4f);
    }
}
