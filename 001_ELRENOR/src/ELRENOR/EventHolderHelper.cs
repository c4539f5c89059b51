using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ELRENOR
{
    /// <summary>
    /// Lists the events of the EventHolder, for the inspector and for EventTarget.
    /// </summary>
    public static class EventHolderHelper
    {
        static FieldInfo[] eventInfos;

        /// <summary>
        /// Every EventHolder field that holds an event, in declaration order.
        /// </summary>
        public static FieldInfo[] EventInfos
        {
            get
            {
                if (eventInfos == null)
                {
                    eventInfos = typeof(EventHolder).GetFields(BindingFlags.Public | BindingFlags.Instance)
                        .Where(f => typeof(IEmitable).IsAssignableFrom(f.FieldType))
                        .ToArray();
                }
                return eventInfos;
            }
        }

        /// <summary>
        /// The events whose listeners receive a payload of exactly payloadType (void for none).
        /// </summary>
        public static IEnumerable<FieldInfo> GetEventsWithPayloadType(Type payloadType)
        {
            return EventInfos.Where(f => GetEvent(f).PayloadType == payloadType);
        }

        /// <summary>
        /// The event object of the shared EventHolder for that field.
        /// </summary>
        public static IEmitable GetEvent(FieldInfo eventInfo)
        {
            return (IEmitable)eventInfo.GetValue(GameEventSystem.Events);
        }
    }
}
