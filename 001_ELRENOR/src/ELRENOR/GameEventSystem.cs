using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace ELRENOR
{
    /// <summary>
    /// Entry point of the event system. Events is the one EventHolder that every emitter and every
    /// listener reaches, so they meet on the same event objects. GameEvent and GameEvent&lt;T&gt;
    /// route their AddListener and RemoveListener calls through Instance, the context open at the
    /// time. Listeners added while a Context is open are recorded for its owner, and
    /// UnregisterFromAllEvents(owner) removes them all at once.
    /// </summary>
    public static class GameEventSystem
    {
        /// <summary>
        /// The registrations made while it is open are recorded for its owner; Dispose closes it.
        /// It gives the shared EventHolder wherever one is expected. It is not an EventHolder
        /// itself: a second holder would have its own event objects and its listeners would never
        /// be called.
        /// </summary>
        public sealed class RegisteringContext : IDisposable
        {
            readonly object owner;
            bool disposed;

            internal RegisteringContext(object owner)
            {
                this.owner = owner;
            }

            public static implicit operator EventHolder(RegisteringContext context)
            {
                return Events;
            }

#pragma warning disable 618 // the Direct calls are obsolete for everyone but the event system
            public void Register(GameEvent gameEvent, UnityAction action)
            {
                gameEvent.DirectAddListener(action);
                Record(owner, gameEvent, action, () => gameEvent.DirectRemoveListener(action));
            }

            public void RegisterPayload<T>(GameEvent<T> gameEvent, UnityAction<T> action)
            {
                gameEvent.DirectAddListener(action);
                Record(owner, gameEvent, action, () => gameEvent.DirectRemoveListener(action));
            }

            public void Unregister(GameEvent gameEvent, UnityAction action)
            {
                gameEvent.DirectRemoveListener(action);
                Forget(gameEvent, action);
            }

            public void Unregister<T>(GameEvent<T> gameEvent, UnityAction<T> action)
            {
                gameEvent.DirectRemoveListener(action);
                Forget(gameEvent, action);
            }
#pragma warning restore 618

            /// <summary>
            /// Closes the context; the one open before it is current again.
            /// </summary>
            public void Dispose()
            {
                if (disposed)
                {
                    return;
                }
                disposed = true;
                contexts.Remove(this);
            }
        }

        /// <summary>
        /// One listener added under an owner, with the call that removes it again.
        /// </summary>
        struct Registration
        {
            public object gameEvent;
            public Delegate action;
            public Action remove;
        }

        static readonly EventHolder events = new EventHolder();
        /// <summary>
        /// Current when no context is open: it records nothing.
        /// </summary>
        static readonly RegisteringContext noContext = new RegisteringContext(null);
        static readonly List<RegisteringContext> contexts = new List<RegisteringContext>();
        static readonly Dictionary<object, List<Registration>> registrations = new Dictionary<object, List<Registration>>(ReferenceEqualityComparer.Instance);

        public static EventHolder Events
        {
            get { return events; }
        }

        /// <summary>
        /// The context opened last and not yet closed.
        /// </summary>
        public static RegisteringContext Instance
        {
            get { return contexts.Count > 0 ? contexts[contexts.Count - 1] : noContext; }
        }

        /// <summary>
        /// Opens a context for owner, to be closed with using: every listener added inside it is
        /// recorded for owner. A null owner records nothing.
        /// </summary>
        public static RegisteringContext Context(object owner)
        {
            var context = new RegisteringContext(owner);
            contexts.Add(context);
            return context;
        }

        /// <summary>
        /// Removes every listener recorded for owner, on whichever event it was added.
        /// </summary>
        public static void UnregisterFromAllEvents(object owner)
        {
            List<Registration> list;
            if (owner == null || !registrations.TryGetValue(owner, out list))
            {
                return;
            }

            registrations.Remove(owner);
            for (int i = 0; i < list.Count; i++)
            {
                list[i].remove();
            }
        }

        static void Record(object owner, object gameEvent, Delegate action, Action remove)
        {
            if (owner == null)
            {
                return;
            }

            List<Registration> list;
            if (!registrations.TryGetValue(owner, out list))
            {
                list = new List<Registration>();
                registrations.Add(owner, list);
            }
            list.Add(new Registration { gameEvent = gameEvent, action = action, remove = remove });
        }

        /// <summary>
        /// A listener removed by hand is dropped from its owner's record too.
        /// </summary>
        static void Forget(object gameEvent, Delegate action)
        {
            foreach (List<Registration> list in registrations.Values)
            {
                list.RemoveAll(r => ReferenceEquals(r.gameEvent, gameEvent) && Equals(r.action, action));
            }
        }
    }
}
