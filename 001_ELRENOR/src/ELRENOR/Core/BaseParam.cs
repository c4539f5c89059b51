using System;

namespace ELRENOR.Core
{
    /// <summary>
    /// A request for a state: characters queue these, and their state machine enters the state of
    /// type stateType with this parameter as the state's baseParam.
    /// </summary>
    public class BaseParam
    {
        /// <summary>
        /// The state to enter. ParamForState sets it to its state type; a derived parameter may
        /// replace it with another state that reads the same parameter.
        /// </summary>
        public Type stateType;
    }
}
