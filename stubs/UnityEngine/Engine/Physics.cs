// Stand-in for the Unity engine's Physics: ray casts against the enabled colliders of active objects (box and sphere shapes placed by their transforms), filtered by layer mask; nothing is simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		// The nearest hit along the ray.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (RaycastHit hit in CastAll(ray, maxDistance, layerMask))
			{
				if (!found || hit.distance < hitInfo.distance)
				{
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}

		// Every collider the ray passes into, in no particular order (the engine does not sort them either).
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return CastAll(ray, maxDistance, layerMask).ToArray();
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
		}

		private static List<RaycastHit> CastAll(Ray ray, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			if (ray.direction.sqrMagnitude == 0f)
			{
				return hits;
			}
			foreach (Object found in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider collider = found as Collider;
				if (collider == null || !collider.enabled)
				{
					continue;
				}
				if ((layerMask & (1 << collider.gameObject.layer)) == 0)
				{
					continue;
				}
				RaycastHit hit;
				if (collider.Raycast(ray, out hit, maxDistance))
				{
					hits.Add(hit);
				}
			}
			return hits;
		}
	}
}
