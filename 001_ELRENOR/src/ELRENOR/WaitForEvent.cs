using System;
using UnityEngine;

namespace ELRENOR
{
    /// <summary>
    /// Yield instruction that waits until its event is raised. It listens from construction until
    /// Dispose, under context, so a raise that happens before the yield also ends the wait unless
    /// ResetEvent is called first. CancelWait ends the wait without the event.
    /// </summary>
    public abstract class WaitForEventBase : CustomYieldInstruction
    {
        protected bool raised;
        bool cancelled;

        public override bool keepWaiting
        {
            get { return !raised && !cancelled; }
        }

        /// <summary>
        /// Forgets any earlier raise or cancel, so the next yield waits for a new raise.
        /// </summary>
        public void ResetEvent()
        {
            raised = false;
            cancelled = false;
        }

        public void CancelWait()
        {
            cancelled = true;
        }
    }

    /// <summary>
    /// Waits until gameEvent, an event without a payload, is raised.
    /// </summary>
    public class WaitForEvent<TEvent> : WaitForEventBase, IDisposable where TEvent : GameEvent
    {
        readonly TEvent gameEvent;

        public WaitForEvent(TEvent gameEvent, object context)
        {
            this.gameEvent = gameEvent;
            gameEvent.AddListener(OnEvent, context);
        }

        public void Dispose()
        {
            gameEvent.RemoveListener(OnEvent);
        }

        void OnEvent()
        {
            raised = true;
        }
    }

    /// <summary>
    /// Waits until gameEvent, an event with a payload, is raised.
    /// </summary>
    public class WaitForEvent<TEvent, TPayload> : WaitForEventBase, IDisposable where TEvent : GameEvent<TPayload>
    {
        readonly TEvent gameEvent;

        public WaitForEvent(TEvent gameEvent, object context)
        {
            this.gameEvent = gameEvent;
            gameEvent.AddListener(OnEvent, context);
        }

        public void Dispose()
        {
            gameEvent.RemoveListener(OnEvent);
        }

        void OnEvent(TPayload payload)
        {
            raised = true;
        }
    }
}
