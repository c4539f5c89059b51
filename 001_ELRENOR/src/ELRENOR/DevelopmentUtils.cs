using System;
using System.Diagnostics;
using System.Text;
using Debug = UnityEngine.Debug;

namespace ELRENOR
{
    /// <summary>
    /// Development logging helpers.
    /// </summary>
    public static class DevelopmentUtils
    {
        /// <summary>
        /// Logs message followed by the chain of calls that led to it, nearest first: depth calls,
        /// or all of them when fullTrace is set. Frames of this method and of its caller (the
        /// event's Emit) are left out.
        /// </summary>
        public static void TraceCallbackHierarchy(Type payloadType, string message, bool fullTrace, int depth)
        {
            StackFrame[] frames = new StackTrace(2, false).GetFrames() ?? new StackFrame[0];
            int count = fullTrace ? frames.Length : Math.Min(depth, frames.Length);

            StringBuilder log = new StringBuilder(message);
            log.Append(" [").Append(payloadType.Name).Append(']');
            for (int i = 0; i < count; i++)
            {
                var method = frames[i].GetMethod();
                if (method == null)
                {
                    continue;
                }
                log.Append("\n    ");
                if (method.DeclaringType != null)
                {
                    log.Append(method.DeclaringType.Name).Append('.');
                }
                log.Append(method.Name);
            }
            Debug.Log(log.ToString());
        }
    }
}
