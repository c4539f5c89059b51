using System;
using UnityEngine;

namespace ELRENOR
{
    /// <summary>
    /// Yield instruction that waits until gameEvent is raised. It listens from construction until
    /// Dispose, under context, so a raise that happens before the yield also ends the wait unless
    /// ResetEvent is called first. CancelWait ends the wait without the event.
    /// </summary>
    public class WaitForEvent<TEvent> : CustomYieldInstruction, IDisposable where TEvent : GameEvent
    {
        readonly TEvent gameEvent;
        bool raised;
        bool cancelled;

        public WaitForEvent(TEvent gameEvent, object context)
        {
            this.gameEvent = gameEvent;
            gameEvent.AddListener(OnEvent, context);
        }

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
    /// Yield instruction that waits until gameEvent, an event with a payload, is raised. Same
    /// rules as WaitForEvent&lt;TEvent&gt;.
    /// </summary>
    public class WaitForEvent<TEvent, TPayload> : CustomYieldInstruction, IDisposable where TEvent : GameEvent<TPayload>
    {
        readonly TEvent gameEvent;
        bool raised;
        bool cancelled;

        public WaitForEvent(TEvent gameEvent, object context)
        {
            this.gameEvent = gameEvent;
            gameEvent.AddListener(OnEvent, context);
        }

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
