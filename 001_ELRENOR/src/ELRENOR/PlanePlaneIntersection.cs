namespace ELRENOR
{
	/// <summary>
	/// Result of intersecting two planes. O and D are filled only for Type.Line and stay zero
	/// otherwise.
	/// </summary>
	public class PlanePlaneIntersection
	{
		/// <summary>
		/// The intersection between two planes can be of 3 kinds
		/// -Nothing : the planes are parallel
		/// -A line : the planes have a line in common
		/// -A plane : the planes are exactly the same thing
		/// </summary>
		public enum Type
		{
			None,  //There is no intersection (meaning the plane are parralelle)
			Line,  //The intersection between the two plane is a line
			Plane  //The two plane are exactly the same
		}

		/// <summary>
		/// Type Of the intersection
		/// </summary>
		public readonly Type type;

		/// <summary>
		/// O is a point that belong to the line of intersection
		/// D is the normalized direction of the line (cross product of the two normals)
		/// </summary>
		public readonly UnityEngine.Vector3 O, D;

		/// <summary>
		/// Constructor, compute the intersection  
		/// </summary>
		/// <param name="p0"></param>
		/// <param name="p1"></param>
		public PlanePlaneIntersection(Plane p0, Plane p1)
		{
			var n0 = p0.normal;
			var n1 = p1.normal;
			var d0 = p0.distanceToOrigin;
			var d1 = p1.distanceToOrigin;

			//Get the dot product of the two normals
			float sp = UnityEngine.Vector3.Dot(n0, n1);

			//Case 1: We have a intersection line
			if (UnityEngine.Mathf.Abs(sp) < 0.9999f)
			{
				type = Type.Line;
				// With |sp| < 0.9999 the denominator stays above about 0.0002, so spsp is below
				// about 5000.
				float spsp = 1 / (1 - sp * sp);
				float od0 = sp * d1 - d0;
				float od1 = sp * d0 - d1;
				// With unit normals this gives n0·O = -d0 and n1·O = -d1, so O lies on both
				// planes.
				O = (od0 * n0 + od1 * n1) * spsp;
				D = UnityEngine.Vector3.Cross(n0, n1).normalized;
			}
			//Case 2: The plane are parrallele or same plane
			else
			{
				O = D = UnityEngine.Vector3.zero;
				// For opposite normals (sp near -1) the same plane has d0 = -d1. The squared test
				// means |d0 ∓ d1| < 0.001.
				if ((d0 - UnityEngine.Mathf.Sign(sp) * d1) * (d0 - UnityEngine.Mathf.Sign(sp) * d1) < 1e-6f)
				{
					type = Type.Plane;
				}
				else
				{
					type = Type.None;
				}
			}

		}
	}
}
