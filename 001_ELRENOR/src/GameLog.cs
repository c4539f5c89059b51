/*
 * Unregisters itself from all game events on destroy, and holds a reflection check that every
 * event in EventHolder lists this component among its listeners.
 */
using System.Reflection;
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;

public class GameLog : ELRENORMono
{
    protected void Awake()
    {

    }

    private void OnDestroy()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    private void CheckListeningToAll()
    {
        var fields = typeof(EventHolder).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

        EventHolder events = GameEventSystem.Events;
        foreach (FieldInfo info in fields)
        {
            // Fields that aren't UnityEventBase give null here and are reported rather than
            // skipped silently.
            var ev = info.GetValue(events) as UnityEventBase;
            if (ev == null)
            {
                Debug.LogError("Can't get " + info.Name + " event");
                continue;
            }

            bool isListenedInLogger = false;
            // Persistent listeners are the ones serialized in the inspector. Listeners added in
            // code with AddListener aren't counted, so the check only sees inspector wiring.
            var listenersCount      = ev.GetPersistentEventCount();
            string res = info.Name + " is listened by ";
            if (listenersCount == 0) res += " no one";
            for (var i = 0; i < listenersCount; i++)
            {
                var targ = ev.GetPersistentTarget(i);
                res += " " + targ.name;
                if (targ != this)
                    continue;

                isListenedInLogger = true;
                break;
            }

            if (!isListenedInLogger)
                Debug.LogError("LOG is not listening to " + info.Name + " please add it.");
        }
    }
}
