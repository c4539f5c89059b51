/*
 * Extension methods that schedule an Action on a MonoBehaviour's coroutine: once after seconds,
 * repeatedly per interval until a duration, or once at a level-time offset; each returns the
 * Coroutine for stopping.
 */
using System;
using System.Collections;
using UnityEngine;

public static class CustomInvoke
{
    public static Coroutine Invoke(this MonoBehaviour monoBehaviour, Action action, float time)
    {
        return monoBehaviour.StartCoroutine(InvokeImpl(action, time));
    }

    public static Coroutine InvokeRepeating(this MonoBehaviour monoBehaviour, Action action, Action endAction, float interval, float time)
    {
        return monoBehaviour.StartCoroutine(InvokeRepeationImpl(action, endAction, interval, time));
    }

    public static void StopAllCoroutines(this MonoBehaviour monoBehaviour)
    {
        // Instance methods win over extensions, so this calls Unity's method rather than
        // recursing.
        monoBehaviour.StopAllCoroutines();
    }

    static IEnumerator InvokeImpl(Action action, float time)
    {
        yield return new WaitForSeconds(time);
        action.Invoke();
    }

    static IEnumerator InvokeRepeationImpl(Action action, Action endAction, float interval, float time)
    {
        float totalTime = 0;
        // Runs ceil(time/interval) times: time 1, interval 0.3 fires at 0.3, 0.6, 0.9, 1.2; time 0
        // fires none.
        while (totalTime < time)
        {
            yield return new WaitForSeconds(interval);
            action.Invoke();
            totalTime += interval;
        }
        if (endAction != null)
            endAction.Invoke();
    }

    public static Coroutine Invoke(this MonoBehaviour monoBehaviour, Action action, int levelTime)
    {
        return monoBehaviour.StartCoroutine(LevelTimeInvokeImpl(action, levelTime));
    }

    static IEnumerator LevelTimeInvokeImpl(Action action, int levelTime)
    {
        // Target is computed once at coroutine start, from the current level time.
        yield return new PausableWaitCinematic().Set(LevelScheduler.levelTime + levelTime);
        action.Invoke();
    }

}
