using System.Collections;
using UnityEngine;

/// <summary>
/// This script just scales GO where it's belongs to - in endless mode or until it's stopped.
/// </summary>
public class ScalePulse : MonoBehaviour 
{
	[Range(0, 999999)]
	[SerializeField] private int pulseCount = 3;
	[SerializeField] private float speed = 1f;
	[SerializeField] private bool playOnAwake = false;
	[SerializeField] private AnimationCurve scaleCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
	[SerializeField] private Vector2 pulseTo;

	private Vector2 pulseFrom;
	private RectTransform tr; 

    public float PulseTo
    {
        get { return pulseTo.x; }
        set { pulseTo = new Vector2(value, value); }
    }

    public float Speed
    {
        get
        {
            return speed;
        }
        set
        {
            speed = value;
        }
    }

    /// <summary>
    /// Assigns rect transform of this GO and start scale GO if playOnAwake is true.
    /// </summary>
    private void Awake()
	{
		tr = GetComponent<RectTransform>();
		// The scale at Awake is the rest scale that pulses go back to.
		pulseFrom = tr.localScale;

		if (playOnAwake) StartPulse();
	}

	/// <summary>
	/// Starts the scale GO. 
	/// </summary>
	public void StartPulse()
	{
        // Ignored on inactive objects, because Unity cannot start a coroutine there.
        if (gameObject.activeSelf)
        {
            StartCoroutine(PulseCoroutine());
        }
	}

	public void StopPulse()
	{
		tr.localScale = new Vector3(pulseFrom.x, pulseFrom.y, tr.localScale.z);
		StopAllCoroutines();
	}

	private IEnumerator PulseCoroutine()
	{
        // Covers StartPulse being called before Awake has cached the transform.
        if (tr == null)
        {
            tr = GetComponent<RectTransform>();
            pulseFrom = tr.localScale;
        }

        var t = 0f;

        // Each unit of t is one half-cycle, so pulseCount full out-and-back pulses take
        // pulseCount*2 units at speed per second.
        while (t < pulseCount * 2)
        {
            t += Time.deltaTime * speed;
            Vector2 s = Vector2.Lerp(pulseFrom, pulseTo, scaleCurve.Evaluate(Mathf.PingPong(t, 1f)));
            tr.localScale = new Vector3(s.x, s.y, tr.localScale.z);
            yield return null;
        }

        tr.localScale = new Vector3(pulseFrom.x, pulseFrom.y, tr.localScale.z);
	}
}
