using UnityEngine;
using System.Collections;

/// <summary>
/// This is about pulse
/// </summary>
public class Pulse : MonoBehaviour {

    /// <summary>
    /// goes to pulse
    /// </summary>
    [SerializeField]
    GameObject go;

    /// <summary>
    /// speed of pulse
    /// </summary>
    [SerializeField]
    float speed;

    /// <summary>
    /// the size to up and down
    /// </summary>
    [SerializeField]
    float scaleTo;

    /// <summary>
    /// to start on enable
    /// </summary>
    [SerializeField]
    bool startOnEnable;

    /// <summary>
    /// repeat pulse stop
    /// </summary>
    [SerializeField]
    int repeat = 3;

    /// <summary>
    /// count repeat
    /// </summary>
    int count;

    void OnEnable () {
        if(startOnEnable)
        {
            StartPulse();
        }
	}

    public void StartPulse()
    {
        StartCoroutine(StartPulseIenum());
    }

    IEnumerator StartPulseIenum()
    {
        // The check runs before the increment, so repeat = 3 plays four pulses; count is never
        // reset, so later StartPulse calls stop at once after that.
        if(count > repeat)
        {
            yield break;
        }

        count++;

        // speed is the length of one full cycle: half to grow, half to shrink.
        LeanTween.scale(go, new Vector3(scaleTo, scaleTo, scaleTo), speed / 2f).setEase(LeanTweenType.easeInOutSine);
        yield return new WaitForSeconds(speed / 2f);
        LeanTween.scale(go, Vector3.one, speed / 2f).setEase(LeanTweenType.easeInOutSine);
        yield return new WaitForSeconds(speed / 2f);
        StartCoroutine(StartPulseIenum());
    }

    void OnDisable()
    {
        // This stops the chain, but LeanTween scale tweens already started keep running.
        StopAllCoroutines();
    }
}
