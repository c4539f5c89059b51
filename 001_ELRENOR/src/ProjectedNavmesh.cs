/*
 * Holds a polygon of local 2D vertices, tests points against it and builds a mesh from it.
 * GenerateNavMesh triangulates the polygon by ear clipping, maps each vertex through
 * PlaneProj.ScreenToNavmesh onto the horizontal navmesh plane, and assigns the result to the
 * MeshFilter. If the object has no NavMeshSurface, the mesh is made as a slab: top and bottom
 * copies of the polygon, joined by side walls, `height` apart. ExecuteInEditMode lets this
 * component run in the editor as well.
 */
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class ProjectedNavmesh : MonoBehaviour
{

    [SerializeField] private List<Vector2> vertices;
    [SerializeField] private float height = 0.5f;

    public bool IsUnder(Vector2 point)
    {
        var polyCorners = vertices.Count;
        var oddNodes = false;
        // The point is tested in local space, the same space as `vertices`; z is dropped on the
        // way back to a Vector2.
        point = transform.InverseTransformPoint(point);
        int i, j;
        // An even-odd ray cast toward +x, where each edge crossed flips oddNodes. An empty list
        // returns false.
        for (i = 0, j = polyCorners - 1; i < polyCorners; j = i++)
        {
            // The half-open >= test counts a vertex shared by two edges once, and it ensures the
            // two y values differ, so the division never divides by zero. For the unit square and
            // the point (0.5, 0.5), only the edge at x = 1 counts, so the result is true.
            if ((vertices[i].y >= point.y) != (vertices[j].y >= point.y) &&
                (point.x <= (vertices[j].x - vertices[i].x) * (point.y - vertices[i].y) / (vertices[j].y - vertices[i].y)
                            + vertices[i].x))
            {
                oddNodes = !oddNodes;
            }
        }

        return oddNodes;
    }
    public void GenerateNavMesh(LDSharedSettings ldSharedSettings, GameObject fitToThisGameObject)
    {
        var meshFilter = GetComponent<MeshFilter>();
        var navMeshSurface = GetComponent<UnityEngine.AI.NavMeshSurface>();
        // With a NavMeshSurface the mesh stays flat; without one it is made into a slab.
        var shouldBeProjected = !navMeshSurface;
        var points = vertices.ToArray();
        var triangles = Triangulate(points);
        foreach (var tri in triangles)
        {
            if (!tri.SetIndices(points))
            {
                // A false result is only logged, and the triangle's A, B and C indices are still
                // used below.
                Debug.LogError("Not all points were found");
            }
        }
        int verticeCount;
        int triangleNumber;
        if (shouldBeProjected)
        {
            // For a square with 2 triangles, the slab needs 8 vertices and (2 + 4) * 6 = 36
            // indices: each triangle appears on the top and the bottom, and each edge has two wall
            // triangles. The flat mesh needs 4 vertices and 6 indices.
            verticeCount = vertices.Count * 2;
            triangleNumber = (triangles.Count + vertices.Count) * 6;
        }
        else
        {
            verticeCount = vertices.Count;
            triangleNumber = triangles.Count * 3;
        }

        var meshVertices = new Vector3[verticeCount];
        var meshTriangles = new int[triangleNumber];
        var eff = PlaneProj.Instance;
        // Without a PlaneProj every vertex stays at (0,0,0).
        if (eff)
        {
            for (var i = 0; i < vertices.Count; i++)
            {
                // ScreenToNavmesh keeps x, sets y to -Height/2 and sets z = Depth*(y/Height -
                // 0.5). With Height 12, Depth 17 and world y = 3, the point becomes (x, -6,
                // -4.25).
                var pos = eff.ScreenToNavmesh(transform.TransformPoint(vertices[i]));
                if (shouldBeProjected)
                    pos.y += height * 0.5f;
                meshVertices[i] = transform.InverseTransformPoint(pos);
                if (shouldBeProjected)
                {
                    // The top copy sits at +height/2 and the bottom at -height/2, which is ±0.25
                    // for the default height.
                    pos.y -= height;
                    meshVertices[i + vertices.Count] = transform.InverseTransformPoint(pos);
                }
            }
        }

        var idx = 0;
        foreach (var tri in triangles)
        {
            // The top uses the winding A, C, B and the bottom the reverse, so the two faces point
            // in opposite directions.
            meshTriangles[idx++] = tri.A;
            meshTriangles[idx++] = tri.C;
            meshTriangles[idx++] = tri.B;
            if (shouldBeProjected)
            {
                meshTriangles[idx++] = tri.A + vertices.Count;
                meshTriangles[idx++] = tri.B + vertices.Count;
                meshTriangles[idx++] = tri.C + vertices.Count;
            }
        }

        if (shouldBeProjected)
        {
            var lastIndice = vertices.Count - 1;
            // Each edge from i to i+1 gets a quad of two triangles: top i, top i+1, bottom i+1 and
            // bottom i.
            for (var i = 0; i < lastIndice; i++)
            {
                meshTriangles[idx++] = i;
                meshTriangles[idx++] = i + 1;
                meshTriangles[idx++] = i + 1 + vertices.Count;
                meshTriangles[idx++] = i;
                meshTriangles[idx++] = i + 1 + vertices.Count;
                meshTriangles[idx++] = i + vertices.Count;
            }

            // This closing quad joins the last vertex back to vertex 0.
            meshTriangles[idx++] = lastIndice;
            meshTriangles[idx++] = 0;
            meshTriangles[idx++] = vertices.Count;

            meshTriangles[idx++] = lastIndice;
            meshTriangles[idx++] = vertices.Count;
            meshTriangles[idx++] = lastIndice + vertices.Count;
        }
        
        var mesh = new Mesh
        {
            vertices = meshVertices,
            triangles = meshTriangles,
        };
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();

        meshFilter.sharedMesh = mesh;
        meshFilter.mesh = mesh;
    }
    #region triangulateMesh


    // https://planetcalc.com/1721/

    private void FindEar(ref int A, ref int B, ref int C, Vector2[] Points)
    {
        // Returns the first A whose consecutive corners A, A+1 and A+2 (wrapping around) form an
        // ear.
        int PCount = Points.Length;       
        for (A = 0; A < PCount; A++)
        {
            B = (A + 1) % PCount;
            C = (B + 1) % PCount;
            if (FormsEar(Points, A, B, C))
                return;
        }
    }

    /// <summary>
    /// This is the dot product of BA and BC, the vectors from corner B.
    /// </summary>
    private static float DotProduct(float Ax, float Ay, float Bx, float By, float Cx, float Cy)
    {
        float BAx = Ax - Bx;
        float BAy = Ay - By;
        float BCx = Cx - Bx;
        float BCy = Cy - By;
        return BAx * BCx + BAy * BCy;
    }

    /// <summary>
    /// This is the z component of BA × BC.
    /// </summary>
    public static float CrossProductLength(float Ax, float Ay, float Bx, float By, float Cx, float Cy)
    {
        float BAx = Ax - Bx;
        float BAy = Ay - By;
        float BCx = Cx - Bx;
        float BCy = Cy - By;
        return BAx * BCy - BAy * BCx;
    }

    public static float GetAngle(float Ax, float Ay, float Bx, float By, float Cx, float Cy)
    {
        float dotProduct = DotProduct(Ax, Ay, Bx, By, Cx, Cy);
        float crossProduct = CrossProductLength(Ax, Ay, Bx, By, Cx, Cy);
        // The signed angle from BA to BC, in (-π, π].
        return (float)System.Math.Atan2(crossProduct, dotProduct);
    }

    private static bool FormsEar(Vector2[] points, int A, int B, int C)
    {
        // A positive signed angle at B rejects the corner, so only corners whose angle is ≤ 0 can
        // be ears.
        if (ProjectedNavmesh.GetAngle(points[A].x, points[A].y, points[B].x, points[B].y, points[C].x, points[C].y) > 0)
            return false;
        var Tri = new Triangle(points[A], points[B], points[C]);
        for (var i = 0; i < points.Length; i++)
        {
            // Any other polygon point inside the candidate triangle disqualifies it.
            if (i != A && i != B && i != C)
            {
                if (Tri.PointInPolygon(points[i].x, points[i].y))
                {
                    return false;
                }
            }
        }

        return true;
    }
    private void RemoveEar(List<Triangle> triangles, ref Vector2[] Points)
    {
        int A = 0;
        int B = 0;
        int C = 0;
        FindEar(ref A, ref B, ref C, Points);
        triangles.Add(new Triangle(Points[A], Points[B], Points[C]));
        // Only the middle corner B is removed; A and C remain as neighbours.
        RemoveVector2romArray(B, ref Points);
    }

    void RemoveVector2romArray(int target, ref Vector2[] Points)
    {
        var newPoints = new Vector2[Points.Length - 1];
        System.Array.Copy(Points, 0, newPoints, 0, target);
        // For length 5 and target 2, indices 0 and 1 are copied first, then 3 and 4 move to 2 and
        // 3.
        System.Array.Copy(Points, target + 1, newPoints, target, Points.Length - target - 1);
        Points = newPoints;
    }
    
    public List<Triangle> Triangulate(Vector2[] Points)
    {
        var polygonPoints = new Vector2[Points.Length];
        // Polygon works on this copy, not on the caller's array.
        System.Array.Copy(Points, polygonPoints, Points.Length);
        var polygon = new Polygon(polygonPoints);
        polygon.OrientPolygonClockwise();
        
        var ret = new List<Triangle>();
        // The loop ends only because each RemoveEar call shortens polygon.Points. At least three
        // points are needed, because the final triangle reads indices 0 to 2.
        while (polygon.Points.Length > 3)
            polygon.RemoveEar(ret);
        ret.Add(new Triangle(polygon.Points[0], polygon.Points[1], polygon.Points[2]));
        return ret;
    }
    #endregion
}
