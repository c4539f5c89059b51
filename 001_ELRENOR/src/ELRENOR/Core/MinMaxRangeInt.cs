using System;

namespace ELRENOR.Core
{
    /// <summary>
    /// A serialized int range; its bounds are edited with [MinMaxRange(min, max)].
    /// </summary>
    [Serializable]
    public struct MinMaxRangeInt
    {
        public int rangeStart;
        public int rangeEnd;

        /// <summary>
        /// A random value between rangeStart and rangeEnd, both included: 80 to 200 can give 200.
        /// </summary>
        public int Value
        {
            get { return UnityEngine.Random.Range(rangeStart, rangeEnd + 1); }
        }
    }
}
