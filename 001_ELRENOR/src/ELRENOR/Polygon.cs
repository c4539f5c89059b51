using System.Collections.Generic;
using UnityEngine;

namespace ELRENOR
{
    /// <summary>
    /// A simple polygon given by its outline points, in order. RemoveEar cuts it into triangles one
    /// ear at a time (ear clipping).
    /// </summary>
    public class Polygon
    {
        public Vector2[] Points;

        protected Polygon()
        {
        }

        public Polygon(Vector2[] points)
        {
            Points = points;
        }

        /// <summary>
        /// Twice the signed area: positive when the points turn counterclockwise with y up.
        /// </summary>
        float SignedDoubleArea()
        {
            float area = 0f;
            for (int i = 0; i < Points.Length; i++)
            {
                Vector2 p = Points[i];
                Vector2 q = Points[(i + 1) % Points.Length];
                area += p.x * q.y - q.x * p.y;
            }
            return area;
        }

        /// <summary>
        /// Puts the points in the order that RemoveEar expects: clockwise with y down, which is
        /// counterclockwise with y up. Reverses them if they turn the other way.
        /// </summary>
        public void OrientPolygonClockwise()
        {
            if (SignedDoubleArea() < 0f)
            {
                System.Array.Reverse(Points);
            }
        }

        /// <summary>
        /// Even-odd test: true when the point is inside the outline.
        /// </summary>
        public bool PointInPolygon(float x, float y)
        {
            bool inside = false;
            for (int i = 0, j = Points.Length - 1; i < Points.Length; j = i++)
            {
                Vector2 a = Points[i];
                Vector2 b = Points[j];
                // The edge straddles the horizontal line through the point and crosses it on the
                // point's right.
                if ((a.y > y) != (b.y > y) && x < (b.x - a.x) * (y - a.y) / (b.y - a.y) + a.x)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        /// <summary>
        /// Cuts one ear off: adds the triangle of three consecutive points A, B, C to triangles and
        /// removes B from the outline. Needs more than three points, oriented with
        /// OrientPolygonClockwise.
        /// </summary>
        public void RemoveEar(List<Triangle> triangles)
        {
            int count = Points.Length;
            int a = 0;
            for (int i = 0; i < count; i++)
            {
                if (FormsEar(i, (i + 1) % count, (i + 2) % count))
                {
                    a = i;
                    break;
                }
            }
            // With no ear found (a degenerate outline) the first corner is cut, so the outline
            // still shrinks.
            int b = (a + 1) % count;
            int c = (b + 1) % count;
            triangles.Add(new Triangle(Points[a], Points[b], Points[c]));

            var newPoints = new Vector2[count - 1];
            System.Array.Copy(Points, 0, newPoints, 0, b);
            System.Array.Copy(Points, b + 1, newPoints, b, count - b - 1);
            Points = newPoints;
        }

        /// <summary>
        /// B is an ear tip when the corner at B is convex and no other point lies in the triangle.
        /// </summary>
        bool FormsEar(int a, int b, int c)
        {
            Vector2 pa = Points[a];
            Vector2 pb = Points[b];
            Vector2 pc = Points[c];
            // In this orientation a convex corner turns left: the cross product of B→A and B→C is
            // not positive.
            float cross = (pa.x - pb.x) * (pc.y - pb.y) - (pa.y - pb.y) * (pc.x - pb.x);
            if (cross > 0f)
            {
                return false;
            }

            var triangle = new Triangle(pa, pb, pc);
            for (int i = 0; i < Points.Length; i++)
            {
                if (i != a && i != b && i != c && triangle.PointInPolygon(Points[i].x, Points[i].y))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
