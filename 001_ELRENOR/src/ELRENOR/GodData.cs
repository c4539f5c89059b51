using System;

namespace ELRENOR
{
    /// <summary>
    /// Development settings asset. Without the asset, Instance is null and nothing is traced.
    /// </summary>
    public class GodData : ScriptableObjectSingleton<GodData>
    {
        [Serializable]
        public class DebugData
        {
            /// <summary>
            /// Log each emitted GameEvent with the calls that raised it.
            /// </summary>
            public bool debugLogGameEvent;
            /// <summary>
            /// Log the whole call chain instead of debugLogsGameEventDepth calls.
            /// </summary>
            public bool debugLogsGameEventFull;
            public int debugLogsGameEventDepth = 5;
        }

        public DebugData debugData;
    }
}
