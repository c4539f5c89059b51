/*
 * Ties inspector-assigned targets to this component's enabled state, calling Register on each
 * target when enabled and Unregister when disabled.
 */
using UnityEngine;

namespace ELRENOR
{
    /// <summary>
    /// Basic implementation of returning a response to an event sender
    /// </summary>
    public class EventReceiver : ELRENORMono
    {
        [SerializeField]
        EventTarget[] targets;


        void OnEnable()
        {
            // An unassigned array leaves nothing to register, so return early rather than read its
            // Length.
            if (targets == null)
            {
                return;
            }

            for (int i = 0; i < targets.Length; i++)
            {
                targets[i].Register();
            }
        }


        void OnDisable()
        {
            if (targets == null)
            {
                return;
            }

            // Walks the same array as OnEnable, so each registration gets a matching Unregister.
            for (int i = 0; i < targets.Length; i++)
            {
                targets[i].Unregister();
            }
        }
    }
}
