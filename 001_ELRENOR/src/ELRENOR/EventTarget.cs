using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

namespace ELRENOR
{
    /// <summary>
    /// One entry of an EventReceiver: the EventHolder event named by eventName, and the response
    /// invoked each time that event is raised. A payload, if the event has one, is not passed on.
    /// </summary>
    [Serializable]
    public class EventTarget
    {
        [EventReference]
        public string eventName;

        public UnityEvent response = new UnityEvent();

        Action unregister;

        /// <summary>
        /// Starts listening. An unknown event name is reported and ignored; a second call before
        /// Unregister does nothing.
        /// </summary>
        public void Register()
        {
            if (unregister != null)
            {
                return;
            }

            FieldInfo info = EventHolderHelper.EventInfos.FirstOrDefault(e => e.Name == eventName);
            if (info == null)
            {
                Debug.LogError("EventTarget: no event named '" + eventName + "'");
                return;
            }

            IEmitable gameEvent = EventHolderHelper.GetEvent(info);
            GameEvent simpleEvent = gameEvent as GameEvent;
            if (simpleEvent != null)
            {
                UnityAction action = OnEvent;
                simpleEvent.AddListener(action);
                unregister = () => simpleEvent.RemoveListener(action);
            }
            else
            {
                typeof(EventTarget).GetMethod("RegisterPayload", BindingFlags.Instance | BindingFlags.NonPublic)
                    .MakeGenericMethod(gameEvent.PayloadType)
                    .Invoke(this, new object[] { gameEvent });
            }
        }

        public void Unregister()
        {
            if (unregister != null)
            {
                unregister();
                unregister = null;
            }
        }

        void RegisterPayload<T>(GameEvent<T> gameEvent)
        {
            UnityAction<T> action = OnPayloadEvent;
            gameEvent.AddListener(action);
            unregister = () => gameEvent.RemoveListener(action);
        }

        void OnEvent()
        {
            response.Invoke();
        }

        void OnPayloadEvent<T>(T payload)
        {
            response.Invoke();
        }
    }
}
