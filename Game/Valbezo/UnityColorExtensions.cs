/*
 * Turns a Color into vectors for arithmetic; RGBA keeps alpha, RGB drops it.
 */
using UnityEngine;

namespace Valbezo
{
	public static class UnityColorExtensions
	{
		public static Vector4 RGBA(this Color color)
		{
			return new Vector4(color.r, color.g, color.b, color.a);
		}

		public static Vector3 RGB(this Color color)
		{
			return new Vector3(color.r, color.g, color.b);
		}
	}
}
