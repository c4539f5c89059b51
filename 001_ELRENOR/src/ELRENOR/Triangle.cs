/*
 * Triangle polygon that keeps its three vertices and can find their positions A, B and C in a
 * shared vertex array.
 */
using UnityEngine;

namespace ELRENOR
{
    public class Triangle : Polygon
    {

        public int A;
        public int B;
        public int C;

        public Triangle(Vector2 p0, Vector2 p1, Vector2 p2)
        {
            Points = new Vector2[] { p0, p1, p2 };
        }

        /// <summary>
        /// Returns true as soon as all three vertices have been found in points, and false
        /// otherwise; indices found before a false return are still written.
        /// </summary>
        public bool SetIndices(Vector2[] points)
        {
            bool setA = false;
            bool setB = false;
            bool setC = false;
            for (int i = 0; i < points.Length; i++)
            {

                Vector2 vertex = points[i];
                // The else-if chain means a point equal to Points[0] is never checked against the
                // others, so a triangle with two equal vertices never sets B and returns false.
                if (vertex == Points[0])
                {
                    A = i;
                    setA = true;
                }
                else if (vertex == Points[1])
                {
                    B = i;
                    setB = true;
                }
                else if (vertex == Points[2])
                {
                    C = i;
                    setC = true;
                }
                // The early return keeps the first full match: for [p0, p1, p2, p0] it returns at
                // i = 2 with A = 0.
                if (setA && setB && setC)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
