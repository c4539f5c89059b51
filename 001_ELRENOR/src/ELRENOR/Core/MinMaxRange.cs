using System;

namespace ELRENOR.Core
{
    /// <summary>
    /// A serialized float range; its bounds are edited with [MinMaxRange(min, max)].
    /// </summary>
    [Serializable]
    public struct MinMaxRange
    {
        public float rangeStart;
        public float rangeEnd;

        /// <summary>
        /// A random value between rangeStart and rangeEnd, both included.
        /// </summary>
        public float Value
        {
            get { return UnityEngine.Random.Range(rangeStart, rangeEnd); }
        }
    }
}
