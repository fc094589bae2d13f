/*
 * Component helpers for Vector3: per-axis multiplication, two-axis swizzles in named order, and
 * conversion to Color using x, y, z as red, green, blue.
 */
using UnityEngine;

namespace Valbezo
{
	public static class UnityVector3Extensions
	{
		/// <summary>
		/// Multiplies axis by axis, so (1,2,3) with (2,2,0) gives (2,4,0).
		/// </summary>
		public static Vector3 MultiplyCoordinates(this Vector3 vec3, Vector3 otherVec3)
		{
			return new Vector3(vec3.x * otherVec3.x, vec3.y * otherVec3.y, vec3.z * otherVec3.z);
		}

		public static Vector2 XY(this Vector3 vec3)
		{
			return new Vector2(vec3.x, vec3.y);
		}

		public static Vector2 YX(this Vector3 vec3)
		{
			return new Vector2(vec3.y, vec3.x);
		}

		public static Vector2 XZ(this Vector3 vec3)
		{
			return new Vector2(vec3.x, vec3.z);
		}

		public static Vector2 ZX(this Vector3 vec3)
		{
			return new Vector2(vec3.z, vec3.x);
		}

		public static Vector2 YZ(this Vector3 vec3)
		{
			return new Vector2(vec3.y, vec3.z);
		}

		public static Vector2 ZY(this Vector3 vec3)
		{
			return new Vector2(vec3.z, vec3.y);
		}

		public static Color ToColor(this Vector3 vec3)
		{
			// Alpha defaults to 1, fully opaque.
			return new Color(vec3.x, vec3.y, vec3.z, 1.0f);
		}

		public static Color ToColor(this Vector3 vec3, float alpha)
		{
			return new Color(vec3.x, vec3.y, vec3.z, alpha);
		}
	}
}
