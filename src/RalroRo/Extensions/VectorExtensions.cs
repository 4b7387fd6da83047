/*
 * Each method gets its vector or colour by value, as Unity's Vector3, Vector2 and Color are
 * structs, so it changes only its own copy; the caller must assign the result, as in pos =
 * pos.SetY(0f), or nothing changes.
 */
using UnityEngine;

namespace RalroRo.Extensions
{
	/// <summary>
	/// Copies of a vector or colour with one part set, added to, multiplied or divided.
	/// </summary>
	public static class VectorExtensions
	{
		public static Vector3 SetX(this Vector3 v, float x)
		{
			v.x = x;
			return v;
		}

		public static Vector3 SetY(this Vector3 v, float y)
		{
			v.y = y;
			return v;
		}

		public static Vector3 SetZ(this Vector3 v, float z)
		{
			v.z = z;
			return v;
		}

		public static Vector3 AddX(this Vector3 v, float x)
		{
			v.x += x;
			return v;
		}

		public static Vector3 AddY(this Vector3 v, float y)
		{
			v.y += y;
			return v;
		}

		public static Vector3 MulX(this Vector3 v, float x)
		{
			v.x *= x;
			return v;
		}

		public static Vector3 MulY(this Vector3 v, float y)
		{
			v.y *= y;
			return v;
		}

		public static Vector3 DivX(this Vector3 v, float x)
		{
			// Float division throws nothing on a zero divisor: 2 divided by 0 gives positive
			// infinity and 0 divided by 0 gives NaN.
			v.x /= x;
			return v;
		}

		public static Vector3 DivY(this Vector3 v, float y)
		{
			v.y /= y;
			return v;
		}

		/// <summary>
		/// Part by part.
		/// </summary>
		public static Vector3 Mul(this Vector3 v, Vector3 o)
		{
			// Not a dot product: (1, 2, 3).Mul((2, 0.5, 10)) gives (2, 1, 30).
			return new Vector3(v.x * o.x, v.y * o.y, v.z * o.z);
		}

		/// <summary>
		/// Part by part.
		/// </summary>
		public static Vector3 Div(this Vector3 v, Vector3 o)
		{
			return new Vector3(v.x / o.x, v.y / o.y, v.z / o.z);
		}

		public static Vector2 SetX(this Vector2 v, float x)
		{
			v.x = x;
			return v;
		}

		public static Vector2 SetY(this Vector2 v, float y)
		{
			v.y = y;
			return v;
		}

		public static Color SetAlpha(this Color c, float a)
		{
			c.a = a;
			return c;
		}
	}
}
