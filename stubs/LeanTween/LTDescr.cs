// Stand-in for LeanTween's tween description (LTDescr): one running tween and the fluent settings the game
// calls on it. It starts after its delay, reads its start value then, moves to its end value over its
// duration of game time with its ease, and calls its completion callback.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr
{
    internal float time;
    internal float delay;
    internal float passed;
    internal bool started;
    internal bool pingPong;
    internal bool destroyOnComplete;
    internal LeanTweenType easeType = LeanTweenType.linear;
    internal Action onComplete;
    internal GameObject gameObject;
    // reads the start value when the tween starts, then sets the value for an eased ratio
    internal Action onStart;
    internal Action<float> onRatio;

    public LTDescr setEase(LeanTweenType easeType)
    {
        this.easeType = easeType;
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    // goes to the end value and back again, without end
    public LTDescr setLoopPingPong()
    {
        pingPong = true;
        return this;
    }

    public LTDescr setDestroyOnComplete(bool doesDestroy)
    {
        destroyOnComplete = doesDestroy;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    static readonly List<LTDescr> s_Running = new List<LTDescr>();
    static bool s_Hooked;

    internal static LTDescr Start(GameObject gameObject, float time, Action onStart, Action<float> onRatio)
    {
        if (!s_Hooked)
        {
            s_Hooked = true;
            Host.Ticked += Tick;
            Host.ResetParts += s_Running.Clear;
        }
        var descr = new LTDescr { gameObject = gameObject, time = time, onStart = onStart, onRatio = onRatio };
        s_Running.Add(descr);
        return descr;
    }

    internal static void CancelAll()
    {
        s_Running.Clear();
    }

    static void Tick()
    {
        foreach (var descr in s_Running.ToArray())
        {
            if (!s_Running.Contains(descr)) continue;
            try
            {
                if (descr.Step(Time.deltaTime)) continue;
                s_Running.Remove(descr);
                if (descr.destroyOnComplete) UnityEngine.Object.Destroy(descr.gameObject);
                descr.onComplete?.Invoke();
            }
            catch (Exception e)
            {
                s_Running.Remove(descr);
                Debug.LogException(e);
            }
        }
    }

    // false once the tween is over (done, or its object destroyed)
    bool Step(float deltaTime)
    {
        if (gameObject == null) return false;
        if (delay > 0f)
        {
            delay -= deltaTime;
            if (delay > 0f) return true;
            deltaTime = -delay;
        }
        if (!started)
        {
            started = true;
            onStart?.Invoke();
        }
        passed += deltaTime;
        float ratio = time <= 0f ? 1f : passed / time;
        if (pingPong)
        {
            // 0 to 1 on even legs, 1 to 0 on odd ones
            int leg = (int)ratio;
            ratio -= leg;
            if (leg % 2 == 1) ratio = 1f - ratio;
            onRatio(Ease(easeType, ratio));
            return true;
        }
        if (ratio > 1f) ratio = 1f;
        onRatio(Ease(easeType, ratio));
        return ratio < 1f;
    }

    static float Ease(LeanTweenType type, float t)
    {
        const float back = 1.70158f;
        switch (type)
        {
            case LeanTweenType.easeInOutQuad:
                return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;
            case LeanTweenType.easeInOutSine:
                return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
            case LeanTweenType.easeInBack:
                return (back + 1f) * t * t * t - back * t * t;
            case LeanTweenType.easeOutBack:
                return 1f + (back + 1f) * (t - 1f) * (t - 1f) * (t - 1f) + back * (t - 1f) * (t - 1f);
            default:
                return t;
        }
    }
}

public enum LeanTweenType
{
    linear,
    easeInOutQuad,
    easeInOutSine,
    easeInBack,
    easeOutBack
}
