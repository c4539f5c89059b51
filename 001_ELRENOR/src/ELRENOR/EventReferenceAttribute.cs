using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ELRENOR{

    /// <summary>
    /// If you annotate a field or variable with the EventReference attribute, you will get a clickable droup-down list of all events by their name.
    /// You can also sort available events by their payload type. (e.g. void, Float, Bool, etc...)
    /// The inspector properly picks up on manually changed payload types by checking if the currently selected EventName is present as a key in our EventsByType dictionary lookup. If not, the inspector knows that an invalid event payload combination is set, and will generate an error message.
    /// If you are using Unity 5.3, devlopers can implement support for hiding or showing fields depending on custom logic. Check out the EventReferenceAttribute and the EventReferenceAttributeDrawer as an example on how the EventsByType dictionary is leveraged to display event options.
    /// <example>
    /// <code>
    /// [EventReferenceAttribute]
    /// public string startButtonClickEvent;
    /// </code>
    /// </example>
    /// </summary>    
    public class EventReferenceAttribute : ConditionalHideFunctionAttribute {

        /// <summary>
        /// This is empty when the params constructor is used with no types, since C# then passes an
        /// empty array. EventNames treats an empty array as "every event".
        /// </summary>
        readonly Type[] availableTypes = null;
        List<FieldInfo> eventNames;

        /// <summary>
        /// Called by the attribute drawer to pick up on event name field declarations featuring this attribute.
        /// </summary>
        /// <param name="payloadTypes">The payload type(s) the inspector field is set to support. Use this if you prefer default Unity Event types, or if you want the event to perform as a ugui event.</param>
        public EventReferenceAttribute(params Type[] payloadTypes) : this(string.Empty, payloadTypes) {
            this.availableTypes = payloadTypes;
        }

        /// <summary>
        /// Called by the attribute drawer to pick up on event name field declarations featuring this attribute.
        /// </summary>
        /// <param name="method">name of the field that is hiding.</param>
        /// <param name="payloadTypes">The payload type(s) the inspector field is set to support. Use this if you prefer default Unity Event types, or if you want the event to perform as a ugui event.</param>
        public EventReferenceAttribute(string method, params Type[] payloadTypes) : base(method, true) {
            this.availableTypes = payloadTypes;
        }

        /// <summary>
        /// Used by the attribute drawer to display valid event names to the user.
        /// </summary>
        public List<FieldInfo> EventNames {
            get {
                // The list is built on first read and cached for the life of this attribute
                // instance, so later changes to the event list are not picked up.
                if (this.eventNames == null) {          
                    this.eventNames = new List<FieldInfo>();
                    if(availableTypes != null && availableTypes.Length > 0)
                    {
                        foreach (var type in availableTypes)
                        {
                            eventNames.AddRange(EventHolderHelper.GetEventsWithPayloadType(type));
                        }
                    }
                    else
                    {
                        // ToList makes a copy, so the Sort below never reorders
                        // EventHolderHelper.EventInfos itself.
                        eventNames = EventHolderHelper.EventInfos.ToList();
                    }
                    // Ordinal order compares character codes, so names starting with a capital
                    // sort first. For example, OnAdStarted comes before animaticEnd because 'O' is
                    // 79 and 'a' is 97.
                    eventNames.Sort((e1, e2) => string.CompareOrdinal(e1.Name, e2.Name));
                }
                return this.eventNames;
            }
        }
    }

}
