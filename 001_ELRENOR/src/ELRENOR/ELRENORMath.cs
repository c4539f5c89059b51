using ELRENOR.Core;
using UnityEngine;

namespace ELRENOR
{
	public static class ELRENORMath
	{

		/// <summary>
		/// Just like the Vector3.Lerp but with integer values
		/// </summary>
		/// <param name="v0"></param>
		/// <param name="v1"></param>
		/// <param name="t">lerp value between 0 and 1000</param>
		/// <returns>The lerp of the two values</returns>
		public static Vector3Int Vector3IntLerp(Vector3Int v0, Vector3Int v1, int t)
		{
			// t is in thousandths: 0 gives v0, 1000 gives v1.
			t = CoreMath.Clamp(t, 0, 1000);

			// Multiplying before dividing keeps precision. Components beyond about ±2.1 million
			// can overflow int.
			Vector3Int result = (v0 * (1000 - t) + v1 * t);
			// Integer division truncates toward zero. For example, 0 to 10 at t=250 gives
			// 2500/1000 = 2, and 0 to -10 gives -2.
			result.x /= 1000;
			result.y /= 1000;
			result.z /= 1000;

			return result;
		}

		/// <summary>
		/// From a vector3int, return its Normalize value
		/// </summary>
		/// <param name="v"></param>
		/// <returns>Normalize value from the vector</returns>
		public static Vector3Int normalized(this Vector3Int v)
		{
			// The result has length about 1000 (thousandths of a unit). For example, (3,4,0) has
			// magnitude 5 and gives (600,800,0). A zero vector makes the divisions throw
			// DivideByZeroException.
			int umag = IntMagnitude(v);
			// Scaling up before dividing keeps three digits. Vector3Int is a struct, so the
			// caller's vector is not changed.
			v *= 1000;
			v.x /= umag;
			v.y /= umag;
			v.z /= umag;
			return v;
		}

		/// <summary>
		/// clone version of normalized
		/// </summary>
		/// <param name="v"></param>
		/// <returns>Normalized version</returns>
		public static Vector3Int Vector3IntNormalize(Vector3Int v)
		{
			//Cloning
			Vector3Int n = new Vector3Int(v.x, v.y, v.z);
			return n.normalized();
		}

		/// <summary>
		/// From two vecto3int, return the distance between the two
		/// </summary>
		/// <param name="v1"></param>
		/// <param name="v2"></param>
		/// <returns>Distance</returns>
		public static int IntDistance(Vector3Int v1, Vector3Int v2)
		{
			//Cast the value
			long x1 = v2.x - v1.x;
			long y1 = v2.y - v1.y;
			long z1 = v2.z - v1.z;
			// Squares are summed in long so they do not overflow int. The root is cast back to
			// int.
			return (int)CoreMath.LongSqrt(x1 * x1 + y1 * y1 + z1 * z1);
		}

		/// <summary>
		/// From a vector3int, return its magnitude value
		/// </summary>
		/// <param name="v"></param>
		/// <returns>Magnitude value from the vector</returns>
		public static int IntMagnitude(this Vector3Int v)
		{
			//Cast the value
			long x1 = v.x;
			long y1 = v.y;
			long z1 = v.z;
			return (int)CoreMath.LongSqrt(x1 * x1 + y1 * y1 + z1 * z1);
		}

		/// <summary>
		/// Get the dot product from two Vector3Int
		/// </summary>
		/// <param name="v0"></param>
		/// <param name="v1"></param>
		/// <returns></returns>
		public static int Vector3IntDot(Vector3Int v0, Vector3Int v1)
		{
			// Unlike the distance helpers, this sums in int, so large components can overflow.
			return (v0.x * v1.x + v0.y * v1.y + v0.z * v1.z);
		}

		/// <summary>
		/// Check if any one of the components of this Vector3 represents Not a Number.
		/// </summary>
		/// <param name="v"></param>
		/// <returns></returns>
		public static bool IsNaN(this Vector3 v)
		{
			return (float.IsNaN(v.x) || float.IsNaN(v.y) || float.IsNaN(v.z));
		}
	}

}
