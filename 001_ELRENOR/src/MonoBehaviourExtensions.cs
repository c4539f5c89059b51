using System.Collections;
using UnityEngine;

public static class MonoBehaviourExtensions
{
    /// <summary>
    /// Stops the coroutine held in the reference, if any, and clears the reference.
    /// </summary>
    public static void DestroyCoroutine(this MonoBehaviour monoBehaviour, ref Coroutine coroutine)
    {
        if (coroutine != null)
        {
            monoBehaviour.StopCoroutine(coroutine);
            coroutine = null;
        }
    }

    /// <summary>
    /// Stops the coroutine held in the reference, if any, then starts routine and keeps it there,
    /// so at most one of them runs.
    /// </summary>
    public static void StopAndStartCoroutine(this MonoBehaviour monoBehaviour, ref Coroutine coroutine, IEnumerator routine)
    {
        monoBehaviour.DestroyCoroutine(ref coroutine);
        coroutine = monoBehaviour.StartCoroutine(routine);
    }
}
