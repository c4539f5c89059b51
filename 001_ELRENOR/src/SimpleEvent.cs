/*
 * Invokes the inspector-configured UnityEvent whenever Trigger is called.
 */
using UnityEngine;
using UnityEngine.Events;

public class SimpleEvent : MonoBehaviour
{
    public UnityEvent simpleEvent;

    public void Trigger()
    {
        simpleEvent.Invoke();
    }
}
