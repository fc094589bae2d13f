/*
 * Drops w to get a Vector3, or maps x, y, z, w to a Color's r, g, b, a.
 */
using UnityEngine;

namespace Valbezo
{
	public static class UnityVector4Extensions
	{
		public static Vector3 XYZ(this Vector4 vec4)
		{
			return new Vector3(vec4.x, vec4.y, vec4.z);
		}

		public static Color ToColor(this Vector4 vec4)
		{
			return new Color(vec4.x, vec4.y, vec4.z, vec4.w);
		}
	}
}
