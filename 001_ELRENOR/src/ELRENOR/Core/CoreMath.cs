namespace ELRENOR.Core
{
    /// <summary>
    /// Integer math for the fixed-point helpers of ELRENORMath.
    /// </summary>
    public static class CoreMath
    {
        public static int Clamp(int value, int min, int max)
        {
            if (value < min)
            {
                return min;
            }
            if (value > max)
            {
                return max;
            }
            return value;
        }

        /// <summary>
        /// Integer square root, rounded down: 24 gives 4 and 25 gives 5. Negative values give 0.
        /// </summary>
        public static long LongSqrt(long value)
        {
            if (value <= 0)
            {
                return 0;
            }
            // The double root can be one off for large values; the two loops correct it.
            long root = (long)System.Math.Sqrt(value);
            while (root * root > value)
            {
                root--;
            }
            while ((root + 1) * (root + 1) <= value)
            {
                root++;
            }
            return root;
        }
    }
}
